/*
 * Builds the starting value collection for a report's parameters. GetParameterValues runs one
 * async step per parameter. For list, tree and drop-down types that step calls
 * GetParameterLookupAsync, which asks the supplied callback for lookup rows and turns them into
 * name/value items. The step then picks the initial value from the default, from every lookup
 * value, or from the supplied values. All steps are awaited together, and their results are
 * wrapped in parameter order into one ParameterValueCollection.
 */
using System.Linq;
using System.Threading.Tasks;
using WelraTro.Toolkit;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.Controls.Report
{
    public class LookupHelper
    {
        /// <summary>
        /// The Select is lazy, so no lookup starts until Task.WhenAll enumerates the sequence; then
        /// all of them run at the same time rather than one after another.
        /// </summary>
        public static Task<ParameterValueCollection> GetParameterValues(GetLookupAsync callback, System.Collections.Generic.IEnumerable<Parameter> parameters, ParameterValueCollection values)
        {
            //start all the lookups
            var tasks = parameters.Select(async par =>
            {
                NameValueItem[] oLookups = null;
                // Only these four types fetch lookups; every other type keeps a null lookup array.
                switch (par.ParameterType)
                {
                    case ParameterType.MultiList:
                    case ParameterType.MultiTree:
                    case ParameterType.Tree:
                    case ParameterType.DropDown:
                        oLookups = (await GetParameterLookupAsync(callback, par)).LookupValues;
                        break;
                }
                object value;
                // Hidden parameters take their default even when values has an entry for them or
                // lookups were fetched.
                if (par.Hidden)
                {
                    value = par.Default;
                }
                else if (par.ParameterType == ParameterType.MultiList && par.CheckAll)
                {
                    // A check-all multi-list starts with every lookup value selected; oLookups is
                    // set here because MultiList is one of the types fetched above.
                    value = oLookups.Select(i => i.Value).ToArray();
                }
                else
                {
                    // Falls back to the default when values is null or has no entry for this name.
                    value = values?.GetValueOrNull(par.Name) ?? par.Default;
                    //strip datetime of time factor since lookup values are dates only
                    if (value is System.DateTime)
                        value = ((System.DateTime)value).Date;
                }
                return new ParameterValueLookup(par.Name, value, oLookups);
            });
            //wait for all to complete and then create a parameter collection
            return Task.WhenAll(tasks).ContinueWith(t =>
            {
                var res = t.Result;
                return new ParameterValueCollection(res);
            });
        }

        private static async Task<ParameterValueLookup> GetParameterLookupAsync(GetLookupAsync callback, Parameter par)
        {
            // Only the single-select Tree type reads tree columns; MultiTree goes through the flat
            // name/value branch below.
            bool fTree = par.ParameterType == ParameterType.Tree;
            var info = AttributeInfo.Parse(par.Source.Attribute, false);
            var lookup = await callback(info.UniqueName, par.LookupFilter);

            NameValueItem[] oLookups;

            if (fTree)
            {
                // Columns are found by their declared type rather than by position, so the lookup
                // result may order them in any way.
                int treeCol = lookup.Columns.FindIndex(i => i.Type == LookupResultColumnType.TreeId);
                int idCol = lookup.Columns.FindIndex(i => i.Type == LookupResultColumnType.TreeNodeId);
                int descCol = lookup.Columns.FindIndex(i => i.Type == LookupResultColumnType.TreeNodeDescription);
                int indentCol = lookup.Columns.FindIndex(i => i.Type == LookupResultColumnType.TreeNodeLevelNo);
                oLookups = lookup.Rows.Select(row =>
                {
                    // Level comes from the level-number column, and Value keeps the raw id object
                    // instead of converting it to a string.
                    int indent = System.Convert.ToInt32(row[indentCol]);
                    return new NameValueLevelItem()
                    {
                        Root = System.Convert.ToString(row[treeCol]),
                        Name = System.Convert.ToString(row[descCol]),
                        Value = row[idCol],
                        Level = indent
                    };
                }).ToArray();
            }
            else
            {
                // With two or more columns the second one holds the display name, except for
                // period parameters, which use column 0 for both; for example, columns [Code,
                // Description] give the name from Description and the value from Code.
                int nameCol = lookup.Columns.Count > 1 && !par.IsPeriod ? 1 : 0;
                oLookups = lookup.Rows.Select(row =>
                {
                    string name = System.Convert.ToString(row[nameCol]);
                    string value = System.Convert.ToString(row[0]);
                    return new NameValueItem(name, (object)value);
                }).ToArray();


            }
            // The value is left null because the caller takes only the lookup items from this
            // result.
            return new ParameterValueLookup(par.Name, null, oLookups);
        }
    }
}
