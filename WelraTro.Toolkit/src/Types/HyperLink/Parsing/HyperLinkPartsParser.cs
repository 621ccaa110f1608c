/*
 * Splits input at the first pipe into a trimmed URL and display text; both stay null for blank
 * input.
 */
namespace WelraTro.Toolkit.Types.HyperLink.Parsing
{
	public sealed class HyperLinkPartsParser : IHyperLinkPartsParser
    {
        public string UrlPart { get; private set; }
        public string DisplayTextPart { get; private set; }

		public HyperLinkPartsParser(string hyperLinkPartsFormatedString)
		{
			if (string.IsNullOrWhiteSpace(hyperLinkPartsFormatedString))
				return;

			var parts = hyperLinkPartsFormatedString.Split(new[] { "|" }, System.StringSplitOptions.None);

			UrlPart = string.IsNullOrWhiteSpace(parts[0]) ? null : parts[0].Trim();
			
			// Later pipes stay in the display text: "x|A|B" gives "A|B". A blank second piece
			// leaves no display text even if later pieces exist.
			if(parts.GetLength(0) > 1 && !string.IsNullOrWhiteSpace(parts[1]))
				DisplayTextPart = string.Join("|", parts, 1, parts.GetLength(0) - 1).Trim();
		}
    }
}
