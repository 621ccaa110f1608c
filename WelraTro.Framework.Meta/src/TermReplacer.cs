/*
 * Resolves "{term}" spans through a term dictionary.
 */
namespace WelraTro.Framework.Meta
{
    public class TermReplacer : DefaultReplacer
    {
        readonly TermDictionary _termDict;

        public TermReplacer(TermDictionary termDict)
        {
            _termDict = termDict;
        }

        public override string TokenName => nameof(TermReplacer);

        protected override string GetValue(string replace)
        {
            var text = _termDict?.GetValue(replace);
            if (string.IsNullOrEmpty(text))
            {
                // With no dictionary or an empty entry, this falls back to the last dotted
                // segment, so "Sales.Amount" gives "Amount". With no dot, the whole name is kept.
                text = replace.Substring(replace.LastIndexOf('.') + 1);
            }
            return text;
        }
    }
}
