/*
 * Describes one result column of a query: which attribute, and how it is aggregated, sorted and
 * optionally transformed by a function or scaled by a factor attribute, with the settings
 * serialized as XML attributes. Its column name is either set explicitly or derived from
 * aggregation, alias and suffix, and the result is cached. The setters of Aggregation, Function
 * and FactorAttribute drop the cache, so the next read derives the name again. The column name
 * also serves as its key and its hash code.
 */
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using WelraTro.Toolkit;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay(@"{UniqueName}, Aggr={Aggregation}, Func={Function}, Sort={Sorting}")]
    public class ResultAttribute : AttributeInfo, IKeyAttribute, IKeyedObject<string>
    {
        private RqlAggregation _aggregation;

        private string _columnName;
        private string _cachedColumnName;
        private FunctionItem _function;
        private AttributeInfo _factorAttribute;

        public ResultAttribute()
        { }

        /// <summary>
        /// Copy constructor used by Clone; the Function is cloned, so later edits to the copy's
        /// function leave the source's function alone.
        /// </summary>
        public ResultAttribute(ResultAttribute source)
            : base(source)
        {
            Sorting = source.Sorting;
            Aggregation = source.Aggregation;
            All = source.All;
            IsDrillDown = source.IsDrillDown;
            Lookup = source.Lookup;
            Caption = source.Caption;
            Factor = source.Factor;

            if (source.Function != null)
            {
                Function = source.Function.Clone();
            }
        }

        public ResultAttribute(string dimensionName, string attributeName, RqlAggregation aggregation = RqlAggregation.None, bool lookup = false) : base(dimensionName, attributeName)
        {
            Aggregation = aggregation;
            Lookup = lookup;
        }

        [XmlAttribute, DefaultValue(RqlSorting.None)]
        public RqlSorting Sorting { get; set; }

        [XmlAttribute, DefaultValue(RqlAggregation.None)]
        public RqlAggregation Aggregation
        {
            get => _aggregation;
            set { _aggregation = value; _cachedColumnName = null; }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool All { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool IsDrillDown { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool Lookup { get; set; }

        public FunctionItem Function
        {
            get => _function;
            set { _function = value; _cachedColumnName = null; }
        }

        public AttributeInfo FactorAttribute
        {
            get => _factorAttribute;
            set { _factorAttribute = value; _cachedColumnName = null; }
        }

        [XmlAttribute]
        public string Caption { get; set; }

        [XmlAttribute, DefaultValue(0)]
        public int Factor { get; set; }

        public string ColumnName
        {
            get
            {
                if (_cachedColumnName == null)
                {
                    if (_columnName == null)
                    {
                        _cachedColumnName =
                            $"{Aggregation.ToString()}_{Alias}{Suffix}";
                    }
                    else
                    {
                        _cachedColumnName = _columnName;
                    }
                }

                return _cachedColumnName;
            }
            set => _columnName = _cachedColumnName = value;
        }

        /// <summary>
        /// The function part starts with # and the factor part with @ followed by the factor's
        /// dimension and name; each part is empty when unset.
        /// </summary>
        public string Suffix
        {
            get =>
            (Function == null ? string.Empty : $"#{Function.Name}") +
            (FactorAttribute == null ? string.Empty : $"@{FactorAttribute.DimensionName}.{FactorAttribute.Name}");
        }

        public string AttributeName => Name;

        /// <summary>
        /// XmlSerializer calls this to decide whether to write ColumnName, so only an explicitly
        /// set name is stored and derived names are rebuilt on load.
        /// </summary>
        public bool ShouldSerializeColumnName()
        {
            return _columnName != null;
        }

        public ResultAttribute Clone()
        {
            return new ResultAttribute(this);
        }

        /// <summary>
        /// The hash follows ColumnName, so changing aggregation, function or factor after adding
        /// the attribute to a hashed set changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ColumnName.GetHashCode();
        }

        public string GetKey() => ColumnName;

        string IKeyAttribute.DimensionName => DimensionName;

        string IKeyAttribute.Alias => Alias;
    }
}
