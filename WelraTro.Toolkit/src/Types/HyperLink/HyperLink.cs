/*
 * Turns a "url|display text" string into display text and a target URL, then renders them as an
 * Excel HYPERLINK formula or an HTML anchor. Both parsers are created lazily on first read; the
 * URL parser is fed the parts parser's URL part.
 */
namespace WelraTro.Toolkit.Types.HyperLink
{
	using System.Net;
	using WelraTro.Toolkit.Types.HyperLink.Parsing;

	public sealed class HyperLink
	{
		private readonly string _hyperLinkPartsFormatedValue;
		private IHyperLinkUrlParser _urlParser;
		private IHyperLinkPartsParser _partsParser;

		public HyperLink(string hyperLinkPartsFormatedValue)
		{
			_hyperLinkPartsFormatedValue = hyperLinkPartsFormatedValue;
		}

		/// <summary>
		/// Injecting a parts parser after this has been built does not rebuild the URL parser.
		/// </summary>
		private IHyperLinkUrlParser UrlParser { get { return _urlParser ?? (_urlParser = new HyperLinkUrlParser(PartsParser.UrlPart)); } }
		internal IHyperLinkUrlParser SetUrlParser { set { _urlParser = value; } }

		private IHyperLinkPartsParser PartsParser { get { return _partsParser ?? (_partsParser = new HyperLinkPartsParser(_hyperLinkPartsFormatedValue)); } }
		internal IHyperLinkPartsParser SetPartsParser { set { _partsParser = value; } }

		public string DisplayText
		{
			get
			{
				// Falls back to the URL as display text, and to empty when both parts are missing.
				if (string.IsNullOrEmpty(PartsParser.DisplayTextPart))
				{
					if (string.IsNullOrEmpty(PartsParser.UrlPart))
						return string.Empty;
					return PartsParser.UrlPart;
				}
				return PartsParser.DisplayTextPart;
			}
		}

		public string TargetUrl { get { return UrlParser.NavigateTo ?? string.Empty; } }

		public string Scheme { get { return UrlParser.Scheme ?? string.Empty; } }

		public bool IsVisible { get { return this.DisplayText != string.Empty; } }

		public bool IsClickable { get { return this.TargetUrl != string.Empty; } }

		public string ExcelCellValueOutput
		{
			get
			{
				if (!IsVisible)
					return string.Empty;

				// Visible but not clickable: plain text with quotes doubled.
				if (!IsClickable)
					return DisplayText.Replace("\"", "\"\"");

				// Quotes are doubled for Excel string literals, so a"b becomes a""b.
				return string.Format("=HYPERLINK(\"{0}\",\"{1}\")", TargetUrl.Replace("\"", "\"\""), DisplayText.Replace("\"", "\"\""));
			}
		}
		
		public string UltraLinkOutput
		{
			get
			{
				if (!IsVisible)
					return string.Empty;

				if (IsClickable)
				{
					// Both values are HTML-encoded, so markup in the input is escaped.
					return string.Format("<a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode(TargetUrl), WebUtility.HtmlEncode(DisplayText));
				}

				return WebUtility.HtmlEncode(DisplayText);
			}
		}
	}
}
