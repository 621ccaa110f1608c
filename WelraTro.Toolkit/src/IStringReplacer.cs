using System;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// The IStringReplacer interface is the base StringTemplate interface
    /// used to implement the replacement of substitution tokens on a
    /// specified source string.
    /// </summary>
	public interface IStringReplacer
	{
		string TokenName { get; }

		string Replace(string expression);

		/// <summary>
		/// The extra parser handles values that the replacer cannot resolve itself.
		/// </summary>
		string Replace(string expression, Func<string, string> additionalValuesParser);
	}
}
