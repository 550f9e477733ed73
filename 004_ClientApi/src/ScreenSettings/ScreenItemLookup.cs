/*
 * Finds the quick tables on a screen and reads the items stored in their row tags. GetRowItems
 * takes SettingItems from the first table only. GetAdvancedTables groups visible, enabled named
 * rows per table, together with the form's title and Guid. ContainsItem walks those groups by item
 * name and selects the matching row on the UI thread.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ClientApi.Parameters;
using TableRows;
using SettingRows;
using NamedItems;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuickTables2;
using TableLookup;

namespace ScreenSettings
{
    internal static class ScreenItemLookup
    {
        /// <summary>
        /// Returns the Setting of each row whose tag is a SettingRow with a non-null Setting, and
        /// skips every other row. With no table on the screen, it returns an empty list.
        /// </summary>
        public static List<SettingItem> GetRowItems(IScreen screen)
        {
            List<IQuickTable> tables = ControlFinder.FindControls<IQuickTable, IScreen>(screen);

            List<SettingItem> result = new List<SettingItem>();
            if (tables.Count == 0)
                return result;

            foreach (var row in tables[0].GetRows())
            {
                SettingRow row0 = row.Tag as SettingRow;
                if (row0 == null)
                    continue;

                SettingItem row1 = row0.Setting;
                if (row1 == null)
                    continue;

                result.Add(row1);
            }

            return result;
        }

        /// <summary>
        /// Возвращаемый список - все динамические таблицы (их родители) на данном экране и 
        /// все строки родители на данном экране таблиц - содержащих их 
        /// </summary>
        /// <param name="screen">Текущий экран</param>
        public static List<ScreenTableItems> GetAdvancedTables(IScreen screen)
        {
            List<ScreenTableItems> result = new List<ScreenTableItems>();

            List<IQuickTable> tables = ControlFinder.FindControls<IQuickTable, AdvancedForm>(screen);

            // With no screen or no table, the result is an empty list rather than null.
            if (screen == null || tables.Count == 0)
                return result;

            foreach (var dynamicRow1 in tables)
            {
                List<INamedItem> itemList = new List<INamedItem>();
                foreach (var row in dynamicRow1.GetRows())
                {
                    // Hidden or disabled rows are left out, so ContainsItem cannot find their
                    // items by name.
                    if (row.Visible && row.Enabled)
                    {
                        INamedItem row0 = row.Tag as INamedItem;
                        if (row0 == null || result == null)
                            continue;

                        itemList.Add(row0);
                    }
                }

                // Tables with no usable rows add no group, so every returned group has at least
                // one item.
                if (itemList.Count > 0)
                {
                    // The screen is cast to Form for its title and to AdvancedForm for its Guid,
                    // so this step needs a screen that is both.
                    result.Add(new ScreenTableItems(((Form)screen).Text, ((AdvancedForm)screen).Guid, dynamicRow1, itemList));
                }
            }

            return result;
        }

        /// <summary>
        /// Besides answering yes or no, this selects the matched row. It compares each header name
        /// exactly with itemName, then uses the same index i into Items, which assumes the two
        /// lists line up.
        /// </summary>
        internal static bool ContainsItem(IScreen screen
                                , string itemName)
        {
            List<ScreenTableItems> objectList = GetAdvancedTables(screen);

            if (objectList == null)
                return false;

            foreach (ScreenTableItems item in objectList)
            {
                for (int i = 0; i < item.Header.ItemNames.Count; i++)
                {
                    if (item.Header.ItemNames[i] != itemName)
                        continue;

                    // A failed selection does not end the search; later names and groups are still
                    // tried.
                    if (SelectTableItem(item.Table, item.Items[i]))
                        return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Wraps the selection in BeginUpdate/EndUpdate, and the finally block always ends the
        /// update. When called from another thread, it runs the selection on the table's thread
        /// through Invoke. Any exception, including a failed cast of the table to Control or of the
        /// item to TableRowBase, gives false.
        /// </summary>
        private static bool SelectTableItem(IQuickTable table, INamedItem item)
        {
            try
            {
                Action select = () => { table.BeginUpdate(); try { table.SelectRow(((TableRowBase)item).Name); } finally { table.EndUpdate(); } };
                if (((Control)table).InvokeRequired)
                    ((Control)table).Invoke(select);
                else
                    select();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

    }
}
