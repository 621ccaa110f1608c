/*
 * Checks LookupHelper.GetParameterValues, which turns parameter definitions and already given
 * values into ParameterValueLookup entries. It calls the lookup delegate for each parameter that
 * has a source. The fake lookup records every name|filter call. It returns a two-row list, or for
 * Org.Unit a one-row tree whose columns are typed as level, description, node id and tree id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelraTro.Controls.Report;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;
using Xunit;

namespace WelraTro.Tests.Controls
{
    public class LookupHelperTests
    {
        [Fact]
        public async Task GetParameterValuesFetchesListsAndPicksHiddenCheckAllGivenAndDateValues()
        {
            var asked = new List<string>();
            GetLookupAsync lookup = (name, filter) =>
            {
                asked.Add(name + "|" + filter);
                var tree = name == "Org.Unit";
                return Task.FromResult(new LookupResult
                {
                    Columns = tree
                        ? new List<LookupResultColumn> { Col(LookupResultColumnType.TreeNodeLevelNo), Col(LookupResultColumnType.TreeNodeDescription), Col(LookupResultColumnType.TreeNodeId), Col(LookupResultColumnType.TreeId) }
                        : new List<LookupResultColumn> { Col(LookupResultColumnType.Default), Col(LookupResultColumnType.Default) },
                    Rows = tree
                        ? new List<object[]> { new object[] { 1, "Sales", 7, "T1" } }
                        : new List<object[]> { new object[] { 1, "One" }, new object[] { 2, "Two" } },
                });
            };
            var ps = new[]
            {
                new Parameter { Name = "hidden", ParameterType = ParameterType.DropDown, Hidden = true, Default = "1", Source = new ParameterSource("Cust.Code"), LookupFilter = "f" },
                new Parameter { Name = "all", ParameterType = ParameterType.MultiList, CheckAll = true, Source = new ParameterSource("Cust.Code") },
                new Parameter { Name = "given", ParameterType = ParameterType.Edit, Default = "d" },
                new Parameter { Name = "date", ParameterType = ParameterType.DatePicker },
                new Parameter { Name = "tree", ParameterType = ParameterType.Tree, Default = 7, Source = new ParameterSource("Org.Unit") },
            };
            var given = new ParameterValueCollection(new ParameterValue("given", "x"), new ParameterValue("hidden", "2"), new ParameterValue("date", new DateTime(2024, 3, 5, 13, 30, 0)));

            var result = (await LookupHelper.GetParameterValues(lookup, ps, given)).Cast<ParameterValueLookup>().ToArray();

            // Results come back in parameter order, one per parameter.
            Assert.Equal(new[] { "hidden", "all", "given", "date", "tree" }, result.Select(r => r.Name));
            // Only parameters with a source are looked up, in order, with their LookupFilter or an
            // empty filter; the edit and date parameters cause no calls.
            Assert.Equal(new[] { "Cust.Code|f", "Cust.Code|", "Org.Unit|" }, asked);
            // The hidden parameter keeps its Default 1 although 2 was given. Its list still loads,
            // named from the second column.
            Assert.Equal("1", result[0].Value);
            Assert.Equal(new[] { "One", "Two" }, result[0].LookupValues.Select(i => i.Name));
            // CheckAll selects every row's first-column value, returned as strings "1" and "2"
            // although the rows hold ints.
            Assert.Equal(new object[] { "1", "2" }, (object[])result[1].Value);
            // The given value x wins over Default d, and a parameter without a source gets no
            // list.
            Assert.Equal("x", result[2].Value);
            Assert.Null(result[2].LookupValues);
            // The time part of the given date is dropped.
            Assert.Equal(new DateTime(2024, 3, 5), result[3].Value);
            // Tree rows are mapped by column type: description to Name, node id to Value, tree id
            // to Root and level to Level.
            var node = (NameValueLevelItem)result[4].LookupValues.Single();
            Assert.Equal(("Sales", (object)7, "T1", 1), (node.Name, node.Value, node.Root, node.Level));
            Assert.Equal(7, result[4].Value);
        }

        private static LookupResultColumn Col(LookupResultColumnType type) => new LookupResultColumn { Type = type };
    }
}
