using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Util;
using com.TalnoNor.Transport;
using com.TalnoNor.Traffic;
using com.TalnoNor.Wire;
using com.TalnoNor.Preferences;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Contracts;
using HotKeys;

namespace NetTrader
{
    public class ItemColumnProvider : ItemBase, IQuickTableItem, IDisposable
    {
        private const int IdColumn = 0;
        /// <summary>
        /// Holds one entry, left at the enum's default value, so every column reports the same
        /// comparing type and only index 0 is valid.
        /// </summary>
        private static readonly QuickTableComparingType[] comparingTypes = new QuickTableComparingType[1];
        private readonly string itemId;
        private readonly vi item;
        private readonly List<IItemListener> listeners = new List<IItemListener>();
        /// <summary>
        /// The single column fixes ColumnCount at 1, so GetColumnParams and GetDataType accept only
        /// index 0 and throw IndexOutOfRangeException for any other.
        /// </summary>
        private static readonly ColumnParams[] columnParams = new ColumnParams[1]
        {
            new ColumnParams("", 30, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.LEFT, true)
        };

        /// <summary>
        /// Returns the data type of a column.
        /// </summary>
        /// <param name="columnIndex"></param>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return comparingTypes[columnIndex];
        }

        public string ItemId => itemId;

        /// <summary>
        /// Returns the number of data columns in this item.
        /// </summary>
        /// <returns>
        /// columns
        /// </returns>
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            // Keeps each listener at most once; adding the same listener again has no effect.
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public void removeItemListener(IItemListener listener)
        {
            // Removing a listener that was never added leaves the list unchanged.
            if (listeners.Contains(listener)) listeners.Remove(listener);
        }

        /// <summary>
        /// Returns the desired displayable column content and value.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value"></param>
        public string getColumnLabel(int column, out object value)
        {
            // The label is the value's own text, so column 0 shows item.Id as a string.
            value = getValue(column);
            return value.ToString();
        }

        /// <summary>
        /// Returns the value in a specific column.
        /// </summary>
        /// <param name="column"></param>
        public object getValue(int column)
        {
            switch (column)
            {
                case IdColumn:
                    return item.Id;
                default:
                    // Unknown columns give an empty string rather than throwing, so getColumnLabel
                    // returns "" for them.
                    return "";
            }
        }

        /// <summary>
        /// Returns the descriptive column parameters.
        /// </summary>
        /// <param name="i"></param>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        public void Dispose()
        {
        }
    }
}
