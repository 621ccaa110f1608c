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
        public double RealValue => System.Convert.ToDouble(Value, System.Globalization.CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // RealValue parses with the invariant culture, matching the invariant
            // text that CreateConstant writes.
            return visitor.VisitRealConstant(this);
        }
    }
}
