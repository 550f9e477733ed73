/*
 * Presents a weighted basket of loaded instruments (legs) as a single instrument. Create resolves
 * the basket's descriptions into leg objects, derives point size, lot size and display precision
 * from them, and subscribes this object to the legs' feeds for each feed kind the portfolio itself
 * is subscribed to. Leg quotes reach newQuote and newMessage, which match them against the
 * basket's weights and republish level-1 quotes, depth, last trades and weighted day bars under
 * the basket name with quote route -10. Many descriptive members delegate to the first leg, and
 * formatting and rounding go to the most precise leg.
 */
namespace Trading.Orders {
    public partial class PortfolioInstrument : SyntheticBasket, Trading.Orders.IInstrument, App.Alerts.IQuoteListener, App.Alerts.IListenerBase, IDataCacheOwner, System.IDisposable {
        /// <summary>
        /// When true, Create skips registering this portfolio with the multi-cache's
        /// PortfolioLookup; the rest of Create still runs.
        /// </summary>
        public bool SkipSymbolRegistration;
        private readonly OrderTypes.CombinedSession session;
        /// <summary>
        /// Starts at -10, the same value RouteId returns and the Publish methods stamp on the
        /// messages they route; the setter overwrites it with any value.
        /// </summary>
        private int quoteRouteId = -10;
        private string isin = string.Empty;
        private bool isCfd;
        public double futuresTickCost;
        private string instrumentIndustry;
        private string instrumentSector;
        private System.Nullable<int> industryCustomListId;
        private System.Nullable<int> sectorCustomListId;
        private readonly System.Nullable<double> shortPositionInterest;
        private readonly System.Nullable<double> dailyAvailableForShort;
        private InstrumentLimits.OrderPriceLimits limits;
        private System.Nullable<decimal> minimalLot;
        private System.Nullable<int> maximalLot;
        private System.Nullable<double> maxLotInCash;
        private int derivativeExpirationTemplate;
        private int countryId;
        private bool allowCustomSltpTriggerPrice;
        private bool allowExerciseForItmOption;
        /// <summary>
        /// The first resolved leg, or a fallback chosen by Create when no leg resolves. Exp1, Exp2,
        /// the group ids, swaps, history type and many other members read it and return a fixed
        /// default while it is null.
        /// </summary>
        protected Trading.Orders.IInstrument firstInstrument;
        /// <summary>The first leg (its session stands for the whole instrument's).</summary>
        public Trading.Orders.IInstrument BaseInstrument => firstInstrument;
        /// <summary>
        /// The leg with the highest getPrecision value. formatPrice, formatOffset, getPrecision,
        /// roundPrice and RoundFloatPrice delegate to it, so prices show with the finest decimals
        /// any leg needs. When no leg resolves, Create sets it to firstInstrument.
        /// </summary>
        protected Trading.Orders.IInstrument bestPrecisionInstrument;
        /// <summary>
        /// The resolved legs, in basket order. The list is filled only through AddInstrument and
        /// emptied only through RemoveInstrument, so each entry's Update handler is hooked and
        /// unhooked in step. Much of the code that walks it first takes a lock on the list itself.
        /// </summary>
        public System.Collections.Generic.List<Trading.Orders.IInstrument> instruments;
        /// <summary>
        /// Feed kinds mirrored to the legs. For each kind the portfolio is subscribed to,
        /// SubscribeInstruments subscribes this object on every leg, and UnsubscribeInstruments
        /// drops the same kinds again.
        /// </summary>
        private System.Collections.Generic.List<TradeHistory.SubscriptionFlags> subscriptionFlags = new System.Collections.Generic.List<TradeHistory.SubscriptionFlags>(){TradeHistory.SubscriptionFlags.Quote1, TradeHistory.SubscriptionFlags.Level2, TradeHistory.SubscriptionFlags.Trades, TradeHistory.SubscriptionFlags.DayBar};
        /// <summary>
        /// DefaultChartHistoryType passes the first leg's default through only when it is one of
        /// these values; any other value is reported as 1.
        /// </summary>
        private System.Collections.Generic.List<int> supportedChartHistoryTypes = new System.Collections.Generic.List<int>(){1, 1000, 4};
        private com.TalnoNor.Trading.cache.TradingPositionType tradingPositionType;
        /// <summary>
        /// The lot size shared by all legs, or -1 when legs disagree. It is also -1 until Create
        /// has seen at least one leg.
        /// </summary>
        private int lotSize = -1;
        private string tradableId;
        private string sourceName = string.Empty;
        private string sourceDescription = string.Empty;
        private readonly AccountPositionCache positionsTotalInfo = new AccountPositionCache();
        private string assetName;
        private string shortName;
        /// <summary>
        /// The latest level-1 quote accepted by newQuote. LastQuote and all three GetLast* methods
        /// return it whatever argument they get. Rebuild resets it, and so does PublishLevel1Quote
        /// when the basket is empty or some entry did not resolve to a leg.
        /// </summary>
        protected com.TalnoNor.Trading.message.Quote1Message lastQuoteValue;
        /// <summary>
        /// Built over this portfolio in the constructor. PublishLevel1Quote and PublishLastTrade
        /// read bid, ask, sizes and last price from it, and newQuote feeds it the quotes whose
        /// TradableId matches.
        /// </summary>
        protected com.TalnoNor.Trading.cache.Level1Calculator level1Calculator;
        protected InstrumentQuoteState3 instrumentDayInfoHolder;
        protected com.TalnoNor.Trading.message.Quote1Message storedQuote;
        private System.DateTime expDateReal = System.DateTime.MinValue;
        /// <summary>
        /// True by default, so DisplayName shows shortName. SetHideRouteMode(false) switches
        /// DisplayName to the full basket name.
        /// </summary>
        private bool hideRouteMode = true;
        /// <summary>
        /// The smallest tick among the legs, taken over each leg's PointSize and every TickCost in
        /// its variable tick list. It keeps the default 0 until Create runs over at least one leg.
        /// </summary>
        private double pointSize;
        private double tgMarketValue;
        private int uqValue;
        private decimal vambValue;
        private LorbeVik.Cache.Instruments.InstrumentTypeEnum instrType;
        private LorbeVik.Cache.Instruments.InstrumentTypeEnum originalInstrType;
        private System.DateTime expDate;
        private System.DateTime vwDate;
        private int deliveryStatus;
        private System.DateTime contractMonthDate;
        private System.DateTime lastTradeDate;
        private System.DateTime settlementDate;
        private System.DateTime noticeDate;
        private System.DateTime firstTradeDate;
        private System.DateTime autoCloseDate;
        private string strikeVersion;
        private double strikePrice;
        private int putCall;
        private LorbeVik.Cache.Instruments.OptionTypeEnum optionType;
        /// <summary>
        /// The first level-1 quote newQuote accepted. It is written once and Rebuild does not clear
        /// it.
        /// </summary>
        protected com.TalnoNor.Trading.message.Quote1Message firstQuote;
        private bool allExpDateLoaded = true;
        private bool dayBarMessageUpdateMode;
        private long wgValue;
        private string forwardBaseInstrumentId;
        private double bbbmValue;
        private com.TalnoNor.Trading.message.SwapType swapType;
        private string seriesGroupName;
        private bool disposed;
        private System.DateTime maturityDate;
        private System.Nullable<PricingKind> pricingType;
        private double faceValue;
        private float couponRate;
        private CouponCycleKind couponCycle;
        private float yieldRate;
        private double accruedInterest;
        private bool allContractsLoaded = true;
        private System.DateTime issueDate;
        private LorbeVik.Cache.Instruments.DaysPerMonthType daysPerMonth;
        private LorbeVik.Cache.Instruments.DaysPerYearType daysPerYear;
        private string issuer;
        private string bondType;
        private string bondSubType;
        private System.Nullable<global::Trading.Fractions.FractionalSetting> fractionalTypes;
        private App.Pricing.StrikeCacheLoader optionExpDateStrikesData;
        private com.TalnoNor.Trading.cache.QuotingType quotingType;
        private System.Collections.Generic.List<com.TalnoNor.Trading.cache.VariableTick> variableTickList;
        private System.Nullable<com.TalnoNor.Trading.cache.ExerciseStyleOption> exerciseStyle;
        private OptionStyleKind optionTradingStyle;
        private string description;
        private string exchangeSessionName;
        private Charting3.VolumeHistoryMode volumeHistoryMode;
        private int tradeSessionStatusId;
        private FlagMessageBuilder smFlags = new FlagMessageBuilder();
        private string seriesDescription;
        private com.TalnoNor.Trading.cache.DestinationPanel destinationPanel;
        private System.Nullable<bool> saveQuotesHistory;
        private System.Nullable<bool> useSessionPeriodForIntradayChart;
        private string logoAddress;
        private double marketCap;
        private readonly System.Collections.Generic.List<com.TalnoNor.Trading.cache.PretradeRiskInfo> pretradeRiskInfos = new System.Collections.Generic.List<com.TalnoNor.Trading.cache.PretradeRiskInfo>();
        private bool historySavingDisabled;
        private bool commentEnabled;
        private CrossRateMode crossRateForPositionsType;
        private System.DateTime couponDatePrevUtc;
        private System.DateTime couponDateNextUtc;
        /// <summary>
        /// Passes the multi-cache and basket name to the base basket, then builds the helpers that
        /// take this object (level-1 calculator, price limits, day info and combined session) and
        /// an empty leg list. Legs are resolved by Create. shortName starts as the raw name,
        /// without the upper-casing that the ShortName setter applies.
        /// </summary>
        public PortfolioInstrument(TradeHistory.TradingDataManager multiCache, string name) : base(multiCache, name) {
            level1Calculator = new com.TalnoNor.Trading.cache.Level1Calculator(this);
            limits = new InstrumentLimits.OrderPriceLimits(this);
            instrumentDayInfoHolder = new InstrumentQuoteState3(this);
            session = new OrderTypes.CombinedSession(this);
            instruments = new System.Collections.Generic.List<Trading.Orders.IInstrument>();
            shortName = name;
        }
        /// <summary>
        /// Resets the last quote, unsubscribes every feed kind from the current legs and empties
        /// the leg list. Create then rebuilds everything from the basket's current descriptions.
        /// </summary>
        public void Rebuild() {
            lastQuoteValue = null;
            UnsubscribeInstruments(true);
            Clear();
            Create();
        }
        /// <summary>Set when an update of the route-hiding mode made the instrument invisible.</summary>
        public bool InvisibleByUpdateHideRouteMode { get; set; }
        /// <summary>
        /// A portfolio has no data source of its own: its quotes are combined from the legs'
        /// quotes (newQuote), so a data-source quote is not used.
        /// </summary>
        public void NewDataSourceQuote(com.TalnoNor.Trading.message.QuoteMessage message) {
        }
        /// <summary>
        /// A portfolio reports an empty instrument id, a route id of -10 and a trading balance of
        /// 0; these are fixed answers, not stored state.
        /// </summary>
        public string InstrumentId {
            get {
                return "";
            }
        }
        public int RouteId {
            get {
                return -10;
            }
        }
        public int QuoteRouteId {
            get {
                return quoteRouteId;
            }
            set {
                quoteRouteId = value;
            }
        }
        public string ISIN {
            get {
                return isin;
            }
            set {
                isin = value;
            }
        }
        public string TradableId {
            get {
                return tradableId;
            }
            set {
                tradableId = value;
            }
        }
        /// <summary>
        /// Read from the multi-cache on each access, not from FDataCache, which Create points at
        /// the first leg's data cache. The subscription helpers reach the quote controller through
        /// this property.
        /// </summary>
        public TradeHistory.DataCache2 DataCache {
            get {
                return MultiCache.DCache;
            }
        }
        public bool IsCfd {
            get {
                return isCfd;
            }
            set {
                isCfd = value;
            }
        }
        public double FuturesTickCoast {
            get {
                return futuresTickCost;
            }
            set {
                futuresTickCost = value;
            }
        }
        [System.Obsolete("Use custom instrument list")]
        public string InstrumentIndustry {
            get {
                return instrumentIndustry;
            }
            set {
                instrumentIndustry = value;
            }
        }
        [System.Obsolete("Use custom instrument list")]
        public string InstrumentSector {
            get {
                return instrumentSector;
            }
            set {
                instrumentSector = value;
            }
        }
        public System.Nullable<int> IndustryCustomListId {
            get {
                return industryCustomListId;
            }
            set {
                industryCustomListId = value;
            }
        }
        public System.Nullable<int> SectorCustomListId {
            get {
                return sectorCustomListId;
            }
            set {
                sectorCustomListId = value;
            }
        }
        public System.Nullable<double> ShortPositionInterest {
            get {
                return shortPositionInterest;
            }
        }
        public System.Nullable<double> DailyAvailableForShort {
            get {
                return dailyAvailableForShort;
            }
        }
        public InstrumentLimits.OrderPriceLimits Limits {
            get {
                return limits;
            }
        }
        public System.Nullable<decimal> MinimalLot {
            get {
                return minimalLot;
            }
            set {
                minimalLot = value;
            }
        }
        public System.Nullable<int> MaximalLot {
            get {
                return maximalLot;
            }
            set {
                maximalLot = value;
            }
        }
        public System.Nullable<double> MaxLotInCash {
            get {
                return maxLotInCash;
            }
            set {
                maxLotInCash = value;
            }
        }
        public int DerivativeExpirationTemplate {
            get {
                return derivativeExpirationTemplate;
            }
            set {
                derivativeExpirationTemplate = value;
            }
        }
        /// <summary>
        /// Both exchange names are fixed to "Off-exchange", and their setters discard the value.
        /// </summary>
        public string TradingExchange {
            get {
                return "Off-exchange";
            }
            set {
            }
        }
        public string MarketDataExchange {
            get {
                return "Off-exchange";
            }
            set {
            }
        }
        public int CountryId {
            get {
                return countryId;
            }
            set {
                countryId = value;
            }
        }
        public bool IsAllowCustomSLTPTriggerPrice {
            get {
                return allowCustomSltpTriggerPrice;
            }
            set {
                allowCustomSltpTriggerPrice = value;
            }
        }
        public bool AllowExerciseForItmOption {
            get {
                return allowExerciseForItmOption;
            }
            set {
                allowExerciseForItmOption = value;
            }
        }
        /// <summary>
        /// Only stores the flag that DisplayName and IsHideRouteMode read; no refresh or event
        /// follows, and UpdateHideRouteMode has an empty body.
        /// </summary>
        public void SetHideRouteMode(bool mode) {
            hideRouteMode = mode;
        }
        public void UpdateHideRouteMode() {
        }
        /// <summary>
        /// Removes legs from the front until the list is empty, so each one passes through
        /// RemoveInstrument and has its Update handler detached. C# locks are reentrant on the same
        /// thread, so Create can call this while already holding the lock. firstInstrument,
        /// bestPrecisionInstrument, lotSize and pointSize are left as they were.
        /// </summary>
        public virtual void Clear() {
            lock (instruments) {
                while (instruments.Count > 0) {
                    RemoveInstrument(instruments[0]);
                }
            }
        }
        /// <summary>
        /// Resolves one basket description through PortfolioStore. A description that finds no
        /// loaded instrument, or a missing store, is skipped, so the leg list can end up shorter
        /// than the basket. Each added leg's Update event is relayed through OnInstrumentUpdated.
        /// </summary>
        private void AddInstrument(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr) {
            Trading.Orders.IInstrument a = multiCache.PortfolioStore?.FindLoadedInstrument(instrDescr);
            if (a != null) {
                instruments.Add(a);
                a.Update += new System.EventHandler(OnInstrumentUpdated);
            }
        }
        /// <summary>
        /// Instruments not in the list are ignored, so removing the same leg twice detaches its
        /// handler only once.
        /// </summary>
        private void RemoveInstrument(Trading.Orders.IInstrument instr) {
            if (instruments.Contains(instr)) {
                instr.Update -= new System.EventHandler(OnInstrumentUpdated);
                instruments.Remove(instr);
            }
        }
        /// <summary>
        /// Rebuilds the portfolio from its current descriptions in a fixed order. It drops old
        /// subscriptions and legs, resolves new legs, derives the shared values and resubscribes.
        /// It then registers the portfolio, raises the symbol change and publishes level-1 data
        /// with a null source. Any exception inside the try is caught and dropped, so the
        /// instrument-updated notification at the end is raised even when the build stops part way.
        /// </summary>
        public override void Create() {
            try {
                lock (instruments) {
                    UnsubscribeInstruments(true);
                    Clear();
                    // Iterates the basket's description list, which is not the resolved leg list
                    // below.
                    foreach (LorbeVik.Cache.Instruments.InstrumentDescription d in Instruments) {
                        AddInstrument(d);
                    }
                    // With at least one leg, the first leg supplies the data cache and the
                    // starting lot size. The loop then compares every leg, the first one included,
                    // against those values.
                    if (instruments.Count > 0) {
                        firstInstrument = instruments[0];
                        FDataCache = firstInstrument.DataCache;
                        bestPrecisionInstrument = instruments[0];
                        // Any leg whose lot differs sets lotSize to -1. Lots 100 and 100 give 100,
                        // lots 100 and 10 give -1, and a later leg with lot 100 does not restore
                        // the value because 100 no longer equals -1.
                        lotSize = instruments[0].LotSize;
                        pointSize = double.MaxValue;
                        for (int e = 0; e < instruments.Count; e++) {
                            // Only strictly greater precision wins, so on a tie the earlier leg
                            // stays. Legs with 2, 4 and 4 decimals pick the second leg.
                            if (instruments[e].getPrecision() > bestPrecisionInstrument.getPrecision()) {
                                bestPrecisionInstrument = instruments[e];
                            }
                            if (instruments[e].LotSize != lotSize) {
                                lotSize = -1;
                            }
                            // A leg's candidate tick is the smaller of its PointSize and every
                            // TickCost in its variable tick list, and pointSize keeps the smallest
                            // candidate over all legs. Legs with PointSize 0.01 and 0.0001, the
                            // second also listing a TickCost of 0.00005, give 0.00005.
                            double f = instruments[e].PointSize;
                            if (instruments[e].VariableTickList != null && instruments[e].VariableTickList.Count != 0) {
                                for (int g = 0; g < instruments[e].VariableTickList.Count; g++) {
                                    if (instruments[e].VariableTickList[g].TickCost < f) {
                                        f = instruments[e].VariableTickList[g].TickCost;
                                    }
                                }
                            }
                            if (f < pointSize) {
                                pointSize = f;
                            }
                        }
                        // Reached only when every candidate equals double.MaxValue; the seed then
                        // becomes 0 so that it is not left in PointSize.
                        if (pointSize == double.MaxValue) {
                            pointSize = 0d;
                        }
                    } else {
                        // No leg resolved. The first instrument the store knows of is borrowed as
                        // a source for delegated metadata and a data cache. Clear does not reset
                        // firstInstrument, so when the store is empty, a leg kept from an earlier
                        // Create is still used here.
                        if (multiCache != null) {
                            System.Collections.Generic.List<Trading.Orders.IInstrument> h = multiCache.PortfolioStore?.GetAllInstruments() ?? new System.Collections.Generic.List<Trading.Orders.IInstrument>();
                            if (h.Count > 0) {
                                firstInstrument = h[0];
                            }
                            if (firstInstrument != null) {
                                if (firstInstrument.DataCache != null) {
                                    FDataCache = firstInstrument.DataCache;
                                }
                                if (FDataCache == null) {
                                    FDataCache = multiCache.DCache;
                                }
                            }
                        }
                        // As a last resort, a placeholder instrument is built from an empty
                        // InstrumentMessage over FDataCache, so delegated members have an object
                        // to call. Without a data cache, firstInstrument stays null and the
                        // members' null defaults apply.
                        if (firstInstrument == null && FDataCache != null) {
                            firstInstrument = new CachedInstrument(FDataCache.QuoteController, FDataCache, new com.TalnoNor.Trading.message.InstrumentMessage());
                        }
                        bestPrecisionInstrument = firstInstrument;
                    }
                    // Subscribes legs only for the feed kinds the portfolio is already subscribed
                    // to; with no legs it does nothing.
                    SubscribeInstruments();
                }
                // Registration and the publishing below run outside the lock on the leg list.
                if (!SkipSymbolRegistration) {
                    multiCache.PortfolioLookup?.Register(this);
                }
                // Notifies SymbolsChangedEvent listeners and publishes level-1 data; because the
                // source quote is null, the weighted day bars are published as well.
                OnSymbolsChanged();
                PublishLevel1Quote(null);
            } catch {
            }
            // Placed outside the try, so it runs after a normal build and after a caught failure
            // alike. It goes through DataCache, the multi-cache's DCache.
            DataCache.Instruments.RaiseInstrumentUpdated(this);
        }
        /// <summary>
        /// Drops leg subscriptions only for feed kinds the portfolio no longer has, then subscribes
        /// the legs for the kinds it does have. Call it after listeners on the portfolio change so
        /// that the legs follow.
        /// </summary>
        public void ResubscribeInstrument() {
            UnsubscribeInstruments(false);
            SubscribeInstruments();
        }
        /// <summary>
        /// With unsubscribeAll true, every feed kind is removed from every leg. With false, a kind
        /// the portfolio is still subscribed to is left in place. The method returns at once when
        /// the quote controller is missing or not a QuoteCache, and then nothing is removed.
        /// </summary>
        private void UnsubscribeInstruments(bool unsubscribeAll) {
            TradeHistory.QuoteCache a = DataCache != null ? DataCache.QuoteController as TradeHistory.QuoteCache : null;
            if (a == null) {
                return;
            }
            foreach (TradeHistory.SubscriptionFlags c in subscriptionFlags) {
                // Example: with Quote1 still requested on the portfolio and Level2 not, a call
                // with false keeps the legs' Quote1 subscriptions and removes their Level2 ones.
                if (!unsubscribeAll) {
                    if (a.IsSubscribed(InstrumentDescription, c)) {
                        continue;
                    }
                }
                for (int d = 0; d < instruments.Count; d++) {
                    a.UnsubscribeListener(instruments[d]?.InstrumentDescription, this, c, TradeHistory.SubscriptionSource.Default);
                }
            }
        }
        /// <summary>
        /// For each feed kind the portfolio is subscribed to, registers this object as a listener
        /// on every leg's description with the default source. Kinds that nobody requested on the
        /// portfolio are not opened on the legs. Without a QuoteCache controller, nothing happens.
        /// </summary>
        private void SubscribeInstruments() {
            TradeHistory.QuoteCache a = DataCache != null ? DataCache.QuoteController as TradeHistory.QuoteCache : null;
            if (a == null) {
                return;
            }
            foreach (TradeHistory.SubscriptionFlags c in subscriptionFlags) {
                if (a.IsSubscribed(InstrumentDescription, c)) {
                    for (int d = 0; d < instruments.Count; d++) {
                        a.SubscribeListener(instruments[d]?.InstrumentDescription, this, c, TradeHistory.SubscriptionSource.Default);
                    }
                }
            }
        }
        public int TradingBalance {
            get {
                return 0;
            }
        }
        /// <summary>
        /// Snapshots the portfolio's current derived values into a new InstrumentMessage.
        /// RoutesSupported is copied into a fresh list, and precision is narrowed to a byte.
        /// </summary>
        public com.TalnoNor.Trading.message.InstrumentMessage CreateInstrumentMessage() {
            return new com.TalnoNor.Trading.message.InstrumentMessage(){Exp1 = Exp1, Exp2 = Exp2, Descr = Description, RoutesSupported = new System.Collections.Generic.List<int>(RoutesSupported), Name = DisplayName, LotSize = LotSize, TypeId = GroupId, PointSize = PointSize, Precision = (byte)getPrecision(), ShortSwapInfo = ShortSwapInfo, SwapBuy = SwapBuy, SwapSell = SwapSell, TradingMode = TradingMode, TradingPositionType = TradingPositionType, HistoryType = HistoryType, DefaultChartHistoryType = DefaultChartHistoryType, QuotingType = QuotingType};
        }
        public com.TalnoNor.Trading.cache.TradingPositionType TradingPositionType {
            get {
                return tradingPositionType;
            }
            set {
                tradingPositionType = value;
            }
        }
        /// <summary>
        /// Uses the first leg's cross-rate key. Without a first leg, the key is built from Exp1 and
        /// Exp2, which are then the basket name and "USD".
        /// </summary>
        public com.TalnoNor.Trading.cache.CrossRateKey CrossRateKey {
            get {
                return firstInstrument?.CrossRateKey ?? new com.TalnoNor.Trading.cache.CrossRateKey(Exp1, Exp2);
            }
        }
        public string Exp1 {
            get {
                if (firstInstrument == null) {
                    return basketName;
                }
                return firstInstrument.Exp1;
            }
        }
        public string Exp2 {
            get {
                if (firstInstrument == null) {
                    return "USD";
                }
                return firstInstrument.Exp2;
            }
        }
        public string AssetName {
            get {
                return assetName;
            }
            private set {
                assetName = value;
            }
        }
        /// <summary>
        /// All format and rounding calls go to the most precise leg. Before any leg exists,
        /// formatting falls back to 5 decimals and rounding returns the price unchanged.
        /// </summary>
        public string formatPrice(int price) {
            if (bestPrecisionInstrument == null) {
                return CachedInstrument.FormatPriceText(price, 5);
            }
            return bestPrecisionInstrument.formatPrice(price);
        }
        public string formatPrice(long price) {
            if (bestPrecisionInstrument == null) {
                return CachedInstrument.FormatPriceText(price, 5);
            }
            return bestPrecisionInstrument.formatPrice(price);
        }
        public string formatPriceAnyCultural(double price) {
            if (bestPrecisionInstrument == null) {
                return CachedInstrument.FormatPriceText(price, 5);
            }
            return bestPrecisionInstrument.formatPriceAnyCultural(price);
        }
        /// <summary>
        /// The useVariableTickSize argument is not forwarded: the leg is called with false. As a
        /// result, formatPricePrecision produces the same text as this overload.
        /// </summary>
        public string formatPrice(double price, bool useVariableTickSize = true) {
            if (bestPrecisionInstrument == null) {
                return CachedInstrument.FormatPriceOrNA(price, 5);
            }
            return bestPrecisionInstrument.formatPrice(price, false);
        }
        public string formatPricePrecision(double price) {
            return formatPrice(price, true);
        }
        /// <summary>
        /// The leg receives showOffsetInTicks as false whatever the argument. The fallback formats
        /// the tick count with no decimals. The double overload casts to decimal, which throws
        /// OverflowException for NaN, infinity or values outside decimal's range.
        /// </summary>
        public string formatOffset(decimal ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false) {
            if (bestPrecisionInstrument == null) {
                return CachedInstrument.FormatPriceText((double)ticks, 0);
            }
            return bestPrecisionInstrument.formatOffset(ticks, applyToFractionaTicks, false);
        }
        public string formatOffset(double ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false) {
            return formatOffset((decimal)ticks, applyToFractionaTicks, showOffsetInTicks);
        }
        public string FullName {
            get {
                return basketName;
            }
        }
        /// <summary>
        /// The setter upper-cases the value and throws on null. The constructor and Rename store
        /// the name as given, so ShortName is not guaranteed to be upper case.
        /// </summary>
        public string ShortName {
            get {
                return shortName;
            }
            set {
                shortName = value.ToUpper();
            }
        }
        /// <summary>
        /// Picks the short or the full basket name according to hideRouteMode.
        /// </summary>
        public string DisplayName {
            get {
                if (!hideRouteMode) {
                    return basketName;
                }
                return shortName;
            }
        }
        public int getInstrumentSuperGroupId() {
            if (firstInstrument == null) {
                return -1;
            }
            return firstInstrument.getInstrumentSuperGroupId();
        }
        public com.TalnoNor.Trading.cache.InstrumentType getInstrumentType() {
            if (firstInstrument == null) {
                return null;
            }
            return firstInstrument.getInstrumentType();
        }
        public int getInstrumentGroupId() {
            if (firstInstrument == null) {
                return -1;
            }
            return firstInstrument.getInstrumentGroupId();
        }
        public string getInstrumentGroupName() {
            return "";
        }
        public com.TalnoNor.Trading.cache.InstrumentTypeSettings getInstrumentTypeSettings() {
            if (firstInstrument == null) {
                return null;
            }
            return firstInstrument.getInstrumentTypeSettings();
        }
        /// <summary>
        /// 5 decimals matches the formatting fallback, so a portfolio with no legs formats and
        /// reports precision consistently.
        /// </summary>
        public int getPrecision() {
            if (bestPrecisionInstrument == null) {
                return 5;
            }
            return bestPrecisionInstrument.getPrecision();
        }
        public void setPrecision(int precision) {
        }
        public int HistoryType {
            get {
                if (firstInstrument == null) {
                    return 1;
                }
                return firstInstrument.HistoryType;
            }
        }
        /// <summary>
        /// A first leg with default 1000 passes through, while a leg default outside the list, such
        /// as 60, comes back as 1.
        /// </summary>
        public int DefaultChartHistoryType {
            get {
                if (firstInstrument == null || !supportedChartHistoryTypes.Contains(firstInstrument.DefaultChartHistoryType)) {
                    return 1;
                }
                return firstInstrument.DefaultChartHistoryType;
            }
        }
        /// <summary>
        /// Each of these type checks is true when any leg matches and false for an empty list. A
        /// basket mixing a future and a stock therefore reports isFutureSymbol as true.
        /// </summary>
        public bool isForexSymbol() {
            lock (instruments) {
                foreach (Trading.Orders.IInstrument e in instruments) {
                    if (e.isForexSymbol()) {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool isFutureOrOption() {
            lock (instruments) {
                foreach (Trading.Orders.IInstrument e in instruments) {
                    if (e.isFutureOrOption()) {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool isFutureSymbol() {
            lock (instruments) {
                foreach (Trading.Orders.IInstrument e in instruments) {
                    if (e.isFutureSymbol()) {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool isOptionSymbol() {
            lock (instruments) {
                foreach (Trading.Orders.IInstrument e in instruments) {
                    if (e.isOptionSymbol()) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when any leg reports a subscription, independently of the listeners on the
        /// portfolio itself.
        /// </summary>
        public bool IsSubscribed() {
            lock (instruments) {
                foreach (Trading.Orders.IInstrument e in instruments) {
                    if (e.IsSubscribed()) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Listeners attach to the portfolio's own description in the quote controller, not to the
        /// legs. These are the subscriptions that SubscribeInstruments and UnsubscribeInstruments
        /// check through IsSubscribed when deciding which leg feeds to open or drop.
        /// removeOnWorkspaceChange is not used.
        /// </summary>
        public void SubscribeListener(App.Alerts.IQuoteListener listener, TradeHistory.SubscriptionFlags flag, TradeHistory.SubscriptionSource source = default(TradeHistory.SubscriptionSource), bool removeOnWorkspaceChange = true) {
            DataCache?.QuoteController?.SubscribeListener(InstrumentDescription, listener, flag, source);
        }
        public void UnsubscribeListener(App.Alerts.IQuoteListener listener, TradeHistory.SubscriptionFlags flag, TradeHistory.SubscriptionSource source = default(TradeHistory.SubscriptionSource)) {
            DataCache?.QuoteController?.UnsubscribeListener(InstrumentDescription, listener, flag, TradeHistory.SubscriptionSource.Default);
        }
        public void SubscribeQuoteRequestListener(App.Alerts.IQuoteListener listener) {
            DataCache?.QuoteController?.SubscribeListener(InstrumentDescription, listener, TradeHistory.SubscriptionFlags.Quote1);
        }
        public void UnsubscribeQuoteRequestListener(App.Alerts.IQuoteListener listener) {
            DataCache?.QuoteController?.UnsubscribeListener(InstrumentDescription, listener, TradeHistory.SubscriptionFlags.Quote1);
        }
        /// <summary>
        /// Combines leg modes, starting from the first leg's mode. A later leg with mode 0 or
        /// CAMaintenance is returned at once, and a later halted leg turns a FullyOpen start into
        /// TradingHalt. Legs FullyOpen, TradingHalt, FullyOpen give TradingHalt; an empty list
        /// gives FullyClosed. The list is read without the lock, and the setter discards values.
        /// </summary>
        public com.TalnoNor.Trading.cache.TradingMode TradingMode {
            get {
                if (instruments.Count > 0) {
                    com.TalnoNor.Trading.cache.TradingMode a = instruments[0].TradingMode;
                    for (int b = 1; b < instruments.Count; b++) {
                        com.TalnoNor.Trading.cache.TradingMode c = instruments[b].TradingMode;
                        if (c == 0 || c == com.TalnoNor.Trading.cache.TradingMode.CAMaintenance) {
                            return c;
                        }
                        if (a == com.TalnoNor.Trading.cache.TradingMode.FullyOpen && c == com.TalnoNor.Trading.cache.TradingMode.TradingHalt) {
                            a = c;
                        }
                    }
                    return a;
                }
                return com.TalnoNor.Trading.cache.TradingMode.FullyClosed;
            }
            set {
            }
        }
        public com.TalnoNor.Trading.message.Quote1Message LastQuote {
            get {
                return lastQuoteValue;
            }
        }
        public com.TalnoNor.Trading.cache.Level1Calculator Level1 {
            get {
                return level1Calculator;
            }
        }
        public InstrumentQuoteState3 InstrumentDayInfo {
            get {
                return instrumentDayInfoHolder;
            }
        }
        public InstrumentQuoteState2 DataSourceCalculator {
            get {
                return null;
            }
        }
        /// <summary>
        /// All three lookups ignore their argument and return the same stored last quote.
        /// </summary>
        public com.TalnoNor.Trading.message.Quote1Message GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid valid) {
            return lastQuoteValue;
        }
        public com.TalnoNor.Trading.message.Quote1Message GetLastValidQuote(int orderType) {
            return lastQuoteValue;
        }
        public com.TalnoNor.Trading.message.Quote1Message GetLastQuote(int orderType) {
            return lastQuoteValue;
        }
        /// <summary>
        /// Returns the first leg's locked text, or an empty string without one; the setter discards
        /// values.
        /// </summary>
        public string locked {
            get {
                if (firstInstrument == null) {
                    return "";
                }
                return firstInstrument.locked;
            }
            set {
            }
        }
        /// <summary>
        /// -1 when legs disagree or before Create has seen a leg.
        /// </summary>
        public int LotSize {
            get {
                return lotSize;
            }
        }
        /// <summary>
        /// Reading gives the largest step among the legs, or 0 for none. Setting writes the same
        /// step to every leg rather than storing it here.
        /// </summary>
        public decimal LotStep {
            get {
                decimal a = decimal.Zero;
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument e in instruments) {
                        if (e.LotStep > a) {
                            a = e.LotStep;
                        }
                    }
                }
                return a;
            }
            set {
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument d in instruments) {
                        d.LotStep = value;
                    }
                }
            }
        }
        /// <summary>
        /// Smallest MinDelta among the legs, or 1 when there are none. The emptiness check runs
        /// before the lock is taken.
        /// </summary>
        public double MinDelta {
            get {
                if (instruments.Count == 0) {
                    return 1d;
                }
                double a = double.MaxValue;
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument e in instruments) {
                        if (e.MinDelta < a) {
                            a = e.MinDelta;
                        }
                    }
                }
                return a;
            }
        }
        public string SourceName {
            get {
                return sourceName;
            }
            set {
                sourceName = value;
            }
        }
        public string SourceDescription {
            get {
                return sourceDescription;
            }
            set {
                sourceDescription = value;
            }
        }
        /// <summary>
        /// Keeps shortName in step with the basket name before the base rename runs. The value is
        /// stored as given, not upper-cased.
        /// </summary>
        public override void Rename(string name) {
            shortName = name;
            base.Rename(name);
        }
        public double PointSize {
            get {
                return pointSize;
            }
        }
        /// <summary>
        /// Smallest leg value. The decimal.MaxValue seed is mapped back to 0 when there are no
        /// legs.
        /// </summary>
        public decimal MinimumPointSize {
            get {
                decimal a = decimal.MaxValue;
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument e in instruments) {
                        if (e.MinimumPointSize < a) {
                            a = e.MinimumPointSize;
                        }
                    }
                }
                if (a == decimal.MaxValue) {
                    return decimal.Zero;
                }
                return a;
            }
        }
        /// <summary>
        /// Smallest leg value; a leg that wins the comparison is asked twice. An empty list returns
        /// the decimal.MaxValue seed.
        /// </summary>
        public decimal MinimumPipsSize(bool ignoreFrationalTicks = false) {
            decimal a = decimal.MaxValue;
            lock (instruments) {
                foreach (Trading.Orders.IInstrument e in instruments) {
                    if (e.MinimumPipsSize(ignoreFrationalTicks) < a) {
                        a = e.MinimumPipsSize(ignoreFrationalTicks);
                    }
                }
            }
            return a;
        }
        /// <summary>
        /// Rounds to the portfolio-wide PointSize from Create, which is the smallest leg tick, not
        /// to any single leg's grid.
        /// </summary>
        public decimal RoundPriceToNearestPointSize(double price) {
            return com.TalnoNor.Trading.util.Utils.RoundToTick((decimal)price, (decimal)PointSize);
        }
        /// <summary>
        /// Snaps the basis to the tick grid first, then adds whole ticks. With PointSize 0.01, a
        /// basis that rounds to 10.00 and 3 ticks give 10.03. ignoreFractionalTicks is not used.
        /// </summary>
        public decimal CalculatePrice(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false) {
            return RoundPriceToNearestPointSize(basisPrice) + numberOfTicks * (decimal)PointSize;
        }
        /// <summary>
        /// Both conversions ignore the basis price and take the absolute size, so -3 ticks and 3
        /// ticks give the same offset. The work is done in Utils, with this portfolio passed as the
        /// instrument.
        /// </summary>
        public decimal CalculateOffset(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false) {
            return com.TalnoNor.Trading.util.Utils.TicksToAbsolute(this, System.Math.Abs(numberOfTicks), decimal.MinusOne);
        }
        public decimal CaclulateTicks(double basisPrice, decimal absoluteOffset, bool ignoreFractionalTicks = false) {
            return com.TalnoNor.Trading.util.Utils.AbsoluteToTicks(this, System.Math.Abs(absoluteOffset), decimal.MinusOne);
        }
        /// <summary>
        /// Smallest leg pip size. The seed is int.MaxValue as a decimal, and that is what an empty
        /// list returns.
        /// </summary>
        public decimal PipsSize {
            get {
                decimal a = new decimal(int.MaxValue);
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument e in instruments) {
                        if (e.PipsSize < a) {
                            a = e.PipsSize;
                        }
                    }
                }
                return a;
            }
        }
        /// <summary>
        /// Without legs, the price passes through unrounded.
        /// </summary>
        public double roundPrice(double price) {
            if (bestPrecisionInstrument == null) {
                return price;
            }
            return bestPrecisionInstrument.roundPrice(price);
        }
        public double RoundFloatPrice(double price) {
            if (bestPrecisionInstrument == null) {
                return price;
            }
            return bestPrecisionInstrument.RoundFloatPrice(price);
        }
        /// <summary>
        /// Union of all legs' routes in first-seen order, without duplicates: legs with routes 1, 2
        /// and 2, 3 give 1, 2, 3. A new list is built on each read, so changing it does not affect
        /// the legs.
        /// </summary>
        public System.Collections.Generic.List<int> RoutesSupported {
            get {
                System.Collections.Generic.List<int> a = new System.Collections.Generic.List<int>();
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument g in instruments) {
                        foreach (int f in g.RoutesSupported) {
                            if (!a.Contains(f)) {
                                a.Add(f);
                            }
                        }
                    }
                }
                return a;
            }
        }
        /// <summary>
        /// Swap info, swap values and group id come from the first leg, with empty or zero
        /// defaults; their setters discard values.
        /// </summary>
        public string ShortSwapInfo {
            get {
                return firstInstrument?.ShortSwapInfo ?? string.Empty;
            }
            set {
            }
        }
        public double SwapBuy {
            get {
                if (firstInstrument == null) {
                    return 0d;
                }
                return firstInstrument.SwapBuy;
            }
            set {
            }
        }
        public double SwapSell {
            get {
                if (firstInstrument == null) {
                    return 0d;
                }
                return firstInstrument.SwapSell;
            }
            set {
            }
        }
        public int GroupId {
            get {
                if (firstInstrument == null) {
                    return 0;
                }
                return firstInstrument.GroupId;
            }
            set {
            }
        }
        public double TgMarketValue {
            get {
                return tgMarketValue;
            }
            set {
                tgMarketValue = value;
            }
        }
        public int UqValue {
            get {
                return uqValue;
            }
            set {
                uqValue = value;
            }
        }
        public decimal VAMB {
            get {
                return vambValue;
            }
            set {
                vambValue = value;
            }
        }
        public AccountPositionCache PositionsTotalInfo {
            get {
                return positionsTotalInfo;
            }
        }
        /// <summary>
        /// Both getters report PORTFOLIO whatever value was last set.
        /// </summary>
        public LorbeVik.Cache.Instruments.InstrumentTypeEnum InstrType {
            get {
                return LorbeVik.Cache.Instruments.InstrumentTypeEnum.PORTFOLIO;
            }
            set {
                instrType = value;
            }
        }
        public LorbeVik.Cache.Instruments.InstrumentTypeEnum OriginalInstrType {
            get {
                return LorbeVik.Cache.Instruments.InstrumentTypeEnum.PORTFOLIO;
            }
            set {
                originalInstrType = value;
            }
        }
        public System.DateTime ExpDate {
            get {
                return expDate;
            }
            set {
                expDate = value;
            }
        }
        public System.DateTime ExpDateReal {
            get {
                return expDateReal;
            }
            set {
                expDateReal = value;
            }
        }
        public System.DateTime VwDate {
            get {
                return vwDate;
            }
            set {
                vwDate = value;
            }
        }
        public int DeliveryStatus {
            get {
                return deliveryStatus;
            }
            set {
                deliveryStatus = value;
            }
        }
        public System.DateTime ContractMonthDate {
            get {
                return contractMonthDate;
            }
            set {
                contractMonthDate = value;
            }
        }
        public System.DateTime LastTradeDate {
            get {
                return lastTradeDate;
            }
            set {
                lastTradeDate = value;
            }
        }
        public System.DateTime SettlementDate {
            get {
                return settlementDate;
            }
            set {
                settlementDate = value;
            }
        }
        public System.DateTime NoticeDate {
            get {
                return noticeDate;
            }
            set {
                noticeDate = value;
            }
        }
        public System.DateTime FirstTradeDate {
            get {
                return firstTradeDate;
            }
            set {
                firstTradeDate = value;
            }
        }
        public System.DateTime AutoCloseDate {
            get {
                return autoCloseDate;
            }
            set {
                autoCloseDate = value;
            }
        }
        public string StrikeVersion {
            get {
                return strikeVersion;
            }
            set {
                strikeVersion = value;
            }
        }
        public double StrikePrice {
            get {
                return strikePrice;
            }
            set {
                strikePrice = value;
            }
        }
        public int PutCall {
            get {
                return putCall;
            }
            set {
                putCall = value;
            }
        }
        public LorbeVik.Cache.Instruments.OptionTypeEnum OptionType {
            get {
                return optionType;
            }
            set {
                optionType = value;
            }
        }
        /// <summary>
        /// PricingType is nullable, so a null value compares unequal to 0 and gives 1, as does any
        /// non-zero kind. Only a kind equal to 0 uses FaceValue / 100; for example, a face value of
        /// 1000 gives 10.
        /// </summary>
        public double FaceValueMultiplier {
            get {
                if (PricingType != 0) {
                    return 1d;
                }
                return FaceValue / 100d;
            }
        }
        public event System.EventHandler Update;
        /// <summary>
        /// Relays a leg's Update event as this portfolio's own, with the portfolio as sender.
        /// AddInstrument and RemoveInstrument hook and unhook this handler.
        /// </summary>
        protected void OnInstrumentUpdated(object sender, System.EventArgs e) {
            if (Update != null) {
                Update.Invoke(this, e);
            }
        }
        public void UpdateByMessage(com.TalnoNor.Trading.message.InstrumentMessage mess) {
        }
        public com.TalnoNor.Trading.cash.FieldType FieldType {
            get {
                if (firstInstrument == null) {
                    return com.TalnoNor.Trading.cash.FieldType.LastPrice;
                }
                return firstInstrument.FieldType;
            }
        }
        public com.TalnoNor.Trading.message.Quote1Message FirstQuote {
            get {
                return firstQuote;
            }
        }
        public virtual string RouteName {
            get {
                return "";
            }
            set {
            }
        }
        public bool InstrumentDayBarMessageUpdateMode {
            get {
                return dayBarMessageUpdateMode;
            }
            set {
                dayBarMessageUpdateMode = value;
            }
        }
        public long WgValue {
            get {
                return wgValue;
            }
            set {
                wgValue = value;
            }
        }
        public event System.Action NewQuote;
        /// <summary>
        /// Both the best-bid and best-ask sources are the first leg; both are virtual, so a derived
        /// class may choose per side.
        /// </summary>
        public virtual Trading.Orders.IInstrument BestBidInstrument {
            get {
                return firstInstrument;
            }
        }
        public virtual Trading.Orders.IInstrument BestAskInstrument {
            get {
                return firstInstrument;
            }
        }
        /// <summary>
        /// Returns the first leg's own list; without a first leg, a new empty list is returned on
        /// each read.
        /// </summary>
        public System.Collections.Generic.List<int> TradableRoutes {
            get {
                if (firstInstrument == null) {
                    return new System.Collections.Generic.List<int>();
                }
                return firstInstrument.TradableRoutes;
            }
            set {
            }
        }
        /// <summary>
        /// Built once in the constructor over this portfolio rather than over a leg.
        /// </summary>
        public com.TalnoNor.Trading.cache.Session Session {
            get {
                return session;
            }
        }
        /// <summary>
        /// Date settings come from the first leg, or a new empty list without one.
        /// </summary>
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.InstrDateSettings> InstrDateSettingsList {
            get {
                if (firstInstrument == null) {
                    return new System.Collections.Generic.List<com.TalnoNor.Trading.cache.InstrDateSettings>();
                }
                return firstInstrument.InstrDateSettingsList;
            }
        }
        /// <summary>
        /// Delivery method, the continuous-contract flags, the contract id and the trading sessions
        /// id are fixed answers; their setters discard values.
        /// </summary>
        public int DeliveryMethod {
            get {
                return 0;
            }
            set {
            }
        }
        /// <summary>
        /// Taken from the first leg under the lock; null when there are no legs. The setter
        /// discards values.
        /// </summary>
        public Trading.Orders.IInstrument ForwardBaseInstrument {
            get {
                lock (instruments) {
                    if (instruments.Count > 0) {
                        return instruments[0].ForwardBaseInstrument;
                    }
                }
                return null;
            }
            set {
            }
        }
        public string ForwardBaseInstrumentID {
            get {
                return forwardBaseInstrumentId;
            }
            set {
                forwardBaseInstrumentId = value;
            }
        }
        public double BbbmValue {
            get {
                return bbbmValue;
            }
            set {
                bbbmValue = value;
            }
        }
        public com.TalnoNor.Trading.message.SwapType SwapType {
            get {
                return swapType;
            }
            set {
                swapType = value;
            }
        }
        /// <summary>
        /// Expiry dates and strike settings come from the first leg; without one, new empty lists
        /// are returned.
        /// </summary>
        public System.Collections.Generic.List<OrderTypes.ExpiryDate> GetAllExpDates() {
            if (firstInstrument == null) {
                return new System.Collections.Generic.List<OrderTypes.ExpiryDate>();
            }
            return firstInstrument.GetAllExpDates();
        }
        /// <summary>
        /// Projects the first leg's strike settings to their strike prices as decimals.
        /// </summary>
        public System.Collections.Generic.List<decimal> GetAllStrikePrices(OrderTypes.ExpiryDate expDateSerieInfo) {
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(GetAllStrikePricesSettings(expDateSerieInfo), s => (decimal)s.StrikePrice));
        }
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.StrikePriceSettings> GetAllStrikePricesSettings(OrderTypes.ExpiryDate expDateSerieInfo) {
            if (firstInstrument == null) {
                return new System.Collections.Generic.List<com.TalnoNor.Trading.cache.StrikePriceSettings>();
            }
            return firstInstrument.GetAllStrikePricesSettings(expDateSerieInfo);
        }
        public bool HaveContiniousContract {
            get {
                return false;
            }
            set {
            }
        }
        public bool IsContiniousContract {
            get {
                return false;
            }
            set {
            }
        }
        public string SeriesGroupName {
            get {
                return seriesGroupName;
            }
            set {
                seriesGroupName = value;
            }
        }
        public com.TalnoNor.Trading.cache.CurPriceSource CurPriceSource {
            get {
                return com.TalnoNor.Trading.cache.CurPriceSource.Level1;
            }
            set {
            }
        }
        public int TradingSessionsId {
            get {
                return -1;
            }
        }
        /// <summary>
        /// The *Option variants ignore the price and return the portfolio-wide value.
        /// </summary>
        public double PointSizeOption(double price) {
            return PointSize;
        }
        public decimal PipsSizeOption(double price) {
            return PipsSize;
        }
        public double MinDeltaOption(double price) {
            return MinDelta;
        }
        public double FuturesTickCoastOption(double price) {
            return FuturesTickCoast;
        }
        /// <summary>
        /// AdditionalFields is null, while InstrumentAdditionalInfo returns a new empty dictionary
        /// on each read, so callers must null-check the former.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> AdditionalFields {
            get {
                return null;
            }
            set {
            }
        }
        public bool IsHideRouteMode {
            get {
                return hideRouteMode;
            }
        }
        /// <summary>
        /// Every message goes to newMessage first, which may republish portfolio data from a leg
        /// quote. Only afterwards is it checked against this object's TradableId. A null id or a
        /// mismatch stops here, and a match updates the level-1 calculator, the day info and the
        /// stored quotes.
        /// </summary>
        public virtual void newQuote(com.TalnoNor.Trading.message.QuoteMessage message) {
            newMessage(this, message);
            if (message.TradableId == null) {
                return;
            }
            if (message.TradableId != TradableId) {
                return;
            }
            if (level1Calculator != null) {
                level1Calculator.NewQuote(message);
            }
            if (instrumentDayInfoHolder != null) {
                instrumentDayInfoHolder.Update(message);
            }
            // Only level-1 messages change the stored quotes: firstQuote is written once, and
            // lastQuoteValue on every match.
            com.TalnoNor.Trading.message.Quote1Message e = message as com.TalnoNor.Trading.message.Quote1Message;
            if (e != null) {
                if (firstQuote == null) {
                    firstQuote = e;
                }
                lastQuoteValue = e;
            }
        }
        /// <summary>
        /// Guarded by the disposed flag, so a second call does nothing. It disposes the level-1
        /// calculator, removes this object from the store when that store is an
        /// InstrumentLookupAggregator, and drops the multi-cache reference. It then unsubscribes
        /// and detaches every leg before letting the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposed) {
                return;
            }
            if (level1Calculator != null) {
                level1Calculator.Dispose();
            }
            if (multiCache != null) {
                (multiCache.PortfolioStore as App.DataSource.InstrumentLookupAggregator)?.RemoveInstrument(this);
            }
            multiCache = null;
            UnsubscribeInstruments(true);
            Clear();
            base.Dispose(disposing);
            disposed = true;
        }
        /// <summary>
        /// Builds one level-1 quote for the whole basket from the Level1 calculator and routes it
        /// through the multi-cache under the vendor name of FDataCache's quote controller.
        /// </summary>
        private void PublishLevel1Quote(com.TalnoNor.Trading.message.QuoteMessage qm) {
            // The base basket's Count must be non-zero and no larger than the number of resolved
            // legs. If an entry failed to resolve, the last quote is cleared and nothing is
            // published.
            if (Count == 0 || Count > instruments.Count) {
                lastQuoteValue = null;
                return;
            }
            // A null source quote comes from Create or from a symbol or formula change; those
            // calls also rebuild and publish the weighted day bars.
            if (qm == null) {
                PublishDayBars(qm);
            }
            // Sizes are requested with true and prices with null. The quote is stamped with the
            // basket name and route -10, which newMessage uses to skip it.
            com.TalnoNor.Trading.message.Quote1Message a = new com.TalnoNor.Trading.message.Quote1Message();
            a.Ask = Level1.getAsk(null);
            a.AskSize = Level1.getAskSize(true);
            a.Bid = Level1.getBid(null);
            a.BidSize = Level1.getBidSize(true);
            a.TradableId = basketName;
            a.QuoteRouteId = -10;
            // The time is the later of the source quote's time and every leg's last quote time. A
            // source at 10:00:01 and a leg last quoted at 10:00:03 give 10:00:03.
            if (qm != null) {
                a.cTime = qm.cTime;
            }
            foreach (Trading.Orders.IInstrument c in instruments) {
                if (c.LastQuote != null && c.LastQuote.cTime > a.cTime) {
                    a.cTime = c.LastQuote.cTime;
                }
            }
            multiCache.RouteMessage(FDataCache?.QuoteController?.VendorName, a);
        }
        /// <summary>
        /// Depth is not combined. An incoming depth message is copied with CopyMessageTo into a new
        /// one, which only receives the basket name and route -10 before being routed. Other
        /// message kinds are ignored.
        /// </summary>
        private void PublishLevel2Quote(com.TalnoNor.Trading.message.QuoteMessage qm) {
            com.TalnoNor.Trading.message.Quote2Message a = qm as com.TalnoNor.Trading.message.Quote2Message;
            if (a == null) {
                return;
            }
            com.TalnoNor.Trading.message.Quote2Message b = new com.TalnoNor.Trading.message.Quote2Message();
            a.CopyMessageTo(b);
            b.TradableId = basketName;
            b.QuoteRouteId = -10;
            multiCache.RouteMessage(FDataCache?.QuoteController?.VendorName, b);
        }
        /// <summary>
        /// Uses lifted nullable arithmetic, so a null total or value makes the result null. A total
        /// of 10, a value of 5 and a weight of 2 give 20, while a null value gives null, which then
        /// stays null for later legs.
        /// </summary>
        private static System.Nullable<double> AddWeighted(System.Nullable<double> total, System.Nullable<double> value, double weight) {
            return total + value * weight;
        }
        /// <summary>
        /// Builds three accumulator bars keyed by bar types 4, 1000 and 1, all stamped with the
        /// basket name, route -10 and the current UTC time. Every leg's day bars are added into
        /// them with the leg's weight, and all three bars are routed.
        /// </summary>
        private void PublishDayBars(com.TalnoNor.Trading.message.QuoteMessage qm) {
            System.Collections.Generic.Dictionary<int, com.TalnoNor.Trading.message.InstrumentDayBarMessage> a = new System.Collections.Generic.Dictionary<int, com.TalnoNor.Trading.message.InstrumentDayBarMessage>();
            com.TalnoNor.Trading.message.InstrumentDayBarMessage b = new com.TalnoNor.Trading.message.InstrumentDayBarMessage();
            b.InstrumentBarType = 4;
            com.TalnoNor.Trading.message.InstrumentDayBarMessage c = new com.TalnoNor.Trading.message.InstrumentDayBarMessage();
            c.InstrumentBarType = 1000;
            com.TalnoNor.Trading.message.InstrumentDayBarMessage d = new com.TalnoNor.Trading.message.InstrumentDayBarMessage();
            d.InstrumentBarType = 1;
            b.TradableId = c.TradableId = d.TradableId = basketName;
            b.QuoteRouteId = c.QuoteRouteId = d.QuoteRouteId = -10;
            b.cTime = c.cTime = d.cTime = System.DateTime.UtcNow;
            a[4] = b;
            a[1000] = c;
            a[1] = d;
            // Each leg's day bars are built fresh from its own day info, and the leg's weight
            // comes from the base basket's GetWeight.
            foreach (Trading.Orders.IInstrument i in instruments) {
                System.Collections.Generic.List<com.TalnoNor.Trading.message.InstrumentDayBarMessage> ci = i.InstrumentDayInfo.BuildDayBars();
                double k = GetWeight(i != null ? i.InstrumentDescription : null);
                foreach (com.TalnoNor.Trading.message.InstrumentDayBarMessage m in ci) {
                    com.TalnoNor.Trading.message.InstrumentDayBarMessage n;
                    // For a zero or negative weight, type 1 and type 1000 bars swap targets; all
                    // other bar types go into the type 4 bar. Example: leg A with weight 1 and
                    // open 100 and leg B with weight -0.5 and open 40, both with type 1 bars, add
                    // 100 to the type 1 bar and -20 to the type 1000 bar.
                    if (m.InstrumentBarType == 1) {
                        n = k > 0d ? a[1] : a[1000];
                    } else if (m.InstrumentBarType == 1000) {
                        n = k > 0d ? a[1000] : a[1];
                    } else {
                        n = a[4];
                    }
                    // Unset fields are seeded with 0 so that the first weighted addition gives a
                    // number rather than null. A null field on a leg bar still turns that sum
                    // null.
                    if (!n.Open.HasValue) {
                        n.Open = 0d;
                    }
                    if (!n.High.HasValue) {
                        n.High = 0d;
                    }
                    if (!n.Low.HasValue) {
                        n.Low = 0d;
                    }
                    if (!n.PreviousClosePrice.HasValue) {
                        n.PreviousClosePrice = 0d;
                    }
                    if (!n.TodayClosePrice.HasValue) {
                        n.TodayClosePrice = 0d;
                    }
                    n.Open = AddWeighted(n.Open, m.Open, k);
                    n.High = AddWeighted(n.High, m.High, k);
                    n.Low = AddWeighted(n.Low, m.Low, k);
                    n.PreviousClosePrice = AddWeighted(n.PreviousClosePrice, m.PreviousClosePrice, k);
                    n.TodayClosePrice = AddWeighted(n.TodayClosePrice, m.TodayClosePrice, k);
                }
            }
            // All three bars are routed even when no leg bar reached them, in which case their
            // price fields are unset.
            foreach (com.TalnoNor.Trading.message.InstrumentDayBarMessage u in a.Values) {
                multiCache.RouteMessage(FDataCache?.QuoteController?.VendorName, u);
            }
        }
        /// <summary>
        /// Publishes a basket trade at the Level1 calculator's last price, timed by the source
        /// quote or by the current UTC time. The source's own price and size are not used, and size
        /// is 0. A NaN last price means nothing is routed.
        /// </summary>
        private void PublishLastTrade(com.TalnoNor.Trading.message.QuoteMessage qm) {
            com.TalnoNor.Trading.message.Quote3Message a = new com.TalnoNor.Trading.message.Quote3Message();
            a.TradableId = basketName;
            a.QuoteRouteId = -10;
            a.Price = double.NaN;
            a.Size = 0d;
            if (qm != null) {
                a.cTime = qm.cTime;
            } else {
                a.cTime = System.DateTime.UtcNow;
            }
            a.Price = level1Calculator.getLastPrice(null, true);
            if (!double.IsNaN(a.Price)) {
                multiCache.RouteMessage(FDataCache?.QuoteController?.VendorName, a);
            }
        }
        /// <summary>
        /// Both change handlers run the base handler first, then raise SymbolsChangedEvent with the
        /// portfolio's description and republish level-1 data and day bars.
        /// </summary>
        public override void OnFormulaChanged() {
            base.OnFormulaChanged();
            SymbolsChangedEvent?.Invoke(InstrumentDescription);
            PublishLevel1Quote(null);
        }
        public override void OnSymbolsChanged() {
            base.OnSymbolsChanged();
            SymbolsChangedEvent?.Invoke(InstrumentDescription);
            PublishLevel1Quote(null);
        }
        public event System.Action<LorbeVik.Cache.Instruments.InstrumentDescription> SymbolsChangedEvent;
        /// <summary>
        /// Entry point for leg messages. Non-quotes are dropped, and so are quotes carrying route
        /// -10, the stamp the Publish methods put on what this object routes, which keeps the
        /// portfolio's own output from being processed as leg input.
        /// </summary>
        public void newMessage(object sender, com.TalnoNor.Trading.message.Message message) {
            com.TalnoNor.Trading.message.QuoteMessage quote = message as com.TalnoNor.Trading.message.QuoteMessage;
            if (quote == null) {
                return;
            }
            if (quote.QuoteRouteId == -10) {
                return;
            }
            // A quote is kept only when some key in the base basket's weights matches both its
            // TradableId and its QuoteRouteId. The check scans every key for each message.
            if (System.Linq.Enumerable.Count(weights.Keys, x => x.TradableId == quote.TradableId && x.QuoteRouteId == quote.QuoteRouteId) == 0) {
                return;
            }
            // Type 1 republishes level-1 data, 2 copies depth, 4 publishes a last trade and 32
            // rebuilds day bars; type 3 and any other type are ignored.
            switch (quote.Type) {
                case 1:
                    PublishLevel1Quote(quote);
                    return;
                case 2:
                    PublishLevel2Quote(quote);
                    return;
                case 4:
                    PublishLastTrade(quote);
                    return;
                case 32:
                    PublishDayBars(quote);
                    return;
                case 3:
                    return;
            }
        }
        public override string ToString() {
            return basketName;
        }
        public long ContractID {
            get {
                return -1L;
            }
            set {
            }
        }
        public System.DateTime MaturityDate {
            get {
                return maturityDate;
            }
            set {
                maturityDate = value;
            }
        }
        public System.Nullable<PricingKind> PricingType {
            get {
                return pricingType;
            }
            set {
                pricingType = value;
            }
        }
        public double FaceValue {
            get {
                return faceValue;
            }
            private set {
                faceValue = value;
            }
        }
        public float CouponRate {
            get {
                return couponRate;
            }
            private set {
                couponRate = value;
            }
        }
        public CouponCycleKind CouponCycle {
            get {
                return couponCycle;
            }
            private set {
                couponCycle = value;
            }
        }
        public float YieldRate {
            get {
                return yieldRate;
            }
            set {
                yieldRate = value;
            }
        }
        public double AccruedInterest {
            get {
                return accruedInterest;
            }
            set {
                accruedInterest = value;
            }
        }
        public System.DateTime IssueDate {
            get {
                return issueDate;
            }
            set {
                issueDate = value;
            }
        }
        public LorbeVik.Cache.Instruments.DaysPerMonthType DaysPerMonth {
            get {
                return daysPerMonth;
            }
            set {
                daysPerMonth = value;
            }
        }
        public LorbeVik.Cache.Instruments.DaysPerYearType DaysPerYear {
            get {
                return daysPerYear;
            }
            set {
                daysPerYear = value;
            }
        }
        public string Issuer {
            get {
                return issuer;
            }
            set {
                issuer = value;
            }
        }
        public string BondType {
            get {
                return bondType;
            }
            set {
                bondType = value;
            }
        }
        public string BondSubType {
            get {
                return bondSubType;
            }
            set {
                bondSubType = value;
            }
        }
        public System.Nullable<global::Trading.Fractions.FractionalSetting> FractionalTypes {
            get {
                return fractionalTypes;
            }
            set {
                fractionalTypes = value;
            }
        }
        public bool UseOptionDescription {
            get {
                return false;
            }
        }
        /// <summary>
        /// A portfolio reports a contract multiplier of 1 and no option description.
        /// </summary>
        public double ContractMultiplier {
            get {
                return 1d;
            }
        }
        /// <summary>
        /// Any leg allowing fractional forex ticks makes the portfolio allow them; the unspread
        /// depth price flag below follows the same rule.
        /// </summary>
        public bool AllowUseFractinalTicksForForex {
            get {
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument e in instruments) {
                        if (e.AllowUseFractinalTicksForForex) {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True only when every leg is non-null and tradable; an empty list gives true. The list is
        /// read without the lock.
        /// </summary>
        public bool RouteIsTradable {
            get {
                bool a = true;
                foreach (Trading.Orders.IInstrument c in instruments) {
                    a &= c != null && c.RouteIsTradable;
                }
                return a;
            }
        }
        public bool UseUnsprededPriceInMarketDepthOE {
            get {
                lock (instruments) {
                    foreach (Trading.Orders.IInstrument e in instruments) {
                        if (e.UseUnsprededPriceInMarketDepthOE) {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Both loaded flags start true, and no member here changes them.
        /// </summary>
        public bool AllExpDateLoaded {
            get {
                return allExpDateLoaded;
            }
        }
        public System.Collections.Generic.Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem> InstrumentAdditionalInfo {
            get {
                return new System.Collections.Generic.Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem>();
            }
        }
        public bool AllContractsLoaded {
            get {
                return allContractsLoaded;
            }
        }
        public App.Pricing.StrikeCacheLoader OptionExpDateStrikesData {
            get {
                return optionExpDateStrikesData;
            }
            set {
                optionExpDateStrikesData = value;
            }
        }
        public com.TalnoNor.Trading.cache.QuotingType QuotingType {
            get {
                return quotingType;
            }
            set {
                quotingType = value;
            }
        }
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.VariableTick> VariableTickList {
            get {
                return variableTickList;
            }
            set {
                variableTickList = value;
            }
        }
        public System.Nullable<com.TalnoNor.Trading.cache.ExerciseStyleOption> ExerciseStyle {
            get {
                return exerciseStyle;
            }
            set {
                exerciseStyle = value;
            }
        }
        public OptionStyleKind OptionTradingStyle {
            get {
                return optionTradingStyle;
            }
            set {
                optionTradingStyle = value;
            }
        }
        public string Description {
            get {
                return description;
            }
            set {
                description = value;
            }
        }
        public string SeriesDescription {
            get {
                return seriesDescription;
            }
            set {
                seriesDescription = value;
            }
        }
        public Charting3.VolumeHistoryMode VolumeHistoryMode {
            get {
                return volumeHistoryMode;
            }
            set {
                volumeHistoryMode = value;
            }
        }
        public int TradeSessionStatusId {
            get {
                return tradeSessionStatusId;
            }
            set {
                tradeSessionStatusId = value;
            }
        }
        public event System.Action ExchangeSessionNameUpdated;
        /// <summary>
        /// The setter raises ExchangeSessionNameUpdated on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string ExchangeSessionName {
            get {
                return exchangeSessionName;
            }
            set {
                exchangeSessionName = value;
                ExchangeSessionNameUpdated?.Invoke();
            }
        }
        /// <summary>
        /// Allowed order types and TIFs come from CachedInstrument's rules applied to this
        /// portfolio, not from any leg.
        /// </summary>
        public bool IsAllowOrderType(int orderType) {
            return CachedInstrument.GetAllowedOrderTypes(this).Contains(orderType);
        }
        public bool IsAllowTif(int tif) {
            return CachedInstrument.GetAllowedTifs(this).Contains(tif);
        }
        public Trading.Orders.IInstrument FirstInstrumentSource {
            get {
                return firstInstrument;
            }
        }
        public com.TalnoNor.Trading.cache.DestinationPanel DestinationPanelValueProperty {
            get {
                return destinationPanel;
            }
            set {
                destinationPanel = value;
            }
        }
        public System.Nullable<bool> SaveQuotesHistory {
            get {
                return saveQuotesHistory;
            }
            private set {
                saveQuotesHistory = value;
            }
        }
        public System.Nullable<bool> UseSessionPeriodForIntradayChart {
            get {
                return useSessionPeriodForIntradayChart;
            }
            private set {
                useSessionPeriodForIntradayChart = value;
            }
        }
        public string LogoAddress {
            get {
                return logoAddress;
            }
            private set {
                logoAddress = value;
            }
        }
        public double MarketCap {
            get {
                return marketCap;
            }
            set {
                marketCap = value;
            }
        }
        public System.Collections.Generic.List<com.TalnoNor.Trading.cache.PretradeRiskInfo> PretradeRiskInfos {
            get {
                return pretradeRiskInfos;
            }
        }
        public FlagMessageBuilder SMFlags {
            get {
                return smFlags;
            }
            set {
                smFlags = value;
            }
        }
        public bool IsHistorySavingDisabled {
            get {
                return historySavingDisabled;
            }
            set {
                historySavingDisabled = value;
            }
        }
        public bool IsCommentEnabled {
            get {
                return commentEnabled;
            }
            set {
                commentEnabled = value;
            }
        }
        public CrossRateMode CrossRateForPositionsType {
            get {
                return crossRateForPositionsType;
            }
            set {
                crossRateForPositionsType = value;
            }
        }
        public System.DateTime CouponDatePrevUTC {
            get {
                return couponDatePrevUtc;
            }
            set {
                couponDatePrevUtc = value;
            }
        }
        public System.DateTime CouponDateNextUTC {
            get {
                return couponDateNextUtc;
            }
            set {
                couponDateNextUtc = value;
            }
        }
        /// <summary>
        /// List.TrueForAll returns true for an empty list, so a portfolio without legs reports OTH
        /// trading as allowed.
        /// </summary>
        public bool IsAllowOTHTrading {
            get {
                return instruments.TrueForAll(ins => ins.IsAllowOTHTrading);
            }
        }
    }
}
