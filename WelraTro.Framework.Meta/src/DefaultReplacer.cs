/*
 * Rewrites every "{...}" span in a string through the overridable GetValue hook and copies the
 * text around the spans unchanged. Subclasses supply their lookups by overriding GetValue. The
 * two-argument Replace runs a first pass with this replacer, then a second pass with a nested
 * replacer that sends each remaining span to a caller-supplied function.
 */
using WelraTro.Toolkit;
using System;
using System.Text;

namespace WelraTro.Framework.Meta
{
    public class DefaultReplacer : IStringReplacer
    {
        public virtual string TokenName => nameof(DefaultReplacer);

        /// <summary>
        /// The base hook returns the inner text, so "a{x}b" becomes "axb" with the braces dropped.
        /// </summary>
        protected virtual string GetValue(string replace)
        {
            return replace;
        }

        #region IStringReplacer Members

        public string Replace(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            var result = new StringBuilder();
            var prevEnd = -1;
            var index = 0;

            while (true)
            {
                // Each span ends at the first '}' after its '{', so "{a{b}" yields the inner text
                // "a{b". A '{' with no later '}' leaves the rest of the string copied verbatim.
                var start = prevEnd + 1;
                index = text.IndexOf('{', start);
                prevEnd = index >= 0 ? text.IndexOf('}', index + 1) : -1;

                if (index >= 0 && prevEnd >= 0)
                {
                    // 更换的内容
                    if (index > start)
                    {
                        result.Append(text.Substring(start, index - start));
                    }
                    var replacement = text.Substring(index + 1, prevEnd - index - 1);
                    var newVal = GetValue(replacement);
                    result.Append(newVal);
                }
                else
                {
                    result.Append(text.Substring(start));
                    break;
                }
                index = prevEnd + 1;
            }
            return result.ToString();
        }

        /// <summary>
        /// Each "{name}" that Replace(text) leaves in place is filled by the extra parser.
        /// </summary>
        public string Replace(string text, Func<string, string> additionalValuesParser)
        {
            return new ParserReplacer(additionalValuesParser).Replace(Replace(text));
        }

        #endregion

        private class ParserReplacer : DefaultReplacer
        {
            readonly Func<string, string> _parser;

            public ParserReplacer(Func<string, string> parser) { _parser = parser; }

            protected override string GetValue(string replace) => _parser(replace);
        }
    }
}
