using System;
using System.Collections;
using System.Collections.Generic;

namespace QuickTableControls
{
    /// <summary>
    /// The cells of a table row, one a column. A cell is read from the row's item
    /// (getColumnLabel) when it is refreshed.
    /// </summary>
    public class CellCollection : IEnumerable<QuickTableCell>
    {
        private readonly ITableItem item;
        private QuickTableCell[] cells = new QuickTableCell[0];

        public CellCollection(ITableItem item)
        {
            this.item = item;
        }

        public int Count
        {
            get { return cells.Length; }
        }

        public int ColumnCount
        {
            get { return cells.Length; }
        }

        public QuickTableCell GetCell(int index, bool create)
        {
            return this[index, create];
        }

        /// <summary>The cell of a column; with create, a missing cell is made (and the row grows to the column).</summary>
        public QuickTableCell this[int index, bool create]
        {
            get
            {
                if (index < 0)
                    return null;
                if (index >= cells.Length)
                {
                    if (!create)
                        return null;
                    Resize(index + 1);
                }
                if (cells[index] == null && create)
                    cells[index] = new QuickTableCell();
                return cells[index];
            }
        }

        public QuickTableCell this[int index]
        {
            get { return this[index, true]; }
        }

        public void Resize(int count)
        {
            Array.Resize(ref cells, count);
        }

        public void EnsureCount(int count)
        {
            if (cells.Length < count)
                Resize(count);
        }

        public void SetCell(int index, QuickTableCell cell)
        {
            EnsureCount(index + 1);
            cells[index] = cell;
        }

        public int IndexOf(QuickTableCell cell)
        {
            return Array.IndexOf(cells, cell);
        }

        /// <summary>Reads the text and the value of a column again from the item.</summary>
        public void RefreshCell(int index)
        {
            if (item == null || index >= item.ColumnCount())
                return;
            QuickTableCell cell = this[index, true];
            object value;
            cell.Text = item.getColumnLabel(index, out value);
            cell.Value = value;
        }

        public IEnumerator<QuickTableCell> GetEnumerator()
        {
            return ((IEnumerable<QuickTableCell>)cells).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
