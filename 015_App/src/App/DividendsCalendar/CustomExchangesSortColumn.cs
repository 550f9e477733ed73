using System;
using System.Collections.Generic;
using QuickTableControls;

namespace App.DividendsCalendar
{
    /// <summary>
    /// The order of the calendar's exchange list (its name column): the exchanges by name, ignoring case, and the
    /// rows without a name (no exchange) after them.
    /// </summary>
    public class CustomExchangesSortColumn : IComparer<TableRow>
    {
        private const int NameColumn = 1;

        public int Compare(TableRow x, TableRow y)
        {
            string nameX = NameOf(x);
            string nameY = NameOf(y);
            bool emptyX = string.IsNullOrEmpty(nameX);
            bool emptyY = string.IsNullOrEmpty(nameY);
            if (emptyX || emptyY)
            {
                return emptyX == emptyY ? 0 : (emptyX ? 1 : -1);
            }
            return string.Compare(nameX, nameY, StringComparison.CurrentCultureIgnoreCase);
        }

        private static string NameOf(TableRow row)
        {
            QuickTableCell cell = row?.Cells?[NameColumn, true];
            if (cell == null)
            {
                return null;
            }
            return !string.IsNullOrEmpty(cell.Text) ? cell.Text : cell.Value?.ToString();
        }
    }
}
