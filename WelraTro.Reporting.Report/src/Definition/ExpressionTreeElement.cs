/*
 * A definition element that points at one node of an expression tree through two strings, a tree
 * id and a node path.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class ExpressionTreeElement : DefinitionElement
    {
        public ExpressionTreeElement()
        {
        }

        public ExpressionTreeElement(string treeId, string nodePath)
        {
            TreeId = treeId;
            NodePath = nodePath;
        }

        [XmlAttribute]
        public string TreeId { get; set; }

        [XmlAttribute]
        public string NodePath { get; set; }

        /// <summary>
        /// For example, TreeId "T1" and NodePath "a/b" give "Tree T1-&gt;a/b".
        /// </summary>
        public override string ToString()
        {
            return $"Tree {TreeId}->{NodePath}";
        }

        public override DefinitionElement Clone()
        {
            return new ExpressionTreeElement(TreeId, NodePath);
        }

        /// <summary>
        /// Only sets both strings to null; a Clone taken before this keeps its own values.
        /// </summary>
        public override void Dispose()
        {
            TreeId = null;
            NodePath = null;
        }
    }
}
