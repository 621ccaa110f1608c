/*
 * A string-literal leaf of the query tree: it reports String as its data type, hands itself to the
 * visitor's string-constant method, and turns quoted source text into its bare value.
 */
using System;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeStringConstant : QueryNodeLeaf
    {
        public QueryNodeStringConstant(string source)
            : base(source)
        {
        }

        public override LeafDataType DataType => LeafDataType.String;

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitStringConstant(this);

        protected override string Convert(string text)
        {
            if (text.Length >= 2)
            {
                // With the N prefix, N'it''s' loses its first two characters and its last one, and
                // each doubled closing quote becomes a single quote, giving it's.
                if (text.Length >= 3 && (text.StartsWith("N\'") || text.StartsWith("N\"")))
                {
                    var value = text.Substring(2, text.Length - 3);
                    var quote = text.Substring(text.Length - 1);
                    return value.Replace(quote + quote, quote);
                }

                if (text.Length >= 2 && (text[0] == '\'' || text[0] == '\"'))
                {
                    var value = text.Substring(1, text.Length - 2);
                    var quote = text.Substring(text.Length - 1);
                    return value.Replace(quote + quote, quote);
                }
            }

            // Text shorter than two characters, or text without a leading quote, comes back
            // unchanged.
            return text;
        }
    }
}
