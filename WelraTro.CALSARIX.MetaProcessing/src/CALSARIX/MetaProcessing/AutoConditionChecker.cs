/*
 * Parses a dimension's auto-condition, after string replacement, with the Rql parser into a
 * predicate expression. It then either reports whether the condition is valid or splits it into
 * link conditions against the dimension's model. Both public methods go through
 * ParseAutoCondition, which adds to a message list shared across calls and never cleared. Only
 * messages added during the current parse make that parse fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.Globalization;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.MetaProcessing
{
	internal class AutoConditionChecker
	{
		private readonly INodeAttributeBuilder _attributeNodeBuilder;
		private readonly List<ModelObjectMessage> _messages;
		private readonly IStringReplacer _replacer;

		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoConditionChecker"/> class.
		/// </summary>
		internal AutoConditionChecker(INodeAttributeBuilder nodeAttributeBuilder, IStringReplacer replacer)
		{
			_attributeNodeBuilder = nodeAttributeBuilder;
			_replacer = replacer;
			_messages = new List<ModelObjectMessage>();
		}

		#endregion

		#region Implementation of MessageCreator

		/// <summary>
		/// Messages relevant to the latest check.
		/// </summary>
		/// <value>The messages.</value>
		internal IEnumerable<ModelObjectMessage> Messages { get { return _messages; } }
		#endregion

		public LinkConditionList AnalyzeAutoCondition(MetaDimension dim)
		{
			var result = new LinkConditionList();

			// A missing or empty condition gives an empty list, as does a parse that fails below.
			if (dim == null || string.IsNullOrEmpty(dim.AutoCondition))
			{
				return result;
			}

			var expressionNode = ParseAutoCondition(dim);

			if (expressionNode != null)
			{
				result = GetConditionList(expressionNode, dim.Model);
			}

			return result;
		}

		public bool CheckAutoCondition(MetaDimension dim)
		{
			if (dim == null || string.IsNullOrEmpty(dim.AutoCondition))
			{
				return true;
			}
			// error in formula -24320
			if (ParseAutoCondition(dim) != null)
			{
				return true;
			}

			// The joined text holds every message collected so far, including those from earlier
			// dimensions checked by this instance.
			dim.SetError(ErrorType.SyntaxErrorAutoCondition, string.Join(";", _messages.Select(msg => msg.ToString())));
			return false;
		}

		internal QueryNodePredicateExpression ParseAutoCondition(MetaDimension dimension)
		{
			//-24320 if no condition then nothing to check
			if (string.IsNullOrEmpty(dimension?.AutoCondition) || dimension.DimensionType == DimensionType.Factset)
			{
				return null;
			}

			IQueryTree queryRootNode = null;
			// The count is taken before parsing so that only messages from this dimension decide
			// the result.
			var messageCount = _messages.Count;

			try
			{
				var qryText = _replacer.Replace(dimension.AutoCondition);
				var parser = new RqlParser();
				var tree = parser.GetQueryTree(qryText, _attributeNodeBuilder, dimension.Name);
				queryRootNode = tree;
			}
			catch (UserFriendlyException)
			{
				_messages.Add(new ModelObjectMessage("Can't apply autocondition on {Dimension}")
					{
						Dimension = dimension.Name
					});
			}

			// This reads as (expression is predicate) == false, so a null tree after a parse
			// failure also lands here, and a failed parse then records two messages.
			if (queryRootNode?.Root.InnerExpression is QueryNodePredicateExpression == false)
			{
				_messages.Add(new ModelObjectMessage("The autocondition is incorrect for dimension '{Dimension}'.")
				{
					Dimension = dimension.Name
				});
			}

			// A message recorded while parsing this dimension makes this return null; messages of
			// earlier dimensions do not.
			if (_messages.Count > messageCount)
			{
				return null;
			}

			// The cast cannot fail here, because any other expression type added a message above
			// and returned null.
			return (QueryNodePredicateExpression)queryRootNode.Root.InnerExpression;
		}

		private static LinkConditionList GetConditionList(QueryNodePredicateExpression condition, MetaModel model)
		{
			// The visitor resolves the condition's parts against the model before they are copied
			// into a fresh list.
			var visitor = new ConditionPartVisitor();
			var conditionList = visitor.GetConditionParts(condition, model);
			var result = new LinkConditionList();
			result.AddRange(conditionList);
			return result;
		}
	}
}
