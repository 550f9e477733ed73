/*
 * Manages the table's column colouring, its column filters, row resets, selection and scrolling. A
 * header filter edit enters through textBoxColumn_FilterUpdated: it strips that column's old
 * conditions from filterGroups, links conflicting conditions, applies the new list through
 * ApplyFilter and then raises FilterUpdated. textBoxColumn_ValuesNeeded reads the current filter
 * state back so the column editor can show it. Side colouring is stored as two built-in alerts in
 * filterModel.Alerts, which RefreshAlertGroups later re-translates. Selection is kept as item ids
 * in selectedItemIds and turned back into rows through rowsByItemId. Every visual change only sets
 * tableView.NeedsRedraw and leaves the drawing to a later pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Controls2;
using Instruments2;
using TableAlerts;
using TableInterfaces;
using App.Shared;
using Alert = OrderTypes.Alert;
using Condition2 = OrderTypes.Condition;
using ConditionGroup = OrderTypes.ConditionGroup;
using ConditionOperator = OrderTypes.ComparisonOperator;
using ColumnKind = AccountSelection.ColumnAlignment2;

namespace QuickTableControls
{
    [ScreenName("QuickTable")]
    public partial class QuickTable : Control, ILocalizable, Resources.IPropertyProvider, Resources.ILayoutSerializable, IQuickTableHost, IColumnSource, IColumnStateProvider, CellBase, ICommandHandler<com.TalnoNor.Trading.controls.QuickTableCommand>, IChartQuantityHost
    {
        /// <summary>
        /// Sets a column's colours from its Kind. Only the Side kind also creates or updates alerts
        /// and re-evaluates them, so calling it again for a Side column reuses the existing alerts
        /// instead of adding more.
        /// </summary>
        private void SetColumnColouring(QuickTableColumn column)
        {
            switch (column.Kind)
            {
                // Highlighted and Shaded columns get a fixed back colour from the control's
                // fields. The two change-based kinds further down take their up and down colours
                // from the current theme.
                case ColumnKind.Highlighted:
                    column.BackColor = highlightBackColor;
                    break;
                case ColumnKind.Shaded:
                    column.BackColor = shadedBackColor;
                    break;
                case ColumnKind.ColouredByChange:
                    column.ColouringMode = com.TalnoNor.Trading.gui.element.ColouringModes.Previous;
                    column.ValueUpBackColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
                    column.ValueDownBackColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
                    break;
                // Signed mode colours a value by its sign, while the Previous mode above compares
                // it with the value shown before it.
                case ColumnKind.ColouredBySign:
                    column.ColouringMode = com.TalnoNor.Trading.gui.element.ColouringModes.Signed;
                    column.ValueUpBackColor = AppContext2.Instance.ThemeColors.Colors.TableValueUpForeColor;
                    column.ValueDownBackColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
                    break;
                // Side colouring needs two built-in alerts, one keyed "alert.ColorBySide1" for buy
                // and one keyed "alert.ColorBySide2" for sell. Each one colours only this column's
                // text when the cell matches a translated side word.
                case ColumnKind.Side:
                    {
                        // An alert is found by IsBuiltIn plus NameKey rather than by Name, because
                        // Name is a translated string and changes with the language.
                        TableAlert sideAlert = (filterModel.Alerts.FirstOrDefault((Alert alert) => alert is TableAlert builtIn && builtIn.IsBuiltIn && string.Equals(builtIn.NameKey, "alert.ColorBySide1")) as TableAlert);
                        if (sideAlert == null)
                        {
                            // New alerts are marked built-in and internal. Name is translated now,
                            // and RefreshAlertGroups translates it again from NameKey later.
                            sideAlert = new TableAlert
                            {
                                NameKey = "alert.ColorBySide1",
                                Name = Charting.Localization2.Translate("alert.ColorBySide1"),
                                IsBuiltIn = true,
                                IsInternal = true
                            };
                            // One condition group holds two Equal conditions on the column's
                            // display index, so both the translated position word and the
                            // translated trading word for buy can match.
                            sideAlert.ConditionGroups.Add(new ConditionGroup());
                            sideAlert.ConditionGroups[0].Conditions.Add(new ColumnCondition(column.DisplayIndex, ConditionOperator.Equal, Charting.Localization2.Translate("general.trading.position.Buy")));
                            sideAlert.ConditionGroups[0].Conditions.Add(new ColumnCondition(column.DisplayIndex, ConditionOperator.Equal, Charting.Localization2.Translate("general.trading.Buy")));
                            // The second argument is false, the same value ApplyFilter passes when
                            // OR rules are requested, so either of the two side words can match
                            // here.
                            sideAlert.SetConditions(sideAlert.ConditionGroups[0].Conditions, false, false);
                            // The action sets only the fore colour of this column's cell.
                            // BackColor is left Empty and ColorWholeRow is false, so row and
                            // column colours stay visible underneath.
                            ColoringAlert buyColoring = new ColoringAlert(sideAlert);
                            buyColoring.ColorWholeRow = false;
                            buyColoring.ForeColor = AppContext2.Instance.ThemeColors.Colors.QuickTable_Side_BuyColor;
                            buyColoring.BackColor = System.Drawing.Color.Empty;
                            buyColoring.ColumnIndexes.Add(column.DisplayIndex);
                            sideAlert.AddAction(buyColoring);
                            sideAlert.Enabled2 = true;
                            filterModel.Alerts.Add(sideAlert);
                        }
                        else
                        {
                            // When the alert already exists, only its colours are refreshed from
                            // the current theme so a theme change takes effect. Its conditions and
                            // column index stay as they were stored.
                            ColoringAlert existingBuyColoring = sideAlert.Actions[0] as ColoringAlert;
                            existingBuyColoring.ForeColor = AppContext2.Instance.ThemeColors.Colors.QuickTable_Side_BuyColor;
                            existingBuyColoring.BackColor = System.Drawing.Color.Empty;
                        }

                        // This mirrors the buy branch for sell, using the "alert.ColorBySide2" key
                        // and the theme's sell colour.
                        sideAlert = (filterModel.Alerts.FirstOrDefault((Alert alert) => alert is TableAlert builtIn && builtIn.IsBuiltIn && string.Equals(builtIn.NameKey, "alert.ColorBySide2")) as TableAlert);
                        if (sideAlert == null)
                        {
                            sideAlert = new TableAlert
                            {
                                NameKey = "alert.ColorBySide2",
                                Name = Charting.Localization2.Translate("alert.ColorBySide2"),
                                IsBuiltIn = true,
                                IsInternal = true
                            };
                            sideAlert.ConditionGroups.Add(new ConditionGroup());
                            sideAlert.ConditionGroups[0].Conditions.Add(new ColumnCondition(column.DisplayIndex, ConditionOperator.Equal, Charting.Localization2.Translate("general.trading.position.Sell")));
                            sideAlert.ConditionGroups[0].Conditions.Add(new ColumnCondition(column.DisplayIndex, ConditionOperator.Equal, Charting.Localization2.Translate("general.trading.Sell")));
                            sideAlert.SetConditions(sideAlert.ConditionGroups[0].Conditions, false, false);
                            ColoringAlert sellColoring = new ColoringAlert(sideAlert);
                            sellColoring.ColorWholeRow = false;
                            sellColoring.ForeColor = AppContext2.Instance.ThemeColors.Colors.QuickTable_Side_SellColor;
                            sellColoring.BackColor = System.Drawing.Color.Empty;
                            sellColoring.ColumnIndexes.Add(column.DisplayIndex);
                            sideAlert.AddAction(sellColoring);
                            sideAlert.Enabled2 = true;
                            filterModel.Alerts.Add(sideAlert);
                        }
                        else
                        {
                            ColoringAlert existingSellColoring = sideAlert.Actions[0] as ColoringAlert;
                            existingSellColoring.ForeColor = AppContext2.Instance.ThemeColors.Colors.QuickTable_Side_SellColor;
                            existingSellColoring.BackColor = System.Drawing.Color.Empty;
                        }

                        // Both alerts are in place before the alerts are reset and refreshed, and
                        // then the columns that need updating are collected so the new colouring
                        // shows.
                        ResetAlerts(true);
                        RefreshAlerts();
                        CollectUpdateColumns();
                        break;
                    }
                // Any other Kind leaves the column's colours unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// Re-translates built-in alerts into the current language. Each one gets a new Name from
        /// its NameKey, and the side alerts get their match texts rewritten.
        /// </summary>
        private void RefreshAlertGroups()
        {
            bool updated = false;
            for (int i = 0; i < filterModel.Alerts.Count; i++)
            {
                TableAlert alert = filterModel.Alerts[i] as TableAlert;
                // Only built-in alerts that have a non-empty NameKey are touched. User-made alerts
                // keep their names.
                if (alert != null && alert.IsBuiltIn && !string.IsNullOrEmpty(alert.NameKey))
                {
                    alert.Name = Charting.Localization2.Translate(alert.NameKey);
                    // The match texts are rewritten only when there are exactly three condition
                    // groups. Group 0 holds two conditions and groups 1 and 2 hold one each. Side
                    // alerts with any other layout keep their stored texts.
                    if (string.Equals(alert.NameKey, "alert.ColorBySide1") && alert.ConditionGroups.Count == 3)
                    {
                        // Each Text is set and then parsed again, so the parsed value follows the
                        // newly translated word.
                        alert.ConditionGroups[0].Conditions[0].Value.Text = Charting.Localization2.Translate("general.trading.Buy");
                        alert.ConditionGroups[0].Conditions[0].Value.Parse();
                        alert.ConditionGroups[0].Conditions[1].Value.Text = Charting.Localization2.Translate("general.trading.position.Buy");
                        alert.ConditionGroups[0].Conditions[1].Value.Parse();
                        alert.ConditionGroups[1].Conditions[0].Value.Text = Charting.Localization2.Translate("general.trading.position.Buy");
                        alert.ConditionGroups[1].Conditions[0].Value.Parse();
                        alert.ConditionGroups[2].Conditions[0].Value.Text = Charting.Localization2.Translate("general.trading.Buy");
                        alert.ConditionGroups[2].Conditions[0].Value.Parse();
                    }
                    else if (string.Equals(alert.NameKey, "alert.ColorBySide2") && alert.ConditionGroups.Count == 3)
                    {
                        alert.ConditionGroups[0].Conditions[0].Value.Text = Charting.Localization2.Translate("general.trading.Sell");
                        alert.ConditionGroups[0].Conditions[0].Value.Parse();
                        alert.ConditionGroups[0].Conditions[1].Value.Text = Charting.Localization2.Translate("general.trading.position.Sell");
                        alert.ConditionGroups[0].Conditions[1].Value.Parse();
                        alert.ConditionGroups[1].Conditions[0].Value.Text = Charting.Localization2.Translate("general.trading.position.Sell");
                        alert.ConditionGroups[1].Conditions[0].Value.Parse();
                        alert.ConditionGroups[2].Conditions[0].Value.Text = Charting.Localization2.Translate("general.trading.Sell");
                        alert.ConditionGroups[2].Conditions[0].Value.Parse();
                    }

                    // This is set for every built-in alert with a key, including ones that are not
                    // side alerts, so any re-translation leads to a column update.
                    updated = true;
                }
            }

            // When no alert was re-translated, no column update is collected.
            if (updated)
            {
                CollectUpdateColumns();
            }
        }

        /// <summary>
        /// Called when a column's filter editor changes. The column's old conditions are removed
        /// first so they are not left alongside the new ones. FilterUpdated is raised only when
        /// ApplyFilter reports that it found a filter to update.
        /// </summary>
        public void textBoxColumn_FilterUpdated(int columnIndex, List<Condition2> comparers, bool useOrRules)
        {
            RemoveComparersForColumn(columnIndex);
            RefreshComparers(comparers);
            if (ApplyFilter(comparers, useOrRules))
            {
                FilterUpdated?.Invoke(this, comparers, useOrRules);
            }
        }

        /// <summary>
        /// Passes each comparer the comparers on the same column with the same operator but a different value.
        /// </summary>
        private void RefreshComparers(List<Condition2> comparers)
        {
            // A null list means there is nothing to link.
            if (comparers == null)
            {
                return;
            }

            // Each column condition gets the others that share its column and operator but have a
            // different text. For example, Equal "Buy" and Equal "Sell" on column 3 each receive
            // the other. Identical texts, the condition itself and conditions that are not column
            // conditions are left out.
            foreach (Condition2 comparer in comparers)
            {
                (comparer as ColumnCondition)?.SetConflictingConditions(comparers.Where((Condition2 c) => (!(c is ColumnCondition condition) || condition.ColumnIndex != (comparer as ColumnCondition)?.ColumnIndex || c.OperatorType != comparer.OperatorType) ? false : (c.Value.Text != comparer.Value.Text)).ToList());
            }
        }

        /// <summary>
        /// Removes the conditions on the given column from every user condition group. Conditions
        /// on other columns, and non-column conditions, stay.
        /// </summary>
        private void RemoveComparersForColumn(int columnIndex)
        {
            foreach (ConditionGroup item in filterGroups.ConditionGroups)
            {
                item.Conditions.RemoveAll((Condition2 c) => c is ColumnCondition condition && condition.ColumnIndex == columnIndex);
            }
        }

        /// <summary>
        /// Updates the main filter; returns false when there is no filter to update.
        /// </summary>
        public bool ApplyFilter(List<Condition2> comparers, bool useOrRules)
        {
            // Returning false here makes textBoxColumn_FilterUpdated skip the FilterUpdated event.
            if (filterGroups == null)
            {
                return false;
            }

            // The filter is disabled first, and each branch below turns it back on only when there
            // is something to filter by.
            filterGroups.Enabled2 = false;
            // When a list is given, it replaces the conditions. The second argument is
            // !useOrRules, so it is true exactly when AND rules are used.
            if (comparers != null)
            {
                filterGroups.SetConditions(comparers, !useOrRules, false);
                filterGroups.Enabled2 = true;
            }
            else if (filterGroups.SystemConditionGroups.Count > 0 || filterGroups.ConditionGroups.Count > 0)
            {
                // With a null list, the existing groups are kept and the filter is re-enabled only
                // if system or user groups exist. Otherwise it stays off.
                filterGroups.Enabled2 = true;
            }

            // Alerts are re-evaluated, and true is returned even when the filter ended up
            // disabled.
            RefreshAlerts();
            return true;
        }

        /// <summary>
        /// Raised with the same condition list and OR flag that were just applied successfully.
        /// </summary>
        public event Action<QuickTable, List<Condition2>, bool> FilterUpdated;

        /// <summary>
        /// Builds the data a column's filter editor shows, shaped by the column's ValuesMode. A
        /// Checklist column gets a value-to-checked map. A range column gets its bounds keyed by
        /// operator. Any other mode gets null.
        /// </summary>
        public Hashtable textBoxColumn_ValuesNeeded(int columnIndex, bool skipNotVisibleRows = true)
        {
            QuickTableColumn column = columns[columnIndex];
            Hashtable hashtable = new Hashtable();
            // Visible values are gathered before the mode is checked, even for modes that end up
            // returning null. skipNotVisibleRows decides whether hidden rows add values.
            Hashtable visibleValues = GetVisibleValues(skipNotVisibleRows);

            switch (column.ValuesMode)
            {
                default:
                    return null;

                // Returns an empty table when this column has no value table or there is no
                // filter. Keys come from another Hashtable, so Add cannot meet a duplicate key.
                case AccountSelection.ValuesNeededMode.Checklist:
                    if (visibleValues[columnIndex] is Hashtable columnValues && filterGroups != null)
                    {
                        List<string> filterList = filterGroups.GetConditionValues(columnIndex);
                        // visibleValues is locked while this column's values are read.
                        lock (visibleValues)
                        {
                            foreach (DictionaryEntry dictionaryEntry in columnValues)
                            {
                                // The match is made on the lower-cased key text. For example, the
                                // value "Buy" is checked when the filter values contain "buy".
                                if (filterList.Contains(dictionaryEntry.Key.ToString().ToLower()))
                                {
                                    hashtable.Add(dictionaryEntry.Key, true);
                                }
                                else
                                {
                                    hashtable.Add(dictionaryEntry.Key, false);
                                }
                            }
                        }
                    }

                    break;

                // Only GreaterOrEqual and LessOrEqual conditions on this column are read, and each
                // is stored as raw text under its operator. If a bound appears twice, the later
                // condition overwrites the earlier one.
                case AccountSelection.ValuesNeededMode.NumericRange:
                    foreach (ColumnCondition condition in filterGroups.GetAllConditions())
                    {
                        if (condition.ColumnIndex == columnIndex)
                        {
                            if (condition.OperatorType == ConditionOperator.GreaterOrEqual)
                            {
                                hashtable[ConditionOperator.GreaterOrEqual] = condition.Value.Text;
                            }
                            else if (condition.OperatorType == ConditionOperator.LessOrEqual)
                            {
                                hashtable[ConditionOperator.LessOrEqual] = condition.Value.Text;
                            }
                        }
                    }

                    break;

                // A date range is read the same way as a numeric range, with its bounds kept as
                // unparsed text.
                case AccountSelection.ValuesNeededMode.DateRange:
                    foreach (ColumnCondition condition2 in filterGroups.GetAllConditions())
                    {
                        if (condition2.ColumnIndex == columnIndex)
                        {
                            if (condition2.OperatorType == ConditionOperator.GreaterOrEqual)
                            {
                                hashtable[ConditionOperator.GreaterOrEqual] = condition2.Value.Text;
                            }
                            else if (condition2.OperatorType == ConditionOperator.LessOrEqual)
                            {
                                hashtable[ConditionOperator.LessOrEqual] = condition2.Value.Text;
                            }
                        }
                    }

                    break;
            }

            return hashtable;
        }

        /// <summary>
        /// Opens the alert panel for this column, passing an empty string as the first argument.
        /// </summary>
        public void textBoxColumn_ShowFilterManagerNeeded(object column)
        {
            ActivateAlertPanel("", column);
        }

        /// <summary>
        /// Drops every row and returns the table to an empty state scrolled to the top. Any edit in
        /// progress is ended first, before its row is detached.
        /// </summary>
        public void ResetRows()
        {
            // A new dictionary is assigned here rather than clearing the existing one.
            rowsByItemId = new Dictionary<string, TableRow>();
            cachedRows.Clear();
            if (IsEditing)
            {
                EndEdit(false);
            }

            // isResetting stays true while rows are detached.
            isResetting = true;
            // Any exception from Detach ends the loop and is ignored, so the rest of the reset
            // still runs.
            try
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i].Detach();
                }
            }
            catch
            {
            }

            // The filter model's cache is cleared so results from the removed rows are not reused.
            if (filterModel != null)
            {
                filterModel.ClearCache();
            }

            rows.Clear();
            scrollOffset = 0;
            visibleRows.Clear();
            cachedRows.Clear();
            isResetting = false;
            tableView.NeedsRedraw = true;
            // The table is marked dirty and for redraw, and all row references kept for editing
            // and for the last row are dropped so none point at a detached row.
            isDirty = true;
            editingRow = null;
            lastRow = null;
            lastRowIndex = 0;
        }

        /// <summary>
        /// Clears the selection and requests a redraw. Unlike SelectItem, this does not raise the
        /// selection-changed event.
        /// </summary>
        public void ClearSelectedItems()
        {
            selectedItemIds.Clear();
            tableView.NeedsRedraw = true;
        }

        /// <summary>
        /// Adds a row's item id to the selection once. Null rows and rows without an item are
        /// ignored, and the event fires only when the id is new.
        /// </summary>
        public void SelectItem(TableRow row)
        {
            if (row == null || row.Item == null)
            {
                return;
            }

            if (!selectedItemIds.Contains(row.Item.ItemId))
            {
                selectedItemIds.Add(row.Item.ItemId);
                RaiseSelectionChanged();
            }
        }

        /// <summary>
        /// Raised only on the scrollDirection -1 path of ScrollToRow. The argument is true when
        /// scrolling up to a row above the current offset, and a handler can set Cancel to stop the
        /// scroll.
        /// </summary>
        public event BeforeScrollingRowHandler BeforeScrollingRow;

        /// <summary>
        /// Scrolls so that a row shows within the visible window. The row's position is counted
        /// among rows that are both Visible and PassesFilter.
        /// </summary>
        public void ScrollToRow(TableRow row)
        {
            if (row == null)
            {
                return;
            }

            // No scroll happens when the row is already in cachedRows and is not the last row.
            if (rows.IndexOf(row) != rows.Count - 1 && cachedRows.Contains(row))
            {
                return;
            }

            int targetIndex = -1;
            GroupRow groupRow = null;
            int visibleCount = 0;
            // Counts the qualifying rows up to and including the target and remembers the last
            // GroupRow seen. If the row is not in rows, all qualifying rows are counted.
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i] is GroupRow)
                {
                    groupRow = (GroupRow)rows[i];
                }

                if (rows[i].Visible && rows[i].PassesFilter)
                {
                    visibleCount++;
                }

                if (rows[i] == row)
                {
                    break;
                }
            }

            // The position is zero-based. For example, with rows A (visible), B (hidden) and C
            // (the target, visible), the count is 2 and targetIndex is 1.
            targetIndex = visibleCount - 1;

            if (scrollDirection == -1)
            {
                // When the target is above the window, it becomes the first shown row. With no
                // handler args stays null, so the scroll goes ahead.
                if (targetIndex < scrollOffset)
                {
                    BeforeScrollingRowEventArgs args = null;
                    if (BeforeScrollingRow != null)
                    {
                        BeforeScrollingRow(this, args = new BeforeScrollingRowEventArgs(true));
                    }

                    if (args == null || !args.Cancel)
                    {
                        int offset = targetIndex;
                        if (ClampScrollPosition(ref offset))
                        {
                            scrollOffset = offset;
                            tableView.NeedsRedraw = true;
                        }
                    }
                }
                else
                {
                    // This branch runs whenever the target is at or below the offset, even when
                    // the row is already in view.
                    BeforeScrollingRowEventArgs args2 = null;
                    if (BeforeScrollingRow != null)
                    {
                        BeforeScrollingRow(this, args2 = new BeforeScrollingRowEventArgs(false));
                    }

                    if (args2 == null || !args2.Cancel)
                    {
                        // Puts the target at the bottom of the window. For example, with target 20
                        // and visibleRowCount 10, the offset is 11, or 12 when a header row exists
                        // and the table is not top-aligned. The offset is applied only when
                        // ClampScrollPosition returns true.
                        int offset = targetIndex - visibleRowCount + (!isTopAligned && hasHeaderRow ? 2 : 1);
                        if (ClampScrollPosition(ref offset))
                        {
                            scrollOffset = offset;
                            tableView.NeedsRedraw = true;
                        }
                    }
                }
            }
            else
            {
                int position = targetIndex;
                if (position < scrollOffset)
                {
                    if (ClampScrollPosition(ref position))
                    {
                        scrollOffset = position;
                        tableView.NeedsRedraw = true;
                    }
                }
                else
                {
                    // newOffset works out to position minus visibleRowCount. With target 20 and 10
                    // rows, position becomes 21 and the offset becomes 11, the same as the
                    // top-aligned case above.
                    position++;
                    int newOffset = scrollOffset + (position - scrollOffset - visibleRowCount);
                    if (ClampScrollPosition(ref newOffset))
                    {
                        scrollOffset = newOffset;
                        tableView.NeedsRedraw = true;
                    }
                }

                // Only this path expands the last GroupRow found before the target, if it is
                // collapsed.
                if (groupRow != null && !groupRow.IsExpanded)
                {
                    groupRow.ToggleExpand();
                    tableView.NeedsRedraw = true;
                }
            }
        }

        /// <summary>
        /// Returns the items of selected rows that still exist in rowsByItemId and are Visible, in
        /// selection order. Ids without a row are skipped, and PassesFilter is not checked.
        /// </summary>
        public ArrayList SelectedRows
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                for (int i = 0; i < selectedItemIds.Count; i++)
                {
                    TableRow value = null;
                    if (rowsByItemId.TryGetValue(selectedItemIds[i], out value) && value.Visible)
                    {
                        arrayList.Add(value.Item);
                    }
                }

                return arrayList;
            }
        }

        /// <summary>
        /// Works like SelectedRows but returns the TableRow objects instead of their items.
        /// </summary>
        public List<TableRow> SelectedTableRows
        {
            get
            {
                List<TableRow> list = new List<TableRow>();
                for (int i = 0; i < selectedItemIds.Count; i++)
                {
                    TableRow value = null;
                    if (rowsByItemId.TryGetValue(selectedItemIds[i], out value) && value.Visible)
                    {
                        list.Add(value);
                    }
                }

                return list;
            }
        }
    }
}
