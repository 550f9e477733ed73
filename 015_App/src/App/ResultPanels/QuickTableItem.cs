using System;
using AccountsPanel;
using Contracts;
using HotKeys;
namespace App.ResultPanels
{
    internal class QuickTableItem : ItemBase, IQuickTableItem
    {
        private static int idCounter;
        private static ColumnParams[] columnParams;
        internal SynolioData rowData;
        private readonly int itemId;

        /// <summary>
        /// Gets the item id.
        /// </summary>
        /// <value>The item id.</value>
        public string ItemId
        {
            // Returns the id taken from the shared counter when this item was created, so each
            // item keeps its own id.
            get { return itemId.ToString(); }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickTableItem"/> class.
        /// </summary>
        public QuickTableItem()
            : base(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickTableItem"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public QuickTableItem(SynolioData data)
            : base(null)
        {
            // Only the constructor that takes data increments the counter; model items made with
            // the parameterless constructor do not.
            itemId = ++idCounter;
            rowData = data;
        }

        static QuickTableItem()
        {
            // The order of the columns matters: index 0 is the symbol and index 1 the change, and
            // both the panel and getValue depend on these indexes.
            columnParams = new ColumnParams[]
            {
                new ColumnParams("panel.synolio.changeTable.Symbol", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Text, true),
                new ColumnParams("Change", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.Default, true)
            };
        }

        #region ITableModelItem
        /// <summary>
        /// Returns the number of columns in the model.
        /// </summary>
        /// <returns>the number of columns</returns>
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// Adds the item listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void addItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Removes the item listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0: return rowData.Symbol;
                    // The change is boxed as an object, and null is returned when it is missing,
                    // so the column stays empty.
                    case 1: return rowData.ChangePercent.HasValue ? (object)rowData.ChangePercent.Value : null;
                    default: return "";
                }
            }
            catch (Exception)
            {
                // Any failure, for example a model item whose rowData is null, yields an empty
                // string instead of an exception.
                return "";
            }

        }

        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 1:
                    if (rowData != null && rowData.ChangePercent.HasValue)
                    {
                        // Shows one decimal followed by a percent sign, for example 2.345 becomes
                        // "2.3%" under the current culture.
                        return string.Format("{0:F1}%", rowData.ChangePercent.Value);
                    }
                    break;
            }

            // Null values, such as a missing change, are shown as an empty string.
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Gets the column parameters.
        /// </summary>
        /// <param name="i">The model column.</param>
        /// <returns></returns>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }
        #endregion
    }
}
