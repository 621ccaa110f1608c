/*
 * Contract for named replacers that rewrite a template through a caller-supplied parser.
 */
using System;

namespace WelraTro.Toolkit.StringTemplate
{
    public interface IStringReplacer
    {
        string TokenName { get; }
        string Replace(string template, Func<string, string> parser);
    }
}
