using Accounts;
using AccountSelection;
using System;
using Position = OrderTypes.Position2;

namespace App.MutualClosing
{
    /// <summary>
    /// Row element that displays a position on the "MutualClosing" grid.
    /// </summary>
    public class PositionRow : TableItemBase, ITableItem2.ITableItem, IDisposable
    {
        #region Constants
        /// <summary>
        /// Column indexes of "MutualClosing" grid.
        /// </summary>
        private enum ColumnIdx
        {
            /// <summary>
            /// Column order here must match the order of columnParams, because getValue casts the
            /// column index straight to this enum.
            /// </summary>
            Position,
            Side,
            Quantity
        }

        /// <summary>
        /// Column params of "MutualClosing" grid.
        /// </summary>
        private static readonly ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("panel.MutualClosing.Position", 80, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
            new ColumnParams("panel.MutualClosing.Side", 80, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Text, true),
            new ColumnParams("panel.MutualClosing.Quantity", 80, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Numeric, true)
        };
        #endregion

        #region Fields
        /// <summary>
        /// Instance counter.
        /// </summary>
        private static int instanceCounter = 0;

        /// <summary>
        /// Position shown in this row.
        /// </summary>
        private OrderTypes.Position2 position;

        /// <summary>
        /// Item id of mutual closing row element.
        /// </summary>
        private string itemId;
        #endregion

        #region Properties
        /// <summary>
        /// Get or set Position.
        /// </summary>
        public OrderTypes.Position2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Get item id.
        /// </summary>
        public string ItemId
        {
            get { return itemId; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes new instance of PositionRow.
        /// </summary>
        /// <param name="position">Position to be used</param>
        public PositionRow(OrderTypes.Position2 position)
            : base(global::Charting.AppContext.Instance.GetSettings())
        {
            // Each new row takes the next counter value as its id, so the first row built gets "1"
            // and the next "2". Ids are never reused when rows are disposed.
            instanceCounter++;
            Position = position;
            itemId = instanceCounter.ToString();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Get column count.
        /// </summary>
        /// <returns>Number of columns</returns>
        public int ColumnCount()
        {
            // The column count comes from the array length, so a new column needs both a
            // columnParams entry and a matching enum value.
            return columnParams.Length;
        }

        /// <summary>
        /// Add item listener (not applicable).
        /// </summary>
        /// <param name="listener">Listener object</param>
        public void addItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Remove item listener (not applicable).
        /// </summary>
        /// <param name="listener">Listener object</param>
        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Get value.
        /// </summary>
        /// <param name="column">Column index</param>
        /// <returns>Value corresponding to position and column</returns>
        public object getValue(int column)
        {
            // Without a position every column yields null, which getColumnLabel shows as an empty
            // string.
            if (Position == null)
                return null;

            switch ((ColumnIdx)column)
            {
                case ColumnIdx.Position:
                    // These casts assume the position is a TradePosition; any other IPosition
                    // implementation throws InvalidCastException here.
                    return Position.PositionId;

                case ColumnIdx.Side:
                    return Position.GetDescription(false, true, null);

                // When lots are off, quantity is converted to units with the instrument's lot
                // size, e.g. 2 lots with a lot size of 1000 give 2000 units.
                case ColumnIdx.Quantity:
                    if (position == null)
                        return 0.0;
                    else if (!SessionSettings.IsQuantityInLots)
                        return position.GetQuantity() * position.GetInstrument().LotSize;
                    else
                        return position.GetQuantity();

                // An index outside the enum gives an empty cell rather than an error.
                default:
                    return "";
            }
        }

        /// <summary>
        /// See interface documentation.
        /// </summary>
        /// <param name="column">Column index</param>
        /// <param name="o">Column content object</param>
        /// <returns>Column content as a string</returns>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (column == (int)ColumnIdx.Quantity)
            {
                o = getValue(column);

                if (o == null)
                    return "";

                // The (double) unboxing requires getValue to return a boxed double for the
                // quantity column.
                if (position != null)
                    return global::Trading.Orders.LotLimits.FormatVolume(position.Instrument, (double)o, SessionSettings.IsQuantityInLots, position.ProductCategory);
                else if (SessionSettings.IsQuantityInLots)
                    return ((double)o).ToString();
                else
                    return ((double)o).ToString("N0");
            }
            else
            {
                // Columns other than quantity show a null value as blank and anything else through
                // ToString.
                if (o == null)
                    return "";
                else
                    return o.ToString();
            }
        }

        /// <summary>
        /// See interface documentation.
        /// </summary>
        /// <param name="i">Column index</param>
        /// <returns>Column parameters</returns>
        public ColumnParams GetColumnParams(int i)
        {
            // The index is not range-checked; values outside 0..2 throw IndexOutOfRangeException.
            return columnParams[i];
        }
        #endregion
    }
}
