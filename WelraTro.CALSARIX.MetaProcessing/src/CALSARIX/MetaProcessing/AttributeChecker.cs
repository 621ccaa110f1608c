using System;
using System.Collections.Generic;
using WelraTro.Framework.Meta;
using WelraTro.Globalization;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.MetaProcessing
{
	/// <summary>
	/// Checks that an Rql attribute has a formula and that the formula forms a valid query tree.
	/// </summary>
	internal class AttributeChecker
	{
		private readonly INodeAttributeBuilder _attributeNodeBuilder;
		/// <summary>
		/// Accumulates across calls and is never cleared, so messages from earlier attributes stay
		/// in Messages.
		/// </summary>
		private readonly List<ModelObjectMessage> _messages;
		private readonly RqlParser _parser;

		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeChecker"/> class.
		/// </summary>
		internal AttributeChecker(INodeAttributeBuilder nodeAttributeBuilder)
		{
			_parser = new RqlParser();
			_attributeNodeBuilder = nodeAttributeBuilder;
			_messages = new List<ModelObjectMessage>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeChecker"/> class with a default node attribute builder.
		/// </summary>
		internal AttributeChecker()
		{
			_parser = new RqlParser();
			_attributeNodeBuilder = new NodeAttributeBuilder();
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

		/// <summary>
		/// Checks the attribute.
		/// </summary>
		/// <param name="attr">The attribute.</param>
		/// <param name="replacer">The string replacer.</param>
		public bool CheckAttribute(DimensionAttribute attr, IStringReplacer replacer)
		{
			// A null attribute fails, while an attribute whose formula type is not Rql passes
			// unchecked.
			bool res = attr != null;
			if (res && (attr.FormulaType == FormulaType.Rql))
			{
				// -24320 rql type must have formula
				var formula = attr.Formula;
				if (string.IsNullOrEmpty(formula))
				{
					attr.SetError(ErrorType.FormulaNotset);
					_messages.Add(new ModelObjectMessage("Rql formula missing for attribute [{Dimension}].[{Attribute}].")
						{
							Dimension = attr.MetaDimension.Name,
							Attribute = attr.Name
						});
					// Both error types are set on a missing formula; SetError is called twice in a
					// row.
					attr.SetError(ErrorType.ErrorInRqlFormula);
					res = false;
				}
				else
				{
					IQueryTree tree = null;
					try
					{
						// Placeholders are replaced before parsing, so the parser only sees the
						// substituted text; a UserFriendlyException from either step lands in the
						// same catch.
						formula = replacer.Replace(formula);
						// -24320 rql must be able to parse
						tree = _parser.GetQueryTree(formula, _attributeNodeBuilder, attr.MetaDimension.Name);
					}
					catch (UserFriendlyException)
					{
						_messages.Add(new ModelObjectMessage("Rql formula for attribute [{Dimension}].[{Attribute}] can't be replaced.")
						{
							Dimension = attr.MetaDimension.Name,
							Attribute = attr.Name
						});
						attr.SetError(ErrorType.ErrorInRqlFormula);
						return false;
					}

					// A parse that yields no tree, no root or no inner expression counts as
					// invalid, reported with the unreplaced formula text.
					if (tree?.Root?.InnerExpression == null)
					{
						_messages.Add(new ModelObjectMessage("Invalid Rql formula '{Formula}' invalid  for attribute [{Dimension}].[{Attribute}].")
							{
								Formula = attr.Formula,
								Dimension = attr.MetaDimension.Name,
								Attribute = attr.Name
							});
						attr.SetError(ErrorType.ErrorInRqlFormula);
						return false;
					}

					// Reached only for an Rql formula that parsed to a non-empty expression.
					attr.SetValid();
					return true;
				}
			}
			return res;
		}
	}
}
