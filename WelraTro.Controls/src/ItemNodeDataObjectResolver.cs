/*
 * Builds the data object used to drag or copy a report tree node: GetDataObject dispatches on the
 * node's runtime type to one overload per node kind. Each overload puts the node under a named
 * format and, for most kinds, a formula or display text as plain text.
 */
using System;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Report;
using WelraTro.Reporting.Expressions;

namespace WelraTro.Controls
{
	public class ItemNodeDataObjectResolver: IItemNodeDataObjectResolver
	{
        public IDataObject GetDataObject(ItemNode node)
        {
            // Set nodes yield null, so nothing is produced for them; a node of any type not listed
            // here throws.
            if (node is KpiNode) return GetDataObject((KpiNode)node);
            if (node is KpiSetNode) return null;
            if (node is ParameterNode) return GetDataObject((ParameterNode)node);
            if (node is DrillToDefinitionNode) return GetDataObject((DrillToDefinitionNode)node);
            if (node is FunctionNode) return GetDataObject((FunctionNode)node);
            if (node is RCViewNode) return GetDataObject((RCViewNode)node);
            if (node is ExpressionNode) return GetDataObject((ExpressionNode)node);
            if (node is ExpressionSetNode) return null;
            if (node is ModuleNode) return GetDataObject((ModuleNode)node);
            throw new InvalidOperationException();
        }
        private IDataObject GetDataObject(ModuleNode node)
        {
            // Only attribute and fact-attribute modules produce data, and other module types give
            // null. The module info is stored under its own format as well as the node.
            if ((node.Type == ModuleInfoType.Attribute || node.Type == ModuleInfoType.FactAttribute))
            {
                var dataObj = new DataObject();
                dataObj.SetText(node.Info.ToExcelFormula());
                dataObj.SetData("ModuleNode", node);
                dataObj.SetData("ModuleInfo", node.Info);
                return dataObj;
            }
            return null;
        }
        private IDataObject GetDataObject(KpiNode node)
		{
			if ((node.Type == ModuleInfoType.Attribute || node.Type == ModuleInfoType.FactAttribute))
            {
                var dataObj = new DataObject();
                dataObj.SetText(node.Info.ToExcelFormula());
				dataObj.SetData("KpiNode", node);
                return dataObj;
			}
			return null;
		}
		private IDataObject GetDataObject(ExpressionNode node)
		{
			// The node is registered twice, under "ExpressionNode" and under the format named
			// after the IExpressionContainer type, so a target can look it up either way; no text
			// is set.
			var dataObj = new DataObject("ExpressionNode", node);
			dataObj.SetData(typeof(IExpressionContainer), node);
			return dataObj;
		}
		private IDataObject GetDataObject(ParameterNode node)
        {
            var dataObj = new DataObject();
            dataObj.SetText(node.ToExcelFormula());
			dataObj.SetData("ParameterNode", node);
			return dataObj;
		}
		private IDataObject GetDataObject(DrillToDefinitionNode node)
		{
			// No text is set, so only targets that read this format accept the node.
			var dataObj = new DataObject();
			dataObj.SetData("DrillToDefinitionNode", node);
			return dataObj;
		}
		private IDataObject GetDataObject(FunctionNode node)
		{
            var dataObj = new DataObject();
            dataObj.SetText(node.ToExcelFormula());
            dataObj.SetData("FunctionNode", node);
			return dataObj;
		}
		private IDataObject GetDataObject(RCViewNode node)
		{
			var dataObj = new DataObject();
			dataObj.SetText(node.ToString());
			dataObj.SetData("RCViewNode", node);
			return dataObj;
		}
	}
}
