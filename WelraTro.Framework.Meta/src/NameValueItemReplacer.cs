/*
 * Fills "{name}" spans from an array of name-value items and keeps unknown spans intact.
 */
using WelraTro.Toolkit;

namespace WelraTro.Framework.Meta
{
    public class NameValueItemReplacer : DefaultReplacer
    {
        readonly NameValueItem[] _replaces;

        public NameValueItemReplacer(NameValueItem[] replaces) { _replaces = replaces; }

        public override string TokenName => nameof(NameValueItemReplacer);

        protected override string GetValue(string replace)
        {
            foreach (NameValueItem item in _replaces)
            {
                // The first matching item wins.
                if (item.Name == replace) return item.Value.ToString();
            }
            // Rewrapping an unknown name lets a later pass, such as the parser pass in
            // DefaultReplacer, still find it.
            return "{" + replace + "}";
        }

        public bool Contains(string token)
        {
            var name = token.Trim('{', '}');
            return System.Linq.Enumerable.Any(_replaces, r => r.Name == name);
        }
    }
}
