namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeRealConstant class.
    /// </summary>
    public class QueryNodeRealConstant : QueryNodeLeaf
    {
        /// <inheritdoc/>
        public QueryNodeRealConstant(string source) : base(source) { }

        /// <inheritdoc/>
        public override LeafDataType DataType => LeafDataType.Real;

        /// <summary>
        /// Gets the real value.
        /// </summary>
        public double RealValue => System.Convert.ToDouble(Value);

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // RealValue parses with the current culture, while CreateConstant writes invariant
            // text, so "1.5" can misread under a comma-decimal culture.
            return visitor.VisitRealConstant(this);
        }
    }
}
