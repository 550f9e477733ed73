/*
 * Keeps a header check box in step with the rows' check states, exports visible rows and columns,
 * and copies column order from another table. OnHeaderCheckChanged pushes a column's header state
 * to every row item, marks the layout dirty, raises HeaderCheckClicked and refreshes.
 * UpdateHeaderCheckState works the other way and folds row states back into the header.
 * ExportTable builds its column list from GetVisibleColumnIndexes unless the caller passes one.
 * The nested classes hold small predicates and lookups over alerts, conditions and tree rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace QuickTables
{
    [ControlName("QuickTable")]
    public partial class QuickTable2 : Control, ILocalizable, IThemeable, Localization.ITranslatable, ColumnSet, ICellRenderer, IGridExportable, Theming.IContentControl
    {
        #region Объявление класса и конструкторы

        public partial class SortState
        {
            public SortState(bool up)
                {
                sortUp = up;
                }
            }

        [Serializable]
        private sealed partial class PredicateCache
        {
            /// <summary>
            /// The static constructor creates the shared Instance before the class is first used.
            /// </summary>
            static PredicateCache()
                {
                Instance = new PredicateCache();
                }

            public PredicateCache() { }

            internal Calendar.Alert CreateAlert()
                {
                return new Alerts.ConditionalAlert();
                }

            internal bool IsFilterTrigger(Calendar.Alert a)
                {
                return a.Name == "Filter Trigger";
                }

            internal bool IsColorBySide1(Calendar.Alert alert)
                {
                // Needs the alert to be enabled and its key to match exactly. string.Equals
                // compares ordinally.
                return alert.IsEnabled && string.Equals(alert.SettingKey, "alert.ColorBySide1");
                }

            internal bool IsColorBySide2(Calendar.Alert alert)
                {
                return alert.IsEnabled && string.Equals(alert.SettingKey, "alert.ColorBySide2");
                }

            internal bool HasParent(TreeRow row)
                {
                return row.Parent != null;
                }

            internal TreeRow GetParent(TreeRow item)
                {
                return item.Parent;
                }

            internal TreeRow GetGroupKey(IGrouping<TreeRow, TreeRow> item)
                {
                return item.Key;
                }

            internal List<TreeRow> GetGroupItems(IGrouping<TreeRow, TreeRow> item)
                {
                // Copies the group's rows into a new list.
                return Enumerable.ToList(item);
                }
            }

        private sealed partial class ComparerClosure
        {
            public ComparerClosure() { }

            internal bool Matches(Calendar.AlertCondition c)
                {
                // Matches a condition with the same Key as comparer that belongs to an owner with
                // a different Id.
                return c.Key == comparer.Key && c.GetOwner().Id != comparer.GetOwner().Id;
                }
            }

        private sealed partial class ColumnIndexClosure
        {
            public ColumnIndexClosure() { }

            internal bool Matches(Calendar.AlertCondition c)
                {
                // Anything that isn't a ColumnCondition fails the as-cast and gives false.
                var condition = c as Alerts.ColumnCondition;
                return condition != null && condition.ColumnIndex == columnIndex;
                }
            }

        private sealed partial class ItemContainsClosure
        {
            public ItemContainsClosure() { }

            internal bool IsInGroup(TreeRow itemToRemove)
                {
                return item.Value.Contains(itemToRemove);
                }
            }

        #endregion Объявление класса и конструкторы

        #region Body

        private void SetScrollPosition(int newScrollPos)
            {
            // A newScrollPos past the end of rows throws before either field is assigned. The
            // empty catch then leaves the previous selection in place.
            try
                {
                // A negative index and disabled scrolling both clear the selection.
                if (isScrollEnabled && newScrollPos >= 0)
                    {
                    selectedRow = rows[newScrollPos];
                    selectedRowIndex = newScrollPos;
                    }
                else
                    {
                    selectedRow = null;
                    selectedRowIndex = default;
                    }
                }
            catch
                {
                }
            }

        private void OnHeaderCheckChanged(object columnIndexObj)
            {
            // The argument arrives as object, so a non-int value is ignored.
            if (!(columnIndexObj is int))
                return;
            int columnIndex = (int)columnIndexObj;
            CheckState checkState = tableColumns[columnIndex].HeaderCheckState;
            for (int i = 0; i < rows.Count; i++)
                {
                // Each non-null item is cast directly to SelectableRow, so every row item must be
                // one.
                if (rows[i].Item != null)
                    {
                    ((AccountsPanel.SelectableRow)(object)rows[i].Item).CheckedState = checkState;
                    }
                }
            // Row states are written before the event is raised, so handlers see the updated rows.
            layoutInfo.IsDirty = true;
            RaiseHeaderCheckClicked(columnIndex);
            RefreshTable(true);
            }

        public void UpdateHeaderCheckState(TableColumn column)
            {
            try
                {
                // Rows whose items are not SelectableRow are skipped in this count.
                bool anyChecked = false;
                bool anyUnchecked = false;
                bool anyIndeterminate = false;

                for (int i = 0; i < rows.Count; i++)
                    {
                    var checkItem = (object)rows[i].Item as AccountsPanel.SelectableRow;
                    if (checkItem != null)
                        {
                        if (checkItem.CheckedState == CheckState.Checked)
                            {
                            anyChecked = true;
                            }
                        else if (checkItem.CheckedState == CheckState.Unchecked)
                            {
                            anyUnchecked = true;
                            }
                        else if (checkItem.CheckedState == CheckState.Indeterminate)
                            {
                            anyIndeterminate = true;
                            }
                        }
                    }

                // No selectable rows gives Checked, all Checked gives Checked and all Unchecked
                // gives Unchecked. Any mix gives Indeterminate: two Checked rows and one Unchecked
                // row come out Indeterminate.
                if (!anyChecked && !anyUnchecked && !anyIndeterminate)
                    {
                    column.HeaderCheckState = CheckState.Checked;
                    }
                else if (anyChecked == true && !anyUnchecked && !anyIndeterminate)
                    {
                    column.HeaderCheckState = CheckState.Checked;
                    }
                else if (anyUnchecked == true && !anyChecked && !anyIndeterminate)
                    {
                    column.HeaderCheckState = CheckState.Unchecked;
                    }
                else
                    {
                    column.HeaderCheckState = CheckState.Indeterminate;
                    }
                layoutInfo.IsDirty = true;
                }
            catch
                {
                }
            }

        public event HeaderClickHandler HeaderCheckClicked
            {
            add
                {
                // Lock-free add: combine the snapshot with value and publish it only if the field
                // still holds that snapshot. If another thread changed it in the meantime,
                // CompareExchange returns the newer delegate and the loop retries with it.
                var clickCheckBoxInHeader = ClickCheckBoxInHeader;
                while (true)
                    {
                    var oldHandler = clickCheckBoxInHeader;
                    var newHandler = (HeaderClickHandler)Delegate.Combine(oldHandler, value);
                    clickCheckBoxInHeader
                        = Interlocked.CompareExchange(ref ClickCheckBoxInHeader, newHandler, oldHandler);
                    if (clickCheckBoxInHeader == oldHandler)
                        {
                        break;
                        }
                    }
                }

            remove
                {
                // Same retry loop as add, using Delegate.Remove.
                var clickCheckBoxInHeader = ClickCheckBoxInHeader;
                while (true)
                    {
                    var oldHandler = clickCheckBoxInHeader;
                    var newHandler = (HeaderClickHandler)Delegate.Remove(oldHandler, value);
                    clickCheckBoxInHeader
                        = Interlocked.CompareExchange(ref ClickCheckBoxInHeader, newHandler, oldHandler);
                    if (clickCheckBoxInHeader == oldHandler)
                        {
                        break;
                        }
                    }
                }
            }

        private void RaiseHeaderCheckClicked(int columnIndex)
            {
            // With no subscribers the field is null and nothing is called.
            ClickCheckBoxInHeader?.Invoke(this, columnIndex);
            }

        /// <summary>
        /// Headers and alignments follow visibleColumns order. Alignment is read from the column's
        /// "property.ContentAlignment" property, and MiddleCenter is used when it is missing.
        /// </summary>
        public AccountLookup.ExportData ExportTable(List<int> visibleColumns = null, bool reverseRows = false)
            {
            if (visibleColumns == null)
                {
                visibleColumns = GetVisibleColumnIndexes();
                }
            var values = new List<string>();
            var alignment = new List<DataGridViewContentAlignment>();
            var formatType = new List<string>();
            for (int p = 0; p < visibleColumns.Count; p++)
                {
                values.Add(tableColumns[visibleColumns[p]].HeaderText);
                var props
                    = com.TalnoNor.Trading.util.DynProperty.FindProperty(tableColumns[visibleColumns[p]].Properties, "property.ContentAlignment");
                // props.Value is cast straight to DataGridViewContentAlignment, so it must hold
                // that enum.
                alignment.Add(props != null ? (DataGridViewContentAlignment)props.Value : DataGridViewContentAlignment.MiddleCenter);
                }

            var list = new List<List<string>>();
            var allRows = Rows;
            for (int q = 0; q < allRows.Count; q++)
                {
                var row = allRows[q];
                // Only rows that have an item and are both visible and matched are exported. Each
                // gives one label per visible column.
                if (row.Item != null && row.IsVisible && row.IsMatched)
                    {
                    var list2 = new List<string>();
                    for (int r = 0; r < visibleColumns.Count; r++)
                        {
                        list2.Add(row.Item.getColumnLabel(visibleColumns[r], out _));
                        }
                    list.Add(list2);
                    }
                }
            // Only the data rows are reversed; headers and column lists keep their order.
            if (reverseRows)
                {
                list.Reverse();
                }
            // formatType stays empty unless ShowTotals is set. It then holds one entry per visible
            // column: the Format for numeric columns with a total, and "" for the rest.
            if (ShowTotals)
                {
                for (int s = 0; s < visibleColumns.Count; s++)
                    {
                    if (tableColumns[visibleColumns[s]].HasTotal && tableColumns[visibleColumns[s]].IsNumeric)
                        {
                        formatType.Add(tableColumns[visibleColumns[s]].Format);
                        }
                    else
                        {
                        formatType.Add("");
                        }
                    }
                }
            return new AccountLookup.ExportData(list, alignment, values, visibleColumns, exportFooter, formatType);
            }

        public List<int> GetVisibleColumnIndexes()
            {
            var toSendVisibleColumnsIds = new List<int>();
            // Walks allColumns in their own order and keeps those that are Visible and not Hidden.
            // Each is mapped to its tableColumns position, and IndexOf gives -1 if it isn't there.
            for (int q = 0; q < allColumns.Count; q++)
                {
                if (allColumns[q].Visible && !allColumns[q].Hidden)
                    {
                    toSendVisibleColumnsIds.Add(tableColumns.IndexOf(allColumns[q]));
                    }
                }
            return toSendVisibleColumnsIds;
            }

        public void CopyColumnDisplayOrder(QuickTable2 original)
            {
            // Does nothing unless both tables have the same number of columns.
            if (original == null || original.tableColumns.Count != tableColumns.Count)
                {
                return;
                }
            var count = tableColumns.Count;
            for (int num = count, i = 0; i < num; i++)
                {
                // Mirrors the other table's order. With count 5, DisplayIndex 0 becomes 4, 1
                // becomes 3 and 4 becomes 0.
                tableColumns[i].DisplayIndex = Math.Abs(original.tableColumns[i].DisplayIndex - (count - 1));
                }
            // The new indexes are applied first, then the layout is recomputed.
            ApplyColumnOrder();
            UpdateColumnLayout();
            }

        private Calendar.Alert GetSelectedAlert()
            {
            // EnsureCurrentAlert runs before currentAlert is read, so the returned alert reflects
            // that call.
            EnsureCurrentAlert();
            return currentAlert;
            }

        #endregion Body
        }
    }
