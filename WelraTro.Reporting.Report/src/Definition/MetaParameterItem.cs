/*
 * Groups parameters by dimension name, each holding a name and a formula. Display name, lookup
 * attribute and description live only in memory because XmlSerializer ignores them. The collection
 * finds or creates a group and then a parameter by name, and cloning a group copies every
 * parameter in it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("{Name}:{Formula}")]
    public class MetaParameterItem
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Formula { get; set; }

        [XmlIgnore]
        public string DisplayName { get; set; }

        [XmlIgnore]
        public string LookupAttribute { get; set; }

        [XmlIgnore]
        public string Description { get; set; }

        internal MetaParameterItem Clone()
        {
            return new MetaParameterItem
            {
                Name = Name,
                Formula = Formula,
                DisplayName = DisplayName,
                LookupAttribute = LookupAttribute,
                Description = Description
            };
        }
    }

    [DebuggerDisplay("{DimensionName}")]
    public class MetaParameterItemGroup
    {
        [XmlAttribute]
        public string DimensionName { get; set; }

        /// <summary>
        /// XmlElement writes each item as a Parameter element directly inside the group, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("Parameter")]
        public List<MetaParameterItem> Parameters { get; set; } = new List<MetaParameterItem>();

        internal MetaParameterItemGroup Clone()
        {
            var clone = new MetaParameterItemGroup
            {
                DimensionName = DimensionName
            };

            clone.Parameters.AddRange(Parameters.Select(p => p.Clone()));

            return clone;
        }
    }

    public class MetaParameterItemGroupCollection : List<MetaParameterItemGroup>
    {
        /// <summary>
        /// Reuses the first group with the dimension and the first parameter with the name,
        /// creating either one when missing. It then overwrites Formula and DisplayName, so leaving
        /// out formulaValue clears a stored formula. Example: Add("Time", "p1", "P1", "x") followed
        /// by Add("Time", "p1", "P1") leaves one parameter whose Formula is null.
        /// </summary>
        public void Add(string dimensionName, string parameterName, string displayName, string formulaValue = null)
        {
            var @group = this.FirstOrDefault(g => g.DimensionName == dimensionName);
            if (group == null)
            {
                @group = new MetaParameterItemGroup { DimensionName = dimensionName };
                Add(@group);
            }

            var param = @group.Parameters.FirstOrDefault(p => p.Name == parameterName);
            if (param == null)
            {
                param = new MetaParameterItem
                {
                    Name = parameterName
                };
                @group.Parameters.Add(param);
            }
            param.Formula = formulaValue;
            param.DisplayName = displayName;
        }

        public new void Add(MetaParameterItemGroup g)
        {
            base.Add(g);
        }

        /// <summary>
        /// Appends clones without merging, so a dimension already present appears twice and later
        /// upserts use the first one.
        /// </summary>
        internal void CopyFrom(MetaParameterItemGroupCollection source)
        {
            foreach (MetaParameterItemGroup group in source)
                Add(group.Clone());
        }

        /// <summary>
        /// Removes only the first matching parameter in the first matching group. A missing group
        /// or name does nothing, and a group left empty stays in the list.
        /// </summary>
        public void Remove(string dimensionName, string parameterName)
        {
            MetaParameterItemGroup @group = this.FirstOrDefault(g => g.DimensionName == dimensionName);
            if (@group != null)
            {
                int index = @group.Parameters.FindIndex(x => x.Name == parameterName);
                if (index >= 0)
                    @group.Parameters.RemoveAt(index);
            }
        }
    }
}
