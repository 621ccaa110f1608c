/*
 * A dimension name written in brackets, with "ALL " in front when ShowNull is set, as in "ALL
 * [Customer]". Accept throws, so visitors can't walk it.
 */
using System;

namespace WelraTro.Reporting.Rql
{
	public class RqlDimension : IRqlPhrase
	{
		public RqlDimension()
		{ }

		public RqlDimension(string name, bool showNull)
		{
			Name = name;
			ShowNull = showNull;
		}

		[System.Xml.Serialization.XmlAttribute]
		public string Name { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public bool ShowNull { get; set; }

		public System.Text.StringBuilder ToString(System.Text.StringBuilder buf)
		{
			if (ShowNull)
			{
				buf.Append("ALL ");
			}
			return buf.Append("[" + Name + "]");
		}

		public object Accept(IRqlStatementVisitor visitor)
		{
			throw new NotSupportedException();
		}
	}
}
