/*
 * Variant resolver that wraps function, expression and attribute module nodes in a DataContainer
 * instead of storing them directly, and sets no text.
 */
using System;
using System.Windows.Forms;
using WelraTro.Reporting;

namespace WelraTro.Controls
{
	public class ItemNodeDataObjectResolverKPI: IItemNodeDataObjectResolver
	{
        public IDataObject GetDataObject(ItemNode node)
        {
            if (node is FunctionNode) return GetDataObject((FunctionNode)node);
            if (node is ExpressionNode) return GetDataObject((ExpressionNode)node);
            if (node is ModuleNode) return GetDataObject((ModuleNode)node);
            // Unlike the other resolver, unsupported node types give null here rather than
            // throwing.
            return null;
        }

        private IDataObject GetDataObject(ModuleNode node)
		{
			// Module types other than attribute and fact attribute give null.
			if ((node.Type == ModuleInfoType.Attribute || node.Type == ModuleInfoType.FactAttribute))
            {
                var dataObj = new DataObject();
                // If the data object serializes its contents, the container writes a handle rather
                // than the node itself.
                dataObj.SetData("ModuleNode", new DataContainer(node));
                return dataObj;
			}
			return null;
		}
		private IDataObject GetDataObject(ExpressionNode node)
		{
            var dataObj = new DataObject("ExpressionNode", new DataContainer(node));			
			return dataObj;
		}
		private IDataObject GetDataObject(FunctionNode node)
		{
			var dataObj = new DataObject();
			dataObj.SetData("FunctionNode", new DataContainer(node));
			return dataObj;
		}
	}
}
