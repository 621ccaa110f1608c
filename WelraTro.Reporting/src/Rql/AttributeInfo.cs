/*
 * Holds a dimension and attribute name pair, reads it from dotted text and writes it back, and
 * caches its unique name and alias after first use. Parse and GetUniqueName reverse each other for
 * names that contain no extra separators. Equals compares the two name parts directly.
 */
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Rql
{
    [DebuggerDisplay("UniqueName={UniqueName}")]
    public class AttributeInfo
	{
        /// <summary>
        /// DimensionName value that marks an attribute as a KPI; IsKPI compares against it exactly,
        /// case included.
        /// </summary>
        public const string KPIName = "KPI";

        private string _name;
        private string _dimensionName;
        private string _uniqueName;
        private string _alias;

        public AttributeInfo()
        {
        }

        /// <summary>
        /// Copies only the two names; the cached unique name and alias are rebuilt on first read.
        /// </summary>
        public AttributeInfo(AttributeInfo info) : this(info.DimensionName, info.Name) { }
        public AttributeInfo(string attributeName)
		{
			Name = attributeName;
		}
		public AttributeInfo(string dimensionName, string attributeName)
		{
			Name = attributeName;
			DimensionName = dimensionName;
		}

		[XmlAttribute]
		public string Name
		{
		    get => _name;
		    set => _name = value;
		}

        [XmlAttribute]
        public string DimensionName
        {
            get => _dimensionName;
            set => _dimensionName = value;
        }

        /// <summary>
        /// Built on first read and cached; changing Name or DimensionName afterwards does not
        /// change it.
        /// </summary>
        public string UniqueName => _uniqueName ?? (_uniqueName = GetUniqueName(DimensionName, Name));

        /// <summary>
        /// A null part joins as empty text, so a null DimensionName and Name "Region" give
        /// "_Region". The result is cached like UniqueName.
        /// </summary>
        [XmlIgnore]
		[JsonIgnore]
        public string Alias => _alias ?? (_alias = DimensionName + "_" + Name);

        [XmlIgnore]
		[JsonIgnore]
		public bool IsKPI => DimensionName==KPIName;

        /// <summary>
        /// ("Sales","Region") gives "Sales.Region"; a null or empty dimension returns the attribute
        /// name alone.
        /// </summary>
        public static string GetUniqueName(string dimensionName, string attributeName)
        {
            if (!string.IsNullOrEmpty(dimensionName))
            {
                return dimensionName + "." + attributeName;
            }
            return attributeName;
        }
        public static AttributeInfo Parse(string dimAtt, bool assumeDimension = false)
        {
            return Parse(dimAtt, '.', assumeDimension);
        }
        /// <summary>
        /// Null or empty input returns null. "Sales.Region" splits into a dimension and a name.
        /// "A.B.C" keeps "A" as the dimension and joins "B.C" back as the name. A single segment
        /// becomes the name, or becomes the dimension with a null name when assumeDimension is
        /// true.
        /// </summary>
        public static AttributeInfo Parse(string dimAtt, char separator, bool assumeDimension = false)
        {
            if (string.IsNullOrEmpty(dimAtt))
                return null;

            var list = dimAtt.Split(separator);
            switch (list.Length)
            {
                case 1:
                    if (!assumeDimension)
                        return new AttributeInfo(list[0]);

                    return new AttributeInfo(list[0], null);
                case 2:
                    return new AttributeInfo(list[0], list[1]);
                default:
                    return new AttributeInfo(list[0], string.Join(separator.ToString(), list.Skip(1)));
            }
        }

		public override string ToString()
		{
			return UniqueName;
		}

        public AttributeInfo Clone()
        {
            return new AttributeInfo(this);
        }

        public bool Equals(AttributeInfo info)
        {
            return info != null && DimensionName == info.DimensionName && Name == info.Name;
        }
	}
}
