namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeLevel class.
    /// </summary>
    public class QueryNodeLevel : QueryNode
    {
        #region Interface

        /// <summary>
        /// Gets the type of the level.
        /// </summary>
        /// <value>
        /// The type of the level.
        /// </value>
        public LevelType LevelType { get; }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public int Level { get; }

        #endregion Interface

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeLevel"/> class.
        /// </summary>
        /// <param name="levelType">Type of the level.</param>
        /// <param name="level">The level.</param>
        public QueryNodeLevel(LevelType levelType, QueryNodeIntegerConstant level = null)
        {
            LevelType = levelType;
            // A missing level constant means level 0; the integer value is cast to int, so values
            // beyond the int range wrap.
            Level = level == null ? 0 : (int)level.IntValue;
        }

        #endregion Initialization

        #region IQueryNode

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitLevel(this);
        }

        #endregion IQueryNode
    }
}
