using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System;

namespace App.MarketConsensus
{
    using AppContext = global::Charting.AppContext;
    using TableItemBase = Accounts.TableItemBase;
    // ColumnParams(key, width, alignment, ..., kind, ...): these rows name the alignment ColumnKind and the kind ColumnAlignment.
    using ColumnKind = AccountSelection.ColumnAlignment;
    using ColumnAlignment = AccountSelection.ColumnAlignment2;
    /// <summary>
    /// Model of Market Consensus Data. Represents a single instance of the <see cref="MarketConsensusData"/> data model.
    /// </summary>
    public class MarketConsensusTopItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// A counter incremented upon construction of a <see cref="MarketConsensusTopItem"/>. Safe-guard against duplicate ID's.
        /// </summary>
        private static Int32 itemCounter;

        /// <summary>
        /// The comparison types of the columns of this quick table.
        /// </summary>
        private static QuickTableComparingType[] comparingTypes;

        /// <summary>
        /// The column items for this quick table.
        /// </summary>
        private static ColumnParams[] columns;

        /// <summary>
        /// The column items for this quick table when it lists short rows.
        /// </summary>
        private static ColumnParams[] shortColumns;

        private string itemId;
        /// <summary>
        /// Chooses the header label: top long or top short.
        /// </summary>
        private bool isLongItem;

        /// <summary>
        /// May be null when the row is built with the single-argument constructor.
        /// GetCurrentInstrument and getValue handle null, but the cell renderer reads it directly.
        /// </summary>
        internal MarketConsensusData ConsensusData;

        /// <summary>
        /// A unique identifier given to this item.
        /// </summary>
        public String ItemId { get { return itemId; } private set { itemId = value; } }

        static MarketConsensusTopItem()
        {
            itemCounter = 0;

            // The single column is a probability, so it sorts as a number.
            comparingTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.Double
            };

            columns = new ColumnParams[]
            {
                new ColumnParams("",
                                 105,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true)
            };

            shortColumns = new ColumnParams[]
            {
                new ColumnParams("",
                                 105,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true)
            };
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="MarketConsensusTopItem"/> class containing the given market category and market consensus data.
        /// </summary>
        public MarketConsensusTopItem(bool isLong, MarketConsensusData marketConsensusData)
            : base(null)
        {
            var id = itemCounter++;
            ItemId = id.ToString();
            
            isLongItem = isLong;
            ConsensusData = marketConsensusData;
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="MarketConsensusTopItem"/> class containing the given market category.
        /// </summary>
        public MarketConsensusTopItem(bool isLong) : this(isLong, null) { }

        /// <summary>
        /// Returns the number of columns used to paint the quick table.
        /// </summary>
        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// At the given index, returns the column definition for the quick table.
        /// </summary>
        /// <param name="i">The column index.</param>
        public ColumnParams GetColumnParams(int i)
        {
            // ColumnParams is used here as a reference type, so long and short rows each use
            // their own static column and always set the same label on it.
            ColumnParams qtd = isLongItem ? columns[i] : shortColumns[i];
            if (isLongItem)
            {
                qtd.Label = "panel.Algorithm.MarketConsensus.TopLong";
            }
            else
            {
                qtd.Label = "panel.Algorithm.MarketConsensus.TopShort";
            }
            return qtd;
        }

        /// <summary>
        /// Provides the comparison type for a given column, for use when sorting the table.
        /// </summary>
        /// <param name="columnIndex">Index of the column to sort by.</param>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < comparingTypes.Length)
            {
                return comparingTypes[columnIndex];
            }

            return QuickTableComparingType.String;
        }

        /// <summary>
        /// Retrieves the instrument associated with this market category.
        /// </summary>
        public override Instrument GetCurrentInstrument()
        {
            if (ConsensusData == null)
            {
                return null;
            }

            var tradableId = ConsensusData.TradableId;
            // A missing tradable id means there is nothing to look up.
            if (string.IsNullOrEmpty(tradableId))
            {
                return null;
            }

            var instrument = AppContext.GetInstance().Connection.GetInstrumentsCache().GetInstrumentByTradableIdRouteId(ConsensusData.TradableId, ConsensusData.RouteId);
            // If the string-keyed lookup finds nothing, the id is tried again as a number in the
            // extended cache. A non-numeric id skips this step and gives null.
            if (instrument == null && long.TryParse(tradableId, out long tradableLongId))
            {
                instrument = ((Resources.IInstrumentCache)AppContext.GetInstance().Connection.GetInstrumentsCache()).GetNonFixedInstrumentByTradableIdRouteId(tradableLongId, ConsensusData.RouteId);
            }

            return instrument;
        }

        public object getValue(int column)
        {
            switch (column)
            {
                // Missing data shows as NaN, so such rows still sort as numbers.
                case 0: return ConsensusData?.Probability ?? double.NaN;
            }

            // Indexes other than 0 give an empty string, which keeps value non-null for
            // getColumnLabel.
            return string.Empty;
        }

        public String getColumnLabel(int column, out Object value)
        {
            value = getValue(column);
            // getValue never returns null, so calling ToString here cannot throw.
            return value.ToString();
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }
    }
}
