/*
 * Declares two ItemNode subtypes, each hiding the base DataFormat with its own constant. The
 * parameter node also sets a display name and an Attribute, and the definition node only passes a
 * name to the base.
 */
namespace WelraTro.Reporting
{
    public class ParameterNode : ItemNode
    {
        public new const string DataFormat = "ParameterNode";

        public string Attribute { get; set; }

        public ParameterNode()
        {

        }

        public ParameterNode(string name, string displayName, string attribute)
            : base(name)
        {
            DisplayName = displayName;
            Attribute = attribute;
        }
    }

    public class DrillToDefinitionNode : ItemNode
    {
        public new const string DataFormat = "DrillToDefinitionNode";

        public DrillToDefinitionNode()
        {

        }

        public DrillToDefinitionNode(string name)
            : base(name)
        {

        }
    }
}
