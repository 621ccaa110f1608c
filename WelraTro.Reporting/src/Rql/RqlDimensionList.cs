/*
 * A comma-separated dimension list rendered under the LINK keyword; visiting it throws
 * NotSupportedException.
 */
using System;


namespace WelraTro.Reporting.Rql
{
	public class RqlDimensionList : OptionalList<RqlDimension>
	{
		internal RqlDimensionList() : base("LINK", ",")
		{ }

		public override object Accept(IRqlStatementVisitor visitor)
		{
			throw new NotSupportedException();
		}
	}
}
