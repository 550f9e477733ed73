using System;
using System.Collections.Generic;
using Common.Model;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    /// <summary>
    /// Source defaults to Source0 when a caller omits it.
    /// </summary>
    internal delegate void InstrumentResubscribeHandler(InstrumentDescription fullName, int service, App.Alerts.IQuoteListener listener, SubscriptionSource source = SubscriptionSource.Source0);

    /// <summary>
    /// Values are not single bits: 33 = 32|1, 34 = 32|2, 36 = 32|4, sharing bit 32; Flag64 and
    /// Flag16 are single bits.
    /// </summary>
    [Flags]
    public enum SubscriptionFlags
    {
        Flag33 = 33,
        Flag34 = 34,
        Flag36 = 36,
        Flag16 = 16,
        Flag64 = 64,
        /// <summary>
        /// Level-one quotes, the order book (level two) and trades share the quote bit 32.
        /// </summary>
        Quote1 = Flag33,
        Quotes = Flag33,
        Quote2 = Flag34,
        Level2 = Flag34,
        Quote3 = Flag36,
        Trades = Flag36,
        Instrument = Flag16,
        DayBars = Flag64,
        /// <summary>
        /// The quote levels as the quote delays and the entitlements name them (level 1, level 2,
        /// depth) and their aggregated kinds.
        /// </summary>
        VtspHtspFull = Flag33,
        VtspHtspLevel2DepthQuote = Flag36,
        BshServiceAggregated = Flag33,
        Level2Aggregated = Flag34,
        DepthQuoteAggregated = Flag36,
        DayBar = Flag64,
        /// <summary>
        /// What a history type subscribes to: bars of quotes (history type 1 and the bid/ask
        /// kinds) take the level-1 quotes, bars of trades (4) the trades.
        /// </summary>
        TradesHistory = Flag33,
        OrdersHistory = Flag36,
        /// <summary>
        /// The names the panels (015) give the same flags: level-1 quotes, depth, trades (the
        /// time-and-sales log book). The panels' own subscription names are level-1 subscriptions.
        /// </summary>
        Level1 = Flag33,
        Quote = Flag33,
        QUOTE = Flag33,
        newQuote = Flag33,
        UpdateQuote = Flag33,
        Bid = Flag33,
        Ask = Flag33,
        IndexValue = Flag33,
        MarketDepth = Flag34,
        Tick2 = Flag36,
        Tick3 = Flag36,
        Trade = Flag36,
        LogBook = Flag36,
        Default = Flag33,
        OnlyFixed = Flag33,
        SymbolAll = Flag33,
        InstrumentLookup = Flag33,
        NoDescriptionField = Flag33,
        ScrollableComboBox = Flag33,
        HighLowList = Flag33,
        TradingCentral = Flag33,
        OptionChain = Flag33,
        OrderEntry = Flag33,
        OrdersPreview = Flag33,
        AlertsLookup = Flag33,
        Alerts = Flag33,
        AggressorBalance = Flag33,
        AdvancedToolStrip = Flag33,
        DelayedData = Flag33,
        // The aggressor balance's subscription: the trades it counts (Quote3Message, as Trade).
        NoteMessage = Flag36,
        IPOCalendar = Flag33,
        Scalper = Flag33,
        AFPSUB = Flag33
    }

    /// <summary>
    /// Default: the instrument's own quotes; DataSource: those of its data-source instrument.
    /// </summary>
    public enum SubscriptionSource
    {
        Source0 = 0,
        Source1 = 1,
        Default = Source0,
        Void = Source0,
        DataSource = Source1,
        NEW = Source1,
        Request = Source1,
        /// <summary>015's names (QuoteSubscriptionMode): the instrument's own quotes, or (SET) those of the set data source.</summary>
        Low = Source0,
        NoDelay = Source0,
        SET = Source1
    }

    /// <summary>
    /// Bit 8 is skipped; there is no member with value 8.
    /// </summary>
    [Flags]
    internal enum ListenerFlags2
    {
        Flag1 = 1,
        Flag2 = 2,
        Flag4 = 4,
        Flag16 = 16,
        Flag32 = 32,
        Flag64 = 64
    }

    public interface IResubscribable
    {
        void Resubscribe(QuoteCache.SubscribeKind subscribeType, List<InstrumentDescription> customResubscribeList);
    }

    public delegate void OrderEventHandler(DataCache2 sender, OrderTypes.ProtectiveOrder order);

    public delegate void PositionEventHandler(DataCache2 sender, OrderTypes.Position2 position);

    public delegate void AssetEventHandler(DataCache2 sender, com.TalnoNor.Trading.cache.Asset asset);


    /// <summary>
    /// AccessSync is the object to lock on while reading or writing the vector from several
    /// threads.
    /// </summary>
    public interface IDoubleVector
    {
        double this[int index] { get; set; }

        int Length { get; }

        object AccessSync { get; }
    }

    /// <summary>
    /// Named for orders but passes a Position2.
    /// </summary>
    public delegate void OrderUpdateHandler(DataCache2 sender, OrderTypes.Position2 order);

    public delegate void TradeEventHandler(DataCache2 sender, OrderTypes.LogEntry trade);

    public delegate void OrderIdEventHandler(DataCache2 sender, string orderId);

    public delegate void TradeIdEventHandler(DataCache2 sender, string tradeId);

    /// <summary>
    /// Lock AccessSync for the collection; each vector has its own lock as well.
    /// </summary>
    public interface IVectorCollection
    {
        IDoubleVector this[int index] { get; set; }

        int Length { get; }

        object AccessSync { get; }
    }

    public delegate void InstrumentsEventHandler(DataCache2 sender, IInstrument[] instr);

    public delegate void OrderHistoryEventHandler(DataCache2 sender, com.TalnoNor.Trading.cache.OrderHistory orderHistory);

    public delegate void OrderNumberEventHandler(DataCache2 sender, string orderNumber);

    public delegate void AccountsEventHandler(DataCache2 sender, object[] accounts);

    public delegate void InstrumentEventHandler(DataCache2 sender, IInstrument instr);

    public delegate void ReportMessageEventHandler(DataCache2 sender, App.Messages2.DetailMessage reportMessage);

    public delegate void TextMessageEventHandler(DataCache2 sender, com.TalnoNor.Trading.xmlmessage.TextMessage textMessage);

    public delegate void AccountOperationEventHandler(DataCache2 sender, com.TalnoNor.Trading.message.AccountOperationMessage accOperMessage);

    /// <summary>
    /// Returns the intervals synchronously; the token lets a long request be cancelled.
    /// </summary>
    public delegate List<Charting3.BaseInterval> HistoryRequestHandler(Charting3.HistoryRequest historyParams, System.Threading.CancellationToken token);

    public delegate void FundamentalInfoEventHandler(DataCache2 sender, OrderTypes.MarketMessageBase fundamentInfo);

    public delegate void HighLowMessageEventHandler(DataCache2 sender, App.Alerts.HighLowDataMessage highLowMessage);

    public delegate void TopListMessageEventHandler(DataCache2 sender, App.Alerts.TopListMessage topListMessage);
}
