// Stand-in for the reporting server's engine: meta info, lookups and report runs computed over the sample fact table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace WelraTro.ReportServer
{
    public class Engine
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly Store m_store;

        public Engine(Store store)
        {
            m_store = store;
        }

        public MetaInfo GetMetaInfo(MetaInfoTypes types, string language, string companyId)
        {
            var s = m_store;
            var root = new ModuleNode(s.ModelName, s.ModelDescription, ModuleInfoType.Module);
            var fact = new ModuleNode(s.FactName, s.FactDisplayName, ModuleInfoType.FactSet);
            foreach (var m in s.Measures)
                fact.Nodes.Add(new ModuleNode(m.Name, m.DisplayName, s.FactName, ModuleAttributeType.Measure, ModuleAttributeDataType.Number, ModuleStorageType.Value));
            root.Nodes.Add(fact);
            foreach (var dim in s.Dims)
            {
                var node = new ModuleNode(dim.Name, dim.DisplayName, null, ModuleInfoType.Dimension, dim.TreeOf == null ? ModuleStorageType.Dimension : ModuleStorageType.None);
                foreach (var a in dim.Attributes)
                    node.Nodes.Add(new ModuleNode(a.Name, a.DisplayName, dim.Name, a.Name == dim.Key ? ModuleAttributeType.PrimaryKey : ModuleAttributeType.Group,
                        a.Number ? ModuleAttributeDataType.Number : ModuleAttributeDataType.Text, dim.TreeOf == null && a.Name == dim.Key ? ModuleStorageType.Key : ModuleStorageType.None));
                root.Nodes.Add(node);
            }
            var full = new MetaInfo
            {
                Modules = new ModuleNodeCollection { root },
                DimensionTrees = new TreeDimensionInfoCollection(), AccessModules = new ModuleNodeCollection(),
                Parameters = new ItemNodeCollection(), Functions = new ItemNodeCollection(), DrillToDefinitions = new ItemNodeCollection(),
                Expressions = new ExpressionSetNodeCollection(s.ExpressionSets.Values.Select(e =>
                {
                    var n = new ExpressionSetNode(e.Name, e.DisplayName ?? e.Name) { Id = e.Id, Description = e.Description };
                    n.Nodes.AddRange(e.Nodes.Select(x => x.Clone()));
                    return n;
                })),
                Kpis = new KpiSetNodeCollection()
            };
            foreach (var k in s.KpiSets.Values)
            {
                var n = new KpiSetNode(k.Name, k.DisplayName ?? k.Name) { Description = k.Description };
                n.Nodes.AddRange(k.Kpis.Select(x => x.Clone()));
                full.Kpis.Add(n);
            }
            foreach (var tree in s.Dims.Where(d => d.TreeOf != null))
                full.DimensionTrees.Add(new TreeDimensionInfo { DimensionName = tree.TreeOf, TreesDimensionName = tree.Name, TreeDimensionAttribute = new AttributeInfo(tree.Name, "TreeId"), TreeAttributes = Store.TreeAttributes });
            var period = s.Dims.FirstOrDefault(d => d.Role == "Period");
            var account = s.Dims.FirstOrDefault(d => d.Role == "Account");
            full.PeriodDimension = period == null ? null : new AttributeInfo(period.Name, period.Key);
            full.AccountDimension = account == null ? null : new AttributeInfo(account.Name, account.Key);
            var meta = full.GetSubset(types);
            (meta.ModelId, meta.ModelVersion, meta.Dictionary, meta.Company) = (s.ModelId, s.ModelVersion, language, companyId);
            meta.MetaParameterInfoList = new List<MetaParameterInfo>();
            meta.CompanyName = companyId != null && s.Companies.TryGetValue(companyId, out var name) ? name : null;
            return meta;
        }

        public LookupResult GetLookup(string dimensionAttribute, string filter, ParameterValueCollection pv)
        {
            var info = AttributeInfo.Parse(dimensionAttribute, true) ?? throw new HttpError(HttpStatusCode.BadRequest, "No attribute given.");
            var dim = m_store.FindDim(info.DimensionName) ?? throw new HttpError(HttpStatusCode.NotFound, "Unknown dimension '" + info.DimensionName + "'.");
            var attr = info.Name ?? dim.Key;
            if (!dim.Attributes.Any(a => a.Name == attr))
                throw new HttpError(HttpStatusCode.NotFound, "Unknown attribute '" + dimensionAttribute + "'.");
            var cols = attr == dim.Key ? dim.Attributes.OrderBy(a => a.Name != attr).ToList() : dim.Attributes.Where(a => a.Name == attr).ToList();
            var text = Substitute(filter, pv)?.Trim();
            var rows = dim.Rows.Where(r => string.IsNullOrEmpty(text) || r.Values.Any(v => Text(v).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)).Select(r => cols.Select(c => r[c.Name]).ToArray())
                .GroupBy(r => string.Join("\u001f", r.Select(Text))).Select(g => g.First());
            if (dim.TreeOf == null)
                rows = rows.OrderBy(r => r[0], Comparer<object>.Create(CompareValues));
            return new LookupResult
            {
                IsPeriod = dim.Role == "Period",
                Columns = cols.Select(c => new LookupResultColumn
                {
                    Name = c.Name, Text = c.DisplayName, DataType = c.Number ? LookupResultColumnDataType.Number : LookupResultColumnDataType.Text,
                    Type = dim.TreeOf != null ? (Enum.TryParse("TreeNode" + c.Name, out LookupResultColumnType t) ? t : c.Name == "TreeId" ? LookupResultColumnType.TreeId : LookupResultColumnType.Default) : dim.Role == "Period" && c.Name == dim.Key ? LookupResultColumnType.Period : LookupResultColumnType.Default
                }).ToList(),
                Rows = rows.ToList()
            };
        }


        public static string Text(object v) => v is decimal d ? d.ToString(Inv) : Convert.ToString(v, Inv) ?? string.Empty;

        private static int CompareValues(object a, object b)
        {
            if (decimal.TryParse(Text(a), NumberStyles.Number, Inv, out var x) && decimal.TryParse(Text(b), NumberStyles.Number, Inv, out var y))
                return x.CompareTo(y);
            return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
        }

        private static bool Compare(object value, RqlOperator op, List<string> conditions)
        {
            var text = Text(value);
            switch (op)
            {
                case RqlOperator.None: return true;
                case RqlOperator.Equal: return conditions.Any(c => CompareValues(value, c) == 0);
                // As the client writes an IN list: an empty list or * matches every value, NULL a missing one.
                case RqlOperator.In:
                    return conditions.All(c => c.Length == 0) || conditions.Any(c => c == RqlCondition.AllSelection
                        || (value == null ? c.Equals("NULL", StringComparison.OrdinalIgnoreCase) : CompareValues(value, c) == 0));
                case RqlOperator.NotEqual: return !conditions.Any(c => CompareValues(value, c) == 0);
                case RqlOperator.LessThan: return CompareValues(value, conditions.FirstOrDefault()) < 0;
                case RqlOperator.GreaterThan: return CompareValues(value, conditions.FirstOrDefault()) > 0;
                case RqlOperator.LessThanOrEqual: return CompareValues(value, conditions.FirstOrDefault()) <= 0;
                case RqlOperator.GreaterThanOrEqual: return CompareValues(value, conditions.FirstOrDefault()) >= 0;
                case RqlOperator.BeginsWith: return conditions.Any(c => text.StartsWith(c, StringComparison.OrdinalIgnoreCase));
                case RqlOperator.EndsWith: return conditions.Any(c => text.EndsWith(c, StringComparison.OrdinalIgnoreCase));
                case RqlOperator.Contains: return conditions.Any(c => text.IndexOf(c, StringComparison.OrdinalIgnoreCase) >= 0);
                case RqlOperator.NotContains: return !conditions.Any(c => text.IndexOf(c, StringComparison.OrdinalIgnoreCase) >= 0);
                case RqlOperator.Like:
                    return conditions.Any(c => Regex.IsMatch(text, "^" + Regex.Escape(c).Replace("\\*", ".*").Replace("%", ".*").Replace("\\?", ".").Replace("_", ".") + "$", RegexOptions.IgnoreCase));
                default: throw new HttpError(HttpStatusCode.BadRequest, "Operator " + op + " is not supported.");
            }
        }

        private static List<string> SplitCondition(string condition, RqlOperator op)
        {
            var parts = op == RqlOperator.In ? condition.Split(',', ';') : new[] { condition };
            return parts.Select(p => p.Trim().Trim('\'', '"')).ToList();
        }

        private static IEnumerable<string> Flatten(object value)
        {
            switch (value)
            {
                case null: return Enumerable.Empty<string>();
                case string s: return new[] { s };
                case TreeNodeValue t: return new[] { t.Value };
                case NameValueItem n: return Flatten(n.Value);
                case DateTime d: return new[] { d.ToString("yyyy-MM-dd", Inv) };
                case IEnumerable e: return e.Cast<object>().SelectMany(Flatten);
                default: return new[] { Text(value) };
            }
        }

        private static string Substitute(string text, ParameterValueCollection pv) =>
            text == null ? null : Regex.Replace(text, @"\{@([^}#]+)(#Tree)?\}", m => pv != null && pv.Contains(m.Groups[1].Value) ? string.Join(",", Flatten(pv.Get(m.Groups[1].Value).Value)) : m.Value);

        private static List<string> ConditionValues(string condition, RqlOperator op, ParameterValueCollection pv)
        {
            var name = ExpressionTokens.GetParameterName(condition, true);
            if (name != null && pv != null && pv.Contains(name))
                return Flatten(pv.Get(name).Value).SelectMany(v => SplitCondition(v, op)).ToList();
            return SplitCondition(Substitute(condition ?? string.Empty, pv), op);
        }

        public IEnumerable<object> Values(Row fact, AttributeInfo a)
        {
            if (string.IsNullOrEmpty(a.DimensionName) || a.DimensionName == m_store.FactName)
                return new[] { fact.TryGetValue(a.Name, out var v) ? v : null };
            var dim = m_store.FindDim(a.DimensionName) ?? throw new HttpError(HttpStatusCode.BadRequest, "Unknown dimension '" + a.DimensionName + "'.");
            var attr = a.Name ?? dim.Key;
            if (!dim.Attributes.Any(x => x.Name == attr))
                throw new HttpError(HttpStatusCode.BadRequest, "Unknown attribute '" + a.UniqueName + "'.");
            var result = new List<object>();
            var key = fact.TryGetValue(dim.TreeOf ?? dim.Name, out var k) ? Text(k) : null;
            while (key != null && dim.ByKey.TryGetValue(key, out var row))
            {
                result.Add(row[attr]);
                if (dim.TreeOf == null || !dim.Parent.TryGetValue(key, out key))
                    break;
            }
            return result.Count == 0 ? new object[] { null } : result;
        }

        private bool Test(Row fact, ExpressionInfo f, ParameterValueCollection pv)
        {
            var conditions = ConditionValues(f.Condition, f.Operator, pv);
            if (conditions.Count == 0 && ExpressionTokens.GetParameterName(f.Condition, true) != null)
                return true;
            return Values(fact, f).Any(v => Compare(v, f.Operator, conditions));
        }

        public static bool Match(IList<ExpressionInfo> filters, Func<ExpressionInfo, bool> test)
        {
            var tokens = new List<object>();
            for (int i = 0; i < filters.Count; i++)
            {
                var f = filters[i];
                if (i > 0)
                    tokens.Add(f.LogicalOperator.HasFlag(RqlLogicalOperator.Or) ? "|" : "&");
                if (f.LogicalOperator.HasFlag(RqlLogicalOperator.Not))
                    tokens.Add("!");
                if (f.Parenthesis == RqlParenthesis.Left || f.Parenthesis == RqlParenthesis.Both)
                    tokens.Add("(");
                tokens.Add(f);
                if (f.Parenthesis == RqlParenthesis.Right || f.Parenthesis == RqlParenthesis.Both)
                    tokens.Add(")");
            }
            int pos = 0;
            bool Peek(string t) => pos < tokens.Count && Equals(tokens[pos], t);
            bool Unary()
            {
                if (Peek("!")) { pos++; return !Unary(); }
                if (Peek("("))
                {
                    pos++;
                    var v = Or();
                    if (Peek(")")) pos++;
                    return v;
                }
                return test((ExpressionInfo)tokens[pos++]);
            }
            bool And()
            {
                var v = Unary();
                while (Peek("&")) { pos++; v = Unary() & v; }
                return v;
            }
            bool Or()
            {
                var v = And();
                while (Peek("|")) { pos++; v = And() | v; }
                return v;
            }
            return tokens.Count == 0 || Or();
        }

        private IEnumerable<Row> Facts(string companyId, IEnumerable<ExpressionInfoGroup> groups, ParameterValueCollection pv)
        {
            var list = groups.ToList();
            return m_store.Facts.Where(f => (companyId == null || Text(f.TryGetValue("Company", out var c) ? c : null) == companyId)
                && list.All(g => Match(g.Filters, x => Test(f, x, pv)))).ToList();
        }


        private bool IsAggregate(ResultAttribute c)
        {
            switch (c.Aggregation)
            {
                case RqlAggregation.Sum: case RqlAggregation.Min: case RqlAggregation.Max:
                case RqlAggregation.Average: case RqlAggregation.Count: case RqlAggregation.CountDistinct:
                    return true;
                case RqlAggregation.Group:
                    return false;
                default:
                    return (string.IsNullOrEmpty(c.DimensionName) || c.DimensionName == m_store.FactName) && m_store.IsMeasure(c.Name);
            }
        }

        private object Aggregate(IEnumerable<Row> rows, ResultAttribute c)
        {
            var values = rows.Select(r => Values(r, c).First()).Where(v => v != null).ToList();
            var numbers = values.Select(v => decimal.TryParse(Text(v), NumberStyles.Number, Inv, out var d) ? d : 0m).ToList();
            switch (c.Aggregation)
            {
                case RqlAggregation.Count: return (decimal)values.Count;
                case RqlAggregation.CountDistinct: return (decimal)values.Select(Text).Distinct().Count();
                case RqlAggregation.Min: return numbers.Count == 0 ? (object)null : numbers.Min();
                case RqlAggregation.Max: return numbers.Count == 0 ? (object)null : numbers.Max();
                case RqlAggregation.Average: return numbers.Count == 0 ? (object)null : numbers.Average();
                default: return numbers.Sum();
            }
        }

        public List<object[]> Table(IList<ResultAttribute> cols, IEnumerable<Row> facts)
        {
            var keys = cols.Where(c => !IsAggregate(c)).ToList();
            var groups = keys.Count == 0
                ? new List<List<Row>> { facts.ToList() }
                : facts.GroupBy(r => string.Join("\u001f", keys.Select(k => Text(Values(r, k).First())))).Select(g => g.ToList()).ToList();
            var rows = groups.Select(g => cols.Select(c => IsAggregate(c) ? Aggregate(g, c) : Values(g[0], c).First()).ToArray()).ToList();
            var order = cols.Select((c, i) => (c, i)).Where(x => x.c.Sorting != RqlSorting.None).ToList();
            if (order.Count == 0)
                order = cols.Select((c, i) => (c, i)).Where(x => !IsAggregate(x.c)).ToList();
            rows.Sort((a, b) =>
            {
                foreach (var (c, i) in order)
                {
                    var r = CompareValues(a[i], b[i]);
                    if (r != 0)
                        return c.Sorting == RqlSorting.Descending ? -r : r;
                }
                return 0;
            });
            return rows;
        }

        private static bool Encloses(DefinitionItem outer, DefinitionItem item)
        {
            if (outer == item || outer.Type == DefinitionItemType.Report)
                return true;
            if (outer.Type == DefinitionItemType.Row && item.Type != DefinitionItemType.Column)
                return item.Row >= outer.Row && item.Row + (item.Type == DefinitionItemType.Row ? item.Size : 1) <= outer.Row + outer.Size;
            if (outer.Type == DefinitionItemType.Column && item.Type != DefinitionItemType.Row)
                return item.Column >= outer.Column && item.Column + (item.Type == DefinitionItemType.Column ? item.Size : 1) <= outer.Column + outer.Size;
            return false;
        }

        private static IEnumerable<ExpressionInfoGroup> Conditions(DefinitionItem item, IEnumerable<DefinitionItem> items) =>
            items.Where(o => Encloses(o, item)).SelectMany(o => o.SelectionElements).SelectMany(e => e.FilterGroups);

        private static string ItemKey(DefinitionItem item) => "R" + item.Row + "C" + item.Column;

        public ExecuteResult Execute(ReportDefinition def, ParameterValueCollection pv, string companyId, Job job)
        {
            var watch = Stopwatch.StartNew();
            var instances = new List<ResultInstance>();
            var drillDowns = new DrillDownInfoCollection();
            foreach (var sheet in def.Excel)
            {
                var blocks = new List<DataBlock>();
                var drill = new DrillDownInfo { Sheet = sheet.Sheet, Title = sheet.Sheet };
                foreach (var layout in sheet.Mappings.Where(m => m.HasLayout).Select(m => m.LayoutDefinition))
                {
                    // Groups come first, top to bottom and left to right, so that every block is placed after the expansions that move it.
                    foreach (var item in layout.Items.Where(i => i.Type != DefinitionItemType.Report && (i.Attributes.Any() || i.HasParameters)).OrderBy(i => i.Type == DefinitionItemType.Cell).ThenBy(i => i.Row).ThenBy(i => i.Column))
                    {
                        if (job.Cancelled)
                            return default(ExecuteResult);
                        blocks.Add(item.Attributes.Any() ? Block(item, layout.Items, pv, companyId, drill, blocks) : Parameter(item, pv, blocks));
                    }
                }
                instances.Add(new ResultInstance { Sheet = sheet.Sheet, Title = sheet.Sheet, Result = sheet.Result, DataBlocks = blocks.ToArray() });
                if (drill.Queries.Count > 0)
                    drillDowns.Add(drill);
            }
            return new ExecuteResult
            {
                ReportId = def.Id,
                Version = new Version(1, 1),
                Instances = instances.ToArray(),
                DrillDowns = drillDowns,
                Storages = new StorageInfoCollection(),
                Password = def.Header.Password,
                Info = new ExecuteInfo
                {
                    Id = job.Id.ToString(), Name = def.Title, Description = def.Description, Connection = m_store.ConnectionName,
                    Company = companyId, Created = DateTime.Now, ServerMilliseconds = watch.ElapsedMilliseconds, QueryMilliseconds = watch.ElapsedMilliseconds
                }
            };
        }

        private List<object[]> Rows(DefinitionItem item, IEnumerable<DefinitionItem> items, ParameterValueCollection pv, string companyId)
        {
            var rows = Table(item.Attributes.ToList(), Facts(companyId, Conditions(item, items), pv));
            if (item.Limit > 0)
                rows = rows.Take(item.Limit).ToList();
            if (!item.Expand && item.Type != DefinitionItemType.Cell)
                rows = rows.Take(item.Size).ToList();
            return rows;
        }

        private DrillDownFilter[] Filters(IList<ResultAttribute> cols, object[] row) =>
            cols.Select((c, j) => (c, j)).Where(x => !IsAggregate(x.c)).Select(x => new DrillDownFilter { Name = x.c.DimensionName + "\t" + x.c.Name, Value = Text(row[x.j]) }).ToArray();

        private bool Matches(Row fact, IEnumerable<DrillDownFilter> filters) =>
            filters.All(f => Values(fact, AttributeInfo.Parse(f.Name, '\t')).Any(v => Text(v) == (f.Value ?? string.Empty)));

        private DataBlock Block(DefinitionItem item, IEnumerable<DefinitionItem> items, ParameterValueCollection pv, string companyId, DrillDownInfo drill, IEnumerable<DataBlock> before)
        {
            var cols = item.Attributes.ToList();
            // A cell inside a row (or column) group takes a value for each of the group's rows (or columns), from the facts of that row's group values.
            var group = item.Type != DefinitionItemType.Cell ? null : items.FirstOrDefault(o => (o.Type == DefinitionItemType.Row || o.Type == DefinitionItemType.Column) && o.Attributes.Any() && Encloses(o, item));
            var keys = group == null ? null : Rows(group, items, pv, companyId).Select(r => Filters(group.Attributes.ToList(), r))
                .Skip(group.Type == DefinitionItemType.Row ? item.Row - group.Row : item.Column - group.Column).ToList();
            var facts = keys == null ? null : Facts(companyId, Conditions(item, items), pv);
            var rows = keys == null ? Rows(item, items, pv, companyId) : keys.Select(k => Table(cols, facts.Where(f => Matches(f, k))).FirstOrDefault() ?? new object[cols.Count]).ToList();
            var isColumn = (group ?? item).Type == DefinitionItemType.Column;
            int top = Math.Max(item.Row, 1), left = Math.Max(item.Column, 1);
            var range = new ExcelRange(top, left);
            range = isColumn ? range.Resize(cols.Count, item.Size) : range.Resize(item.Type == DefinitionItemType.Row ? item.Size : 1, cols.Count);
            var values = isColumn
                ? cols.Select((c, j) => (object)rows.Select(r => r[j]).ToArray()).ToArray()
                : rows.Select(r => (object)r).ToArray();
            var block = new DataBlock
            {
                Range = range.ToString(),
                ExpandRows = item.Type == DefinitionItemType.Row && item.Expand,
                ExpandCols = isColumn && item.Expand
            };
            block.SetRows(values);
            Place(block, top, left, before);
            (top, left) = (top + block.RowOffset, left + block.ColumnOffset);
            var queries = new List<int> { drill.Queries.Count };
            drill.Queries.Add(new DrillDownQuery { DataSource = m_store.ConnectionName, DisplayName = drill.Sheet + "!" + block.GetRange(), Statement = ItemKey(item) });
            // Each drill-to of the item is a query of its own, named after its definition.
            foreach (var d in item.DrillTos)
            {
                queries.Add(drill.Queries.Count);
                drill.Queries.Add(new DrillDownQuery { DataSource = m_store.ConnectionName, DisplayName = d.Name, Statement = ItemKey(item) + "|" + d.Name, DrillTo = true });
            }
            for (int i = 0; i < rows.Count; i++)
            {
                var filters = (keys?[i] ?? Enumerable.Empty<DrillDownFilter>()).Concat(Filters(cols, rows[i])).ToArray();
                foreach (var j in Enumerable.Range(0, cols.Count).Where(j => IsAggregate(cols[j])))
                {
                    var entry = new DrillDownEntry { Row = isColumn ? top + j : top + i, Column = isColumn ? left + i : left + j, Filters = filters };
                    queries.ForEach(entry.AddIndex);
                    drill.DrillDowns.Add(entry);
                }
            }
            return block;
        }

        // A block lands where its template cell is after the expansions of the groups above (or left of) it, handed before it.
        private static void Place(DataBlock block, int top, int left, IEnumerable<DataBlock> before)
        {
            foreach (var (b, r) in before.Where(b => !b.IsEmpty).Select(b => (b, new ExcelRange(b.Range))))
            {
                if (b.ExpandRows && top >= r.Row + r.RowCount)
                    block.RowOffset += b.RowCount - r.RowCount;
                if (b.ExpandCols && left >= r.Column + r.ColumnCount)
                    block.ColumnOffset += b.ColumnCount - r.ColumnCount;
            }
        }

        // A parameter cell shows the run's value of its parameter.
        private static DataBlock Parameter(DefinitionItem item, ParameterValueCollection pv, IEnumerable<DataBlock> before)
        {
            var name = item.ParameterElements.First().Parameter;
            int top = Math.Max(item.Row, 1), left = Math.Max(item.Column, 1);
            var block = new DataBlock { Range = new ExcelRange(top, left).ToString() };
            block.SetRows(new object[] { new object[] { pv != null && pv.Contains(name) ? pv.Get(name).DisplayValue : null } });
            Place(block, top, left, before);
            return block;
        }

        public DrillDownDataResult DrillDown(DrillDownRequest request, string companyId)
        {
            var items = request.ReportDefinition.Excel.SelectMany(e => e.Mappings).Where(m => m.HasLayout).Select(m => m.LayoutDefinition.Items).ToList();
            var key = (request.Query?.Statement ?? string.Empty).Split('|');
            var layout = items.FirstOrDefault(l => l.Any(i => ItemKey(i) == key[0]))
                ?? throw new HttpError(HttpStatusCode.NotFound, "The report has no item for drill-down '" + request.Query?.Statement + "'.");
            var item = layout.First(i => ItemKey(i) == key[0]);
            var drillTo = key.Length > 1 ? request.ReportDefinition.Header.DrillToDefinitions[key[1]] : null;
            var facts = Facts(companyId, Conditions(item, layout).Concat(drillTo?.Filters ?? new ExpressionInfoGroupCollection()), request.ParameterValues)
                .Where(r => Matches(r, request.Filters ?? new DrillDownFilter[0])).ToList();
            if (drillTo != null)
            {
                // A drill-to lists its own columns, grouped by its attributes, over the facts behind the cell.
                var cols = drillTo.Columns.Select(a => new ResultAttribute(a.DimensionName, a.Name)).ToList();
                return new DrillDownDataResult
                {
                    Columns = cols.Select(c => new DrillDownColumn
                    {
                        Name = request.TranslateAttributes ? (IsAggregate(c) ? m_store.Measures.FirstOrDefault(m => m.Name == c.Name).DisplayName : m_store.FindDim(c.DimensionName)?.Attributes.FirstOrDefault(a => a.Name == c.Name).DisplayName) ?? c.UniqueName : c.UniqueName,
                        DataType = IsAggregate(c) ? typeof(decimal) : typeof(string),
                        ExtendedProperties = new Hashtable { ["Attribute"] = c.UniqueName }
                    }).ToList(),
                    Rows = Table(cols, facts)
                };
            }
            var names = m_store.Facts.First().Keys.ToList();
            return new DrillDownDataResult
            {
                Columns = names.Select(n => new DrillDownColumn
                {
                    Name = request.TranslateAttributes ? (m_store.Measures.FirstOrDefault(m => m.Name == n).DisplayName ?? m_store.FindDim(n)?.DisplayName ?? n) : n,
                    DataType = m_store.IsMeasure(n) ? typeof(decimal) : typeof(string),
                    ExtendedProperties = new Hashtable { ["Attribute"] = m_store.IsMeasure(n) ? m_store.FactName + "." + n : n + "." + m_store.FindDim(n)?.Key }
                }).ToList(),
                Rows = facts.Select(r => names.Select(n => r.TryGetValue(n, out var v) ? v : null).ToArray()).ToList()
            };
        }


        public StoreDataResultSlim StoreData(StoreDataRequest request, Job job)
        {
            var result = new StoreDataResultSlim { JobId = job.Id, Success = true };
            var sql = new StringBuilder();
            var s = m_store;
            lock (s.Lock)
            {
                foreach (var entry in request.StorageEntries?.Entries ?? Enumerable.Empty<StorageEntry>())
                {
                    var keys = entry.Keys.ToList();
                    var matches = s.Facts.Where(f => Text(f.TryGetValue("Company", out var c) ? c : null) == request.Company
                        && keys.All(k => Values(f, new AttributeInfo(k.Dimension, k.Name)).Any(v => Text(v) == Text(k.Value)))).ToList();
                    var inserted = matches.Count == 0;
                    if (inserted)
                    {
                        var row = new Row { ["Company"] = request.Company };
                        foreach (var k in keys)
                        {
                            var dim = s.FindDim(k.Dimension);
                            var target = dim?.TreeOf == null ? dim?.Rows.FirstOrDefault(r => Text(r[k.Name]) == Text(k.Value)) : null;
                            if (target != null)
                                row[dim.Name] = target[dim.Key];
                        }
                        var missing = s.Dims.Where(d => d.TreeOf == null && !row.ContainsKey(d.Name)).Select(d => d.Name).ToList();
                        if (missing.Count == 0)
                        {
                            s.Measures.ForEach(m => row[m.Name] = 0m);
                            s.Facts.Add(row);
                            matches.Add(row);
                            result.InsertCount++;
                            Sql(sql, "INSERT INTO [" + s.FactName + "] (" + string.Join(", ", row.Keys.Select(c => "[" + c + "]")) + ") VALUES (" + string.Join(", ", row.Keys.Select((c, i) => "@p" + i)) + ")", row.Values);
                        }
                        else
                        {
                            result.Success = false;
                            result.Message = "Entry " + entry.Name + " names no " + string.Join(", ", missing) + ".";
                        }
                    }
                    foreach (var value in entry.Values.Where(v => s.IsMeasure(v.Name) && !(v.Value is Coordinate)))
                    {
                        var amount = value.Value == null ? 0m : Store.Number(Text(value.Value));
                        var log = new StorageLogRow { Index = job.Log.Count + 1, Address = entry.Sheet + "!" + entry.Name, Value = Text(amount), Dimension = entry.BaseDimension };
                        job.Log.Add(log);
                        log.Action = matches.Count == 1 ? (inserted ? "Insert" : "Update") : matches.Count == 0 ? "Rejected" : "Ambiguous";
                        if (matches.Count > 1)
                            result.AmbiguousCount++;
                        if (matches.Count != 1)
                            continue;
                        log.FormerValue = Text(matches[0][value.Name]);
                        log.RowId = s.Facts.IndexOf(matches[0]).ToString(Inv);
                        matches[0][value.Name] = amount;
                        result.UpdateCount += inserted ? 0 : 1;
                        Sql(sql, "UPDATE [" + s.FactName + "] SET [" + value.Name + "] = @p0 WHERE [Company] = @p1" + string.Concat(keys.Select((k, i) => " AND [" + k.Dimension + "].[" + k.Name + "] = @p" + (i + 2))),
                            new object[] { amount, request.Company }.Concat(keys.Select(k => k.Value)));
                    }
                }
            }
            job.Sql = sql.ToString();
            result.Message = result.Message ?? $"{result.UpdateCount} updated, {result.InsertCount} inserted, {result.AmbiguousCount} ambiguous.";
            return result;
        }

        private static void Sql(StringBuilder sql, string statement, IEnumerable<object> parameters) =>
            sql.AppendLine(statement + "; -- " + string.Join(", ", parameters.Select((p, i) => "@p" + i + " = '" + Text(p) + "'")));

    }
}
