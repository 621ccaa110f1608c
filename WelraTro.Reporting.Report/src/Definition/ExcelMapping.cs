/*
 * Groups the mappings that target one worksheet, together with an optional Result string. They are
 * serialized as XML attributes plus a list of Mapping elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class ExcelMapping
    {
        /// <summary>
        /// Created once and never replaced, so Mappings is never null. XmlSerializer fills a
        /// get-only collection property by adding to this existing instance.
        /// </summary>
        readonly MappingCollection _mappings = new MappingCollection();

        public ExcelMapping()
        {
        }

        public ExcelMapping(string sheet)
        {
            Sheet = sheet;
        }
    
        public ExcelMapping(string sheet, Mapping mapping)
        {
            Sheet = sheet;
            _mappings.Add(mapping);
        }

        public ExcelMapping(string sheet, IEnumerable<Mapping> mappings)
        {
            Sheet = sheet;
            _mappings.AddRange(mappings);
        }

        [XmlAttribute]
        public string Result { get; set; }

        [XmlAttribute]
        public string Sheet { get; set; }

        [XmlArray]
        [XmlArrayItem(ElementName = "Mapping")]
        public MappingCollection Mappings
        {
            get { return _mappings; }
        }

        /// <summary>
        /// Compares Source with string equality, so the match is case-sensitive. Returns the first
        /// match, or null when none matches.
        /// </summary>
        public Mapping Find(string sourceName)
        {
            return _mappings.FirstOrDefault(m => m.Source == sourceName);
        }
    }

    public class MappingCollection : List<Mapping>
    {
    }
}
