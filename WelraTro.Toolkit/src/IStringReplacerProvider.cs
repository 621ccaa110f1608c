namespace WelraTro.Toolkit
{
    /// <summary>
    /// Provides an IStringReplacer object.
    /// </summary>
    public interface IStringReplacerProvider
    {
        /// <summary>
        /// Gets the StringReplacer object.
        /// </summary>
        /// <returns>A <see cref="IStringReplacer"/> object.</returns>
        IStringReplacer GetReplacer();
    }
}
