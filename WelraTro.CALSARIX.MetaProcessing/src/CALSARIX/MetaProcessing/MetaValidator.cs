using WelraTro.Framework.Meta.LinkAnalyzer;
using WelraTro.CALSARIX.MetaProcessing.Visitor;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.MetaProcessing
{
    /// <summary>
    /// Encapsulate the lower layer MetaValidator and adds more business domain.
    /// </summary>
    public class MetaValidator : Framework.Meta.IMetaValidator, Framework.Meta.ILinkChecker
    {
        /// <summary>
        /// One builder instance is shared by every link and auto-condition checker this validator
        /// creates.
        /// </summary>
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        /// <summary>
        /// Messages accumulate across every check call and are never cleared, so ErrorMessages
        /// reports all checks made on this instance.
        /// </summary>
        private readonly List<ModelObjectMessage> _messages;

        public MetaValidator()
        {
            _messages = new List<ModelObjectMessage>();
            _attributeNodeBuilder = new NodeAttributeBuilder();
        }

        /// <summary>
        ///     Get meta error messages
        /// </summary>
        public string ErrorMessages => string.Join(Environment.NewLine, _messages.Select(msg => msg.ToString()));

        /// <summary>
        ///     Parse and analyze the automatic condition of the given dimension
        /// </summary>
        /// <param name="dim">dimension to be parsed</param>
        public Framework.Meta.LinkConditionList AnalyzeAutoCondition(Framework.Meta.MetaDimension dim, Toolkit.IStringReplacer replacer)
        {
            // A fresh checker per call; only its messages outlive the call, appended to this
            // validator's list.
            var checker = new AutoConditionChecker(_attributeNodeBuilder, replacer);
            var list = checker.AnalyzeAutoCondition(dim);
            _messages.AddRange(checker.Messages);
            return list;
        }

        /// <summary>
        ///     Parse and analyze the given link
        /// </summary>
        /// <param name="lnk">link to be parsed</param>
        /// <param name="getConstantConditions">check external condition is exists in the specified model</param>
        /// <returns>
        ///     if failed, link.ToDimension = null
        /// </returns>
        public Framework.Meta.LinkConditionList AnalyzeLink(Framework.Meta.Link lnk, bool getConstantConditions = false)
        {
            // The getConstantConditions argument is forwarded to the checker.
            var checker = new LinkChecker(_attributeNodeBuilder, lnk.Model, new Framework.Meta.DefaultReplacer());
            var list = checker.AnalyzeLink(lnk, getConstantConditions);
            _messages.AddRange(checker.Messages);
            return list;
        }

        /// <summary>
        ///     Parse and check the attributes of the given meta model
        /// </summary>
        /// <param name="model">model to be parsed</param>
        /// <returns>
        ///     list of invalid attributes
        /// </returns>
        public Framework.Meta.DimensionAttributeList CheckAllAttributes(Framework.Meta.MetaModel model, Toolkit.IStringReplacer replacer)
        {
            var list = new Framework.Meta.DimensionAttributeList();
            model.MetaDimensions.ForEach(dim =>
            {
                // Attributes of all dimensions are checked, and every failing one is added, so
                // messages pile up for each of them.
                list.AddRange(dim.DimensionAttributes.FindAll(attr => !CheckAttribute(attr, replacer)));
            });

            return list;
        }

        /// <summary>
        ///     Parse and check automatic condition of the given dimension
        /// </summary>
        /// <returns>
        ///     list of dimensions with invalid automatic condition
        /// </returns>
        public Framework.Meta.MetaDimensionList CheckAllAutoConditions(Framework.Meta.MetaModel model, Toolkit.IStringReplacer replacer)
        {
            // A dimension lands in the result when its auto condition fails, which per the remarks
            // below includes having no condition set.
            return new Framework.Meta.MetaDimensionList(
                model.MetaDimensions.FindAll(dim => !CheckAutoCondition(dim, replacer)));
        }

        /// <summary>
        ///     Parse and check the links of all the dimensions of the given meta model
        /// </summary>
        /// <param name="model">a meta model</param>
        /// <returns>
        ///     list of invalid links
        ///     invalid data declare if CompilationFinished = false && Valid = false
        /// </returns>
        public Framework.Meta.LinkList CheckAllLinks(Framework.Meta.MetaModel model)
        {
            var list = new Framework.Meta.LinkList();

            foreach (var dim in model.MetaDimensions)
            {
                foreach(var link in dim.Links)
                {
                    // The returned bool is ignored; validity is read back from the link's own
                    // state after the check.
                    this.CheckLink(link);

                    // Links whose check left them unchecked are not reported as invalid.
                    if (!link.IsValidOrNotChecked)
                        list.Add(link);
                }
            }

            return list;
        }

        /// <summary>
        ///     Parse and check the given attribute
        /// </summary>
        /// <param name="attr">attribute to be parsed</param>
        public bool CheckAttribute(Framework.Meta.DimensionAttribute attr, Toolkit.IStringReplacer replacer)
        {
            // Unlike the link and auto-condition checkers, this one gets neither the shared
            // builder nor a model.
            var checker = new AttributeChecker();
            var valueOrDefault = checker.CheckAttribute(attr, replacer);
            _messages.AddRange(checker.Messages);
            return valueOrDefault;
        }

        /// <summary>
        ///     Parse and check the automatic condition of the given dimension
        /// </summary>
        /// <param name="dim">dimension containing the condition to be parsed</param>
        /// <returns>
        ///     valid is false if condition is not set
        /// </returns>
        public bool CheckAutoCondition(Framework.Meta.MetaDimension dim, Toolkit.IStringReplacer replacer)
        {
            var checker = new AutoConditionChecker(_attributeNodeBuilder, replacer);
            var valueOrDefault = checker.CheckAutoCondition(dim);
            _messages.AddRange(checker.Messages);
            return valueOrDefault;
        }

        /// <summary>
        /// Same pattern as the other checks: the checker's messages are appended before the result
        /// is returned.
        /// </summary>
        public KpiValidationResult CheckKpi(Kpi kpi, ExpressionResolver expressionResolver)
        {
            var checker = new KpiChecker(expressionResolver);
            var valueOrDefault = checker.CheckKpi(kpi);
            _messages.AddRange(checker.Messages);
            return valueOrDefault;
        }

        /// <summary>
        ///     Parse and check the given link
        /// </summary>
        /// <param name="lnk">link to be checked</param>
        /// <returns>
        ///     valid=false if fails
        /// </returns>
        public bool CheckLink(Framework.Meta.Link lnk)
        {
            // Links are always checked with the default replacer, not a caller-supplied one.
            var checker = new LinkChecker(_attributeNodeBuilder, lnk.Model, new Framework.Meta.DefaultReplacer());
            var valueOrDefault = checker.CheckLink(lnk);
            _messages.AddRange(checker.Messages);
            return valueOrDefault;
        }

        /// <summary>
        ///     Parse and check the links of the new attributes
        /// </summary>
        /// <param name="model">meta model to be checked</param>
        /// <returns>
        ///     list of invalid links if Link.ToDimension = null
        /// </returns>
        public Framework.Meta.LinkList CheckNewLinks(Framework.Meta.MetaModel model)
        {
            var list = new Framework.Meta.LinkList();

            // Only links without a resolved target dimension are checked; links already resolved
            // are skipped.
            foreach (var dim in model.MetaDimensions)
                foreach (var link in dim.Links)
                    if (link.ToDimension == null)
                    {
                        this.CheckLink(link);

                        if (!link.IsValidOrNotChecked)
                            list.Add(link);
                    }

            return list;
        }


        /// <summary>
        ///     Get the referral dimension attributes from references in the RQL expression
        /// </summary>
        /// <param name="rql">RQL expression</param>
        /// <param name="model">the meta model</param>
        /// <param name="referredAttributes">list of referred attributes</param>
        /// <param name="referredDimensions">list of referred dimensions</param>
        /// <returns>
        ///     true if there is no reference error
        /// </returns>
        public bool GetReferences(string rql, Framework.Meta.MetaModel model, Framework.Meta.DimensionAttributeList referredAttributes, Framework.Meta.MetaDimensionList referredDimensions)
        {
            // Null or empty RQL has no references and counts as valid, leaving both lists
            // untouched.
            if (string.IsNullOrEmpty(rql))
                return true; // nothing to do

            IQueryTree qt;
            var parser = new RqlParser();
            // A fresh builder is used here rather than the shared one.
            qt = parser.GetQueryTree(rql, new NodeAttributeBuilder(), null);
            // An unparsable expression is reported as a reference error without any message being
            // recorded.
            if (qt == null)
                return false;

            IEnumerable<QueryNodeDimensionAttribute> dimAttrs;
            var vst = new DimensionVisitor();
            dimAttrs = vst.GetUniqueDimensionAttributes(qt.Root.InnerExpression);

            var valid = true;

            // replace node tags with the real dimension/attribute names:
            foreach (var dimAttr in dimAttrs)
            {
                // Redundant with the break below, but keeps the loop from continuing once invalid.
                if (!valid) break; // break due to a previous error.

                var attrName = ((QueryNodeLeaf)dimAttr.Attribute).Value;
                var dimName = ((QueryNodeLeaf)dimAttr.Dimension).Value;

                // get the corresponding attribute object of the attribute name:
                Framework.Meta.DimensionAttribute attr = model.FindAttribute(dimName, attrName);

                // if dimension not found, attr will be null, so we must break:
                if (attr == null)
                { valid = false; break; } // attribute not found

                // TryToAdd keeps the caller's lists free of duplicates across repeated references;
                // items added before a failure stay in the lists.
                referredAttributes.TryToAdd(attr);

                Framework.Meta.MetaDimension referredDim = attr.MetaDimension;
                referredDimensions.TryToAdd(referredDim);
            }

            return valid;
        }
    }
}
