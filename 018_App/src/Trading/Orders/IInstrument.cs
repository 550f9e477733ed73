/*
 * The contract for a single tradable instrument as the app sees it. It covers price and offset
 * formatting, tick and point-size math and rounding, and access to the latest quotes. It also
 * covers listener subscriptions, route and session links, derivative expiry and strike data, bond
 * fields, and order-type and time-in-force checks. By inheritance every implementer is also a
 * quote listener, an alert listener and a data-cache owner.
 */
using System;
using System.Collections.Generic;
using App.Alerts;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading;
using TradeHistory;

namespace Trading.Orders
{
    using Session = com.TalnoNor.Trading.cache.Session;
    /// <summary>
    /// IDataCacheOwner already extends IDisposable, so listing IDisposable again adds no member;
    /// there is a single Dispose.
    /// </summary>
    public interface IInstrument:IQuoteListener,App.Alerts.IListenerBase,IDataCacheOwner,IDisposable
    {
        /// <summary>
        /// Builds an InstrumentMessage, the same type UpdateByMessage takes to apply changes.
        /// </summary>
        InstrumentMessage CreateInstrumentMessage();

        CrossRateKey CrossRateKey {get;}

        string Exp1 { get; }

        string Exp2 { get; }

        string AssetName { get; }

        /// <summary>
        /// There are three formatPrice overloads, for int, long and double. Only the double one has
        /// useVariableTickSize, and it defaults to true, so formatPrice(x) with a double uses that
        /// setting.
        /// </summary>
        string formatPrice(int price);

        string formatPrice(long price);

        string formatPrice(double price, bool useVariableTickSize = true);

        string formatPricePrecision(double price);
                

        /// <summary>
        /// The decimal and double overloads take the same two flags, both false by default, so
        /// formatOffset(2m) and formatOffset(2.0) differ only in the type of the tick count.
        /// </summary>
        string formatOffset(decimal ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false);

        string formatOffset(double ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false);

        string FullName { get; }

        /// <summary>
        /// ShortName can be set, while FullName and DisplayName below are read-only.
        /// </summary>
        string ShortName { get; set; }

        string DisplayName { get; }

        bool IsHistorySavingDisabled { get; set; }

        bool IsCommentEnabled { get; set; }

        CrossRateMode CrossRateForPositionsType { get; set; }

        string Description { get; set; }

        string SeriesDescription { get; set; }

        int getInstrumentSuperGroupId();

        InstrumentType getInstrumentType();

        int getInstrumentGroupId();

        string getInstrumentGroupName();

        InstrumentTypeSettings getInstrumentTypeSettings();

        /// <summary>
        /// Precision is read and written through a get and set method pair rather than a property.
        /// </summary>
        int getPrecision();

        void setPrecision(int precision);

        int HistoryType { get; }

        int DefaultChartHistoryType { get; }

        bool isForexSymbol();

        bool isFutureOrOption();

        bool isFutureSymbol();

        bool isOptionSymbol();

        TradingMode TradingMode { get; set; }

        TradingPositionType TradingPositionType { get; set; }

        /// <summary>
        /// LastQuote takes no argument. The overloads below pick a quote by a QuoteValid value or
        /// by an int order type. GetLastValidQuote is the order-type variant that asks for a valid
        /// quote.
        /// </summary>
        Quote1Message LastQuote { get; }

        Quote1Message GetLastQuote(QuoteValid valid);

        Quote1Message GetLastValidQuote(int orderType);

        Quote1Message GetLastQuote(int orderType);

        Level1Calculator Level1 { get; }

        InstrumentQuoteState3 InstrumentDayInfo { get; }

        InstrumentQuoteState2 DataSourceCalculator { get; }

        string locked { get; set; }

        /// <summary>
        /// LotSize is a read-only int, while LotStep is a settable decimal, so the step can be
        /// fractional.
        /// </summary>
        int LotSize { get; }

        decimal LotStep { get; set; }

        /// <summary>
        /// Several sizes come in pairs: a property, and a method of the same stem that takes a
        /// price. The pairs are MinDelta and MinDeltaOption, PointSize and PointSizeOption,
        /// PipsSize and PipsSizeOption, and FuturesTickCoast and FuturesTickCoastOption.
        /// </summary>
        double MinDelta { get; }

        double MinDeltaOption(double price);

        string SourceName { get; set; }

        string SourceDescription { get; set; }

        string InstrumentId { get; }

        /// <summary>
        /// RouteId is read-only, while QuoteRouteId can be set. A quote route id is the key that
        /// IRouteLookup.GetRouteIdsForQuoteRoute takes.
        /// </summary>
        int RouteId { get; }

        int QuoteRouteId { get; set; }

        string TradableId { get; }

        double PointSize { get; }

        double PointSizeOption(double price);

        /// <summary>
        /// RoundFloatPrice and roundPrice both map a double to a double.
        /// RoundPriceToNearestPointSize further down returns a decimal.
        /// </summary>
        double RoundFloatPrice(double price);

        double roundPrice(double price);

        List<int> RoutesSupported { get; }

        List<int> TradableRoutes { get; }

        string ShortSwapInfo { get; set; }
        double SwapBuy { get; set; }

        double SwapSell { get; set; }

        InstrumentLimits.OrderPriceLimits Limits { get; }

        /// <summary>
        /// The lot limits use three different nullable types: decimal for the minimum, int for the
        /// maximum and double for the cash maximum. Null here is a separate state from zero.
        /// </summary>
        decimal? MinimalLot { get; set; }

        int? MaximalLot { get; set; }

        double? MaxLotInCash { get; set; }

        int GroupId {get; set;}

        /// <summary>
        /// Update passes sender and EventArgs. NewQuote and ExchangeSessionNameUpdated are plain
        /// Actions that pass nothing.
        /// </summary>
        event EventHandler Update;

        void UpdateByMessage(InstrumentMessage mess);

        FieldType FieldType { get; }

        Quote1Message FirstQuote { get; }

        string RouteName { get; set; }

        bool InstrumentDayBarMessageUpdateMode { get; set; }

        AccountPositionCache PositionsTotalInfo { get; }

        int DerivativeExpirationTemplate { get; set; }

        string TradingExchange {get; set;}
        
        string MarketDataExchange {get; set;}
        
        int CountryId {get; set;}
        
        DateTime ExpDate {get; set;}
        
        DateTime ExpDateReal {get; set;}
        
        int DeliveryStatus {get; set;}

        DateTime ContractMonthDate {get; set;}
        
        DateTime LastTradeDate {get; set;}

        DateTime SettlementDate {get; set;}

        DateTime NoticeDate {get; set;}
        
        DateTime FirstTradeDate {get; set;}
        
        DateTime AutoCloseDate {get; set;}
        
        string StrikeVersion {get; set;}
        
        double StrikePrice {get; set;}
        
        int PutCall {get; set;}
        
        string formatPriceAnyCultural(double f);
        
        /// <summary>
        /// The event carries no quote, so a handler that needs the quote has to read it from a
        /// member such as LastQuote.
        /// </summary>
        event Action NewQuote;
        
        decimal PipsSize {get;}
        
        decimal PipsSizeOption(double price);
        
        decimal RoundPriceToNearestPointSize(double price);
        
        decimal MinimumPointSize {get;}
        
        /// <summary>
        /// MinimumPointSize is a property, while the pips variant is a method with a flag that
        /// defaults to false.
        /// </summary>
        decimal MinimumPipsSize(bool ignoreFrationalTicks = false);
        
        /// <summary>
        /// CalculatePrice, CalculateOffset and CaclulateTicks share basisPrice and
        /// ignoreFractionalTicks, which defaults to false. The first two take a tick count, and
        /// going by its parameter the third takes an absolute offset instead.
        /// </summary>
        decimal CalculatePrice(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false);
        
        decimal CalculateOffset(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false);
        
        decimal CaclulateTicks(double basisPrice, decimal absoluteOffset, bool ignoreFractionalTicks = false);
        
        SwapType SwapType {get; set;}

        /// <summary>
        /// Typed through the file's alias, so it is com.TalnoNor.Trading.cache.Session.
        /// </summary>
        Session Session { get; }

        int TradingSessionsId { get; }

        List<InstrDateSettings> InstrDateSettingsList { get; }

        int DeliveryMethod { get; set; }

        IInstrument ForwardBaseInstrument { get; set; }

        string ForwardBaseInstrumentID { get; set; }

        /// <summary>
        /// Returns the OrderTypes.ExpiryDate values that GetAllStrikePricesSettings and
        /// GetAllStrikePrices take as their argument.
        /// </summary>
        List<OrderTypes.ExpiryDate> GetAllExpDates();

        List<StrikePriceSettings> GetAllStrikePricesSettings(OrderTypes.ExpiryDate expDateSerieInfo);

        /// <summary>
        /// The strike prices of the instrument's option series of that expiry.
        /// </summary>
        List<decimal> GetAllStrikePrices(OrderTypes.ExpiryDate expDateSerieInfo);

        /// <summary>
        /// InstrType and OriginalInstrType share one enum and are both settable, so the two values
        /// are kept side by side.
        /// </summary>
        InstrumentTypeEnum InstrType { get; set; }

        InstrumentTypeEnum OriginalInstrType { get; set; }

        bool IsCfd { get; set; }

         double FuturesTickCoast { get; set; }

        double FuturesTickCoastOption(double price);
        
        bool HaveContiniousContract { get; set; }

        bool IsContiniousContract { get; set; }

        long ContractID { get; set; }

        CurPriceSource CurPriceSource { get; set; }

        int TradingBalance { get; }

        Dictionary<string, string> AdditionalFields { get; set; }

        /// <summary>
        /// Read-only here. It is changed through SetHideRouteMode, and UpdateHideRouteMode takes no
        /// argument.
        /// </summary>
        bool IsHideRouteMode { get; }

        /// <summary>
        /// Hidden from lists because another route shows the same contract.
        /// </summary>
        bool InvisibleByUpdateHideRouteMode { get; set; }

        void SetHideRouteMode(bool mode);

        void UpdateHideRouteMode();

        bool UseOptionDescription { get; }

        double ContractMultiplier { get; }

        bool AllowUseFractinalTicksForForex { get; }

        bool RouteIsTradable { get; }

        bool UseUnsprededPriceInMarketDepthOE { get; }

        /// <summary>
        /// Marked obsolete with a message pointing to custom instrument lists. The nullable
        /// IndustryCustomListId and SectorCustomListId below hold list ids.
        /// </summary>
        [Obsolete("Use custom instrument list")]
        string InstrumentIndustry { get; set; }

        [Obsolete("Use custom instrument list")]
        string InstrumentSector { get; set; }

        int? IndustryCustomListId { get; set; }

        int? SectorCustomListId { get; set; }
        
        double? ShortPositionInterest { get; }

        double? DailyAvailableForShort { get; }

        DateTime MaturityDate { get; set; }

        /// <summary>
        /// Nullable, so null is a third state beside the two PricingKind values.
        /// </summary>
        PricingKind? PricingType { get; }

        double FaceValue { get; }

        /// <summary>
        /// CouponRate is a read-only float, while YieldRate below is a settable float. FaceValue is
        /// a double.
        /// </summary>
        float CouponRate { get; }

        /// <summary>
        /// Read-only; its type is the CouponCycleKind enum.
        /// </summary>
        CouponCycleKind CouponCycle { get; }

        float YieldRate { get; set; }

        string ISIN { get; set; }

        double AccruedInterest { get; set; }

        DateTime IssueDate { get; set; }

        DaysPerMonthType DaysPerMonth { get; set; }

        DaysPerYearType DaysPerYear { get; set; }

        DateTime CouponDatePrevUTC { get; set; }

        DateTime CouponDateNextUTC { get; set; }

        string Issuer { get; set; }

        string BondType { get; set; }
        
        string BondSubType { get; set; }

        double MarketCap { get; set; }

        List<PretradeRiskInfo> PretradeRiskInfos { get; }

        bool IsAllowCustomSLTPTriggerPrice { get; set; }

        Trading.Fractions.FractionalSetting? FractionalTypes { get; set; }

        Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem> InstrumentAdditionalInfo { get; }

        bool AllExpDateLoaded { get; }

        App.Pricing.StrikeCacheLoader OptionExpDateStrikesData { get; set; }

        bool AllContractsLoaded { get; }

        bool AllowExerciseForItmOption { get; set; }

        string SeriesGroupName { get; set; }

        QuotingType QuotingType { get; set; }

        bool IsCurrencyPriced { get; }

        List<VariableTick> VariableTickList { get; set; }

        ExerciseStyleOption? ExerciseStyle { get; set; }

        /// <summary>
        /// OptionStyleKind includes an unset member with value -1, so the default 0 is not the
        /// unset state.
        /// </summary>
        OptionStyleKind OptionTradingStyle { get; set; }

        Charting3.VolumeHistoryMode VolumeHistoryMode { get; set; }

        int TradeSessionStatusId { get; set; }

        event Action ExchangeSessionNameUpdated;

        string ExchangeSessionName { get; set; }

        /// <summary>
        /// Both checks take plain int codes, the same int kinds that IOrderTicket.OrderType and
        /// TimeInForce hold.
        /// </summary>
        bool IsAllowOrderType(int orderType);

        bool IsAllowTif(int tif);

        FlagMessageBuilder SMFlags { get; set; }

        InstrumentDescription InstrumentDescription { get; }

        OptionTypeEnum OptionType { get; set; }

        bool IsSubscribed();

        /// <summary>
        /// The source defaults to default(SubscriptionSource) and removeOnWorkspaceChange defaults
        /// to true. UnsubscribeListener takes the same listener, flag and source, without the
        /// workspace flag. The quote-request pair below is separate and takes only the listener.
        /// </summary>
        void SubscribeListener(IQuoteListener listener, TradeHistory.SubscriptionFlags flag, SubscriptionSource source = default(SubscriptionSource), bool removeOnWorkspaceChange = true);

        void UnsubscribeListener(IQuoteListener listener, TradeHistory.SubscriptionFlags flag, SubscriptionSource source = default(SubscriptionSource));

        void SubscribeQuoteRequestListener(IQuoteListener listener);
        
        void UnsubscribeQuoteRequestListener(IQuoteListener listener);

        /// <summary>
        /// Nullable bools, so null stays distinct from false for both settings.
        /// </summary>
        bool? SaveQuotesHistory { get; }

        bool? UseSessionPeriodForIntradayChart { get; }

        string LogoAddress { get; }

        double FaceValueMultiplier { get; }

        bool IsAllowOTHTrading { get; }
    }
}
