/*
 * A named dimension holding selection attributes, starting with an empty list.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    public class SelectionDimension : NamedObject
    {
        public SelectionDimension()
        {
            Attributes = new List<SelectionAttribute>();
        }

        public List<SelectionAttribute> Attributes { get; set; }

        /// <summary>
        /// Renders the name and a colon, then each attribute's Name(Condition) form after a space,
        /// e.g. Geo: Region(EU) Country(DE).
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(Name + ":");

            foreach (var att in Attributes)
            {
                sb.Append(" " + att);
            }

            return sb.ToString();
        }
    }
}
