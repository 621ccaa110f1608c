using WelraTro.Framework.Meta;

namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Text Component type.
	/// </summary>
	public enum DisplayType
	{
        /// <summary>
        /// All other types not explicitly listed here.
        /// </summary>
		None=0,

        /// <summary>
        /// Module is a group of dimensions and factsets. A library if you will.
        /// </summary>
        Module = 1,

        /// <summary>
        /// Dimension
        /// </summary>
        Dimension = 2,

        /// <summary>
        /// Dimension Template
        /// </summary>
        DimensionTemplate = 3,

        /// <summary>
        /// Dimension Attribute
        /// </summary>
        DimensionAttribute = 4,

        /// <summary>
        /// Dimension Attribute Template
        /// </summary>
        DimensionAttributeTemplate = 5,

        /// <summary>
        /// Factset
        /// </summary>
        Factset = 6,

        /// <summary>
        /// Factset Template
        /// </summary>
        FactsetTemplate = 7,

        /// <summary>
        /// Factset Attribute
        /// </summary>
        FactsetAttribute = 8,

        /// <summary>
        /// Factset Measure
        /// </summary>
        Measure = 9,

        /// <summary>
        /// Factset Attribute Template
        /// </summary>
        FactsetAttributeTemplate = 10,

        /// <summary>
        /// MiniTable
        /// </summary>
        MiniTable = 11,

        /// <summary>
        /// Link has a from, an optional via and to dimensions.
        /// </summary>
        Link = 12,

        /// <summary>
        /// Template link an abstract link that is always implemented as a normal link.
        /// </summary>
        LinkTemplate = 13,

        /// <summary>
        /// KpiGroup
        /// </summary>
        KpiGroup = 14,

        /// <summary>
        /// Kpis aka scorecards are calculated from parameters, target dimensions, measures and targets.
        /// </summary>
        Kpi = 15,

        /// <summary>
        /// FunctionDefinition
        /// </summary>
        FunctionDefinition = 16,

        /// <summary>
        /// User defined formulas
        /// </summary>
		TermDictionary = 17,

        /// <summary>
        /// Extensions to the term dictionaries.
        /// </summary>
		TermDictionaryExtension = 18,

        /// <summary>
        /// MetaModel
        /// </summary>
        MetaModel = 19,

        /// <summary>
        /// Property change
        /// </summary>
        PropertyChange = 20,

        /// <summary>
        /// Meta parameter
        /// </summary>
        MetaParameter = 21,

        /// <summary>
        /// Meta parameter prompt
        /// </summary>
        MetaParameterPrompt = 22
    }
}
