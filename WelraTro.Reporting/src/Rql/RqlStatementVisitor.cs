/*
 * Turns a statement, a single column or a condition list into RQL text by double dispatch. DoVisit
 * replaces the shared StringBuilder and calls Accept on the item; each Visit method appends its
 * part and recurses into nested lists and conditions through Accept. The aggregated flag given at
 * construction decides whether plain, CASE and expression columns get an aggregation prefix. Every
 * kind of condition goes through HandleCondition, which writes the logical connector and
 * parentheses around its body. Because _buf is one field replaced by each DoVisit, one visit must
 * finish before the next DoVisit starts.
 */
using System;
using System.Linq;
using System.Text;
using WelraTro.Core;
using Environment = System.Environment;

namespace WelraTro.Reporting.Rql
{
    public class RqlStatementVisitor : IRqlStatementVisitor
    {
        private const string ColumnIndent = @"  ";
        /// <summary>
        /// Puts every column after the first on a new line, after a comma, indented two spaces.
        /// </summary>
        private static readonly string ColumnSeparator = string.Concat(@",", Environment.NewLine, ColumnIndent);
        /// <summary>
        /// Only DoVisit creates this, so calling a Visit method directly before any DoVisit finds
        /// it null.
        /// </summary>
        private StringBuilder _buf;
        private readonly bool _aggregated;

        public RqlStatementVisitor(bool aggregated)
        {
            _aggregated = aggregated;
        }

        public string DoVisit(RqlStatement statement)
        {
            _buf = new StringBuilder();
            statement.Accept(this);
            return _buf.ToString();
        }

        public string DoVisit(RqlColumnBase col)
        {
            _buf = new StringBuilder();
            col.Accept(this);
            return _buf.ToString();
        }

        public string DoVisit(RqlConditionList statement)
        {
            _buf = new StringBuilder();
            statement.Accept(this);
            return _buf.ToString();
        }

        #region Unbound

        /// <summary>
        /// Same layout as RqlStatement.ToString but without a LinkAll section; the keyword and
        /// column lines appear only when there are columns.
        /// </summary>
        public object VisitRqlStatement(RqlStatement item)
        {
            if (item.Columns.Count > 0)
            {
                if (item.Limit > 0)
                    _buf.AppendFormat($"{RqlStatement.Keyword} TOP {item.Limit}");
                else
                    _buf.Append(RqlStatement.Keyword);
                _buf.AppendLine();
                item.Columns.Accept(this);
            }

            item.Conditions.Accept(this);
            item.Filters.Accept(this);
            item.Parameters.Accept(this);

            return null;
        }

        /// <summary>
        /// Layout is alias, aggregation name when aggregated, then parentheses holding attribute,
        /// function, factor, sort order and ALL. Example: alias A, Sum, dimension D, attribute X,
        /// descending, aggregated gives "[A] : SUM([D].[X], DESC)".
        /// </summary>
        public object VisitRqlColumn(RqlColumn item)
        {
            AppendAlias(item);

            if (_aggregated)
                AppendAggregation(item);

            _buf.Append('(');
            _buf.Append(GenerateRqlAttribute(item));
            AppendFunction(item);
            AppendFactor(item);
            AppendSortOrder(item);
            AppendAll(item);
            _buf.Append(')');

            return null;
        }

        public object VisitKpiColumn(KpiColumn item)
        {
            // Each dot-separated part is bracketed, so a.b gives KPI([a].[b]); unlike plain
            // columns, the function goes after the closing parenthesis.
            var parts = item.Attribute.Split('.');

            AppendAlias(item);
            _buf.Append("KPI(");
            _buf.Append("[" + string.Join("].[", parts) + "]");
            AppendSortOrder(item);
            _buf.Append(")");

            AppendFunction(item);

            return null;
        }

        public object VisitTreeColumn(TreeColumn item)
        {
            AppendAlias(item);

            // The attribute is bracketed whole without splitting; a TreeProperty, when set,
            // follows after a dot.
            _buf.Append($"TREE([{item.Attribute}])");
            if (item.TreeProperty != null)
            {
                _buf.Append($".{item.TreeProperty}");
            }

            return null;
        }

        public object VisitCaseColumn(CaseColumn item)
        {
            AppendAlias(item);

            // The CASE gets a prefix only when none of its conditions is aggregated itself and the
            // column has an aggregation. The enum name is written as it stands, not upper-cased as
            // AppendAggregation does.
            if (_aggregated)
            {
                if (item.Conditions.All(c => c.Aggregate == RqlAggregation.None) &&
                    item.Aggregate != RqlAggregation.None)
                {
                    _buf.Append(Enum.GetName(typeof(RqlAggregation), item.Aggregate));
                }
            }

            _buf.Append("(CASE WHEN (");
            item.Conditions.Accept(this);
            _buf.Append("  ) THEN " + item.LeftExpression + " ELSE " + item.RightExpression + " END)");
            return null;
        }

        public object VisitMultiCaseColumn(MultiCaseColumn item)
        {
            AppendAlias(item);

            if (_aggregated)
            {
                // Same rule as a single CASE, checked over every condition of every WHEN branch.
                if (item.Statements.All(s => s.Conditions.All(c => c.Aggregate == RqlAggregation.None)) &&
                    item.Aggregate != RqlAggregation.None)
                {
                    _buf.Append(Enum.GetName(typeof(RqlAggregation), item.Aggregate));
                }
            }

            _buf.Append("(CASE ");
            foreach (var statement in item.Statements)
            {
                _buf.Append("WHEN (");
                statement.Conditions.Accept(this);
                _buf.AppendLine(") THEN " + statement.Expression + " ");
            }
            // A blank ElseExpression leaves out the ELSE branch, so the CASE ends straight after
            // the last WHEN.
            if (!string.IsNullOrWhiteSpace(item.ElseExpression))
            {
                _buf.AppendLine("ELSE " + item.ElseExpression + " ");
            }

            _buf.Append("END)");
            return null;
        }

        public object VisitExpressionColumn(RqlExpressionColumn item)
        {
            AppendAlias(item);

            if (_aggregated)
            {
                // Expression columns get a prefix only for a real aggregation; unlike
                // VisitRqlColumn, None writes nothing rather than MAX.
                if (item.Aggregate != RqlAggregation.None)
                {
                    _buf.Append(Enum.GetName(typeof(RqlAggregation), item.Aggregate));
                }
            }

            _buf.Append("(");
            _buf.Append(item.Expression);
            _buf.Append(")");
            return null;
        }

        public object VisitRqlCondition(RqlCondition item)
        {
            return HandleCondition(item, () =>
            {
                // Operator None writes no comparison, leaving only the connector and parentheses,
                // which is how Combine's AND marker renders.
                if (item.Operator == RqlOperator.None) return;

                // Negated operators get a NOT prefix here and then share the positive keyword in
                // the switch below.
                if (item.Operator == RqlOperator.NotContains || item.Operator == RqlOperator.NotBeginsWith) _buf.Append("NOT ");
                // An aggregated condition is prefixed with the upper-cased name and a dot, for
                // example SUM.[D].[X].
                if (item.Aggregate != RqlAggregation.None) _buf.Append(item.Aggregate.ToString().ToUpper() + ".");
                _buf.Append(GenerateRqlAttribute(item));
                if (!string.IsNullOrEmpty(item.Function))
                {
                    _buf.Append($"({item.Function})");
                }
                switch (item.Operator)
                {
                    case RqlOperator.Equal:
                        _buf.Append(" = ");
                        break;
                    case RqlOperator.In:
                        // This parenthesis is closed after the value list below.
                        _buf.Append(" IN (");
                        break;
                    case RqlOperator.NotEqual:
                        _buf.Append(" <> ");
                        break;
                    case RqlOperator.LessThan:
                        _buf.Append(" < ");
                        break;
                    case RqlOperator.GreaterThan:
                        _buf.Append(" > ");
                        break;
                    case RqlOperator.LessThanOrEqual:
                        _buf.Append(" <= ");
                        break;
                    case RqlOperator.GreaterThanOrEqual:
                        _buf.Append(" >= ");
                        break;
                    case RqlOperator.BeginsWith:
                    case RqlOperator.NotBeginsWith:
                        _buf.Append(" BEGINS WITH ");
                        break;
                    case RqlOperator.EndsWith:
                        _buf.Append(" ENDS WITH ");
                        break;
                    case RqlOperator.Contains:
                    case RqlOperator.NotContains:
                        _buf.Append(" CONTAINS ");
                        break;
                    case RqlOperator.Like:
                        _buf.Append(" LIKE ");
                        break;
                }

                if (item.Operator == RqlOperator.In)
                {
                    // An empty IN list becomes *,NULL, giving [D].[X] IN (*,NULL). Every other
                    // operator needs an expression and throws with the text written so far.
                    _buf.Append(string.IsNullOrEmpty(item.Expression) ? "*,NULL" : item.Expression).Append(')');
                }
                else
                {
                    if (string.IsNullOrEmpty(item.Expression))
                    {
                        throw new RqlStatementException("Filter value missing" + Environment.NewLine + _buf?.ToString());
                    }

                    _buf.Append(item.Expression);
                }

                // The trailing space separates this condition from whatever the list writes next.
                _buf.Append(' ');
            });
        }

        public object VisitRqlConditionRaw(RqlConditionRaw item)
        {
            return HandleCondition(item, () =>
            {
                _buf.Append(item.Expression);
            });
        }

        public object VisitRqlFalseCondition(RqlFalseCondition item)
        {
            return HandleCondition(item, () =>
            {
                // A fixed comparison that is always false; its true counterpart below writes 2=2.
                _buf.Append("2=0");
            });
        }

        public object VisitRqlTrueCondition(RqlTrueCondition item)
        {
            return HandleCondition(item, () =>
            {
                _buf.Append("2=2");
            });
        }

        #endregion Unbound

        #region Bound

        /// <summary>
        /// Writes the connector, then "(" if the Left flag is set, the body, and ")" if the Right
        /// flag is set; one condition can carry both flags.
        /// </summary>
        private object HandleCondition(RqlConditionBase item, Action fct)
        {
            AddLogicalString(item.LogicalOperator);

            if (item.Parenthesis.HasFlag(RqlParenthesis.Left))
            {
                _buf.Append("(");
            }

            fct();

            if (item.Parenthesis.HasFlag(RqlParenthesis.Right))
            {
                _buf.Append(")");
            }

            return null;
        }

        public object VisitRqlConditionList(RqlConditionList item)
        {
            // Validation runs before anything is written, even for an empty list.
            RqlHelper.Validate(item.Conditions);

            if (item.Count > 0)
            {
                // Lists without a Keyword use a four-space indent, keyworded lists two. Each
                // condition starts on a new line and the block ends with a newline; an empty list
                // writes nothing, not even its keyword.
                string indent = Environment.NewLine + (item.Keyword == null ? @"    " : ColumnIndent);

                _buf.Append(item.Keyword);
                foreach (var condition in item)
                {
                    _buf.Append(indent);
                    condition.Accept(this);
                }

                _buf.AppendLine();
            }

            return null;
        }

        public object VisitRqlColumnList(RqlColumnList item)
        {
            // First throws on an empty list; VisitRqlStatement only reaches this after checking
            // that Columns is non-empty.
            var first = item.First();
            foreach (var column in item)
            {
                _buf.Append(ReferenceEquals(first, column) ? ColumnIndent : ColumnSeparator);
                column.Accept(this);
            }

            _buf.AppendLine();
            return null;
        }

        public object VisitRqlMetaParameter(RqlMetaParameter item)
        {
            // Visited directly in 'visitRqlMetaParameterList'
            return null;
        }

        public object VisitRqlMetaParameterList(RqlMetaParameterList item)
        {
            if (item.Any())
            {
                _buf.AppendLine("PARAMETERS ");
                _buf.Append(ColumnIndent);
                // Writes each parameter the same way RqlMetaParameter.ToString does, with a blank
                // formula written as ''.
                _buf.AppendLine(string.Join(@", ", item.Select(p => "[" + p.DimensionName + "].[" + p.Name + "] = " + (string.IsNullOrWhiteSpace(p.Formula) ? "''" : p.Formula))));
            }

            return null;
        }

        #endregion Bound

        #region Aux

        public string GenerateRqlAttribute(RqlAttribute item)
        {
            StringBuilder buf = new StringBuilder();

            // For dimension KPI the dimension itself is not written and each dotted part is
            // bracketed, so a.b gives [a].[b]. Otherwise D and X give [D].[X], and a null
            // dimension gives just [X].
            if (item.Dimension == "KPI")
            {
                var parts = item.Attribute.Split('.');
                buf.Append(string.Concat("[", string.Join("].[", parts), "]"));
            }
            else
            {
                if (item.Dimension != null)
                {
                    buf.Append(string.Concat("[", item.Dimension, "]."));
                }

                buf.Append("[" + item.Attribute + "]");
            }

            return buf.ToString();
        }

        protected void AppendAlias(RqlColumnBase item)
        {
            if (!string.IsNullOrEmpty(item.Alias))
            {
                _buf.Append($"[{item.Alias}] : ");
            }
        }

        protected void AppendFunction(RqlColumnBase item)
        {
            if (!string.IsNullOrEmpty(item.Function))
            {
                _buf.Append($"({item.Function})");
            }
        }

        protected void AppendSortOrder(RqlSortable item)
        {
            // Ascending writes ORDER, descending DESC, and any other sorting writes nothing.
            if (item.Sorting == RqlSorting.Ascending)
            {
                _buf.Append(", ORDER");
            }
            else if (item.Sorting == RqlSorting.Descending)
            {
                _buf.Append(", DESC");
            }
        }

        private void AppendFactor(RqlColumn item)
        {
            // The factor attribute is written as a multiplication only when both names are
            // non-blank. A nonzero Factor then adds a division in invariant culture, so 0.5 gives
            // /0.5 whatever the current locale; zero adds nothing.
            if (!string.IsNullOrWhiteSpace(item.FactorDimensionName) && !string.IsNullOrWhiteSpace(item.FactorAttributeName))
            {
                _buf.Append($"*[{item.FactorDimensionName}].[{item.FactorAttributeName}]");
            }

            if (Math.Abs(item.Factor) > double.Epsilon)
            {
                _buf.Append($"/{item.Factor.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
            }
        }

        private void AppendAggregation(IRqlAggregatable item)
        {
            string aggr;
            switch (item.Aggregate)
            {
                // None is written as MAX, so unaggregated columns still get an aggregate in
                // aggregated mode. Average becomes AVG, and every other value is its upper-cased
                // enum name.
                case RqlAggregation.None:
                    aggr = RqlAggregation.Max.ToString().ToUpper();
                    break;

                case RqlAggregation.Average:
                    aggr = "AVG";
                    break;

                default:
                    aggr = Enum.GetName(typeof(RqlAggregation), item.Aggregate).ToUpper();
                    break;
            }
            _buf.Append(aggr);
        }

        private void AppendAll(RqlColumn item)
        {
            if (item.All)
            {
                _buf.Append(", ALL");
            }
        }

        private void AddLogicalString(RqlLogicalOperator op)
        {
            if (op != RqlLogicalOperator.None)
            {
                // And takes precedence over Or if both flags are set, and Not is added after
                // either, so And with Not gives "AND NOT ".
                if (op.HasFlag(RqlLogicalOperator.And)) _buf.Append("AND ");
                else if (op.HasFlag(RqlLogicalOperator.Or)) _buf.Append("OR ");

                if (op.HasFlag(RqlLogicalOperator.Not)) _buf.Append("NOT ");
            }
        }

        #endregion Aux
    }
}
