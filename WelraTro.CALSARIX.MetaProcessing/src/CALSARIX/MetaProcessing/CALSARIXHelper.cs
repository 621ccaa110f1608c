/*
 * Small helpers over the meta model: one builds an attribute node for the period dimension's main
 * primary key with an optional function definition, and two test a dimension's type by name,
 * returning false when the model has no dimension of that name.
 */
using System;
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.CALSARIX.Shared;

namespace WelraTro.CALSARIX.MetaProcessing
{
  internal static class CALSARIXHelper
  {
    internal static QueryNodeAttribute CreatePeriodAttribute(MetaModel model, INodeAttributeBuilder attributeNodeBuilder, string funcDef)
    {
      // A null or empty funcDef gives an attribute with no function definition name, and the last
      // argument is always null here.
      return attributeNodeBuilder.GetAttributeNode(
        new QueryNodeDimensionAttribute(new QueryNodeIdentifier(model.PeriodDimension.Name), new QueryNodeIdentifier(model.PeriodDimension.MainPrimaryKey.Name)),
        String.IsNullOrEmpty(funcDef) ? null : new QueryNodeFunctionDefinitionName(funcDef), null);
    }

    internal static bool IsFactsetDimension(string dimensionName, MetaModel model)
    {
      var dimension = model.FindDimension(dimensionName);
      return dimension != null && dimension.DimensionType == DimensionType.Factset;
    }
    internal static bool IsPeriodDimension(string dimensionName, MetaModel model)
    {
      var dimension = model.FindDimension(dimensionName);
      return dimension != null && dimension.DimensionType == DimensionType.PeriodDimension;
    }
  }
}
