namespace WelraTro.Toolkit.Types.HyperLink.Parsing
{ 
    /// <summary>
    /// Defines the interface for the HyperLinkPartsParser object interface.
    /// This interface provides methods that may be implemented on a hyperlink
    /// parts parser.
    /// </summary>
	public interface IHyperLinkPartsParser
	{
        /// <summary>
        /// Gets the target url.
        /// </summary>
		string UrlPart { get; }

        /// <summary>
        /// Gets the display text for the hyperlink.
        /// </summary>
		string DisplayTextPart { get; }
	}
}
