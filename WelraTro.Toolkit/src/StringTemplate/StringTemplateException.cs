/*
 * Signals template processing failures, optionally carrying the template text and an inner
 * exception so callers can report which template failed.
 */
namespace WelraTro.Toolkit.StringTemplate
{
	using System;

	public class StringTemplateException : Exception
	{
		public StringTemplateException (string message) : base (message)
		{
		}

		/// <summary>
		/// Chains with a null inner exception so Template is still recorded.
		/// </summary>
		public StringTemplateException (string message, string template)
			: this (message, template, null)
		{
		}

		public StringTemplateException (string message, string template, Exception innerException)
			: base (message, innerException)
		{
			Template = template;
		}

		public string Template { get; set; }
	}
}
