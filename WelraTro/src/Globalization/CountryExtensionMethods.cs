/*
 * Maps a country's ISO two-letter code to a default language code, comparing case-insensitively
 * through ToUpper; the codes for Norway, Sweden, Denmark, Finland and the Netherlands map to their
 * own languages, and every other country gets "en".
 */
namespace WelraTro.Globalization
{
    public static class CountryExtensionMethods
    {
        public static string GetDefaultLanguage(this Country country)
        {
            // A null IsoTwoLetterCode throws NullReferenceException here, before any comparison.
            if (country.IsoTwoLetterCode.ToUpper() == "NO")
                return "no";
            if (country.IsoTwoLetterCode.ToUpper() == "SE")
                return "sv";
            if (country.IsoTwoLetterCode.ToUpper() == "DK")
                return "da";
            if (country.IsoTwoLetterCode.ToUpper() == "FI")
                return "fi";
            if (country.IsoTwoLetterCode.ToUpper() == "NL")
                return "nl";

            return "en";
        }
    }
}
