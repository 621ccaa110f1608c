/*
 * Value type describing one free dimension: id, configuration name, index, code, name, visibility
 * and lookup table.
 */
namespace WelraTro.Framework.Meta
{
    using System.Diagnostics;

    [DebuggerDisplay("{ConfigName,nq}: {Code,nq} - {Name,nq}")]
    public struct FreeDimensionInfo
    {
        public string Id;
        public string ConfigName;
        public int Index;
        public string Code;
        public string Name;
        public Visibility Visibility;
        public string LookupTable;

        public FreeDimensionInfo(string id, string configName, int index, string code, string name, Visibility visibility, string lookupTable = null)
        {
            // A blank or whitespace id falls back to the name, so a null id with name Region gives
            // Id Region.
            this.Id = string.IsNullOrWhiteSpace(id) ? name : id;
            this.ConfigName = configName;
            this.Index = index;
            this.Code = code;
            this.Name = name;
            this.Visibility = visibility;
            // Null becomes an empty string, so LookupTable is never null after this constructor.
            this.LookupTable = lookupTable ?? string.Empty;
        }
    }
}
