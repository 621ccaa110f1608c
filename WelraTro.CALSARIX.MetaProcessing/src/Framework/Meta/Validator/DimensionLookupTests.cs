/*
 * Probes dimensions by running generated query text through a caller-supplied executor and yields
 * results only for problems. CheckLookups checks that each dimension's attributes can be queried,
 * and CheckLinkQueries looks for duplicate target keys behind links. Both are lazy iterators, so
 * queries run only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelraTro.Toolkit.Data;

namespace WelraTro.Framework.Meta.Validator
{
    public static class DimensionLookupTests
    {
        /// <summary>
        /// Each dimension gets a zero-row query over its attributes whose visibility is not Never,
        /// sorted by name; any exception becomes a Critical result, and a dimension that succeeds
        /// yields nothing.
        /// </summary>
        public static IEnumerable<TestResult> CheckLookups(this IEnumerable<MetaDimension> dimensions, Func<string, DataTable> rqlExecutor)
        {
            foreach (var dim in dimensions)
            {
                // Held in a variable and yielded after the try, because C# forbids yield return
                // inside a try block that has a catch clause.
                TestResult? result = null;
                var rql = string.Empty;
                try
                {
                    var attrs = dim.GetAttributes()
                        .Where(a => a.Visibility !=  Visibility.Never)
                        .Select(a => a.Name)
                        .OrderBy(i => i);
                    
                    // Example: dimension Customer with attributes Name and Code gives RETRIEVE TOP
                    // 0 [Customer].[Code],[Name].
                    rql = $"RETRIEVE TOP 0 [{dim.Name}].[{string.Join("],[", attrs)}]";
                    rqlExecutor(rql);
                }
                catch (Exception ex)
                {
                    result = new TestResult
                    {
                        Message = "Dimension lookup failed" + Environment.NewLine + ex.Message + " (" + ex.GetType().Name + ")" + Environment.NewLine + rql,
                        MetaObject = dim,
                        Severity = Severity.Critical
                    };
                }

                if (result.HasValue)
                    yield return result.Value;
            }
        }

        public static IEnumerable<TestResult> CheckLinkQueries(this IEnumerable<MetaDimension> dimensions, Func<string, DataTable> rqlExecutor)
        {
            // Only dimensions without sub-dimensions are checked; generated links and links to
            // mini-table dimensions are skipped.
            foreach (var dim in dimensions.Where(d => d.SubDimensions.Count == 0))
            {
                foreach (var link in dim.Links)
                {
                    if (link.ToDimension == null)
                    {
                        yield return new TestResult
                        {
                            Severity = Severity.Critical,
                            MetaObject = link,
                            Message = "Missing ToDimension - " + link.Formula,
                        };
                        continue;
                    }
                    if (link.IsGenerated)
                        continue;

                    if (link.ToDimension.BasedOnType == BasedOnType.MiniTable)
                    {
                        continue;
                    }

                    if (link.ToAttributes == null || link.ToAttributes.Count == 0)   
                    {
                        var result = new TestResult
                        {
                            Severity = Severity.Critical, 
                            MetaObject = link, 
                            Message = "Empty attribute list",
                        };
                        yield return result;
                    }
                    else
                    {
                        string rql = null;
                        TestResult result;
                        try
                        {
                            // Example: target Product with attributes Code and Region gives
                            // GROUP([Product].[Code],ORDER), GROUP([Product].[Region],ORDER) plus
                            // a CountDuplicates count on [Product].[Code] filtered above 1.
                            var collection = link.ToAttributes.Select(attr => @"[" + link.ToDimensionName + "].[" + attr.Name + @"]").ToArray();
                            var groups = string.Join(",ORDER),\r\n" +
                                         "                             GROUP(", collection);
                            rql = "RETRIEVE\r\n" +
                                  "                             GROUP(" + groups + ",ORDER),\r\n" +
                                  "                             CountDuplicates: COUNT(" + collection[0] + ") FILTER COUNT." + collection[0] + ">1";

                            // Applies the duplicates filter again to the returned table; when no
                            // rows remain, the link yields nothing.
                            var dv = new DataView(rqlExecutor(rql), "CountDuplicates>1", string.Empty, DataViewRowState.CurrentRows);
                            if (dv.Count <= 0) continue;

                            result = new TestResult()
                            {
                                Severity = Severity.Warning, 
                                MetaObject = link, 
                                Message = $"{dv.Count} non-unique entries\n{DataUtils.ToString(dv.ToTable(), ',', 15, true)}"
                            };
                        }
                        catch (Exception ex)
                        {
                            // Reported against the dimension rather than the link; rql is still
                            // null if the failure came before it was built.
                            result = new TestResult()
                            {
                                Message = "Dimension lookup failed" + Environment.NewLine + ex.Message + " (" + ex.GetType().Name + ")" + Environment.NewLine + rql,
                                MetaObject = dim,
                                Severity = Severity.Critical
                            };
                        }
                        yield return result;
                    }
                }
            }
        }
    }
}
