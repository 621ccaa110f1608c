/*
 * Normalises a user-entered link into a navigable URL and its scheme. Absolute URIs pass through,
 * email-like text gets mailto, leading-slash paths stay as-is, and anything else gets an http
 * prefix.
 */
namespace WelraTro.Toolkit.Types.HyperLink.Parsing
{
	using System;

	public sealed class HyperLinkUrlParser : IHyperLinkUrlParser
    {
        public string Scheme { get; private set; }
        public string NavigateTo { get; private set; }

        public HyperLinkUrlParser(string urlInput)
        {
            if (string.IsNullOrEmpty(urlInput))
            {
                Scheme = string.Empty;
                NavigateTo = string.Empty;
                return;
            }
            
			// RelativeOrAbsolute accepts most strings, so input failing even this is kept
			// unchanged.
			if (!Uri.TryCreate(urlInput, UriKind.RelativeOrAbsolute, out var uri))
            {
                Scheme = string.Empty;
                NavigateTo = urlInput;
                return;
            }

            if (uri.IsAbsoluteUri)
            {
                Scheme = uri.Scheme;
                if (uri.Scheme == Uri.UriSchemeFile)
                {
                    // Restores the ? and # that AbsoluteUri escapes within file paths.
                    NavigateTo = uri.AbsoluteUri.Replace("%3F", "?").Replace("%23", "#");
                }
                else
                {
                    NavigateTo = uri.AbsoluteUri;
                }
                return;
            }

            // "user@host" becomes "mailto:user@host"; a colon excludes the test, since such inputs
            // have already parsed as absolute.
            if (LooksLikeEmail(urlInput))
            {
                Scheme = "mailto";
                NavigateTo = string.Format("mailto:{0}", urlInput);
                return;
            }

            if (LooksLikeRelativePath(urlInput))
            {
                Scheme = "http";
                NavigateTo = urlInput;
                return;
            }

            Scheme = "http";
            var absoluteUriString = string.Format("http://{0}", urlInput);
            if (!Uri.TryCreate(absoluteUriString, UriKind.RelativeOrAbsolute, out uri) || !uri.IsAbsoluteUri)
            {
                NavigateTo = absoluteUriString;
            }
            else
            {
                NavigateTo = uri.AbsoluteUri;
            }
        }

        private static bool LooksLikeEmail(string value)
        {
            return value != null && value.Contains("@") && !value.Contains(":");
        }

        private static bool LooksLikeRelativePath(string value)
        {
            return value.StartsWith("/");
        }
    }
}
