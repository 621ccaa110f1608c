/*
 * Models one RETRIEVE query as separate parts (columns, conditions, filters, meta parameters,
 * link-all dimensions and a row limit) that extension methods fill in. ToString writes the parts
 * in a fixed order: keyword and columns, conditions, filters, link-all dimensions, parameters.
 * Accept instead hands the statement to an IRqlStatementVisitor, whose VisitRqlStatement below
 * writes the same parts except LinkAll. The extension methods and both renderers share the same
 * list instances, which are created once and never replaced.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Rql
{
    public class RqlStatement
    {
        public const string Keyword = "RETRIEVE";

        public RqlColumnList Columns { get; } = new RqlColumnList();

        /// <summary>
        /// The two lists differ only by their isFilter flag; AllConditions yields every entry of
        /// Conditions first, then every entry of Filters.
        /// </summary>
        public RqlConditionList Conditions { get; } = new RqlConditionList(isFilter: false);
        public RqlConditionList Filters { get; } = new RqlConditionList(isFilter: true);

        public RqlMetaParameterList Parameters { get; } = new RqlMetaParameterList();

        public RqlDimensionList LinkAll { get; } = new RqlDimensionList();

        public bool HasColumns => Columns.Count > 0;

        public bool HasColumn(string alias) => Columns.Contains(alias);

        /// <summary>
        /// Zero or less means no TOP clause; for example, 10 gives "RETRIEVE TOP 10" on the first
        /// line.
        /// </summary>
        public int Limit { get; set; }

        public IEnumerable<RqlCondition> AllConditions
        {
            get
            {
                foreach (RqlCondition cond in Conditions)
                {
                    yield return cond;
                }

                foreach (RqlCondition filter in Filters)
                {
                    yield return filter;
                }
            }
        }

        public override string ToString()
        {
            return ToString(aggregated: true);
        }

        public string ToString(bool aggregated)
        {
            return ToString(aggregated, false);
        }

        public string ToString(bool aggregated, bool singleLine)
        {
            var buf = new StringBuilder();

            // Without columns the keyword line is skipped entirely, so the text starts with
            // whichever condition, filter, link-all or parameter section is non-empty.
            if (Columns.Count > 0)
            {
                if (Limit > 0)
                    buf.AppendFormat($"{Keyword} TOP {Limit}");
                else
                    buf.Append(Keyword);
                buf.AppendLine();
                Columns.ToString(buf, aggregated);
            }

            Conditions.ToString(buf);
            Filters.ToString(buf);
            LinkAll.ToString(buf);
            Parameters.ToString(buf);

            if (singleLine)
            {
                // Single-line mode turns every newline into a space, runs the text through
                // StringUtils.RemoveMultiple with a space character, and trims both ends.
                buf.Replace(Environment.NewLine, " ");
                var str = buf.ToString();
                return StringUtils.RemoveMultiple(str, ' ').Trim();
            }
            else
            {
                return buf.ToString();
            }
        }

        public object Accept(IRqlStatementVisitor visitor)
        {
            return visitor.VisitRqlStatement(this);
        }
    }
}
