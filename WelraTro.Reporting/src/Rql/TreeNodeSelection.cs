
/*
 * Plain mutable value type holding the fields of one tree node selection; FromLevel and ToLevel
 * may be null, Levels cannot.
 */
namespace WelraTro.Reporting.Rql
{
    public struct TreeNodeSelection
    {
        public const string DataFormat = "TreeNodeSelection";

        public string Path;
        public string Dimension;
        public string TreeId;
        public string ParameterName;
        public string BaseNode;
        public int? FromLevel;
        public int? ToLevel;
        public int Levels;
        public bool Absolute;
    }
}
