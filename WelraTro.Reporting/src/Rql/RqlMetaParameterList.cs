/*
 * Holds a statement's meta parameters and writes them as a PARAMETERS block: the keyword on its
 * own line, then every parameter's text on one indented line joined by commas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelraTro.Reporting.Rql
{
    public class RqlMetaParameterList : List<RqlMetaParameter>, IRqlPhrase
    {
        public override string ToString()
        {
            var buf = new StringBuilder();
            return ToString(buf).ToString();
        }

        public StringBuilder ToString(StringBuilder buf)
        {
            // An empty list appends nothing, so a statement without parameters gets no PARAMETERS
            // keyword at all.
            if (Count > 0)
            {
                buf.AppendLine("PARAMETERS ");
                buf.Append(@"  ");
                buf.AppendLine(string.Join(@", ", this.Select(p => p.ToString())));
            }

            return buf;
        }

        public object Accept(IRqlStatementVisitor visitor)
        {
            return visitor.VisitRqlMetaParameterList(this);
        }
    }
}
