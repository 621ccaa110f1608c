namespace WelraTro.Toolkit.StringTemplate
{
    /// <summary>
    /// StringTemplate pre-processor interface.
    /// </summary>
    public interface ITemplatePreprocessor
    {
        /// <summary>
        /// Translates the template text before processing.
        /// </summary>
        string Translate(string template);
    }
}
