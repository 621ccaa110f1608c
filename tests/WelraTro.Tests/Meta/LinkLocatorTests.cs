/*
 * Checks LinkLocator against the sample model from MetaModelTests.Load. FindLinks must find
 * exactly one route from Sales to a dimension one to three links away, and must link Sales to
 * Period when Budget is requested as well. GetDimensionPartitions splits the requested dimensions
 * into a number of partitions that depends on which dimension Sales and Budget share.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework.Meta.LinkAnalyzer;
using Xunit;

namespace WelraTro.Tests.Meta
{
    public class LinkLocatorTests
    {
        [Theory]
        [InlineData("Customer", "Sales>Customer")]
        [InlineData("Region", "Sales>Customer>Region")]
        [InlineData("Country", "Sales>Customer>Region>Country")]
        public void FindLinksReachesDimensionOverOneToThreeHops(string target, string path)
        {
            var model = MetaModelTests.Load();
            var links = new LinkLocator().FindLinks(model, new HashSet<string> { "Sales" }, new HashSet<string> { "Sales", target }).ToList();
            var link = Assert.Single(links);
            // Unused hops are null, so the route is rebuilt from the non-null ones. For Region,
            // Link1 leads to Customer, Link2 to Region and Link3 is null, giving
            // "Sales>Customer>Region".
            var hops = new[] { link.Link1, link.Link2, link.Link3 }.Where(l => l != null);
            Assert.Equal(path, "Sales>" + string.Join(">", hops.Select(l => l.ToName)));
        }

        [Theory]
        [InlineData("Period", 1)]
        [InlineData("Customer", 2)]
        public void FactsetsShareAPartitionOnlyThroughACommonDimension(string shared, int partitions)
        {
            var model = MetaModelTests.Load();
            var result = new LinkLocator().GetDimensionPartitions(model, new HashSet<string> { "Sales", "Budget", shared }, new HashSet<string> { shared }).ToList();
            // Period yields one partition and Customer yields two; in either case one partition
            // must hold the shared dimension.
            Assert.Equal(partitions, result.Count);
            Assert.Contains(result, p => p.Any(d => d.Name == shared));
        }

        [Fact]
        public void FindLinksJoinsTwoUnlinkedFactsetsOverTheirSharedDimension()
        {
            var model = MetaModelTests.Load();
            var links = new LinkLocator().FindLinks(model, new HashSet<string> { "Sales" }, new HashSet<string> { "Sales", "Budget", "Period" }).ToList();
            Assert.Contains(links, l => l.Link1.FromName == "Sales" && l.Link1.ToName == "Period");
        }
    }
}
