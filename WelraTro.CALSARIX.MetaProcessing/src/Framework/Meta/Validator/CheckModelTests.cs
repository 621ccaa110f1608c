/*
 * Runs consistency checks over meta models and collects the findings as TestResult values, which
 * ToDataTable can flatten into a table. RunAllTests drives the checks. Model and module checks
 * read the design model, while the dimension, attribute and link checks walk the test model. Each
 * check returns the shared NoProblem value on success, or a result from a MakeTestResult overload.
 * That overload reports against the matching design-model object when one can be found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace WelraTro.Framework.Meta.Validator
{
    public static class CheckModelTests
    {
        /// <summary>
        /// Shared success result whose Severity.None makes IsOK true; since TestResult is a struct,
        /// each caller gets its own copy.
        /// </summary>
        private static TestResult NoProblem = new TestResult(Severity.None, null, String.Empty);

        /// <summary>
        /// Most formats take {0} as the display type name and {1} as the name or long name, both
        /// filled by MakeTestResult; NoModulesDefined and MoreThanOnePeriodDimension are formatted
        /// directly by their checks.
        /// </summary>
        private const string NoAttributesDefined = "No attributes are defined in the {0} [{1}]";
        private const string NoModulesDefined = "No modules are defined in the {0}";
        private const string FactsetNotReferenced = "The {0} [{1}] is not referenced in any module";
        private const string DimensionHasNoLinks = "The {0} [{1}] has no outgoing or incoming links";
        private const string ModuleEmpty = "The {0} [{1}] is empty";
        private const string DimensionBasedOnEmpty = "The property BasedOn for {0} [{1}] is empty";
        private const string MiniTableEmpty = "The property DefaultMiniTable for {0} [{1}] is empty";
        private const string MiniTableWrongSyntax = "The property DefaultMiniTable for {0} [{1}] is not syntactically correct";
        private const string AttributeFormulaEmpty = "The property Formula for {0} [{1}] is empty";
        private const string AttributeFormulaInvalid = "The property Formula for {0} [{1}] may be invalid: the placeholder '[].' before a column reference is missing";
        private const string NoLookupDisplayAttribute = "LookupDisplay is not set for any attribute in the {0} [{1}]";
        private const string BadLink = "The {0} [{1}] has an incorrect Formula or refers to non-existing dimension or attribute";
        private const string MoreThanOnePeriodDimension = "There is more than one PeriodDimension in the model : {0}";
        private const string DuplicateUseInFunction = "The {0} [{1}] contains more than one attribute with UseInFunction different from None";
        private const string UseInFunctionSuspected = "The UseInFunction attribute for {0} [{1}] is not the attribute determined by algorithm";
        private const string UseInFunctionNotSet = "The {0} [{1}] contains no attribute with UseInFunction different from None";
        private const string FactsetHasNoLinkToPeriod= "The {0} [{1}] has no link to the period dimension";
        private const string UnintentionalObject = "The {0} [{1}] could be an unintentional duplication";
        private const string AttributeTypeInconsistency = "The {0} [{1}] has an attribute type which is not compatible with its data type or formula type.";


        /// <summary>
        /// Matches a whole formula that is one single-quoted run of word characters and whitespace,
        /// such as 'Open Items'; \A and \Z make any text outside the quotes fail the match.
        /// </summary>
        static Regex regexConst = new Regex(@"(\A\'[\w\s]*\'\Z)");

        /// <summary>
        /// Writes one string-typed row per result, in input order; the null-conditional calls leave
        /// Type and MetaObject without a value for results that carry no meta object, such as
        /// NoProblem.
        /// </summary>
        public static DataTable ToDataTable(this IEnumerable<TestResult> testResults)
        {
            var t = new DataTable("TestResults");
            t.Columns.Add("Severity", typeof(string));
            t.Columns.Add("Type", typeof(string));
            t.Columns.Add("MetaObject", typeof(string));
            t.Columns.Add("Message", typeof(string));
            foreach (var res in testResults)
                t.Rows.Add(
                    res.Severity,
                    res.MetaObject?.GetTypeName(),
                    res.MetaObject?.Name,
                    res.Message
                    );
            return t;
        }

        /// <summary>
        /// Dimensions come from testModel, but designModel is passed to each check so that failures
        /// are reported against design objects. Results are listed in order: model checks, then
        /// modules, then each dimension. includeOk also keeps passing results, which carry no meta
        /// object.
        /// </summary>
        public static IList<TestResult> RunAllTests(MetaModel designModel, MetaModel testModel, IMetaValidator validator, bool includeOk = false)
        {
            var perf = WelraTro.Toolkit.PerfMon.StartNew();

            var list = new List<TestResult>();

            // Records the result unless it passed and includeOk is false, and returns IsOK so the
            // caller can gate further checks on it.
            Func<TestResult, bool> AddIfNotOK = delegate(TestResult testResult)
            {
                if (includeOk || !testResult.IsOK)  list.Add(testResult);
                return testResult.IsOK;
            };

            AddIfNotOK(CheckModulesDefined(designModel));
            AddIfNotOK(CheckPeriodDimensions(designModel));

            foreach (var mod in designModel.AllModules)
                AddIfNotOK(CheckModuleNotEmpty(mod));

            foreach (var dim in testModel.MetaDimensions)
            {
                // Combined dimensions are skipped entirely, including their attributes and links.
                if (dim.BasedOnType == BasedOnType.CombinedDimensions) continue;
                
                // The five structural checks run only when the dimension has at least one
                // attribute. Without attributes, only the Critical missing-attributes result is
                // recorded, and the attribute loop below has nothing to visit.
                if (AddIfNotOK(CheckAttributesDefined(dim, designModel)))
                {
                    AddIfNotOK(CheckFactsetReferenced(dim, designModel));
                    AddIfNotOK(CheckFactsetLinks(dim, designModel));
                    AddIfNotOK(CheckDimensionReferenced(dim, designModel));
                    AddIfNotOK(CheckDimensionBasedOn(dim, designModel));
                    AddIfNotOK(CheckLookupAttribute(dim, designModel));
                }

                foreach (var attr in dim.DimensionAttributes)
                {
                    AddIfNotOK(CheckAttributeFormula(attr, designModel));
                    AddIfNotOK(CheckUnintentionalAttribute(attr, designModel));
                }

                foreach (var lnk in dim.Links)
                    AddIfNotOK(CheckLink(lnk, validator, designModel));
            }
            perf.CheckPoint("All tests run");
            perf.LogInfo();
            return list;
        }

        public static TestResult CheckModulesDefined(MetaModel model)
        {
            // The model itself is the reported object, and only its type name is formatted.
            if (model.RootModules.Count <= 0)
                return new TestResult(Severity.Critical, model,
                String.Format(NoModulesDefined, model.GetDisplayTypeName(false)));
            return NoProblem;
        }

        public static TestResult CheckPeriodDimensions(MetaModel model)
        {
            // Zero or one period dimension passes; the wrapper list only supplies names for the
            // message. Example: period dimensions Year and Month give one Critical result naming
            // both.
            var periodDims = model.MetaDimensions.FindAll(
                d => d.DimensionType == DimensionType.PeriodDimension);
            MetaDimensionList dims = new MetaDimensionList(periodDims);
            if (periodDims.Count > 1)    
                return new TestResult(Severity.Critical, model,
                String.Format(MoreThanOnePeriodDimension, dims.GetNameList(true)));
            return NoProblem;
        }

        public static TestResult CheckModuleNotEmpty(MetaModule mod)
        {
            // An empty module is only a Warning, unlike a model without modules, which is
            // Critical.
            if (mod.MetaDimensions.Count <= 0)
                return new TestResult(Severity.Warning, mod,
                String.Format(ModuleEmpty, mod.GetDisplayTypeName(false), mod.Name));
            return NoProblem;

        }

        public static TestResult CheckAttributesDefined(MetaDimension dim, MetaModel designModel = null)
        {
            // RunAllTests uses this outcome to skip the dependent dimension checks.
            if (dim.DimensionAttributes.Count <= 0)
                return MakeTestResult(NoAttributesDefined, Severity.Critical, dim, designModel);
            return NoProblem;
        }

        public static TestResult CheckFactsetReferenced(MetaDimension dim, MetaModel designModel = null)
        {
            if (dim.DimensionType == DimensionType.Factset && !IsFactsetReferencedInModule(dim))
                return MakeTestResult(FactsetNotReferenced, Severity.Warning, dim, designModel);
            return NoProblem;
        }

        /// <summary>
        /// Non-factsets pass. A factset passes when it has a direct period link or when the
        /// indirect lookup returns non-null; otherwise it gets a Warning.
        /// </summary>
        public static TestResult CheckFactsetHasLinkToPeriod(MetaDimension fromDimension, MetaModel designModel = null)
        {
            if (fromDimension.DimensionType != DimensionType.Factset)
                return NoProblem;

            Link directLink = fromDimension.GetDirectPeriodLink();
            if (directLink != null)
                return NoProblem;

            var indirectLinks = fromDimension.GetIndirectPeriodLinks();
            if (indirectLinks != null)
                return NoProblem;

            return MakeTestResult(FactsetHasNoLinkToPeriod, Severity.Warning, fromDimension, designModel);
        }

        public static TestResult CheckUnintentionalDimension(MetaDimension dim, MetaModel designModel = null)
        {
            // Example: Sales_1 trims to Sales and is flagged when its parent collection also holds
            // Sales; Orders_1 with no Orders sibling passes.
            if (!dim.Name.EndsWith("_1")) return NoProblem;

            // Dimensions cannot generally be named _1 for any reason, and as duplicates sharing 
            // a name are illegal, we can always assume that the duplicates ends with a 1.
            String trimmedName = dim.Name.Substring(0, dim.Name.Length - 2);
            if (dim.ParentCollection.Contains(trimmedName) || trimmedName == "metadimension")
                return MakeTestResult(UnintentionalObject, Severity.Warning, dim, designModel);
            
            return NoProblem;
        }

        public static TestResult CheckFactsetLinks(MetaDimension dim, MetaModel designModel = null)
        {
            // Uses the same message as CheckDimensionReferenced, but covers factsets only,
            // flagging one when it has neither outgoing nor incoming links. It also excludes
            // combined dimensions itself, so the rule holds when called outside RunAllTests.
            if (dim.DimensionType == DimensionType.Factset && dim.BasedOnType != BasedOnType.CombinedDimensions &&
                dim.Links.Count <= 0 && dim.ReverseLinks.Count <= 0)
                return MakeTestResult(DimensionHasNoLinks, Severity.Warning, dim, designModel);
            return NoProblem;
        }

        public static TestResult CheckDimensionReferenced(MetaDimension dim, MetaModel designModel = null)
        {
            // Counterpart for every non-factset type, with the same rule that both link directions
            // must be empty.
            if (dim.DimensionType != DimensionType.Factset &&
                dim.Links.Count <= 0 && dim.ReverseLinks.Count <= 0)
                return MakeTestResult(DimensionHasNoLinks, Severity.Warning, dim, designModel);
            return NoProblem;
        }

        public static TestResult CheckDimensionBasedOn(MetaDimension dim, MetaModel designModel = null)
        {
            // Starts from the plain BasedOn message and replaces it on the mini-table path, so
            // each failure names its own cause. Example: a MiniTable dimension whose
            // DefaultMiniTable parses to zero entries gets MiniTableWrongSyntax. A non-mini-table
            // dimension with a blank BasedOn keeps the default message. All failures are Critical.
            string errorMessage = DimensionBasedOnEmpty;
            if (dim.BasedOnType == BasedOnType.MiniTable)
            {
                if (String.IsNullOrWhiteSpace(dim.DefaultMiniTable))
                    errorMessage = MiniTableEmpty;
                else if (TermDictionaryHelper.ParseMiniTable(dim.DefaultMiniTable).Count() == 0)
                    errorMessage = MiniTableWrongSyntax;
                else
                    return NoProblem;
            }
            else if (!String.IsNullOrWhiteSpace(dim.BasedOn))
                return NoProblem;
            return MakeTestResult(errorMessage, Severity.Critical, dim, designModel);
        }

        public static TestResult CheckLookupAttribute(MetaDimension dim, MetaModel designModel = null)
        {
            // Factsets are skipped, and so are dimensions without attributes, which
            // CheckAttributesDefined already reports; any attribute with LookupDisplay above zero
            // satisfies the check.
            if (dim.DimensionAttributes.Count != 0 && dim.DimensionType != DimensionType.Factset)
            {
                if (dim.DimensionAttributes.Find(attr => attr.LookupDisplay > 0) == null)
                    return MakeTestResult(NoLookupDisplayAttribute, Severity.Warning, dim, designModel);
            }
            return NoProblem;
        }

        public static TestResult CheckAttributeFormula(DimensionAttribute attr, MetaModel designModel = null)
        {
            // Runs first, so a Text formula that is null or blank is reported here and never
            // reaches the Trim below.
            if (attr.FormulaType != FormulaType.None && string.IsNullOrWhiteSpace(attr.Formula))
                return MakeTestResult(AttributeFormulaEmpty, Severity.Critical, attr, designModel);

            if (attr.FormulaType == FormulaType.Text)
            {
                var strippedFormula = attr.Formula.Trim();

                // prefix for constants is [].

                bool passes = regexConst.IsMatch(strippedFormula);
                // A Text formula passes when it is a quoted constant or contains the [] prefix
                // anywhere. Example: [].Amount passes the prefix test and 'Open' passes the regex,
                // while Amount alone fails as Critical.
                bool isDimPathRef = strippedFormula.Contains("[].");

                if (!passes && !isDimPathRef)
                    return MakeTestResult(AttributeFormulaInvalid, Severity.Critical, attr, designModel);
            }
            
            return NoProblem;
        }

        public static TestResult CheckUnintentionalAttribute(DimensionAttribute attr, MetaModel designModel = null)
        {
            // Same suffix rule as CheckUnintentionalDimension, applied within the attribute's
            // parent collection: Price_1 next to Price is flagged as a Warning.
            if (!attr.Name.EndsWith("_1")) return NoProblem;

            // Dimensions cannot generally be named _1 for any reason, and as duplicates sharing 
            // a name are illegal, we can always assume that the duplicates ends with a 1.
            String trimmedName = attr.Name.Substring(0, attr.Name.Length - 2);
            if (attr.ParentCollection.Contains(trimmedName) || trimmedName == "dimensionattribute")
                return MakeTestResult(UnintentionalObject, Severity.Warning, attr, designModel);
            return NoProblem;
        }
    
        public static TestResult CheckAttributeTypeInconsistency(DimensionAttribute attr, MetaModel designModel = null)
        {
            // Only Measure attributes are checked. A Measure must be DateTime, Boolean, Money or
            // Number, and any other data type gets a Warning; other attribute types always pass.
            if ((attr.AttributeType == DimensionAttributeType.Measure)
                && (attr.DataType != DataType.DateTime
                    && attr.DataType != DataType.Boolean
                    && attr.DataType != DataType.Money
                    && attr.DataType != DataType.Number))
            {
                return MakeTestResult(AttributeTypeInconsistency, Severity.Warning, attr, designModel);
            }
            return NoProblem;
        }
        
        
        public static TestResult CheckLink(Link lnk, IMetaValidator validator, MetaModel designModel = null)
        {
            // The validator alone decides whether the link is valid; a rejected link is Critical.
            if (!validator.CheckLink(lnk))
                return MakeTestResult(BadLink, Severity.Critical, lnk, designModel);
            return NoProblem;
        }


        /// <summary>
        /// All three overloads resolve the design counterpart and format {0} and {1} from whichever
        /// object is reported. When no counterpart is found, they fall back to the test object and
        /// append a suffix. Example: an unmatched dimension Customer gives the usual message about
        /// [Customer] followed by " - can't create design dimension". With a null designModel, the
        /// object itself is used and no suffix is added.
        /// </summary>
        private static TestResult MakeTestResult(string format, Severity sev, MetaDimension dim, MetaModel designModel)
        {
            var designDimension = GetDesignDimension(dim, designModel);
            string detail = string.Empty;
            if (designDimension == null)
            {
                designDimension = dim;
                detail = " - can't create design dimension";
            }
            return new TestResult(sev, designDimension, 
                string.Format(format, designDimension.GetDisplayTypeName(false), designDimension.Name) + detail);
        }
        
        /// <summary>
        /// Unlike the dimension overload, fills {1} with LongName rather than Name.
        /// </summary>
        private static TestResult MakeTestResult(string format, Severity sev, DimensionAttribute attr, MetaModel designModel)
        {
            var designAttribute = GetDesignAttribute(attr, designModel);
            string detail = string.Empty;
            if (designAttribute == null)
            {
                designAttribute = attr;
                detail = " - can't create design attribute";
            }
            return new TestResult(sev, designAttribute,
                string.Format(format, designAttribute.GetDisplayTypeName(false), designAttribute.LongName) + detail);
        }
        
        /// <summary>
        /// Link counterpart; like the attribute overload, it uses LongName for {1}.
        /// </summary>
        private static TestResult MakeTestResult(string format, Severity sev, Link lnk, MetaModel designModel)
        {
            var designLink = GetDesignLink(lnk, designModel);
            string detail = string.Empty;
            if (designLink == null)
            {
                designLink = lnk;
                detail = " - can't create design link";
            }
            return new TestResult(sev, designLink,
                string.Format(format, designLink.GetDisplayTypeName(false), designLink.LongName) + detail);
        }

        private static bool IsFactsetReferencedInModule(MetaDimension dim)
        {
            // Counts direct membership in a module, and also being a sub-dimension of any
            // dimension in the same model.
            return dim.InModules.Count > 0 || dim.Model.MetaDimensions.Find(dim1 => dim1.SubDimensions.Contains(dim)) != null;
        }

        /// <summary>
        /// A recorded template name takes precedence: the design template is looked up by that
        /// name, and a null lookup is left for the caller's fallback. Otherwise a matching object
        /// is searched for in designModel.
        /// </summary>
        private static MetaDimension GetDesignDimension(MetaDimension dim, MetaModel designModel)
        {
            if (designModel != null)
            {
                if (!String.IsNullOrEmpty(dim.TemplateUsed))
                    return designModel.FindDimensionTemplate(dim.TemplateUsed);
                return (MetaDimension)dim.FindMatchingMetaObject(designModel);
            }
            else
                return dim;
        }

        /// <summary>
        /// Attribute version of GetDesignDimension, using attribute templates.
        /// </summary>
        private static DimensionAttribute GetDesignAttribute(DimensionAttribute attr, MetaModel designModel)
        {
            if (designModel != null)
            {
                if (!String.IsNullOrEmpty(attr.TemplateUsed))
                    return designModel.FindAttributeTemplate(attr.TemplateUsed);
                return (DimensionAttribute)attr.FindMatchingMetaObject(designModel);
            }
            else
                return attr;
        }
        
        /// <summary>
        /// Link version, using link templates.
        /// </summary>
        private static Link GetDesignLink(Link lnk, MetaModel designModel)
        {
            if (designModel != null)
            {
                if (!String.IsNullOrEmpty(lnk.TemplateUsed))
                    return designModel.FindLinkTemplate(lnk.TemplateUsed);
                return (Link)lnk.FindMatchingMetaObject(designModel);
            }
            else
                return lnk;
        }
    }

}
