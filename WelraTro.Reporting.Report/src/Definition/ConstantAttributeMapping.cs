/*
 * Maps an attribute to a literal value, shown quoted unless it is already quoted or is the null
 * keyword.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("{Value}")]
    public class ConstantAttributeMapping : AttributeMapping
    {
        public override string Value { get; set; }

        public override string DisplayText
        {
            get
            {
                if (!string.IsNullOrEmpty(Value))
                {
                    // Example: Value abc is passed through RqlHelper.Quote, while 'abc' or NULL
                    // (any case) come back unchanged, because the leading quote or IsNullValue
                    // skips quoting.
                    if (!IsNullValue && !Value.StartsWith("'")) return RqlHelper.Quote(Value);
                    return Value;
                }
                return string.Empty;
            }
        }

        public bool IsNullValue
        {
            get { return string.Compare(Value, "null", StringComparison.InvariantCultureIgnoreCase) == 0; }
        }

        public override AttributeMapping Clone()
        {
            return new ConstantAttributeMapping { Name = Name, Value = Value, IsKey = IsKey };
        }

        public override string ErrorText
        {
            // Whitespace-only values count as missing here, unlike DisplayText, which only checks
            // for null or empty.
            get { return string.IsNullOrWhiteSpace(Value) ? "No Value" : null; }
        }
    }
}
