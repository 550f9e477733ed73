using System.Collections.Generic;
using System.Linq;
using Charting3;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace Positions
{
    /// <summary>
    /// The depth table's reads of the book, under the names it calls them by: a book entry (QuoteItem) with
    /// its quote and the running totals the table writes on it (cumulative volume = its ExtraSize, the
    /// volume-weighted average price = its ExtraPrice), the sides' entries read with the table's flags,
    /// the aggregation by the table's view, the instrument's day bars and last prices, the route's market
    /// makers and the cancel of the table's orders.
    /// </summary>
    public static class Level2PanelBook
    {
        extension(QuoteItem entry)
        {
            public void SetCumulativeVolume(double volume) { entry.ExtraSize = volume; }

            public double GetCumulativeVolume() => entry.ExtraSize;
        }

        extension(QuoteCacheBase side)
        {
            /// <summary>The side's entries in book order, read with the table's flags.</summary>
            public List<QuoteItem> GetEntries(Level2Events flags) => side.GetSortedItems(ToGridFlags(flags));

            /// <summary>Every entry of the side, unsorted.</summary>
            public List<QuoteItem> GetAllEntries() => side.GetItems();

            /// <summary>The entries aggregated by the table's view: one row a price level, else each entry as it is.</summary>
            public static List<QuoteItem> Aggregate(List<QuoteItem> items, Parties.AggregationMethod view, bool roundPrice,
                global::Trading.Orders.IInstrument instrument, double maxBidPrice, int numberOfLevels)
            {
                AxisSide method = view == Parties.AggregationMethod.ByPriceLevel ? AxisSide.AggregateSameLevel : AxisSide.Unaggregated;
                return QuoteCacheBase.Aggregate(items, method, roundPrice, instrument, maxBidPrice, numberOfLevels);
            }
        }

        /// <summary>
        /// The table's flags as the book and its comparer take them: a route with sorted market data
        /// orders equal prices by their market-data order id; separated sources compare neither the
        /// size (Reset) nor the time (New) of equal prices.
        /// </summary>
        public static GridFlags ToGridFlags(Level2Events flags)
        {
            GridFlags result = GridFlags.None;
            if ((flags & Level2Events.Sorted) != 0)
                result |= GridFlags.NeedExploreRecoveryOrder;
            if ((flags & Level2Events.Reset) != 0)
                result |= GridFlags.IgnoreSizeDiff;
            if ((flags & Level2Events.New) != 0)
                result |= GridFlags.IgnoreTimeDiff;
            return result;
        }

        extension(global::Trading.Orders.InstrumentQuoteState3 state)
        {
            /// <summary>The instrument's day bars as its quote state builds them.</summary>
            public List<InstrumentDayBarMessage> GetAll() => state.BuildDayBars();
        }

        extension(DataCache2 cache)
        {
            /// <summary>The connection's quote book (its quote cache; null for another quote controller).</summary>
            public QuoteCache GetLevel2Book() => cache.ReturnQuoteCache();

            /// <summary>The market makers of the instrument's route (its brokers); null when the route lists none.</summary>
            public com.TalnoNor.Trading.cache.SeriesCacheEntry GetMarketMakers(global::Trading.Orders.IInstrument instrument) => cache.GetSeriesEntry(instrument);
        }

        extension(QuoteCache book)
        {
            /// <summary>The instrument's last prices message (open, high, low, close ...), null when none came.</summary>
            public InstrumentPricesMessage GetPrices(InstrumentDescription description) => description == null ? null : book.GetInstrumentPrices(description);
        }

        extension(IOrderBook orders)
        {
            /// <summary>
            /// Cancels the orders of these ids through the order executor of the connection whose order book
            /// this is; false when no connection holds it.
            /// </summary>
            public bool CancelOrders(List<string> ids, Connections.ResultCallback callback, List<global::Charting.NotifyingFlag> cancelObjects,
                com.TalnoNor.Trading.util.PlacedFrom placedFrom)
            {
                var manager = TradeApplication.Instance?.TradeManager;
                DataCache2 cache = manager?.DataCaches?.FirstOrDefault(c => c != null && ReferenceEquals(c.OpenOrdersCache, orders));
                var executor = cache?.ConnectionManager;
                return executor != null && global::OrderEntry.OrderEntryExtensions.CancelOrders(executor, ids, callback, cancelObjects, placedFrom);
            }
        }
    }

    /// <summary>
    /// A row of the depth table for one working order (the level info of its order): a book entry with no
    /// quote that sorts among the quotes at its price (the book comparer reads it as a scalper order).
    /// </summary>
    public class OrderBookEntry : ScalperOrder
    {
        public OrderBookEntry(Scalper.PriceLevelInfo level)
            : base(new LevelGroup
            {
                Price = level != null ? level.Price : 0d,
                Bids = level?.Orders != null ? new List<OrderTypes.ProtectiveOrder>(level.Orders) : new List<OrderTypes.ProtectiveOrder>()
            })
        {
            Level = level;
        }

        public Scalper.PriceLevelInfo Level { get; }
    }

    /// <summary>The depth table's order of a side's entries: the book's comparer, bids from the highest price, asks from the lowest.</summary>
    public class BookEntryComparer : IComparer<QuoteItem>
    {
        private readonly QuoteItemComparer comparer;

        public BookEntryComparer(bool isBid, Level2Events flags)
        {
            comparer = new QuoteItemComparer(isBid, Level2PanelBook.ToGridFlags(flags));
        }

        public int Compare(QuoteItem x, QuoteItem y) => comparer.Compare(x, y);
    }
}
