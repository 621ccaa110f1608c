/*
 * Visitor contract for Rql statements. Each phrase appends its text to a given StringBuilder and
 * accepts a visitor, which has one method per phrase kind, from whole statements to columns,
 * conditions and meta parameters. Every visit returns object, so each visitor chooses its own
 * result type.
 */
using System.Text;

namespace WelraTro.Reporting.Rql
{
	public interface IRqlPhrase
	{
		StringBuilder ToString(StringBuilder buf);

		object Accept(IRqlStatementVisitor visitor);
	}

	public interface IRqlStatementVisitor
	{
		#region Methods

		object VisitRqlStatement(RqlStatement item);

		object VisitRqlColumn(RqlColumn item);

		object VisitKpiColumn(KpiColumn item);

		object VisitTreeColumn(TreeColumn item);

		object VisitCaseColumn(CaseColumn item);

		object VisitMultiCaseColumn(MultiCaseColumn item);

		object VisitExpressionColumn(RqlExpressionColumn item);

		object VisitRqlCondition(RqlCondition item);

		object VisitRqlConditionRaw(RqlConditionRaw item);

		object VisitRqlFalseCondition(RqlFalseCondition item);

		object VisitRqlTrueCondition(RqlTrueCondition item);

		object VisitRqlConditionList(RqlConditionList item);

		object VisitRqlColumnList(RqlColumnList item);

		object VisitRqlMetaParameter(RqlMetaParameter item);

		object VisitRqlMetaParameterList(RqlMetaParameterList item);

		#endregion
	}
}
