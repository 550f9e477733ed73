/*
 * Models one row of a four-column most-traded table on top of MostTradedData. getValue returns
 * symbol, trade count, change percentage and last price by index, getColumnLabel shows each
 * value's plain ToString, and GetDataType reads a static array that runs parallel to the static
 * columns. GetCurrentInstrument resolves the row's instrument through the connection's instrument
 * cache by tradable id and route id. A static counter gives every row an id.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System;

namespace App.MostTraded
{
    using AppContext = global::Charting.AppContext;
    using TableItemBase = Accounts.TableItemBase;
    // ColumnParams(key, width, alignment, ..., kind, ...): these rows name the alignment ColumnKind and the kind ColumnAlignment.
    using ColumnKind = AccountSelection.ColumnAlignment;
    using ColumnAlignment = AccountSelection.ColumnAlignment2;
    /// <summary>
    /// Represents a model item for the most traded instruments table
    /// </summary>
    internal class MostTradedTableItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Shared by all rows and never reset here.
        /// </summary>
        private static Int32 itemCounter = 0;
        private static QuickTableComparingType[] comparingTypes;
        private static ColumnParams[] columns;

        /// <summary>
        /// Set once in the constructor.
        /// </summary>
        private string itemId;
        /// <summary>
        /// Source of every value. GetCurrentInstrument returns null when it is null.
        /// </summary>
        private MostTradedData tradedData;

        public String ItemId { get { return itemId; } private set { itemId = value; } }

        public MostTradedTableItem(SessionSettings sessionSettings, MostTradedData mostTradedData) : base(sessionSettings)
        {
            // Postfix increment: the row keeps the old value, so the first row is "0" and the
            // counter moves on to 1.
            var id = itemCounter++;
            ItemId = id.ToString();

            tradedData = mostTradedData;
        }

        static MostTradedTableItem()
        {

            // Entry i is the sort type of column i. Trades sorts as Long, and change and last sort
            // as Double.
            comparingTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.String,
                QuickTableComparingType.Long,
                QuickTableComparingType.Double,
                QuickTableComparingType.Double
            };

            // The first argument is each column's key. The order must match comparingTypes and
            // getValue.
            columns = new ColumnParams[]
            {
                new ColumnParams("AdditionalProperty.Instrument",
                                 105,
                                 ColumnKind.LEFT,
                                 false,
                                 true,
                                 true,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true),

                new ColumnParams("AdditionalProperty.Trades",
                                 105,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 true,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true),

                new ColumnParams("AdditionalProperty.ChangePR",
                                 105,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 true,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true),

                new ColumnParams("AdditionalProperty.Last",
                                 105,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 true,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true),
            };
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Returns the shared static entry. An index outside 0 to 3 throws.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        /// <summary>
        /// Indexes past the array fall back to String instead of throwing.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < comparingTypes.Length)
            {
                return comparingTypes[columnIndex];
            }

            return QuickTableComparingType.String;
        }

        public override Instrument GetCurrentInstrument()
        {
            if (tradedData == null)
            {
                return null;
            }

            // The cache is cast to Resources.IInstrumentCache to reach the non-fixed lookup. If
            // the cache does not implement that interface, the cast throws InvalidCastException.
            return ((Resources.IInstrumentCache)AppContext.GetInstance().Connection.GetInstrumentsCache()).GetNonFixedInstrumentByTradableIdRouteId(tradedData.GetTradableId(), tradedData.GetRouteId());
        }

        /// <summary>
        /// Unknown indexes give an empty string, so their label is empty as well.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return tradedData.GetSymbol();
                case 1:
                    return tradedData.GetTrades();
                case 2:
                    return tradedData.GetChangePercent();
                case 3:
                    return tradedData.GetLast();
                default:
                    return string.Empty;
            }
        }

        public String getColumnLabel(int column, out Object value)
        {
            value = getValue(column);
            // A null symbol also shows as an empty string.
            return value?.ToString() ?? string.Empty;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }
    }
}
