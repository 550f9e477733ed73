#pragma warning disable 108
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.gui.element;
using System.Xml;
using com.TalnoNor.Trading.extendedorder;
using com.TalnoNor.Trading.panelnewelements;
using Bindings2;
using Controls2;
using Core2;
using Resources;
using TableInterfaces;
using TableAlerts;
using AccountSelection;
using RssManagement;
using Parsing;
using App.Shared;
using Alert = OrderTypes.Alert;
using ColumnKind = AccountSelection.ColumnAlignment2;

namespace QuickTableControls
{
    [ScreenName("QuickTable")]
    public partial class QuickTable : Control, IThreadController, IPropertyProvider, IBackgroundable, IQuickTableHost, IColumnSource, IColumnStateProvider,
        CellBase, ICommandHandler<QuickTableCommand>, IChartQuantityHost
    {
        /// <summary>
        /// Returns only the columns that went through ReadXml: ones created here from ColumnMode,
        /// and existing formula columns. Other matched columns are changed in place but are not in
        /// the result. The node read is the first "columns" child of xml, with one child node per
        /// column. When onlyLocationAndVisibility is true, only Visible and DisplayIndex are
        /// applied.
        /// </summary>
        public List<QuickTableColumn> ReadColumns(XmlElement xml, bool onlyLocationAndVisibility = false)
        {
            List<QuickTableColumn> results = new List<QuickTableColumn>();
            // Shared by both font blocks below and passed by ref to the number parser, so it holds
            // whatever the last successful parse left in it.
            double parsedSize = 0.0;

            // XmlNodeList's indexer returns null for an index past the end, so a document without
            // a "columns" element gives an empty result instead of throwing.
            var columns = xml.SelectNodes("columns")[0];
            if (columns == null)
            {
                return results;
            }

            foreach (XmlNode c in columns.ChildNodes)
            {
                // A column is found by Name first and, only when that finds nothing, by its header
                // text. A node with neither attribute and no ColumnMode is skipped further down.
                string name = c.Attributes["Name"]?.Value;
                QuickTableColumn column = null;
                if (!string.IsNullOrEmpty(name))
                    column = FindColumn(name);
                if (column == null)
                {
                    string headerText = c.Attributes["HeaderText"]?.Value;
                    if (!string.IsNullOrEmpty(headerText))
                        column = FindColumnByHeader(headerText);
                }

                // Marks the columns that get ReadXml and go into the result. It stays null for an
                // existing non-formula column, which then only takes the attribute settings below.
                QuickTableColumn type = null;
                var xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ColumnMode");
                int mode = -1;
                if (column == null)
                {
                    if (xmlAttribute != null)
                    {
                        // A ColumnMode that isn't an integer skips the whole node, so nothing from
                        // it is applied.
                        if (!int.TryParse(xmlAttribute.Value, out mode))
                            continue;
                        // For example, ColumnMode="3" creates a column through
                        // CreateColumn((ColumnKind)3). The new column is both the target of the
                        // settings and an entry of the result.
                        type = column = CreateColumn((ColumnKind)mode);
                    }
                }
                else
                {
                    if (column.IsFormulaColumn)
                        type = column;
                }
                if (type != null)
                {
                    // The attributes read below are applied after ReadXml, so any property ReadXml
                    // also sets ends with the value taken here.
                    column.ReadXml(c);
                    results.Add(column);
                }

                if (column == null)
                    continue;
                // bool.Parse and int.Parse throw FormatException on a malformed value, and nothing
                // in this method catches it, so one bad attribute stops the whole read.
                xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("Visible");
                if (xmlAttribute != null)
                    column.Visible = bool.Parse(xmlAttribute.Value);
                xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("DisplayIndex");
                if (xmlAttribute != null)
                    column.DisplayIndex = int.Parse(xmlAttribute.Value);
                if (!onlyLocationAndVisibility)
                {
                    // Only the presence of "Renamed" counts; its value is never read. Without it,
                    // a column still marked as renamed loses the mark and takes back the saved
                    // HeaderText, if there is one.
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("Renamed");
                    if (xmlAttribute != null)
                    {
                        column.IsRenamed = true;
                        xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("HeaderText");
                        if (xmlAttribute != null)
                            column.HeaderText = xmlAttribute.Value;
                    }
                    else
                    {
                        if (column.IsRenamed)
                        {
                            column.IsRenamed = false;
                            xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("HeaderText");
                            if (xmlAttribute != null)
                                column.HeaderText = xmlAttribute.Value;
                        }
                    }
                    // Width is in the same units the column's Width property uses; it is applied
                    // as the integer read, with no range check.
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("Width");
                    if (xmlAttribute != null)
                        column.Width = int.Parse(xmlAttribute.Value);


                    // A Font element must carry FontFamily, Size and Style. A missing or empty
                    // element clears CellFont to null, so a saved table without a font drops any
                    // font set earlier.
                    XmlNode font = c.SelectSingleNode("Font");
                    if (font != null && font.Attributes.Count > 0)
                    {
                        var fontFamily = font.Attributes["FontFamily"].Value;
                        var size = 8.0;
                        // The size falls back to 8 when Size doesn't parse. It is taken in pixels
                        // (GraphicsUnit.Pixel), not points.
                        if (Utilities.NumberParser.TryParseNumber(font.Attributes["Size"].Value, ref parsedSize))
                            size = parsedSize;
                        // Style is the integer value of the FontStyle flags, so 3 gives Bold |
                        // Italic.
                        FontStyle fontStyle = (FontStyle)int.Parse(font.Attributes["Style"].Value);
                        column.CellFont = new Font(fontFamily, (float)size, fontStyle, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        column.CellFont = null;
                    }

                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("Alignment");
                    if (xmlAttribute != null)
                        column.HeaderAlignment = (DataGridViewContentAlignment)int.Parse(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("BackColor");
                    if (xmlAttribute != null)
                    {
                        // A stored 0 means no colour and becomes Color.Empty; any other integer is
                        // an ARGB value, so -16777216 (0xFF000000) is opaque black.
                        var argb = int.Parse(xmlAttribute.Value);
                        column.ForeColor = argb == 0 ? Color.Empty : Color.FromArgb(argb);
                    }
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ForeColor");
                    if (xmlAttribute != null)
                    {
                        var num = int.Parse(xmlAttribute.Value);
                        column.BackColor = num == 0 ? Color.Empty : Color.FromArgb(num);
                    }
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ValueUpBackColor");
                    if (xmlAttribute != null)
                    {
                        var argb = int.Parse(xmlAttribute.Value);
                        column.ValueUpForeColor = argb == 0 ? Color.Empty : Color.FromArgb(argb);
                    }
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ValueUpForeColor");
                    if (xmlAttribute != null)
                    {
                        var num = int.Parse(xmlAttribute.Value);
                        column.ValueUpBackColor = num == 0 ? Color.Empty : Color.FromArgb(num);
                    }
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ValueDownBackColor");
                    if (xmlAttribute != null)
                    {
                        var argb = int.Parse(xmlAttribute.Value);
                        column.ValueDownForeColor = argb == 0 ? Color.Empty : Color.FromArgb(argb);
                    }
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ValueDownForeColor");
                    if (xmlAttribute != null)
                    {
                        var num = int.Parse(xmlAttribute.Value);
                        column.ValueDownBackColor = num == 0 ? Color.Empty : Color.FromArgb(num);
                    }
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("HeaderAlignment");
                    if (xmlAttribute != null)
                        column.CellAlignment = (DataGridViewContentAlignment)int.Parse(xmlAttribute.Value);
                    // ColouringMode is stored as the integer of the ColouringModes enum;
                    // CollectUpdateColumns later looks for the Previous mode among these values.
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ColouringMode");
                    if (xmlAttribute != null)
                        column.ColouringMode = (ColouringModes)int.Parse(xmlAttribute.Value);

                    // Same format and fallbacks as the cell font above. A missing HeaderFont
                    // element clears HeaderFont to null.
                    font = c.SelectSingleNode("HeaderFont");
                    if (font != null && font.Attributes.Count > 0)
                    {
                        var fontFamily = font.Attributes["FontFamily"].Value;
                        var size = 8.0;
                        if (Utilities.NumberParser.TryParseNumber(font.Attributes["Size"].Value, ref parsedSize))
                            size = parsedSize;
                        FontStyle fontStyle = (FontStyle)int.Parse(font.Attributes["Style"].Value);
                        column.HeaderFont = new Font(fontFamily, (float)size, fontStyle, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        column.HeaderFont = null;
                    }

                    // The total settings are applied one by one, so an attribute that is absent
                    // leaves the column's current value unchanged.
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("ShowTotal");
                    if (xmlAttribute != null)
                        column.ShowTotal = bool.Parse(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("UseAggregatedPrice");
                    if (xmlAttribute != null)
                        column.AggregatedPrice = bool.Parse(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("TotalType");
                    if (xmlAttribute != null)
                        column.TotalType = (TotalAggregation)int.Parse(xmlAttribute.Value);
                    xmlAttribute = (XmlAttribute)c.Attributes.GetNamedItem("TotalText");
                    if (xmlAttribute != null)
                        column.TotalText = xmlAttribute.Value;
                }
            }
            return results;
        }

        /// <summary>
        /// Raises ColumnVisibleChanged with the column index; with no subscribers it does nothing.
        /// </summary>
        public void CallColumnVisibleChanged(int index)
        {
            if (ColumnVisibleChanged != null)
            {
                ColumnVisibleChanged.Invoke(this, index);
            }
        }

        public event ColumnEventHandler ColumnWidthChanged;

        public event ColumnEventHandler ColumnVisibleChanged;

        public event ColumnEventHandler ColumnDisplayIndexChanged;

        public event CellClickEventHandler CellClicked;

        public event EventHandler SelectionChanged;

        public event DrawCellHandler DrawCell;

        public event Action<Graphics, QuickTable> AfterDrawTable;
        
        /// <summary>
        /// Sets each group's HasAlert to whether any of its child rows has an alert. Nothing
        /// happens when the table isn't grouped (scrollDirection is -1) or when a check is already
        /// running. Errors are swallowed and the guard is cleared in finally.
        /// </summary>
        public void RefreshGroupAlerts()
        {
            if (scrollDirection == -1)
            {
                return;
            }

            // Guards against re-entry, for instance from a refresh raised while the groups are
            // walked.
            if (isCheckingRowAlerts)
            {
                return;
            }
            isCheckingRowAlerts = true;
            try
            {
                bool flag = false;
                foreach (KeyValuePair<string, GroupRow> keyValuePair in visibleRows)
                {
                    bool flag2 = false;
                    for (int i = 0; i < keyValuePair.Value.ChildRows.Count; i++)
                    {
                        if (keyValuePair.Value.ChildRows[i].HasAlert)
                        {
                            flag2 = true;
                            break;
                        }
                    }
                    // The flag latches at the first group whose state changes. If group A goes
                    // from false to true and group B is unchanged, it ends true and the view is
                    // flagged once.
                    if (!flag)
                    {
                        flag = (keyValuePair.Value.HasAlert != flag2);
                    }
                    keyValuePair.Value.HasAlert = flag2;
                }
                // The view is flagged only when at least one group's alert state changed, so a
                // pass with no change causes no redraw request.
                if (flag)
                {
                    tableView.HasToUpdateSize = true;
                }
            }
            catch
            {
            }
            finally
            {
                isCheckingRowAlerts = false;
            }
        }

        /// <summary>
        /// Refreshes the cells of one column on every non-group row. It works on a snapshot because
        /// rows may be replaced by a background regroup while the loop runs.
        /// </summary>
        public void UpdateColumnCells(int index, bool checkAlert)
        {
            TableRow[] array = rows.ToArray();
            for (int i = 0; i < array.Length; i++)
            {
                if (!(array[i] is GroupRow))
                {
                    array[i].RefreshColumns(array[i].Item, new int[]
                    {
                        index
                    }, checkAlert);
                }
            }
        }

        /// <summary>
        /// Calls RefreshColumns once for each column, one index at a time, always with the alert
        /// check on.
        /// </summary>
        public void UpdateRowAllColumns(TableRow row)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                row.RefreshColumns(row.Item, new int[]
                {
                    i
                }, true);
            }
        }

        /// <summary>
        /// Calls updateItem for every non-group row; fullUpdate also recomputes all of that row's
        /// columns. The view is flagged for a size update whether the pass succeeds or throws.
        /// </summary>
        public void UpdateAllItems(bool fullUpdate = false, bool resetColumnWidth = false)
        {
            try
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    if (!(rows[i] is GroupRow))
                    {
                        rows[i].updateItem(rows[i].Item);
                        if (fullUpdate)
                        {
                            rows[i].RefreshColumns(rows[i].Item);
                        }
                    }
                }
                // resetColumnWidth: the columns are measured again for the new values (the product
                // requests panel after its lots setting changed).
                if (resetColumnWidth)
                {
                    RecalculateColumnWidths();
                }
                tableView.HasToUpdateSize = true;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                tableView.HasToUpdateSize = true;
            }
        }

        /// <summary>
        /// Refreshes only the grouping column on every non-group row and clears the row's pending
        /// alert check. It does nothing when the table isn't grouped.
        /// </summary>
        public void ReapplyColumnState()
        {
            if (scrollDirection == -1)
            {
                return;
            }
            int[] array = new int[]
            {
                scrollDirection
            };
            for (int i = 0; i < rows.Count; i++)
            {
                if (!(rows[i] is GroupRow))
                {
                    rows[i].RefreshColumns(rows[i].Item, array, true);
                    rows[i].NeedsAlertCheck = false;
                }
            }
        }

        /// <summary>
        /// Opens the column manager through the parent panel, with this table as sender. Without a
        /// parent panel nothing happens.
        /// </summary>
        public void OpenColumnManager()
        {
            if (ParentApplicationPanelNew != null)
            {
                ParentApplicationPanelNew.clickColumnManager(this, null);
            }
        }

        /// <summary>
        /// Brings every row's values up to date through UpdateRowValues before the columns are
        /// exported.
        /// </summary>
        public void BeforeExportColumns()
        {
            UpdateRowValues(Rows);
        }

        /// <summary>
        /// Called before a new column set is applied. Clearing IsColumnsNotApply makes
        /// ProcessUpdates skip its monitored-column refresh until AfterApplyNewColumns sets it
        /// again.
        /// </summary>
        public void BeforeApplyNewColumns()
        {
            MonitoringNewColumns.IsColumnsNotApply = false;
        }

        /// <summary>
        /// Refreshes each monitored column without an alert check, then re-enables the monitored
        /// refresh in ProcessUpdates. It must follow BeforeApplyNewColumns; otherwise the flag is
        /// simply left true.
        /// </summary>
        public void AfterApplyNewColumns()
        {
            if (MonitoringNewColumns.HasToRefreshAllColumns)
            {
                int[] columnIndexList = MonitoringNewColumns.GetColumnIndexList();
                for (int i = 0; i < columnIndexList.Length; i++)
                {
                    UpdateColumnCells(columnIndexList[i], false);
                }
            }
            MonitoringNewColumns.IsColumnsNotApply = true;
        }

        /// <summary>
        /// Reads and writes scrollDirection, the grouping column index, with -1 for none. Setting
        /// it rebuilds internalColumnIds because the grouping column is one of the columns
        /// refreshed on each pass.
        /// </summary>
        public int SortColumnIndex2
        {
            get
            {
                return scrollDirection;
            }
            set
            {
                scrollDirection = value;
                CollectUpdateColumns();
            }
        }

        /// <summary>
        /// Removes the old group rows and then either re-sorts the plain list when ungrouped or
        /// rebuilds groups from the sorted rows. The object parameter lets it run as a queued job.
        /// Errors are logged, and finally flags the view on every path.
        /// </summary>
        public void RebuildGroups(object obj)
        {
            try
            {
                // The group rows are taken out under the lock so that a concurrent sort never sees
                // a list holding stale groups.
                lock (rowsByItemId)
                {
                    foreach (KeyValuePair<string, GroupRow> keyValuePair in visibleRows)
                    {
                        rows.Remove(keyValuePair.Value);
                        // Ungrouped, a collapsed group's rows are shown again (a tree row as its parent has it).
                        if (scrollDirection == -1)
                            keyValuePair.Value.Expand();
                    }
                    visibleRows.Clear();
                }
                // Rows are marked with existHeaderRow only when there is no grouping.
                bool flag = scrollDirection == -1;
                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i].existHeaderRow = flag;
                }
                // Ungrouped, SortRowsAsync only reorders the rows and exits; the finally still
                // flags the view.
                if (scrollDirection == -1)
                {
                    SortRowsAsync(obj);
                    return;
                }
                // A hidden grouping column isn't refreshed with the visible ones, so its cells are
                // computed here first for the group keys to read.
                if (!tableColumns[scrollDirection].Visible)
                {
                    UpdateColumnCells(scrollDirection, true);
                }
                List<TableRow> list = new List<TableRow>(rows.ToArray());
                list.Sort(ItemSorter ?? new RowComparer(this)); // a table's own row order (ItemSorter) replaces the column comparer
                List<TableRow> list2 = new List<TableRow>();
                Dictionary<string, GroupRow> dictionary = new Dictionary<string, GroupRow>();
                string text = null;
                // Tells GetSortKey whether the grouping column compares as an integer.
                bool flag2 = ColumnDataTypes[scrollDirection] == QuickTableComparingType.Int;
                for (int j = 0; j < list.Count; j++)
                {
                    TableRow baseRow = list[j];
                    string entryItemKey = GetSortKey(baseRow, flag2);
                    // A null key becomes "", so rows without a value share one group named by the
                    // empty string. Because text starts as null, the first row always opens a
                    // group.
                    if (entryItemKey == null)
                    {
                        entryItemKey = "";
                    }
                    // Groups form from runs of equal keys in sorted order. Keys a, a, b give group
                    // a with two children, then group b with one, each GroupRow placed just before
                    // its children.
                    if (text != entryItemKey)
                    {
                        text = entryItemKey;
                        GroupRow groupRow = new GroupRow(this);
                        groupRow.GroupName = text;
                        // GroupKey is the formatted text of the grouping cell of the group's first
                        // row, while GroupName is the sort key.
                        groupRow.GroupKey = baseRow.Cells[scrollDirection, true].FormattedText;
                        dictionary[text] = groupRow;
                        list2.Add(groupRow);
                    }
                    dictionary[text].ChildRows.Add(baseRow);
                    list2.Add(baseRow);
                }
                // The new list and group map are swapped in together under the lock, so readers
                // never see one without the other. GroupRows first moves child rows under their
                // parents.
                lock (rowsByItemId)
                {
                    GroupRows(list2);
                    rows = list2;
                    visibleRows = dictionary;
                }
                // Alerts and expansion are restored only after the swap, because both read the new
                // visibleRows.
                RefreshGroupAlerts();
                RestoreGroupExpansion();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                
            }
            finally
            {
                tableView.HasToUpdateSize = true;
            }
        }

        /// <summary>
        /// Records each group's IsExpanded by GroupName in a new dictionary. With no groups nothing
        /// is recorded and the previous record is kept for the next restore.
        /// </summary>
        public void SaveGroupExpansion()
        {
            if (visibleRows != null && visibleRows.Count > 0)
            {
                lock (rowsByItemId)
                {
                    groupsExpanded = new Dictionary<string, bool>();
                    foreach (KeyValuePair<string, GroupRow> keyValuePair in visibleRows)
                    {
                        groupsExpanded[keyValuePair.Value.GroupName] = keyValuePair.Value.IsExpanded;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the states recorded by SaveGroupExpansion to the current groups. With no record,
        /// all groups are expanded only when autoExpandGroups is set.
        /// </summary>
        private void RestoreGroupExpansion()
        {
            if (visibleRows != null && visibleRows.Count > 0)
            {
                if (groupsExpanded != null && groupsExpanded.Count > 0)
                {
                    foreach (var group in visibleRows)
                    {
                        if (groupsExpanded.ContainsKey(group.Value.GroupName))
                        {
                            // A group made anew by RebuildGroups is not expanded while its rows are
                            // still shown, so the saved state is applied whatever the group's flag.
                            if (groupsExpanded[group.Value.GroupName])
                            {
                                group.Value.Expand();
                            }
                            else
                            {
                                group.Value.Collapse();
                            }
                        }
                        else
                        {
                            // A group with no saved entry is new since the last save (a grouping by
                            // another column, for one). Its rows are shown, so it opens as a group
                            // made for an added row does (autoExpandGroups): left unexpanded, the
                            // next save of the state would close it.
                            if (expandNewGroups || autoExpandGroups)
                            {
                                group.Value.Expand();
                            }
                        }
                    }
                }
                else
                {
                    if (autoExpandGroups)
                    {
                        ExpandAllGroups();
                    }
                }                
            }
        }

        /// <summary>
        /// Number of current groups; 0 when the table isn't grouped or visibleRows is null.
        /// </summary>
        public int GroupCount
        {
            get
            {
                if (visibleRows == null)
                    return 0;
                return visibleRows.Count;
            }
        }

        /// <summary>
        /// Sorts the rows with ItemSorter or a RowComparer and then places child rows under their
        /// parents. It does nothing when there is no sort column or sorting is frozen.
        /// </summary>
        public void SortRowsAsync(object obj)
        {
            try
            {
                if (SortColumnIndex == -1 || freezeListSorting)
                {
                    // The finally still sets canUpdateSort, but this return skips the size flag
                    // after the try.
                    return;
                }
                lock (rowsByItemId)
                {
                    List<TableRow> list = new List<TableRow>(rows.ToArray());
                    list.Sort(ItemSorter ?? new RowComparer(this)); // a table's own row order (ItemSorter) replaces the column comparer
                    GroupRows(list);
                    rows = list;
                }
            }
            catch
            {
                
            }
            finally
            {
                canUpdateSort = true;
            }
            tableView.HasToUpdateSize = true;
        }

        /// <summary>
        /// Doesn't sort. It only regroups child rows under their parents in the current order,
        /// under the same lock as the other list swaps.
        /// </summary>
        public void SortRows()
        {
            lock (rowsByItemId)
            {
                var items = new List<TableRow>(rows.ToArray());
                GroupRows(items);
                rows = items;
            }
            tableView.HasToUpdateSize = true;
        }
        
        /// <summary>
        /// When alerts are grouped, moves every row that has a ParentRow to just after that parent,
        /// keeping the children's order. For example, [P, X, C1, Y, C2] with C1 and C2 under P
        /// becomes [P, C1, C2, X, Y].
        /// </summary>
        private void GroupRows(List<TableRow> rows)
        {
            if (isAlertsGroupConnected)
            {
                foreach (var keyValuePair in (from row in rows
                                              where row.ParentRow != null
                                              group row by row.ParentRow into item
                                              select item).ToDictionary((IGrouping<TableRow, TableRow> item) => item.Key, (IGrouping<TableRow, TableRow> item) => item.ToList<TableRow>()))
                {
                    rows.RemoveAll((TableRow itemToRemove) => keyValuePair.Value.Contains(itemToRemove));
                    // When the parent isn't in the list, IndexOf gives -1 and the children are
                    // inserted at the front.
                    int num = rows.IndexOf(keyValuePair.Key);
                    rows.InsertRange(num + 1, keyValuePair.Value);
                }
            }
        }

        /// <summary>
        /// Queues ProcessPendingRemovals as a background job, with no state object.
        /// </summary>
        public void QueueRemovals()
        {
            Utils.QueueJob(new Charting.WorkItem(new WaitCallback(ProcessPendingRemovals), null));
        }

        public event EventHandler RemoveSelectedItem;

        /// <summary>
        /// Removes every row whose id is in selectedItemIds while isResetting is true, clears the
        /// list and raises RemoveSelectedItem with null arguments. An empty list does nothing and
        /// raises no event. Errors are logged.
        /// </summary>
        public void ProcessPendingRemovals(object obj)
        {
            try
            {
                if (selectedItemIds.Count == 0)
                {
                    return;
                }
                isResetting = true;
                for (int i = 0; i < selectedItemIds.Count; i++)
                {
                    this.RemoveRow(selectedItemIds[i]);
                }
                isResetting = false;
                selectedItemIds.Clear();
                this.tableView.HasToUpdateSize = true;
                if (this.RemoveSelectedItem != null)
                {
                    this.RemoveSelectedItem(this, null);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// For every visible column, colours each non-group row whose cell value is a double,
        /// passing that value with 0.0 as the second value. Cells holding other types or null are
        /// skipped. Errors are logged with the message only.
        /// </summary>
        public void ColorColumns()
        {
            try
            {
                // Under the rows' lock, as the groups' rebuild (a background job) swaps them.
                lock (rowsByItemId)
                for (int index = 0; index < columns.Count; index++)
                {
                    if (tableColumns[index].Visible)
                    {
                        for (int index2 = 0; index2 < rows.Count; index2++)
                        {
                            if (!(rows[index2] is GroupRow))
                            {
                                double num;
                                object value = rows[index2].Cells[index, true].Value;
                                if (value is double)
                                {
                                    num = (double)value;
                                    rows[index2].ApplyColouring(index, num, 0.0, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogError("QuickTable", "ColorColumns::" + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds internalColumnIds, the columns ProcessUpdates refreshes for rows awaiting an
        /// alert check. It takes the selected, alert, sort and grouping columns, the columns named
        /// by conditions of enabled alerts and of filterGroups, and the highlight columns. It then
        /// lists in extraColumnsForHighlight the columns that aren't hidden and whose colouring
        /// mode is Previous.
        /// </summary>
        public void CollectUpdateColumns()
        {
            internalColumnIds.Clear();
            // These four indexes are added without a duplicate check, so when the sort and
            // grouping columns are the same, the index appears twice.
            if (selectedColumnIndex != -1)
            {
                internalColumnIds.Add(selectedColumnIndex);
            }
            if (alertColumnIndex != -1)
            {
                internalColumnIds.Add(alertColumnIndex);
            }
            if (SortColumnIndex != -1)
            {
                internalColumnIds.Add(SortColumnIndex);
            }
            if (scrollDirection != -1)
            {
                internalColumnIds.Add(scrollDirection);
            }
            if (filterModel.GetAlertCount() > 0)
            {
                for (int i = 0; i < filterModel.GetAlertCount(); i++)
                {
                    if (filterModel.GetAlert(i).Enabled2)
                    {
                        for (int j = 0; j < filterModel.GetAlert(i).ConditionGroups.Count; j++)
                        {
                            for (int k = 0; k < filterModel.GetAlert(i).ConditionGroups[j].Conditions.Count; k++)
                            {
                                if (filterModel.GetAlert(i).ConditionGroups[j].Conditions[k] is ColumnCondition)
                                {
                                    var num = ((ColumnCondition)filterModel.GetAlert(i).ConditionGroups[j].Conditions[k]).ColumnIndex;
                                    // Condition columns are added once each, and only when the
                                    // index is below the column count, so conditions pointing at
                                    // removed columns are dropped.
                                    if (!internalColumnIds.Contains(num) && num < columns.Count)
                                    {
                                        internalColumnIds.Add(num);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (filterGroups != null && filterGroups.ConditionGroups.Count > 0)
            {
                for (int l = 0; l < filterGroups.ConditionGroups.Count; l++)
                {
                    for (int m = 0; m < filterGroups.ConditionGroups[l].Conditions.Count; m++)
                    {
                        if (filterGroups.ConditionGroups[l].Conditions[m] is ColumnCondition)
                        {
                            var num = ((ColumnCondition)filterGroups.ConditionGroups[l].Conditions[m]).ColumnIndex;
                            if (!internalColumnIds.Contains(num) && num < columns.Count)
                            {
                                internalColumnIds.Add(num);
                            }
                        }
                    }
                }
            }
            // Must follow the clear and fill above, as it merges into the same internalColumnIds.
            CollectColoredColumns();
            extraColumnsForHighlight.Clear();
            for (int i = 0; i < columns.Count; i++)
            {
                if (!tableColumns[i].Hidden && columns[i].ColouringMode == ColouringModes.Previous)
                {
                    extraColumnsForHighlight.Add(tableColumns[i].Index);
                }
            }
        }

        /// <summary>
        /// Fills additionalColumnsHighlight with the visible column indexes. With a header row it
        /// adds every column that isn't hidden and either shows aggregated values or highlights on
        /// total keys while showing a total, and merges the whole list into internalColumnIds.
        /// Without a header row nothing is merged.
        /// </summary>
        private void CollectColoredColumns()
        {
            additionalColumnsHighlight.Clear();
            additionalColumnsHighlight.AddRange(VisibleColumnIndexes);
            if (hasHeaderRow)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    QuickTableColumn tableColumn = tableColumns[i];
                    if ((tableColumn.HighlightOnTotalKeys && tableColumn.ShowTotal || tableColumn.ShowAggregated)
                        && !tableColumn.Hidden && !additionalColumnsHighlight.Contains(tableColumn.Index))
                    {
                        additionalColumnsHighlight.Add(tableColumn.Index);
                    }
                }
                for (int j = 0; j < additionalColumnsHighlight.Count; j++)
                {
                    if (!internalColumnIds.Contains(additionalColumnsHighlight[j]))
                    {
                        internalColumnIds.Add(additionalColumnsHighlight[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Flags every cached row as dirty so the next ProcessUpdates recomputes all of its
        /// columns. Errors are swallowed.
        /// </summary>
        public void MarkAllRowsDirty()
        {
            try
            {
                foreach (TableRow row in cachedRows.ToArray())
                {
                    row.IsDirty = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wraps columnMonitor. ProcessUpdates reads the field directly, so a monitor set here is
        /// the one used from its next pass on.
        /// </summary>
        public ColumnMonitor MonitoringNewColumns
        {
            get
            {
                return columnMonitor;
            }
            set
            {
                columnMonitor = value;
            }
        }

        /// <summary>
        /// One update pass: refresh dirty rows fully, refresh the collected columns on rows
        /// awaiting an alert check, refresh monitored columns, throttle re-sorts, and flag the view
        /// when anything changed. A frozen list skips the whole pass, so dirty rows stay dirty
        /// until sorting is unfrozen.
        /// </summary>
        public void ProcessUpdates()
        {
            if (freezeListSorting)
            {
                return;
            }
            bool flag = false;
            // Works on a snapshot of cachedRows so rows added or removed during the pass don't
            // disturb the loop.
            foreach (TableRow row in cachedRows.ToArray())
            {
                if (!(row is GroupRow) && row.IsDirty)
                {
                    row.RefreshColumns(row.Item);
                    row.IsDirty = false;
                    flag = true;
                }
            }
            // Rows awaiting an alert check get only the internalColumnIds columns, not a full
            // refresh.
            if (internalColumnIds.Count > 0)
            {
                int[] array = internalColumnIds.ToArray();
                foreach (TableRow row2 in rows.ToArray())
                {
                    if (!(row2 is GroupRow) && row2.NeedsAlertCheck)
                    {
                        row2.RefreshColumns(row2.Item, array, true);
                        row2.NeedsAlertCheck = false;
                    }
                }
            }
            // Skipped between BeforeApplyNewColumns and AfterApplyNewColumns, which refresh these
            // columns themselves.
            if (columnMonitor.IsColumnsNotApply && columnMonitor.HasToRefreshAllColumns)
            {
                int[] columnIndexList = columnMonitor.GetColumnIndexList();
                for (int i = 0; i < columnIndexList.Length; i++)
                {
                    UpdateColumnCells(columnIndexList[i], true);
                    flag = true;
                }
            }
            if (sortPending)
            {
                // The re-sort is throttled to once every sixth call. canUpdateSort is cleared
                // before queuing so only one background sort waits at a time; the sort sets it again.
                timerSortCount++;
                // timerSortCount goes 1 to 6, and the sort is queued on the sixth call. If a sort
                // is still running then, the counter resets and sortPending stays set, so the next
                // try comes six calls later.
                if (timerSortCount > 5)
                {
                    timerSortCount = 0;
                    if (canUpdateSort && !freezeListSorting && rows.Count > 0)
                    {
                        canUpdateSort = false;
                        sortPending = false;
                        Utils.QueueJob(new Charting.WorkItem(new WaitCallback(SortRowsAsync), null));
                    }
                }
            }
            if (isAboutChangeSomeCells)
            {
                isAboutChangeSomeCells = false;
                flag = true;
            }
            if (flag)
            {
                tableView.HasToUpdateSize = true;
            }
            // RecalculateColumnWidths runs on the UI thread. From another thread it is called
            // through a blocking Invoke and the pass returns right after it. The flag isn't
            // cleared here.
            if (hasToRefreshUnderlineHighlightInfo)
            {
                if (ComboBoxHelper.UiThreadControl != null && ComboBoxHelper.UiThreadControl.InvokeRequired)
                {
                    ComboBoxHelper.UiThreadControl.Invoke(new MethodInvoker(RecalculateColumnWidths));
                    return;
                }
                RecalculateColumnWidths();
            }
        }

        /// <summary>
        /// Raises mouse events at the cell's centre as if the user had clicked it. With clicks
        /// above 1, a move and a double-click follow the press, all with a click count of 1. A cell
        /// at (10, 20) sized 100 by 16 is clicked at (60, 28).
        /// </summary>
        internal void SimulateCellClick(QuickTableCell cell, MouseButtons mouseButtons, int clicks)
        {
            bool second = clicks > 1;
            clicks = 1;
            var x = cell.Bounds.X + cell.Bounds.Width / 2;
            var y = cell.Bounds.Y + cell.Bounds.Height / 2;
            var e = new MouseEventArgs(mouseButtons, clicks, x, y, 0);
            OnMouseDown(e);
            if (second)
            {
                OnMouseMove(e);
                OnMouseDoubleClick(e);
            }
        }
    }
}
