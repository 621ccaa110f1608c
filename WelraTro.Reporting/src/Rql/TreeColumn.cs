/*
 * Renders a tree column as the alias followed by "TREE([name])", optionally narrowed to one
 * property with a trailing ".Property". The aggregated flag has no effect and there is no sort
 * order. Equality and the hash add TreeProperty to the base comparison.
 */
using System;

namespace WelraTro.Reporting.Rql
{
	public class TreeColumn : RqlColumnBase
	{
		public TreeColumn()
		{ }

		public TreeColumn(string treeName)
			: base(treeName)
		{ }

		public TreeColumn(string treeName, string alias)
			: base(treeName)
		{
			Alias = alias;
		}

		/// <summary>Limit result to specific field property</summary>
		/// <example>BusinessDate.ID</example>
		/// <value>Tree property name (ID, etc.) to extract from tree field.</value>
		[System.Xml.Serialization.XmlAttribute]
		public string TreeProperty { get; set; }

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf, bool aggregated)
		{
			// With Attribute "BusinessDate" and TreeProperty "ID" this gives
			// "TREE([BusinessDate]).ID"; a null property adds nothing, while an empty string adds
			// a lone ".".
			return AppendAlias(buf).Append("TREE([" + Attribute + "])").Append(TreeProperty != null ? "." + TreeProperty : "");
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitTreeColumn(this);
		}

		public override bool Equals(object obj)
		{
			return obj is TreeColumn && Equals((TreeColumn)obj);
		}

		protected bool Equals(TreeColumn other)
		{
			return base.Equals(other) && TreeProperty == other.TreeProperty;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (base.GetHashCode()*397) ^ (TreeProperty != null ? TreeProperty.GetHashCode() : 0);
			}
		}
	}
}
