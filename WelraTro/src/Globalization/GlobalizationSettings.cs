/*
 * Complex setting that carries a list of culture code strings.
 */
using System.Collections.Generic;
using WelraTro.Configuration;

namespace WelraTro.Globalization
{
    public class GlobalizationSettings : IComplexSetting
    {
        public List<string> CultureCodes { get; set; }
    }
}
