/*
 * Reads and changes the filter state of quick table columns. BuildFilterValues turns each enabled
 * column's filter options into a map from column key to option label and current value.
 * HasFilterType uses that map to decide whether a requested filter type exists. TryApplyFilter and
 * ClickResetToDefault queue their work on the main form's UI thread through BeginInvoke, so they
 * return before the change happens.
 */
using com.TalnoNor.Trading.controls;
using QuickTables2;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Linq;
using System.Collections;

namespace App.QuickTables
{
    /// <summary>
    /// Filter helpers for quick table columns.
    /// </summary>
    internal static class QuickTableFilters
    {
        /// <summary>
        /// Check whether the column offers the specified filter type
        /// </summary>
        /// <param name="column"></param>
        /// <param name="filterType"></param>
        /// <returns></returns>
        private static bool HasFilterType(QuickTableControls.QuickTableColumn column, string filterType)
        {
            Dictionary<string, object> filters;
            // Builds the map for this one column only; a disabled column is skipped there, so it
            // yields no entry and the result is false.
            if (!BuildFilterValues(new List<QuickTableControls.QuickTableColumn> { column })
                    .TryGetValue(column.Key, out filters))
            {
                return false;
            }

            // The filter types are the map's keys: the checklist entries for checklist columns, or
            // the two translated range labels for range columns; a column in any other values mode
            // has an empty map, so no type matches.
            return filters.Keys.Any(k => k == filterType);
        }

        /// <summary>
        /// Filter
        /// </summary>
        /// <param name="column"></param>
        /// <param name="filterType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static bool TryApplyFilter(QuickTableControls.QuickTableColumn column, string filterType, string value)
        {
            // The check runs on the calling thread, before anything is queued.
            if (!HasFilterType(column, filterType))
            {
                return false;
            }

            // The filter command is posted to the UI thread, so the column changes later and any
            // failure there is not seen by this method.
            global::Screens.MainForm.Instance
                .BeginInvoke(new Action(() =>
                {
                    column.ProcessCommand(
                        QuickTableFilterExecutorCommand.ApplyDefaultFilter, new object[] { column, filterType, value });
                }));
            // True means the filter was queued, not that it has already been applied.
            return true;
        }

        /// <summary>
        /// Get the filter values of the filterable columns
        /// </summary>
        /// <param name="columns"></param>
        internal static Dictionary<string, Dictionary<string, object>> BuildFilterValues(List<QuickTableControls.QuickTableColumn> columns)
        {
            var ret = new Dictionary<string, Dictionary<string, object>>();
            // Disabled columns get no entry at all; each enabled column gets one, even if its
            // option map stays empty.
            foreach (var column in columns.Where(c => c.Enabled))
            {
                var hKey = column.Key;
                var val = new Dictionary<string, object>();
                switch (column.ValuesMode)
                {
                    case global::AccountSelection.ValuesNeededMode.Checklist:
                        // Checklist mode copies the table's entries into a string-keyed
                        // dictionary; the cast to string expects every key to be a string.
                        val = ((QuickTableControls.QuickTable)column.ParentTable).textBoxColumn_ValuesNeeded(((QuickTableControls.QuickTable)column.ParentTable).columns.IndexOf(column), false).Cast<DictionaryEntry>().ToDictionary(kvp => (string)kvp.Key, kvp => kvp.Value);
                        break;

                    case global::AccountSelection.ValuesNeededMode.NumericRange:
                        var valDrawer = ((QuickTableControls.QuickTable)column.ParentTable).textBoxColumn_ValuesNeeded(column.Index, true);
                        // Range modes add both labels in every case, and a bound that isn't set
                        // becomes an empty string; for example, with only LessOrEqual set to 10
                        // the map holds the "less" label with 10 and the "more" label with "".
                        val.Add(global::Charting.Localization2.Translate("panel.filterMenu.less"), valDrawer.ContainsKey(global::OrderTypes.ComparisonOperator.LessOrEqual) ? valDrawer[global::OrderTypes.ComparisonOperator.LessOrEqual] : "");
                        val.Add(global::Charting.Localization2.Translate("panel.filterMenu.more"), valDrawer.ContainsKey(global::OrderTypes.ComparisonOperator.GreaterOrEqual) ? valDrawer[global::OrderTypes.ComparisonOperator.GreaterOrEqual] : "");
                        break;

                    case global::AccountSelection.ValuesNeededMode.DateRange:
                        var valPeriod = ((QuickTableControls.QuickTable)column.ParentTable).textBoxColumn_ValuesNeeded(column.Index, true);
                        val.Add(global::Charting.Localization2.Translate("panel.filterMenu.before"), valPeriod.ContainsKey(global::OrderTypes.ComparisonOperator.LessOrEqual) ? valPeriod[global::OrderTypes.ComparisonOperator.LessOrEqual] : "");
                        val.Add(global::Charting.Localization2.Translate("panel.filterMenu.after"), valPeriod.ContainsKey(global::OrderTypes.ComparisonOperator.GreaterOrEqual) ? valPeriod[global::OrderTypes.ComparisonOperator.GreaterOrEqual] : "");
                        break;
                }
                // Dictionary.Add throws if two enabled columns share the same Key.
                ret.Add(hKey, val);
            }
            return ret;
        }

        /// <summary>
        /// Reset filter conditions
        /// </summary>
        /// <param name="table"></param>
        internal static void ClickResetToDefault(QuickTableControls.QuickTable table)
        {
            global::Screens.MainForm.Instance
                .BeginInvoke(new Action(() =>
                {
                    // The menu item is found by comparing its displayed text with the translated
                    // reset label, so the match depends on the current localization.
                    table.ColumnsMenu.Items.Cast<ToolStripItem>()
                    .FirstOrDefault(i => i.Text == global::Charting.Localization2.Translate("panel.menu.resetToDefault")).PerformClick();
                }));
        }
    }
}
