/*
 * Describes a named function item node with a display name, description, expression text and
 * optional argument names. The four-argument constructor chains to the five-argument one, passing
 * null arguments. That constructor hands the name to the base node and sets the other values.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace WelraTro.Reporting
{
    public class FunctionNode : ItemNode
    {
        public new const string DataFormat = "FunctionNode";

        public string Description { get; set; }
        public string Expression { get; set; }
        /// <summary>
        /// Null when the node is built through the four-argument or parameterless constructor.
        /// </summary>
        public string[] Arguments { get; set; }

        public FunctionNode()
        {
        }

        public FunctionNode(string name, string displayName, string description, string expression)
            : this(name, displayName, description, expression, null)
        {
        }

        public FunctionNode(
            string name,
            string displayName,
            string description,
            string expression,
            string[] arguments
            )
            :
            base(name)
        {
            DisplayName = displayName;
            Description = description;
            Expression = expression;
            Arguments = arguments;
        }
    }
}
