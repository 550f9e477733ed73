/*
 * Orders afd items by DisplayIndex, breaking ties with a culture-sensitive comparison of
 * HeaderText.
 */
using Entities;
using System;

namespace GridColumns
{
    public class ColumnComparer
    {
        public int Compare(afd x, afd y)
        {
            var res = x.DisplayIndex - y.DisplayIndex;
            if (res == 0)
            {
                // A null HeaderText sorts before any non-null text.
                res = String.Compare(x.HeaderText, y.HeaderText);
            }
            return res;
        }
    }

}
