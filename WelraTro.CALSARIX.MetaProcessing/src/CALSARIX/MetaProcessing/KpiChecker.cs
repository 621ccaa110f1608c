/*
 * Checks a KPI formula by parsing it into a query tree. It records a message when parsing fails,
 * and otherwise reports the KPI as valid along with whether the parsed tree holds a function
 * definition name. Messages are kept on the checker and cleared at every parse, so Messages shows
 * only the latest call.
 */
namespace WelraTro.CALSARIX.MetaProcessing
{
    using System.Collections.Generic;
    using System.Linq;
    using Reporting;
    using Shared;
    using Shared.Tree;

    internal class KpiChecker
    {
        private readonly ExpressionResolver _expressionResolver;
        private readonly List<ModelObjectMessage> _messages;

        internal KpiChecker(ExpressionResolver expressionResolver)
        {
            _expressionResolver = expressionResolver;
            _messages = new List<ModelObjectMessage>();
        }

        internal IEnumerable<ModelObjectMessage> Messages => _messages;

        internal KpiValidationResult CheckKpi(Kpi kpi)
        {
            var item = ParseKpiDefinition(kpi);
            if (item == null)
            {
                // Joins every message gathered while parsing this KPI.
                return new KpiValidationResult
                {
                    IsValid = false,
                    Message = string.Join(", ", Messages.Select(msg => msg.ToString()))
                };
            }

            return new KpiValidationResult
            {
                IsValid = true,
                Message = string.Empty,
                ContainsPeriodFunction = new KpiDefinitionVisitor().HasFunctionDefinition(item)
            };
        }

        /// <summary>
        /// Returns null when parsing fails or when any message has built up on this checker
        /// during this call; messages from earlier calls are cleared first.
        /// </summary>
        internal QueryNode ParseKpiDefinition(Kpi kpi, INodeAttributeBuilder attributeNodeBuilder = null)
        {
            QueryNode item = null;
            _messages.Clear();
            try
            {
                // Callers may pass their own builder; otherwise each call makes a new
                // NodeAttributeBuilder.
                if (attributeNodeBuilder == null)
                {
                    attributeNodeBuilder = new NodeAttributeBuilder();
                }

                // No KPI resolver is passed, so only this single formula is parsed; ParseKpi
                // builds the KPI text from the formula mode.
                var visitor = new KpiVisitor(null, _expressionResolver, attributeNodeBuilder);
                item = visitor.ParseKpi(kpi);
            }
            catch
            {
                // Ignore
            }

            // Any exception from parsing is caught above and arrives here as a null item, so it is
            // reported only as this general message.
            if (item == null)
            {
                _messages.Add(new ModelObjectMessage("The KPI formula '{Formula}' could not be parsed.")
                {
                    Formula = kpi.Formula
                });
            }

            if (_messages.Count > 0)
            {
                return null;
            }

            return item;
        }
    }
}
