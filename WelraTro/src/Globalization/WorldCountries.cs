/*
 * Complex setting that carries a list of countries, each pairing an ISO two-letter code with its
 * English name; GetDefaultLanguage reads that code.
 */
using System.Collections.Generic;
using WelraTro.Configuration;

namespace WelraTro.Globalization
{
    public class WorldCountries : IComplexSetting
    {
        public List<Country> Countries { get; set; }
    }

    public class Country
    {
        public string IsoTwoLetterCode { get; set; }
        public string EnglishName { get; set; }
    }
}
