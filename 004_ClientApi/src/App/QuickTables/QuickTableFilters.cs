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
        private static bool HasFilterType(ITableColumn column, string filterType)
        {
            // Filter values are built for this one column only, keyed by the same column key used
            // below.
            Dictionary<string, object> filters;
            if (!BuildFilterValues(new List<ITableColumn> { column })
                    .TryGetValue(column.__n8c2cc966e5ffdbe1030be265, out filters))
            {
                // Columns that are not filterable never get an entry, so they report no filter
                // types at all.
                return false;
            }

            // The match is exact and case-sensitive against the display names built in
            // BuildFilterValues.
            return filters.Keys.Any(k => k == filterType);
        }

        /// <summary>
        /// Filter
        /// </summary>
        /// <param name="column"></param>
        /// <param name="filterType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static bool TryApplyFilter(ITableColumn column, string filterType, string value)
        {
            // Unknown filter types are rejected here, before anything is queued on the UI thread.
            if (!HasFilterType(column, filterType))
            {
                return false;
            }

            // BeginInvoke queues the change and returns at once, so true means the filter was
            // queued, not that it has been applied.
            __nace610bb5dc23c8bbc321a66.__n0e1ac0ad42e8f125e79ef725.__na239418d5dd4a3fb608c686e()
                .BeginInvoke(new Action(() =>
                {
                    column.ProcessCommand(
                        QuickTableFilterExecutorCommand.ApplyDefaultFilter, new object[] { column, filterType, value });
                }));
            return true;
        }

        /// <summary>
        /// Get the filter values of the filterable columns
        /// </summary>
        /// <param name="columns"></param>
        internal static Dictionary<string, Dictionary<string, object>> BuildFilterValues(List<ITableColumn> columns)
        {
            var ret = new Dictionary<string, Dictionary<string, object>>();
            // Only columns passing this check get an entry in the result.
            foreach (var column in columns.Where(c => c.__n93e329e6b1551a67a4b9d9f0()))
            {
                // A second column with the same key makes Add below throw.
                var hKey = column.__n8c2cc966e5ffdbe1030be265;
                var val = new Dictionary<string, object>();
                // Column kinds not listed here still get an entry, but with no filter types in it.
                switch (column.__n709927b2f8e2b29392a341d4)
                {
                    case __n0ead150e3e23c56e268780c2.__n9ef6f47056f530e9a3bb3b60.Text:
                        // Text columns take their keys and values straight from the returned
                        // entries; every key must be a string or the cast throws.
                        val = column.__nda20c210b6551d3be16fa04a().textBoxColumn_ValuesNeeded(column.__nda20c210b6551d3be16fa04a().columns.IndexOf(column), false).Cast<DictionaryEntry>().ToDictionary(kvp => (string)kvp.Key, kvp => kvp.Value);
                        break;

                    case __n0ead150e3e23c56e268780c2.__n9ef6f47056f530e9a3bb3b60.Number:
                        // Number columns expose two entries, less and more, whose keys are
                        // localized texts, so callers must use the current UI language.
                        var valDrawer = column.__nda20c210b6551d3be16fa04a().textBoxColumn_ValuesNeeded(column.__n965c2b43261bf7745340f865(), true);
                        // A bound that is not set shows as an empty string instead of being left
                        // out.
                        val.Add(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.filterMenu.less"), valDrawer.ContainsKey(__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.LessThan) ? valDrawer[__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.LessThan] : "");
                        val.Add(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.filterMenu.more"), valDrawer.ContainsKey(__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.GreaterThan) ? valDrawer[__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.GreaterThan] : "");
                        break;

                    case __n0ead150e3e23c56e268780c2.__n9ef6f47056f530e9a3bb3b60.Date:
                        // Date columns reuse the less-than and greater-than slots as before and
                        // after.
                        var valPeriod = column.__nda20c210b6551d3be16fa04a().textBoxColumn_ValuesNeeded(column.__n965c2b43261bf7745340f865(), true);
                        val.Add(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.filterMenu.before"), valPeriod.ContainsKey(__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.LessThan) ? valPeriod[__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.LessThan] : "");
                        val.Add(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.filterMenu.after"), valPeriod.ContainsKey(__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.GreaterThan) ? valPeriod[__n3008c09e64ffbb286ccb09ac.__ndd5687fdaff5cc9ab9209182.GreaterThan] : "");
                        break;
                }
                // The inner dictionary is added even when it is empty.
                ret.Add(hKey, val);
            }
            return ret;
        }

        /// <summary>
        /// Reset filter conditions
        /// </summary>
        /// <param name="table"></param>
        internal static void ClickResetToDefault(IQuickTable table)
        {
            // The menu item is found by its localized text; if none matches, PerformClick is
            // called on null and throws on the UI thread, not in the caller.
            __nace610bb5dc23c8bbc321a66.__n0e1ac0ad42e8f125e79ef725.__na239418d5dd4a3fb608c686e()
                .BeginInvoke(new Action(() =>
                {
                    ((ToolStrip)table.__nc6a2939769822e202a6dac21).Items.Cast<ToolStripItem>()
                    .FirstOrDefault(i => i.Text == __ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("panel.menu.resetToDefault")).PerformClick();
                }));
        }
    }
}
