/*
 * Tests StringTemplate and GenericReplacer. Braced tokens resolve through property paths, method
 * calls with literal arguments, numeric indexes into arrays, dictionary keys, escaped braces and
 * type extenders. GenericReplacer takes whole dotted names as single tokens.
 */
using System;
using WelraTro.Toolkit.StringTemplate;
using Xunit;

namespace WelraTro.Tests.Toolkit
{
    public class StringTemplateTests
    {
        public class Person
        {
            public string Name { get; set; }
            public Person Boss { get; set; }
            public string[] Tags { get; set; }
            public int[] Scores { get; set; }
            /// <summary>
            /// Repeats "Hi " + to + " " the given number of times and trims the trailing space. For
            /// example, Greet("Bob", 2) gives "Hi Bob Hi Bob".
            /// </summary>
            public string Greet(string to, int times) { return string.Concat(System.Linq.Enumerable.Repeat("Hi " + to + " ", times)).Trim(); }
        }

        [Fact]
        public void ReplacesTokensPathsMethodsAndIndexers()
        {
            var template = new StringTemplate();
            template.AddToken("P", new Person { Name = "Ann", Boss = new Person { Name = "Bob" }, Tags = new[] { "a", "b" }, Scores = new[] { 3, 5 } });
            template.AddToken("N", 42);
            template.AddToken("M", new System.Collections.Generic.Dictionary<string, string> { { "First", "f" } });

            // {P.Tags.1} indexes the array at 1 to give "b", and {M.First} reads dictionary key
            // "First" to give "f".
            Assert.Equal("Ann/Bob/b/42/f", template.Replace("{P.Name}/{P.Boss.Name}/{P.Tags.1}/{N}/{M.First}"));
            // Arguments are parsed from the template text: Bob becomes the string and 2 the int
            // count.
            Assert.Equal("Hi Bob Hi Bob", template.Replace("{P.Greet(Bob, 2)}"));
            Assert.Equal("5", template.Replace("{P.Scores.1}"));
        }

        [Fact]
        public void EscapedBraceStaysText()
        {
            var template = new StringTemplate();
            template.AddToken("N", 1);
            // The backslash escapes the brace, so "\{N}" stays as literal "{N}" while the second
            // {N} becomes 1.
            Assert.Equal("{N} 1", template.Replace(@"\{N} {N}"));
        }

        [Fact]
        public void TypeExtenderAddsMembersToPrimitives()
        {
            var template = new StringTemplate();
            template.AddTypeExtender(typeof(DateTime), typeof(DateTimeTypeExtender));
            template.AddToken("D", new DateTime(2024, 3, 5));
            // Year and Month reach DateTime through the extender, and Month 3 prints as "3", not
            // "03".
            Assert.Equal("2024-3", template.Replace("{D.Year}-{D.Month}"));
            // string is not a usable extender for int, so registration throws ArgumentException.
            Assert.Throws<ArgumentException>(() => template.AddTypeExtender(typeof(int), typeof(string)));
        }

        [Fact]
        public void GenericReplacerResolvesDottedTokenPaths()
        {
            var replacer = new GenericReplacer();
            // Dotted names are registered whole, not as paths into an object.
            replacer.AddToken("Report.Name", "Sales");
            replacer.AddToken("Report.Year", 2024);
            Assert.Equal("Sales 2024", replacer.Replace("{Report.Name} {Report.Year}"));
            Assert.True(replacer.Contains("Report.Name"));
        }
    }
}
