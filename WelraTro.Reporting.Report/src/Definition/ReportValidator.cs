/*
 * Checks a report definition against a context and collects translatable messages for deprecated
 * dimensions, deprecated attributes and missing expressions. Validate gathers the distinct
 * attributes used by every mapping's layout in all Excel parts and passes them to the attribute
 * check, then to the dimension check. It then gathers node references from each layout item's
 * filter groups, one per path, for the deleted-expression check. Each check adds at most one
 * message, joining all its hits into one comma-separated argument. Messages build up across calls,
 * since nothing clears the list.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    public class ReportValidator
    {
        /// <summary>
        /// A translation key plus the arguments to format into the translated text; every message
        /// here carries one argument, the joined list of hits.
        /// </summary>
        public struct ValidationMessage
        {
            public string TranslationKey { get; set; }
            public object[] TranslationData { get; set; }
        }

        private readonly ReportValidatorContext _context;

        public ICollection<ValidationMessage> ValidationMessages { get; } = new List<ValidationMessage>();

        public ReportValidator(ReportValidatorContext context)
        {
            _context = context;
        }

        public void Validate(ReportDefinition def)
        {
            var allUsedAttributes = def.Excel.SelectMany(e => e.Mappings.SelectMany(m => m.LayoutDefinition.GetUsedAttributes()))
                .Distinct().ToList();
            ValidateDeprecatedAttributes(allUsedAttributes);
            ValidateDeprecatedDimensions(allUsedAttributes);

            var nodeReferences = def.Excel
                .SelectMany(e => e.Mappings
                .SelectMany(m => m.LayoutDefinition.Items
                .SelectMany(x => x.SelectionElement.FilterGroups.NodeReferences)))
                .DistinctBy(d => d.Path).ToList();
            ValidateDeletedExpressions(nodeReferences);
        }

        private void ValidateDeprecatedDimensions(List<(string dimensionName, string aliasName)> allUsedAttributes)
        {
            var deprecatedMessages = new List<string>();

            // Several attributes can share a dimension, so names are made distinct first; e.g.
            // (Geo, Region) and (Geo, Country) test Geo only once.
            foreach (var dimensionName in allUsedAttributes.Select(a => a.dimensionName).Distinct())
            {
                if (_context.IsDeprecated(dimensionName))
                {
                    // Each entry is the quoted display name followed by the raw name, as
                    // 'Geography' (Geo).
                    deprecatedMessages.Add($"'{_context.GetDisplayName(dimensionName)}' ({dimensionName})");
                }
            }

            if (deprecatedMessages.Any())
            {
                ValidationMessages.Add(new ValidationMessage
                {
                    TranslationKey = "ReportValidationDeprecatedDimension",
                    TranslationData = new object[] { string.Join(", ", deprecatedMessages) }
                });
            }
        }

        private void ValidateDeprecatedAttributes(List<(string dimensionName, string aliasName)> allUsedAttributes)
        {
            var deprecatedMessages = new List<string>();

            foreach (var tuple in allUsedAttributes)
            {
                // Builds the dotted unique name that the context checks, e.g. (Geo, Region) gives
                // Geo.Region.
                var uniqueName = $"{tuple.dimensionName}.{tuple.aliasName}";

                if (_context.IsDeprecated(uniqueName))
                {
                    deprecatedMessages.Add($"{_context.GetDisplayName(uniqueName)} ({uniqueName})");
                }
            }

            if (deprecatedMessages.Any())
            {
                ValidationMessages.Add(new ValidationMessage
                {
                    TranslationKey = "ReportValidationDeprecatedAttribute",
                    TranslationData = new object[] { string.Join(", ", deprecatedMessages) }
                });
            }
        }

        private void ValidateDeletedExpressions(List<NodeReference> nodeReferences)
        {
            var deletedPaths = new List<string>();

            foreach (var nodeReference in nodeReferences)
            {
                if (_context.IsExpressionMissing(nodeReference))
                {
                    // A null path is listed as an empty string.
                    deletedPaths.Add(nodeReference.Path ?? "");
                }
            }

            if (deletedPaths.Any())
            {
                ValidationMessages.Add(new ValidationMessage
                {
                    TranslationKey = "ReportValidationDeletedExpression",
                    TranslationData = new object[] { string.Join(", ", deletedPaths) }
                });
            }
        }
    }
}
