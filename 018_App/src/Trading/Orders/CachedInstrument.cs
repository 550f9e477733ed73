/*
 * Caches one tradable instrument on the client and keeps it current. The constructor and
 * UpdateByMessage copy an InstrumentMessage into fields. ApplyInstrDateSettings then overlays the
 * current contract's date and strike settings, and the Update event tells listeners the instrument
 * changed. Incoming quotes pass through newQuote into the Level1 calculator, the day-info store
 * and a pair of last valid and last invalid quotes, which GetLastQuote reads back. A variable-tick
 * table drives price rounding, decimal counting and the recursive walks between tick counts and
 * price distances; UpdateByMessage gives it a single whole-range entry when the message has none.
 * Static helpers build and split "symbol:route" names, format expiry texts, derive session-based
 * permissions and serialize instrument descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using InstrumentLimits;
using Trading.Core;
using Trading.Fractions;
using Trading.History;
using Trading.Localization;
using Trading.Offsets;
using Trading.Options;
using Trading.Orders.Quotes;
using App.Alerts;
using App.Pricing;
using Charting;
using OrderTypes;
using TradeHistory;
using NonFixedInstrument = Trading.Orders.PortfolioInstrument;
using NumberFormatter = TradeHistory.NumberFormatter;
using PriceFormatting = TradeHistory.PriceFormatter;
using QuoteCache = App.Alerts.QuoteController;
using BindingRules = Charting.ActiveTradeManager;
using MarketDataSource = TradeHistory.QuoteCache;

namespace Trading.Orders
{
    using Session = com.TalnoNor.Trading.cache.Session;
    public partial class CachedInstrument : DataCacheBusinessObject, IDisposable, IInstrument, IQuoteListener, App.Alerts.IListenerBase, IDataCacheOwner
    {
        #region Fields

        /// <summary>
        /// Shared by all instances; the long and int formatPrice overloads format through it.
        /// </summary>
        private static readonly NumberFormatter numberFormatter = new NumberFormatter();
        /// <summary>
        /// Backing field for RouteId. Assigning through the property also runs ApplyServiceRoute,
        /// which can rename the route and extend FullName.
        /// </summary>
        private int currentRouteId;

        public const string DefaultId = "-1";
        public const int StateDisabled = 0;
        public const int StateEnabled = 1;
        public const string AllExchanges = "All Exchanges";
        public const string OffExchange = "Off-exchange";
        /// <summary>
        /// An Exp2 equal to this text marks a placeholder non-fixed instrument. For such an
        /// instrument, the TradingMode setter forces FullyClosed and ResolveForwardBaseInstrument
        /// skips the underlier lookup.
        /// </summary>
        public const string FakeNonFixedInstrumentName = "fakeNonFixedInstrument";

        // Trading-session texts registered by instrument name (the symbol lookup registers an
        // empty one for its "All" entry of non-fixed instruments).
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> tradingSessionMessages = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        /// <summary>
        /// A later call for the same name replaces the earlier text. A null text is stored as an
        /// empty string, so a registered name never maps to null.
        /// </summary>
        public static void AddTradingSessionMessage(string name, string text)
        {
            tradingSessionMessages[name] = text ?? string.Empty;
        }

        /// <summary>
        /// Upper bound on the decimals formatPricePrecision may extend a price to; the search loop
        /// stops at this count.
        /// </summary>
        public static int MaxDecimalPlaces = 8;
        public static int LevelNone = 0;
        public static int LevelTwo = 2;
        public static int LevelFour = 4;

        /// <summary>
        /// Set in the constructor when the route id is -200, the id that ApplyServiceRoute names as
        /// the tester route.
        /// </summary>
        private bool isTesterRoute;
        /// <summary>
        /// May be null. Every subscribe and unsubscribe call goes through a null-conditional, so
        /// without a cache those calls do nothing.
        /// </summary>
        private QuoteCache quoteCache;
        /// <summary>
        /// Flat tick cost. FuturesTickCoastOption falls back to it when the tick table has one
        /// entry or no entry matches the price.
        /// </summary>
        private double futuresTickCost;
        /// <summary>
        /// Compared with SplitTradingBalance in GetOrderReferenceSymbol to choose Exp1 or Exp2 for
        /// a sell.
        /// </summary>
        private int tradingBalance;
        private int derivativeExpirationTemplate = 1;
        private string shortName = string.Empty;
        /// <summary>
        /// Replaced by the message's list on every UpdateByMessage. UpdateHideRouteMode hides the
        /// route only when this list has at most one entry.
        /// </summary>
        private List<int> routesSupported = new List<int>();

        /// <summary>
        /// Holds the lock marker. UpdateByMessage writes the literal "true" into it, or null to
        /// clear it.
        /// </summary>
        private string lockedBy = "";

        /// <summary>
        /// -1 means unknown, and getPrecision then falls back to the instrument type's
        /// DecimalPlaces. A 0 from a message is replaced by a precision derived from the tick
        /// table.
        /// </summary>
        public int precision = -1;
        private int groupId = -1;
        private string instrumentId = "-1";
        private string tradableId = "-1";
        private string isin = string.Empty;
        private string tradingExchange;
        private string marketDataExchange;
        private int countryId;
        private DateTime expDateReal = DateTime.MinValue;
        private string strikeVersion = string.Empty;
        private string fullName;
        private com.TalnoNor.Trading.cache.instruments.LanguageAliases.InstrumentLanguageAliases languageAliases;
        private string instrumentIndustry;
        private string instrumentSector;
        private int? industryCustomListId;
        private int? sectorCustomListId;
        private double? shortPositionInterest;
        private double? dailyAvailableForShort;
        private string sourceName;
        private string sourceDescription;
        /// <summary>
        /// These three flags start true, but the constructor overwrites all of them from the
        /// message's instrument type before UpdateByMessage reads them.
        /// </summary>
        private bool isForex = true;
        private bool isOption = true;
        private bool isFuture = true;
        private int lotSize = 1;
        private decimal? minimalLot;
        private int? maximalLot;
        private double? maxLotInCash;
        /// <summary>
        /// Null until the first message is applied. UpdateHideRouteMode reads its Count inside a
        /// try, so a null list is logged rather than thrown to the caller.
        /// </summary>
        private List<int> tradableRoutes;
        private bool isHideRouteMode = true;

        /// <summary>
        /// When null, AllowUseFractinalTicksForForex decides by forex type; when set, its value
        /// wins for any instrument type.
        /// </summary>
        public bool? allowFractionalTicks;

        /// <summary>
        /// A negative value (the default -1) means unset, and the LotStep property then reads the
        /// instrument type's settings.
        /// </summary>
        public decimal lotStep = decimal.MinusOne;
        private EventHandler updateHandler;
        /// <summary>
        /// When set, PipsSize returns this value unchanged instead of deriving it from pointSize.
        /// </summary>
        public decimal? pipsSizeSpecified;
        private double pointSize;
        /// <summary>
        /// The most recently applied message. CreateInstrumentMessage returns a clone of it in
        /// preference to building a new message.
        /// </summary>
        private InstrumentMessage lastMessage;
        private readonly Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem> instrumentAdditionalInfo = new Dictionary<string, global::com.TalnoNor.Trading.util.AdditionalInfoItem>();

        private LorbeVik.Cache.Instruments.InstrumentTypeEnum instrType;
        private bool useFirstDateSettings;
        /// <summary>
        /// The type exactly as received, before the InstrType setter maps the CFD variants onto
        /// equities or futures.
        /// </summary>
        private LorbeVik.Cache.Instruments.InstrumentTypeEnum originalInstrType;
        private bool isCfd;
        private DateTime expDate;
        private int deliveryStatus;
        private DateTime contractMonthDate;
        private DateTime lastTradeDate;
        private DateTime settlementDate;
        private DateTime noticeDate;
        private DateTime firstTradeDate;
        private DateTime autoCloseDate;
        /// <summary>
        /// Created in the constructor before UpdateByMessage runs, because price limits from the
        /// message and from the date settings are written into it.
        /// </summary>
        private readonly OrderPriceLimits limits;
        private double strikePrice;
        private int putCall;
        private LorbeVik.Cache.Instruments.OptionTypeEnum optionType;
        private bool instrumentDayBarMessageUpdateMode;
        public Quote1Message LastQuote2;
        /// <summary>
        /// A valid quote clears this field in UpdateLastQuote. A non-null value therefore means the
        /// latest quote received was invalid.
        /// </summary>
        public Quote1Message lastInvalidQuote;
        protected Level1Calculator level1Calculator;
        protected InstrumentQuoteState3 instrumentDayInfoStore;
        /// <summary>
        /// Lazily created. The first read of Value builds it, either in the constructor when a
        /// data-source route exists or on the first data-source quote.
        /// </summary>
        private readonly Lazy<InstrumentQuoteState2> dataSourceCalculator;
        private Quote1Message firstQuote;
        /// <summary>
        /// Rebuilt on every message from the resolved Exp1 and Exp2 values.
        /// </summary>
        private CrossRateKey crossRateKey;
        private string exp1;
        /// <summary>
        /// Found by Exp2's name when Exp2 is assigned. RoundToPointSize rounds to its Point
        /// decimals whenever it is set.
        /// </summary>
        private Asset asset;
        private string exp2;
        private string assetName;
        private TradingMode tradingMode;
        private TradingPositionType tradingPositionType;
        private string shortSwapInfo;
        private double swapBuy;
        private double swapSell;
        /// <summary>
        /// A 0 from the message becomes 1, which FieldType maps to Bid.
        /// </summary>
        private int historyType;
        private int defaultChartHistoryType;
        private readonly AccountPositionCache positionsTotalInfo = new AccountPositionCache();
        private Action newQuoteHandler;
        private string seriesDescription;
        public string description;
        private SwapType swapType;
        /// <summary>
        /// Defaults to 1. UpdateByMessage overwrites it only when the message carries a
        /// DeliveryMethod.
        /// </summary>
        private int deliveryMethod = 1;
        private bool isSelectedForUpdate;
        /// <summary>
        /// Per-contract settings. FindCurrentDateSettings picks the current entry from this list,
        /// and GetExpDates and GetAllStrikePricesSettings read it.
        /// </summary>
        private List<InstrDateSettings> instrDateSettingsList;
        private bool haveContiniousContract;
        /// <summary>
        /// Resolved lazily from forwardBaseInstrumentId. The ForwardBaseInstrument getter retries
        /// the lookup while this is null.
        /// </summary>
        private IInstrument forwardBaseInstrument;
        private string forwardBaseInstrumentId;
        private bool isContiniousContract;
        private int tradingSessionsId;
        /// <summary>
        /// Starts as Session.Empty. It is replaced only when the data cache knows the message's
        /// session id.
        /// </summary>
        private Session session = Session.Empty;
        public bool isDisposed;
        private CurPriceSource curPriceSource;
        private string seriesGroupName;
        private bool isAllowCustomSLTPTriggerPrice;
        /// <summary>
        /// When TradingBalance equals this value, GetOrderReferenceSymbol returns Exp1 for sells
        /// and Exp2 for buys.
        /// </summary>
        public const int SplitTradingBalance = 254;
        public const int MaxTradingBalance = 255;
        /// <summary>
        /// Rebuilt from the contract months only when a message brings date settings; otherwise the
        /// previous list stays.
        /// </summary>
        private List<OrderTypes.ExpiryDate> expDates = new List<OrderTypes.ExpiryDate>();
        /// <summary>
        /// Public and read by every tick walk. UpdateByMessage replaces an empty or missing list
        /// from the message with one whole-range entry.
        /// </summary>
        public List<VariableTick> variableTicks;
        private bool allowExerciseForItmOption;
        private bool isHistorySavingDisabled;
        private bool isCommentEnabled;
        private bool isAllowOTHTrading;
        private DateTime couponDatePrevUTC;
        private DateTime couponDateNextUTC;
        private CrossRateMode crossRateForPositionsType;
        private Dictionary<string, string> additionalFields;
        private long contractId;
        private bool useOptionDescription;
        private double contractMultiplier;
        private DateTime maturityDate;
        private PricingKind? pricingType;
        private double faceValue;
        private float couponRate;
        private CouponCycleKind couponCycle;
        private float yieldRate;
        private double accruedInterest;
        private DateTime issueDate = DateTime.MinValue;
        private LorbeVik.Cache.Instruments.DaysPerMonthType daysPerMonth;
        private LorbeVik.Cache.Instruments.DaysPerYearType daysPerYear;
        private string issuer;
        private string bondType;
        private string bondSubType;
        private FractionalSetting? fractionalTypes;
        /// <summary>
        /// Set from the "Show unspreaded price" additional field on each message.
        /// </summary>
        private bool useUnspreadedPrice;
        private App.Pricing.StrikeCacheLoader optionExpDateStrikesData;
        private QuotingType quotingType;
        /// <summary>
        /// Both flags start true and have no setter in this class; the AllExpDateLoaded and
        /// AllContractsLoaded properties expose them read-only.
        /// </summary>
        private bool allExpDateLoaded = true;
        private bool allContractsLoaded = true;
        private ExerciseStyleOption? exerciseStyle;
        private OptionStyleKind optionTradingStyle;
        private Charting3.VolumeHistoryMode volumeHistoryMode;
        /// <summary>
        /// -1 means no session status. GetAllowedOrderTypes, GetAllowedTifs, GetSessionOperations
        /// and IsDecreaseOnlyPosition then skip the option-series lookup.
        /// </summary>
        private int tradeSessionStatusId;
        private string exchangeSessionName;
        private Action exchangeSessionNameUpdated;
        private FlagMessageBuilder smFlags = new FlagMessageBuilder();
        private bool? saveQuotesHistory;
        private bool? useSessionPeriodForIntradayChart;
        private string logoAddress;
        private double marketCap;
        private List<PretradeRiskInfo> pretradeRiskInfos = new List<PretradeRiskInfo>();

        /// <summary>
        /// Created once in the constructor. Route, quote route, expiry, underlier and continuous
        /// flags are pushed into it through its setters, and subscriptions and serialization use
        /// it.
        /// </summary>
        private readonly LorbeVik.Cache.Instruments.InstrumentDescription instrumentDescription;
        /// <summary>
        /// Separates a symbol from its route, as in "EUR/USD:R1". The route helpers at the end of
        /// the class split on its last occurrence.
        /// </summary>
        private const string SymbolSeparator = ":";
        #endregion

        #region Constructors

        /// <summary>
        /// The order of steps matters. The calculators and limits come first because
        /// InstrumentDayBarMessageUpdateMode and UpdateByMessage write into them. ShortName and the
        /// type flags precede UpdateByMessage because ResolveExp1 and ResolveExp2 read them.
        /// FullName is set before RouteId because the RouteId setter can run the RouteName setter,
        /// which appends the route to FullName.
        /// </summary>
        public CachedInstrument(QuoteCache quoteCache, DataCache2 dataCache, InstrumentMessage mess, string tradableId, int routeId)
            : base(dataCache)
        {
            // Must exist before any assignment to InstrumentDayBarMessageUpdateMode, whose setter
            // writes straight into both objects.
            level1Calculator = new Level1Calculator(this);

            instrumentDayInfoStore = new InstrumentQuoteState3(this);

            // Only the factory is registered here; the calculator itself is built on first use of
            // Value.
            dataSourceCalculator = new Lazy<InstrumentQuoteState2>(CreateDataSourceCalculator);

            limits = new OrderPriceLimits(this);

            this.quoteCache = quoteCache;
            // Set before the description is created, because CreateInstrumentDescription takes the
            // tradable id.
            TradableId = tradableId;
            ShortName = mess.Name;
            // Derived from the raw message type, before the InstrType setter remaps CFD types. CFD
            // futures therefore count as futures for isFutureSymbol as well.
            isForex = mess.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX;
            isOption = mess.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS;
            isFuture = mess.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES || mess.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD_FUTURES;
            // The description is keyed by type, instrument id, short name, tradable id and route
            // id. These values stay fixed for the instance, as the field is readonly.
            instrumentDescription = LorbeVik.Cache.Instruments.InstrumentDescription.CreateInstrumentDescription(mess.InstrType, mess.Id, ShortName, tradableId, routeId);

            // The data-source ids are copied as given; NewDataSourceQuote later feeds quotes for
            // that source into the data-source calculator.
            instrumentDescription.SourceDataTradableId = mess.DataSourceTradableId;
            instrumentDescription.SourceDataQuoteRouteId= mess.DataSourceRouteId;

            // The underlier id is stored in the description here as well, so it is present even
            // when no date settings apply later.
            if (mess.ForwardBaseInstrumentID != null)
                instrumentDescription.SetUnderlierInstrumentId(mess.ForwardBaseInstrumentID.Value.ToString());
            // FullName starts as the plain message name. The RouteName setter adds the route
            // suffix later, and UpdateByMessage leaves a non-empty FullName alone.
            FullName = mess.Name;
            // Runs after FullName is set and before UpdateByMessage, which needs RouteId to
            // resolve the forward base instrument.
            RouteId = routeId;
            UpdateByMessage(mess);
            // A route id of -1 means no route, so there is no lookup and no error log.
            var cachedRoute = routeId != -1 ? UserSession.Current.GetRoutes().FindRouteById(routeId) : null;
            if (cachedRoute != null)
            {
                RouteName = cachedRoute.Name;
                // Falls back to the route's own id when it has no separate quote route.
                // QuoteRouteName starts as the trading route's name and is replaced below only
                // when a distinct quote route is found.
                QuoteRouteId = cachedRoute.QuoteRouteId ?? cachedRoute.RouteId;
                QuoteRouteName = cachedRoute.Name;
                // The day-bar update mode comes from the quote route when it is distinct and
                // exists, and otherwise from the trading route. If a distinct quote route id does
                // not resolve, the mode keeps its default.
                if (cachedRoute.QuoteRouteId != null && cachedRoute.QuoteRouteId != cachedRoute.RouteId)
                {
                    var quoteRoute = UserSession.Current.GetRoutes().FindRouteById(cachedRoute.QuoteRouteId.Value);
                    if (quoteRoute != null)
                    {
                        QuoteRouteName = quoteRoute.Name;
                        InstrumentDayBarMessageUpdateMode = quoteRoute.InstrumentDayBarMessageUpdateMode;
                    }
                }
                else InstrumentDayBarMessageUpdateMode = cachedRoute.InstrumentDayBarMessageUpdateMode;
            }
            else if (routeId != -1)
            {
                // Only logged; the instrument is still built, with the route name and quote route
                // left unset.
                Utils.LogError("RouteId not found for instrument Name:" + instrumentDescription.InstrumentName + " Id:" + instrumentDescription.InstrumentId + " TradableId:"+instrumentDescription.TradableId);
            }

            // Reading dataSourceCalculator.Value here creates the lazy calculator before any
            // data-source quote arrives, so it can take the route's day-bar mode.
            if (mess.DataSourceRouteId != null)
            {
                var dataSourceRoute = UserSession.Current.GetRoutes().FindRouteById(mess.DataSourceRouteId.Value);
                if (dataSourceRoute != null)
                {
                    dataSourceCalculator.Value.SetDayBarUpdateMode(dataSourceRoute.InstrumentDayBarMessageUpdateMode);
                }
            }

            // The literal -200 is the tester route id that ApplyServiceRoute also recognises.
            isTesterRoute = routeId == -200;
            // Merges rather than replaces: an entry already present under the same NameKey is
            // updated in place, and a new key is added.
            if (mess.InstrumentAdditionalInfo != null)
            {
                foreach (var item in mess.InstrumentAdditionalInfo)
                {
                    if (InstrumentAdditionalInfo.ContainsKey(item.Value.NameKey))
                        InstrumentAdditionalInfo[item.Value.NameKey].Update(item.Value);
                    else
                        InstrumentAdditionalInfo[item.Value.NameKey] = item.Value;
                }
            }

            ISIN = mess.ISIN;
        }

        /// <summary>
        /// process InstrumentMessage
        /// </summary>
        public CachedInstrument(QuoteCache quoteCache, DataCache2 dataCache, InstrumentMessage mess)
            : this(quoteCache, dataCache, mess, "-1", -1)
        {
        }

        #endregion

        #region property Item

        public string InstrumentId
        {
            get
            {
                return instrumentId;
            }
            private set
            {
                instrumentId = value;
            }
        }

        /// <summary>
        /// Assigning also applies the built-in names for the service routes -200 and -100 (see
        /// ApplyServiceRoute). Any other id leaves RouteName to the caller.
        /// </summary>
        public int RouteId
        {
            get
            {
                return currentRouteId;
            }
            private set
            {
                currentRouteId = value;
                ApplyServiceRoute(value);
            }
        }

        /// <summary>
        /// Stored in instrumentDescription rather than in a field, so the description and the
        /// instrument never disagree about the quote route.
        /// </summary>
        public int QuoteRouteId
        {
            get
            {
                return instrumentDescription.QuoteRouteId;
            }
            set
            {
                instrumentDescription.SetQuoteRouteId(value);
            }
        }
        public string QuoteRouteName
        {
            get
            {
                return instrumentDescription.QuoteRouteName;
            }
            set
            {
                instrumentDescription.SetQuoteRouteName(value);
            }
        }

        public string TradableId
        {
            get
            {
                return tradableId;
            }
            private set
            {
                tradableId = value;
            }
        }

        public string ISIN
        {
            get
            {
                return isin;
            }
            set
            {
                isin = value;
            }
        }

        /// <summary>
        /// The name lives in instrumentDescription. The first assignment appends ":route" to
        /// FullName, and later ones leave it alone, because HasRouteSuffix then finds the
        /// separator. For example, FullName "EUR/USD" with route "R1" becomes "EUR/USD:R1". Only
        /// that first append updates the language aliases' hide-route state.
        /// </summary>
        public string RouteName
        {
            get
            {
                return instrumentDescription.RouteName;
            }
            set
            {
                instrumentDescription.SetRouteName(value);
                if (!HasRouteSuffix(FullName))
                {
                    FullName = AppendRoute(FullName, value);
                    if(languageAliases != null)
                        languageAliases.UpdateHideRouteMode(IsHideRouteMode, value);
                }
            }
        }

        public bool InvisibleByUpdateHideRouteMode { get; set; }

        /// <summary>
        /// Display names built for this instrument leave the route out.
        /// </summary>
        public bool baqc { get; set; }

        public bool IsHideRouteMode
        {
            get
            {
                return isHideRouteMode;
            }
            private set
            {
                isHideRouteMode = value;
            }
        }

        public Dictionary<string, com.TalnoNor.Trading.util.AdditionalInfoItem> InstrumentAdditionalInfo
        {
            get
            {
                return instrumentAdditionalInfo;
            }
        }

        public void SetHideRouteMode(bool mode)
        {
            IsHideRouteMode = mode;
        }

        /// <summary>
        /// NaN marks a missing limit and prints as the translated N/A. A range with no lower limit
        /// therefore reads "N/A - " followed by the formatted upper limit.
        /// </summary>
        public static string FormatPriceRange(IInstrument instrument)
        {
            return string.Format("{0} - {1}",
                !double.IsNaN(instrument.Limits.LowerLimit) ? instrument.formatPrice(instrument.Limits.LowerLimit, true) : Localization2.Translate("panel.watchlist.NA"),
                !double.IsNaN(instrument.Limits.UpperLimit) ? instrument.formatPrice(instrument.Limits.UpperLimit, true) : Localization2.Translate("panel.watchlist.NA"));
        }

        /// <summary>
        /// Returns false with a null value when the instrument, its field map or the key is
        /// missing, or when the text does not parse as an int. For example, "15" gives 15 and "1.5"
        /// gives false.
        /// </summary>
        public static bool TryGetAdditionalInt(IInstrument instrument, string key, out int? value)
        {
            string text;
            int parsed;
            if (instrument?.AdditionalFields != null && instrument.AdditionalFields.TryGetValue(key, out text) && int.TryParse(text, out parsed))
            {
                value = parsed;
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Returns false with null when the instrument, its field map or the key is missing. A
        /// stored null or empty text still counts as found.
        /// </summary>
        public static bool TryGetAdditionalString(IInstrument instrument, string key, out string value)
        {
            if (instrument?.AdditionalFields != null && instrument.AdditionalFields.TryGetValue(key, out value))
                return true;

            value = null;
            return false;
        }

        /// <summary>
        /// The route is hidden when at most one tradable route and at most one supported route
        /// exist. For example, tradable [7] with supported [7] hides it, and tradable [7, 9] shows
        /// it.
        /// </summary>
        public void UpdateHideRouteMode()
        {
            try
            {
                // A null TradableRoutes or RoutesSupported throws here. The exception is logged,
                // IsHideRouteMode keeps its previous value, and finally still pushes that value to
                // the aliases.
                IsHideRouteMode = TradableRoutes.Count <= 1 && !(RoutesSupported.Count > 1);
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
            finally
            {
                if (RouteName != null && languageAliases != null)
                    languageAliases.UpdateHideRouteMode(IsHideRouteMode, RouteName);
            }
        }

        public double FuturesTickCoast
        {
            get
            {
                return futuresTickCost;
            }
            set
            {
                futuresTickCost = value;
            }
        }

        /// <summary>
        /// With a single tick entry, the flat tick cost is used. Otherwise the cost comes from the
        /// entry covering the price, falling back to the flat cost when FindTick finds none and
        /// logs.
        /// </summary>
        public double FuturesTickCoastOption(double price)
        {
            if (variableTicks.Count == 1)
                return FuturesTickCoast;

            VariableTick tick = FindTick(price);
            if (tick == null)
                return FuturesTickCoast;

            return tick.TickCost;
        }

        public int TradingBalance
        {
            get { return tradingBalance; }
            set { tradingBalance = value; }
        }

        public int DerivativeExpirationTemplate
        {
            get { return derivativeExpirationTemplate; }
            set
            {
                derivativeExpirationTemplate = value;
            }
        }

        public string TradingExchange
        {
            get { return tradingExchange; }
            set { tradingExchange = value; }
        }

        public string MarketDataExchange
        {
            get { return marketDataExchange; }
            set { marketDataExchange = value; }
        }

        public int CountryId
        {
            get { return countryId; }
            set { countryId = value; }
        }

        public string FullName
        {
            get { return fullName; }
            private set { fullName = value; }
        }

        public string ShortName
        {
            get { return shortName; }
            set { shortName = value; }
        }

        /// <summary>
        /// The current language alias wins. Without one, ShortName is shown when routes are hidden,
        /// and FullName with its route suffix otherwise.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var alias = languageAliases != null ? languageAliases.GetCurrentAlias() : null;
                return alias ?? (IsHideRouteMode ? ShortName : FullName);
            }
        }

        /// <summary>
        /// True only when aliases exist and the current language's alias is non-empty, so an empty
        /// alias counts as none.
        /// </summary>
        public bool HasLanguageAlias
        {
            get
            {
                return languageAliases != null && !string.IsNullOrEmpty(languageAliases.GetCurrentAlias());
            }
        }

        [Obsolete("Use custom instrument list")]
        public string InstrumentIndustry
        {
            get { return instrumentIndustry; }
            set { instrumentIndustry = value; }
        }

        [Obsolete("Use custom instrument list")]
        public string InstrumentSector
        {
            get { return instrumentSector; }
            set { instrumentSector = value; }
        }

        public int? IndustryCustomListId
        {
            get { return industryCustomListId; }
            set { industryCustomListId = value; }
        }

        public int? SectorCustomListId
        {
            get { return sectorCustomListId; }
            set { sectorCustomListId = value; }
        }

        public double? ShortPositionInterest
        {
            get { return shortPositionInterest; }
            private set { shortPositionInterest = value; }
        }

        public double? DailyAvailableForShort
        {
            get { return dailyAvailableForShort; }
            private set { dailyAvailableForShort = value; }
        }

        public string SourceName {
            get
            {
                return sourceName;
            }
            set
            {
                sourceName = value;
            }
        }
        public string SourceDescription {
            get
            {
                return sourceDescription;
            }
            set
            {
                sourceDescription = value;
            }
        }

        /// <summary>
        /// Add and remove use a compare-exchange loop. A new delegate is built from a snapshot and
        /// stored only if updateHandler still holds that snapshot; otherwise the loop retries with
        /// the newer value, so concurrent subscribers are not lost without a lock.
        /// </summary>
        public event System.EventHandler Update
        {
            add
            {
                System.EventHandler eventHandler = this.updateHandler;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.updateHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.updateHandler;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.updateHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// The handler is read once into a local, so a concurrent removal between the check and the
        /// call cannot leave it null.
        /// </summary>
        protected void OnUpdate()
        {
            var handler = this.updateHandler;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        public OrderPriceLimits Limits
        {
            get
            {
                return limits;
            }
        }

        public Nullable<decimal> MinimalLot
        {
            get { return minimalLot; }
            set { minimalLot = value; }
        }

        public Nullable<int> MaximalLot
        {
            get { return maximalLot; }
            set { maximalLot = value; }
        }

        public Nullable<double> MaxLotInCash
        {
            get { return maxLotInCash; }
            set { maxLotInCash = value; }
        }

        public List<int> TradableRoutes
        {
            get { return tradableRoutes; }
        }

        public List<int> RoutesSupported
        {
            get { return routesSupported; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises Update only when the value actually changes. UpdateByMessage assigns "true" for a
        /// non-empty LockedBy in the message and null for an empty one.
        /// </summary>
        public string locked
        {
            get { return lockedBy; }
            set
            {
                if (lockedBy != value)
                {
                    lockedBy = value;
                    OnUpdate();
                }
            }
        }

        /// <summary>
        /// Math.Round(double, int) throws for a digits value outside 0..15. precision must
        /// therefore have been set before this is called, since it starts at -1.
        /// </summary>
        public double RoundFloatPrice(double price)
        {
            return System.Math.Round(price, precision);
        }

        /// <summary>
        /// Snaps the price to the step of the tick entry covering it, so the result follows the
        /// variable-tick table rather than the flat pointSize.
        /// </summary>
        public double roundPrice(double price)
        {
            double pointsize = PointSizeOption(price);
            return Utils.RoundToNearestStep(price, pointsize);
        }
        /// <summary>
        /// Round volume
        /// </summary>
        /// <param name="sum"></param>
        /// <returns></returns>
        public double RoundToPointSize(double sum)
        {
            // Three cases apply. With an asset, the sum is rounded to asset.Point decimals. With
            // pointSize of 0.01 or more, it snaps to a multiple of pointSize: pointSize 0.5 and
            // sum 3.3 give 3.3 × 2 = 6.6, rounded to 7, then 7 / 2 = 3.5. Otherwise it is rounded
            // to a whole number.
            if (asset != null)
            {
                return System.Math.Round(sum, asset.Point);
            }
            if (pointSize >= 0.01)
            {
                return (int)System.Math.Round(sum * (1.0 / pointSize)) / (1.0 / pointSize);
            }
            return (int)System.Math.Round(sum);
        }

        public bool AllowUseFractinalTicksForForex
        {
            get
            {
                // An explicit allowFractionalTicks wins. Otherwise the result is true for forex,
                // detected by InstrType or by the constructor's isForex flag.
                if (allowFractionalTicks != null)
                    return allowFractionalTicks.Value;
                return InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX || isForex;
            }
        }

        public double PointSize
        {
            get
            {
                return pointSize;
            }
            set
            {
                pointSize = value;
            }
        }

        /// <summary>
        /// for purpose of managing volume - try to get pointsize value if instr has variable tick size
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public double PointSizeOption(double price)
        {
            // Falls back to the flat pointSize when there is no tick table, or when no entry
            // covers the price.
            if (variableTicks == null || variableTicks.Count == 0)
            {
                return pointSize;
            }
            VariableTick tick = FindTick(price);
            if (tick == null)
            {
                return pointSize;
            }
            return tick.PointSize;
        }

        public double MinDelta
        {
            get
            {
                // With a positive pointSize, the first tick entry's point size is returned, not
                // pointSize itself. With zero or negative pointSize, the instrument type's
                // PriceIncKoef is returned.
                if (pointSize > 0.0d)
                    return (double)MinimumPointSize;
                return (double)getInstrumentTypeSettings().PriceIncKoef;
            }
        }

        public double MinDeltaOption(double price)
        {
            // The same choice as MinDelta, but the point size comes from the tick entry covering
            // the given price.
            double pointSize = PointSizeOption(price);
            if (pointSize > 0.0d)
                return (double)pointSize;
            return (double)getInstrumentTypeSettings().PriceIncKoef;
        }

        public int getPrecision()
        {
            // A negative precision (the default -1) means unset, and the instrument type's
            // DecimalPlaces is returned instead.
            if (precision >= 0)
            {
                return precision;
            }

            return getInstrumentTypeSettings().DecimalPlaces;
        }

        public void setPrecision(int precision)
        {
            this.precision = precision;
        }

        /// <summary>
        /// With more than one tick entry, decimals are counted from the point size of the entry
        /// covering the price. The fractional part is multiplied by 10 and stripped until nothing
        /// is left: 0.025 gives 0.25, then 0.5, then 0, so three places. With a single entry,
        /// getPrecision is used. FindTick must find an entry here, as its result is dereferenced.
        /// </summary>
        public int CountDecimalPlaces(double price)
        {
            if (variableTicks.Count > 1)
            {
                // получаем размер тика из параметров цены
                decimal pointsizeDecimal = (decimal)FindTick(price).PointSize;
                int decimalPlaces = 0;
                decimal substracted = Math.Abs(((int)pointsizeDecimal) - pointsizeDecimal);
                while (substracted != 0)
                {
                    substracted *= 10;
                    substracted = Math.Abs(((int)substracted) - substracted);
                    decimalPlaces++;
                }
                return decimalPlaces;
            }

            return getPrecision();
        }

        public decimal PipsSize
        {
            get
            {
                // An explicitly specified pips size is returned as is. Otherwise the flat
                // pointSize is adjusted for fractional forex ticks.
                if (pipsSizeSpecified != null)
                    return pipsSizeSpecified.Value;
                return AdjustPipsForForex((decimal)pointSize);
            }
        }

        public decimal PipsSizeOption(double price)
        {
            double pointSize = PointSizeOption(price);
            return AdjustPipsForForex((decimal)pointSize);
        }

        /// <summary>
        /// Scales only in the TicksFractionalForForex offset mode, only for instruments that allow
        /// fractional forex ticks, and only when ignoreFractionalTicks is false. It multiplies by
        /// 10 when the point size's decimal exponent (floor of log10) is odd. So 0.00001 (exponent
        /// -5) becomes 0.0001 and 0.001 becomes 0.01, while 0.0001 (exponent -4) is left unchanged.
        /// </summary>
        protected decimal AdjustPipsForForex(decimal pointSize,
            bool ignoreFractionalTicks = false)
        {
            if (Utils.OffsetMode != OffsetModeView.TicksFractionalForForex || ignoreFractionalTicks)
                return pointSize;

            if (!AllowUseFractinalTicksForForex)
                return pointSize;

            if(((int)Math.Floor(Math.Log10((double)pointSize))) % 2 == 0)
                return pointSize;

            return pointSize * 10;
        }

        /// <summary>
        /// NaN prints as the translated N/A, and any other value gets exactly point decimals.
        /// </summary>
        public static string FormatPriceText(double price, int point)
        {
            if (Double.IsNaN(price))
            {
                return Localization2.Translate("general.N_A");
            }

            return PriceFormatting.ToPriceString(price, point);
        }

        /// <summary>
        /// Gives the same result as FormatPriceText for every input.
        /// </summary>
        public static string FormatPriceOrNA(double price, int point)
        {
            if (Double.IsNaN(price))
            {
                return Localization2.Translate("general.N_A");
            }

            return PriceFormatting.ToPriceString(price, point);
        }

        public static string FormatPriceDefault(double price)
        {
            // The decimals come from the value itself through Utils.GetDecimalPlaces, not from any
            // instrument's precision.
            return FormatPriceText(price, Utils.GetDecimalPlaces((decimal)price));
        }

        /// <summary>A value with the given number of decimals, N/A for NaN (= FormatPriceText).</summary>
        public static string FormatValue(double value, int decimals) { return FormatPriceText(value, decimals); }
        public static string Format(double value, int decimals) { return FormatPriceText(value, decimals); }
        public static string FormatDecimal(double value, int decimals) { return FormatPriceText(value, decimals); }

        /// <summary>The name shown for the instrument (DisplayName: its alias, else short or full name).</summary>
        public string GetDisplayName() { return DisplayName; }

        /// <summary>
        /// Returns the signed tick distance from openPrice to lastPrice, multiplied by signOper; a
        /// zero openPrice or a NaN price gives 0. For a CachedInstrument with more than one tick
        /// entry, the distance is counted through the table, and because CaclulateTicks returns a
        /// size, the sign of the difference is applied afterwards. Any exception is logged, and the
        /// value computed so far (initially 0) is returned.
        /// </summary>
        public static decimal CalculateTicksMove(IInstrument instrument, double lastPrice, double openPrice, int signOper)
        {
            if (openPrice == 0 || Double.IsNaN(lastPrice) || Double.IsNaN(openPrice))
            {
                return decimal.Zero;
            }

            decimal num = default(decimal);
            try
            {
                CachedInstrument instrument2 = instrument as CachedInstrument;
                var diff = ((decimal)lastPrice) - ((decimal)openPrice);
                // An instrument that is not a CachedInstrument always takes the
                // Utils.AbsoluteToTicks branch, as does a table with a single entry.
                if (instrument2 != null && instrument2.variableTicks.Count > 1)
                {
                    if (instrument != null && instrument.PointSize != 0)
                    {
                        num = instrument.CaclulateTicks(openPrice, diff)*signOper*Math.Sign(diff);
                    }
                    else
                    {
                        // With a zero PointSize, the raw price difference times signOper is used
                        // as the count.
                        num = (((decimal)lastPrice) - ((decimal)openPrice)) * signOper;
                    }
                }
                else
                {
                    num = Utils.AbsoluteToTicks(instrument, diff * signOper, decimal.MinusOne);
                }

                // Fractional forex in TicksFractionalForForex mode with an odd precision keeps one
                // decimal, so 12.34 ticks becomes 12.3. Other forex and plain instruments round to
                // whole ticks, and options keep three decimals.
                if (instrument != null && instrument.AllowUseFractinalTicksForForex)
                {
                    if (instrument.getPrecision()%2 != 0 && Utils.OffsetMode == OffsetModeView.TicksFractionalForForex)
                    {
                        num = Math.Round(num, 1);
                    }
                    else
                    {
                        num = Math.Round(num, 0);
                    }
                }
                else if (instrument != null && instrument.isOptionSymbol())
                {
                    num = Math.Round(num, 3);
                }
                else
                {
                    num = Math.Round(num, 0);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
            return num;
        }

        /// <summary>
        /// Formats the price of this instrument to a string.
        /// </summary>
        public string formatPrice(double price, bool useVariableTickSize = true)
        {
            // NaN prints as the translated N/A. Otherwise the decimals come from the tick entry
            // covering the price when useVariableTickSize is true, and from getPrecision when it
            // is false.
            if (Double.IsNaN(price))
            {
                return Localization2.Translate("general.N_A");
            }
            return PriceFormatting.ToPriceString(price, useVariableTickSize ? CountDecimalPlaces(price) : getPrecision());
        }

        public string formatPricePrecision(double price)
        {
            // Infinity and NaN both print as the translated N/A before any decimals are worked
            // out.
            if (Double.IsInfinity(price) || Double.IsNaN(price)) return Localization2.Translate("general.N_A");

            // When the global UseInstrumentPrecision switch is on, formatPrice's tick-based
            // decimals are used and the search below is skipped.
            if (Utils.UseInstrumentPrecision)
                return formatPrice(price);

            // The decimals grow from getPrecision until the value scaled by 10^decimals has no
            // fraction left, capped at MaxDecimalPlaces. For example, price 1.25 with precision 0:
            // 1.25 has a fraction, so 1; 12.5 has one, so 2; 125 has none, so the result keeps two
            // decimals.
            int requiredPrecision = getPrecision();
            for (int i = requiredPrecision; i < MaxDecimalPlaces; i++)
            {
                var lastArg = ((decimal) (price*Math.Pow(10, requiredPrecision)));
                if (lastArg - (long) lastArg <= decimal.Zero)
                {
                    break;
                }

                requiredPrecision++;
            }
            
            return PriceFormatting.ToPriceString(price, requiredPrecision);
        }

        public string formatPrice(long price)
        {
            return numberFormatter.Format(price);
        }

        public string formatPrice(int price)
        {
            return numberFormatter.Format(price);
        }

        /// <summary>
        /// Always uses getPrecision, ignoring the tick table and the extended-precision search.
        /// </summary>
        public string formatPriceAnyCultural(double price)
        {
            return PriceFormatting.ToPriceString(price, getPrecision());
        }

        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        public InstrumentType getInstrumentType()
        {
            // Null when there is no data cache, or when the cache has no type for groupId.
            return FDataCache?.InstrumentTypes.GetInstrumentType(groupId);
        }

        public int getInstrumentGroupId()
        {
            // This and the next two lookups return -1 or an empty string when the data cache or
            // the instrument type for groupId is missing.
            var v = FDataCache?.InstrumentTypes.GetInstrumentType(groupId);
            if (v != null)
                return v.GroupId;

            return -1;
        }

        public int getInstrumentSuperGroupId()
        {
            var v = FDataCache?.InstrumentTypes.GetInstrumentType(groupId);
            if (v != null)
                return v.SuperGroupId;

            return -1;
        }

        public string getInstrumentGroupName()
        {
            var v = FDataCache?.InstrumentTypes.GetInstrumentType(groupId);
            if (v != null)
                return v.DisplayName;

            return "";
        }

        /// <summary>
        /// Maps InstrType to a settings key. The InstrType setter turns CFD_INDEX into EQUITIES and
        /// CFD_FUTURES into FUTURES, so CFDs use the Stocks and Futures settings. Returns null
        /// without a data cache, and logs when the cache holds no settings for the chosen key.
        /// </summary>
        public InstrumentTypeSettings getInstrumentTypeSettings()
        {
            if(FDataCache == null)
                return null;

            string instrumentTypeKey = null;
            if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FOREX)
                instrumentTypeKey = "Forex";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES)
                instrumentTypeKey = "Futures";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES)
                instrumentTypeKey = "Stocks";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD)
                instrumentTypeKey = "Forwards";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS)
                instrumentTypeKey = "Options";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FIXED_INCOME)
                instrumentTypeKey = "FixedIncome";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.ETF)
                instrumentTypeKey = "ETF";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.TBILL)
                instrumentTypeKey = "TBill";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SPOT)
                instrumentTypeKey = "Spot";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CORPORATE)
                instrumentTypeKey = "Corporate";
            else if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUND)
                instrumentTypeKey = "Fund";

            // Types without a mapping fall back to the type flags set in the constructor, but only
            // when FullName is set. If that gives no key either, "Stocks" is used below.
            if (instrumentTypeKey == null && FullName != null)
            {
                if (isForex)
                    instrumentTypeKey = "Forex";
                else if (isOption)
                    instrumentTypeKey = "Options";
                else if (isFuture)
                    instrumentTypeKey = "Futures";
            }

            if (string.IsNullOrEmpty(instrumentTypeKey))
                instrumentTypeKey = "Stocks";

            var instrumentGroupSettings = FDataCache?.InstrumentTypes.GetInstrumentTypeSettings(instrumentTypeKey);

            if (instrumentGroupSettings == null)
                Utils.LogError(string.Format("Instrument settings not created for {0} instrument type", instrumentTypeKey));

            return instrumentGroupSettings;
        }

        /// <summary>
        /// A stored message is cloned and returned as is, so values changed on this instance after
        /// that message are not in the result. The field-by-field build below applies when no
        /// message has been stored; its Name has the route suffix removed.
        /// </summary>
        public InstrumentMessage CreateInstrumentMessage()
        {
            if(lastMessage != null)
                return (InstrumentMessage)lastMessage.Clone();
            
            var messageInstrument = new InstrumentMessage();
            messageInstrument.Exp1 = exp1;
            messageInstrument.Exp2 = exp2;
            messageInstrument.AssetName = AssetName;
            messageInstrument.Id = InstrumentId;
            messageInstrument.Descr = description;
            messageInstrument.RoutesSupported = routesSupported;
            // RemoveRoute cuts at the last ":", so a FullName of "EUR/USD:R1" goes out as
            // "EUR/USD".
            messageInstrument.Name = RemoveRoute(FullName);
            messageInstrument.LotSize = LotSize;
            messageInstrument.TypeId = groupId;
            messageInstrument.PointSize = pointSize;
            messageInstrument.Precision = (byte)precision;
            messageInstrument.ShortSwapInfo = ShortSwapInfo;
            messageInstrument.SwapBuy = SwapBuy;
            messageInstrument.SwapSell = SwapSell;
            messageInstrument.TradingMode = TradingMode;
            messageInstrument.HistoryType = historyType;
            messageInstrument.DefaultChartHistoryType = defaultChartHistoryType;
            messageInstrument.TradableRoutes = tradableRoutes;
            messageInstrument.SwapType = SwapType;
            messageInstrument.InstrDateSettingsList = InstrDateSettingsList;
            messageInstrument.LotStep = (double)LotStep;
            messageInstrument.FuturesTickCoast = FuturesTickCoast;
            messageInstrument.DeliveryMethod = (byte)deliveryMethod;
            messageInstrument.TradingBalance = TradingBalance;
            messageInstrument.TradingExchange = TradingExchange;
            messageInstrument.MarketDataExchange = MarketDataExchange;
            messageInstrument.CountryId = CountryId;
            messageInstrument.PriceLimitMeasure = (global::Trading.PriceLimits.ResultCode)Limits.LimitKind;
            messageInstrument.HightLimit = Limits.UpperLimit;
            messageInstrument.LowLimit = Limits.LowerLimit;
            messageInstrument.IsHighLimitFrontEndValidationEnabled = Limits.CheckUpperLimit;
            messageInstrument.IsLowLimitFrontEndValidationEnabled = Limits.CheckLowerLimit;
            messageInstrument.VariableTickList = variableTicks;
            messageInstrument.AdditionalFields = additionalFields;
            messageInstrument.InstrType = instrType;
            messageInstrument.LockedBy = lockedBy;
            messageInstrument.TradingSessionsId = TradingSessionsId;
            messageInstrument.ContractMultiplier = ContractMultiplier;
            messageInstrument.ExerciseStyle = ExerciseStyle;
            messageInstrument.OptionTradingStyle = OptionTradingStyle;
            messageInstrument.InstrumentAdditionalInfo = InstrumentAdditionalInfo;
            messageInstrument.VolumeHistoryMode = VolumeHistoryMode;
            messageInstrument.QuotingType = QuotingType;
            messageInstrument.TradeSessionStatusId = TradeSessionStatusId;
            messageInstrument.ExchangeSessionName = ExchangeSessionName;
            messageInstrument.MaturityDate = MaturityDate;
            messageInstrument.PricingType = PricingType;
            messageInstrument.FaceValue = (long)FaceValue;
            messageInstrument.CouponRate = CouponRate;
            messageInstrument.CouponCycle = CouponCycle;
            messageInstrument.YieldRate = YieldRate;
            messageInstrument.AccruedInterest = AccruedInterest;
            messageInstrument.IssueDate = IssueDate;
            messageInstrument.DaysPerMonth = DaysPerMonth;
            messageInstrument.DaysPerYear = DaysPerYear;
            messageInstrument.InstrumentIndustry = InstrumentIndustry;
            messageInstrument.InstrumentSector = InstrumentSector;
            messageInstrument.IndustryCustomListId = IndustryCustomListId;
            messageInstrument.SectorCustomListId = SectorCustomListId;
            messageInstrument.Issuer = Issuer;
            messageInstrument.BondType = BondType;
            messageInstrument.BondSubType = BondSubType;
            messageInstrument.FractionalTypes = FractionalTypes;
            messageInstrument.ShortPositionInterest = ShortPositionInterest;
            messageInstrument.DailyAvailableForShort = DailyAvailableForShort;
            messageInstrument.SaveQuotesHistory = SaveQuotesHistory;
            messageInstrument.UseSessionPeriodForIntradayChart = UseSessionPeriodForIntradayChart;
            messageInstrument.LastTradeDate = LastTradeDate;

            // The aliases are handed over through GetClone; a missing alias set leaves the
            // message's field untouched.
            if(languageAliases != null)
                messageInstrument.LanguageAliases = languageAliases.GetClone();

            messageInstrument.LogoAddress = LogoAddress;
            messageInstrument.MarketCap = MarketCap;
            messageInstrument.PretradeRiskInfos = PretradeRiskInfos;
            messageInstrument.IsAllowCustomSLTPTriggerPrice = IsAllowCustomSLTPTriggerPrice;
            messageInstrument.AllowExerciseForItmOption = AllowExerciseForItmOption;
            messageInstrument.IsHistorySavingDisabled = IsHistorySavingDisabled;
            messageInstrument.IsCommentEnabled = IsCommentEnabled;
            messageInstrument.CouponDatePrevUTC = CouponDatePrevUTC;
            messageInstrument.CouponDateNextUTC = CouponDateNextUTC;
            messageInstrument.IsAllowOTHTrading = IsAllowOTHTrading;

            return messageInstrument;
        }

        /// <summary>
        /// Applies a full instrument message, then the current contract's date settings, then
        /// raises Update. Nullable message fields (limits, delivery method, lock) are applied only
        /// when present, so absent ones keep earlier values. Update can also fire earlier, from the
        /// locked setter and from SetSession.
        /// </summary>
        public void UpdateByMessage(InstrumentMessage mess)
        {
            lastMessage = mess;
            // Both values are resolved before Exp2 is assigned. ResolveExp1 compares against the
            // raw message Exp2, and the Exp2 setter then looks up the asset for the resolved name.
            string expr2 = ResolveExp1(mess.Exp1, mess.Exp2);
            string expr3 = ResolveExp2(mess.Exp2);
            exp1 = expr2;
            Exp2 = expr3;
            crossRateKey = new CrossRateKey(expr2, expr3);
            AssetName = mess.AssetName;
            InstrumentId = mess.Id;
            ISIN = mess.ISIN;
            // Each limit part is applied only when the message carries it, so a partial message
            // leaves the other limit values as they were.
            if (mess.PriceLimitMeasure != null)
                Limits.LimitKind = (QuoteFeedState)mess.PriceLimitMeasure;

            if (mess.HightLimit != null)
                Limits.UpperLimit = (double)mess.HightLimit;

            if (mess.LowLimit != null)
                Limits.LowerLimit = (double)mess.LowLimit;

            if (mess.IsHighLimitFrontEndValidationEnabled != null)
                Limits.CheckUpperLimit = (bool)mess.IsHighLimitFrontEndValidationEnabled;

            if (mess.IsLowLimitFrontEndValidationEnabled != null)
                Limits.CheckLowerLimit = (bool)mess.IsLowLimitFrontEndValidationEnabled;

            description = mess.Descr;
            routesSupported = mess.RoutesSupported;
            // Only an empty FullName is replaced, so a name that already carries its ":route"
            // suffix keeps it across updates.
            if (string.IsNullOrEmpty(FullName))
                FullName = mess.Name;

            LotSize = mess.LotSize;
            groupId = mess.TypeId;
            pointSize = mess.PointSize;
            precision = mess.Precision;
            pipsSizeSpecified = mess.PipsSizeSpecified;
            // A precision of 0 from the message is treated as unset and recomputed from the first
            // entry of the message's tick list, or from its point size when that list is empty.
            if (precision == 0)
            {
                precision = CalculatePrecisionFromTicks(mess.PointSize, mess.VariableTickList);
            }
            ShortSwapInfo = mess.ShortSwapInfo;
            SwapBuy = mess.SwapBuy;
            SwapSell = mess.SwapSell;
            instrDateSettingsList = mess.InstrDateSettingsList;
            // The current contract is chosen before TradingMode is written. Its mode wins over the
            // message's, though ApplyInstrDateSettings below may still replace it with a
            // strike-level mode.
            InstrDateSettings instrDate = FindCurrentDateSettings();
            TradingMode tm = instrDate != null ? instrDate.TradingMode : mess.TradingMode;
            TradingPositionType = mess.TradingPositionType;
            historyType = mess.HistoryType;
            // 0 means unset and becomes 1, which FieldType maps to Bid.
            if (historyType == 0)
                historyType = 1;

            defaultChartHistoryType = mess.DefaultChartHistoryType;
            // Falls back to historyType after that value has had its own 0-to-1 default applied.
            if (defaultChartHistoryType == 0)
                defaultChartHistoryType = historyType;
            InstrType = mess.InstrType;
            tradableRoutes = mess.TradableRoutes;
            SwapType = mess.SwapType;
            TradingExchange = mess.TradingExchange;
            MarketDataExchange = mess.MarketDataExchange;
            CountryId = mess.CountryId;
            LotStep = (decimal)mess.LotStep;
            // An absent underlier id becomes an empty string, which ResolveForwardBaseInstrument
            // and the ForwardBaseInstrument getter treat as no underlier.
            forwardBaseInstrumentId = mess.ForwardBaseInstrumentID != null ? mess.ForwardBaseInstrumentID.Value.ToString() : "";
            // Uses the RouteId the constructor set before calling this method, together with the
            // chosen contract's underlier tradable id.
            ResolveForwardBaseInstrument(instrDate);

            // expDates is rebuilt only when the message brings date settings, one entry per
            // contract month. Otherwise the previous list stays.
            if (InstrDateSettingsList != null && InstrDateSettingsList.Count > 0)
            {
                expDates = new List<OrderTypes.ExpiryDate>();
                for (int i = 0; i < InstrDateSettingsList.Count; i++)
                    expDates.Add(new OrderTypes.ExpiryDate(
                         InstrDateSettingsList[i].ContractMonthDate,
                         SeriesGroupName));
            }

            // A null LockedBy leaves the lock as it is. An empty string clears it, any other text
            // sets the literal "true", and the locked setter raises Update when the value changes.
            if (mess.LockedBy != null)
                locked = mess.LockedBy != "" ? "true" : null;

            FuturesTickCoast = mess.FuturesTickCoast;

            // A missing or empty tick list becomes one entry spanning all prices, with the
            // instrument's pointSize and a cost of 1.0. FindTick, MinimumPointSize and the tick
            // walks therefore have an entry to work with after this step.
            if (mess.VariableTickList == null || mess.VariableTickList.Count == 0)
                variableTicks = new List<VariableTick>() { new VariableTick(Double.NegativeInfinity, Double.PositiveInfinity, true, pointSize, 1.0) };
            else
                variableTicks = mess.VariableTickList;

            additionalFields = mess.AdditionalFields;
            // The flags are loaded from the same additional-field map that is stored just above.
            SMFlags.LoadFlags(mess.AdditionalFields);
            // Matches after trimming and lower-casing, so " Yes " turns the option on and a
            // missing key turns it off.
            useUnspreadedPrice = additionalFields != null && additionalFields.ContainsKey("Show unspreaded price") && additionalFields["Show unspreaded price"].Trim().ToLower() == "yes";
            if (mess.DeliveryMethod != null)
                DeliveryMethod = mess.DeliveryMethod.Value;
            CurPriceSource = mess.CurPriceSource;
            TradingBalance = mess.TradingBalance;
            TradingSessionsId = mess.TradingSessionsId;

            var tempDataCache = DataCache;

            // An unknown session id, or no data cache, keeps the previous Session. SetSession
            // raises Update by itself.
            Session session = (tempDataCache == null ? null : tempDataCache.GetSession(mess.TradingSessionsId));
            if (session != null)
                SetSession(session);

            // -1 when the message has no status, which the static session helpers treat as no
            // session status.
            TradeSessionStatusId = mess.TradeSessionStatusId ?? -1;
            // The ExchangeSessionName setter updates the CB Auction start time and raises
            // ExchangeSessionNameUpdated on every assignment.
            ExchangeSessionName = mess.ExchangeSessionName;

            // Assigned after Exp2 is resolved, because the setter forces FullyClosed for the
            // placeholder non-fixed instrument.
            TradingMode = tm;
            // Runs after TradingMode, so date-level and strike-level settings can override the
            // mode, lots, ticks, limits and descriptions applied from the message.
            ApplyInstrDateSettings(this, instrDate, mess);
            UseOptionDescription = mess.UseOptionDescription ?? false;
            // A 0 multiplier becomes 1, so values scaled by ContractMultiplier are not zeroed.
            ContractMultiplier = mess.ContractMultiplier == 0 ? 1 : mess.ContractMultiplier;
            MaturityDate = mess.MaturityDate;
            PricingType = mess.PricingType;
            FaceValue = mess.FaceValue;
            CouponRate = mess.CouponRate;
            CouponCycle = mess.CouponCycle;
            AccruedInterest = mess.AccruedInterest;
            IssueDate = mess.IssueDate;
            DaysPerMonth = mess.DaysPerMonth;
            DaysPerYear = mess.DaysPerYear;
            Issuer = mess.Issuer;
            BondType = mess.BondType;
            BondSubType = mess.BondSubType;
            FractionalTypes = mess.FractionalTypes;
            // For forwards, the message's last trade date and maturity override what
            // ApplyInstrDateSettings wrote from the date settings.
            if (instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD)
            {
                LastTradeDate = mess.LastTradeDate;
                ExpDateReal = mess.MaturityDate;
            }
            // Unlike the constructor's merge, each entry here replaces any existing one with the
            // same NameKey.
            if (mess.InstrumentAdditionalInfo != null)
            {
                foreach (var item in mess.InstrumentAdditionalInfo)
                {
                    InstrumentAdditionalInfo[item.Value.NameKey] = item.Value;
                }
            }
            // QuotingType.None picks a default by type: Both for futures, CFD futures, options,
            // spread bets and forwards, and Bid for every other type.
            quotingType = mess.QuotingType == QuotingType.None
                ? ((instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES || instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD_FUTURES || instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS || instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.SPREADBET || instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD) ? QuotingType.Both : QuotingType.Bid)
                : mess.QuotingType;
            OptionTradingStyle = mess.OptionTradingStyle;
            ExerciseStyle = mess.ExerciseStyle;
            VolumeHistoryMode = mess.VolumeHistoryMode;
            // Replaced on every message; a message without aliases clears earlier ones.
            languageAliases = mess.LanguageAliases != null ? mess.LanguageAliases.GetClone() : null;
            InstrumentIndustry = mess.InstrumentIndustry;
            InstrumentSector = mess.InstrumentSector;
            IndustryCustomListId = mess.IndustryCustomListId;
            SectorCustomListId = mess.SectorCustomListId;
            ShortPositionInterest = mess.ShortPositionInterest;
            DailyAvailableForShort = mess.DailyAvailableForShort;
            SaveQuotesHistory = mess.SaveQuotesHistory;
            UseSessionPeriodForIntradayChart = mess.UseSessionPeriodForIntradayChart;
            LogoAddress = mess.LogoAddress;
            MarketCap = mess.MarketCap;
            PretradeRiskInfos = mess.PretradeRiskInfos;
            IsAllowCustomSLTPTriggerPrice = mess.IsAllowCustomSLTPTriggerPrice;
            AllowExerciseForItmOption = mess.AllowExerciseForItmOption;
            IsHistorySavingDisabled = mess.IsHistorySavingDisabled;
            IsCommentEnabled = mess.IsCommentEnabled;
            CrossRateForPositionsType = mess.CrossRateForPositionsType;
            CouponDatePrevUTC = mess.CouponDatePrevUTC;
            CouponDateNextUTC = mess.CouponDateNextUTC;
            IsAllowOTHTrading = mess.IsAllowOTHTrading;

            // Route hiding is recomputed only when the message allows it; otherwise
            // IsHideRouteMode keeps its value.
            if (mess.AllowUpdateHideRouteMode)
                UpdateHideRouteMode();

            // Raised last, after every field including the date-level overrides has been applied.
            OnUpdate();
        }


        public void SetSession(Session session)
        {
            // The private setter is used here, so this method is the only way to change Session
            // from outside, and it always raises Update.
            Session = session;
            OnUpdate();
        }

        private InstrDateSettings FindCurrentDateSettings()
        {
            List<InstrDateSettings> settingsList = instrDateSettingsList;
            // Returns null without settings, and the first entry when UseFirstDateSettings is on.
            if (settingsList == null || settingsList.Count == 0)
                return null;

            if (UseFirstDateSettings)
                return settingsList[0];

            InstrDateSettings result = null;
            // Server time is shifted by the DCache's TimeZoneOffset hours before comparing it with
            // the first-trade dates.
            var timeUTC = Utils.ServerTime;
            var timeZone = UserSession.Current.DCache;
            if (timeZone != null)
                timeUTC = timeUTC.AddHours(timeZone.TimeZoneOffset);

            // An entry is skipped when it is not the instrument's current ContractMonthDate and
            // its FirstTradeDate has already been reached. The result is the current contract if
            // it is met first, or else the first entry not yet trading; when every entry is
            // skipped, the result is null.
            for (int i = 0; i < settingsList.Count; i++)
            {
                // проверим дату
                if (ContractMonthDate != settingsList[i].ContractMonthDate && timeUTC >= settingsList[i].FirstTradeDate)
                {
                    continue;
                }
                result = settingsList[i];
                break;
            }
            return result;
        }

        private void ResolveForwardBaseInstrument(InstrDateSettings ds)
        {
            // forwardBaseInstrument is left unchanged when there are no date settings, no data
            // cache or no underlier id, or when the instrument is the placeholder non-fixed one.
            if (ds == null)
                return;

            var tempFDataCache = FDataCache;

            if (tempFDataCache == null)
                return;

            if (string.IsNullOrEmpty(forwardBaseInstrumentId))
                return;

            if (Exp2 == FakeNonFixedInstrumentName)
                return;

            // Looks up the underlier by id, by this instrument's RouteId and by the contract's
            // underlier tradable id. The lookup may store null, which the ForwardBaseInstrument
            // getter retries.
            forwardBaseInstrument = tempFDataCache?.Instruments.FindInstrumentForUnderlier(forwardBaseInstrumentId, RouteId, ds?.UnderlierTradableId);
        }

        /// <summary>
        /// Static, so it can be applied to any CachedInstrument. Without date settings, only the
        /// message's lot limits are applied. With them, contract dates, limits, lot and tick
        /// parameters come from the settings. For options with a positive strike, the matching
        /// strike entry then supplies put or call lot limits, fields, ISIN, session status,
        /// description and trading mode; for futures, the settings supply the lot limits and
        /// fields.
        /// </summary>
        public static void ApplyInstrDateSettings(CachedInstrument der_instr, InstrDateSettings ds, InstrumentMessage mess)
        {
            if (der_instr == null)
                return;

            if (ds == null)
            {
                // Without date settings, the lot limits come straight from the message and nothing
                // else is touched.
                der_instr.MinimalLot = (decimal?)mess.MinimalLot;
                der_instr.MaximalLot = mess.MaxLot;
                der_instr.MaxLotInCash = mess.MaxLotInCash;
                return;
            }

            der_instr.ContractID = ds.ContractID;
            der_instr.ExpDate = ds.ContractMonthDate;
            der_instr.ExpDateReal = ds.ExpirationDate;
            der_instr.MaturityDate = ds.MaturityDate;
            // The contract's expiration date is pushed into the description as ticks, so the
            // description identifies the contract.
            der_instr.InstrumentDescription.SetExpire(ds.ExpirationDate.Ticks);
            if (mess.ForwardBaseInstrumentID != null)
                der_instr.InstrumentDescription.SetUnderlierInstrumentId(mess.ForwardBaseInstrumentID.Value.ToString());
            der_instr.DeliveryStatus = ds.DeliveryStatus;
            der_instr.ContractMonthDate = ds.ContractMonthDate;
            der_instr.LastTradeDate = ds.LastTradeDate;
            der_instr.SettlementDate = ds.SettlementDate;
            der_instr.NoticeDate = ds.NoticeDate;
            der_instr.FirstTradeDate = ds.FirstTradeDate;
            der_instr.AutoCloseDate = ds.AutoCloseDate;
            // The ISIN is taken from the settings here and may be replaced again by the strike's
            // put or call ISIN below.
            der_instr.ISIN = ds.ISIN;
            if (ds.PriceLimitMeasure != null)
                der_instr.Limits.LimitKind = (QuoteFeedState)ds.PriceLimitMeasure;

            if (ds.HightLimit != null)
                der_instr.Limits.UpperLimit = (double)ds.HightLimit;

            if (ds.LowLimit != null)
                der_instr.Limits.LowerLimit = (double)ds.LowLimit;

            if (ds.IsHighLimitFrontEndValidationEnabled != null)
                der_instr.Limits.CheckUpperLimit = (bool)ds.IsHighLimitFrontEndValidationEnabled;

            if (ds.IsLowLimitFrontEndValidationEnabled != null)
                der_instr.Limits.CheckLowerLimit = (bool)ds.IsLowLimitFrontEndValidationEnabled;

            // The date-level mode overrides the one UpdateByMessage assigned; a strike-level mode
            // may override it once more at the end.
            der_instr.TradingMode = ds.TradingMode;
            if (ds.LotSize != null)
                der_instr.LotSize = (int)ds.LotSize.Value;

            if (ds.PointSize != null)
                der_instr.PointSize = (double)ds.PointSize.Value;

            if (ds.LotStep != null)
                der_instr.LotStep = (decimal)ds.LotStep.Value;

            if (ds.FuturesTickCoast != null)
                der_instr.FuturesTickCoast = (double)ds.FuturesTickCoast.Value;

            // Tick table priority: the settings' own table first. Failing that, one whole-range
            // entry built from point size and tick cost when both are given. Otherwise the table
            // stays as UpdateByMessage left it.
            if (ds.VariableTicks != null)
                der_instr.VariableTickList = ds.VariableTicks;
            else if (ds.PointSize != null && ds.FuturesTickCoast != null)
                der_instr.VariableTickList = new List<VariableTick>()
                { new VariableTick(double.NegativeInfinity, double.PositiveInfinity, true, ds.PointSize.Value, ds.FuturesTickCoast.Value)};

            // Precision is recomputed whenever point size or ticks came with the settings.
            // CalculatePrecisionFromTicks reads the first entry of the settings' ticks or the
            // instrument's current table, and the settings' point size only when that table is
            // empty.
            if (ds.PointSize != null || ds.VariableTicks != null)
            {
                int tikPrecision = CalculatePrecisionFromTicks(ds.PointSize != null ? ds.PointSize.Value : 0,
                    ds.VariableTicks != null ? ds.VariableTicks : der_instr.VariableTickList);

                der_instr.setPrecision(tikPrecision);
            }

            der_instr.TradeSessionStatusId = ds.TradeSessionStatusId ?? -1;
            der_instr.ExchangeSessionName = ds.ExchangeSessionName;

            // These locals stay null unless the option-strike or futures branch fills them. Any
            // other type, or an option with no matching strike, therefore ends with MinimalLot,
            // MaximalLot and MaxLotInCash set to null.
            double? strikeLot = null;
            int? minLot = null;
            double? lotInCash = null;
            int? strikeTradeSessionStatusId = null;
            string strikeExchangeSessionName = null;
            string strikePutCallDescription = null;
            TradingMode? strikePutCallTradingMode = null;

            // A StrikePrice of 0 or less skips the strike lookup entirely.
            if (der_instr.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS && der_instr.StrikePrice > 0)
            {
                foreach (var i in ds.StrikePricesList)
                {
                    // A strike matches on both StrikeVersion and StrikePrice, and the first match
                    // wins. PutCall 1 selects the put-side values; any other value selects the
                    // call side.
                    if (i.StrikeVersion == der_instr.StrikeVersion && i.StrikePrice == der_instr.StrikePrice)
                    {
                        if (der_instr.PutCall == 1)
                        {
                            strikeLot = i.MinimalLotPut;
                            minLot = i.MaximalLotPut;
                            lotInCash = i.MaxLotInCashPut;
                            der_instr.AdditionalFields = i.ExtFieldsPut;
                            strikeTradeSessionStatusId = i.TradeSessionStatusIdPut;
                            strikeExchangeSessionName = i.ExchangeSessionNamePut;
                            der_instr.ISIN = i.ISINPut;
                            strikePutCallDescription = i.DescriptionPut;
                            strikePutCallTradingMode = i.TradingModePut;
                        }
                        else
                        {
                            strikeLot = i.MinimalLotCall;
                            minLot = i.MaximalLotCall;
                            lotInCash = i.MaxLotInCashCall;
                            der_instr.AdditionalFields = i.ExtFieldsCall;
                            strikeTradeSessionStatusId = i.TradeSessionStatusIdCall;
                            strikeExchangeSessionName = i.ExchangeSessionNameCall;
                            der_instr.ISIN = i.ISINCall;
                            strikePutCallDescription = i.DescriptionCall;
                            strikePutCallTradingMode = i.TradingModeCall;
                        }
                        break;
                    }
                }
            }
            else if (der_instr.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES)
            {
                strikeLot = ds.MinimalLot;
                minLot = ds.MaximalLot;
                lotInCash = ds.MaxLotInCash;
                der_instr.AdditionalFields = ds.AdditionalFields;
            }

            // A strike-level status of null or -1 keeps the value taken from the date settings
            // above.
            if (strikeTradeSessionStatusId != null && strikeTradeSessionStatusId != -1)
                der_instr.TradeSessionStatusId = strikeTradeSessionStatusId.Value;

            if (!string.IsNullOrEmpty(strikeExchangeSessionName))
                der_instr.ExchangeSessionName = strikeExchangeSessionName;

            // Assigned unconditionally, so null locals clear the lot limits that the message or an
            // earlier update set.
            der_instr.MaximalLot = minLot;
            der_instr.MinimalLot = (decimal?)strikeLot;
            der_instr.MaxLotInCash = lotInCash;
            // Description precedence runs from lowest to highest. The message's Descr comes first,
            // then the settings' Description (both also set SeriesDescription), then the strike's
            // put or call description, which sets Description only.
            if (!string.IsNullOrEmpty(mess.Descr))
            {
                der_instr.Description = der_instr.SeriesDescription = mess.Descr;
            }
            if (!string.IsNullOrEmpty(ds.Description))
            {
                der_instr.Description = der_instr.SeriesDescription = ds.Description;
            }

            if (!string.IsNullOrEmpty(strikePutCallDescription))
                der_instr.Description = strikePutCallDescription;

            if (strikePutCallTradingMode != null)
                der_instr.TradingMode = strikePutCallTradingMode.Value;
        }

        /// <summary>
        /// Standard futures month letters: 1 gives F, 3 gives H and 12 gives Z. Any value outside
        /// 1..12 gives an empty string.
        /// </summary>
        public static string GetMonthCode(int month)
        {
            switch (month)
            {
                case 1: return "F";
                case 2: return "G";
                case 3: return "H";
                case 4: return "J";
                case 5: return "K";
                case 6: return "M";
                case 7: return "N";
                case 8: return "Q";
                case 9: return "U";
                case 10: return "V";
                case 11: return "X";
                case 12: return "Z";
                default: return "";
            }
        }

        public static string GetFutureCode(DateTime dt)
        {
            // The month letter followed by the last digit of the year, so a December date in a
            // year ending in 9 gives "Z9".
            return GetMonthCode(dt.Month) + (dt.Year % 10).ToString();
        }

        public LorbeVik.Cache.Instruments.InstrumentTypeEnum InstrType
        {
            get
            {
                return instrType;
            }
            set
            {
                // OriginalInstrType keeps the type as received. CFD_INDEX is stored as EQUITIES
                // and CFD_FUTURES as FUTURES, with IsCfd set, so type checks elsewhere treat CFDs
                // like their underlying kind. This setter only ever sets IsCfd to true.
                instrType = value;
                OriginalInstrType = instrType;
                if (instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD_INDEX)
                {
                    instrType = LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES;
                    IsCfd = true;
                }
                if (instrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.CFD_FUTURES)
                {
                    instrType = LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES;
                    IsCfd = true;
                }
            }
        }

        public bool UseFirstDateSettings
        {
            get
            {
                return this.useFirstDateSettings;
            }
            set
            {
                this.useFirstDateSettings = value;
            }
        }

        public LorbeVik.Cache.Instruments.InstrumentTypeEnum OriginalInstrType
        {
            get
            {
                return this.originalInstrType;
            }
            set
            {
                this.originalInstrType = value;
            }
        }

        public bool IsCfd
        {
            get
            {
                return isCfd;
            }
            set
            {
                isCfd = value;
            }
        }

        public DateTime ExpDate
        {
            get { return expDate; }
            set { expDate = value; }
        }

        public DateTime ExpDateReal
        {
            get { return expDateReal; }
            set { expDateReal = value; }
        }

        public int DeliveryStatus
        {
            get { return deliveryStatus; }
            set { deliveryStatus = value; }
        }

        public DateTime ContractMonthDate
        {
            get { return contractMonthDate; }
            set { contractMonthDate = value; }
        }

        public DateTime LastTradeDate
        {
            get { return lastTradeDate; }
            set { lastTradeDate = value; }
        }

        public DateTime SettlementDate
        {
            get { return settlementDate; }
            set { settlementDate = value; }
        }

        public DateTime NoticeDate
        {
            get { return noticeDate; }
            set { noticeDate = value; }
        }

        public DateTime FirstTradeDate
        {
            get { return firstTradeDate; }
            set { firstTradeDate = value; }
        }

        public DateTime AutoCloseDate
        {
            get { return autoCloseDate; }
            set { autoCloseDate = value; }
        }

        public string StrikeVersion
        {
            get { return strikeVersion; }
            set { strikeVersion = value; }
        }

        public double StrikePrice
        {
            get { return strikePrice; }
            set { strikePrice = value; }
        }

        public int PutCall
        {
            get { return putCall; }
            set { putCall = value; }
        }

        public LorbeVik.Cache.Instruments.OptionTypeEnum OptionType
        {
            get { return optionType; }
            set { optionType = value; }
        }

        public double FaceValueMultiplier
        {
            get
            {
                // For example, a face value of 1000 with percentage pricing gives 10. Any other
                // pricing, including none, gives 1.
                return PricingType == PricingKind.Percentage ? FaceValue / 100.0 : 1;
            }
        }

        public bool InstrumentDayBarMessageUpdateMode
        {
            get
            {
                return instrumentDayBarMessageUpdateMode;
            }
            set
            {
                // The mode is also pushed into the Level1 calculator and freezes or unfreezes the
                // day-info store. Both must exist before the first assignment, which the
                // constructor ensures.
                instrumentDayBarMessageUpdateMode = value;
                level1Calculator.InstrumentDayBarMessageUpdateMode = value;
                instrumentDayInfoStore.IsFrozen = value;
            }
        }

        public bool isForexSymbol()
        {
            return isForex;
        }

        public bool isFutureOrOption()
        {
            // Futures here include CFD futures, because the constructor sets isFuture for both
            // types.
            if (isOption || isFuture)
            {
                return true;
            }
            return false;
        }

        public bool isOptionSymbol()
        {
            return isOption;
        }

        public bool isFutureSymbol()
        {
            return isFuture;
        }

        public Quote1Message LastQuote
        {
            get
            {
                return LastQuote2;
            }
        }

        public Level1Calculator Level1
        {
            get
            {
                return level1Calculator;
            }
        }

        public InstrumentQuoteState3 InstrumentDayInfo
        {
            get
            {
                return instrumentDayInfoStore;
            }
        }

        public InstrumentQuoteState2 DataSourceCalculator
        {
            get
            {
                return dataSourceCalculator.Value;
            }
        }

        /// <summary>
        /// Возвращает последнее котирование с дополнительной валидацией (последняя, валидная или невалидная котировка). 
        /// </summary>
        public Quote1Message GetLastQuote(QuoteValid valid)
        {
            switch (valid)
            {
                // UpdateLastQuote clears lastInvalidQuote on every valid quote, so a non-null
                // value is newer than LastQuote2. Last therefore returns the newest quote of
                // either kind.
                case QuoteValid.Last:
                    return lastInvalidQuote ?? LastQuote2;
                case QuoteValid.Valid:
                    return LastQuote2;
                case QuoteValid.Invalid:
                    return lastInvalidQuote;
                case QuoteValid.ValidForMarket:
                    // Sides that are NaN are filled with the Level1 last price. Without a last
                    // price, Bid is preferred over Ask, and 0 is the last resort. For example, Ask
                    // NaN, Bid 1.10 and no last price make both sides 1.10. Without an invalid
                    // quote, the valid one is returned as is.
                    if (lastInvalidQuote != null)
                    {
                        var quote = (Quote1Message) lastInvalidQuote.GetClone();
                        var lastPrice = Level1.getLastPrice(null, true);
                        if (Double.IsNaN(lastPrice))
                        {
                            lastPrice = 0;
                            if (!Double.IsNaN(quote.Ask))
                            {
                                lastPrice = quote.Ask;
                            }
                            if (!Double.IsNaN(quote.Bid))
                            {
                                lastPrice = quote.Bid;
                            }
                        }
                        if (Double.IsNaN(quote.Ask))
                        {
                            quote.Ask = lastPrice;
                        }
                        if (Double.IsNaN(quote.Bid))
                        {
                            quote.Bid = lastPrice;
                        }
                        return quote;
                    }
                    return LastQuote2;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Возвращает последнее валидное котирование с дополнительной валидацией для Market ордера. 
        /// </summary>
        public Quote1Message GetLastValidQuote(int orderType)
        {
            // Returns the valid quote if there is one. Without one, only order type 10031 gets the
            // filled ValidForMarket quote, and any other type gets null.
            return LastQuote ?? (orderType == 10031 ? GetLastQuote(QuoteValid.ValidForMarket) : null);
        }

        /// <summary>
        /// Возвращает последнее котирование с дополнительной валидацией (последняя, валидная или невалидная котировка для Market ордера). 
        /// </summary>
        public Quote1Message GetLastQuote(int orderType)
        {
            // Order type 10031 asks for ValidForMarket; every other type gets the newest quote of
            // either kind.
            return orderType == 10031 ? GetLastQuote(QuoteValid.ValidForMarket) : GetLastQuote(QuoteValid.Last);
        }

        public Quote1Message FirstQuote
        {
            get { return firstQuote; }
        }

        public CrossRateKey CrossRateKey
        {
            get { return crossRateKey; }
        }

        public string Exp1
        {
            get { return exp1; }
        }

        string ResolveExp1(string exp1, string exp2)
        {
            // An explicit Exp1 that differs from Exp2 wins. Otherwise non-forex instruments use
            // ShortName, and forex pairs use the part before "/", so "EUR/USD" gives "EUR". A
            // forex name without "/" gives the data cache's base currency, or null without a
            // cache.
            if (!string.IsNullOrEmpty(exp1) && exp1 != exp2)
                return exp1;

            if (!isForexSymbol())
                return ShortName;

            var separator = ShortName.IndexOf("/");
            if (separator == -1)
                return FDataCache?.BaseCurrency;
            return ShortName.Substring(0, separator);
        }

        public string Exp2
        {
            get { return exp2; }
            private set
            {
                exp2 = value;
                // Without a DataCache the asset keeps its previous value. With one, the asset is
                // replaced by the lookup for the new name, which may be null.
                if(DataCache != null)
                    asset = DataCache.FindAssetByName(exp2);
            }
        }

        string ResolveExp2(string exp2)
        {
            // A non-empty Exp2 is kept. Otherwise forex "EUR/USD" gives "USD", while non-forex
            // instruments and forex names without "/" take the base currency.
            if (!string.IsNullOrEmpty(exp2))
                return exp2;

            if (!isForexSymbol())
                return FDataCache?.BaseCurrency;

            var separator = ShortName.IndexOf("/");
            if (separator == -1)
                return FDataCache?.BaseCurrency;
            return ShortName.Substring(separator + 1);
        }

        public string AssetName
        {
            get { return assetName; }
            private set { assetName = value; }
        }

        public int LotSize
        {
            get
            {
                // A stored lot size of 0 reads as 1, so lot arithmetic never multiplies by zero.
                if (lotSize != 0)
                {
                    return lotSize;
                }
                return 1;
            }
            set
            {
                lotSize = value;
            }
        }

        public decimal LotStep
        {
            get
            {
                // A negative lot step (the default -1) reads the instrument type's LotStep, which
                // relies on getInstrumentTypeSettings finding settings.
                return lotStep < decimal.Zero ? getInstrumentTypeSettings().LotStep : lotStep;
            }
            set
            {
                lotStep = value;
            }
        }

        public TradingMode TradingMode
        {
            get
            {
                return tradingMode;
            }
            set
            {
                // Exp2 must already be resolved here. A placeholder non-fixed instrument is forced
                // to FullyClosed whatever mode is assigned.
                if (Exp2 == FakeNonFixedInstrumentName)
                {
                    tradingMode = TradingMode.FullyClosed;
                }
                else
                {
                    tradingMode = value;
                }
            }
        }

        public TradingPositionType TradingPositionType
        {
            get
            {
                return tradingPositionType;
            }
            set
            {
                tradingPositionType = value;
            }
        }

        public string ShortSwapInfo
        {
            get
            {
                return shortSwapInfo;
            }
            set
            {
                shortSwapInfo = value;
            }
        }

        public double SwapBuy
        {
            get
            {
                return swapBuy;
            }
            set
            {
                swapBuy = value;
            }
        }

        public double SwapSell
        {
            get
            {
                return swapSell;
            }
            set
            {
                swapSell = value;
            }
        }

        public AccountPositionCache PositionsTotalInfo
        {
            get { return positionsTotalInfo; }
        }

        #endregion // Methods

        public override string ToString()
        {
            return FullName;
        }

        public int HistoryType
        {
            get { return historyType; }
        }

        public int DefaultChartHistoryType
        {
            get { return defaultChartHistoryType; }
        }

        public com.TalnoNor.Trading.cash.FieldType FieldType
        {
            get
            {
                // HistoryType 4 maps to LastPrice and 1000 maps to Ask. Any other value, including
                // the default 1, maps to Bid.
                var historyTypefieldType = HistoryType;
                switch (historyTypefieldType)
                {
                    case 4: return com.TalnoNor.Trading.cash.FieldType.LastPrice;
                    case 1000: return com.TalnoNor.Trading.cash.FieldType.Ask;
                    default: return com.TalnoNor.Trading.cash.FieldType.Bid;
                }
            }
        }

        #region InstrumentMethods

        public bool IsSubscribed()
        {
            // Only a quote cache that is also a MarketDataSource can answer; any other cache, or
            // none, gives false.
            var cache = quoteCache as MarketDataSource;
            return cache != null && cache.IsSubscribed(this != null ? InstrumentDescription : null, TypeMappings.ToHistoryType(HistoryType));
        }

        public void SubscribeListener(IQuoteListener listener, TradeHistory.SubscriptionFlags flag, SubscriptionSource source = default(SubscriptionSource), bool removeOnWorkspaceChange = true)
        {
            // Without a quote cache nothing is subscribed. The instrument's description is the key
            // the cache subscribes under.
            quoteCache?.SubscribeListener(instrumentDescription, listener, flag, source);
        }

        public void UnsubscribeListener(IQuoteListener listener, TradeHistory.SubscriptionFlags flag, SubscriptionSource source = default(SubscriptionSource))
        {
            quoteCache?.UnsubscribeListener(instrumentDescription, listener, flag, source);
        }

        public void SubscribeQuoteRequestListener(IQuoteListener listener)
        {
            // Quote requests subscribe and unsubscribe with the Quote1 flag only.
            quoteCache?.SubscribeListener(instrumentDescription, listener, SubscriptionFlags.Quote1);
        }

        public void UnsubscribeQuoteRequestListener(IQuoteListener listener)
        {
            quoteCache?.UnsubscribeListener(instrumentDescription, listener, SubscriptionFlags.Quote1);
        }


        /// <summary>
        /// Uses the same compare-exchange loop as Update, so concurrent add and remove calls do not
        /// drop handlers.
        /// </summary>
        public event System.Action NewQuote
        {
            add
            {
                Action action = this.newQuoteHandler;
                Action action2;
                do
                {
                    action2 = action;
                    Action value2 = (Action)System.Delegate.Combine(action2, value);
                    action = System.Threading.Interlocked.CompareExchange<Action>(ref this.newQuoteHandler, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                Action action = this.newQuoteHandler;
                Action action2;
                do
                {
                    action2 = action;
                    Action value2 = (Action)System.Delegate.Remove(action2, value);
                    action = System.Threading.Interlocked.CompareExchange<Action>(ref this.newQuoteHandler, value2, action2);
                }
                while (action != action2);
            }
        }
        /// <summary>
        /// Raised from UpdateLastQuote when an invalid quote arrives.
        /// </summary>
        private void RaiseNewQuote()
        {
            if (this.newQuoteHandler != null)
            {
                this.newQuoteHandler();
            }
        }

        public void newQuote(QuoteMessage message)
        {
            // Order of delivery: the Level1 calculator, then the day-info store, then last-quote
            // tracking for Quote1Message. Other QuoteMessage kinds skip the last step.
            if (level1Calculator != null)
            {
                level1Calculator.NewQuote(message);
            }
            if (instrumentDayInfoStore != null)
                instrumentDayInfoStore.Update(message);

            var message2 = message as Quote1Message;
            if (message2 != null)
                UpdateLastQuote(message2);
        }

        public void NewDataSourceQuote(QuoteMessage message)
        {
            // Reading Value creates the data-source calculator on the first data-source quote if
            // the constructor did not.
            dataSourceCalculator.Value.NewDataSourceQuote(message);
        }

        private void UpdateLastQuote(Quote1Message message)
        {
            // A valid quote becomes LastQuote2 (and FirstQuote, if none has been kept yet) and
            // clears the pending invalid one. An invalid quote is kept aside and raises NewQuote;
            // valid quotes do not raise NewQuote here.
            if (message.IsValid)
            {
                if (firstQuote == null)
                {
                    firstQuote = message;
                }
                LastQuote2 = message;
                lastInvalidQuote = null;
            }
            else
            {
                lastInvalidQuote = message;
                this.RaiseNewQuote();
            }
        }
        #endregion

        public string Description
        {
            get
            {
                // Returns the current language's description alias when aliases exist and give
                // one, and the stored text otherwise.
                return languageAliases != null ? languageAliases.GetCurrentDescription() ?? description : description;
            }
            set
            {
                description = value;
            }
        }

        public string SeriesDescription
        {
            get
            {
                return seriesDescription;
            }
            set
            {
                seriesDescription = value;
            }
        }

        public SwapType SwapType
        {
            get
            {
                return swapType;
            }
            set
            {
                swapType = value;
            }
        }

        public List<InstrDateSettings> InstrDateSettingsList
        {
            get
            {
                return instrDateSettingsList;
            }
        }

        public int DeliveryMethod
        {
            get
            {
                return deliveryMethod;
            }
            set
            {
                deliveryMethod = value;
            }
        }

        public bool IsSelectedForUpdate
        {
            get
            {
                return this.isSelectedForUpdate;
            }
            set
            {
                this.isSelectedForUpdate = value;
            }
        }

        public Session Session
        {
            get
            {
                return session;
            }
            private set
            {
                session = value;
            }
        }

        /// <summary>
        /// Базовый инструмент для форвардных и фьючерсных опционов.
        /// </summary>
        public IInstrument ForwardBaseInstrument
        {
            get
            {
                // Resolved on demand while unknown. It is tried first from the current date
                // settings. If that fails, the data cache is asked for the non-fixed instruments
                // of the id (the result is not used here), and resolution is tried once more. It
                // stays null without date settings, since ResolveForwardBaseInstrument needs them.
                if (forwardBaseInstrument == null && !string.IsNullOrEmpty(forwardBaseInstrumentId))
                {
                    var settings = FindCurrentDateSettings();
                    ResolveForwardBaseInstrument(settings);
                    if (forwardBaseInstrument == null)
                    {
                        FDataCache?.Instruments.GetNonFixedInstrumentsByInstrumentId(forwardBaseInstrumentId);
                        ResolveForwardBaseInstrument(settings);
                    }
                }

                return forwardBaseInstrument;
            }
            set
            {
                forwardBaseInstrument = value;
                // A non-null instrument also becomes the description's underlier id; assigning
                // null leaves the description's underlier as it was.
                if (forwardBaseInstrument != null)
                    instrumentDescription.SetUnderlierInstrumentId(forwardBaseInstrument.InstrumentId);
            }
        }
        
        public string ForwardBaseInstrumentID
        {
            get { return forwardBaseInstrumentId; }
            set { forwardBaseInstrumentId = value; }
        }

        public int TradingSessionsId
        {
            get { return tradingSessionsId; }
            set { tradingSessionsId = value; }
        }

        public List<OrderTypes.ExpiryDate> GetExpDates(IInstrument baseInstrumentForOptions)
        {
            // For a futures base, only contract months whose UnderlierDate equals that future's
            // ExpDate are returned, sorted. Any other base, or none, gets the full list built by
            // UpdateByMessage.
            if (baseInstrumentForOptions != null && baseInstrumentForOptions.isFutureSymbol())
            {
                var result = new List<OrderTypes.ExpiryDate>();

                for (int i = 0; i < InstrDateSettingsList.Count; i++)
                {
                    // ищем ContractDate, которая привязана к переданному базовому инструменту
                    if (InstrDateSettingsList[i].UnderlierDate == baseInstrumentForOptions.ExpDate)
                    {
                        result.Add(
                            new OrderTypes.ExpiryDate(
                                InstrDateSettingsList[i].ContractMonthDate, SeriesGroupName));
                    }
                }

                result.Sort();
                return result;
            }

            return GetAllExpDates();
        }

        public List<OrderTypes.ExpiryDate> GetAllExpDates()
        {
            return expDates;
        }

        public static string FormatExpirationDate(IInstrument ins, int ExpDay, int ExpMonth, int ExpYear)
        {
            DateTime datetime;
            return FormatExpirationDate(ins, ExpDay, ExpMonth, ExpYear, out datetime);
        }

        /// <summary>
        /// Вычисляет дату отображаемой в всплывающей подсказке
        /// </summary>
        public static string FormatExpirationDate(IInstrument ins, int ExpDay, int ExpMonth, int ExpYear, out DateTime datetime)
        {
            // Throws for an invalid date other than all zeros, which is left to the all-zero check
            // in the overload below.
            datetime = (ExpDay == 0 && ExpMonth == 0 && ExpYear == 0) ? DateTime.MinValue : new DateTime(ExpYear, ExpMonth, ExpDay);
            // A null instrument gives an empty text but still sets datetime from the parts.
            if (ins == null)
                return "";

            return FormatExpirationDate(ins.InstrType, ExpDay, ExpMonth, ExpYear, ref datetime);
        }

        public static string FormatExpirationDate(LorbeVik.Cache.Instruments.InstrumentTypeEnum InstrType, int ExpDay, int ExpMonth, int ExpYear, ref DateTime dateTime)
        {
            // All-zero parts mean no date. Futures print the day, the translated month and the
            // year. Forwards, and options when the last-business-day rule is on, also print the
            // last business day after the day and move dateTime to it. Other types print like
            // futures.
            if (ExpDay == 0 && ExpMonth == 0 && ExpYear == 0)
                return "";

            if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES)
                return ExpDay + " " + Localization2.Translate(("general.month." + ExpMonth)) + " " + ExpYear;

            if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.FORWARD)
            {
                var lastBusinessDay = BindingRules.GetLastBusinessDay(ExpYear, ExpMonth, ExpDay);
                dateTime = new DateTime(ExpYear, ExpMonth, lastBusinessDay);
                return ExpDay + " " + lastBusinessDay + " " + Localization2.Translate(("general.month." + ExpMonth)) + " " + ExpYear;
            }

            if (InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS && BindingRules.UseLastBusinessDayForOptions())
            {
                var lastWorkDay = BindingRules.GetLastBusinessDay(ExpYear, ExpMonth, ExpDay);
                dateTime = new DateTime(ExpYear, ExpMonth, lastWorkDay);
                return ExpDay + " " + lastWorkDay + " " + Localization2.Translate(("general.month." + ExpMonth)) + " " + ExpYear;
            }

            return ExpDay + " " + Localization2.Translate(("general.month." + ExpMonth)) + " " + ExpYear;
        }

        public List<StrikePriceSettings> GetAllStrikePricesSettings(OrderTypes.ExpiryDate expDateSerieInfo)
        {
            List<StrikePriceSettings> result = new List<StrikePriceSettings>();

            // Matches the contract month by exact date. No match gives an empty list; otherwise
            // the result is a new list, so callers may change it without touching the stored
            // settings.
            var dateSettings = instrDateSettingsList.FirstOrDefault(x => x.ContractMonthDate == expDateSerieInfo.Date);
            if (dateSettings == null)
                return result;

            return new List<StrikePriceSettings>(dateSettings.StrikePricesList);
        }

        public List<decimal> GetAllStrikePrices(OrderTypes.ExpiryDate expDateSerieInfo)
        {
            return GetAllStrikePricesSettings(expDateSerieInfo).Select(s => (decimal)s.StrikePrice).ToList();
        }

        /// <summary>
        /// Find 3d Friday of month
        /// </summary>
        public static DateTime GetThirdFridayExpiry(DateTime date)
        {
            // Starts from the first of the month and steps to the first Friday, adding a week when
            // Friday lies before that weekday, then adds two more weeks. For a month starting on
            // Saturday, 5 - 6 = -1, plus 7 gives day 7, and plus 14 gives day 21. A month starting
            // on Friday gives day 15.
            var kDate = new DateTime(date.Year, date.Month, 1);
            var comparedDay = kDate.DayOfWeek;
            int fridayDistance = (int)DayOfWeek.Friday - (int)comparedDay;
            if (fridayDistance < 0)
                kDate = kDate.AddDays(7);
            kDate = kDate.AddDays(fridayDistance);
            kDate = kDate.AddDays(14);
            return kDate;
        }

        public bool HaveContiniousContract
        {
            get
            {
                return haveContiniousContract;
            }
            set
            {
                // Also pushed into the description, so serialized descriptions carry the flag.
                haveContiniousContract = value;
                instrumentDescription.SetHasContiniouse(value);
            }
        }

        public bool IsContiniousContract
        {
            get
            {
                return isContiniousContract;
            }
            set
            {
                isContiniousContract = value;
                instrumentDescription.SetIsContiniouse(value);
            }
        }

        public string SeriesGroupName
        {
            get
            {
                return seriesGroupName;
            }
            set
            {
                seriesGroupName = value;
            }
        }

        public CurPriceSource CurPriceSource {
            get
            {
                return curPriceSource;
            }
            set
            {
                curPriceSource = value;
            }
        }

        /// <summary>
        /// Разрешить пользователю вводить свои значения SL/TP Trigger Price.
        /// </summary>
        public bool IsAllowCustomSLTPTriggerPrice
        {
            get
            {
                return isAllowCustomSLTPTriggerPrice;
            }
            set
            {
                isAllowCustomSLTPTriggerPrice = value;
            }
        }

        public bool AllowExerciseForItmOption
        {
            get
            {
                return allowExerciseForItmOption;
            }
            set
            {
                allowExerciseForItmOption = value;
            }
        }

        public bool IsHistorySavingDisabled
        {
            get
            {
                return isHistorySavingDisabled;
            }
            set
            {
                isHistorySavingDisabled = value;
            }
        }

        public bool IsCommentEnabled
        {
            get
            {
                return isCommentEnabled;
            }
            set
            {
                isCommentEnabled = value;
            }
        }

        public bool IsAllowOTHTrading
        {
            get
            {
                return isAllowOTHTrading;
            }
            set
            {
                isAllowOTHTrading = value;
            }
        }

        public CrossRateMode CrossRateForPositionsType
        {
            get
            {
                return crossRateForPositionsType;
            }
            set
            {
                crossRateForPositionsType = value;
            }
        }

        public DateTime CouponDatePrevUTC
        {
            get
            {
                return couponDatePrevUTC;
            }
            set
            {
                couponDatePrevUTC = value;
            }
        }

        public DateTime CouponDateNextUTC
        {
            get
            {
                return couponDateNextUTC;
            }
            set
            {
                couponDateNextUTC = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs once; later calls return at once. The Level1 calculator is disposed before the
            // base class.
            if (isDisposed)
                return;

            isDisposed = true;
            if (level1Calculator != null)
                level1Calculator.Dispose();
            base.Dispose(disposing);
        }

        public static string GetOrderReferenceSymbol(IInstrument instrument, bool isBuy)
        {
            // Null for a null instrument. Only the split trading balance (254) lets a sell return
            // Exp1; buys, and every other balance, return Exp2.
            if (instrument == null)
                return null;

            if (instrument.TradingBalance == CachedInstrument.SplitTradingBalance)
            {
                if (!isBuy)
                    return instrument.Exp1;

                return instrument.Exp2;
            }

            return instrument.Exp2;
        }

        /// <summary>
        /// Таблица интервалов и значений цены пункта.
        /// </summary>
        public List<VariableTick> VariableTickList
        {
            get
            {
                return variableTicks;
            }
            set
            {
                variableTicks = value;
            }
        }

        public VariableTick FindTick(double price)
        {
            // Scans from the end of the list, so the last entry whose CheckPrice accepts the price
            // wins. When none does, it logs and returns null.
            for (int i = variableTicks.Count - 1; i >= 0; i--)
            {
                VariableTick tick = variableTicks[i];
                if (tick.CheckPrice(price))
                {
                    return tick;
                }
            }

            Utils.LogError("Fail to find VariableTick");
            return null;
        }

        public Dictionary<string, string> AdditionalFields { get { return additionalFields; } set { additionalFields = value; } }

        public long ContractID
        {
            get { return contractId; }
            set { contractId = value; }
        }

        public bool UseOptionDescription
        {
            get
            {
                return useOptionDescription;
            }
            private set
            {
                useOptionDescription = value;
            }
        }

        public double ContractMultiplier
        {
            get
            {
                return contractMultiplier;
            }
            private set
            {
                contractMultiplier = value;
            }
        }

        public DateTime MaturityDate
        {
            get
            {
                return maturityDate;
            }
            set
            {
                maturityDate = value;
            }
        }

        public PricingKind? PricingType
        {
            get
            {
                return pricingType;
            }
            private set
            {
                pricingType = value;
            }
        }

        public double FaceValue
        {
            get
            {
                return faceValue;
            }
            private set
            {
                faceValue = value;
            }
        }

        public float CouponRate
        {
            get
            {
                return couponRate;
            }
            private set
            {
                couponRate = value;
            }
        }

        public CouponCycleKind CouponCycle
        {
            get
            {
                return couponCycle;
            }
            private set
            {
                if (couponCycle == value)
                {
                    return;
                }
                else
                {
                    couponCycle = value;
                }
            }
        }

        public float YieldRate
        {
            get
            {
                return yieldRate;
            }
            set
            {
                yieldRate = value;
            }
        }

        public double AccruedInterest
        {
            get
            {
                return accruedInterest;
            }
            set
            {
                accruedInterest = value;
            }
        }

        public DateTime IssueDate
        {
            get
            {
                return issueDate;
            }
            set
            {
                if (issueDate == value)
                {
                    return;
                }
                else
                {
                    issueDate = value;
                }
            }
        }

        public LorbeVik.Cache.Instruments.DaysPerMonthType DaysPerMonth
        {
            get
            {
                return daysPerMonth;
            }
            set
            {
                daysPerMonth = value;
            }
        }

        public LorbeVik.Cache.Instruments.DaysPerYearType DaysPerYear
        {
            get
            {
                return daysPerYear;
            }
            set
            {
                daysPerYear = value;
            }
        }

        public string Issuer
        {
            get
            {
                return issuer;
            }
            set
            {
                issuer = value;
            }
        }

        public string BondType
        {
            get
            {
                return bondType;
            }
            set
            {
                bondType = value;
            }
        }

        public string BondSubType
        {
            get
            {
                return bondSubType;
            }
            set
            {
                bondSubType = value;
            }
        }

        public FractionalSetting? FractionalTypes
        {
            get
            {
                return fractionalTypes;
            }
            set
            {
                fractionalTypes = value;
            }
        }

        /// <summary>
        /// Округляет цену до ближайшего пука входящей цены
        /// </summary>
        public decimal RoundPriceToNearestPointSize(double price)
        {
            if (Double.IsNaN(price))// while waiting first quote 
                return 0;

            // With one entry no search is needed. With several, FindTick must find an entry for
            // the price, as the result is dereferenced.
            VariableTick tick = variableTicks.Count == 1 ? variableTicks[0] : FindTick(price);
            return (decimal)Utils.RoundToNearestStep(price, tick.PointSize);
        }

        public decimal MinimumPointSize
        {
            get
            {
                // Reads the first entry, so the tick table must not be empty or null here.
                return (decimal)variableTicks[0].PointSize;
            }
        }

        public decimal MinimumPipsSize(bool ignoreFrationalTicks = false)
        { 
            // MinimumPointSize adjusted for fractional forex ticks unless ignoreFrationalTicks is
            // set.
            return AdjustPipsForForex(MinimumPointSize, ignoreFrationalTicks);
        }
        /// <summary>
        /// Moves basisPrice by numberOfTicks steps of this entry's point size, forex-adjusted where
        /// that applies. If the target stays inside the entry, every tick is used and numberOfTicks
        /// becomes 0. Otherwise the price stops at the entry's border and the ticks that distance
        /// took are subtracted. For example, from 9.8 up 4 ticks of 0.1 in an entry ending at 10,
        /// 10.2 lies outside, so the price stops at 10 after 2 ticks and 2 remain.
        /// </summary>
        void MoveWithinTick(VariableTick tick, PriceMode moveType, ref decimal basisPrice, ref decimal numberOfTicks, bool ignoreFractionalTicks = false)
        {
            decimal resultPrice = basisPrice + ((moveType == PriceMode.Up ? 1 : -1) * numberOfTicks) * AdjustPipsForForex((decimal)tick.PointSize, ignoreFractionalTicks);
            if (tick.CheckPrice((double)resultPrice))
            {
                numberOfTicks = 0;
                basisPrice = resultPrice;
            }
            else
            {
                decimal newBasisPrice = moveType == PriceMode.Up ? (decimal)tick.RightBorder : (decimal)tick.LeftBorder;
                // Like the first step, this division honours ignoreFractionalTicks, so a
                // fractional-forex instrument counts the same way when crossing a border.
                decimal usedTickDist = Math.Abs(newBasisPrice - basisPrice) / AdjustPipsForForex((decimal)tick.PointSize, ignoreFractionalTicks);
                numberOfTicks -= usedTickDist;
                basisPrice = newBasisPrice;
            }
        }

        /// <summary>
        /// Recurses into the next entry when moving up, or the previous entry when moving down,
        /// while ticks remain. Continuing the example, with a next entry of point size 0.5 the last
        /// 2 ticks give 11.0. GetNextTick and GetPreviousTick return the end entry itself at either
        /// end of the table.
        /// </summary>
        void MovePrice(VariableTick tick, PriceMode moveType, ref decimal basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false)
        {
            MoveWithinTick(tick, moveType, ref basisPrice, ref numberOfTicks, ignoreFractionalTicks);
            // If the tick hasn't put whole number of ticks
            if (numberOfTicks > 0)
            {
                VariableTick newTick = moveType == PriceMode.Down ? GetPreviousTick(tick) : GetNextTick(tick);
                MovePrice(newTick, moveType, ref basisPrice, numberOfTicks, ignoreFractionalTicks);
            }
        }

        public decimal CalculatePrice(double basisPrice, decimal numberOfTicks,
                                     bool ignoreFractionalTicks =  false)
        {
            // Determine direction
            PriceMode moveType = numberOfTicks > 0 ? PriceMode.Up : PriceMode.Down;
            // The basis is first rounded to its own entry's step and then moved. A positive count
            // moves up; a negative count moves down by its absolute value. For example, with one
            // entry of point size 0.25 outside fractional-forex mode, 10.00 and 3 ticks give
            // 10.75, and -3 gives 9.25. A count of 0 returns the rounded basis.
            decimal price = RoundPriceToNearestPointSize(basisPrice);
            VariableTick tick = FindTick((double)price);
            if (numberOfTicks == 0)
            {
                return price;
            }
            MovePrice(tick, moveType, ref price, Math.Abs(numberOfTicks), ignoreFractionalTicks);
            return price;
        }

        public decimal CalculateOffset(double basisPrice, decimal numberOfTicks, bool ignoreFractionalTicks = false)
        {
            // The absolute price distance of that move, for example 0.75 for 10.00 and 3 ticks of
            // 0.25.
            return Math.Abs(((decimal)basisPrice) - CalculatePrice(basisPrice, numberOfTicks, ignoreFractionalTicks));
        }

        /// <summary>
        /// Returns the amount of ticks with variable point size between basisPrice and (basisPrice + absoluteOffset).
        /// </summary>
        public decimal CaclulateTicks(double basisPrice, decimal absoluteOffset, bool ignoreFractionalTicks = false)
        {
            // The basis is rounded and the direction is taken from the offset's sign. The count
            // returned is unsigned, and CalculateTicksMove restores the sign.
            decimal price = RoundPriceToNearestPointSize(basisPrice);
            PriceMode moveType = absoluteOffset > 0 ? PriceMode.Up : PriceMode.Down;
            VariableTick tick = FindTick((double)price);
            decimal result = 0;
            CountTicks(tick, moveType, (double)price, Math.Abs(absoluteOffset), ref result, ignoreFractionalTicks);
            return result;
        }

        /// <summary>
        /// The mirror of MovePrice: it consumes the price offset entry by entry and adds the ticks
        /// each entry covers. For example, from 9.8 with offset 1.2, over entries of 0.1 up to 10
        /// and 0.5 beyond, the first 0.2 gives 2 ticks and the remaining 1.0 gives 2 more, 4 in
        /// all.
        /// </summary>
        void CountTicks(VariableTick tick, PriceMode moveType, double basisPrice, decimal absoluteOffset, ref decimal numberOfTicks, bool ignoreFractionalTicks = false)
        {
            CountTicksWithinTick(tick, moveType, ref basisPrice, ref absoluteOffset, ref numberOfTicks, ignoreFractionalTicks);
            if (absoluteOffset > 0)
            {
                VariableTick newTick = moveType == PriceMode.Down ? GetPreviousTick(tick) : GetNextTick(tick);
                CountTicks(newTick, moveType, basisPrice, absoluteOffset, ref numberOfTicks, ignoreFractionalTicks);
            }
        }

        void CountTicksWithinTick(VariableTick tick, PriceMode moveType, ref double basisPrice, ref decimal absoluteOffset,
            ref decimal numberOfTicks, bool ignoreFractionalTicks = false)
        {
            decimal ticksIncrease;
            // If the end price stays in the entry, the whole offset is divided by the point size.
            // Otherwise only the part up to the entry's border is counted, and the rest stays in
            // absoluteOffset for the next entry.
            decimal newPrice = (decimal)basisPrice + ((moveType == PriceMode.Up ? 1 : -1) * absoluteOffset);
            if (tick.CheckPrice((double)newPrice))
            {
                basisPrice = (double)newPrice;
                ticksIncrease = absoluteOffset / AdjustPipsForForex((decimal)tick.PointSize, ignoreFractionalTicks);
                absoluteOffset = 0;
            }
            else
            {
                decimal newPointSize = moveType == PriceMode.Up ? (decimal)tick.RightBorder : (decimal)tick.LeftBorder;
                decimal insideTickOffset = Math.Abs(newPointSize - (decimal)basisPrice);
                absoluteOffset -= insideTickOffset;
                basisPrice = (double)newPointSize;
                ticksIncrease = insideTickOffset / AdjustPipsForForex((decimal)tick.PointSize, ignoreFractionalTicks);
            }
            numberOfTicks += ticksIncrease;
        }

        public VariableTick GetNextTick(VariableTick tick)
        {
            // Clamped: the last entry's successor is itself. A tick not in the list (IndexOf gives
            // -1) yields the first entry.
            int index = variableTicks.IndexOf(tick);
            if (index >= variableTicks.Count - 1)
            {
                return variableTicks[variableTicks.Count - 1];
            }
            else
                return variableTicks[++index];
        }

        public VariableTick GetPreviousTick(VariableTick tick)
        {
            // Clamped at the first entry, which is also returned for a tick not in the list.
            int index = variableTicks.IndexOf(tick);
            if (index <= 0)
            {
                return variableTicks[0];
            }
            else
                return variableTicks[--index];
        }

        public string formatOffset(decimal ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false)
        {
            // showOffsetInTicks prints the raw count. In Points mode, the count becomes a price
            // distance, ticks × PointSize. In fractional-forex mode, when asked and allowed, ten
            // fractional ticks make one shown tick with one decimal, so 15 gives "1.5". Otherwise
            // the raw count is printed.
            if (showOffsetInTicks)
                return ticks.ToString();
            if (Utils.OffsetMode == OffsetModeView.Points)
                return formatPrice((double)ticks * PointSize, true);
            if (applyToFractionaTicks && Utils.OffsetMode == OffsetModeView.TicksFractionalForForex &&
                AllowUseFractinalTicksForForex)
            {
                return FormatPriceText((double)(ticks / 10), 1);
            }
            return ticks.ToString();
        }

        public string formatOffset(double ticks, bool applyToFractionaTicks = false, bool showOffsetInTicks = false)
        {
            // NaN prints as the literal "N/A", not the translated text the price formatters use.
            if (Double.IsNaN(ticks))
                return "N/A";

            return formatOffset((decimal)ticks, applyToFractionaTicks, showOffsetInTicks);
        }
        public bool RouteIsTradable
        {
            get
            {
                // An unknown route id counts as not tradable.
                var route = UserSession.Current.GetRoutes().FindRouteById(instrumentDescription.RouteId);
                return route == null ? false : route.IsTradable;
            }
        }


        public bool UseUnsprededPriceInMarketDepthOE
        {
            get
            {
                return useUnspreadedPrice;
            }
        }
        public bool AllExpDateLoaded
        {
            get
            {
                return allExpDateLoaded;
            }
        }
        public bool AllContractsLoaded
        {
            get
            {
                return allContractsLoaded;
            }
        }

        public App.Pricing.StrikeCacheLoader OptionExpDateStrikesData
        {
            get
            {
                return optionExpDateStrikesData;
            }
            set
            {
                optionExpDateStrikesData = value;
            }
        }

        public QuotingType QuotingType
        {
            get
            {
                return quotingType;
            }
            set
            {
                quotingType = value;
            }
        }

        public ExerciseStyleOption? ExerciseStyle
        {
            get
            {
                return exerciseStyle;
            }
            set
            {
                exerciseStyle = value;
            }
        }

        public OptionStyleKind OptionTradingStyle
        {
            get
            {
                return optionTradingStyle;
            }
            set
            {
                optionTradingStyle = value;
            }
        }

        public Charting3.VolumeHistoryMode VolumeHistoryMode
        {
            get
            {
                return volumeHistoryMode;
            }
            set
            {
                volumeHistoryMode = value;
            }
        }

        public int TradeSessionStatusId
        {
            get
            {
                return tradeSessionStatusId;
            }
            set
            {
                tradeSessionStatusId = value;
            }
        }

        public string ExchangeSessionName
        {
            get
            {
                return exchangeSessionName;
            }
            set
            {
                exchangeSessionName = value;

                // Entering the "CB Auction" session records the server time in
                // Level1.CbAuctionStart, and repeated assignments keep the first time. Any other
                // name resets it to MinValue.
                if(exchangeSessionName == "CB Auction")
                {
                    if(Level1.CbAuctionStart == DateTime.MinValue)
                        Level1.CbAuctionStart = Utils.ServerTime;
                }
                else if(Level1.CbAuctionStart != DateTime.MinValue)
                    Level1.CbAuctionStart = DateTime.MinValue;

                // Fires on every assignment, even with an unchanged name.
                if(exchangeSessionNameUpdated != null)
                    exchangeSessionNameUpdated();
            }
        }

        public FlagMessageBuilder SMFlags
        {
            get
            {
                return smFlags;
            }
            set
            {
                smFlags = value;
            }
        }

        /// <summary>
        /// Uses the same compare-exchange loop as Update and NewQuote.
        /// </summary>
        public event System.Action ExchangeSessionNameUpdated
        {
            add
            {
                System.Action action = this.exchangeSessionNameUpdated;
                System.Action action2;
                do
                {
                    action2 = action;
                    System.Action value2 = (System.Action)System.Delegate.Combine(action2, value);
                    action = System.Threading.Interlocked.CompareExchange<System.Action>(ref this.exchangeSessionNameUpdated, value2, action2);
                }
                while (action != action2);
            }
            remove
            {
                System.Action action = this.exchangeSessionNameUpdated;
                System.Action action2;
                do
                {
                    action2 = action;
                    System.Action value2 = (System.Action)System.Delegate.Remove(action2, value);
                    action = System.Threading.Interlocked.CompareExchange<System.Action>(ref this.exchangeSessionNameUpdated, value2, action2);
                }
                while (action != action2);
            }
        }

        public static int CalculatePrecisionFromTicks(double pointSize, List<VariableTick> variableTickList)
        {
            // Counts the decimals of pointSize when the list is null or empty, and of the first
            // entry's point size otherwise.
            if (variableTickList == null || variableTickList.Count == 0)
                return Utils.CountDecimals((decimal)pointSize, 20);
            return Utils.CountDecimals((decimal)variableTickList[0].PointSize, 20);
        }

        /// <summary>
        /// The instrument name as the event log shows it, with the slash of a pair left out
        /// ("EUR/USD" gives "EURUSD").
        /// </summary>
        public static string RemoveSlash(string name)
        {
            return name?.Replace("/", string.Empty);
        }

        public static string GetProductTypeName(IInstrument instrument, ProductType productType)
        {
            // Delivery on a future or option reads as the CarryForward text. Every other
            // combination uses "ProductType." plus the enum name as its translation key.
            if (instrument != null && productType == ProductType.Delivery && instrument.isFutureOrOption())
                return Localization2.Translate(("ProductType.CarryForward"));

            return Localization2.Translate(("ProductType." + productType));
        }

        public static string FormatProductType(IInstrument instrument, ProductType productType) => GetProductTypeName(instrument, productType);

        public static ProductType GetDefaultProductType(IInstrument instrument, Account account = null)
        {
            // The global default is kept when the risk plan allows it or the instrument is null.
            // Otherwise the first allowed type is used, and the default again when none is
            // allowed.
            if (instrument == null)
                return Utils.DefaultProductType;

            var availableProductTypes = RiskPlan.GetAvailableProductTypes(account, instrument);

            if (availableProductTypes.Contains(Utils.DefaultProductType))
                return Utils.DefaultProductType;

            if (availableProductTypes.Count > 0)
                return availableProductTypes[0];

            return Utils.DefaultProductType;
        }

        public static List<int> GetAllowedOrderTypes(IInstrument instrument)
        {
            List<int> result = new List<int>();
            // Both this list and the TIF list come from the option-series entry found by
            // TradeSessionStatusId. -1 or an unknown id gives an empty list, so IsAllowOrderType
            // and IsAllowTif then reject every value.
            if (instrument.TradeSessionStatusId != -1)
            {
                var session = UserSession.Current.DCache.FindOptionSeries(instrument.TradeSessionStatusId);
                if (session != null) result = session.SessionIds;
            }

            return result;
        }

        public static List<int> GetAllowedTifs(IInstrument instrument)
        {
            List<int> result = new List<int>();
            if (instrument.TradeSessionStatusId != -1)
            {
                var session = UserSession.Current.DCache.FindOptionSeries(instrument.TradeSessionStatusId);
                if (session != null) result = session.SecondaryIds;
            }

            return result;
        }

        public static SessionOpeartions GetSessionOperations(IInstrument instrument)
        {
            SessionOpeartions result = SessionOpeartions.None;
            if (instrument == null) return result;
            // For a non-fixed instrument that is a NonFixedInstrument, the result starts as Open |
            // Modify | Cancel and loses each flag any member lacks; a member with None makes the
            // whole result None. For example, members allowing Open | Modify and Modify | Cancel
            // leave Modify.
            if (UserSession.Current.GetInstrumentCache().IsNonFixed(instrument.InstrumentDescription))
            {
                var fakeInstrument = instrument as NonFixedInstrument;
                if (fakeInstrument != null)
                {
                    result = SessionOpeartions.Open |
                             SessionOpeartions.Modify |
                             SessionOpeartions.Cancel;
                    foreach (IInstrument nonFixedInstr in fakeInstrument.instruments)
                    {
                        var fixedInstrumentOperations = GetSessionOperations(nonFixedInstr);
                        if (fixedInstrumentOperations == SessionOpeartions.None) return fixedInstrumentOperations;

                        if ((fixedInstrumentOperations & SessionOpeartions.Open) == 0 && result.HasFlag(SessionOpeartions.Open))
                            result &= ~SessionOpeartions.Open;
                        if ((fixedInstrumentOperations & SessionOpeartions.Modify) == 0 && result.HasFlag(SessionOpeartions.Modify))
                            result &= ~SessionOpeartions.Modify;
                        if ((fixedInstrumentOperations & SessionOpeartions.Cancel) == 0 && result.HasFlag(SessionOpeartions.Cancel))
                            result &= ~SessionOpeartions.Cancel;
                    }
                    return result;
                }
            }

            // Other instruments take the operations of their session-status entry, or None when
            // the status is -1 or unknown.
            if (instrument.TradeSessionStatusId != -1)
            {
                var session = UserSession.Current.DCache.FindOptionSeries(instrument.TradeSessionStatusId);
                if (session != null) result = session.Operations;
            }

            return result;
        }

        public static bool IsDecreaseOnlyPosition(IInstrument instrument)
        {
            // With a session status, the entry's FeeOnBuyOnly flag decides. Without one, the
            // effective session period's DecreaseOnlyPositionCount decides, and the result is
            // false when there is no period.
            bool result = false;
            if (instrument.TradeSessionStatusId != -1)
            {
                var session = UserSession.Current.DCache.FindOptionSeries(instrument.TradeSessionStatusId);
                if (session != null) result = session.FeeOnBuyOnly;
            }
            else
            {
                SessionPeriod sessionPeriod = GetEffectiveSessionPeriod(instrument);
                if(sessionPeriod != null)
                    result = sessionPeriod.DecreaseOnlyPositionCount;
            }

            return result;
        }

        // The instrument details panel's names: the operations its session allows, and whether only closing
        // orders may be traded (the decrease-only position rule above).
        public static SessionOpeartions GetOperations(IInstrument instrument) => GetSessionOperations(instrument);

        public static bool CanTradeOnlyCloseOrders(IInstrument instrument) => IsDecreaseOnlyPosition(instrument);

        static SessionPeriod GetEffectiveSessionPeriod(IInstrument currentInstrument)
        {
            // The current period is used normally. When the FUNCTION_IGNORE_TRADE_SESSION_TIME
            // rule equals 1.0, today's first main period replaces it if the session has one.
            SessionPeriod result = currentInstrument.Session.CurrentSessionPeriod;
            if (UserSession.Current.GetRuleValue("FUNCTION_IGNORE_TRADE_SESSION_TIME", null) == 1.0)
            {
                var serverSessionPeriod = currentInstrument.Session.GetTodayFirstMainPeriod();
                if (serverSessionPeriod != null) result = serverSessionPeriod;
            }
            return result;
        }

        public bool IsAllowOrderType(int orderType)
        {
            // Delegates to GetAllowedOrderTypes, so an instrument with no session status allows no
            // order type.
            return GetAllowedOrderTypes(this).Contains(orderType);
        }

        /// <summary>
        /// Defines if tif is allowed on selected instrument
        /// </summary>
        public bool IsAllowTif(int tif)
        {
            // Delegates to GetAllowedTifs, so an instrument with no session status allows no TIF.
            return GetAllowedTifs(this).Contains(tif);
        }

        public static IInstrument ResolveContiniousContract(IInstrument instrument)
        {
            // A continuous contract is swapped for the fixed instrument with the same corrected
            // tradable id on its route. Any other instrument, null, or a failed lookup is returned
            // unchanged.
            IInstrument res = instrument;
            if (res != null)
            {
                if (res.IsContiniousContract)
                {
                    IInstrument fixedInstrument = instrument.DataCache?.Instruments.GetInstrumentByTradableRoute(res.InstrumentDescription.GetCorrectTradableId(), res.RouteId);
                    if (fixedInstrument != null)
                    {
                        res = fixedInstrument;
                    }
                }
            }
            return res;
        }

        public static string GetInstrumentStatusText(IInstrument instrument, SessionSettings sett)
        {
            if (instrument == null)
                return Localization2.Translate("general.N_A");

            string openLowerCase = Localization2.CurrentLocale;

            string status = "";
            var instrumentRoute = UserSession.Current.GetRoutes().FindRouteByName(instrument.RouteName);
            // A route that is unknown by name or not tradable reads "Closed (Indicative symbol)"
            // whatever the trading mode. Otherwise the text follows TradingMode: indices add the
            // indicative note to Open, and modes without a case read Closed.
            if (instrumentRoute != null && !instrumentRoute.IsTradable || instrumentRoute == null)
            {
                status = Localization2.TranslateIn("InstrumentDetailsPanel.Closed", openLowerCase) + " " +
                    Localization2.TranslateIn("InstrumentDetailsPanel.(Indicative symbol)", openLowerCase);
            }
            else
            {
                switch (instrument.TradingMode)
                {
                    case TradingMode.FullyOpen:
                        status = Localization2.TranslateIn("InstrumentDetailsPanel.Open", openLowerCase) +
                                       (instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.INDICES ? " " + Localization2.Translate("InstrumentDetailsPanel.(Indicative symbol)") : "");
                        break;
                    case TradingMode.TradingHalt:
                        status = Localization2.TranslateIn("InstrumentDetailsPanel.TradingHalt", openLowerCase);
                        break;
                    case TradingMode.LiquidationOnly:
                        status = Localization2.TranslateIn("InstrumentDetailsPanel.LiquidationOnly", openLowerCase);
                        break;
                    case TradingMode.CAMaintenance:
                        status=Localization2.TranslateIn("InstrumentDetailsPanel.CAMaintenance", openLowerCase);
                        break;
                    default:
                        status = Localization2.TranslateIn("InstrumentDetailsPanel.Closed", openLowerCase);
                        break;
                }
            }

            return status;
        }

        public LorbeVik.Cache.Instruments.InstrumentDescription InstrumentDescription
        {
            get
            {
                return instrumentDescription;
            }
        }

        public bool? SaveQuotesHistory
        {
            get
            {
                return saveQuotesHistory;
            }
            private set
            {
                saveQuotesHistory = value;
            }
        }

        public bool? UseSessionPeriodForIntradayChart
        {
            get
            {
                return useSessionPeriodForIntradayChart;
            }
            private set
            {
                useSessionPeriodForIntradayChart = value;
            }
        }

        public string LogoAddress
        {
            get
            {
                return logoAddress;
            }
            private set
            {
                logoAddress = value;
            }
        }

        public double MarketCap
        {
            get
            {
                return marketCap;
            }
            set
            {
                marketCap = value;
            }
        }

        public List<PretradeRiskInfo> PretradeRiskInfos
        {
            get
            {
                return pretradeRiskInfos;
            }
            private set
            {
                pretradeRiskInfos = value;
            }
        }

        public static string JoinSymbolRoute(string symbol, string route)
        {
            // Adds ":route" only when the symbol is non-empty, the route is non-empty and the
            // symbol has no ":" yet. ("EUR/USD", "R1") gives "EUR/USD:R1", ("EUR/USD:R1", "R2")
            // stays "EUR/USD:R1", and an empty symbol gives an empty string.
            if (string.IsNullOrEmpty(symbol))
                return string.Empty;
            if (!string.IsNullOrEmpty(route) && !symbol.Contains(SymbolSeparator))
                return symbol + SymbolSeparator + route;
            return symbol;
        }

        public static string AppendRoute(string symbol, string route)
        {
            // Unconditional, unlike JoinSymbolRoute. The RouteName setter checks HasRouteSuffix
            // before calling it, so the suffix is not doubled there.
            return symbol + SymbolSeparator + route;
        }

        public static string ExtractRouteFromSymbol(string symbol)
        {
            // Returns the text after the last ":", so "A:B:C" gives "C". No ":" or an empty symbol
            // gives an empty string.
            if (string.IsNullOrEmpty(symbol))
                return "";

            int pos = symbol.LastIndexOf(SymbolSeparator);
            if (pos < 0)
                return string.Empty;
            return symbol.Substring(pos + SymbolSeparator.Length);
        }

        public static bool HasRouteSuffix(string name)
        {
            // Any ":" counts, wherever it is in the name; null gives false.
            return name != null && name.LastIndexOf(SymbolSeparator, StringComparison.Ordinal) > -1;
        }

        public static void SplitSymbolRoute(string symbol, out string name, out string route)
        {
            // Splits at the last ":", so "EUR/USD:R1" gives "EUR/USD" and "R1"; a symbol without
            // ":" is all name. symbol must not be null.
            int pos = symbol.LastIndexOf(SymbolSeparator);
            if (pos == -1)
            {
                name = symbol;
                route = "";
            }
            else
            {
                name = symbol.Substring(0, pos);
                route = symbol.Substring(pos + 1);
            }
        }

        /// <summary>
        /// Splits a pair symbol at its "/" into the base and the quoted part ("EUR/USD" gives "EUR" and
        /// "USD"), as Exp1 takes the part before "/" of a forex name; a symbol without "/" is all
        /// base, with an empty quoted part. An empty symbol leaves both as they are.
        /// </summary>
        public static void SplitSymbol(string symbol, ref string baseName, ref string quotedName)
        {
            if (string.IsNullOrEmpty(symbol))
                return;
            int pos = symbol.IndexOf('/');
            if (pos == -1)
            {
                baseName = symbol;
                quotedName = "";
            }
            else
            {
                baseName = symbol.Substring(0, pos);
                quotedName = symbol.Substring(pos + 1);
            }
        }

        public static string RemoveRoute(string symbol)
        {
            // Keeps everything before the last ":", so "A:B:C" gives "A:B"; null stays null.
            if (symbol == null)
                return null;

            int pos = symbol.LastIndexOf(SymbolSeparator, StringComparison.Ordinal);
            if (pos < 0)
                return symbol;
            return symbol.Substring(0, pos);
        }

        public static string RemoveRoute(string symbol, out string route)
        {
            // The same split as SplitSymbolRoute, returning the name and passing the route out. A
            // null symbol is not accepted here.
            int index = symbol.LastIndexOf(SymbolSeparator);
            if (index >= 0)
            {
                route = symbol.Substring(index + SymbolSeparator.Length);
                return symbol.Substring(0, index);
            }
            route = "";
            return symbol;
        }

        public static string ReplaceRoute(string fullName, string route)
        {
            // For example, ("X:R1", "R2") gives "X:R2", and an empty route gives just "X".
            return JoinSymbolRoute(RemoveRoute(fullName), route);
        }

        public static string NormalizeSymbol(string symbol)
        {
            string route;
            // Upper-cases the name but not the route, so "eur/usd:r1" gives "EUR/USD:r1".
            var name = RemoveRoute(symbol, out route).ToUpper();
            return !string.IsNullOrEmpty(route) ? JoinSymbolRoute(name, route) : name;
        }

        public static bool AreSameInstrument(IInstrument i1, IInstrument i2)
        {
            // Null never matches, and the same reference always does. Without a continuous
            // mismatch or a shared tester route, the route name and the tradable id must both be
            // equal.
            if (i1 == null || i2 == null)
                return false;
            if (i1 == i2)
                return true;
            // When exactly one side holds a continuous contract, the instrument ids must agree and
            // the tradable ids are compared by absolute value, so "-42" and "42" match. Unparsable
            // ids fall through to the checks below.
            if (i1.HaveContiniousContract != i2.HaveContiniousContract)
            {
                if (i1.InstrumentId != i2.InstrumentId)
                    return false;

                long l1, l2;
                // Continuous and non-continuous will match if their TradableId is opposite - used for ITM/OTM orders.
                if (Int64.TryParse(i1.TradableId, out l1) && Int64.TryParse(i2.TradableId, out l2))
                    return Math.Abs(l1) == Math.Abs(l2);
            }
            // With a shared tester route, an instrument on the tester route matches by tradable id
            // alone, whatever the other side's route.
            if (Utils.IsTesterRouteShared)
            {
                if (i1.RouteName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString() || i2.RouteName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString())
                    return i1.TradableId == i2.TradableId;
            }
            return i1.RouteName == i2.RouteName && i1.TradableId == i2.TradableId;
        }

        public static string SerializeInstrument(IInstrument instrument)
        {
            // A null instrument gives an empty string; otherwise its description's serialized
            // form.
            if (instrument == null)
                return "";

            return instrument?.InstrumentDescription?.Serialize();
        }

        public static LorbeVik.Cache.Instruments.InstrumentDescription DeserializeInstrument(string instrumentDescription)
        {
            // Empty or null text gives the default description instead of a parse attempt.
            if (string.IsNullOrEmpty(instrumentDescription))
                return LorbeVik.Cache.Instruments.InstrumentDescription.DefaultInstrumentDescription;

            return LorbeVik.Cache.Instruments.InstrumentDescription.Deserialize(instrumentDescription); 
        }

        /// <summary>The names the panels store and read back an instrument setting by (= SerializeInstrument / DeserializeInstrument).</summary>
        public static string Format(IInstrument instrument) { return SerializeInstrument(instrument); }
        /// <summary>
        /// Both names serialize the instrument's description; FormatDescription gives an empty
        /// string for a null description.
        /// </summary>
        public static string FormatName(IInstrument instrument) { return SerializeInstrument(instrument); }
        public static string FormatDescription(LorbeVik.Cache.Instruments.InstrumentDescription description) { return description?.Serialize() ?? ""; }
        public static LorbeVik.Cache.Instruments.InstrumentDescription Deserialize(string text) { return DeserializeInstrument(text); }
        public static LorbeVik.Cache.Instruments.InstrumentDescription Parse(string text) { return DeserializeInstrument(text); }
        public static LorbeVik.Cache.Instruments.InstrumentDescription ParseDescription(string text) { return DeserializeInstrument(text); }
        public static LorbeVik.Cache.Instruments.InstrumentDescription ParseName(string text) { return DeserializeInstrument(text); }

        /// <summary>Two references to one account: the same object or the same account id.</summary>
        public static bool SameAccount(Account a, Account b) { return a == b || (a != null && b != null && a.AccountId == b.AccountId); }

        public static string SerializeInstrumentList(List<IInstrument> instruments)
        {
            // A null instrument in the list contributes a null description rather than being
            // skipped.
            return LorbeVik.Cache.Instruments.InstrumentDescription.SerializeList(instruments.Select(x => x?.InstrumentDescription).ToList());
        }

        public static string SerializeInstrumentList(List<LorbeVik.Cache.Instruments.InstrumentDescription> instruments)
        {
            return LorbeVik.Cache.Instruments.InstrumentDescription.SerializeList(instruments);
        }

        public static List<LorbeVik.Cache.Instruments.InstrumentDescription> DeserializeInstrumentList(string instrumentDescriptionList)
        {
            return LorbeVik.Cache.Instruments.InstrumentDescription.DeserializeList(instrumentDescriptionList);
        }

        public static decimal? GetDisclosedQuantityMin(IInstrument instrument)
        {
            // Null without an instrument or without an instrument type for it.
            if (instrument == null)
                return null;

            return instrument.getInstrumentType()?.DisclosedQuantityMinCoefficient;
        }

        void ApplyServiceRoute(int routeId)
        {
            // Route -200 is named the tester route and -100 the default route, each also its own
            // quote route. Any other id changes nothing. It runs from the RouteId setter through
            // the RouteName setter, so it may append the route name to FullName.
            switch (routeId)
            {
                case -200:
                    RouteName = LorbeVik.Cache.Routes.RouteNames.TESTER.ToString();
                    QuoteRouteId = -200;
                    break;
                case -100:
                    RouteName = LorbeVik.Cache.Routes.RouteNames.DEFAULT.ToString();
                    QuoteRouteId = -100;
                    break;
            }
        }
        public static Dictionary<string, string> GetAdditionalFieldsFor(IInstrument instrument, Account account = null)
        {
            // An empty dictionary when no provider is registered or the instrument is null;
            // otherwise whatever the registered provider returns.
            if (additionalFieldsProvider == null || instrument == null) return new Dictionary<string, string>();

            return additionalFieldsProvider(instrument, account);
        }

        public static void SetAdditionalFieldsProvider(Func<IInstrument, Account, Dictionary<string, string>> func)
        {
            // A later call replaces the earlier provider; passing null unregisters it.
            additionalFieldsProvider = func;
        }

        static Func<IInstrument, Account, Dictionary<string, string>> additionalFieldsProvider;
        public static bool IsFuturesSpotPanel
        {
            get
            {
                // True when the English text of the Spot lookup key reads "Futures".
                return Localization2.TranslateIn("panel.AdvancedSymbolLookupDropDownForm.Spot", "en") == "Futures";
            }
        }

        public static string GetBondTypeText(string bondType)
        {
            // An empty or null type gives an empty string. A translatable key is translated;
            // otherwise every "Key." in the text is removed, so "Key.Municipal" gives "Municipal".
            if (string.IsNullOrEmpty(bondType))
                return string.Empty;

            return Localizer.HasKey(bondType) ? Localization2.Translate(bondType) : bondType.Replace("Key.", "");
        }

        private InstrumentQuoteState2 CreateDataSourceCalculator()
        {
            // The factory for the Lazy field, so the data-source calculator exists only after its
            // first use.
            return new InstrumentQuoteState2(this);
        }
    }
}
