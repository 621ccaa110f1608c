/*
 * Keeps one worksheet's layout definition in step with what the user does in Excel. The
 * environment's sheet-change and selection-change events are accepted only when they name this
 * mapping. On a change, invalid items are pruned first. A pending copy from the same sheet is then
 * replayed by cloning the source items to the paste target; otherwise the edited cells' formulas
 * are parsed into cell items, row or column groups, filters, result columns and parameters.
 * Selection changes record the current selection and clipboard state in _prevRange, _copyRange and
 * _copyHash, so a later change can tell which range was copied. It can also render each item's
 * settings as cell comments.
 */
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.ReportDesigner.Forms;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using Toolkit = WelraTro.Toolkit;
using WelraTro.ReportPlayer;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace WelraTro.ReportDesigner.Mapping {
    /// <summary>
    /// The constructor subscribes to environment events and only Dispose unsubscribes them, so a
    /// mapping that is dropped without Dispose keeps receiving events.
    /// </summary>
    internal class SheetMapping : INamedObject, IDisposable {
        /// <summary>
        /// The tree attributes added, in this order, as result columns when a block groups a tree
        /// dimension; the first gets ascending sorting and the rest none.
        /// </summary>
        private static readonly TreeAttributeType[] RequiredTreeGroupings = {
            TreeAttributeType.Id,
            TreeAttributeType.ParentId,
            TreeAttributeType.Description,
            TreeAttributeType.SequenceNo
        };

        /// <summary>
        /// Set to null by Dispose, after which the members that use the environment can no longer
        /// run.
        /// </summary>
        private DesignEnvironment _environment;
        /// <summary>
        /// Address of the selection before the current one, written by the selection handler after
        /// it calls GetCopyRange, so at copy time it still holds the range the user copied.
        /// </summary>
        private string _prevRange;

        /// <summary>
        /// Address of the copied source range on this sheet, or null when no in-sheet copy is
        /// pending.
        /// </summary>
        private string _copyRange;
        /// <summary>
        /// Hash of the clipboard XML at the moment _copyRange was captured; while the hash is
        /// unchanged, later selections do not move _copyRange.
        /// </summary>
        private int _copyHash;

        /// <summary>
        /// Owned by this mapping and disposed together with it.
        /// </summary>
        public LayoutDefinition LayoutDefinition { get; } = new LayoutDefinition();

        /// <summary>
        /// The key becomes Name and is what GetWorksheet looks the sheet up by; SheetName is only
        /// used for display.
        /// </summary>
        internal SheetMapping(DesignEnvironment env, string key, string sheetName) {
            _environment = env;
            Name = key;
            SheetName = sheetName;

            _environment.SheetChange += Environment_SheetChange;
            _environment.SheetSelectionChange += Environment_SheetSelectionChanged;
        }

        public string Name { get; }
        public string SheetName { get; set; }

        public bool SelectionCommentsVisible { get; private set; }

        /// <summary>
        /// Looks the sheet up by key in the active workbook, not by its visible name, so a renamed
        /// sheet is still found.
        /// </summary>
        public Worksheet GetWorksheet() {
            return ExcelSheetWriter.FindWorksheetByKey(ExcelHelper.GetActiveWorkbook(), Name, false);
        }

        public override string ToString() => $"{SheetName} (Key: {Name})";

        /// <summary>
        /// Detaches from the environment so no further sheet events reach this mapping.
        /// </summary>
        public void Dispose() {
            LayoutDefinition.Dispose();

            if (_environment != null) {
                _environment.SheetChange -= Environment_SheetChange;
                _environment.SheetSelectionChange -= Environment_SheetSelectionChanged;
            }

            _environment = null;
        }

        /// <summary>
        /// Clones item shifted by deltaRow and deltaCol, then swaps its bounds for Excel-backed
        /// ones. Every selection element of a cloned cell is given the filter groups of its
        /// SelectionElement, so they all share one filter set. With updateFormula the clone takes
        /// the formula now in the target range; paste cloning relies on this because Excel has
        /// already written the shifted formula there.
        /// </summary>
        public DefinitionItem AddItem(DefinitionItem item, int deltaRow = 0, int deltaCol = 0, bool updateFormula = false) {
            var copy = new DefinitionItem(item, deltaRow, deltaCol);

            var excelBounds = ExcelWrapBounds(copy);
            if (copy.Type == DefinitionItemType.Cell) {
                foreach (var select in copy.SelectionElements) {
                    select.FilterGroups = copy.SelectionElement.FilterGroups;
                }

                if (updateFormula) {
                    // The 'as string' cast gives null when the range formula is not a single
                    // string, for example on a multi-cell range.
                    copy.Formula = excelBounds.Range.Formula as string;
                }
            }

            LayoutDefinition.Add(copy);

            return copy;
        }

        /// <summary>
        /// The Report item is the collection's existing sheet item, so it is returned without being
        /// added again.
        /// </summary>
        public DefinitionItem AddItem(DefinitionItemType type, int row, int column, int size, int limit) {
            var item = CreateItem(type, row, column, size, limit);

            if (type != DefinitionItemType.Report) {
                LayoutDefinition.Add(item);
            }

            return item;
        }

        /// <summary>
        /// Measures always aggregate with Sum and ignore aggregation and sorting. A non-measure in
        /// a cell result keeps None. For a group result, the given aggregation and sorting apply.
        /// Lookup is forced on when a period-dimension attribute is the element's first column;
        /// otherwise it follows the element's LookupDriven. Example: a period attribute added to an
        /// empty row group gets Lookup true, and the same attribute added as a second column copies
        /// LookupDriven.
        /// </summary>
        public ResultAttribute AddResult(SelectionElement element, ModuleInfo info, bool isCell, RqlAggregation aggregation = RqlAggregation.Group, RqlSorting sorting = RqlSorting.Ascending) {
            var attribute = new ResultAttribute(info.DimensionName, info.Name, RqlAggregation.None, false);

            if (info.IsMeasure) {
                attribute.Aggregation = RqlAggregation.Sum;
            } else if (!isCell) {
                var meta = _environment.GetMeta();

                attribute.Aggregation = aggregation;
                attribute.Sorting = sorting;

                if (element.Columns.Count == 0 && meta.IsPeriodDimension(info)) {
                    attribute.Lookup = true;
                } else {
                    attribute.Lookup = element.LookupDriven;
                }
            }

            element.Columns.Add(attribute);

            return attribute;
        }

        /// <summary>
        /// Same as the overload below, with the error detail discarded.
        /// </summary>
        public bool FixItems(bool raiseEvent) {
            FixItemsResult errorItem;
            return FixItems(raiseEvent, out errorItem);
        }

        /// <summary>
        /// Scans items backwards so RemoveAt never shifts an index still to be visited. Returns
        /// false when any cell has an invalid reference or a storage mapping with error text.
        /// Because every failure overwrites errorItem, it ends up describing the failure met last
        /// in the scan, which is the lowest-indexed failing item. Only removals set changed;
        /// dropping mappings or clearing a formula does not.
        /// </summary>
        public bool FixItems(bool raiseEvent, out FixItemsResult errorItem) {
            var perf = PerfMon.StartNew();

            var removeStorages = new List<DefinitionItem>();
            var changed = false;
            var result = true;

            var removed = 0;

            errorItem = null;
            for (int i = LayoutDefinition.Items.Count - 1; i >= 0; i--) {
                var item = LayoutDefinition.Items[i];

                if (item.Type != DefinitionItemType.Report) {
                    // Non-report items carry ExcelItemBounds from CreateItem or ExcelWrapBounds,
                    // so the cast is expected to hold.
                    var bounds = (ExcelItemBounds)item.Bounds;
                    // validate sheet address
                    if (!bounds.IsValid) {
                        // An item whose address no longer resolves is dropped without being queued
                        // for RemoveResults.
                        LayoutDefinition.Items.RemoveAt(i);
                        removed++;
                        changed = true;

                        continue;
                    }

                    // Ranges that still hold a Solrodor formula skip the emptiness check.
                    if (!bounds.Range.ContainsSolrodorFormula()) {
                        //validate item contents
                        if (item.Type == DefinitionItemType.Cell ? !item.HasStorage : item.IsEmpty) {
                            // A cell without storage, or any other empty item, is removed; removed
                            // cells are queued so that their result columns can be stripped from
                            // the groups that contain them.
                            LayoutDefinition.Items.RemoveAt(i);
                            if (item.Type == DefinitionItemType.Cell) {
                                removeStorages.Add(item);
                            }

                            removed++;
                            changed = true;

                            continue;
                        }
                    }

                    //validate reference addresses
                    if (item.Type == DefinitionItemType.Cell) {
                        // Only the first invalid reference is recorded per item; the break leaves
                        // just this loop, so the storage checks below still run.
                        foreach (var reference in item.Elements.OfType<ReferenceElement>().Reverse()) {
                            if (!((ExcelItemBounds)reference.Bounds).IsValid) {
                                errorItem = new FixItemsResult {
                                    ErrorItem1 = item,
                                    ErrorType = FixItemsErrorType.InvalidRefs
                                };
                                result = false;

                                break;
                            }
                        }

                        if (item.HasStorage) {
                            // A storage cell whose formula is gone keeps its storage but loses its
                            // formula and elements.
                            if (!((ExcelItemBounds)item.Bounds).Range.ContainsSolrodorFormula()) {
                                item.Formula = null;
                                item.Elements.Clear();
                            }

                            // ToArray takes a snapshot so mappings can be removed while iterating.
                            foreach (var map in item.Storage.Mappings.OfType<ReferenceAttributeMapping>().Where(map => !((ExcelItemBounds)map.Bounds).IsValid).ToArray()) {
                                item.Storage.Mappings.Remove(map);
                            }

                            if (item.Storage.Mappings.FirstOrDefault(m => !string.IsNullOrEmpty(m.ErrorText)) != null) {
                                errorItem = new FixItemsResult {
                                    ErrorItem1 = item,
                                    ErrorType = FixItemsErrorType.InvalidStorage
                                };
                                result = false;

                                continue;
                            }
                        }
                    }
                }
            }


            // Runs after the scan, so removing result columns cannot disturb the index loop above.
            foreach (var item in removeStorages) {
                RemoveResults(item);
            }

            perf.LogVerbose();
            ReportPlayer.Logger.ReportingApp.LogVerbose("Removed {0} invalid entries.", removed);

            // SheetChange passes false here and raises OnDefinitionChanged itself once all its
            // work is done.
            if (changed && raiseEvent) {
                _environment.OnDefinitionChanged();
            }

            return result;
        }

        /// <summary>
        /// Each item's comment is anchored on the top-left cell of its range, or on A1 for the
        /// report item. Hiding deletes whatever comment each anchor holds. When showing, text is
        /// appended to any comment already on the anchor, so items that share an anchor end up in
        /// one comment. The first line of each text becomes the bold heading in AddComment. Items
        /// with nothing to report add no text.
        /// </summary>
        public void ShowSelectionComments(bool show) {
            var buf = new StringBuilder();
            var meta = _environment.GetMeta();

            foreach (var item in LayoutDefinition.Items) {
                var select = item.SelectionElement;
                var bounds = item.Bounds as ExcelItemBounds;

                Microsoft.Office.Interop.Excel.Range anchor;

                if (item.Type == DefinitionItemType.Report) {
                    anchor = ExcelHelper.GetCell(GetWorksheet(), 1, 1);
                } else {
                    anchor = bounds.Range.Cells[1];
                }

                if (!show) {
                    RemoveComment(anchor);
                    continue;
                }

                // One buffer is reused for all items, so it is cleared for each item.
                buf.Clear();

                if (item.Type == DefinitionItemType.Report) {
                    if (select.FilterGroups.Count > 0) {
                        // Only a report item with filters writes anything, so its heading reads
                        // "Sheet Filters:".
                        buf.Append("Sheet ");
                    }
                } else if (item.Type == DefinitionItemType.Row || item.Type == DefinitionItemType.Column) {
                    if (item.Expand) {
                        buf.Append("Expanding ");
                    }

                    var exRange = new ExcelRange(ExcelHelper.Address(bounds.Range));
                    // Produces a heading such as "Expanding Row Selection" followed by the range
                    // address.
                    buf.Append(item.Type).Append(" Selection ").Append(exRange).Append('\n');
                    if (select.LookupDriven) {
                        buf.Append("Display blank records\n");
                    }

                    buf.Append('\n');
                } else if (select.FilterGroups.Count > 0 || item.HasStorage) {
                    var exRange = new ExcelRange(ExcelHelper.Address(bounds.Range));
                    buf.Append(item.Type).Append(" ").Append(exRange).Append('\n');
                }

                if (select.FilterGroups.Count > 0) {
                    buf.Append("Filters:\n");
                    AppendFilters(buf, select.FilterGroups, meta);
                    // The conditions text may carry CRLF breaks; removing every \r leaves only \n,
                    // which is what AddComment splits on to size the box.
                    buf.Replace("\r", "");
                    buf.Append("\n\n");
                }

                if (item.Type == DefinitionItemType.Cell && item.HasStorage) {
                    buf.Append("Storage:\n");
                    buf.AppendFormat("  {0}.{1}\n", item.Storage.Dimension, item.Storage.ValueAttribute);
                    if (item.Storage.StoreAlways) {
                        buf.Append("  Store always\n");
                    }

                    if (item.Storage.Filter != StorageFilter.None) {
                        buf.Append("  Filter by " + item.Storage.Filter + "\n");
                    }

                    if (item.Storage.IgnoreDefault) {
                        buf.Append("  Ignore default\n");
                    }

                    if (item.Storage.SuppressDelete) {
                        buf.Append("  Suppress delete\n");
                    }

                    buf.Append('\n');
                }


                if (item.Type == DefinitionItemType.Row || item.Type == DefinitionItemType.Column) {
                    var columns = false;

                    if (select.Columns.Count > 0) {
                        buf.Append("Grouping/Sorting:\n");

                        foreach (var column in select.Columns) {
                            var res = meta.GetModuleInfo(column.UniqueName);

                            // Falls back to the raw unique name when the metadata has no module
                            // for the column.
                            buf.Append("  ").Append(column.Aggregation).Append($" [{res?.GetDisplayName() ?? column.UniqueName}] ").Append(column.Sorting).Append('\n');
                            columns = true;
                        }
                    }

                    if (columns) {
                        buf.Append('\n');
                    }

                    if (select.Function != null) {
                        // Falls back to the function's stored name when the metadata has no such
                        // function.
                        var fn = (FunctionNode)meta.Functions.Find(select.Function.Name);
                        buf.Append("Function: " + (fn != null ? fn.GetDisplayName() : select.Function.Name));
                        buf.Append("\n\n");
                    }
                }

                if (buf.Length > 0) {
                    AddComment(anchor, buf.ToString());
                }
            }

            // This is an application-wide Excel setting, so it changes the comment display for
            // every open sheet, not just this one.
            Globals.ThisAddIn.Application.DisplayCommentIndicator = show ? XlCommentDisplayMode.xlCommentAndIndicator : XlCommentDisplayMode.xlCommentIndicatorOnly;
            SelectionCommentsVisible = show;
        }

        /// <summary>
        /// A new comment gets the text with bold turned off. An existing one has txt plus a blank
        /// line appended at 1-based position start, which is the old length plus one. The box is
        /// 210 wide and 4 + 10 × lines high, where lines is the count of \n-separated parts plus
        /// one. Example: "Cell $B$2\n" splits into 2 parts, so lines = 3 and the height is 34. The
        /// characters from start up to the first \n of txt are made bold and underlined, forming
        /// the heading.
        /// </summary>
        private void AddComment(Microsoft.Office.Interop.Excel.Range r, string txt) {
            Comment comment;
            var start = 1;

            if (r.Comment == null) {
                comment = r.AddComment(txt);
                comment.Shape.TextFrame.Characters().Font.Bold = false;
            } else {
                comment = r.Comment;
                start = comment.Text().Length + 1;
                comment.Text(txt + "\n\n", start);
            }

            var shape = comment.Shape;
            var lines = comment.Text().Split('\n').Length + 1;

            shape.Width = 210;
            shape.Height = 4 + 10 * lines;

            var name = shape.TextFrame.Characters(start, txt.IndexOf('\n')).Font;
            name.Bold = true;
            name.Underline = true;
        }

        /// <summary>
        /// Deletes whatever comment the range has, including one the user wrote.
        /// </summary>
        private static void RemoveComment(Microsoft.Office.Interop.Excel.Range r) {
            r.Comment?.Delete();
        }

        /// <summary>
        /// Converts the filter groups to condition text and replaces each [dimension].[attribute]
        /// pair with its display name; pairs with no known module are left as they were. Without
        /// RegexOptions.Singleline, '.' does not match \n, so a match cannot run past the end of a
        /// line.
        /// </summary>
        private static void AppendFilters(StringBuilder buf, IEnumerable<ExpressionInfoGroup> groups, IModuleInfoProvider mip) {
            var r = new Regex(@"\[(.*)\]\.\[(.*)\]");
            var fl = groups.GetConditions();
            var res = r.Replace(fl, match => {
                var att = new AttributeInfo(match.Groups[1].Value, match.Groups[2].Value);
                var info = mip.GetModuleInfo(att.UniqueName);
                if (info == null) {
                    return match.Value;
                }

                return $"[{info.GetDisplayName()}]";
            });

            buf.Append(res);
        }

        /// <summary>
        /// Column items use column and size and ignore row; Row items do the opposite; Cell items
        /// ignore size and limit. Report returns the existing sheet item. Other types give null.
        /// Nothing is added to the layout here.
        /// </summary>
        private DefinitionItem CreateItem(DefinitionItemType type, int row, int column, int size, int limit) {
            DefinitionItem item = null;

            switch (type) {
                case DefinitionItemType.Report:
                    item = LayoutDefinition.Items.SheetItem;
                    break;
                case DefinitionItemType.Column:
                    item = new DefinitionItem(new ExcelItemBounds(DefinitionItemType.Column, ExcelHelper.Default.GetColumns(column, size))) {
                        Limit = limit
                    };
                    break;
                case DefinitionItemType.Row:
                    item = new DefinitionItem(new ExcelItemBounds(DefinitionItemType.Row, ExcelHelper.Default.GetRows(row, size))) {
                        Limit = limit
                    };
                    break;
                case DefinitionItemType.Cell:
                    item = new DefinitionItem(new ExcelItemBounds(DefinitionItemType.Cell, ExcelHelper.Default.GetCell(row, column)));
                    break;
            }

            return item;
        }

        private void CreateFilter(DefinitionItem item, AttributeInfo att, string condition, bool create) {
            // Takes the filter group name from the metadata for the attribute.
            CreateFilter(item, att, _environment.GetMeta().GetGroupName(att), condition, create);
        }

        /// <summary>
        /// When a filter on att already exists, its condition changes only if the new one is
        /// non-empty and either replaceFunctionCondition is set, or the existing condition is empty
        /// or does not start with "{". When no filter exists, one is added only if create is set
        /// and no expression node referenced by the item's filter groups already filters att.
        /// </summary>
        private void CreateFilter(DefinitionItem item, AttributeInfo att, string groupName, string condition, bool create, bool replaceFunctionCondition = true) {
            var groups = item.SelectionElement.FilterGroups;
            var existing = groups.Find(att);
            if (existing != null) {
                if (!string.IsNullOrEmpty(condition) && (replaceFunctionCondition || string.IsNullOrEmpty(existing.Condition) || !existing.Condition.StartsWith("{"))) {
                    existing.Condition = condition;
                }
            } else if (create) {
                var meta = _environment.GetMeta();
                foreach (var nodeRef in item.SelectionElement.FilterGroups.NodeReferences) {
                    var node = meta.GetExpressionNode(nodeRef.Path);
                    if (node != null && node.FilterGroups.Find(att) != null) return;
                }

                item.SelectionElement.FilterGroups.Add(groupName, att, condition);
            }
        }

        private static ReferenceElement CreateReference(int row, int column, ReferenceType type) {
            return new ReferenceElement(new ExcelItemBounds(DefinitionItemType.Cell, ExcelHelper.Default.GetCell(row, column)), type);
        }

        /// <summary>
        /// Each result gets its own selection element. It shares the item's SelectionElement
        /// filter-group object, not a copy, so a filter edit on one element applies to all of them.
        /// </summary>
        private void AddCellResult(DefinitionItem cellItem, ModuleInfo info) {
            var select = new SelectionElement();

            if (cellItem.SelectionElements.Any()) {
                select.FilterGroups = cellItem.SelectionElement.FilterGroups;
            }

            AddResult(select, info, true);
            cellItem.Elements.Add(select);
        }

        /// <summary>
        /// Builds a grouping column in the "KPI" dimension. The element is brand new, so
        /// Columns.Count is 0 and Lookup always ends up true.
        /// </summary>
        private void AddKpiResult(DefinitionItem cellItem, CellInfo cellInfo) {
            var select = new SelectionElement();

            if (cellItem.SelectionElements.Any()) {
                select.FilterGroups = cellItem.SelectionElement.FilterGroups;
            }

            var attribute = new ResultAttribute("KPI", cellInfo.Name, RqlAggregation.None, false);
            var meta = _environment.GetMeta();
            attribute.Aggregation = RqlAggregation.Group;
            attribute.Sorting = RqlSorting.Ascending;
            attribute.Lookup = select.Columns.Count == 0 || select.LookupDriven;

            select.Columns.Add(attribute);
            cellItem.Elements.Add(select);
        }

        /// <summary>
        /// Only cell items have results to remove. For each item found by FindContaining, the
        /// cell's result columns are removed from every one of its selection elements.
        /// </summary>
        private void RemoveResults(DefinitionItem item) {
            if (item.Type != DefinitionItemType.Cell) {
                return;
            }

            foreach (var sheet in LayoutDefinition.Items.FindContaining(item)) {
                foreach (var select in sheet.SelectionElements) {
                    foreach (var caller in item.SelectionElements) {
                        RemoveAttributes(select, caller.Columns);
                    }
                }
            }
        }

        /// <summary>
        /// Runs backwards so RemoveAt keeps unvisited indices valid. Matching is by UniqueName
        /// only, so a column added to the group independently but with the same attribute is
        /// removed as well.
        /// </summary>
        private static void RemoveAttributes(SelectionElement elem, ResultAttributes attributes) {
            for (var i = elem.Columns.Count - 1; i >= 0; i--) {
                var uniqueName = elem.Columns[i].UniqueName;
                if (attributes.Any(att => att.UniqueName == uniqueName)) {
                    elem.Columns.RemoveAt(i);
                }
            }
        }

        #region Fire Events

        /// <summary>
        /// First prunes invalid items quietly. Without a pending in-sheet copy, cell edits are
        /// parsed into definition items, and edits spanning whole rows or columns only refresh the
        /// stored cell formulas. With a pending copy, the paste is replayed. After creating a
        /// group, selection moves to the group's first row or column; after creating sheet filters,
        /// it moves to the whole sheet. The possibly new target is passed to
        /// OnSheetSelectionChange. ProcessBlocks can call this method again for cells it fills in.
        /// </summary>
        private void SheetChange(Microsoft.Office.Interop.Excel.Range target) {
            var perf = PerfMon.StartNew();

            FixItems(false);

            var selectRange = new ExcelRange(ExcelHelper.Address(target));
            var copyRange = GetCopyRange(selectRange.Address, target.Worksheet.Name);

            ReportPlayer.Logger.ReportingApp.LogVerbose($"SheetChange: {selectRange}, CopyRange: {copyRange}");
            if (!copyRange.IsValid) {
                if (selectRange.IsCells) {
                    var meta = _environment.GetMeta();
                    var list = target.FindCells(meta);
                    var result = ProcessCells(list);
                    if (result.LastCreatedGroup != null) {
                        target = result.LastCreatedGroup.Type == DefinitionItemType.Row
                            ? ExcelHelper.Default.GetRows(result.LastCreatedGroup.Row, 1)
                            : ExcelHelper.Default.GetColumns(result.LastCreatedGroup.Column, 1);
                        target.Select();
                    } else if (result.CreatedSheetFilters) {
                        target = target.Worksheet.Cells;
                        target.Select();
                    }
                } else {
                    UpdateCellFormulas();
                }
            } else if (copyRange.IsCells) {
                CopyCells(copyRange, selectRange);
            } else {
                CopyRowsColumns(copyRange, selectRange);
            }

            _environment.ConfigureMetaParameter();

            perf.LogVerbose();
            _environment.OnDefinitionChanged();
            _environment.OnSheetSelectionChange(target);
        }

        /// <summary>
        /// Re-reads the formula text of every cell item from its range, so stored formulas follow
        /// whatever Excel now shows after a change spanning entire rows or columns.
        /// </summary>
        internal void UpdateCellFormulas() {
            var sw = Stopwatch.StartNew();

            var items = LayoutDefinition.Items.AllCells;
            foreach (var definitionItem in items) {
                var bounds = (ExcelItemBounds)definitionItem.Bounds;
                definitionItem.Formula = bounds.Range.Formula as string;
            }

            Toolkit.Logger.Performance.LogInfo(sw);
        }

        #region Copy-Paste processing

        /// <summary>
        /// Maps each target cell back into the copied area using the remainder, so a smaller copy
        /// tiles across a larger paste. Example: copying B2:B3 and pasting into D5:D8, target D7
        /// maps to row 2 + (7−5) % 2 = 2 and column 2 + 0 = 2, which is B2; the clone is then
        /// shifted by 5 rows and 2 columns. Target cells with no source item keep their current
        /// item.
        /// </summary>
        private void CopyCells(ExcelRange copyRange, ExcelRange targetRange) {
            var src = new DefinitionItemCollection(LayoutDefinition.Items.FindCells(new Area(copyRange.Column, copyRange.Row, copyRange.Width, copyRange.Height)));
            foreach (var targetCell in targetRange.Cells) {
                var row = copyRange.Row + ((targetCell.Row - targetRange.Row) % copyRange.RowCount);
                var column = copyRange.Column + ((targetCell.Column - targetRange.Column) % copyRange.ColumnCount);

                var orgItem = src.FindCell(row, column);
                if (orgItem != null) {
                    var deltaRow = targetCell.Row - orgItem.Row;
                    var deltaCol = targetCell.Column - orgItem.Column;

                    // Clears the cell item already at the target so the clone replaces it rather
                    // than duplicating it.
                    LayoutDefinition.Items.RemoveByBounds(new ItemBounds(DefinitionItemType.Cell, targetCell.Row, targetCell.Column, 0));
                    CloneAndMoveItems(new[] {orgItem}, deltaRow, deltaCol);
                }
            }
        }

        /// <summary>
        /// Removes the row or column items in the target span, then clones the items of the copied
        /// span once per copy-sized step. Example: rows 3–4 pasted onto rows 10–15 give baseDelta
        /// 7, i = 0, 2, 4 and copies starting at rows 10, 12 and 14. Any target that is not entire
        /// rows is handled as columns.
        /// </summary>
        private void CopyRowsColumns(ExcelRange copyRange, ExcelRange targetRange) {
            ItemBounds removeBounds;
            if (targetRange.IsEntireRows) {
                removeBounds = new ItemBounds(DefinitionItemType.Row, targetRange.Row, 0, targetRange.RowCount);
                LayoutDefinition.Items.RemoveByBounds(removeBounds);

                var copyBounds = new ItemBounds(DefinitionItemType.Row, copyRange.Row, 0, copyRange.RowCount);
                var baseDelta = targetRange.Row - copyRange.Row;
                for (var i = 0; i < targetRange.RowCount; i += copyRange.RowCount) {
                    CloneAndMoveItems(copyBounds, baseDelta + i, 0);
                }
            } else {
                removeBounds = new ItemBounds(DefinitionItemType.Column, 0, targetRange.Column, targetRange.ColumnCount);
                LayoutDefinition.Items.RemoveByBounds(removeBounds);

                var copyBounds = new ItemBounds(DefinitionItemType.Column, 0, copyRange.Column, copyRange.ColumnCount);
                var baseDelta = targetRange.Column - copyRange.Column;
                for (var i = 0; i < targetRange.ColumnCount; i += copyRange.ColumnCount) {
                    CloneAndMoveItems(copyBounds, 0, baseDelta + i);
                }
            }
        }

        /// <summary>
        /// A copy counts only when Excel is in cut/copy mode, the clipboard holds Excel's "XML
        /// Spreadsheet" format with the Excel.Sheet processing instruction, and its first Worksheet
        /// element names this same sheet. New clipboard content, detected by a changed hash,
        /// captures _prevRange as the source, or the current range when there is no previous one.
        /// Unchanged content keeps the earlier capture. Any other case clears the state, and the
        /// caller treats a result that is not IsValid as no pending copy.
        /// </summary>
        private ExcelRange GetCopyRange(string range, string worksheet) {
            if (Globals.ThisAddIn.Application.CutCopyMode != 0 && Clipboard.ContainsData("XML Spreadsheet")) {
                var ms = (MemoryStream)Clipboard.GetData("XML Spreadsheet");
                var text = Encoding.UTF8.GetString(ms.ToArray());
                if (text.Contains("<?mso-application progid=\"Excel.Sheet\"?>")) {
                    string ws = null;
                    using (var rd = XmlReader.Create(new StringReader(text))) {
                        if (rd.ReadToFollowing("Worksheet")) {
                            ws = rd.GetAttribute("ss:Name");
                        }
                    }

                    if (ws == worksheet) {
                        // Repeated calls for one copy, from every selection move, must not
                        // overwrite the source captured when the copy was made.
                        if (_copyHash != text.GetHashCode()) {
                            _copyRange = _prevRange ?? range;
                            _copyHash = text.GetHashCode();
                        }
                    } else {
                        _copyRange = null;
                        _copyHash = 0;
                    }
                } else {
                    _copyRange = null;
                    _copyHash = 0;
                }
            } else {
                _copyRange = null;
                _copyHash = 0;
            }

            return new ExcelRange(_copyRange);
        }

        private void CloneAndMoveItems(ItemBounds bounds, int deltaRow, int deltaCol) {
            // ToArray snapshots the matches because AddItem adds to the same collection that is
            // being searched.
            CloneAndMoveItems(LayoutDefinition.Items.FindByBounds(bounds).ToArray(), deltaRow, deltaCol);
        }

        private void CloneAndMoveItems(IEnumerable<DefinitionItem> srcItems, int deltaRow, int deltaCol) {
            foreach (var src in srcItems) {
                // updateFormula is true so each clone takes the shifted formula Excel pasted into
                // its new position.
                AddItem(src, deltaRow, deltaCol, true);
            }
        }
        #endregion


        #endregion

        /// <summary>
        /// Replaces the item's bounds, its references' bounds and the non-empty bounds of its
        /// reference attribute mappings with Excel-backed bounds. A mapping row or column of zero
        /// or less takes the item's own row or column. Example: a mapping at row 0, column 5 on an
        /// item at row 12 becomes row 12, column 5. Report items are left unchanged and give null.
        /// </summary>
        private ExcelItemBounds ExcelWrapBounds(DefinitionItem item) {
            ExcelItemBounds bounds = null;

            if (item.Type != DefinitionItemType.Report) {
                bounds = new ExcelItemBounds(item.Bounds);
                item.Bounds = bounds;
                foreach (var reference in item.References) {
                    reference.Bounds = new ExcelItemBounds(DefinitionItemType.Cell, reference.Bounds);
                }

                foreach (var map in item.Storage.Mappings.OfType<ReferenceAttributeMapping>()) {
                    if (!map.Bounds.IsEmpty) {
                        map.Bounds = new ExcelItemBounds(
                            DefinitionItemType.Cell,
                            map.Bounds.Row <= 0 ? item.Bounds.Row : map.Bounds.Row,
                            map.Bounds.Column <= 0 ? item.Bounds.Column : map.Bounds.Column,
                            map.Bounds.Size,
                            map.Bounds.AbsRow,
                            map.Bounds.AbsColumn
                        );
                    }
                }
            }

            return bounds;
        }

        /// <summary>
        /// A parsed cell whose formula matches its existing item is skipped. An existing item with
        /// a new formula is cleared but keeps its old filter groups, is never auto-grouped, and is
        /// not added again. A new cell gets a fresh item. Each formula element then adds results,
        /// parameters or references and sets how the block may be grouped. Finally, the collected
        /// blocks go to ProcessBlocks.
        /// </summary>
        private ProcessResult ProcessCells(MappingCells list) {
            var blocks = new MappingCellBlockCollection();
            var workSheet = ExcelHelper.GetActiveSheet();
            foreach (var cell in list) {
                string groupName = null;
                var addItem = true;

                var block = new MappingCellBlock { AutoGroup = AutoGroup.User, ExpandGroup = true, Cell = cell };
                var processItem = LayoutDefinition.Items.FindCell(cell.Row, cell.Column);
                ExpressionInfoGroupCollection oldfilterGroup = null;
                if (processItem != null) {
                    if (processItem.Formula == cell.Formula) {
                        continue;
                    }

                    oldfilterGroup = processItem.SelectionElement.FilterGroups;
                    processItem.Elements.Clear();
                    processItem.Formula = cell.Formula;
                    block.AutoGroup = AutoGroup.None;
                    addItem = false;
                } else {
                    processItem = CreateItem(DefinitionItemType.Cell, cell.Row, cell.Column, 1, 0);
                    processItem.Formula = cell.Formula;
                }

                block.CellItem = processItem;
                foreach (var info in cell.Elements) {
                    MappingElementBlock element = null;
                    switch (info.Type) {
                        case ExcelFunctionType.Function:
                            // With a column group already at this column, the period function
                            // becomes a filter on that group and no group is created; otherwise
                            // the block asks for a column group. The cell then shows the
                            // function's display name in place of its formula.
                            if (info.FunctionNode != null) {
                                var group = LayoutDefinition.Items.FindColumn(cell.Column);
                                if (group != null) {
                                    var param = _environment.FindParameter(info.ModuleInfo);
                                    var token = ExpressionTokens.GetPeriodFunctionToken(info.FunctionNode.Name, param?.Name);

                                    CreateFilter(group, info.ModuleInfo, token, true);
                                    block.AutoGroup = AutoGroup.Never;
                                } else {
                                    block.AutoGroup = AutoGroup.Column;
                                }

                                processItem.Formula = info.FunctionNode.GetDisplayName();
                                ExcelHelper.GetCell(workSheet, cell.Row, cell.Column).Formula = processItem.Formula;
                            }

                            element = new MappingElementBlock { AutoParameter = info.ModuleInfo };
                            block.ExpandGroup = false;
                            // Function cells are never added to the layout as cell items.
                            addItem = false;
                            break;
                        case ExcelFunctionType.Parameter:
                            var parameter = new ParameterElement(info.Name);

                            processItem.Elements.Add(parameter);
                            // Parameter and reference cells are never auto-grouped.
                            block.AutoGroup = AutoGroup.Never;
                            break;
                        case ExcelFunctionType.Reference:
                            var reference = new ExcelRange(info.ReferenceCell);
                            var refElement = CreateReference(reference.Row, reference.Column, info.ReferenceType);

                            processItem.Elements.Add(refElement);
                            block.AutoGroup = AutoGroup.Never;
                            break;
                        default:
                            var module = info.ModuleInfo;
                            if (module != null) {
                                var isTreeDimension = _environment.GetMeta().IsTreeDimension(module);
                                if (info.IsKPI) {
                                    AddKpiResult(processItem, info);
                                    element = new MappingElementBlock();
                                } else {
                                    AddCellResult(processItem, module);
                                    element = new MappingElementBlock { AutoParameter = module };
                                }

                                if (isTreeDimension) {
                                    block.AutoGroup = AutoGroup.None;
                                }

                                // Measures, KPIs and cells already inside a row or column group
                                // produce no new group.
                                if (module.IsMeasure || module.IsKPI || ContainsDimension(cell.Row, cell.Column)) {
                                    block.AutoGroup = AutoGroup.None;
                                }

                                // Accumulates the display names separated by spaces; the result is
                                // trimmed before it is written as a header.
                                groupName += module.GetDisplayName() + " ";
                            }

                            break;
                    }

                    if (element != null) {
                        block.Elements.Add(element);
                    }

                    // Runs after each element so that result elements just added also get the
                    // cell's previous filters back in place of the ones they were given.
                    if (oldfilterGroup != null) {
                        foreach (var sel in processItem.SelectionElements) {
                            sel.FilterGroups = oldfilterGroup;
                        }
                    }
                }

                if (addItem) {
                    LayoutDefinition.Add(processItem);
                }

                if (block != null) {
                    blocks.Add(block);
                }

                var row = cell.Row - 1;
                // A header is written only when AutoHeaders is on, a name was collected, a row
                // exists above (row 1 has none) and that cell is empty.
                if (!_environment.DesignerSettings.AutoHeaders || string.IsNullOrEmpty(groupName) || row <= 0 || workSheet.Cells[row, cell.Column].Value2 != null) {
                    continue;
                }

                workSheet.Cells[row, cell.Column].Value2 = groupName.Trim();
            }

            return ProcessBlocks(blocks);
        }

        /// <summary>
        /// Yields lazily, so the exception for a missing attribute is raised only when enumeration
        /// reaches it, after the earlier attributes have already been used. With no types given,
        /// every TreeAttributeType value is requested.
        /// </summary>
        private IEnumerable<ModuleInfo> GetTreeAttributes(string dimensionName, IEnumerable<TreeAttributeType> types = null) {
            var meta = _environment.GetMeta();
            var treeDimInfo = meta.GetTreeDimension(dimensionName);

            if (types == null) {
                types = (TreeAttributeType[])Enum.GetValues(typeof(TreeAttributeType));
            }
            foreach (var type in types) {
                var attributeName = treeDimInfo.GetTreeAttribute(type);
                var info = meta.GetModuleInfo(dimensionName + "." + attributeName);

                if (info == null) {
                    throw new ApplicationException("Missing tree attribute: " + dimensionName + "." + attributeName);
                }

                yield return info;
            }
        }

        /// <summary>
        /// Parameter metadata is configured first. For each block, the group setting may be
        /// overridden, a row or column group created (with nested expanding sub-groups for trees),
        /// and auto parameters gathered. If no group was created, an existing row group and then a
        /// column group are looked up, and the cell's filters and fields go into the group found.
        /// Parameters that no filter used become sheet filters. Each new row group then gets
        /// default-measure formulas at its crossings with column groups.
        /// </summary>
        private ProcessResult ProcessBlocks(MappingCellBlockCollection blocks) {
            var result = new ProcessResult();
            var extra = new List<DefinitionItem>();
            var parameters = new List<Parameter>();
            var usedParameters = new List<string>();

            _environment.ConfigureMetaParameter();

            foreach (var block in blocks) {
                var autoGroup = GetAutoGroupOverride(block.AutoGroup);

                DefinitionItem group = null;
                if (autoGroup != AutoGroup.None && autoGroup != AutoGroup.Never) {
                    group = CreateGroup(block.Cell, ref autoGroup, block.ExpandGroup, block.GroupSize);

                    if (group != null) {
                        extra.Add(group);
                        if (block.GroupTree) {
                            var gi = block.Cell.Elements.Single().ModuleInfo;
                            var i = 0;
                            foreach (var att in GetTreeAttributes(gi.DimensionName, RequiredTreeGroupings)) {
                                AddResult(group.SelectionElement, att, false, RqlAggregation.Group, i++ == 0 ? RqlSorting.Ascending : RqlSorting.None);
                            }

                            // Despite its name, this holds a row or a column index, one past the
                            // group's span. Example: a row cell at row 5 with GroupSize 3 gives 8,
                            // then j = 2 adds an expanding row group at row 6 spanning 2 rows and
                            // j = 1 one at row 7 spanning 1 row.
                            var row = (autoGroup == AutoGroup.Row ? block.Cell.Row : block.Cell.Column) + block.GroupSize;
                            for (var j = block.GroupSize - 1; j > 0; j--) {
                                var gr = autoGroup == AutoGroup.Row ? AddItem(DefinitionItemType.Row, row - j, 0, j, 0) : AddItem(DefinitionItemType.Column, 0, row - j, j, 0);
                                gr.Expand = true;
                                extra.Add(gr);
                            }
                        }
                    }
                }

                foreach (var mb in block.Elements) {
                    if (mb.AutoParameter != null) {
                        var param = _environment.AutoCreateParameter(mb.AutoParameter, false, true);
                        if (param != null) {
                            parameters.Add(param);
                        }
                    }
                }

                // Row groups take precedence over column groups when the cell lies in both.
                if (group == null) {
                    group = LayoutDefinition.Items.FindRow(block.Cell.Row) ?? LayoutDefinition.Items.FindColumn(block.Cell.Column);
                }

                if (group != null) {
                    AddFilters(group, block.Cell, ref usedParameters);
                    AddFields(group, block.Cell);
                }
            }

            foreach (var param in parameters) {
                if (!usedParameters.Contains(param.Name)) {
                    // A parameter no group filter consumed is applied at sheet level through a
                    // parameter token on its source attribute.
                    CreateFilter(LayoutDefinition.Items.SheetItem, AttributeInfo.Parse(param.Source.Attribute),
                        ExpressionTokens.GetParameterToken(param.Name, false),
                        true);
                    result.CreatedSheetFilters = true;
                }
            }

            if (extra.Count > 0) {
                var columnGroups = LayoutDefinition.Items.AllColumns.Where(item => !string.IsNullOrEmpty(item.DefaultMeasure)).ToList();
                var workSheet = ExcelHelper.GetActiveSheet();
                foreach (var rowItem in extra) {
                    if (rowItem.Type != DefinitionItemType.Row) {
                        continue;
                    }

                    foreach (var colItem in columnGroups) {
                        var measure = _environment.GetMeta().GetModuleInfo(colItem.DefaultMeasure);
                        if (measure == null) {
                            continue;
                        }

                        // The intersection of the new row group and the column group, sized to
                        // both spans; cells that already hold a formula are left alone.
                        var cell = ExcelHelper.GetCell(workSheet, rowItem.Row, colItem.Column).Resize[rowItem.Size, colItem.Size];
                        if (ExcelHelper.HasFormula(cell)) {
                            continue;
                        }

                        cell.FormulaLocal = measure.ToString();
                        // Recursive call, so each filled intersection runs the full change
                        // processing and raises its events.
                        SheetChange(cell);
                    }
                }
                // The last extra item may be a nested tree sub-group rather than the main group.
                result.LastCreatedGroup = extra[extra.Count - 1];
            }

            if (parameters.Count > 0) {
                _environment.RefreshParameters();
            }

            return result;
        }

        /// <summary>
        /// For AutoGroup.User the dialog decides: Yes makes a row group, No a column group, and
        /// Cancel returns null. Row maps to Yes, and any other mode maps to No. The chosen
        /// orientation is written back through autoGroup, and ProcessBlocks depends on it for tree
        /// sub-groups. groupSize is raised to at least 1 here only; the block's own value is
        /// unchanged. Any other dialog result throws.
        /// </summary>
        private DefinitionItem CreateGroup(MappingCell cell, ref AutoGroup autoGroup, bool expand, int groupSize) {
            var dialogResult = autoGroup == AutoGroup.User ? new CreateGroupDialog().ShowDialog(_environment.ExcelContext.ExcelWindow) : (autoGroup == AutoGroup.Row ? DialogResult.Yes : DialogResult.No);
            groupSize = Math.Max(1, groupSize);

            DefinitionItem group;
            switch (dialogResult) {
                case DialogResult.Yes:
                    group = AddItem(DefinitionItemType.Row, cell.Row, 0, groupSize, 0);
                    autoGroup = AutoGroup.Row;
                    break;
                case DialogResult.No:
                    group = AddItem(DefinitionItemType.Column, 0, cell.Column, groupSize, 0);
                    autoGroup = AutoGroup.Column;
                    break;
                case DialogResult.Cancel:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            group.Expand = expand;

            return group;
        }

        /// <summary>
        /// Only plain attributes become group result columns. They group when the group expands and
        /// otherwise use no aggregation, always sorted ascending.
        /// </summary>
        private void AddFields(DefinitionItem item, MappingCell cell) {
            foreach (var info in cell.Elements) {
                var module = info.ModuleInfo;
                if (module == null || module.IsKPI || module.IsMeasure) {
                    continue;
                }

                AddResult(item.SelectionElement, module, false, item.Expand ? RqlAggregation.Group : RqlAggregation.None, RqlSorting.Ascending);
            }
        }

        /// <summary>
        /// A parameter is found for the attribute directly, or else through its mapped tree
        /// dimension. Function elements filter by a period token, and a found parameter is recorded
        /// as used. A parameter on a plain attribute gives a parameter token, which leaves an
        /// existing condition starting with "{" in place. Only tree long-name and short-name
        /// attributes may create new filters; other attributes only update filters that already
        /// exist.
        /// </summary>
        private void AddFilters(DefinitionItem item, MappingCell cell, ref List<string> usedParameters) {
            foreach (var info in cell.Elements) {
                string filterValue = null;

                var module = info.ModuleInfo;
                if (module != null && !module.IsMeasure) {
                    var param = _environment.FindParameter(module);
                    var replaceFunctionCondition = true;

                    if (param == null) {
                        var treeDim = _environment.GetMeta().MapTreeDimension(module);
                        if (treeDim != null) {
                            param = _environment.FindParameter(treeDim.TreeDimensionAttribute);
                        }
                    }

                    if (info.Type == ExcelFunctionType.Function) {
                        filterValue = ExpressionTokens.GetPeriodFunctionToken(info.FunctionNode.Name, param?.Name);

                        if (param != null) {
                            usedParameters.Add(param.Name);
                        }
                    } else if (param != null) {
                        filterValue = ExpressionTokens.GetParameterToken(param.Name, false);
                        replaceFunctionCondition = false;
                        usedParameters.Add(param.Name);
                    }

                    var create = module.AttributeType == ModuleAttributeType.TreeLongName || module.AttributeType == ModuleAttributeType.TreeShortName;
                    CreateFilter(item, module, info.GroupName, filterValue, create, replaceFunctionCondition);
                }
            }
        }

        /// <summary>
        /// Only None and User can be overridden: holding Ctrl forces the dialog, and otherwise the
        /// OnDemand setting suppresses grouping. Example: None with Ctrl held becomes User; User
        /// without Ctrl under OnDemand becomes None. Row, Column and Never pass through unchanged.
        /// </summary>
        private AutoGroup GetAutoGroupOverride(AutoGroup initial) {
            var ag = initial;
            if (ag == AutoGroup.None || ag == AutoGroup.User) {
                if (Control.ModifierKeys.HasFlag(Keys.Control)) {
                    ag = AutoGroup.User;
                } else if (_environment.DesignerSettings.CreateGroupOption == CreateGroupOption.OnDemand) {
                    ag = AutoGroup.None;
                }
            }

            return ag;
        }

        /// <summary>
        /// True when a column group is found for the column or a row group for the row.
        /// </summary>
        private bool ContainsDimension(int row, int column) {
            return LayoutDefinition.Items.FindColumn(column) != null || LayoutDefinition.Items.FindRow(row) != null;
        }

        #region Event Handlers

        private void Environment_SheetChange(object sender, SheetChangeEventArgs args) {
            // The environment raises events for every mapping, so each mapping acts only on its
            // own.
            if (args.Mapping == this) {
                SheetChange(args.Target);
            }
        }

        private void Environment_SheetSelectionChanged(object sender, SheetSelectionChangeEventArgs args) {
            if (args.Mapping == this) {
                var range = ExcelHelper.Address(args.Target);
                // Called before _prevRange is updated, so a copy detected now captures the
                // selection that was active when it was made.
                GetCopyRange(range, args.Target.Worksheet.Name);
                _prevRange = range;
            }
        }

        #endregion


        /// <summary>
        /// Describes the item that made FixItems fail and the kind of failure.
        /// </summary>
        internal class FixItemsResult {
            public DefinitionItem ErrorItem1 { get; set; }
            public DefinitionItem ErrorItem2 { get; set; }
            public FixItemsErrorType ErrorType { get; set; }
        }

        internal enum FixItemsErrorType {
            None,
            InvalidRefs,
            InvalidStorage,
            DuplicateStorage,
        }

        /// <summary>
        /// Tells SheetChange what to select next: the last group created, or the whole sheet if
        /// only sheet filters were added.
        /// </summary>
        private class ProcessResult {
            public DefinitionItem LastCreatedGroup { get; set; }
            public bool CreatedSheetFilters { get; set; }
        }
    }
}
