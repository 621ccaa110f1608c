/*
 * Checks generated resource members and ResourceUtils: typed strings, images and icons load; the
 * language list comes from culture folders; and enum localization falls back to names.
 */
using System;
using System.IO;
using System.Linq;
using WelraTro.Framework;
using Xunit;

namespace WelraTro.Tests.Framework
{
    public class ResourcesTests
    {
        [Fact]
        public void TypedMembersResolveStringsImagesAndIcons()
        {
            Assert.Contains("C:\\x", string.Format(Resources.SelectedLocationDoesNotExist, "C:\\x"));
            Assert.False(string.IsNullOrEmpty(Resources.AuthenticationFailed));
            Assert.Equal(16, Resources.Img_add_16.Width);
            Assert.NotNull(Resources.Icon_solrodor);
        }

        [Fact]
        public void AvailableLanguagesOfferOnlyCultureFoldersWithSatellite()
        {
            // Creates a "de" folder holding a file with the satellite's name and an empty "fr"
            // folder in the base directory. The finally block deletes both. Only "de" must be
            // offered, after the fixed entries "" and "en-US".
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string withSatellite = Path.Combine(baseDir, "de"), empty = Path.Combine(baseDir, "fr");
            Directory.CreateDirectory(withSatellite);
            Directory.CreateDirectory(empty);
            File.WriteAllText(Path.Combine(withSatellite, "WelraTro.Framework.Resources.resources.dll"), "");
            try
            {
                var values = ResourceUtils.GetAvailableLanguages().Select(i => (string)i.Value).ToList();
                Assert.Equal(new[] { "", "en-US" }, values.Take(2));
                Assert.Contains("de", values);
                Assert.DoesNotContain("fr", values);
            }
            finally
            {
                Directory.Delete(withSatellite, true);
                Directory.Delete(empty, true);
            }
        }

        [Fact]
        public void LocalizeEnumFallsBackToNamesAndRejectsNonEnums()
        {
            // Sunday comes first with its plain name. int is not an enum, so LocalizeEnum throws
            // ArgumentException.
            var items = ResourceUtils.LocalizeEnum<DayOfWeek>();
            Assert.Equal("Sunday", items[0].Name);
            Assert.Equal(DayOfWeek.Sunday, items[0].Value);
            Assert.Throws<ArgumentException>(() => ResourceUtils.LocalizeEnum<int>());
        }
    }
}
