/*
 * Substitutes only a chosen set of tokens in an expression and leaves other braces untouched, for
 * the two replacer kinds it recognizes. Any other replacer returns the expression unchanged.
 */
using WelraTro.Toolkit;
using WelraTro.Toolkit.StringTemplate;
using System.Collections.Generic;

namespace WelraTro.Framework.Meta
{
    public static class StringReplacerExtensions
    {
        public static string ReplaceFilteredTokens(this IStringReplacer replacer, string expression,
             IEnumerable<string> filteredTokens)
        {
            if (string.IsNullOrEmpty(expression)) return expression;
            if (replacer is NameValueItemReplacer nameValueItemReplacer)
            {
                foreach (string token in filteredTokens)
                {
                    if (nameValueItemReplacer.Contains(token))
                    {
                        // Each token, e.g. "{rate}", is passed whole to Replace, which yields its
                        // value. Every occurrence of the token text in the expression is then
                        // swapped for that value.
                        expression = expression.Replace(token, nameValueItemReplacer.Replace(token));
                    }
                }
            }
            else if (replacer is GenericReplacer genericReplacer)
            {
                foreach (string token in filteredTokens)
                {
                    if (genericReplacer.Contains(token))
                    {
                        expression = expression.Replace(token, genericReplacer.Replace(token));
                    }
                }
            }
            return expression;
        }
    }
}
