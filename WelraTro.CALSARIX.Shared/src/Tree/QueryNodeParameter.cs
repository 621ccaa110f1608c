namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeParameter class.
    /// </summary>
    public class QueryNodeParameter : QueryNode
    {
        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        public QueryNodeDimensionAttribute ParameterName { get; set; }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public QueryNodeLeaf ParameterValue { get; set; }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Name and value are set by property only; both are null until assigned.
            return visitor.VisitParameter(this);
        }
    }
}
