namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// Represents a qualified identifier, representing a formatted name in the <c> schema.identifier </c> form.
    /// </summary>
    /// <seealso cref="WelraTro.CALSARIX.Shared.Tree.QueryNode" />
    public class QueryNodeObjectQualified : QueryNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryNodeObjectQualified"/> class.
        /// </summary>
        /// <param name="schemaNode">The schema node.</param>
        /// <param name="objectNode">The object node.</param>
        public QueryNodeObjectQualified(QueryNodeIdentifier schemaNode = null, QueryNodeIdentifier objectNode = null)
        {
            // Null arguments leave the properties unset, so a qualifier with no object is
            // possible.
            if (objectNode != null)
            {
                ObjectIdentifier = objectNode;
            }

            // Without a qualifier SourceName is empty even if an object identifier is set.
            if (schemaNode != null)
            {
                QualifierIdentifier = schemaNode;
            }
        }

        /// <summary>
        /// Gets the source name.
        /// </summary>
        /// <value>
        /// The name of the source.
        /// </value>
        public string SourceName => QualifierIdentifier != null ? QualifierIdentifier.SourceValue + "." + ObjectIdentifier.SourceValue : string.Empty;

        /// <summary>
        /// Gets or sets the qualifier identifier.
        /// </summary>
        /// <value>
        /// The qualifier identifier.
        /// </value>
        public QueryNodeIdentifier QualifierIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the object identifier.
        /// </summary>
        /// <value>
        /// The object identifier.
        /// </value>
        public QueryNodeIdentifier ObjectIdentifier { get; set; }

        /// <inheritdoc />
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            // Dispatches to the visitor's qualified object handler.
            return visitor.VisitObjectQualified(this);
        }
    }
}
