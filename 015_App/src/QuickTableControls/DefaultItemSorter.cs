using System;
using System.Collections.Generic;

namespace QuickTableControls
{
    /// <summary>
    /// A table's row order by the rows' item ids: numerically when both ids are numbers (the counter ids rows get as
    /// their items are made, so the order they were added), else ordinally. A table sorts with it in place of its
    /// column comparer when it is the table's ItemSorter (the time-zone list, whose column sorting is off).
    /// </summary>
    public class DefaultItemSorter : IComparer<TableRow>
    {
        public int Compare(TableRow x, TableRow y)
        {
            string idX = x?._item?.ItemId;
            string idY = y?._item?.ItemId;
            long numberX, numberY;
            if (long.TryParse(idX, out numberX) && long.TryParse(idY, out numberY))
            {
                return numberX.CompareTo(numberY);
            }
            return string.CompareOrdinal(idX, idY);
        }
    }
}
