/*
 * Storage settings for one dimension and value attribute, with flags and a filter serialized as
 * XML attributes that are left out at their defaults, plus nested attribute mappings as Mapping
 * elements.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class StorageMapping
    {
        [XmlAttribute]
        public string Dimension { get; set; }

        [XmlAttribute]
        public string ValueAttribute { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool StoreAlways { get; set; }

        [XmlAttribute, DefaultValue(StorageFilter.None)]
        public StorageFilter Filter { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool IgnoreDefault { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool SuppressDelete { get; set; }

        [XmlArrayItem("Mapping")]
        public StorageMappingCollection Mappings { get; } = new StorageMappingCollection();

        /// <summary>
        /// Copies the scalar settings and appends clones of the source's mappings to the existing
        /// list without clearing it first.
        /// </summary>
        internal void CopyFrom(StorageMapping source)
        {
            Dimension = source.Dimension;
            ValueAttribute = source.ValueAttribute;
            StoreAlways = source.StoreAlways;
            Filter = source.Filter;
            IgnoreDefault = source.IgnoreDefault;
            SuppressDelete = source.SuppressDelete;

            foreach (var sm in source.Mappings)
            {
                Mappings.Add(sm.Clone());
            }
        }
    }
}
