/*
 * Base for named template tokens: keeps the registered value and the owning template, whose
 * extenders, delimiters and nested evaluation the Evaluate overrides use.
 */
using System.Diagnostics;

namespace WelraTro.Toolkit.StringTemplate
{
    [DebuggerDisplay("{Name} ({Token.GetType().Name})")]
    internal abstract class TemplateToken : NamedObject
    {
        private readonly StringTemplate m_st;

        protected TemplateToken(StringTemplate st, string name, object token)
        {
            m_st = st;
            Name = name;
            Token = token;
        }

        public StringTemplate StringTemplate => m_st;
        public object Token { get; set; }
        public abstract object Evaluate(TemplatePiece piece);
    }
}
