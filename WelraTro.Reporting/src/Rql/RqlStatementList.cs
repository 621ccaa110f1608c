/*
 * OptionalList renders a list of phrases only when it has items: the keyword on its own line, each
 * item indented by two spaces, the separator plus a newline between items, and a final newline.
 * RqlConditionList uses CONDITION or FILTER as its keyword with an empty separator. Before
 * writing, it runs RqlHelper.Validate over its RqlCondition items, which rewrites their logical
 * operators and parenthesis flags in place. Subclasses pass their own item rendering through the
 * ToStringInvoker delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Rql
{
	[XmlInclude(typeof(RqlDimension))]
	[XmlInclude(typeof(RqlAttribute))]
	public abstract class OptionalList<T> : List<T> where T : IRqlPhrase
	{
		private readonly string _separator;
		public string Keyword { get; }


		protected OptionalList()
		{ }

		protected internal OptionalList(string keyWord, string separator)
		{
			Keyword = keyWord;
			_separator = separator;
		}

		public virtual StringBuilder ToString(StringBuilder buf)
		{
			return ToString(buf, (sameBuf, itemIndex) => this[itemIndex].ToString(buf));
		}

		public string RemoveKeyword(string s)
		{
			// The match ignores case, so "link a" with keyword LINK returns "a".
			if (s.StartsWith(Keyword, System.StringComparison.InvariantCultureIgnoreCase))
			{
				s = s.Substring(Keyword.Length).Trim();
			}
			return s;
		}

		protected delegate void ToStringInvoker(StringBuilder buf, int itemIndex);

		protected StringBuilder ToString(StringBuilder buf, ToStringInvoker invoker)
		{
			// An empty list writes nothing, not even its keyword.
			if (Count > 0)
			{
				if (!string.IsNullOrEmpty(Keyword))
				{
					buf.AppendLine(Keyword);
				}
				for (var i = 0; i < Count; i++)
				{
					buf.Append("  ");
					invoker.Invoke(buf, i);
					if (i < Count - 1)
					{
						// With a "," separator and items a and b the output is "  a,\n  b\n".
						buf.AppendLine(_separator);
					}
				}
				buf.AppendLine();
			}
			return buf;
		}

		public abstract object Accept(IRqlStatementVisitor visitor);
	}

	[XmlInclude(typeof(RqlConditionBase))]
	[XmlInclude(typeof(RqlCondition))]
	[XmlInclude(typeof(RqlFalseCondition))]
	[XmlInclude(typeof(RqlTrueCondition))]
	public class RqlConditionList : OptionalList<RqlConditionBase>
	{
		public const string KeywordCondition = "CONDITION";
		public const string KeywordFilter = "FILTER";

		public RqlConditionList()
		{ }

		internal RqlConditionList(bool isFilter) : base(isFilter ? KeywordFilter : KeywordCondition, string.Empty)
		{ }

		/// <summary>
		/// Only items that are RqlCondition, or derive from it, are listed, so only those are
		/// validated before rendering.
		/// </summary>
		public IEnumerable<IRqlCondition> Conditions => this.OfType<RqlCondition>();

		public override StringBuilder ToString(StringBuilder buf)
		{
			// Validation runs on every render and changes the items themselves, not a copy.
			RqlHelper.Validate(Conditions);
			return base.ToString(buf);
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitRqlConditionList(this);
		}
	}
}
