/*
 * Defines a tree node that holds a dimension, a role and custom settings, and a collection of such
 * nodes. Clone copies those three values and recursively clones every child. CopyFrom appends a
 * deep clone of each node in another collection.
 */
namespace WelraTro.Reporting
{
    public class AccessNode : ItemNode
    {
        public new const string DataFormat = "AccessNode";

        public string Dimension { get; set; }

        public string Role { get; set; }

        public string CustomSettings { get; set; }

        public AccessNode()
        {

        }

        public override ItemNode Clone()
        {
            var newnode = new AccessNode {
                Dimension = Dimension,
                Role = Role,
                CustomSettings = CustomSettings,
            };

            // The foreach casts each child to AccessNode, so a child of any other node type makes
            // the clone throw.
            foreach (AccessNode item in Nodes)
                newnode.Nodes.Add(item.Clone());

            return newnode;
        }
    }

    public class AccessNodeCollection : ItemNodeCollection
    {
        public AccessNodeCollection()
        {

        }

        public void CopyFrom(AccessNodeCollection source)
        {
            foreach (AccessNode item in source)
                Add(item.Clone());
        }
    }
}
