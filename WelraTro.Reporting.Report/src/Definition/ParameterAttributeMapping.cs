/*
 * Two attribute mappings: one binds an attribute to a named parameter shown as @name, the other
 * stands for no mapping, discarding any assigned value and always reporting an error.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("@{Value, nq}")]
    public class ParameterAttributeMapping : AttributeMapping
    {
        public override string Value { get; set; }

        public override string DisplayText
        {
            get { return "@" + Value; }
        }

        public override AttributeMapping Clone()
        {
            // Copies Name, Value and IsKey into a new instance of the same kind, so the clone
            // keeps its mapping type.
            return new ParameterAttributeMapping { Name = Name, Value = Value, IsKey = IsKey };
        }

        public override string ErrorText
        {
            get { return string.IsNullOrEmpty(Value) ? "No parameter" : null; }
        }
    }

    public class NullAttributeMapping : AttributeMapping
    {
        public override string Value
        {
            get { return null; }
            // Assignments are discarded, so every instance, cloned or deserialized, reports a null
            // Value.
            set { }
        }

        public override string DisplayText
        {
            get { return "<none>"; }
        }

        public override string ErrorText
        {
            get { return "Empty"; }
        }

        public override AttributeMapping Clone()
        {
            return new NullAttributeMapping { Name = Name, IsKey = IsKey };
        }
    }
}
