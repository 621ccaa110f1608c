namespace WelraTro.Framework.Meta
{
	public enum ErrorType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Not checked
        /// </summary>
        NotChecked = 1,

        /// <summary>
        /// Missing referenced column.
        /// </summary>
        MissingColumn = 2,

        /// <summary>
        /// Missing referenced table
        /// </summary>
        MissingTable = 3,

        /// <summary>
        /// Missing from dimension.
        /// </summary>
        MissingLinkFrom = 4,

        /// <summary>
        /// Missing to dimension.
        /// </summary>
        MissingLinkTo = 5,

        /// <summary>
        /// Empty to dimension name.
        /// </summary>
        EmptyLinkTo = 6,

        /// <summary>
        /// Missing the attribute name.
        /// </summary>
        MissingLinkFromAttributes = 7,

        /// <summary>
        /// Missing the attribute name.
        /// </summary>
        MissingLinkToAttributes = 8,

        /// <summary>
        /// A column reference primarily.
        /// </summary>
        SyntaxErrorBasedOn = 9,

        /// <summary>
        /// Numbered codes 0 to 14 come in order, then EmptyModule and EmptyDimension sit at 98 and
        /// 99 just below Unspecified at 100. Stored codes depend on these exact numbers, so new
        /// codes should not reuse them.
        /// </summary>
        ReferenceErrorKpi = 10,

        /// <summary>
        /// TermDictionary value reference is faulty.
        /// </summary>
        SyntaxErrorLinkFormula = 11,

        /// <summary>
        /// AutoCondition reference is faulty.
        /// </summary>
        SyntaxErrorAutoCondition = 12,

        /// <summary>
        /// Invalid name.
        /// </summary>
        InvalidObjectName = 13,

        /// <summary>
        /// Last code of the continuous range; new ones go after 14 to avoid the 98 to 100 block.
        /// </summary>
        ReqObjectsQuery = 14,

        /// <summary>
        /// Object is empty (not containing any sub-elements).
        /// </summary>
        EmptyModule=98,

        /// <summary>
        /// Specification is missing basedOn, attributes, facts etc.
        /// </summary>
        EmptyDimension=99,

        /// <summary>
        /// Unspecified error. Use this when there is no error code available.
        /// </summary>
        Unspecified=100,

        FormulaNotset=101,

        ErrorInRqlFormula=102
	}
}
