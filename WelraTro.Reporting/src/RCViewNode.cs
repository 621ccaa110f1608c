/*
 * Declares an item node that carries a file path alongside its name and display name.
 */
namespace WelraTro.Reporting
{
    public class RCViewNode : ItemNode
    {
        public new const string DataFormat = "RCViewNode";

        /// <summary>
        /// Static and shared by all instances: when set, ToString formats each Name into it, so
        /// "View {0}" gives "View Sales".
        /// </summary>
        public static string FormatString = null;

        public string FilePath { get; set; }

        public RCViewNode()
        {
        }

        public RCViewNode(string name, string displayName, string filePath)
            : base(name)
        {
            DisplayName = displayName;
            FilePath = filePath;
        }

        public override string ToString()
        {
            if (FormatString != null)
                return string.Format(FormatString, Name);

            return base.ToString();
        }
    }
}
