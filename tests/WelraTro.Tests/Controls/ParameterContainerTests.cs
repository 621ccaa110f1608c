/*
 * Checks that the parameter container builds an input for each ParameterType in the list and shows
 * the value given to it. GetValues must return that value in normalized form, and validation must
 * flag a blank required field. Each row of kinds pairs a type with its input value and the value
 * GetValues must return. Parameters are named p0, p1 and so on by position, and AllowBlank is set
 * from the expected value.
 */
using System;
using System.Linq;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Period;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class ParameterContainerTests
    {
        /// <summary>
        /// The name is the upper-cased text and the value the text itself, so "a" gives Name "A"
        /// and Value "a".
        /// </summary>
        private static NameValueItem[] Items(params string[] values) => values.Select(v => new NameValueItem(v.ToUpper(), (object)v)).ToArray();

        [Fact]
        public void EveryParameterKindTakesItsValueAndGivesItBackAndBlanksFailValidation()
        {
            var root = new NameValueLevelItem { Name = "All", Value = "0", Level = 0 };
            var child = new NameValueLevelItem { Name = "East", Value = "1", Level = 1 };
            var start = new DateTime(2024, 1, 1);
            // Examples of the expected normalizing: DropDown 2 comes back as "2" and MultiList
            // "a,c" as an array. A Tree with the root picked returns root and child, MultiTree
            // returns only the picked child, UpDown 3 returns the decimal 3m, DatePicker parses
            // its string, and a Combo number that is not in the list comes back as "7".
            var kinds = new (ParameterType type, ParameterValue value, object expected)[]
            {
                (ParameterType.Separator, new ParameterValue("", null), null),
                (ParameterType.Heading, new ParameterValue("", null), null),
                (ParameterType.Label, new ParameterValue("", null), null),
                (ParameterType.CheckBox, new ParameterValue("", true), true),
                (ParameterType.Edit, new ParameterValue("", "text"), "text"),
                (ParameterType.PasswordEdit, new ParameterValue("", " "), null),
                (ParameterType.LookupEdit, new ParameterValue("", "'a'"), "'a'"),
                (ParameterType.List, new ParameterValueLookup("", "b", Items("a", "b")), "b"),
                (ParameterType.Combo, new ParameterValueLookup("", "free", Items("a", "b")), "free"),
                (ParameterType.DropDown, new ParameterValueLookup("", 2, Items("1", "2")), "2"),
                (ParameterType.MultiList, new ParameterValueLookup("", "a,c", Items("a", "b", "c")), new object[] { "a", "c" }),
                (ParameterType.Tree, new ParameterValueLookup("", new object[] { root }, new NameValueItem[] { root, child }), new object[] { root, child }),
                (ParameterType.MultiTree, new ParameterValueLookup("", new object[] { child }, new NameValueItem[] { root, child }), new object[] { child }),
                (ParameterType.Slider, new ParameterValueLookup("", 5, Items("0", "10")), 5),
                (ParameterType.UpDown, new ParameterValue("", 3), 3m),
                (ParameterType.DatePicker, new ParameterValue("", "2024-01-31"), new DateTime(2024, 1, 31)),
                (ParameterType.PeriodSelection, new ParameterValue("", new PeriodInterval(start, start.AddDays(9))), new PeriodInterval(start, start.AddDays(9))),
                (ParameterType.Radio, new ParameterValueLookup("", "y", Items("x", "y")), "y"),
                // Numbers stored and looked up as numbers, and a number not in a combo's list.
                (ParameterType.MultiList, new ParameterValueLookup("", new[] { 1, 3 }, new[] { new NameValueItem("One", 1), new NameValueItem("Two", 2), new NameValueItem("Three", 3) }), new object[] { 1, 3 }),
                (ParameterType.Combo, new ParameterValueLookup("", 7, Items("a", "b")), "7"),
            };
            // AllowBlank is on wherever null is expected, except for PasswordEdit. The blank
            // password (a single space, returned as null) is therefore the only required field
            // left empty, at index 5.
            var ps = kinds.Select((k, i) => new Parameter { Name = "p" + i, Prompt = k.type.ToString(), ParameterType = k.type, AllowBlank = k.expected == null && k.type != ParameterType.PasswordEdit }).ToArray();
            // Names are set after the parameters are built so that each value matches its
            // parameter by name.
            for (int i = 0; i < kinds.Length; i++) kinds[i].value.Name = "p" + i;
            Ui.Run(() =>
            {
                var panel = new ParameterContainer();
                var form = Ui.Host(panel, 420, 900);
                panel.CreateParameters(ps, kinds.Select(k => k.value));
                var values = panel.GetValues();
                for (int i = 0; i < kinds.Length; i++)
                    Assert.True(Equals(kinds[i].expected, values["p" + i]) || kinds[i].expected is object[] a && a.SequenceEqual((object[])values["p" + i]), ps[i].Prompt + ": " + values["p" + i]);
                Assert.False(panel.ValidateParameters(out var invalid));
                // Only p5, the blank required password, is reported invalid.
                Assert.Equal(new[] { "p5" }, invalid);
                Ui.Shot(form, "parameters");
                form.Close();
            });
        }
    }
}
