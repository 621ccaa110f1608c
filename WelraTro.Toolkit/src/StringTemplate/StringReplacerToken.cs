/*
 * Re-wraps the piece's expression in the owning template's delimiters, hands it to another
 * IStringReplacer and returns that replacer's output.
 */
namespace WelraTro.Toolkit.StringTemplate
{
    internal sealed class StringReplacerToken : TemplateToken
    {
        public StringReplacerToken(StringTemplate st, string name, IStringReplacer token) : base(st, name, token)
        {
        }

        public override object Evaluate(TemplatePiece piece)
        {
            var template = StringTemplate.CreateTemplate(piece.Template);

            return ((IStringReplacer) Token).Replace(template);
        }
    }
}
