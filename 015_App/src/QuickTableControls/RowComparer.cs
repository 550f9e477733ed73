/*
 * Orders table rows in three stages: first by group, then by the sort column, then by ItemId. The
 * constructor copies the table's sort and group settings once, so a later change to them needs a
 * new comparer. Group rows are placed by their key among the data rows and ahead of rows with the
 * same key. Data rows are ordered by group text, then by the sort column's typed value or the
 * column's own comparer, and any remaining tie falls to an ordinal ItemId comparison.
 */
using System;
using com.TalnoNor.Trading.util;

namespace QuickTableControls
{
    public partial class RowComparer
    {
        public RowComparer(QuickTable table)
        {
            _sortColumn = table.SortColumnIndex;
            _sortAscending = table.SortAscending;
            // SortColumnIndex2 serves as the group column, and -1 means no grouping.
            _groupColumn = table.SortColumnIndex2;
            _groupAscending = table.GroupAscending;
            // Integer group values get zero-padded text in GetGroupText so that string order
            // follows numeric order.
            _groupByInt = _groupColumn != -1 && table.ColumnDataTypes[_groupColumn] == QuickTableComparingType.Int;
            if (_sortColumn != -1)
                _sortType = table.ColumnDataTypes[_sortColumn];
            // A column with an order of its own (SortCustom) compares its rows itself.
            if (_sortColumn != -1 && table.tableColumns != null && _sortColumn < table.tableColumns.Count)
                _customSort = table.tableColumns[_sortColumn]?.SortCustom;
        }

        private readonly System.Collections.Generic.IComparer<TableRow> _customSort;

        public int Compare(TableRow x, TableRow y)
        {
            double result = 0d;
            GroupRow groupX = x as GroupRow;
            GroupRow groupY = y as GroupRow;
            if (groupX != null || groupY != null)
            {
                // With no group column, a group row compares equal to every row, and the sort
                // leaves its place to the algorithm.
                if (_groupColumn == -1)
                    return 0;
                // A group row uses its GroupKey, falling back to GroupName. A data row uses its
                // group cell text, so a header and its own rows share the same key.
                string keyX = groupX != null ? groupX.GroupKey ?? groupX.GroupName : GetGroupText(x);
                string keyY = groupY != null ? groupY.GroupKey ?? groupY.GroupName : GetGroupText(y);
                result = string.Compare(keyX, keyY);
                // On equal keys the group row goes first. Descending order only flips a nonzero
                // result, so the header stays above its rows in both directions.
                if (result == 0d)
                {
                    if (groupX != null && groupY == null)
                        result = -1d;
                    else if (groupX == null && groupY != null)
                        result = 1d;
                }
                else if (!_groupAscending)
                {
                    result *= -1d;
                }
                return (int)result;
            }

            if (_groupColumn != -1)
            {
                // Data rows in different groups are ordered by group text before the sort column
                // is looked at.
                result = string.Compare(GetGroupText(x), GetGroupText(y));
                if (result != 0d)
                {
                    if (!_groupAscending)
                        result *= -1d;
                    return (int)result;
                }
            }

            if (_sortColumn != -1)
            {
                QuickTableCell cellX = x._cells[_sortColumn, true];
                QuickTableCell cellY = y._cells[_sortColumn, true];
                // Casts below unbox, so each cell Value must hold exactly the boxed type its
                // column declares or an InvalidCastException is thrown; types not listed leave 0
                // and fall through to the ItemId tie-break.
                if (_customSort != null)
                    result = _customSort.Compare(x, y);
                else
                switch (_sortType)
                {
                    case QuickTableComparingType.String:
                        result = string.Compare(cellX.Text, cellY.Text);
                        break;
                    case QuickTableComparingType.Double:
                        result = ((double)cellX.Value).CompareTo((double)cellY.Value);
                        break;
                    case QuickTableComparingType.AbsDouble:
                        result = Math.Abs((double)cellX.Value).CompareTo(Math.Abs((double)cellY.Value));
                        break;
                    case QuickTableComparingType.Int:
                        result = ((int)cellX.Value).CompareTo((int)cellY.Value);
                        break;
                    case QuickTableComparingType.Long:
                        result = ((long)cellX.Value).CompareTo((long)cellY.Value);
                        break;
                    case QuickTableComparingType.DateTime:
                        result = DateTime.Compare((DateTime)cellX.Value, (DateTime)cellY.Value);
                        break;
                }
                // Clamping to -1, 0 or 1 makes negation and the int cast exact. For example, a
                // custom comparer returning 7 gives 1, and descending order turns it into -1.
                if (result > 0d)
                    result = 1d;
                else if (result < 0d)
                    result = -1d;
                if (!_sortAscending)
                    result *= -1d;
            }

            // The ordinal ItemId comparison makes the order total, so equal-valued rows keep the
            // same relative order between sorts. Group rows return earlier and never reach this
            // step.
            if (result == 0d)
                result = string.CompareOrdinal(x._item.ItemId, y._item.ItemId);
            return (int)result;
        }

        private string GetGroupText(TableRow row)
        {
            QuickTableCell cell = row._cells[_groupColumn, true];
            if (_groupByInt)
                return ((int)cell.Value).ToString("D8");
            // Non-integer groups prefer the tooltip text, then the display value, then the plain
            // text.
            return cell.TooltipText ?? cell.DisplayValue ?? cell.Text;
        }
    }
}
