/*
 * Tests toolkit text utilities: parsing link strings into display text, URL, and Excel or HTML
 * output; a semicolon CSV reader; a reflection-based command-line parser; one-line object dumps;
 * case-insensitive replace; and a trace listener that writes a dated log file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Text;
using WelraTro.Toolkit.Types.HyperLink;
using Xunit;

namespace WelraTro.Tests.Toolkit
{
    public class TextTests
    {
        [Theory]
        [InlineData("http://x.org/a|Site", "Site", "http://x.org/a", "=HYPERLINK(\"http://x.org/a\",\"Site\")")]
        [InlineData("ann@x.org", "ann@x.org", "mailto:ann@x.org", "=HYPERLINK(\"mailto:ann@x.org\",\"ann@x.org\")")]
        [InlineData("www.x.org|Say \"hi\"", "Say \"hi\"", "http://www.x.org/", "=HYPERLINK(\"http://www.x.org/\",\"Say \"\"hi\"\"\")")]
        [InlineData("|Only text", "Only text", "", "Only text")]
        public void HyperLinkParsesPartsAndUrl(string input, string text, string url, string excel)
        {
            var link = new HyperLink(input);
            Assert.Equal(text, link.DisplayText);
            Assert.Equal(url, link.TargetUrl);
            Assert.Equal(excel, link.ExcelCellValueOutput);
        }

        [Fact]
        public void HyperLinkHtmlOutputEncodes()
        {
            // The display text is HTML-encoded, and an empty input gives no HTML at all.
            Assert.Equal("<a href=\"http://x.org/\">A &amp; B</a>", new HyperLink("http://x.org|A & B").UltraLinkOutput);
            Assert.Equal(string.Empty, new HyperLink("").UltraLinkOutput);
        }

        [Fact]
        public void CsvReaderSkipsHeaderAndSplits()
        {
            // The first line is treated as a header and skipped, and ReadLine returns null at the
            // end of the stream.
            using (var reader = new CsvReader(new MemoryStream(Encoding.UTF8.GetBytes("a;b\n1;2\n3;4"))))
            {
                Assert.Equal(new[] { "1", "2" }, reader.ReadLine());
                Assert.Equal(new[] { "3", "4" }, reader.ReadLine());
                Assert.Null(reader.ReadLine());
            }
        }

        /// <summary>
        /// Public fields are filled by switch name, which is the field name unless SwitchName gives
        /// another; the bool switch takes no value, and a quoted value loses its quotes.
        /// </summary>
        public class Options
        {
            public string file;
            public int count;
            public bool verbose;
            [SwitchName("OutDir")]
            public string target;
        }

        [Fact]
        public void CommandLineParserFillsMembers()
        {
            var options = new Options();
            Assert.True(CommandLineParser.Parse(new[] { "/file", "\"a b.xls\"", "/count", "3", "/verbose" }, ref options));
            Assert.Equal("a b.xls", options.file);
            Assert.Equal(3, options.count);
            Assert.True(options.verbose);
            Assert.True(CommandLineParser.Parse(new[] { "/OutDir", "out" }, ref options));
            Assert.Equal("out", options.target);
            // An unknown switch makes Parse return false.
            Assert.False(CommandLineParser.Parse(new[] { "/unknown", "x" }, ref options));
        }

        [Fact]
        public void ObjectToStringDumpsAListOnOneLine()
        {
            var dump = StringUtils.ObjectToString(new System.Collections.Generic.List<string> { "a" }, true);

            Assert.Contains("Count=1", dump);
            Assert.DoesNotContain(Environment.NewLine, dump);
        }

        [Fact]
        public void ReplaceIgnoresCaseAndAnEmptySearchStringReplacesNothing()
        {
            // Matching ignores case, so both Ab and aB are replaced; an empty search string leaves
            // the text unchanged.
            Assert.Equal("x-x", StringUtils.Replace("Ab-aB", "ab", "x"));
            Assert.Equal("ab", StringUtils.Replace("ab", "", "x"));
        }

        [Fact]
        public void RollingLogWritesTodaysFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The listener creates a file in the given directory whose name starts with the
            // current date in yyyy-MM-dd form; the file is read only after Close.
            var listener = new RollingLogFileTraceListener(dir);
            listener.WriteLine("hello log");
            listener.Close();
            string file = Directory.GetFiles(dir)[0];
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), Path.GetFileName(file));
            Assert.Contains("hello log", File.ReadAllText(file));
        }
    }
}
