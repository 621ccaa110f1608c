/*
 * Holds one parameter tied to a dimension and writes it as "[Dimension].[Name] = formula", either
 * as its own string or appended to a caller's StringBuilder. Accept hands it to a visitor instead.
 */
using System.Text;

namespace WelraTro.Reporting.Rql
{
    public class RqlMetaParameter : IRqlPhrase
    {
        public string Name { get; set; }

        public string DimensionName { get; set; }

        public string Formula { get; set; }

        public override string ToString()
        {
            var buf = new StringBuilder();
            return ToString(buf).ToString();
        }

        public StringBuilder ToString(StringBuilder buf)
        {
            // A blank or whitespace formula is written as two single quotes, so dimension D, name
            // P and no formula give [D].[P] = ''.
            var formula = string.IsNullOrWhiteSpace(Formula) ? "''" : Formula;

            buf.Append("[" + DimensionName + "].[" + Name + "] = " + formula);

            return buf;
        }

        public object Accept(IRqlStatementVisitor visitor)
        {
            return visitor.VisitRqlMetaParameter(this);
        }
    }
}
