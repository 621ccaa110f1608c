/*
 * Pairs a path with a NodeReferenceType. Clone returns a new reference holding the same two
 * values, and it is virtual, so subclasses may override it.
 */
namespace WelraTro.Reporting
{
    public class NodeReference
    {
        public NodeReference()
        {
        }

        public NodeReference(string path, NodeReferenceType type)
        {
            Path = path;
            Type = type;
        }

        public string Path { get; set; }

        public NodeReferenceType Type { get; set; }

        public virtual NodeReference Clone()
        {
            return new NodeReference(Path, Type);
        }
    }
}
