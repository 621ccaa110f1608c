/*
 * Returns its stored value unchanged for every piece, ignoring any member path after the token
 * name.
 */
namespace WelraTro.Toolkit.StringTemplate
{
    internal sealed class PrimitiveToken : TemplateToken
    {
        public PrimitiveToken(StringTemplate st, string name, object token) : base(st, name, token)
        {
        }
        
        public override object Evaluate(TemplatePiece piece) => Token;
    }
}
