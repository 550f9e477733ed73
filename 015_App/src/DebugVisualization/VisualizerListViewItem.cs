using System;

using AccountSelection;

namespace DebugVisualization
{
    /// <summary>
    /// One row of the debug visualizer's list: an element of the sequence being shown, with its index ("    [2]"), its
    /// value as text (a nested sequence summarized inline) and the value itself, which a double-click on the row opens
    /// in its turn. The third column holds only the row's view icon (the form puts it there).
    /// </summary>
    public class VisualizerListViewItem : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        private static int instanceCounter;
        private static readonly ColumnParams[] columns;
        private readonly string itemId;

        /// <summary>The element's index as shown, e.g. "    [2]".</summary>
        public string VisualIndex;

        /// <summary>The element's value as shown.</summary>
        public string VisualValue;

        /// <summary>The element itself (opened when the row is double-clicked).</summary>
        public object RealValue;

        static VisualizerListViewItem()
        {
            columns = new ColumnParams[]{
                new ColumnParams("Index", 20, ColumnAlignment.Left,
                    false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true),
                new ColumnParams("Value", 110, ColumnAlignment.Left,
                    false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true),
                new ColumnParams("", 20, ColumnAlignment.Left,
                    false, true, false, false, false, 0, 30, ColumnAlignment2.Left, true),
            };
        }

        /// <summary>Each item, the column template among them, takes the next number as its id.</summary>
        public VisualizerListViewItem()
            : base((TradeHistory.SessionSettings)null)
        {
            instanceCounter++;
            itemId = instanceCounter.ToString();
        }

        public string ItemId
        {
            get { return itemId; }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return VisualIndex;
                case 1:
                    return VisualValue;
            }
            return null;
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            return o == null ? "" : o.ToString();
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
    }
}
