namespace WelraTro.CALSARIX.Shared
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using WelraTro.Globalization;
  using WelraTro.CALSARIX.Shared.Tree;
  using WelraTro.Toolkit;

  /// <summary>
  /// Represents errors that occur when RetrieveItems are not able to be matched to RtESeries.
  /// </summary>
  public class CalsarixBadRetrieveItemException : UserFriendlyException
  {
    private readonly IEnumerable<QueryNodeRetrieveItem> _retrieveItems;

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixBadRetrieveItemException"/> class.
    /// </summary>
    /// <param name="retrieveItems">Bad retrieve items.</param>
    public CalsarixBadRetrieveItemException(IEnumerable<QueryNodeRetrieveItem> retrieveItems)
      : base("One or more retrieve items found, which cannot be linked properly. ({RetrieveItems})")
    {
      // The sequence is stored, not copied, and is only enumerated when RetrieveItems is read. A
      // lazy source gets evaluated at that point.
      _retrieveItems = retrieveItems;
    }

    /// <summary>
    /// Gets a string containing the invalid retrieve item labels
    /// </summary>
    public string RetrieveItems
    {
      get
      {
        // Items whose label is blank are left out of the message. If every label is blank, the
        // result is an empty string.
        return string.Join(", ", _retrieveItems.Where(r => !string.IsNullOrWhiteSpace(r.Label)).Select(r => r.Label));
      }
    }
  }

  public class CalsarixExpressionNotFoundException : UserFriendlyException
  {
    /// <summary>
    /// Gets or sets the name of the expression group.
    /// </summary>
    /// <value>The name of the expression group.</value>
    public string ExpressionGroupName { get; set; }

    /// <summary>
    /// Gets or sets the name of the expression.
    /// </summary>
    /// <value>The name of the expression.</value>
    public string ExpressionName { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixExpressionNotFoundException"/> class.
    /// </summary>
    /// <param name="expressionGroupName">Name of the expression group.</param>
    /// <param name="expressionName">Name of the expression.</param>
    public CalsarixExpressionNotFoundException(string expressionGroupName, string expressionName)
      : base("WelraTro.Calsarix.Errors.ExpressionNotFoundException", "Expression \"{expressionGroupName}.{expressionName}\" does not exist. Please create an expression with that name or make an update to its not longer used.")
    {
      ExpressionGroupName = expressionGroupName;
      ExpressionName = expressionName;
    }
  }

  /// <summary>
  /// Base exception that covers errors that can occur when parsing RQL.
  /// </summary>
  public abstract class CalsarixParserException : UserFriendlyException
  {
    /// <summary>
    /// Gets the RQL string that caused the error.
    /// </summary>
    /// <value>RQL string.</value>
    public string Rql { get; }

    /// <summary>
    /// The part of the RQL that the problem was found near.
    /// </summary>
    /// <value>RQL error string.</value>
    public string NearText { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixParserException"/> class.
    /// </summary>
    /// <param name="technicalTextTemplate">Non-friendly string template</param>
    /// <param name="rql"><see cref="Rql" /></param>
    /// <param name="nearText"><see cref="NearText" /></param>
    protected CalsarixParserException(string technicalTextTemplate, string rql, string nearText)
    : base(technicalTextTemplate, technicalTextTemplate)
    {
      Rql = rql;
      NearText = nearText;
      // This overload has no resource name, because the technical template is passed as both
      // arguments, so the message is marked as not user-friendly.
      HasFriendlyMessage = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixParserException"/> class.
    /// </summary>
    /// <param name="stringResource">friendly string template resource name</param>
    /// <param name="technicalTextTemplate">Non-friendly string template</param>
    /// <param name="rql"><see cref="Rql" /></param>
    /// <param name="nearText"><see cref="NearText" /></param>
    protected CalsarixParserException(string stringResource, string technicalTextTemplate, string rql, string nearText)
    : base(stringResource, technicalTextTemplate)
    {
      Rql = rql;
      NearText = nearText;
    }
  }

  /// <summary>
  /// Represents errors that occur if there is bad logic in the parser
  /// </summary>
  public class CalsarixInternalErrorException : CalsarixParserException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixInternalErrorException"/> class.
    /// </summary>
    /// <param name="rql">rql</param>
    /// <param name="nearText">Near Text</param>
    public CalsarixInternalErrorException(string rql, string nearText)
      : base("Internal error in RQL parser", rql, nearText)
    {
    }
  }

  /// <summary>
  /// Represents errors that occur during link processing.
  /// </summary>
  public class CalsarixInvalidLinkException : UserFriendlyException
  {
    /// <summary>
    /// Gets the link name.
    /// </summary>
    /// <value>
    /// The link identifier.
    /// </value>
    public string LinkName { get; }

    /// <summary>
    /// Gets the link formula.
    /// </summary>
    /// <value>
    /// The link formula.
    /// </value>
    public string LinkFormula { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixInvalidLinkException" /> class.
    /// </summary>
    /// <param name="linkName">Name of the link.</param>
    /// <param name="linkFormula">The link formula.</param>
    public CalsarixInvalidLinkException(string linkName, string linkFormula)
      : base("Invalid link {LinkName} - missing dimension (formula: {LinkFormula})")
    {
      LinkName = linkName;
      LinkFormula = linkFormula;
    }
  }

  /// <summary>
  /// Link Formula cannot be parsed
  /// </summary>
  public class CalsarixBadLinkFormulaException : UserFriendlyException
  {
    /// <summary>
    /// Gets the link name.
    /// </summary>
    /// <value>
    /// The link identifier.
    /// </value>
    public string LinkName { get; }

    /// <summary>
    /// Gets the link formula.
    /// </summary>
    /// <value>
    /// The link formula.
    /// </value>
    public string LinkFormula { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixBadLinkFormulaException" /> class.
    /// </summary>
    /// <param name="linkName">Name of the link.</param>
    /// <param name="linkFormula">The link formula.</param>
    public CalsarixBadLinkFormulaException(string linkName, string linkFormula)
      : base("The link formula '{LinkFormula}' for '{LinkName} could not be parsed.")
    {
      LinkName = linkName;
      LinkFormula = linkFormula;
    }
  }

  /// <summary>
  /// Represents errors caused by unknown links.
  /// </summary>
  public class CalsarixLinksMissingException : UserFriendlyException
  {
    private readonly IEnumerable<string> _unprocessedLinks;

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixLinksMissingException"/> class.
    /// </summary>
    /// <param name="unprocessedLinks">Unprocessed links.</param>
    public CalsarixLinksMissingException(IEnumerable<string> unprocessedLinks)
      : base("Could not find all links")
    {
      _unprocessedLinks = unprocessedLinks;
      // The joined string is built immediately and stored in Data, so it captures the links as
      // they are when the exception is constructed.
      Data["Unprocessed Links"] = UnprocessedLinks;
    }

    /// <summary>
    /// Gets a comma-separated string of the unprocessed links.
    /// </summary>
    /// <value>The unprocessed links.</value>
    private string UnprocessedLinks
    {
      get
      {
        return string.Join(", ", _unprocessedLinks);
      }
    }
  }

  /// <summary>
  /// Represents errors found during CALSARIX validation
  /// </summary>
  public class CalsarixValidationException : UserFriendlyException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixValidationException" /> class.
    /// </summary>
    /// <param name="message">Validation error message</param>
    public CalsarixValidationException(ModelObjectMessage message)
      : base("WelraTro.Calsarix.Errors.CalsarixValidationError", message.ToString())
    {
      // The validation text comes from ModelObjectMessage.ToString, so it is technical text and
      // the friendly flag is cleared.
      HasFriendlyMessage = false;
    }
  }

  /// <summary>
  /// Represents errors that occur while building RtESeries.
  /// </summary>
  public class CalsarixInvalidSeriesException : UserFriendlyException
  {
    /// <summary>
    /// Gets expression name.
    /// </summary>
    /// <value>
    /// The expression.
    /// </value>
    public string Expression { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixInvalidSeriesException" /> class.
    /// </summary>
    /// <param name="expression">The expression.</param>
    public CalsarixInvalidSeriesException(string expression)
      : base("Invalid series expression: {Expression}")
    {
      Expression = expression;
    }
  }

  /// <summary>
  /// Represents errors caused by admin set auto conditions that are empty
  /// </summary>
  public class CalsarixEmptyConditionException : UserFriendlyException
  {
    /// <summary>
    /// Gets the dimension name.
    /// </summary>
    /// <value>
    /// The dimension.
    /// </value>
    public string Dimension { get; }

    /// <summary>
    /// Gets the attribute name.
    /// </summary>
    /// <value>
    /// The attribute.
    /// </value>
    public string Attribute { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixEmptyConditionException" /> class.
    /// </summary>
    /// <param name="dimension">The dimension.</param>
    /// <param name="attribute">The attribute.</param>
    public CalsarixEmptyConditionException(string dimension, string attribute)
      : base("No condition set for {Dimension}.{Attribute}")
    {
      Dimension = dimension;
      Attribute = attribute;
    }
  }

  /// <summary>
  /// Represents errors that occur while grouping.
  /// </summary>
  public class CalsarixInvalidGroupingException : UserFriendlyException
  {
    /// <summary>
    /// Gets expression name.
    /// </summary>
    /// <value>
    /// The expression.
    /// </value>
    public string Expression { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixInvalidGroupingException" /> class.
    /// </summary>
    /// <param name="expression">The expression.</param>
    public CalsarixInvalidGroupingException(string expression)
      : base("Invalid grouping expression: {Expression}")
    {
      Expression = expression;
    }
  }

  /// <summary>
  /// Represents errors that occur if the RQL parser is unable to define a new rule based on an existing one
  /// </summary>
  public class CalsarixReductionErrorException : CalsarixParserException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixReductionErrorException"/> class.
    /// </summary>
    /// <param name="rql">Rql</param>
    /// <param name="nearText">Near text</param>
    public CalsarixReductionErrorException(string rql, string nearText)
      : base($"Reduction error in RQL near \"{{NearText}}\".{Environment.NewLine}RQL: \"{{Rql}}\"", rql, nearText)
    {
    }
  }

  /// <summary>
  /// Represents Syntax errors that occur while parsing RQL.
  /// </summary>
  public class CalsarixSyntaxErrorException : CalsarixParserException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixSyntaxErrorException" /> class.
    /// </summary>
    /// <param name="rql">RQL</param>
    /// <param name="nearText">Near Text</param>
    public CalsarixSyntaxErrorException(string rql, string nearText)
      : base("WelraTro.Calsarix.Errors.RqlSyntaxError", $"Syntax error in RQL near \"{{NearText}}\".{Environment.NewLine}RQL: \"{{Rql}}\"", rql, nearText)
    {
    }
  }

  /// <summary>
  /// Represents errors that occur if the RQL parser is unable to parse the input string
  /// </summary>
  public class CalsarixUnknownTokenException : CalsarixParserException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CalsarixUnknownTokenException" /> class.
    /// </summary>
    /// <param name="rql">Rql</param>
    /// <param name="nearText">Near text</param>
    public CalsarixUnknownTokenException(string rql, string nearText)
      : base("Rql token not recognized near \"{NearText}\".", rql, nearText)
    {
    }
  }

  /// <summary>
  /// Represents errors related to dimension parameters.
  /// </summary>
  public class MetaParametersNotFoundException : UserFriendlyException
  {
    /// <summary>
    /// Gets or sets the name of the dimension.
    /// </summary>
    /// <value>The name of the dimension.</value>
    public string DimensionName { get; set; }

    /// <summary>
    /// Gets or sets the name of the parameter.
    /// </summary>
    /// <value>The name of the parameter.</value>
    public string ParameterName { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="MetaParametersNotFoundException"/> class.
    /// </summary>
    /// <param name="dimensionName">Name of the dimension.</param>
    /// <param name="parameterName">Name of the parameter.</param>
    public MetaParametersNotFoundException(string dimensionName, string parameterName)
      : base("WelraTro.Calsarix.Errors.MetaParametersNotFoundException", "A parameter with name {ParameterName} for dimension {DimensionName} was not found.")
    {
      DimensionName = dimensionName;
      ParameterName = parameterName;
    }
  }

  public class InvalidMetaParameterValue : UserFriendlyException
  {
    public string ParameterName { get; }
    public string ParameterValue { get; }
    public string ParameterType { get; }

    public InvalidMetaParameterValue(string parameterName, string value, string parameterType)
    : base("WelraTro.Calsarix.Errors.MetaParameterInvalidValue", "Meta parameter name {ParameterName} are not a valid {ParameterType}. Unable to convert value '{ParameterValue}'.")
    {
      ParameterName = parameterName;
      ParameterValue = value;
      ParameterType = parameterType;
    }
  }
}
namespace WelraTro.CALSARIX.Shared
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using WelraTro.Framework.Meta;
  using WelraTro.CALSARIX.Shared.Tree;
  using WelraTro.Toolkit.Data;

  /// <summary>
  /// Represents a <see cref="QueryTree"/> at the inception of its creation. A derived <see cref="QueryTree"/> exists at <see cref="Query"/> that can change over time.
  /// </summary>
  public class MetaQuery
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MetaQuery" /> class.
    /// </summary>
    /// <param name="index">The index.</param>
    public MetaQuery(long index = -1)
    {
      // The default of -1 is used when no index is given.
      Index = index;
      Query = new QueryTree();
      RemoveBlanks = false;
    }

    /// <summary>
    /// Gets the index of the query. Used by the UI to determine which respective Query object corresponds to a Query window tab.
    /// </summary>
    /// <value>The index.</value>
    public long Index { get; }

    /// <summary>
    /// Gets or sets the query.
    /// </summary>
    /// <value>The query.</value>
    public IQueryTree Query { get; set; }

    /// <summary>
    /// If <c>true</c>, removes the blank from the resultant DataTable/request even if there is no default results returned.
    /// </summary>
    /// <value>
    /// <c>true</c> if the 'Blank' attribute should be removed from the results; otherwise, <c>false</c>.
    /// </value>
    public bool RemoveBlanks { get; set; }

    /// <summary>
    /// Gets or sets the maximum number of rows to return with each query. Null means no maximum.
    /// </summary>
    public int? MaxAllowedRows { get; set; }
  }

  /// <summary>
  /// Extensions to <see cref="ICalsarixDataReader">ICalsarixDataReader</see> and <see cref="DataColumn">DataColumn</see>
  /// </summary>
  public static class MetaQueryExecutorExtensions
  {
    /// <summary>
    /// Creates a <see cref="DataTable" /> from <see cref="ICalsarixDataReader">ICalsarixDataReader</see> data.
    /// </summary>
    /// <param name="reader"><see cref="ICalsarixDataReader">ICalsarixDataReader</see> object to create a <see cref="DataTable" /> from.</param>
    /// <param name="tableName">Optional name to use for the resultant <see cref="DataTable" />.</param>
    /// <returns><see cref="DataTable" /> representation of the <see cref="ICalsarixDataReader">ICalsarixDataReader</see> data.</returns>
    public static DataTable ToDataTable(this ICalsarixDataReader reader, string tableName = null)
    {
      // The reader is disposed when this method returns, whether it completes or throws, so
      // callers must not use it afterwards.
      using (reader)
      {
        var dict = reader.ColumnInfoList;
        var metaAttributes = reader.MetaAttributes;

        // If no name is given, the table is named "Rql".
        var dataTable = new DataTable(tableName ?? "Rql");
        for (int i = 0; i < reader.FieldCount; i++)
        {
          // Column order and types follow the reader's field order, so GetValues below fills each
          // row array in the same positions.
          dataTable.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
        }
        while (reader.Read())
        {
          // A new array is needed for each row, because DataRowCollection.Add copies the values
          // into the row.
          var values = new object[reader.FieldCount];
          reader.GetValues(values);
          dataTable.Rows.Add(values);
        }

        foreach (DataColumn col in dataTable.Columns)
        {
          // Columns can be made read-only while the rows are added, so this flag is reset before
          // the table goes back to the caller.
          col.ReadOnly = false;
          // Every column name must have an entry in ColumnInfoList; a missing name throws
          // KeyNotFoundException from the dictionary indexer.
          col.SetProperties(dict[col.ColumnName]);
          if (metaAttributes.TryGetValue(col.ColumnName, out var attList))
          {
            // Only the first attribute mapped to a column is recorded. An empty list still adds
            // the three keys, each with a null value.
            var att = attList.FirstOrDefault();
            col.ExtendedProperties.Add("AttributeName", att?.LongName);
            col.ExtendedProperties.Add("AttributeType", att?.DataType);
            col.ExtendedProperties.Add("DimensionAttributeType", att?.AttributeType);
          }
        }

        return dataTable;
      }
    }

    internal static void SetProperties(this DataColumn col, QueryColumnInfo qci)
    {
      // MaxLength applies only to string columns. Other types get -1, which means no limit,
      // because setting a length on a non-string column throws.
      col.MaxLength = col.DataType == typeof(string) ? qci.ColumnSize : -1;
      // These keys are added with Add, so SetProperties must run only once per column. A second
      // call throws on the duplicate key.
      col.ExtendedProperties.Add("nullable", qci.AllowDbNull);
      col.ExtendedProperties.Add("sqltype", qci.DataTypeName);
      col.ExtendedProperties.Add("prec", qci.NumericPrecision);
      col.ExtendedProperties.Add("scale", qci.NumericScale);
    }

    /// <summary>
    /// Retrieves an Attribute Name from a DataColumn, if one exists in the ExtendedProperties
    /// </summary>
    /// <param name="column">The column to search</param>
    /// <returns>The connected Attribute's Name, or an empty string if not found</returns>
    public static string GetAttributeName(this DataColumn column)
    {
      // A key that is present but holds a null value, or a value that is not a string, gives null
      // here, not an empty string.
      if (column.ExtendedProperties.ContainsKey("AttributeName")) { return column.ExtendedProperties["AttributeName"] as string; }
      return string.Empty;
    }

    /// <summary>
    /// Retrieves a DataType from a DataColumn, if one exists in the ExtendedProperties
    /// </summary>
    /// <param name="column">The column to search</param>
    /// <returns>The connected Attribute's DataType, or DataType.String if not found</returns>
    public static DataType GetAttributeType(this DataColumn column)
    {
      // A null value stored under the key falls back to DataType.String, the same as a missing
      // key.
      if (column.ExtendedProperties.ContainsKey("AttributeType")) { return (DataType)(column.ExtendedProperties["AttributeType"] ?? DataType.Text); }
      return DataType.Text;
    }

    /// <summary>
    /// Retrieves a AttributeType from a DataColumn, if one exists in the ExtendedProperties
    /// </summary>
    /// <param name="column">The column to search</param>
    /// <returns>The connected Attribute's AttributeType, or AttributeType.Regular if not found</returns>
    public static DimensionAttributeType GetDimensionAttributeType(this DataColumn column)
    {
      // A null value stored under the key falls back to Regular, the same as a missing key.
      if (column.ExtendedProperties.ContainsKey("DimensionAttributeType")) { return (DimensionAttributeType)(column.ExtendedProperties["DimensionAttributeType"] ?? DimensionAttributeType.Group); }
      return DimensionAttributeType.Group;
    }
  }
}
namespace WelraTro.CALSARIX.Shared
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using WelraTro.Toolkit;

  /// <summary>
  /// General Message for treating error messages
  /// </summary>
  public class ModelObjectMessage
  {
    /// <summary>
    /// Gets the technical text of the message, usually given in the constructor.
    /// </summary>
    public string TechnicalTextTemplate { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelObjectMessage"/> class.
    /// </summary>
    /// <param name="technicalTextTemplate">Template of the technical message (ie, with parameter holes)</param>
    public ModelObjectMessage(string technicalTextTemplate)
    {
      TechnicalTextTemplate = technicalTextTemplate;
    }

    #region Optional Properties

    /// <summary>
    /// Gets or sets the attribute associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The attribute.
    /// </value>
    public string Attribute { get; set; }

    /// <summary>
    /// Gets or sets the AutoCondition associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The auto condition.
    /// </value>
    public string AutoCondition { get; set; }

    /// <summary>
    /// Gets or sets the Dimension associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The dimension.
    /// </value>
    public string Dimension { get; set; }

    /// <summary>
    /// Gets or sets the Formula associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The formula.
    /// </value>
    public string Formula { get; set; }

    /// <summary>
    /// Gets or sets the FunctionDefinition associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The function definition.
    /// </value>
    public string FunctionDefinition { get; set; }

    /// <summary>
    /// Gets or sets the KPI associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The kpi.
    /// </value>
    public string Kpi { get; set; }
    /// <summary>
    /// Gets or sets the kpi set.
    /// </summary>
    /// <value>The kpi set.</value>
    public string KpiSet { get; set; }
    /// <summary>
    /// Gets or sets the expression.
    /// </summary>
    /// <value>The expression.</value>
    public string Expression { get; set; }
    /// <summary>
    /// Gets or sets the expression set.
    /// </summary>
    /// <value>The expression set.</value>
    public string ExpressionSet { get; set; }

    /// <summary>
    /// Gets or sets the Link associated with the error.  Optional.
    /// </summary>
    /// <value>
    /// The link.
    /// </value>
    public string Link { get; set; }

    #endregion

    /// <summary>
    /// Returns a string representation of the error message.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      // The placeholder names in the template are filled from this object's properties, for
      // example {Dimension} or {Link}. Unset optional properties are null.
      return StringUtils.Format(TechnicalTextTemplate, this);
    }
  }
}
namespace WelraTro.CALSARIX.Shared
{
  using System.Collections.Generic;
  using System.Linq;
  using WelraTro.CALSARIX.Shared.Tree;

  /// <summary>
  /// Builds a collection of Query Node Attributes while ensuring uniqueness
  /// </summary>
  public class NodeAttributeBuilder : INodeAttributeBuilder
  {
    private readonly HashSet<QueryNodeAttribute> _attributeNodes;

    public NodeAttributeBuilder()
    {
      _attributeNodes = new HashSet<QueryNodeAttribute>();
    }

    public NodeAttributeBuilder(IEnumerable<QueryNodeAttribute> attributes)
    {
      // Seeding with existing nodes lets later lookups return those same instances. Duplicates
      // among the seed nodes collapse under the set's own equality.
      _attributeNodes = new HashSet<QueryNodeAttribute>(attributes);
    }

    /// <summary>
    /// Returns a single instance of attribute node as described by the parameters
    /// </summary>
    /// <param name="dimensionAttribute">The dimension attribute.</param>
    /// <param name="functionDefinition">The function definition.</param>
    /// <param name="linkChain">The link chain.</param>
    /// <returns>A single instance of QueryAttributeNode</returns>
    public QueryNodeAttribute GetAttributeNode(QueryNodeDimensionAttribute dimensionAttribute, QueryNodeFunctionDefinitionName functionDefinition = null, QueryNodeLinkChain linkChain = null)
    {
      var candidateToAdd = new QueryNodeAttribute
      {
        DimensionAttribute = dimensionAttribute,
        FunctionDefinition = functionDefinition,
        LinkChain = linkChain
      };

      // This is a linear search using Equals, not a hash lookup. Equal nodes always resolve to the
      // one instance already held, so later code can compare attribute nodes by reference.
      var existingNode = _attributeNodes.FirstOrDefault(node => node.Equals(candidateToAdd));

      if (existingNode != null)
      {
        return existingNode;
      }

      // The candidate is stored only when no equal node exists, so the set never holds two equal
      // nodes that could be handed out.
      _attributeNodes.Add(candidateToAdd);

      return candidateToAdd;
    }

    /// <summary>
    /// This overload never passes a link chain, so the node it returns always has a null LinkChain.
    /// </summary>
    public QueryNodeAttribute GetAttributeNode(string dimensionName, string attributeName, string functionDefintion = null)
    {
      // A null function definition name stays null rather than becoming a node wrapping null, so
      // it matches nodes built without a function.
      return GetAttributeNode(new QueryNodeDimensionAttribute(new QueryNodeIdentifier(dimensionName), new QueryNodeIdentifier(attributeName)), functionDefintion == null ? null : new QueryNodeFunctionDefinitionName(functionDefintion));
    }
  }

  /// <summary>
  /// This is a method to be used for reference based equality comparison, rather than GetHashCode overriding.
  /// </summary>
  public class ReferenceComparer<T> : IEqualityComparer<T>
    where T : QueryNode
  {
    /// <summary>
    /// Determines whether the specified objects are equal.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare.</param>
    /// <returns>true if the specified objects are equal; otherwise, false.</returns>
    public bool Equals(T x, T y)
    {
      // Two distinct nodes that compare equal by value are still treated as different here. Only
      // the same instance matches.
      return ReferenceEquals(x, y);
    }

    /// <summary>
    /// Returns a hash code for the specified object.
    /// </summary>
    /// <param name="obj">The <see cref="T:System.Object"/> for which a hash code is to be returned.</param>
    /// <returns>A hash code for the specified object.</returns>
    public int GetHashCode(T obj)
    {
      // This uses the identity hash, so it ignores any GetHashCode override on QueryNode and stays
      // consistent with ReferenceEquals.
      return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
    }
  }
}
namespace WelraTro.CALSARIX.Shared
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using WelraTro.CALSARIX.Shared.Tree;

  /// <summary>
  /// Collects the case expressions found in a retrieve list.
  /// </summary>
  public class CaseExpressionVisitor : DefaultQueryVisitor
  {
    List<QueryNodeCaseExpression> _nodeCaseExpressions;

    /// <summary>
    /// Gets the case expressions.
    /// </summary>
    /// <param name="retrieveList">The retrieve list.</param>
    /// <returns>IEnumerable&lt;QueryNodeCaseExpression&gt;.</returns>
    public IEnumerable<QueryNodeCaseExpression> GetCaseExpressions(QueryNodeRetrieveList retrieveList)
    {
      // A null list gives an empty result, and the collection from any earlier call is kept.
      if (retrieveList == null)
        return new QueryNodeCaseExpression[0];

      // Each call starts a new list, so a list returned earlier is not changed by later calls. The
      // visitor is not safe to share between concurrent calls because of this field.
      _nodeCaseExpressions = new List<QueryNodeCaseExpression>();

      retrieveList.Accept(this);

      return _nodeCaseExpressions;
    }

    /// <summary>
    /// Visits the case expression.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>QueryNode.</returns>
    public override QueryNode VisitCaseExpression(QueryNodeCaseExpression item)
    {
      // Returning null stops the visit from going into this case expression's children, so only
      // the outermost case expressions are collected, as far as DefaultQueryVisitor acts on the
      // return value.
      _nodeCaseExpressions.Add(item);
      return null;
    }
  }
}
