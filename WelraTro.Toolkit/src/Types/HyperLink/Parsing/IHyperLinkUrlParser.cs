using System;

namespace WelraTro.Toolkit.Types.HyperLink.Parsing
{
    /// <summary>
    /// Defines the interface for the HyperLinkUrlParser object interface.
    /// This interface provides methods that may be implemented on a hyperlink
    /// url parser.
    /// </summary>
	public interface IHyperLinkUrlParser
	{
        /// <summary>
        /// Gets the <see cref="Uri"/> scheme of the url parser.
        /// </summary>
		string Scheme { get; }

        /// <summary>
        /// Gets the navigage to link.
        /// </summary>
		string NavigateTo { get; }
	}
}
