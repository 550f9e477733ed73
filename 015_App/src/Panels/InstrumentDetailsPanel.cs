using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using App.Assets;
using AccountLookup;
using AccountsPanel;
using HotKeys;
using NetTrader;
using QuickTables;
using Localization;
using Calendar;
using AppSettings;
using IOrderEntryView;
using Utils = com.TalnoNor.Trading.util.Utils;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    [ControlName("InstrumentDetailsPanel")]
    public class InstrumentDetailsPanel : VerticalApplicationPanel, IUpdateableControl, ISymbolLinked, IQuoteListener
    {
        #region Localization keys

        /// <summary>
        /// Enum names used as key suffixes. A key such as "InstrumentDetailsPanel.MinimalLot" plus
        /// "." and this text names the same row for one product type. GetKeyValueFromT recognises
        /// the suffix with EndsWith and strips it at the last dot.
        /// </summary>
        private static readonly string marginDepoProductType = ProductType.Marginable.ToString();
        private static readonly string portfolioMarginProductType = ProductType.PortfolioMargin.ToString();
        /// <summary>
        /// The group keys carry a number after the panel prefix, and the same strings are used both
        /// as the group value of each row and as the localization key for the group header in
        /// FormatGroupName.
        /// </summary>
        private static readonly string GeneralInfoLocalizationKey = "InstrumentDetailsPanel.1.GeneralInfo";
        private static readonly string TradingInfoLocalizationKey = "InstrumentDetailsPanel.2.TradingInfo";
        private static readonly string MarginRegLocalizationKey = "InstrumentDetailsPanel.3.MarginReg";
        private static readonly string FeeLocalizationKey = "InstrumentDetailsPanel.4.Fees";
        private static readonly string RebateLocalizationKey = "InstrumentDetailsPanel.5.Rebates";
        private static readonly string SessionInfoLocalizationKey = "InstrumentDetailsPanel.6.SessionInfo";
        private static readonly string PlanLocalizationKey = "InstrumentDetailsPanel.7.Plans";
        private static readonly string SymbolKey = "InstrumentDetailsPanel.Symbol";
        private static readonly string DescriptionKey = "InstrumentDetailsPanel.Description";
        private static readonly string FuturesClassKey = "InstrumentDetailsPanel.FuturesClass";
        private static readonly string ExchangeTradingKey = "InstrumentDetailsPanel.ExchangeTrading";
        private static readonly string ExchangeMarketDataKey = "InstrumentDetailsPanel.ExchangeMarketData";
        private static readonly string AssetClassKey = "InstrumentDetailsPanel.AssetClass";
        private static readonly string UnderlierKey = "InstrumentDetailsPanel.Underlier";
        private static readonly string DeliveryMethodKey = "InstrumentDetailsPanel.DeliveryMethod";
        private static readonly string ContactMonthKey = "InstrumentDetailsPanel.ContactMonth";
        private static readonly string StrikePriceKey = "InstrumentDetailsPanel.StrikePrice";
        private static readonly string FirstTradeDateKey = "InstrumentDetailsPanel.FirstTradeDate";
        private static readonly string LastTradeDateKey = "InstrumentDetailsPanel.LastTradeDate";
        private static readonly string NoticeDateKey = "InstrumentDetailsPanel.NoticeDate";
        private static readonly string CloseOutDateKey = "InstrumentDetailsPanel.CloseOutDeadline";
        private static readonly string TradingBalanceKey = "InstrumentDetailsPanel.TradingBalance";
        private static readonly string MaturityDateKey = "InstrumentDetailsPanel.MaturityDate";
        private static readonly string FaceValueKey = "InstrumentDetailsPanel.FaceValue";
        private static readonly string CouponRateKey = "InstrumentDetailsPanel.CouponRate";
        private static readonly string CouponCycleKey = "InstrumentDetailsPanel.CouponCycle";
        private static readonly string YTMKey = "InstrumentDetailsPanel.YTM";
        private static readonly string AccruedInterestKey = "InstrumentDetailsPanel.AccruedInterest";
        private static readonly string PrevPaymentDateKey = "InstrumentDetailsPanel.PreviousPaymentDate";
        private static readonly string NextPaymentDateKey = "InstrumentDetailsPanel.NextPaymentDate";
        private static readonly string Exp1Key = "InstrumentDetailsPanel.Exp1";
        private static readonly string YieldKey = "InstrumentDetailsPanel.Yield";
        private static readonly string ISINKey = "InstrumentDetailsPanel.ISIN";
        private static readonly string IndustryKey = "InstrumentDetailsPanel.InstrumentIndustry";
        private static readonly string SectorKey = "InstrumentDetailsPanel.InstrumentSector";
        private static readonly string ExerciseStyleKey = "InstrumentDetailsPanel.OptionExerciseStyle";
        private static readonly string TradingStatusKey = "InstrumentDetailsPanel.TradingStatus";
        private static readonly string AllowedOperationsKey = "InstrumentDetailsPanel.AllowedOperations";
        private static readonly string AllowedOrderTypesKey = "InstrumentDetailsPanel.AllowedOrderTypes";
        private static readonly string ProductTypeKey = "InstrumentDetailsPanel.ProductType";
        private static readonly string DeliveryStatusKey = "InstrumentDetailsPanel.DeliveryStatus";
        private static readonly string AllowShortPositionsKey = "InstrumentDetailsPanel.AllowShortPositions";
        /// <summary>
        /// Product-type variants of the short-selling row. AddFourKeysWithOptionalTypesPerProduct
        /// builds these same strings when an instrument has more than one product type, and
        /// PrepareCollumnItemList removes them by exact match.
        /// </summary>
        private static readonly string AllowShortPositionsMarginableKey = string.Concat("InstrumentDetailsPanel.AllowShortPositions.", marginDepoProductType);
        private static readonly string AllowShortPositionsPortfolioMarginKey = string.Concat("InstrumentDetailsPanel.AllowShortPositions.", portfolioMarginProductType);
        private static readonly string CurrentSession = "InstrumentDetailsPanel.CurrentSession";
        private static readonly string SessionStatusKey = "InstrumentDetailsPanel.SessionStatus";
        private static readonly string NextHolidayKey = "InstrumentDetailsPanel.KEYNextHoliday";
        private static readonly string QuotiongCurrencyKey = "InstrumentDetailsPanel.QuotiongCurrency";
        private static readonly string LotSizeKey = "InstrumentDetailsPanel.LotSize";
        private static readonly string ContractMulKey = "InstrumentDetailsPanel.ContractMultiplier";
        private static readonly string PointSizeKey = "InstrumentDetailsPanel.TickSize";
        private static readonly string TickCostKey = "InstrumentDetailsPanel.TickCoast";
        private static readonly string MinimalLotKey = "InstrumentDetailsPanel.MinimalLot";
        private static readonly string MinimalLotMarginableKey = string.Concat("InstrumentDetailsPanel.MinimalLot.", marginDepoProductType);
        private static readonly string MinimalLotPortfolioMarginKey = string.Concat("InstrumentDetailsPanel.MinimalLot.", portfolioMarginProductType);
        private static readonly string LotStep = "InstrumentDetailsPanel.LotStep";
        private static readonly string HighLimitKey = "InstrumentDetailsPanel.HiLimit";
        private static readonly string LowLimitKey = "InstrumentDetailsPanel.LowLimit";
        private static readonly string MaximumLotKey = "InstrumentDetailsPanel.MaximumLot";
        private static readonly string MaximumLotMarginableKey = string.Concat("InstrumentDetailsPanel.MaximumLot.", marginDepoProductType);
        private static readonly string MaximumLotPortfolioMarginKey = string.Concat("InstrumentDetailsPanel.MaximumLot.", portfolioMarginProductType);
        private static readonly string MaxPositionQtyPerSymbol = "InstrumentDetailsPanel.MaxPositionQtyPerSymbol";
        private static readonly string MaxPositionQtyPerSymbolMarginableKey = string.Concat("InstrumentDetailsPanel.MaxPositionQtyPerSymbol.", marginDepoProductType);
        private static readonly string MaxPositionQtyPerSymbolPortfolioMarginKey = string.Concat("InstrumentDetailsPanel.MaxPositionQtyPerSymbol.", portfolioMarginProductType);
        private static readonly string TradindBlockedOnSessionKey = "InstrumentDetailsPanel.TradindBlockedOnSession";
        private static readonly string ExchangeTradeSessionKey = "InstrumentDetailsPanel.ExchangeTradeSession";
        private static readonly string NormalMarketSizeKey = "InstrumentDetailsPanel.NormalMarketSize";
        private static readonly string AllowOvernightTradeKey = "InstrumentDetailsPanel.AllowOvernightTrading";
        private static readonly string Margin_ByAccountKey = "InstrumentDetailsPanel.Margin_ByAccount";
        private static readonly string MarginKey = "InstrumentDetailsPanel.Margin";
        private static readonly string MarginBuyKey = "InstrumentDetailsPanel.MarginBuy";
        private static readonly string MarginSellKey = "InstrumentDetailsPanel.MarginSell";
        private static readonly string MarginOvernightKey = "InstrumentDetailsPanel.MarginOvernight";
        private static readonly string MarginDayKey = "InstrumentDetailsPanel.MarginDay";
        private static readonly string MarginDayBuyKey = "InstrumentDetailsPanel.MarginDayBuy";
        private static readonly string MarginDaySellKey = "InstrumentDetailsPanel.MarginDaySell";
        private static readonly string MarginOvernightBuyKey = "InstrumentDetailsPanel.MarginOvernightBuy";
        private static readonly string MarginOvernightSellKey = "InstrumentDetailsPanel.MarginOvernightSell";
        private static readonly string courMarginInAccountCurrency_key = "InstrumentDetailsPanel.MarginInAccountCurrency";
        /// <summary>
        /// These public variants follow the pattern base margin key + "." + product type name.
        /// BuildDataProviderItems parses that suffix back with Enum.Parse on the third
        /// dot-separated piece.
        /// </summary>
        public static readonly string MarginKeyMarginable = string.Concat("InstrumentDetailsPanel.Margin.", marginDepoProductType);
        public static readonly string MarginBuyKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginBuy.", marginDepoProductType);
        public static readonly string MarginSellKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginSell.", marginDepoProductType);
        public static readonly string MarginOvernightKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginOvernight.", marginDepoProductType);
        public static readonly string MarginDayKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginDay.", marginDepoProductType);
        public static readonly string MarginDayBuyKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginDayBuy.", marginDepoProductType);
        public static readonly string MarginDaySellKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginDaySell.", marginDepoProductType);
        public static readonly string MarginOvernightBuyKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginOvernightBuy.", marginDepoProductType);
        public static readonly string MarginOvernightSellKeyMarginable = string.Concat("InstrumentDetailsPanel.MarginOvernightSell.", marginDepoProductType);
        public static readonly string MarginKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.Margin.", portfolioMarginProductType);
        public static readonly string MarginBuyKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginBuy.", portfolioMarginProductType);
        public static readonly string MarginSellKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginSell.", portfolioMarginProductType);
        public static readonly string MarginOvernightKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginOvernight.", portfolioMarginProductType);
        public static readonly string MarginDayKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginDay.", portfolioMarginProductType);
        public static readonly string MarginDayBuyKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginDayBuy.", portfolioMarginProductType);
        public static readonly string MarginDaySellKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginDaySell.", portfolioMarginProductType);
        public static readonly string MarginOvernightBuyKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginOvernightBuy.", portfolioMarginProductType);
        public static readonly string MarginOvernightSellKeyPortfolioMargin = string.Concat("InstrumentDetailsPanel.MarginOvernightSell.", portfolioMarginProductType);
        private static readonly string CustodialFeeKey = "InstrumentDetailsPanel.CustodialFee";
        private static readonly string ShortPositionInterestKey = "InstrumentDetailsPanel.ShortPostionInterest";
        private static readonly string SettlementDateKey = "InstrumentDetailsPanel.SettlementDate";

        /// <summary>
        /// Localization and id keys for the session rows, one per DayPeriods value that
        /// GetPeriodKey maps; other periods map to an empty key.
        /// </summary>
        private static readonly string PREOPENKey = "InstrumentDetailsPanel.PREOPEN";
        private static readonly string MAINKey = "InstrumentDetailsPanel.MAIN";
        private static readonly string POSTCLOSEKey = "InstrumentDetailsPanel.POSTCLOSE";
        private static readonly string BEFORE_MARKETkey = "InstrumentDetailsPanel.BEFORE_MARKET";
        private static readonly string AFTER_MARKETkey = "InstrumentDetailsPanel.AFTER_MARKET";

        /// <summary>
        /// Row key of the single commission-plan row added at the end of CreateDefaultItems; it is
        /// hidden unless BrandingSettings.ShowCommissions() returns true.
        /// </summary>
        private static readonly string Commission_key = "InstrumentDetailsPanel.Commisions";

        /// <summary>
        /// Every margin row key the panel knows. Its order fixes the SortIndex 70 + i used both in
        /// InitializeDataProvider and BuildDataProviderItems, and Properties and callBack serialize
        /// the regulation templates in this order. Adding a key here also requires a matching
        /// branch in GetKeyValueFromT.
        /// </summary>
        private static readonly string[] MarginKeysList = new string[]
        {
            Margin_ByAccountKey,
            MarginKey, MarginKeyMarginable, MarginKeyPortfolioMargin,
            MarginBuyKey, MarginBuyKeyMarginable, MarginBuyKeyPortfolioMargin,
            MarginSellKey, MarginSellKeyMarginable, MarginSellKeyPortfolioMargin,
            MarginDayKey, MarginDayKeyMarginable, MarginDayKeyPortfolioMargin,
            MarginOvernightKey, MarginOvernightKeyMarginable, MarginOvernightKeyPortfolioMargin,
            MarginDayBuyKey, MarginDayBuyKeyMarginable, MarginDayBuyKeyPortfolioMargin,
            MarginDaySellKey, MarginDaySellKeyMarginable, MarginDaySellKeyPortfolioMargin,
            MarginOvernightBuyKey, MarginOvernightBuyKeyMarginable, MarginOvernightBuyKeyPortfolioMargin,
            MarginOvernightSellKey, MarginOvernightSellKeyMarginable, MarginOvernightSellKeyPortfolioMargin,
            courMarginInAccountCurrency_key
        };
        /// <summary>
        /// Keys of the tick-size, tick-cost and lot-size rows, whose templates live in
        /// concreteSectionMargin with SortIndex 120 + i.
        /// </summary>
        private static readonly string[] PriceKeysList = new string[] { PointSizeKey, TickCostKey, LotSizeKey };
        /// <summary>
        /// Separator joined between the pieces of composite row ids, for example tier margin ids
        /// built in AddDynamicItemsForTable and variable tick ids built in CollectAllDiffTickSizes.
        /// DrawSplitCell uses its presence to decide whether a cell is drawn as two halves.
        /// </summary>
        private static readonly string Divider = "^*^";
        /// <summary>
        /// Prefixes for IsMarginKey. MarginKey is a prefix of every entry in MarginKeysList, so
        /// that test passes for each of them.
        /// </summary>
        private static readonly List<string> currencyPriceKeys = new List<string>() { MarginKey, MarginBuyKey, MarginSellKey };

        #endregion

        /// <summary>
        /// Symbol picker in the top panel. Its selection drives the whole table, and it is created
        /// in the constructor before jbInit configures it.
        /// </summary>
        private AdvancedSymbolLookup instrumentsLookup;
        private AdvancedPanel panel1;
        /// <summary>
        /// Template items for the session rows, keyed by period key. BuildDataProviderItems applies
        /// the matching template to each session row, and Properties and callBack persist them.
        /// </summary>
        private Dictionary<string, VerticalPanelDataProviderItem> concreteSectionDay;
        private Dictionary<string, VerticalPanelDataProviderItem> concreteSectionRegulations;
        private Dictionary<string, VerticalPanelDataProviderItem> concreteSectionFees;
        private Dictionary<string, VerticalPanelDataProviderItem> concreteSectionMargin;
        private Dictionary<string, VerticalPanelDataProviderItem> concreteSectionRebates;
        /// <summary>
        /// Receives one item per extra info definition of the current instrument in
        /// BuildDataProviderItems, so WrapperRows can expose and restore those rows as well.
        /// </summary>
        private Dictionary<string, VerticalPanelDataProviderItem> concreteSectionKeysModified;
        /// <summary>
        /// Set by the shortability callback and cleared in UpdateShortability, which then rebuilds
        /// the table once on the next UpdateTotal call.
        /// </summary>
        private bool prepareShortabilityIsDirty;
        /// <summary>
        /// Widest first-half and second-half texts measured so far in DrawSplitCell. They are only
        /// ever raised with Math.Max, so every split cell uses the same separator positions.
        /// </summary>
        private float maxWidth1;
        private float maxWidth2;

        /// <summary>
        /// The toolbar flag also drives the visibility of panel1, which hosts the symbol lookup.
        /// </summary>
        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // panel1 must already exist here. The constructor calls jbInit, which creates panel1,
            // before it assigns ShowToolBar.
            set
            {
                panel1.Visible = base.ShowToolBar = value;
            }
        }

        /// <summary>
        /// Instrument types offered by the lookup. populate passes this to SetInstrumentTypeFilter,
        /// so a derived panel can narrow the list by overriding it.
        /// </summary>
        protected virtual InstrumentTypes AvailableInstrumentTypes
        {
            get { return InstrumentTypes.All; }
        }

        /// <summary>
        /// Builds the panel, then subscribes to shortability changes, account updates and
        /// commission plan changes in the data cache. destroy removes the same handlers, so both
        /// lists must stay in step.
        /// </summary>
        public InstrumentDetailsPanel(AppContext baseApplication, SessionSettings sett, bool hideTopPanel = false)
            : base(baseApplication, sett)
        {
            // Empty dictionaries so that WrapperRows and related code can run before
            // InitializeDataProvider replaces them with filled ones.
            concreteSectionDay = new Dictionary<string, VerticalPanelDataProviderItem>();
            concreteSectionRegulations = new Dictionary<string, VerticalPanelDataProviderItem>();
            concreteSectionFees = new Dictionary<string, VerticalPanelDataProviderItem>();
            concreteSectionMargin = new Dictionary<string, VerticalPanelDataProviderItem>();
            concreteSectionRebates = new Dictionary<string, VerticalPanelDataProviderItem>();
            concreteSectionKeysModified = new Dictionary<string, VerticalPanelDataProviderItem>();
            clientSettings = baseApplication;
            firstSymbolLink = true;
            UpdateByTimerAllow = true;
            SymbolLinkingAvaible = true;
            blockListing = true;
            // Turns off the txtSB element, which jbInit later assigns as the table's tooltip.
            txtSB.Active = false;
            // The lookup must exist before jbInit, which sets its size, location and
            // SymbolSelected handler and adds it to panel1.
            instrumentsLookup = new AdvancedSymbolLookup(baseApplication.DataCache);

            jbInit();
            // Runs after jbInit because the setter writes panel1.Visible.
            ShowToolBar = !hideTopPanel;
            if (instrumentsLookup != null)
                ToolTipHelper.ToolTipService().SetToolTip(instrumentsLookup, Localizer.GetTextWithDefaultEN12("symbolsLookup.Tooltip.Text",
                    sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language), false, false);

            // Shortability changes only mark the panel dirty; the table is rebuilt later from
            // UpdateTotal.
            AppContext.CurrentUser().DataCache.GetInstrumentsCache().SubscribeShortabilityProvider(ShortabilityValueHasChangeHandler);
            AppContext.CurrentUser().DataCache.GetAccountsCache().AddAccountUpdateHandler(AccountUpdateHandle);
            AppContext.CurrentUser().DataCache.SubscribeCommissionPlanChanged(ComissionValudChanged);
            DragEnter += new DragEventHandler(OnDragEnter);
            DragDrop += new DragEventHandler(OnDragDrop);
            // On the web terminal the panel is set to read-only through allowEdit.
            if (Utils.IsWebTerminal)
            {
                allowEdit = false;
            }

            HelpTopic = "InstrumentDetails.helpIndex";
        }

        /// <summary>
        /// Refreshes the table only if the changed plan has a commission item for the instrument
        /// currently shown. Any exception from the cast, the lookup or the refresh is discarded.
        /// </summary>
        void ComissionValudChanged(CommissionPlan commissionPlan)
        {
            try
            {
                // LatestObject is the instrument chosen in the lookup, or null before any
                // selection.
                Instrument2 instrument = (Instrument2)DataProvider.LatestObject;
                if (commissionPlan.GetCommissionItem(instrument) != null)
                {
                    RefreshTable();
                }
            }
            catch { }
        }

        /// <summary>
        /// Reacts only when the changed instrument is the one on display.
        /// </summary>
        private void ShortabilityValueHasChangeHandler(DataCache dc, Instrument2 instr)
        {
            // The cast to object makes this a reference comparison, whatever equality operators
            // Instrument2 defines.
            if ((object)instr != DataProvider.LatestObject)
            {
                return;
            }
            // Only a flag is set here, so several changes before the next UpdateTotal cause a
            // single rebuild.
            prepareShortabilityIsDirty = true;
        }

        /// <summary>
        /// Runs the base update first and then applies any pending shortability rebuild.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            UpdateShortability();
        }

        /// <summary>
        /// Rebuilds the table once if a shortability change arrived since the last call and an
        /// instrument with rows is shown.
        /// </summary>
        void UpdateShortability()
        {
            if (!prepareShortabilityIsDirty)
            {
                return;
            }
            // The flag is cleared before the rebuild, so a change that arrives during the rebuild
            // marks the panel dirty again.
            prepareShortabilityIsDirty = false;
            if (DataProvider?.LatestObject != null && DataProvider.DataProviderItems.Count > 0)
            {
                // Reuses the lookup selection handler, which resubscribes the current instrument
                // and refreshes the table; the sender is unused there.
                instrumentsLookup_SymbolSelected(null);
            }
        }

        private void AccountUpdateHandle(DataCache dc, Account acc)
        {
        }

        #region innner message
        /// <summary>
        /// Maps a trading-session period to its row key. Periods without a case get an empty
        /// string, and those sessions then get ids such as "0." in AddSessionItems.
        /// </summary>
        private static string GetPeriodKey(DayPeriods dayPeriod)
        {
            switch (dayPeriod)
            {
                case DayPeriods.PREOPEN:
                    return PREOPENKey;
                case DayPeriods.MAIN:
                    return MAINKey;
                case DayPeriods.POSTCLOSE:
                    return POSTCLOSEKey;
                case DayPeriods.BEFORE_MARKET:
                    return BEFORE_MARKETkey;
                case DayPeriods.AFTER_MARKET:
                    return AFTER_MARKETkey;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gives the base SortIndex of session rows, ordering BEFORE_MARKET (100), PREOPEN (200),
        /// MAIN (300), POSTCLOSE (400) and AFTER_MARKET (500). BuildDataProviderItems adds a
        /// running count per period, so two MAIN sessions get 300 and 301.
        /// </summary>
        private static int GetDayPeriodSortIndex(DayPeriods dayPeriod)
        {
            switch (dayPeriod)
            {
                case DayPeriods.PREOPEN:
                    return 200;
                case DayPeriods.MAIN:
                    return 300;
                case DayPeriods.POSTCLOSE:
                    return 400;
                case DayPeriods.BEFORE_MARKET:
                    return 100;
                case DayPeriods.AFTER_MARKET:
                    return 500;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Turns the instrument's delivery status code 0, 1 or 2 into localized text, and any other
        /// code into an empty string.
        /// </summary>
        private static string GetDeliveryStatus(int status, SessionSettings sett)
        {
            switch (status)
            {
                case 0:
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.WaitForPrice", sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                case 1:
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Delivered", sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                case 2:
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Ready", sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Finds the holiday entry whose date equals the server's current date of the current
        /// trading session, or of the first session when none is current. Returns null when there
        /// is no instrument, no session or no such entry.
        /// </summary>
        private static HolidayDescription GetFakeTodayDescription(Instrument2 instrument)
        {
            if (instrument != null && instrument.TradingSessionsList.Count > 0)
            {
                // The current session is preferred because it supplies both ServerTodayDate and
                // the holiday list that are compared.
                TradingSession session = instrument.CurrentTradingSession != null ? instrument.CurrentTradingSession : instrument.TradingSessionsList[0];
                DateTime fakeDate = session.ServerTodayDate.Date;
                // Only the date parts are compared, so the time of day on either value does not
                // matter.
                foreach (HolidayDescription hDescription in session.HolidaysList)
                {
                    if (hDescription.Date.Date == fakeDate)
                    {
                        return hDescription;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the cell text for a session row. The key must look like "index.periodKey", and
        /// the part before the first dot must equal the session's position in TradingSessionsList.
        /// showSessionTime adds the converted time range and showSessionName adds the name. Keys
        /// that match no position return null.
        /// </summary>
        private static string GetAdditionalInfoKey(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider,
            SessionSettings sett, bool showSessionTime, bool showSessionName)
        {
            Instrument2 instrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
            if (instrument.TradingSessionsList == null)
            {
                return null;
            }

            // Set when the only session runs from hour 0 to hour 24 (1440 minutes). Such a session
            // is shown as "00:00 - 23:59" instead of converted times.
            bool isHoliday = false;
            if (instrument.TradingSessionsList.Count == 1)
            {
                TradingSession session = instrument.TradingSessionsList[0];
                if (session.Begin.TotalHours == 0 && session.Begin.TotalMinutes == 0 &&
                    session.End.TotalHours == 24 && session.End.TotalMinutes == 1440)
                {
                    isHoliday = true;
                }
            }

            // The loop looks for the session whose index is the key's prefix, for example
            // "2.InstrumentDetailsPanel.MAIN" matches i == 2.
            for (int i = 0; i < instrument.TradingSessionsList.Count; i++)
            {
                TradingSession session = instrument.TradingSessionsList[i];
                HolidayDescription hDescription = GetFakeTodayDescription(instrument);
                bool hasHoliday = hDescription != null;
                // When times are requested and today is a non-trading holiday, this text is
                // returned for whatever key was passed, as long as the list holds at least one
                // session.
                if (showSessionTime && hDescription != null && hDescription.HolidayType == DayType.NonTrading)
                {
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.non trading day",
                        sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                // Split('.')[0] of a plain localization key is its "InstrumentDetailsPanel"
                // prefix, which never equals an index, so such keys fall through to null.
                if ((key.Contains('.')) && (key.Split('.')[0] == i.ToString()))
                {
                    string res = "";

                    // Begin and end for today's weekday are added to ServerTodayDate and converted
                    // to terminal time. The last argument tells GetBegin and GetEnd whether today
                    // is a shortened working holiday.
                    if (showSessionTime)
                    {
                        if (!isHoliday)
                        {
                            res = string.Concat(
                                sett.ServerTimeToTerminalTime(session.ServerTodayDate.Add(session.GetBegin(session.ServerTodayDate.DayOfWeek, hasHoliday && hDescription.HolidayType == DayType.Working)), instrument.DataCache).ToShortTimeString(),
                                " - ",
                                sett.ServerTimeToTerminalTime(session.ServerTodayDate.Add(session.GetEnd(session.ServerTodayDate.DayOfWeek, hasHoliday && hDescription.HolidayType == DayType.Working)), instrument.DataCache).ToShortTimeString());
                        }
                        else
                        {
                            // The whole-day session is written as a fixed range instead of its
                            // 24:00 end.
                            res = 0.ToString("00") + ":" + 0.ToString("00") + " - " + 23.ToString("00") + ":" + 59.ToString("00");
                        }
                    }
                    // With both flags set, the name follows the time after " / ". A session
                    // without a Description uses the localized text for its SubType.
                    if (showSessionName)
                    {
                        res = res + (showSessionTime ? " / " : "") + ((!string.IsNullOrEmpty(session.Description)) ? session.Description :
                            Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel." +
                                                    session.SubType.ToString(), sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language));

                        // A working-type holiday today is tagged as shortened after the session
                        // name.
                        if (hDescription != null && hDescription.HolidayType == DayType.Working)
                        {
                            res += " (" + Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.shortened", sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + ")";
                        }
                    }
                    return res;
                }
            }
            return null;
        }

        /// <summary>
        /// Joins the localized operations the current session permits, each followed by ", ", and
        /// removes the trailing separator at the end. Returns an empty string for a null instrument
        /// and for trading modes other than Default and CancelOnly.
        /// </summary>
        public static string GetAllowedOperationsText(Instrument2 currentInstrument, SessionSettings sett)
        {
            string res = string.Empty;
            if (currentInstrument == null)
            {
                return res;
            }
            // In Default mode the session flags decide each entry, and sending is listed only when
            // at least one order type can be sent.
            if (currentInstrument.TradingMode == TradingMode.Default)
            {
                SessionOpeartions opes = NumberFormat.GetSesionTradingOpeartions(currentInstrument);
                bool onlyCloseOrder = NumberFormat.IsCloseOrderOnly(currentInstrument);
                // GetForbiddenOperationsText returns the list of order types that can be sent, so
                // an empty result leaves "sending" out.
                if (opes.HasFlag(SessionOpeartions.SendOrder) && !String.IsNullOrEmpty(GetForbiddenOperationsText(currentInstrument, sett)))
                {
                    res += Localizer.GetTextWithDefaultEN12("panel.watchlist.cell.sending") + ", ";
                }
                if (opes.HasFlag(SessionOpeartions.ModifyOrder))
                {
                    res += Localizer.GetTextWithDefaultEN12("panel.watchlist.cell.modify") + ", ";
                }
                if (opes.HasFlag(SessionOpeartions.CancelOrder))
                {
                    res += Localizer.GetTextWithDefaultEN12("panel.watchlist.cell.cancel") + ", ";
                }
                // A close-only restriction is added as its own entry after the operation names.
                if (onlyCloseOrder)
                {
                    res += Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.onlyCloseOrders") + ", ";
                }
            }
            else if (currentInstrument.TradingMode == TradingMode.CancelOnly)
            {
                // CancelOnly mode replaces the whole text with the cancel label.
                res = Localizer.GetTextWithDefaultEN12("panel.watchlist.cell.cancel", sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
            }
            // TrimEnd with the characters ',' and ' ' strips the last separator, turning "Modify,
            // Cancel, " into "Modify, Cancel".
            return res.TrimEnd(", ".ToCharArray());
        }

        /// <summary>
        /// Collects the localized names of every order type whose CanSendOrder accepts a parameter
        /// set that holds only this instrument, joined with ", ". Other trading modes give an empty
        /// string. The AllowedOrderTypes row shows this list and GetAllowedOperationsText uses it
        /// to decide on "sending".
        /// </summary>
        public static string GetForbiddenOperationsText(Instrument2 currentInstrument, SessionSettings sett)
        {
            string allowedOrderTypes = "";
            // The instrument is dereferenced here without a null check, so callers must pass an
            // instrument.
            if (currentInstrument.TradingMode == TradingMode.Default ||
               currentInstrument.TradingMode == TradingMode.CancelOnly)
            {
                AdvancedOrderParams orderParams = new AdvancedOrderParams();
                orderParams.Instrument = currentInstrument;
                // The keys of the order-type dictionary double as localization keys for the
                // displayed names.
                foreach (KeyValuePair<string, OrderType2> kvPair in AppContext.CurrentUser().DataCache.OrderTypes.GetOrderTypes())
                {
                    if (kvPair.Value.CanSendOrder(orderParams))
                    {
                        allowedOrderTypes += Localizer.GetTextWithDefaultEN12(kvPair.Key, sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + ", ";
                    }
                }
            }
            // Removes the trailing ", " left after the last appended name.
            return allowedOrderTypes.TrimEnd(", ".ToCharArray());
        }

        /// <summary>
        /// Formats a swap value with a unit chosen by swap type: the cache's points currency, a
        /// percent sign or localized pips. Unknown types give an empty string.
        /// </summary>
        private static string GetSwapString(double price, SwapType swapType, SessionSettings sett)
        {
            switch (swapType)
            {
                case SwapType.Punkt:
                    return price + " " + AppContext.CurrentUser().DataCache.DCache.PointsCurrency;
                case SwapType.Percent:
                    return price + " %";
                case SwapType.Pips:
                    return price + " " + Localizer.GetTextWithDefaultEN12("general.trading.pips", sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds the title of the session group: the localized group name, then " - " with the
        /// localized weekday name and day of month of the first session's server date, and a tag
        /// when today has a holiday entry.
        /// </summary>
        private static string GetAdditionalSessionInfo(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            Instrument2 currentInstrument = VerticalPanelDataProvider.LatestObject as Instrument2;
            string dateMessage = "";
            if (currentInstrument != null && currentInstrument.TradingSessionsList != null && currentInstrument.TradingSessionsList.Count > 0)
            {
                // The date comes from the first session, while GetFakeTodayDescription prefers the
                // current session, so the two can differ when several sessions exist.
                DateTime fakeNow = currentInstrument.TradingSessionsList[0].ServerTodayDate;
                dateMessage = " - " + Localizer.GetTextWithDefaultEN12("general." + fakeNow.DayOfWeek.ToString(),
                    sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + " " + fakeNow.Day.ToString();

                // Non-trading, working (shortened) and any other holiday type each add their own
                // localized tag in parentheses.
                HolidayDescription hDescription = GetFakeTodayDescription(currentInstrument);
                if (hDescription != null)
                {
                    if (hDescription.HolidayType == DayType.NonTrading)
                    {
                        dateMessage += " (" + Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.non trading day",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + ")";
                    }
                    else if (hDescription.HolidayType == DayType.Working)
                    {
                        dateMessage += " (" + Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.shortened",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + ")";
                    }
                    else
                    {
                        dateMessage += " (" + Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.working",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + ")";
                    }
                }
            }
            return Localizer.GetTextWithDefaultEN12(SessionInfoLocalizationKey, sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language) + dateMessage;
        }

        /// <summary>
        /// Maps a coupon cycle to its localized label; cycles without a case give an empty string.
        /// </summary>
        private static String GetCouponCycle(CouponCycleEnum cycle)
        {
            switch (cycle)
            {
                case CouponCycleEnum.OneMonth:
                    return Localizer.GetTextWithDefaultEN12("bonds.couponCycle.1m");
                case CouponCycleEnum.ThreeMonths:
                    return Localizer.GetTextWithDefaultEN12("bonds.couponCycle.3m");
                case CouponCycleEnum.SixMonths:
                    return Localizer.GetTextWithDefaultEN12("bonds.couponCycle.6m");
                case CouponCycleEnum.OneYear:
                    return Localizer.GetTextWithDefaultEN12("bonds.couponCycle.1y");
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// CellPaint handler that draws a composite key cell as two texts divided by a vertical
        /// line. It handles only cells whose key contains Divider and marks them handled, so the
        /// table skips its own drawing for them.
        /// </summary>
        public void DrawSplitCell(Graphics gr, CellPaintEventArgs ev)
        {
            if (ev.CurParam.KeyField.Contains(Divider))
            {
                // The key is split with CommissionItem.CommisionSplitterArr with empty pieces
                // dropped, and only the first two pieces are drawn.
                string[] words = ev.CurParam.KeyField.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                SizeF size1St = gr.MeasureString(words[0], ev.Font);
                SizeF size2nd = gr.MeasureString(words[1], ev.Font);
                // The separator starts at half the cell width and moves only when one half needs
                // more room.
                float separatorX1 = ev.CurParam.Bound.Width / 2f;
                float separatorX2 = ev.CurParam.Bound.Width / 2f;
                // Widths accumulate across all split cells, so every row shares one separator
                // position once a wide text has been seen.
                maxWidth1 = Math.Max(size1St.Width, maxWidth1);
                maxWidth2 = Math.Max(size2nd.Width, maxWidth2);
                // For example, with a width of 200, maxWidth1 = 130 and maxWidth2 = 50, the first
                // text does not fit its half and 183 < 200, so the separator moves to x = 130 and
                // the second text gets 70. With the widths swapped, the separator sits at 70 and
                // the second text gets 130.
                if (Math.Max(maxWidth1, maxWidth2) > ev.CurParam.Bound.Width / 2 && maxWidth1 + maxWidth2 + 3 < ev.CurParam.Bound.Width)
                {
                    separatorX1 = maxWidth1 > maxWidth2 ? maxWidth1 : ev.CurParam.Bound.Width - maxWidth2;
                    separatorX2 = maxWidth1 > maxWidth2 ? ev.CurParam.Bound.Width - maxWidth1 : maxWidth2;
                }
                // The first text is inset by 3 pixels from the cell's left edge.
                gr.DrawString(words[0], ev.Font, (Brush)ev.TextBrush, new RectangleF(ev.CurParam.Bound.X + 3,
                        ev.CurParam.Bound.Y, separatorX1, ev.CurParam.Bound.Height), ev.StringFormat);

                gr.DrawLine(ev.Brushes.SeparatorPen, ev.CurParam.Bound.X + separatorX1, ev.CurParam.Bound.Y,
                    ev.CurParam.Bound.X + separatorX1, ev.CurParam.Bound.Y + ev.CurParam.Bound.Height);
                gr.DrawString(words[1], ev.Font, (Brush)ev.TextBrush, new RectangleF(ev.CurParam.Bound.X + separatorX1 + 3,
                        ev.CurParam.Bound.Y, separatorX2, ev.CurParam.Bound.Height), ev.StringFormat);

                // Handled tells the table that this cell has already been drawn.
                ev.Handled = true;
            }
        }

        /// <summary>
        /// Reads the instrument from the provider and applies the instrument overload.
        /// </summary>
        private static bool GetShortabilityImpl(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            return GetShortabilityImpl((Instrument2)VerticalPanelDataProvider.LatestObject);
        }

        /// <summary>
        /// Returns true when the instrument's route cannot be found, also when the instrument is
        /// null, and when the route is not tradable. For a tradable route it returns true only for
        /// indices. Callers treat true as a reason to hide the trading, margin and swap rows and to
        /// skip fees.
        /// </summary>
        internal static bool GetShortabilityImpl(Instrument2 instrument)
        {
            // The route is looked up by the instrument's RouteName in the current user's route
            // cache.
            Route instrRoute = instrument == null ? null : AppContext.CurrentUser().DataCache.GetRoutes().GetRouteById(instrument.RouteName);
            // With a route that is present and tradable, the result is InstrType == INDICES; a
            // null route falls through to true.
            if (instrRoute == null || instrRoute.IsTradable)
            {
                if (instrRoute != null)
                    return instrument.InstrType == InstrumentTypeEnum.INDICES;
            }
            return true;
        }

        /// <summary>
        /// Gives the allow or deny text for short positions under one product type. The risk plan
        /// decides first; after that, a missing or NaN daily short amount counts as allowed, and a
        /// known amount is allowed only above zero, so 0 shows "Not allow".
        /// </summary>
        internal static string GetShortSellingText(Instrument2 instrument, ProductType productType, SessionSettings sett)
        {
            if (!RiskPlan.IsShortable(instrument, productType))
            {
                return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Not allow short positions",
                    sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
            }
            // The instrument null check comes after IsShortable, so that call must accept the
            // instrument as given.
            if (instrument == null || !instrument.DailyAvailableForShort.HasValue || double.IsNaN(instrument.DailyAvailableForShort.Value))
            {
                return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Allow short positions",
                    sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
            }
            return instrument.DailyAvailableForShort > 0
                ? Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Allow short positions",
                    sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language)
                : Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Not allow short positions",
                    sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
        }
        #endregion

        /// <summary>
        /// Creates the data provider, loads the fixed default rows, and fills the template
        /// dictionaries with one item per known key and its SortIndex: sessions 180 + i, margin 70
        /// + i, fees 90 + i, custodial fee 110, short interest 115, price rows 120 + i and rebates
        /// 130 + i. It then hooks the callbacks that build row keys, row descriptors and cell
        /// texts.
        /// </summary>
        public override void InitializeDataProvider()
        {
            DataProvider = new VerticalPanelDataProvider2(settings);

            string instrumentCategoryText = SessionInfoLocalizationKey;
            // The default rows cover general info, trading parameters and commissions. GetItemKeys
            // later decides which of them appear for a given instrument.
            List<VerticalPanelDataProviderItem> instrCategories = CreateDefaultItems();

            DataProvider.DataProviderItems = instrCategories;

            // Only the first three DayPeriods values get session templates; Properties and
            // callBack use the same three casts, so the dictionary always has those keys.
            concreteSectionDay = new Dictionary<string, VerticalPanelDataProviderItem>();
            for (int i = 0; i < 3; i++)
            {
                string key = GetPeriodKey((DayPeriods)i);
                concreteSectionDay[key] = new VerticalPanelDataProviderItem()
                {
                    group = instrumentCategoryText,
                    SortIndex = i + 180,
                    localizationKey = key,
                    id = key
                };
            }

            concreteSectionRegulations = new Dictionary<string, VerticalPanelDataProviderItem>();
            // Template items here use the same id, localization key and sort order as the margin
            // rows that BuildDataProviderItems creates.
            for (int i = 0; i < MarginKeysList.Length; i++)
            {
                concreteSectionRegulations[MarginKeysList[i]] = new VerticalPanelDataProviderItem()
                {
                    group = MarginRegLocalizationKey,
                    SortIndex = 70 + i,
                    localizationKey = MarginKeysList[i],
                    id = MarginKeysList[i]
                };
            }

            concreteSectionFees = new Dictionary<string, VerticalPanelDataProviderItem>();
            // Fee templates are keyed by the names in CommissionItem.Fee, the same strings
            // BuildDataProviderItems uses to find a template for each fee row.
            for (int i = 0; i < CommissionItem.Fee.Length; i++)
            {
                concreteSectionFees[CommissionItem.Fee[i]] = new VerticalPanelDataProviderItem()
                {
                    group = FeeLocalizationKey,
                    SortIndex = 90 + i,
                    localizationKey = CommissionItem.Fee[i],
                    id = CommissionItem.Fee[i]
                };
            }
            // Custodial fee and short-position interest come from other sources but are placed in
            // the fee group after the plan fees.
            concreteSectionFees[CustodialFeeKey] = new VerticalPanelDataProviderItem()
            {
                group = FeeLocalizationKey,
                SortIndex = 110,
                localizationKey = CustodialFeeKey,
                id = CustodialFeeKey
            };
            concreteSectionFees[ShortPositionInterestKey] = new VerticalPanelDataProviderItem()
            {
                group = FeeLocalizationKey,
                SortIndex = 115,
                localizationKey = ShortPositionInterestKey,
                id = ShortPositionInterestKey
            };

            // Despite the dictionary's name, these are the tick-size, tick-cost and lot-size
            // templates of the trading info group.
            concreteSectionMargin = new Dictionary<string, VerticalPanelDataProviderItem>();
            for (int i = 0; i < PriceKeysList.Length; i++)
            {
                concreteSectionMargin[PriceKeysList[i]] = new VerticalPanelDataProviderItem() { group = TradingInfoLocalizationKey, SortIndex = 120 + i, localizationKey = PriceKeysList[i], id = PriceKeysList[i] };
            }

            concreteSectionRebates = new Dictionary<string, VerticalPanelDataProviderItem>();
            // Rebate templates are keyed by the names in CommissionItem.Rebate and matched in
            // BuildDataProviderItems by the rebate key.
            for (int i = 0; i < CommissionItem.Rebate.Length; i++)
            {
                concreteSectionRebates[CommissionItem.Rebate[i]] = new VerticalPanelDataProviderItem()
                {
                    group = RebateLocalizationKey,
                    SortIndex = 130 + i,
                    localizationKey = CommissionItem.Rebate[i],
                    id = CommissionItem.Rebate[i]
                };
            }

            // GetKeyValueFromT gives each cell's text, GetItemKeys the filtered list of row ids,
            // GetDataProviderItems the row descriptors, and ResetDataProvider is a static handler
            // with an empty body.
            DataProvider.BuildCellFunc = GetKeyValueFromT;
            DataProvider.ActionOnDataUpdateFunc = GetItemKeys;
            DataProvider.PopupActionFunc = GetDataProviderItems;
            DataProvider.CacheStorageFunction = ResetDataProvider;
        }

        public static void ResetDataProvider(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
        }

        /// <summary>
        /// Row settings exposed for saving: the base rows plus every template item, keyed by item
        /// id. Entries whose key or group makes Localizer.IsKeysAreEqualRNoCase return true are
        /// left out.
        /// </summary>
        public override Dictionary<string, RowPropertyClass> WrapperRows
        {
            get
            {
                Dictionary<string, RowPropertyClass> res = base.WrapperRows;
                ArrayList list = new ArrayList();
                list.Add(concreteSectionDay);
                list.Add(concreteSectionRegulations);
                list.Add(concreteSectionFees);
                list.Add(concreteSectionMargin);
                list.Add(concreteSectionRebates);
                list.Add(concreteSectionKeysModified);

                // The same six dictionaries are walked here and in the setter, so a new section
                // dictionary has to be added to both.
                foreach (
                    Dictionary<string, VerticalPanelDataProviderItem> dictionary in list)
                {
                    foreach (KeyValuePair<string, VerticalPanelDataProviderItem> kvPair in dictionary)
                    {
                        // Both the dictionary key and the item's group are checked before the item
                        // is copied into the result.
                        if (Localizer.IsKeysAreEqualRNoCase(kvPair.Key))
                            continue;
                        VerticalPanelDataProviderItem item = kvPair.Value;
                        if (Localizer.IsKeysAreEqualRNoCase(item.Group))
                            continue;
                        res[item.Id] = item;
                    }
                }

                return res;
            }
            // Applies each saved row setting to the template with the same key, then hands the
            // full set to the base class.
            set
            {
                var list = new ArrayList();
                list.Add(concreteSectionDay);
                list.Add(concreteSectionRegulations);
                list.Add(concreteSectionFees);
                list.Add(concreteSectionMargin);
                list.Add(concreteSectionRebates);
                list.Add(concreteSectionKeysModified);
                foreach (Dictionary<string, VerticalPanelDataProviderItem> dictionary in list)
                {
                    foreach (var kvPair in dictionary)
                    {
                        RowPropertyClass rowProperty;
                        // Templates with no saved setting keep the values they already have.
                        if (value.TryGetValue(kvPair.Key, out rowProperty))
                        {
                            ApplyRowProperties(rowProperty, kvPair.Value);
                        }
                    }
                }

                base.WrapperRows = value;
            }
        }

        /// <summary>
        /// Builds the fixed rows for general info, trading info and the commission plan. SortIndex
        /// runs from 0 in list order: 0 to 27 for general info, 28 to 56 for trading info and 57
        /// for commissions, all below the generated rows that start at 70. Any exception gives an
        /// empty list.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> CreateDefaultItems()
        {
            List<VerticalPanelDataProviderItem> instrCategories = new List<VerticalPanelDataProviderItem>();
            try
            {
                string generalInfoGroup = GeneralInfoLocalizationKey;
                string tradingGroup = TradingInfoLocalizationKey;
                string marketPlans = PlanLocalizationKey;
                // The one counter runs across all groups, so inserting a row shifts the sort index
                // of every row after it.
                int sortIndex = 0;

                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = SymbolKey, Id = SymbolKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = DescriptionKey, Id = DescriptionKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = ExchangeTradingKey, Id = ExchangeTradingKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = ExchangeMarketDataKey, Id = ExchangeMarketDataKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = AssetClassKey, Id = AssetClassKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = UnderlierKey, Id = UnderlierKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = DeliveryMethodKey, Id = DeliveryMethodKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = ContactMonthKey, Id = ContactMonthKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = FirstTradeDateKey, Id = FirstTradeDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = LastTradeDateKey, Id = LastTradeDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = NoticeDateKey, Id = NoticeDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = SettlementDateKey, Id = SettlementDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = StrikePriceKey, Id = StrikePriceKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = TradingBalanceKey, Id = TradingBalanceKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = MaturityDateKey, Id = MaturityDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = FaceValueKey, Id = FaceValueKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = CouponRateKey, Id = CouponRateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = CouponCycleKey, Id = CouponCycleKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = YTMKey, Id = YTMKey, DynPropertyControltype = 208 });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = AccruedInterestKey, Id = AccruedInterestKey, DynPropertyControltype = 208 });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = PrevPaymentDateKey, Id = PrevPaymentDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = NextPaymentDateKey, Id = NextPaymentDateKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = Exp1Key, Id = Exp1Key });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = YieldKey, Id = YieldKey, DynPropertyControltype = 208 });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = ISINKey, Id = ISINKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = IndustryKey, Id = IndustryKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = SectorKey, Id = SectorKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = generalInfoGroup, SortIndex = sortIndex++, LocalizationKey = ExerciseStyleKey, Id = ExerciseStyleKey });

                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = TradingStatusKey, Id = TradingStatusKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = AllowedOperationsKey, Id = AllowedOperationsKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = AllowedOrderTypesKey, Id = AllowedOrderTypesKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = ProductTypeKey, Id = ProductTypeKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = DeliveryStatusKey, Id = DeliveryStatusKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = CurrentSession, Id = CurrentSession });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = SessionStatusKey, Id = SessionStatusKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = TradindBlockedOnSessionKey, Id = TradindBlockedOnSessionKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = NextHolidayKey, Id = NextHolidayKey, DynPropertyControltype = 51 });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = QuotiongCurrencyKey, Id = QuotiongCurrencyKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = ContractMulKey, Id = ContractMulKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MinimalLotKey, Id = MinimalLotKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MinimalLotMarginableKey, Id = MinimalLotMarginableKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MinimalLotPortfolioMarginKey, Id = MinimalLotPortfolioMarginKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MaximumLotKey, Id = MaximumLotKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MaximumLotMarginableKey, Id = MaximumLotMarginableKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MaximumLotPortfolioMarginKey, Id = MaximumLotPortfolioMarginKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MaxPositionQtyPerSymbol, Id = MaxPositionQtyPerSymbol });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MaxPositionQtyPerSymbolMarginableKey, Id = MaxPositionQtyPerSymbolMarginableKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = MaxPositionQtyPerSymbolPortfolioMarginKey, Id = MaxPositionQtyPerSymbolPortfolioMarginKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = LotStep, Id = LotStep });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = HighLimitKey, Id = HighLimitKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = LowLimitKey, Id = LowLimitKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = AllowShortPositionsKey, Id = AllowShortPositionsKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = AllowShortPositionsMarginableKey, Id = AllowShortPositionsMarginableKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = AllowShortPositionsPortfolioMarginKey, Id = AllowShortPositionsPortfolioMarginKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = ExchangeTradeSessionKey, Id = ExchangeTradeSessionKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = NormalMarketSizeKey, Id = NormalMarketSizeKey });
                instrCategories.Add(new VerticalPanelDataProviderItem() { Group = tradingGroup, SortIndex = sortIndex++, LocalizationKey = AllowOvernightTradeKey, Id = AllowOvernightTradeKey });

                // The commission row is always added and only hidden, so its key still exists when
                // branding settings change.
                instrCategories.Add(new VerticalPanelDataProviderItem()
                {
                    Group = marketPlans,
                    SortIndex = sortIndex++,
                    LocalizationKey = Commission_key,
                    Id = Commission_key,
                    Hidden = !BrandingSettings.ShowCommissions()
                });

                // Each default row's tooltip key is derived from its localization key.
                foreach (VerticalPanelDataProviderItem tmp in instrCategories)
                {
                    tmp.tooltipKey = Utils.ConcatSringInPaterrn(tmp.localizationKey, null);
                }

                return instrCategories;
            }
            catch
            {
                // A failure in any constructor or localization call gives an empty row list
                // instead of propagating.
                return new List<VerticalPanelDataProviderItem>();
            }
        }

        /// <summary>
        /// Instance wrapper that passes this panel's template dictionaries to the static builder.
        /// </summary>
        public List<VerticalPanelDataProviderItem> GetDataProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider,
            SessionSettings sett)
        {
            return BuildDataProviderItems(VerticalPanelDataProvider, sett, concreteSectionDay, concreteSectionRegulations,
                concreteSectionFees, concreteSectionMargin, concreteSectionRebates, concreteSectionKeysModified);
        }

        /// <summary>
        /// Creates the row descriptors for the current instrument, section by section: tick rows,
        /// margin rows, fees, rebates, sessions and extra info fields. Each row gets the group,
        /// sort index, label key and id, and the template with the same key is applied when
        /// present. Returns null when LatestObject is not an Instrument2.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildDataProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider,
            SessionSettings sett, Dictionary<string, VerticalPanelDataProviderItem> sessionTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> marginTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> feeTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> tickSizeCostTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> rebateTypesItem,
            Dictionary<string, VerticalPanelDataProviderItem> dynamicTypesItem)
        {
            string instrumentCategoryText = SessionInfoLocalizationKey;
            List<VerticalPanelDataProviderItem> res = new List<VerticalPanelDataProviderItem>();
            // Only the type check happens here; rows for other objects are not built.
            Instrument2 fakeInstr = VerticalPanelDataProvider.LatestObject as Instrument2;
            if (fakeInstr == null)
            {
                return null;
            }
            string prevKeyTmp = null;
            string prevKey = null;
            // The tick rows come from the same helper GetItemKeys uses, so their ids match the
            // keys whose values GetKeyValueFromT formats.
            List<string> varTickSizeCalcRows = new List<string>();
            AddTickCostItems(varTickSizeCalcRows, VerticalPanelDataProvider, sett);
            for (var j = 0; j < varTickSizeCalcRows.Count; j++)
            {
                // The label key is the first piece of the composite id, for example TickCostKey
                // for every variable tick row.
                string str = prevKey = varTickSizeCalcRows[j].Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries)[0];
                // Consecutive rows with the same label key get an empty label, so a run of
                // variable tick rows shows its name only once.
                if (prevKeyTmp == str)
                {
                    prevKey = "";
                }
                var vpdpi = new VerticalPanelDataProviderItem()
                {
                    Group = TradingInfoLocalizationKey,
                    SortIndex = j + 150,
                    LocalizationKey = prevKey,
                    Id = varTickSizeCalcRows[j]
                };

                VerticalPanelDataProviderItem itemTemp;
                // Templates are looked up by the label key, so every variable tick row takes the
                // settings of its base key.
                if ((tickSizeCostTypesItem != null) && (tickSizeCostTypesItem.TryGetValue(str, out itemTemp)))
                {
                    vpdpi.Apply(itemTemp);
                }
                res.Add(vpdpi);
                prevKeyTmp = str;
            }

            // Margin rows keep the order of MarginKeysList, with SortIndex 70 + i.
            for (int i = 0; i < MarginKeysList.Length; i++)
            {
                // Because MarginKey is a prefix of every list entry, each one enters this block
                // and tier handling is checked for every margin key.
                if (IsMarginKey(MarginKeysList[i]))
                {
                    // "InstrumentDetailsPanel.Margin.Marginable" splits into three pieces, and the
                    // third is parsed as the product type; two pieces mean Cash.
                    string[] items = MarginKeysList[i].Split('.');
                    ProductType productType = ProductType.Cash;
                    if (items.Length == 3)
                    {
                        productType = (ProductType)Enum.Parse(typeof(ProductType), items[2]);
                    }
                    // Tier margin expands one key into one row per tier, and the single-row path
                    // at the end is skipped for that key.
                    if (RiskPlan.GetCalculateMarginType(fakeInstr, productType) == MarginTypes.TierMargin)
                    {
                        List<string> mergedBySide = new List<string>();
                        // The suffix is removed first, so tier ids are built on the base key; the
                        // product type goes back on at the end.
                        AddDynamicItemsForTable(MarginKeysList[i].Replace(String.Format(".{0}", productType), String.Empty), mergedBySide, fakeInstr,
                            productType);
                        foreach (string mergedSideKey in mergedBySide)
                        {
                            string[] items1 = mergedSideKey.Split(new string[] { Divider },
                                StringSplitOptions.RemoveEmptyEntries);
                            // The tier number after Divider becomes part of the row title, for
                            // example the localized TierMargin text followed by " 2".
                            string key = items1[1];
                            string title = Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.TierMargin") + " " + key;
                            // For example, tier 1 of the Marginable variant gets id
                            // "InstrumentDetailsPanel.Margin" + Divider + "1.Marginable" and label
                            // key "InstrumentDetailsPanel.Margin.Marginable", while Cash rows get
                            // no suffix.
                            string valuePostfix = productType != ProductType.Cash ? productType.ToString() : string.Empty;
                            string keyPostfix = productType != ProductType.Cash ? "." : string.Empty;
                            AddPairToTable(mergedSideKey + keyPostfix + valuePostfix,
                                items1[0] + keyPostfix + valuePostfix,
                                title, marginTypesItem, res, i + 70);
                        }
                        // Tier rows replace the plain row for this key.
                        continue;
                    }
                }
                // Non-tier keys become one row whose id and label are the key itself, with no
                // header prefix.
                AddPairToTable(MarginKeysList[i], MarginKeysList[i], string.Empty, marginTypesItem, res, i + 70);
            }

            // Fee rows come from the same helper used by GetItemKeys, with SortIndex 90 + j.
            List<string> fees = new List<string>();
            AddRegulationsItems(fees, VerticalPanelDataProvider, sett);
            prevKeyTmp = null;
            prevKey = null;
            for (int j = 0; j < fees.Count; j++)
            {
                var array = fees[j].Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                // A fee id with four pieces whose second piece is not NONE gets a label key made
                // of the first two pieces joined; otherwise only the first piece is used.
                string feeKey =
                    array.Length == 4 && array[1] != CommissionOpearationType.NONE.ToString()
                        ? array[0] + array[1]
                        : array[0];
                prevKey = feeKey;
                // A repeated fee label in consecutive rows is blanked, as for tick rows, but the
                // tooltip still uses the full fee key.
                if (prevKeyTmp == feeKey)
                {
                    prevKey = "";
                }
                var vpdpi = new VerticalPanelDataProviderItem()
                {
                    Group = FeeLocalizationKey,
                    SortIndex = j + 90,
                    LocalizationKey = prevKey,
                    Id = fees[j],
                    tooltipKey = Utils.ConcatSringInPaterrn(feeKey, null)
                };

                VerticalPanelDataProviderItem itemTemp;
                // Fee templates are found by the derived fee key, not by the full id.
                if ((feeTypesItem != null) && (feeTypesItem.TryGetValue(feeKey, out itemTemp)))
                {
                    vpdpi.Apply(itemTemp);
                }
                res.Add(vpdpi);

                prevKeyTmp = feeKey;
            }

            List<string> rebates = new List<string>();
            AddRebatesItems(rebates, VerticalPanelDataProvider, sett);
            // Rebate rows follow the same key rule as fees, start at SortIndex 120 and keep every
            // label, repeated or not.
            for (int j = 0; j < rebates.Count; j++)
            {
                var array1 = rebates[j].Split(CommissionItem.CommisionSplitterArr,
                    StringSplitOptions.RemoveEmptyEntries);
                // Four pieces with an operation other than NONE give a combined label key;
                // anything else uses the first piece.
                string rebateTextKey = array1.Length == 4 && array1[1] != CommissionOpearationType.NONE.ToString()
                    ? array1[0] + array1[1]
                    : array1[0];
                var vpdpi = new VerticalPanelDataProviderItem()
                {
                    Group = RebateLocalizationKey,
                    SortIndex = j + 120,
                    LocalizationKey = rebateTextKey,
                    Id = rebates[j]
                };

                VerticalPanelDataProviderItem itemTemp;
                if ((rebateTypesItem != null) && (rebateTypesItem.TryGetValue(rebateTextKey, out itemTemp)))
                {
                    vpdpi.Apply(itemTemp);
                }
                res.Add(vpdpi);
            }

            // One running count per DayPeriods value, so several sessions of the same period keep
            // their list order inside that period's range.
            Dictionary<DayPeriods, int> sessionPointers = new Dictionary<DayPeriods, int>();
            foreach (DayPeriods enumValue in Enum.GetValues(typeof(DayPeriods)))
            {
                sessionPointers.Add(enumValue, 0);
            }

            // Session ids use "index.periodKey", the format GetAdditionalInfoKey parses to find
            // the session again.
            for (int i = 0; i < fakeInstr.TradingSessionsList.Count; i++)
            {
                TradingSession session = fakeInstr.TradingSessionsList[i];
                string key = GetPeriodKey(session.DayPeriod);
                // The label is the session's name from GetAdditionalInfoKey (name only, no time),
                // and the cell value later adds the time range.
                var vpdpi = new VerticalPanelDataProviderItem()
                {
                    Group = instrumentCategoryText,
                    SortIndex = GetDayPeriodSortIndex(session.DayPeriod) + sessionPointers[session.DayPeriod]++,
                    LocalizationKey = GetAdditionalInfoKey(i + "." + key, VerticalPanelDataProvider, sett, false, true),
                    Id = i + "." + key,
                    tooltipKey = Utils.ConcatSringInPaterrn(key, null)
                };

                VerticalPanelDataProviderItem itemTemp;
                // Session templates are found by period key, so all sessions of one period share
                // settings.
                if ((sessionTypesItem != null) && (sessionTypesItem.TryGetValue((key), out itemTemp)))
                {
                    vpdpi.Apply(itemTemp);
                }
                res.Add(vpdpi);
            }

            // Extra info rows are collected separately and appended after the tooltip pass, so
            // they keep the tooltip key from their definition.
            List<VerticalPanelDataProviderItem> additionalInfoList = new List<VerticalPanelDataProviderItem>();
            foreach (InstrumentAdditionalInfoItem definition in fakeInstr.InstrumentAdditionalInfo.Values)
            {
                var vpdpi = new VerticalPanelDataProviderItem()
                {
                    Group = definition.GroupInfo,
                    SortIndex = definition.SortIndex,
                    LocalizationKey = definition.NameKey,
                    Id = definition.NameKey,
                    tooltipKey = definition.ToolTipKey,
                    visible = definition.Visible
                };
                VerticalPanelDataProviderItem itemTemp;
                // Each extra info row is also stored in the shared dictionary, which WrapperRows
                // reads to save its settings.
                if (dynamicTypesItem != null)
                {
                    if ((dynamicTypesItem.TryGetValue((definition.NameKey), out itemTemp)))
                    {
                        vpdpi.Apply(itemTemp);
                    }
                    // The stored entry is the new row itself, replacing the template that was just
                    // applied to it.
                    dynamicTypesItem[definition.NameKey] = vpdpi;
                }
                additionalInfoList.Add(vpdpi);
            }

            // Any row with a label gets a tooltip key derived from that label, replacing an
            // earlier tooltip; rows with a blanked label keep theirs.
            foreach (var item in res)
            {
                if (!string.IsNullOrEmpty(item.localizationKey))
                {
                    item.tooltipKey = Utils.ConcatSringInPaterrn(item.localizationKey, null);
                }
            }
            // Extra info rows come last in the list; their SortIndex comes from their definitions.
            res.AddRange(additionalInfoList);
            return res;
        }

        /// <summary>
        /// Adds one margin-group row with the given id, label key and header prefix, and applies
        /// the margin template found by label key when there is one.
        /// </summary>
        private static void AddPairToTable(string id, string key, string prefix,
            Dictionary<string, VerticalPanelDataProviderItem> marginTypesItem,
            List<VerticalPanelDataProviderItem> res, int sortIndex)
        {
            var vpdpi = new VerticalPanelDataProviderItem()
            {
                Group = MarginRegLocalizationKey,
                SortIndex = sortIndex,
                LocalizationKey = key,
                HeaderPrefix = prefix,
                Id = id
            };

            VerticalPanelDataProviderItem itemTemp;
            if ((marginTypesItem != null) && (marginTypesItem.TryGetValue((key), out itemTemp)))
            {
                vpdpi.Apply(itemTemp);
            }
            res.Add(vpdpi);
        }

        /// <summary>
        /// Picks the product type from the row key, then formats the cell. "…MinimalLot.Marginable"
        /// becomes "…MinimalLot" with Marginable. A key without a suffix uses the only available
        /// product type when there is exactly one, and Cash otherwise.
        /// </summary>
        private string GetKeyValueFromT(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider,
            SessionSettings sett)
        {
            // Tier margin ids such as "…Margin" + Divider + "1.Marginable" also end with the
            // suffix, and cutting at the last dot leaves the tier id.
            if (key.EndsWith(marginDepoProductType))
            {
                key = key.Substring(0, key.LastIndexOf("."));
                return GetKeyValueFromT(key, VerticalPanelDataProvider, sett, ProductType.Marginable);
            }
            if (key.EndsWith(portfolioMarginProductType))
            {
                key = key.Substring(0, key.LastIndexOf("."));
                return GetKeyValueFromT(key, VerticalPanelDataProvider, sett, ProductType.PortfolioMargin);
            }
            // Unsuffixed keys appear only when the instrument has at most one product type,
            // because AddFourKeysWithOptionalTypesPerProduct and AddPlansItems add suffixes
            // otherwise.
            List<ProductType> productTypes = RiskPlan.GetAvailableProductTypes((Instrument2)VerticalPanelDataProvider.LatestObject);
            if (productTypes.Count == 1)
            {
                return GetKeyValueFromT(key, VerticalPanelDataProvider, sett, productTypes[0]);
            }
            return GetKeyValueFromT(key, VerticalPanelDataProvider, sett, ProductType.Cash);
        }

        /// <summary>
        /// Shifts a date to a session boundary, converts it to terminal time and formats the
        /// calendar date that isSessionDateInFuture gives back through its out parameter. That
        /// method's boolean result is not used.
        /// </summary>
        private static string formatDateTime(DateTime dateTime, Instrument2 instrument, Utils.ChangeSessionDateTimeOptions sessionDirection, SessionSettings sett)
        {
            DateTime LevelTime = Utils.ChangeDateTimeForSessionStamp(dateTime, instrument, sessionDirection);
            LevelTime = sett.ServerTimeToTerminalTime(LevelTime, instrument.DataCache);
            DateTime resultDate;
            // Only day, month and year of the converted time are passed, so the time of day does
            // not reach the result.
            NumberFormat.isSessionDateInFuture(instrument, LevelTime.Day, LevelTime.Month, LevelTime.Year, out resultDate);
            return resultDate.ToShortDateString();
        }

        /// <summary>
        /// Formats one cell by comparing the row key, in order, with each known key and reading the
        /// matching instrument, risk plan, commission or session data for the given product type.
        /// Keys that match nothing end up in the session-row text. Any exception is logged and
        /// gives an empty cell.
        /// </summary>
        private static string GetKeyValueFromT(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider,
            SessionSettings sett, ProductType productType)
        {
            try
            {
                Instrument2 instrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
                // Exact-match keys are tested first; composite keys for ticks, point size and
                // margin are matched further down with Contains or StartsWith.
                if (key == SymbolKey)
                    return instrument.DisplayName;

                if (key == DescriptionKey)
                    return instrument.getCompanyName();

                if (key == FuturesClassKey)
                    return instrument.SourceName;

                if (key == ExchangeTradingKey)
                    return instrument.TradingExchange;

                if (key == ExchangeMarketDataKey)
                    return instrument.MarketDataExchange;

                if (key == AssetClassKey)
                    return Utils.GetFuturesInstrClassString(instrument, sett);

                if (key == UnderlierKey)
                    return instrument.ForwardBaseInstrument != null ? instrument.ForwardBaseInstrument.ShortName : "";
                // A DeliveryMethod of 0 shows the physical-delivery text and any other value the
                // cash text.
                if (key == DeliveryMethodKey)
                {
                    return instrument.DeliveryMethod == 0
                        ? Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Physically",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language)
                        : Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Cash",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                if (key == ContactMonthKey)
                {
                    return formatDateTime(instrument.ContractMonthDate, instrument, Utils.ChangeSessionDateTimeOptions.Snap, sett);
                }
                // An unset first trade date (DateTime.MinValue) shows an empty cell, while an
                // unset last trade date below shows "---".
                if (key == FirstTradeDateKey)
                {
                    if (instrument.FirstTradeDate == DateTime.MinValue)
                    {
                        return string.Empty;
                    }
                    return formatDateTime(instrument.FirstTradeDate, instrument, Utils.ChangeSessionDateTimeOptions.SubtractToLatest, sett);
                }
                if (key == LastTradeDateKey)
                {
                    // A default LastTradeDate shows "---" instead of formatting DateTime.MinValue.
                    return instrument.LastTradeDate != default(DateTime) ? formatDateTime(instrument.LastTradeDate, instrument, Utils.ChangeSessionDateTimeOptions.Snap, sett) : "---";
                }
                if (key == NoticeDateKey)
                {
                    if (instrument.NoticeDate == DateTime.MinValue)
                    {
                        return string.Empty;
                    }
                    return formatDateTime(instrument.NoticeDate, instrument, Utils.ChangeSessionDateTimeOptions.Snap, sett);
                }
                if (key == SettlementDateKey)
                {
                    return formatDateTime(instrument.SettlementDate, instrument, Utils.ChangeSessionDateTimeOptions.Snap, sett);
                }
                if (key == CloseOutDateKey)
                {
                    return formatDateTime(instrument.AutoCloseDate, instrument, Utils.ChangeSessionDateTimeOptions.Snap, sett);
                }
                if (key == StrikePriceKey)
                {
                    return instrument.StrikePrice.ToString();
                }
                // Two reserved values get localized texts. Any other value is shown as an offset,
                // for example TradingBalance 2 gives "T + 2".
                if (key == TradingBalanceKey)
                {
                    // PrepareCollumnItemList also checks 254, removing the margin and swap rows
                    // for such instruments.
                    if (instrument.TradingBalance == 254)
                        return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.immediate",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                    else if (instrument.TradingBalance == 255)
                        return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.T+0",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                    else
                        return "T + " + instrument.TradingBalance;
                }
                if (key == MaturityDateKey)
                {
                    return instrument.MaturityDate != default(DateTime) ? formatDateTime(instrument.MaturityDate, instrument, Utils.ChangeSessionDateTimeOptions.Snap, sett) : "---";
                }
                if (key == FaceValueKey)
                {
                    return instrument.FaceValue.ToString();
                }
                if (key == CouponRateKey)
                {
                    return instrument.CouponRate + " %";
                }
                if (key == CouponCycleKey)
                {
                    return GetCouponCycle(instrument.CouponCycle);
                }
                if (key == YTMKey)
                {
                    return instrument.YieldRate + " %";
                }
                if (key == AccruedInterestKey)
                {
                    return instrument.formatPrice(instrument.AccruedInterest, true) + " " + instrument.Exp2;
                }
                if (key == PrevPaymentDateKey)
                {
                    return instrument.PrevPaymentDate != default(DateTime) ? sett.ServerTimeToTerminalTime(instrument.PrevPaymentDate, instrument.DataCache).ToShortDateString() : "---";
                }
                if (key == NextPaymentDateKey)
                {
                    return sett.ServerTimeToTerminalTime(instrument.NextPaymentDate, instrument.DataCache).ToShortDateString();
                }
                if (key == Exp1Key)
                {
                    return instrument.Exp1;
                }
                if (key == YieldKey)
                {
                    return instrument.YieldRate + " %";
                }
                if (key == ISINKey)
                {
                    return instrument.ISIN;
                }
                if (key == IndustryKey)
                {
                    return instrument.InstrumentIndustry;
                }
                if (key == SectorKey)
                {
                    return instrument.InstrumentSector;
                }
                // ExerciseStyle.Value throws when the style is unset, and the catch then gives an
                // empty cell. GetItemKeys adds this row only when HasValue is true.
                if (key == ExerciseStyleKey)
                {
                    ExerciseStyleOption exerciseStyle = instrument.ExerciseStyle.Value;
                    return Localizer.GetTextWithDefaultEN12(TypeRegistry.GetEnumStringValue<ExerciseStyleOption>(exerciseStyle));
                }
                if (key == TradingStatusKey)
                {
                    return NumberFormat.GetTradingStatusString(instrument, sett);
                }
                // An empty list of allowed operations shows the localized "Not allow" text instead
                // of a blank cell.
                if (key == AllowedOperationsKey)
                {
                    string res = GetAllowedOperationsText(instrument, sett);
                    if (!String.IsNullOrEmpty(res))
                        return res;
                    return Localizer.GetTextWithDefaultEN12("panel.watchlist.cell.Not allow",
                        sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                if (key == AllowedOrderTypesKey)
                {
                    string res = GetForbiddenOperationsText(instrument, sett);
                    if (!String.IsNullOrEmpty(res))
                        return res;
                    return Localizer.GetTextWithDefaultEN12("panel.watchlist.cell.Not allow",
                        sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                // Two product types are shown as "first/second"; one is shown alone; none leaves
                // the cell empty.
                if (key == ProductTypeKey)
                {
                    List<ProductType> availableProductTypes = RiskPlan.GetAvailableProductTypes(instrument);
                    // Only the first two entries are used when exactly two exist; a third product
                    // type would fall through to the single-label branch.
                    if (availableProductTypes.Count == 2)
                    {
                        return string.Format("{0}/{1}", NumberFormat.GetProductTypeLBinstrument(instrument, availableProductTypes[0]),
                            NumberFormat.GetProductTypeLBinstrument(instrument, availableProductTypes[1]));
                    }
                    if (availableProductTypes.Count > 0)
                    {
                        return NumberFormat.GetProductTypeLBinstrument(instrument, availableProductTypes[0]);
                    }
                    return string.Empty;
                }
                // Delivery status is shown only once the last trade date is before the current
                // time; before that the cell shows "---".
                if (key == DeliveryStatusKey)
                {
                    return instrument.LastTradeDate < Utils.GetCurrentDateTime()
                        ? GetDeliveryStatus(instrument.DeliveryStatus, sett)
                        : "---";
                }
                if (key == CurrentSession)
                {
                    return instrument.ExchangeSessionName;
                }
                // A known session status id takes its description from the cache; without one, the
                // blocked flag or a missing current session shows Close, and anything else Open.
                if (key == SessionStatusKey)
                {
                    // The null-conditional gives a null cell when the status id is not in the
                    // cache.
                    if (instrument.TradeSessionStatusId != -1)
                    {
                        return AppContext.CurrentUser().DataCache.DCache.GetTradeSessionStatusById(instrument.TradeSessionStatusId)?.Description;
                    }
                    else if (instrument.BlockTradingBySession || instrument.CurrentTradingSession == null)
                    {
                        return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Close");
                    }
                    else
                    {
                        return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Open");
                    }
                }
                // The same blocked-or-no-session test as the session status row, shown as Yes or
                // No.
                if (key == TradindBlockedOnSessionKey)
                {
                    if (instrument.BlockTradingBySession || instrument.CurrentTradingSession == null)
                    {
                        return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Yes");
                    }
                    else
                        return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.No");
                }
                // Shows the first holiday of the first session whose date is after the server's
                // current date, with its name in parentheses. The list order decides which one is
                // "first", and no match gives an empty cell.
                if (key == NextHolidayKey)
                {
                    if (instrument.TradingSessionsList.Count > 0 && instrument.TradingSessionsList[0].HolidaysList.Count > 0)
                    {
                        HolidayDescription tmpHoliDay = null;
                        TradingSession ts = instrument.TradingSessionsList[0];
                        // Today's own holiday is skipped by the strict comparison, while the
                        // holiday popup in OnTableItemClick lists today as well.
                        foreach (var holiday in ts.HolidaysList)
                        {
                            if (holiday.Date.Date > ts.ServerTodayDate.Date)
                            {
                                tmpHoliDay = holiday;
                                break;
                            }
                        }
                        if (tmpHoliDay != null)
                        {
                            return tmpHoliDay.Date.ToShortDateString() + " (" + tmpHoliDay.Name + ")";
                        }
                    }
                    return "";
                }
                if (key == QuotiongCurrencyKey)
                {
                    return instrument.Exp2;
                }
                // Lot size and every tick-cost variant, including composite variable tick ids, are
                // handled in this block.
                if (key == LotSizeKey || key.Contains(TickCostKey))
                {
                    // Futures, future options and options take the tick-cost path, and CFDs take
                    // it only for tick-cost keys.
                    if (instrument.InstrType == InstrumentTypeEnum.FUTURES || instrument.InstrType == InstrumentTypeEnum.FutureOption || instrument.InstrType == InstrumentTypeEnum.OPTIONS || (instrument.InstrType == InstrumentTypeEnum.CFD && key.Contains(TickCostKey)))
                    {
                        double TickCost = instrument.FuturesTickCoast;
                        // A negative stored tick cost is replaced by lot size times point size, so
                        // LotSize 50 and PointSize 0.25 give 12.5.
                        if (TickCost < 0)
                            TickCost = instrument.LotSize * instrument.PointSize;

                        // A variable tick id holds six pieces: key, left border, right border,
                        // tick cost, and the two include flags. These are passed to
                        // CommissionItem.GetFeeString; the bool pieces come from bool.ToString and
                        // are read back with Convert.ToBoolean.
                        if (key.Contains(TickCostKey))
                        {
                            var separatedKey = key.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                            // Any other piece count falls back to the single tick cost value.
                            if (separatedKey.Length == 6)
                            {
                                var str = sett != null ? sett.Language : null;
                                return CommissionItem.GetFeeString(separatedKey[1], separatedKey[2], separatedKey[3], Convert.ToBoolean(separatedKey[4]), Convert.ToBoolean(separatedKey[5]), str, OperationTypesEnum.TYPE_NORMAL);
                            }
                            return TickCost.ToString();
                        }
                        // Inside the futures and options branch, lot size is shown only for
                        // lot-based quoting, and other keys give an empty cell.
                        if (key == LotSizeKey && instrument.QuotingType == QuotingType.LotBased)
                        {
                            return instrument.LotSize.ToString() + (instrument.InstrType == InstrumentTypeEnum.FOREX ? " " + instrument.Exp2 : string.Empty);
                        }
                        return "";
                    }
                    // For the remaining types the lot size gets the base currency (Exp1) appended
                    // for forex symbols.
                    string lotSize = instrument.LotSize.ToString();
                    if (instrument.isForexSymbol())
                    {
                        lotSize = lotSize + " " + instrument.Exp1;
                    }
                    if (key == LotSizeKey)
                    {
                        return lotSize;
                    }
                    // Here the stored tick cost is shown as it is, without the fallback
                    // calculation used for futures.
                    double fakeTickCost = instrument.FuturesTickCoast;
                    if (key.Contains(TickCostKey))
                    {
                        return fakeTickCost.ToString();
                    }
                }
                if (key == ContractMulKey)
                {
                    return instrument.ContractMultiplier + " " + instrument.Exp1;
                }
                // Point size rows match plain and variable ids by Contains. Variable ids use the
                // same six-piece layout as tick cost.
                if (key.Contains(PointSizeKey))
                {
                    var separatedKey = key.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                    double PointSize = instrument.PointSize;
                    if (separatedKey.Length == 6)
                    {
                        var str = sett != null ? sett.Language : null;
                        return CommissionItem.GetFeeString(separatedKey[1], separatedKey[2], separatedKey[3], Convert.ToBoolean(separatedKey[4]), Convert.ToBoolean(separatedKey[5]), str, OperationTypesEnum.TYPE_NORMAL);
                    }
                    // Values below 0.0001 use a custom format because the default double format
                    // writes such numbers in exponent form, for example 0.00001 as 1E-05.
                    return PointSize < 0.0001 ? PointSize.ToString("0.###########") : PointSize.ToString();
                }
                // A missing minimum quantity shows an empty cell.
                if (key == MinimalLotKey)
                {
                    decimal? minqty = NumberFormat.GetPreTradeDefMinQty(instrument, productType);
                    return minqty.HasValue ? minqty.Value.ToString() : "";
                }
                // Only a positive limit is shown; null, zero or negative limits show the localized
                // "None". PrepareCollumnItemList removes the row when a value ≤ 0 is present.
                if (key == MaximumLotKey)
                {
                    int? preTradeMaxQty = NumberFormat.GetPreTradeMaxQty(instrument, productType);
                    if (preTradeMaxQty.HasValue && preTradeMaxQty.Value > 0)
                    {
                        return preTradeMaxQty.Value.ToString();
                    }
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.None",
                        sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                // -1 or no value means no per-symbol position limit and shows "None".
                if (key == MaxPositionQtyPerSymbol)
                {
                    int? preTradeMaxQty = RiskPlan.GetMaxPositionQtyPerSymbol(instrument, productType);
                    if (preTradeMaxQty.HasValue && preTradeMaxQty.Value != -1)
                    {
                        return preTradeMaxQty.Value.ToString();
                    }
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.None",
                        sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                if (key == LotStep)
                {
                    return instrument.LotStep.ToString();
                }
                if (key == HighLimitKey)
                {
                    return instrument.Limits.GetLimitU(sett);
                }
                if (key == LowLimitKey)
                {
                    return instrument.Limits.GetLimitD(sett);
                }
                // A swap of exactly 0 shows "None", although PrepareCollumnItemList removes zero
                // swap rows.
                if (key == CommissionItem.KEY_SwapBuy)
                {
                    if (instrument.SwapBuy != 0)
                    {
                        return GetSwapString(instrument.SwapBuy, instrument.SwapType, sett);
                    }
                    return
                        Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.None",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                if (key == CommissionItem.KEY_SwapSell)
                {
                    if (instrument.SwapSell != 0)
                    {
                        return GetSwapString(instrument.SwapSell, instrument.SwapType, sett);
                    }
                    return
                        Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.None",
                            sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                // Short-selling text depends on the product type that was stripped from the key.
                if (key == AllowShortPositionsKey)
                {
                    return GetShortSellingText(instrument, productType, sett);
                }
                if (key == ExchangeTradeSessionKey)
                {
                    return instrument.ExchangeSessionName;
                }
                if (key == NormalMarketSizeKey)
                {
                    return instrument.Level1.getNormalMarketSize;
                }
                // A null flag shows the disabled text, the same as false.
                if (key == AllowOvernightTradeKey)
                {
                    bool? flag = RiskPlan.AllowOvernightTradingNullable(instrument, productType);
                    return
                        Localizer.GetTextWithDefaultEN12(flag.HasValue && flag.Value
                            ? "panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled"
                            : "panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
                }

                // All four margin lists and the VaR settings are fetched for every key that
                // reaches this point, including commission and extra info keys checked later.
                List<MarginParams> margin = RiskPlan.GetMargin(instrument, productType);
                List<MarginParams> overnightMargin = RiskPlan.GetOvernightMargin(instrument, productType);
                List<MarginParams> shortMargin = RiskPlan.GetShortMargin(instrument, productType);
                List<MarginParams> overnightShortMargin = RiskPlan.GetOvernightShortMargin(instrument, productType);

                Instrument2 instr = VerticalPanelDataProvider.LatestObject as Instrument2;

                // The margin type and the VaR coefficient, intraday-only and applying-type lists
                // are indexed with the same tier index as the margin lists.
                MarginTypes? marginType = RiskPlan.GetCalculateMarginTypeNullable(instrument, productType);
                List<double> varCoeffs = RiskPlan.GetVarCoeffNullable(instrument, productType);
                List<bool> useVarInd = RiskPlan.GetUseVarOnlyIntraday(instrument, productType);
                List<byte> varCoeffsApplyingTypes = RiskPlan.GetVarCoeffApplyingNullable(instrument, productType);
                // The by-account row shows a fixed text; its details open in the popup built in
                // OnTableItemClick.
                if (key == Margin_ByAccountKey)
                {
                    return Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Depend from account",
                        sett != null ? sett.Language : AppContext.CurrentUser().GetSettings().Language);
                }
                // Longer keys are tested before the keys they start with: "…MarginOvernightBuy"
                // also starts with "…MarginOvernight" and with "…Margin", so moving a test up
                // would send rows to the wrong list.
                if (key.StartsWith(MarginOvernightBuyKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginOvernightBuyKey);
                    var mgn = overnightMargin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], true);
                }
                if (key.StartsWith(MarginOvernightSellKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginOvernightSellKey);
                    var mgn = overnightShortMargin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], true);
                }
                if (key.StartsWith(MarginDayBuyKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginDayBuyKey);
                    var mgn = margin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], false);
                }
                if (key.StartsWith(MarginDaySellKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginDaySellKey);
                    var mgn = shortMargin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], false);
                }
                // The day margin row reads the same list as the plain margin row, and the
                // overnight row reads the overnight-long list; the last argument tells
                // GetStringMgn whether the value is overnight.
                if (key.StartsWith(MarginDayKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginDayKey);
                    var mgn = margin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], false);
                }
                if (key.StartsWith(MarginOvernightKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginOvernightKey);
                    var mgn = overnightMargin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], true);
                }
                if (key.StartsWith(MarginBuyKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginBuyKey);
                    var mgn = margin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], false);
                }
                if (key.StartsWith(MarginSellKey))
                {
                    int index = GetKeyValueExCorrectStart(key, MarginSellKey);
                    var mgn = shortMargin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], false);
                }
                // The plain margin key is a prefix of the account-currency key, which is therefore
                // excluded here and handled next.
                if (key.StartsWith(MarginKey) && key != courMarginInAccountCurrency_key)
                {
                    int index = GetKeyValueExCorrectStart(key, MarginKey);
                    var mgn = margin[index];
                    return mgn.GetStringMgn(instr, marginType, AccountCurrencyPostfix.GetPostfix(), useVarInd[index], varCoeffsApplyingTypes[index], varCoeffs[index], false);
                }
                // Shows the initial margin followed by the current account's base currency, or by
                // nothing when there is no current account.
                if (key == courMarginInAccountCurrency_key)
                {
                    string baseSettingsCurrencyKey = string.Empty;
                    if (AppContext.CurrentUser().DataCache.DCache != null && AppContext.CurrentUser().DataCache.DCache.CurAccount != null &&
                        AppContext.CurrentUser().DataCache.DCache.CurAccount.Account != null)
                    {
                        baseSettingsCurrencyKey = AppContext.CurrentUser().DataCache.DCache.CurAccount.Account.BaseCurrency;
                    }
                    return RiskPlan.GetInitMargin(instrument, productType).ToString() + " " + baseSettingsCurrencyKey;
                }

                (bool, string) commItem =
                            CommissionPlan.TryGetComissionDataValue(CommissionItem.GetCommisionCurrency(sett.CurAccount, instrument), key, instrument, sett);
                // The commission plan gets the next chance to format the key, with the commission
                // currency of the session's account; Item1 reports whether it recognized the key.
                if (commItem.Item1)
                {
                    return commItem.Item2;
                }
                // A null from the plan lookup gives a null cell text.
                if (key == CustodialFeeKey)
                {
                    return instrument.DataCache.GetCustodialPlans().GetById(sett.CurAccount.CustodialPlanId, instrument)?.GetCustoadialValue();
                }
                // The short-interest value is formatted with two decimals; AddRegulationsItems
                // adds the row only when it has a value that is not NaN.
                if (key == ShortPositionInterestKey)
                {
                    return instrument.ShortPositionInterest.Value.ToString("N2") + "%";
                }

                // Extra info keys are looked up by their name key and show the stored value.
                InstrumentAdditionalInfoItem itemDef;
                if (instrument.InstrumentAdditionalInfo != null &&
                    instrument.InstrumentAdditionalInfo.TryGetValue(key, out itemDef))
                {
                    return itemDef.Value.ToString();
                }

                // Whatever is left is treated as a session id, and its time range is formatted; a
                // key no session matches gives null.
                return GetAdditionalInfoKey(key, VerticalPanelDataProvider, sett, true, false);
            }
            catch (Exception e)
            {
                // Every formatting error is logged and shown as an empty cell, so one broken row
                // does not stop the table.
                Utils.WriteExceptionToLog(e);
                return "";
            }
        }

        /// <summary>
        /// Maps a margin key to an index in the margin lists. The bare base key gives 0; a tier id
        /// gives its tier number minus one, read as the second piece after splitting with
        /// CommisionSplitterArr, so tier 3 gives index 2.
        /// </summary>
        private static int GetKeyValueExCorrectStart(string inputKey, string baseKey)
        {
            return inputKey == baseKey
                     ? 0
                     : int.Parse(inputKey.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries)[1]) - 1;
        }

        /// <summary>
        /// Chooses the row ids for the current instrument. A base list depends on instrument type;
        /// optional rows are added for ISIN, exercise style, Exp1 and maturity; then come
        /// product-type variants, tick and point rows, sessions, margin plans, fees, rebates,
        /// industry, sector, overnight trading and extra info keys. PrepareCollumnItemList removes
        /// rows that do not apply.
        /// </summary>
        public static List<string> GetItemKeys(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<string> sectionKeys = null;
            Instrument2 instrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
            // Futures, future options and forwards share the helper calls but get different base
            // lists; forwards show maturity instead of underlier, contract month and notice dates.
            if (instrument.InstrType == InstrumentTypeEnum.FUTURES ||
                instrument.InstrType == InstrumentTypeEnum.FutureOption ||
                instrument.InstrType == InstrumentTypeEnum.FORWARD)
            {
                if (instrument.InstrType == InstrumentTypeEnum.FUTURES ||
                    instrument.InstrType == InstrumentTypeEnum.FutureOption)
                {
                    sectionKeys = new List<string>()
                    {
                        SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey, AssetClassKey,
                        UnderlierKey, DeliveryMethodKey, ContactMonthKey, FirstTradeDateKey, LastTradeDateKey,
                        NoticeDateKey, SettlementDateKey,
                        TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey, DeliveryStatusKey,
                        CurrentSession, SessionStatusKey, NextHolidayKey, QuotiongCurrencyKey,
                        LotStep, HighLimitKey, LowLimitKey, TradingBalanceKey,
                        TradindBlockedOnSessionKey, NormalMarketSizeKey
                    };
                }
                else
                {
                    sectionKeys = new List<string>() { SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey,
                        AssetClassKey, DeliveryMethodKey, MaturityDateKey, LastTradeDateKey,
                        TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                        CurrentSession, SessionStatusKey, NextHolidayKey, QuotiongCurrencyKey,
                        LotStep, HighLimitKey, LowLimitKey, TradingBalanceKey,
                        TradindBlockedOnSessionKey, NormalMarketSizeKey
                    };
                }

                // ISIN appears only when the instrument has one.
                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
                // Each of these keys becomes one row, or one row per product type with a suffix
                // when several are available.
                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                // Helper order: tick and point rows, session rows, margin plan rows, fee and swap
                // rows, then rebate rows.
                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.OPTIONS)
            {
                sectionKeys = new List<string>() { SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey,
                AssetClassKey, UnderlierKey, ContactMonthKey, FirstTradeDateKey, LastTradeDateKey,
                SettlementDateKey, StrikePriceKey,
                TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                DeliveryStatusKey, CurrentSession, SessionStatusKey,
                NextHolidayKey, QuotiongCurrencyKey, LotStep, HighLimitKey,
                LowLimitKey, TradingBalanceKey, TradindBlockedOnSessionKey, NormalMarketSizeKey };

                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
                // The exercise style row is added only when a style is set, because the cell reads
                // ExerciseStyle.Value.
                if (instrument.ExerciseStyle.HasValue)
                {
                    sectionKeys.Add(ExerciseStyleKey);
                }

                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.BOND)
            {
                sectionKeys = new List<string>() {SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey,
                AssetClassKey,
                TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                CurrentSession, SessionStatusKey, NextHolidayKey, QuotiongCurrencyKey,
                LotSizeKey, ContractMulKey, LotStep, HighLimitKey, LowLimitKey, TradingBalanceKey, SettlementDateKey,
                MaturityDateKey, FaceValueKey, CouponCycleKey, CouponRateKey, YTMKey, AccruedInterestKey,
                PrevPaymentDateKey, NextPaymentDateKey, TradindBlockedOnSessionKey, NormalMarketSizeKey};
                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.Deposit)
            {
                sectionKeys = new List<string>() {SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey, AssetClassKey,
                TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                CurrentSession, SessionStatusKey, NextHolidayKey, QuotiongCurrencyKey,
                LotSizeKey, ContractMulKey, LotStep, HighLimitKey, LowLimitKey, TradingBalanceKey, SettlementDateKey,
                MaturityDateKey, FaceValueKey, YieldKey, TradindBlockedOnSessionKey, NormalMarketSizeKey};
                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.SPOT)
            {
                sectionKeys = new List<string>() {SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey, AssetClassKey,
                DeliveryMethodKey, TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                TradingBalanceKey, MaturityDateKey, DeliveryStatusKey, CurrentSession, SessionStatusKey,
                NextHolidayKey, QuotiongCurrencyKey, LotStep, HighLimitKey, LowLimitKey,
                TradindBlockedOnSessionKey, NormalMarketSizeKey};
                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.CRYPTO_CCY)
            {
                sectionKeys = new List<string>() {SymbolKey, DescriptionKey, ExchangeMarketDataKey, ExchangeTradingKey, AssetClassKey,
                TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                CurrentSession, SessionStatusKey, NextHolidayKey, QuotiongCurrencyKey,
                ContractMulKey, LotStep, HighLimitKey, LowLimitKey, TradingBalanceKey, SettlementDateKey,
                TradindBlockedOnSessionKey, NormalMarketSizeKey};
                // Exp1 gets its own row only when it differs from the short name.
                if (instrument.Exp1 != instrument.ShortName)
                {
                    sectionKeys.Add(Exp1Key);
                }
                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);
                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
                // Crypto instruments show maturity only when a date is set.
                if (instrument.MaturityDate != DateTime.MinValue)
                {
                    sectionKeys.Add(MaturityDateKey);
                }
            }
            else
            {
                sectionKeys = new List<string>() {SymbolKey, DescriptionKey, ExchangeTradingKey, ExchangeMarketDataKey, AssetClassKey,
                TradingStatusKey, AllowedOperationsKey, AllowedOrderTypesKey, ProductTypeKey,
                CurrentSession, SessionStatusKey, NextHolidayKey, QuotiongCurrencyKey,
                ContractMulKey, LotStep, HighLimitKey, LowLimitKey, TradingBalanceKey, SettlementDateKey,
                TradindBlockedOnSessionKey, NormalMarketSizeKey};
                AddFourKeysWithOptionalTypesPerProduct(MinimalLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaximumLotKey, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(MaxPositionQtyPerSymbol, instrument, sectionKeys);
                AddFourKeysWithOptionalTypesPerProduct(AllowShortPositionsKey, instrument, sectionKeys);

                // For CFDs, a lot size key found in the list would be swapped in place for the
                // tick-cost key.
                if (instrument.InstrType == InstrumentTypeEnum.CFD)
                {
                    int lotSizeIndex = sectionKeys.IndexOf(LotSizeKey);
                    if (lotSizeIndex >= 0)
                    {
                        sectionKeys.RemoveAt(lotSizeIndex);
                        sectionKeys.Insert(lotSizeIndex, TickCostKey);
                    }
                }
                // Indices drop trading balance and the blocked-by-session row from the base list.
                if (instrument.InstrType == InstrumentTypeEnum.INDICES)
                {
                    int tradingBalanceIndex = sectionKeys.IndexOf(TradingBalanceKey);
                    int lotSizeIndex = sectionKeys.IndexOf(LotSizeKey);
                    if (tradingBalanceIndex > -1)
                    {
                        sectionKeys.RemoveAt(tradingBalanceIndex);
                    }
                    if (lotSizeIndex > -1)
                    {
                        sectionKeys.RemoveAt(lotSizeIndex);
                    }
                    sectionKeys.Remove(TradindBlockedOnSessionKey);
                }
                if (instrument.InstrType == InstrumentTypeEnum.EQUITIES ||
                    instrument.InstrType == InstrumentTypeEnum.ETF)
                {
                    if (instrument.Exp1 != instrument.ShortName)
                    {
                        sectionKeys.Add(Exp1Key);
                    }
                }
                AddTickCostItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddSessionItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddPlansItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRegulationsItems(sectionKeys, VerticalPanelDataProvider, sett);
                AddRebatesItems(sectionKeys, VerticalPanelDataProvider, sett);

                // LotSizeKey is added only by AddTickCostItems, so this second pass removes it for
                // indices after the helpers have run.
                if (instrument.InstrType == InstrumentTypeEnum.INDICES)
                {
                    sectionKeys.Remove(TradingBalanceKey);
                    sectionKeys.Remove(LotSizeKey);
                }
                if (!string.IsNullOrEmpty(instrument.ISIN))
                {
                    sectionKeys.Add(ISINKey);
                }
            }
            // Industry and sector rows appear for every type, but only when the text is not empty.
            if (!string.IsNullOrEmpty(instrument.InstrumentIndustry))
            {
                sectionKeys.Add(IndustryKey);
            }
            if (!string.IsNullOrEmpty(instrument.InstrumentSector))
            {
                sectionKeys.Add(SectorKey);
            }
            // The overnight trading row appears only for instruments whose single product type is
            // Cash.
            List<ProductType> productTypes = RiskPlan.GetAvailableProductTypes(instrument);
            if (productTypes.Count == 1 && productTypes[0] == ProductType.Cash)
            {
                sectionKeys.Add(AllowOvernightTradeKey);
            }
            // Every extra info definition adds a row keyed by its name key, matching the rows
            // BuildDataProviderItems appends.
            foreach (InstrumentAdditionalInfoItem item in instrument.InstrumentAdditionalInfo.Values)
            {
                sectionKeys.Add(item.NameKey);
            }

            // The filter removes keys from this list in place and returns the same list.
            return PrepareCollumnItemList(sectionKeys, VerticalPanelDataProvider, sett);
        }

        /// <summary>
        /// With one or no product type (or a null instrument) the key is added once without a
        /// suffix; otherwise one key per product type, so Cash plus Marginable give "…MinimalLot"
        /// and "…MinimalLot.Marginable".
        /// </summary>
        static void AddFourKeysWithOptionalTypesPerProduct(string key, Instrument2 instrument,
            List<string> currentItems)
        {
            // The product types are fetched a second time for the loop.
            if (instrument == null || RiskPlan.GetAvailableProductTypes(instrument).Count <= 1)
            {
                currentItems.Add(key);
                return;
            }
            // Cash maps to an empty postfix, so its variant keeps the bare key.
            foreach (ProductType productType in RiskPlan.GetAvailableProductTypes(instrument))
            {
                string prdSig = key;
                string postfForProductType = GetPostfForProductType(productType);
                if (!string.IsNullOrEmpty(postfForProductType))
                {
                    prdSig = string.Concat(key,
                        ".", postfForProductType);
                }

                currentItems.Add(prdSig);
            }
        }

        /// <summary>
        /// Adds one id per trading session in the form "index.periodKey", such as
        /// "0.InstrumentDetailsPanel.MAIN"; a null session list adds nothing.
        /// </summary>
        static void AddSessionItems(List<string> itemsForTable,
            VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            Instrument2 currentInstrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
            if (currentInstrument.TradingSessionsList == null)
            {
                return;
            }

            for (int i = 0; i < currentInstrument.TradingSessionsList.Count; i++)
            {
                string key = GetPeriodKey(currentInstrument.TradingSessionsList[i].DayPeriod);
                // The index prefix lets GetAdditionalInfoKey find the session again by position.
                itemsForTable.Add(i + "." + key);
            }
        }

        /// <summary>
        /// Adds margin rows for each product type available for the current instrument.
        /// </summary>
        static void AddPlansItems(List<string> itemsForTable,
            VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            Instrument2 currentInstrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
            foreach (ProductType item in RiskPlan.GetAvailableProductTypes(currentInstrument))
            {
                AddPlansItems(itemsForTable, currentInstrument, item);
            }
        }

        /// <summary>
        /// Picks margin row keys for one product type from the two risk-plan flags, adds the
        /// account-currency row when all trading accounts share one base currency, and appends the
        /// product suffix when the instrument has several product types.
        /// </summary>
        static void AddPlansItems(List<string> itemsForTable,
            Instrument2 instrument, ProductType productType)
        {
            // The suffix is used only with more than one product type, matching the stripping in
            // the instance GetKeyValueFromT.
            string postfForProductType = RiskPlan.GetAvailableProductTypes(instrument).Count <= 1 ?
                string.Empty : GetPostfForProductType(productType);
            List<string> temporaryListOfItems = new List<string>();
            // Overnight off and long/short off: one margin row. Overnight only: overnight and day
            // rows. Long/short only: buy and sell rows. Both: four day/overnight by buy/sell rows.
            if (!RiskPlan.UseOvernightMargin(instrument, productType) && !RiskPlan.UseLongShortMargin(instrument, productType))
            {
                AddDynamicItemsForTable(MarginKey, temporaryListOfItems, instrument, productType);
            }
            else if (RiskPlan.UseOvernightMargin(instrument, productType) && !RiskPlan.UseLongShortMargin(instrument, productType))
            {
                AddDynamicItemsForTable(MarginOvernightKey, temporaryListOfItems, instrument, productType);
                AddDynamicItemsForTable(MarginDayKey, temporaryListOfItems, instrument, productType);
            }
            else if (!RiskPlan.UseOvernightMargin(instrument, productType) && RiskPlan.UseLongShortMargin(instrument, productType))
            {
                AddDynamicItemsForTable(MarginBuyKey, temporaryListOfItems, instrument, productType);
                AddDynamicItemsForTable(MarginSellKey, temporaryListOfItems, instrument, productType);
            }
            else if (RiskPlan.UseOvernightMargin(instrument, productType) && RiskPlan.UseLongShortMargin(instrument, productType))
            {
                // With both flags set, the LongShortBroker margin type still uses a single plain
                // margin row.
                if (RiskPlan.GetCalculateMarginTypeNullable(instrument, productType) != MarginTypes.LongShortBroker)
                {
                    AddDynamicItemsForTable(MarginDayBuyKey, temporaryListOfItems, instrument, productType);
                    AddDynamicItemsForTable(MarginDaySellKey, temporaryListOfItems, instrument, productType);
                    AddDynamicItemsForTable(MarginOvernightBuyKey, temporaryListOfItems, instrument, productType);
                    AddDynamicItemsForTable(MarginOvernightSellKey, temporaryListOfItems, instrument, productType);
                }
                else
                {
                    AddDynamicItemsForTable(MarginKey, temporaryListOfItems, instrument, productType);
                }
            }
            // The account-currency row requires at least one account from GetAccounts(true, true).
            List<Account> accountsWithEquityCurrency = AppContext.CurrentUser().DataCache.GetAccounts(true, true);
            if (accountsWithEquityCurrency.Count > 0)
            {
                bool hasOnlyOneCurrency = true;
                // The loop starts at 0, comparing the first account with itself, and any account
                // with another base currency clears the flag.
                if (accountsWithEquityCurrency.Count > 1)
                {
                    string equityCurrency = accountsWithEquityCurrency[0].BaseCurrency;
                    for (int j = 0; j < accountsWithEquityCurrency.Count; j++)
                    {
                        hasOnlyOneCurrency &= (equityCurrency == accountsWithEquityCurrency[j].BaseCurrency);
                    }
                }

                if (hasOnlyOneCurrency)
                {
                    temporaryListOfItems.Add(courMarginInAccountCurrency_key);
                }
            }
            // Every collected key, the account-currency key included, gets the same suffix.
            foreach (string item in temporaryListOfItems)
            {
                if (!string.IsNullOrEmpty(postfForProductType))
                {
                    itemsForTable.Add(string.Concat(item,
                        ".", postfForProductType));
                }
                else
                {
                    itemsForTable.Add(item);
                }
            }
        }

        /// <summary>
        /// Gives the key suffix for a product type; Cash and unknown types get none.
        /// </summary>
        private static string GetPostfForProductType(ProductType productType)
        {
            switch (productType)
            {
                case ProductType.Marginable:
                    return marginDepoProductType;
                case ProductType.PortfolioMargin:
                    return portfolioMarginProductType;
                case ProductType.Cash:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Adds tick-cost, point-size and lot-size row ids. A single-range instrument gets plain
        /// keys, and one with several tick ranges gets composite ids per range from
        /// CollectAllDiffTickSizes. Lot-based quoting also adds the lot size row.
        /// </summary>
        static void AddTickCostItems(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // The cast to NumberFormat requires LatestObject to be one, since VariableTickList and
            // QuotingType are read through that type.
            NumberFormat instrument = (NumberFormat)VerticalPanelDataProvider.LatestObject;
            // Zero or one tick range counts as fixed: the tick-cost row only for standard quoting,
            // and the point-size row always.
            if (instrument.VariableTickList == null || instrument.VariableTickList.Count <= 1)
            {
                if (instrument.QuotingType == QuotingType.Standart)
                {
                    itemsForTable.Add(TickCostKey);
                }
                itemsForTable.Add(PointSizeKey);
            }
            else
            {
                // With several ranges, the tick-cost rows are skipped for lot-based quoting.
                if (instrument.QuotingType != QuotingType.LotBased)
                {
                    CollectAllDiffTickSizes(itemsForTable, instrument, TickCostKey);
                }

                CollectAllDiffTickSizes(itemsForTable, instrument, PointSizeKey);
            }

            // Lot size is added for lot-based quoting in both the fixed and variable cases.
            if (instrument.QuotingType == QuotingType.LotBased)
            {
                itemsForTable.Add(LotSizeKey);
            }
        }

        /// <summary>
        /// Builds one composite id per tick range, from index 1 onward, joining key, left border,
        /// right border, value and the two include flags with Divider. Tick-cost ids are built only
        /// for futures and options.
        /// </summary>
        static void CollectAllDiffTickSizes(List<string> itemsForTable, NumberFormat instrument, string key)
        {
            for (int i = 1; i < instrument.VariableTickList.Count; i++)
            {
                double rigthBorder = instrument.VariableTickList[i].RightBorder;
                // A range includes its right border when the next range does not include its left
                // one; the last range never does.
                bool includeRightBoarder = i < instrument.VariableTickList.Count - 1 ?
                                           !instrument.VariableTickList[i + 1].IncludeLeftBorder : false;
                // An infinite right border is written as -1.
                if (Double.IsInfinity(rigthBorder))
                {
                    rigthBorder = -1;
                }
                // For non-futures instruments a tick-cost call adds nothing, so only point-size
                // ids appear for them.
                if (key == TickCostKey && instrument.isFutureOrOption())
                {
                    itemsForTable.Add(TickCostKey
                        + Divider
                        + instrument.VariableTickList[i].LeftBorder
                        + Divider
                        + rigthBorder
                        + Divider
                        + instrument.VariableTickList[i].TickCost
                        + Divider
                        + instrument.VariableTickList[i].IncludeLeftBorder
                        + Divider
                        + includeRightBoarder);
                }

                if (key == PointSizeKey)
                {
                    double pointSizeTick = instrument.VariableTickList[i].PointSize;
                    // Values below 1 use a fixed format so small sizes avoid exponent form. For
                    // example, LeftBorder 10, RightBorder 50, PointSize 0.05, IncludeLeftBorder
                    // true, and a next range without its left border give
                    // "InstrumentDetailsPanel.TickSize", "10", "50", "0.05", "True", "True" joined
                    // by Divider.
                    string pointSize = pointSizeTick < 1.0 ? pointSizeTick.ToString("0.##########") : pointSizeTick.ToString();
                    itemsForTable.Add(PointSizeKey
                        + Divider
                        + instrument.VariableTickList[i].LeftBorder
                        + Divider
                        + rigthBorder
                        + Divider
                        + pointSize
                        + Divider
                        + instrument.VariableTickList[i].IncludeLeftBorder
                        + Divider
                        + includeRightBoarder);
                }
            }
        }

        /// <summary>
        /// True when the key starts with the plain, buy or sell margin key. The plain key is a
        /// prefix of every margin key, so it matches all of them.
        /// </summary>
        public static bool IsMarginKey(string key)
        {
            return currencyPriceKeys.Any(x => key.StartsWith(x));
        }

        /// <summary>
        /// Adds the key once, or with tier margin once per tier as key + Divider + tier number
        /// counted from 1, so three tiers give ids ending in 1, 2 and 3 that
        /// GetKeyValueExCorrectStart maps to indexes 0 to 2.
        /// </summary>
        static void AddDynamicItemsForTable(string key, List<string> itemsForTable, Instrument2 instrument,
            ProductType productType)
        {
            if (RiskPlan.GetCalculateMarginType(instrument, productType) != MarginTypes.TierMargin)
            {
                itemsForTable.Add(key);
            }
            else
            {
                // The tier count is the length of the margin list for this product type.
                var dataCashList = RiskPlan.GetMargin(instrument, productType);
                for (int i = 0; i < dataCashList.Count; i++)
                {
                    itemsForTable.Add(key + Divider + (i + 1));
                }
            }
        }

        /// <summary>
        /// Adds fee and swap rows from the account's commission plan, a custodial-fee row and a
        /// short-interest row as they apply. Nothing is added when the list, provider or settings
        /// are null.
        /// </summary>
        static void AddRegulationsItems(List<string> itemsForTable,
            VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            if (itemsForTable == null || VerticalPanelDataProvider == null || sett == null)
                return;

            Account curAccount = sett.CurAccount;
            Instrument2 instrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
            if (instrument != null)
            {
                AppContext.CurrentUser().DataCache.GetRoutes().GetRouteById(instrument.RouteName);
            }

            // Fees and swaps are added only when GetShortabilityImpl is false and the session has
            // a current account.
            if (!GetShortabilityImpl(VerticalPanelDataProvider) && sett.CurAccount != null)
            {
                var item = curAccount.CommissionPlan?.GetCommissionItem(
                    (Instrument2)VerticalPanelDataProvider.LatestObject);
                if (item != null)
                    item.AddFeeItems(itemsForTable);
                itemsForTable.Add(CommissionItem.KEY_SwapBuy);
                itemsForTable.Add(CommissionItem.KEY_SwapSell);
            }
            // The custodial row needs an account whose custodial plan id resolves to a plan for
            // this instrument.
            if (curAccount != null && AppContext.CurrentUser().DataCache.DCache.GetCustodialPlans().GetById(curAccount.CustodialPlanId, instrument) != null)
            {
                itemsForTable.Add(CustodialFeeKey);
            }
            // Short interest needs a value that is present and not NaN, the same conditions the
            // cell relies on.
            if (instrument != null)
            {
                if (instrument.ShortPositionInterest.HasValue)
                {
                    if (!Double.IsNaN(instrument.ShortPositionInterest.Value))
                    {
                        itemsForTable.Add(ShortPositionInterestKey);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the rebate row ids that the account's commission item reports for the current
        /// instrument; with no account, plan or item nothing is added.
        /// </summary>
        static void AddRebatesItems(List<string> itemsForTable,
            VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            if (itemsForTable == null || VerticalPanelDataProvider == null || sett == null)
                return;
            var item = sett.CurAccount?.CommissionPlan?.GetCommissionItem(
                (Instrument2)VerticalPanelDataProvider.LatestObject);
            if (item == null)
                return;
            item.AddRebatesItems(itemsForTable);
        }

        /// <summary>
        /// Collects keys that must not be shown and removes each from the given list, then returns
        /// that same list. Composite ids, such as tier or variable tick ids, are not matched
        /// because removal compares whole strings.
        /// </summary>
        static List<string> PrepareCollumnItemList(List<string> list, VerticalPanelDataProvider2 VerticalPanelDataProvider,
                                                          SessionSettings sett)
        {
            Instrument2 instrument = (Instrument2)VerticalPanelDataProvider.LatestObject;
            if (instrument != null)
            {
                AppContext.CurrentUser().DataCache.GetRoutes().GetRouteById(instrument.RouteName);
            }
            var res = new List<string>();

            // When GetShortabilityImpl is true, every trading, limit, swap, short-selling and
            // margin key, including the product-type variants, is hidden.
            if (GetShortabilityImpl(VerticalPanelDataProvider))
            {
                res.AddRange(new[]
                  {
                      AllowedOperationsKey,
                      AllowedOrderTypesKey,
                      ProductTypeKey,
                      DeliveryStatusKey,
                      NextHolidayKey,
                      TickCostKey,
                      MinimalLotKey,
                      MinimalLotMarginableKey,
                      MinimalLotPortfolioMarginKey,
                      MaximumLotKey,
                      MaximumLotMarginableKey,
                      MaximumLotPortfolioMarginKey,
                      MaxPositionQtyPerSymbol,
                      MaxPositionQtyPerSymbolMarginableKey,
                      MaxPositionQtyPerSymbolPortfolioMarginKey,
                      LotStep,
                      HighLimitKey,
                      LowLimitKey,
                      CommissionItem.KEY_SwapBuy,
                      CommissionItem.KEY_SwapSell,
                      AllowShortPositionsKey,
                      AllowShortPositionsMarginableKey,
                      AllowShortPositionsPortfolioMarginKey,

                      MarginKey,
                      MarginOvernightKey,
                      MarginDayKey,
                      MarginBuyKey,
                      MarginSellKey,
                      MarginDayBuyKey,
                      MarginDaySellKey,
                      MarginOvernightBuyKey,
                      MarginOvernightSellKey,

                      MarginKeyMarginable,
                      MarginOvernightKeyMarginable,
                      MarginDayKeyMarginable,
                      MarginBuyKeyMarginable,
                      MarginSellKeyMarginable,
                      MarginDayBuyKeyMarginable,
                      MarginDaySellKeyMarginable,
                      MarginOvernightBuyKeyMarginable,
                      MarginOvernightSellKeyMarginable,

                      MarginKeyPortfolioMargin,
                      MarginOvernightKeyPortfolioMargin,
                      MarginDayKeyPortfolioMargin,
                      MarginBuyKeyPortfolioMargin,
                      MarginSellKeyPortfolioMargin,
                      MarginDayBuyKeyPortfolioMargin,
                      MarginDaySellKeyPortfolioMargin,
                      MarginOvernightBuyKeyPortfolioMargin,
                      MarginOvernightSellKeyPortfolioMargin
                  });
            }
            else if (instrument.TradingBalance == 254)
            {
                // Instruments with a trading balance of 254 keep their trading rows but lose all
                // margin and swap rows.
                res.AddRange(new[]
                                 {
                                     MarginKey,
                                     MarginOvernightKey,
                                     MarginDayKey,
                                     MarginBuyKey,
                                     MarginSellKey,
                                     MarginDayBuyKey,
                                     MarginDaySellKey,
                                     MarginOvernightBuyKey,
                                     MarginOvernightSellKey,
                                     MarginKeyMarginable,
                                     MarginOvernightKeyMarginable,
                                     MarginDayKeyMarginable,
                                     MarginBuyKeyMarginable,
                                     MarginSellKeyMarginable,
                                     MarginDayBuyKeyMarginable,
                                     MarginDaySellKeyMarginable,
                                     MarginOvernightBuyKeyMarginable,
                                     MarginOvernightSellKeyMarginable,
                                     MarginKeyPortfolioMargin,
                                     MarginOvernightKeyPortfolioMargin,
                                     MarginDayKeyPortfolioMargin,
                                     MarginBuyKeyPortfolioMargin,
                                     MarginSellKeyPortfolioMargin,
                                     MarginDayBuyKeyPortfolioMargin,
                                     MarginDaySellKeyPortfolioMargin,
                                     MarginOvernightBuyKeyPortfolioMargin,
                                     MarginOvernightSellKeyPortfolioMargin,
                                     CommissionItem.KEY_SwapBuy,
                                     CommissionItem.KEY_SwapSell
                                 });
            }

            // Price limits that are undefined are hidden.
            if (instrument.Limits.IsHighLimitUndefined())
            {
                res.Add(HighLimitKey);
            }
            if (instrument.Limits.IsLowLimitUndefined())
            {
                res.Add(LowLimitKey);
            }

            // Swaps of exactly 0 are hidden.
            if (instrument.SwapBuy == 0)
            {
                res.Add(CommissionItem.KEY_SwapBuy);
            }

            if (instrument.SwapSell == 0)
            {
                res.Add(CommissionItem.KEY_SwapSell);
            }

            // Adds maximum-lot and position-limit keys per product type when their values mean "no
            // limit".
            AddRegulationsImpllementationItems(instrument, res);

            // The product type row is hidden when product info is turned off or the only product
            // type is Cash.
            if (!Utils.ShowProductTypeInfo || (RiskPlan.GetAvailableProductTypes(instrument).Count == 1 && RiskPlan.GetAvailableProductTypes(instrument)[0] == ProductType.Cash))
            {
                res.Add(ProductTypeKey);
            }

            // A default settlement date hides the settlement row.
            if (instrument.SettlementDate == default(DateTime))
            {
                res.Add(SettlementDateKey);
            }
            // List.Remove drops only the first occurrence of each key.
            if (list != null)
            {
                foreach (string key in res)
                {
                    if (list.Contains(key))
                    {
                        list.Remove(key);
                    }
                }
            }

            // The caller's list itself is returned after the removals; a null list returns null.
            return list;
        }

        /// <summary>
        /// For each product type, adds the maximum-lot key when a limit of 0 or less is set, and
        /// the position-limit key when it is missing or -1. A suffix is added when several product
        /// types exist, so the names match the keys AddFourKeysWithOptionalTypesPerProduct created.
        /// </summary>
        private static void AddRegulationsImpllementationItems(Instrument2 instrument, List<string> forbidden)
        {
            List<ProductType> productTypes = RiskPlan.GetAvailableProductTypes(instrument);
            foreach (ProductType item in productTypes)
            {
                List<string> fakeList = new List<string>();
                int? maxLot = NumberFormat.GetPreTradeMaxQty(instrument, item);
                // A missing maximum-lot value does not hide the row; the cell then shows "None".
                if (maxLot.HasValue && maxLot.Value <= 0)
                {
                    fakeList.Add(MaximumLotKey);
                }

                int? maxQty = RiskPlan.GetMaxPositionQtyPerSymbol(instrument, item);
                if (!maxQty.HasValue || maxQty.Value == -1)
                {
                    fakeList.Add(MaxPositionQtyPerSymbol);
                }

                // The suffix rule matches AddFourKeysWithOptionalTypesPerProduct, so the removed
                // names equal the added ones.
                string productTypePost = productTypes.Count > 1 ? GetPostfForProductType(item) : string.Empty;
                foreach (var key in fakeList)
                {
                    if (!string.IsNullOrEmpty(productTypePost))
                    {
                        forbidden.Add(key +
                            "." + productTypePost);
                    }
                    else
                    {
                        forbidden.Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the instrument type filter and reloads the lookup; errors are logged and do not
        /// propagate.
        /// </summary>
        public override void populate()
        {
            try
            {
                if (instrumentsLookup == null)
                    return;
                // The filter is set before Reset, so the reloaded list already respects it.
                instrumentsLookup.SetInstrumentTypeFilter(AvailableInstrumentTypes);
                instrumentsLookup.Reset(null, false);
            }
            catch (Exception e)
            {
                Utils.WriteExceptionToLog(e, "InstrumentDetailesPanel::populate");
            }
        }

        /// <summary>
        /// Resizes the lookup along with the panel after the base layout has run.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutHelper.AdjustLayoutOnInstrumentsPanels(Width, instrumentsLookup, null, 200, 98);
        }

        /// <summary>
        /// Builds the table, the top panel and the lookup layout, and connects the table events
        /// that destroy later disconnects.
        /// </summary>
        public override void jbInit()
        {
            table = new QuickTable2();
            // Cell edits and clicks go to OnTableItemClick, which opens the holiday and margin
            // popups and starts yield recalculation.
            table.AfterEdit += new QuickTable2.CellEditedHandler(OnTableItemClick);

            // panel1 is created here, and the ShowToolBar setter writes to it.
            panel1 = new AdvancedPanel();
            instrumentsLookup.Location = new Point(0, 0);
            instrumentsLookup.MinimumSize = new System.Drawing.Size(47, 25);
            instrumentsLookup.Name = "instrumentsLookup";
            instrumentsLookup.Size = new System.Drawing.Size(200, 25);
            instrumentsLookup.Padding = new System.Windows.Forms.Padding(0);
            instrumentsLookup.TabIndex = 0;
            // Selection in the lookup is the main way a new instrument reaches the table.
            instrumentsLookup.SymbolSelected += new SymbolEventHandler(instrumentsLookup_SymbolSelected);
            instrumentsLookup.Visible = true;
            panel1.Location = new Point(0, 0);
            panel1.Dock = DockStyle.Top;
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(364, 26);
            panel1.TabIndex = 8;
            panel1.AutoSize = false;
            panel1.BackColor = Color.Transparent;
            // Reads the base toolbar flag; the constructor sets the final value after jbInit
            // returns.
            panel1.Visible = ShowToolBar;

            // Rows are AccountDetailsRow objects; OnTableItemClick casts table items to that type
            // to read the row key.
            table.SetDataProvider(new AccountDetailsRow(), null);
            table.Location = new Point(10, panel1.Bottom);
            table.Dock = DockStyle.Fill;
            table.ShowScrollBars = false;
            table.ShowRowScrollBar = false;
            table.SingleClick = false;
            table.AllowHorizontalScroll = true;
            table.HeaderVisible = false;
            table.ShowSummaryRow = false;
            table.ColumnsResizeTypeOnLoad = 2;
            table.SortedColumnIndex = 3;
            table.AreCellSpacingsVisible = true;
            table.AllowTotal = false;
            table.ToolTip = txtSB;
            table.EnableFiltering = true;
            table.AllowSearch = true;
            table.GroupMode = GridGroupMode.ByGroup;
            // Split-cell drawing and group titles are handled by DrawSplitCell and
            // FormatGroupName.
            table.CellPaint += new QuickTable2.GridPaintHandler(DrawSplitCell);
            table.GroupFormatting += new QuickTable2.GroupFormatHandler(FormatGroupName);
            table.EnableCopyPaste = true;
            table.DragEnter += new DragEventHandler(OnDragEnter);
            table.DragDrop += new DragEventHandler(OnDragDrop);
            // The third column is hidden.
            table.tableColumns[2].Hidden = true;
            BuildPopupMenu(true);
            ProcessHotkeysMenu();
            panel1.Controls.Add(instrumentsLookup);
            Controls.Add(panel1);
            Controls.Add(table);
            Name = "InstrumentdetailsPanel";
            ResizePanel(410, 450);
            CenterOnOwner();
            // The lookup is registered as the panel's table control.
            tableControl = instrumentsLookup;
            ThemeChanged();
            table.BringToFront();
        }

        /// <summary>
        /// The session group title includes today's date details from GetAdditionalSessionInfo;
        /// other groups show their localized names.
        /// </summary>
        private string FormatGroupName(string groupValue)
        {
            if (groupValue == SessionInfoLocalizationKey)
            {
                return GetAdditionalSessionInfo(DataProvider, settings);
            }
            return Localizer.GetTextWithDefaultEN12(groupValue, settings.Language);
        }

        /// <summary>
        /// Hides the show-columns menu item after the base class has prepared the popup.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            if (LgetMenuItemShowColTable != null && table != null)
            {
                LgetMenuItemShowColTable.Visible = false;
            }
        }

        /// <summary>
        /// Panel title, localized in the panel's language or the current user's language when there
        /// are no settings.
        /// </summary>
        public override string PanelHeader
        {
            get
            {
                return Localizer.GetTextWithDefaultEN12("panel.instrumentsInfo", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language);
            }
        }

        /// <summary>
        /// Relocalizes the lookup and its tooltip before the base class relocalizes the rest.
        /// </summary>
        public override void Localize()
        {
            if (instrumentsLookup != null)
            {
                instrumentsLookup.Localize();
                ToolTipHelper.ToolTipService().SetToolTip(instrumentsLookup, Localizer.GetTextWithDefaultEN12("symbolsLookup.Tooltip.Text"), false, false);
            }
            base.Localize();
        }

        /// <summary>
        /// Saves the base settings plus an "Instrument" child holding the serialized name of the
        /// shown instrument. With no instrument, or on an error, the base settings are returned
        /// alone.
        /// </summary>
        public override XmlElement XmlSettings
        {
            get
            {
                try
                {
                    if (DataProvider.LatestObject != null)
                    {
                        // The element is created from the shared XmlDocumentFactory document and
                        // appended to the element the base class returns.
                        XmlElement instrumentElement = XmlDocumentFactory.Document.CreateElement("Instrument");
                        instrumentElement.SetAttribute("Name", NumberFormat.GetSerializedName((Instrument2)DataProvider.LatestObject));
                        XmlElement settingsElement = base.XmlSettings;
                        settingsElement.AppendChild(instrumentElement);
                        return settingsElement;
                    }
                }
                catch (Exception e)
                {
                    Utils.WriteExceptionToLog(e, "InstrumentDetailesPanel::XmlSettings(get)");
                }
                // Reached when no instrument is shown or saving failed.
                return base.XmlSettings;
            }
            // Restores the base settings first, then links the panel to the saved instrument.
            set
            {
                try
                {
                    if (value == null)
                    {
                        return;
                    }
                    // Null input is ignored, and errors are logged without propagating.
                    base.XmlSettings = value;
                    foreach (XmlNode node in value.ChildNodes)
                    {
                        if (node.Name == "Instrument")
                        {
                            // The instrument description is read from the element's first
                            // attribute, the "Name" attribute the getter writes.
                            SymbolLinking_In(NumberFormat.ParseInstrumentDescription(node.Attributes[0].Value), null);
                        }
                    }
                }
                catch (Exception e)
                {
                    Utils.WriteExceptionToLog(e, "InstrumentDetailesPanel::XmlSettings(set)");
                }
            }
        }

        /// <summary>
        /// Releases every subscription made in the constructor and jbInit, disposes the lookup and
        /// then destroys the base panel. Any exception is discarded.
        /// </summary>
        public override void destroy()
        {
            try
            {
                // The quote listener is removed before the lookup is disposed and set to null.
                UnsubscribeInstrument(DataProvider);
                if (instrumentsLookup != null)
                {
                    instrumentsLookup.SymbolSelected -= new SymbolEventHandler(instrumentsLookup_SymbolSelected);
                    instrumentsLookup.Dispose();
                    instrumentsLookup = null;
                }
                // Removing a newly created delegate works because delegate equality compares
                // target and method.
                AppContext.CurrentUser().DataCache.GetInstrumentsCache().UnsubscribeShortabilityProvider(ShortabilityValueHasChangeHandler);
                AppContext.CurrentUser().DataCache.GetAccountsCache().RemoveAccountUpdateHandler(AccountUpdateHandle);
                AppContext.CurrentUser().DataCache.UnsubscribeCommissionPlanChanged(ComissionValudChanged);
                DragEnter -= new DragEventHandler(OnDragEnter);
                DragDrop -= new DragEventHandler(OnDragDrop);
                // Table handlers are detached only when the table exists.
                if (table != null)
                {
                    table.AfterEdit -= new QuickTable2.CellEditedHandler(OnTableItemClick);
                    table.CellPaint -= new QuickTable2.GridPaintHandler(DrawSplitCell);
                    table.GroupFormatting -= new QuickTable2.GroupFormatHandler(FormatGroupName);
                    table.DragEnter -= new DragEventHandler(OnDragEnter);
                    table.DragDrop -= new DragEventHandler(OnDragDrop);
                }
                // The base destroy runs last, after all handlers are gone.
                base.destroy();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reapplies the theme to the lookup after the base class has themed the panel.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (instrumentsLookup != null)
            {
                instrumentsLookup.ApplyTheme();
            }
        }

        /// <summary>
        /// Fixed identifier string of this panel type.
        /// </summary>
        public override string ToString()
        {
            return "INSTRUMENTDETAILSPANEL";
        }

        /// <summary>
        /// Receives a linked symbol. When it differs from the shown instrument, the instrument is
        /// resolved asynchronously and selected in the lookup. Null is ignored, and exceptions are
        /// discarded.
        /// </summary>
        public override async void SymbolLinking_In(InstrumentDescription newName, ApplicationPanel app = null)
        {
            // The base class is always informed first, even when the symbol is null or already
            // shown.
            base.SymbolLinking_In(newName, null);
            if (newName == null)
            {
                return;
            }
            try
            {
                Instrument2 instrument = (Instrument2)DataProvider.LatestObject;
                // The same instrument is not resolved or selected again.
                if (instrument == null || !newName.Equals(instrument != null ? instrument.InstrumentDescription : null))
                {
                    // The instrument comes from the instruments cache through its asynchronous
                    // resolver interface.
                    instrument = await ((IInstrumentResolver)clientSettings.DataCache.GetInstrumentsCache()).GetInstrumentAsync(newName);
                    // An empty lookup list is reloaded before selection; ItemsProperty is cast to
                    // ArrayList to read its count.
                    if (((ArrayList)instrumentsLookup.ItemsProperty).Count == 0 && clientSettings != null && clientSettings.DataCache != null)
                    {
                        instrumentsLookup.Reset(null, false);
                    }
                    if (instrument != null)
                    {
                        // The returned task is not awaited.
                        instrumentsLookup.SelectInstrumentAsync(instrument);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the serialized template item of every session, margin, fee, price and rebate key as
        /// a hidden property, after the base properties without the auto-sort and sort-lock
        /// entries.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                // Sorting options are removed, so the panel does not offer them.
                DynProperty.RemoveProperty(properties, "property.AutoSort");
                DynProperty.RemoveProperty(properties, "sortLocked");
                // Each dictionary lookup assumes the template exists, which holds after
                // InitializeDataProvider because it creates every one of these keys.
                for (int i = 0; i < 3; i++)
                {
                    string key = GetPeriodKey((DayPeriods)i);
                    properties.Add(new DynProperty(key, ItemSerializer.Serialize(concreteSectionDay[key]), 3, "property.hidden"));
                }
                // Margin templates are written in MarginKeysList order and read back in the same
                // order by callBack.
                for (int i = 0; i < MarginKeysList.Length; i++)
                {
                    properties.Add(new DynProperty(MarginKeysList[i], ItemSerializer.Serialize(concreteSectionRegulations[MarginKeysList[i]]), 3, "property.hidden"));
                }
                for (int i = 0; i < CommissionItem.Fee.Length; i++)
                {
                    properties.Add(new DynProperty(CommissionItem.Fee[i], ItemSerializer.Serialize(concreteSectionFees[CommissionItem.Fee[i]]), 3, "property.hidden"));
                }
                for (int i = 0; i < PriceKeysList.Length; i++)
                {
                    properties.Add(new DynProperty(PriceKeysList[i], ItemSerializer.Serialize(concreteSectionMargin[PriceKeysList[i]]), 3, "property.hidden"));
                }
                for (int i = 0; i < CommissionItem.Rebate.Length; i++)
                {
                    properties.Add(new DynProperty(CommissionItem.Rebate[i], ItemSerializer.Serialize(concreteSectionRebates[CommissionItem.Rebate[i]]), 3, "property.hidden"));
                }
                return properties;
            }
            // The setter only forwards; templates are restored in callBack.
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Applies edited properties: the base class first, then each template found by key is
        /// replaced with its deserialized item. Any exception is discarded.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // The base call runs outside the try block, so its exceptions still propagate.
            base.callBack(properties);
            try
            {
                // Keys missing from the property list keep their current template.
                for (int i = 0; i < 3; i++)
                {
                    string key = GetPeriodKey((DayPeriods)i);
                    DynProperty property = DynProperty.FindProperty(properties, key);
                    if (property != null)
                    {
                        // A value that does not deserialize to a VerticalPanelDataProviderItem is
                        // stored as null through the as cast.
                        concreteSectionDay[key] = ItemSerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem;
                    }
                }
                for (int i = 0; i < MarginKeysList.Length; i++)
                {
                    DynProperty property = DynProperty.FindProperty(properties, MarginKeysList[i]);
                    if (property != null)
                    {
                        concreteSectionRegulations[MarginKeysList[i]] = ItemSerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem;
                    }
                }
                for (int i = 0; i < CommissionItem.Fee.Length; i++)
                {
                    DynProperty property = DynProperty.FindProperty(properties, CommissionItem.Fee[i]);
                    if (property != null)
                    {
                        concreteSectionFees[CommissionItem.Fee[i]] = ItemSerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem;
                    }
                }
                for (int i = 0; i < PriceKeysList.Length; i++)
                {
                    DynProperty property = DynProperty.FindProperty(properties, PriceKeysList[i]);
                    if (property != null)
                    {
                        concreteSectionMargin[PriceKeysList[i]] = ItemSerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem;
                    }
                }
                for (int i = 0; i < CommissionItem.Rebate.Length; i++)
                {
                    DynProperty property = DynProperty.FindProperty(properties, CommissionItem.Rebate[i]);
                    if (property != null)
                    {
                        concreteSectionRebates[CommissionItem.Rebate[i]] = ItemSerializer.Deserialize(property.Value.ToString()) as VerticalPanelDataProviderItem;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebinds the shown instrument to the lookup's selection and refreshes, moving the quote
        /// subscription with it.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            // The selection can be null; the provider then holds null and neither subscribe call
            // does anything.
            Instrument2 instrument = instrumentsLookup.SelectedInstrument;
            // The old instrument is unsubscribed before LatestObject is replaced; afterwards it
            // could no longer be reached.
            UnsubscribeInstrument(DataProvider);
            DataProvider.LatestObject = instrument;
            SubscribeInstrument(DataProvider);
            RefreshTable();
        }

        /// <summary>
        /// The instrument shown is the lookup's selection, or null when the lookup has been
        /// disposed.
        /// </summary>
        public override Instrument2 getInstrument()
        {
            if (instrumentsLookup != null)
            {
                return instrumentsLookup.SelectedInstrument;
            }
            return null;
        }

        /// <summary>
        /// Symbol linking sends the lookup's selection, or null after destroy.
        /// </summary>
        public override Instrument2 GetLinkingSymbol()
        {
            if (instrumentsLookup != null)
            {
                return instrumentsLookup.SelectedInstrument;
            }
            return null;
        }

        /// <summary>
        /// Shows the lookup's selected instrument: sets a lock message for portfolios, moves the
        /// quote subscription, refreshes, links the symbol out to other panels and updates the
        /// panel name.
        /// </summary>
        private void instrumentsLookup_SymbolSelected(object sender)
        {
            Instrument2 instrument = instrumentsLookup.SelectedInstrument;
            // Instruments implementing IPortfolio get a lock message in the table; others clear
            // it.
            table.LockMessage = !(instrument is IPortfolio) ? null : Localizer.GetTextWithDefaultEN12("IsAllowedResponceReason.NotAllowedForSynthetic");
            // Unsubscribe, set and subscribe must stay in this order, or the old instrument keeps
            // sending updates to this panel.
            UnsubscribeInstrument(DataProvider);
            DataProvider.LatestObject = instrument;
            SubscribeInstrument(DataProvider);
            RefreshTable();
            if (instrument != null)
            {
                // Symbols are linked out only for a non-null selection.
                SymbolLinking_Out(instrument != null ? instrument.InstrumentDescription : null);
            }
            UpdatePanelName();
        }

        /// <summary>
        /// Stops InstrumentUpdate events from the instrument the provider holds; nothing happens
        /// when it holds no Instrument2.
        /// </summary>
        private void UnsubscribeInstrument(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            if (VerticalPanelDataProvider != null && VerticalPanelDataProvider.LatestObject is Instrument2)
            {
                (VerticalPanelDataProvider.LatestObject as Instrument2)?.UnsubscribeListener((IQuoteListener)this, QuoteEvent.InstrumentUpdate);
            }
        }

        /// <summary>
        /// Registers the panel for InstrumentUpdate events of the instrument the provider holds.
        /// </summary>
        private void SubscribeInstrument(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            if (VerticalPanelDataProvider != null && VerticalPanelDataProvider.LatestObject is Instrument2)
            {
                (VerticalPanelDataProvider.LatestObject as Instrument2)?.SubscribeListener((IQuoteListener)this, QuoteEvent.InstrumentUpdate);
            }
        }

        /// <summary>
        /// A dropped string or object array is forwarded to list1_DropOperation; a single string is
        /// wrapped in a one-element array.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // The string format is checked first, so data offered in both formats is handled as a
            // string.
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object data = e.Data.GetData(typeof(string));
                if (data != null)
                {
                    list1_DropOperation(new object[] { data });
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] items = (object[])e.Data.GetData(typeof(object[]));
                if (items != null)
                {
                    list1_DropOperation(items);
                }
            }
        }

        /// <summary>
        /// Drag entry is handled by the window manager when one exists.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (PanelFactory.WindowManager != null)
            {
                PanelFactory.WindowManager.OnPanelDragEnter(this, e);
            }
        }

        /// <summary>
        /// Handles clicks on rows with extra actions. The next-holiday row opens a list of holidays
        /// from today on, the by-account row opens each account's levels, and the yield and
        /// accrued-interest rows start a recalculation on a worker task.
        /// </summary>
        private async void OnTableItemClick(object sender, GridItem item, int index, object value, int comboIndex)
        {
            Instrument2 currentInstrument = (Instrument2)DataProvider.LatestObject;
            // The column's ActionIndex tells which action was clicked; 0 triggers the holiday
            // popup and the recalculations.
            int actionIndex = (sender as QuickTable2).GetRow(item.ItemId).Cells[index].Column.ActionIndex;
            string rowKey = ((AccountDetailsRow)(object)item).Key;

            // The holiday popup opens only for a non-empty cell in the first action column.
            if (rowKey == NextHolidayKey && !string.IsNullOrEmpty((string)value))
            {
                if (actionIndex != 0)
                {
                    return;
                }
                // Each entry holds the date, the name and the localized holiday type for the
                // popup's three columns.
                List<string[]> holidays = new List<string[]>();
                if (currentInstrument.TradingSessionsList.Count > 0 && currentInstrument.TradingSessionsList[0].HolidaysList.Count > 0)
                {
                    TradingSession session = currentInstrument.TradingSessionsList[0];
                    foreach (HolidayDescription holiday in session.HolidaysList)
                    {
                        // Holidays on today's date are listed too, unlike the cell, which shows
                        // the next one after today.
                        if (holiday.Date.Date >= session.ServerTodayDate.Date)
                        {
                            string holidayType = "";
                            if (holiday.HolidayType == DayType.NonTrading)
                            {
                                holidayType += Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.non trading day", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language);
                            }
                            else if (holiday.HolidayType == DayType.Working)
                            {
                                holidayType += Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.shortened", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language);
                            }
                            else
                            {
                                holidayType += Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.working", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language);
                            }
                            holidays.Add(new string[] { holiday.Date.ToShortDateString(), holiday.Name, holidayType });
                        }
                    }
                }
                // The popup opens under the clicked cell, at its left edge and bottom, converted
                // to screen coordinates.
                Point location = new Point(((ItemBase)(object)item).Row.Cells[index].Bound.X, ((ItemBase)(object)item).Row.Cells[index].Bound.Bottom);
                InstrumentDetailsForm.ShowDetails(
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Holidays list", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.HolidayDate", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.HolidayName", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.HolidayType", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    holidays, table.PointToScreen(location));
            }

            // Any non-empty click on the by-account row lists each trading account with its
            // trading and margin levels shown as percentages.
            if (rowKey == Margin_ByAccountKey && !string.IsNullOrEmpty((string)value))
            {
                List<string[]> accountMargins = new List<string[]>();
                foreach (Account account in AppContext.CurrentUser().DataCache.GetAccounts(true, true))
                {
                    // The account rows are headed Account, Initial margin and Maint. margin.
                    accountMargins.Add(new string[] { account.AccountLogin, account.TradingLevel.ToString() + " %", account.MarginLevel.ToString() + " %" });
                }
                Point location = new Point(((ItemBase)(object)item).Row.Cells[index].Bound.X, ((ItemBase)(object)item).Row.Cells[index].Bound.Bottom);
                InstrumentDetailsForm.ShowDetails(
                    Localizer.GetTextWithDefaultEN12(Margin_ByAccountKey, settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Account", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Initial margin", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    Localizer.GetTextWithDefaultEN12("InstrumentDetailsPanel.Maint. margin", settings != null ? settings.Language : AppContext.CurrentUser().GetSettings().Language),
                    accountMargins, table.PointToScreen(location));
            }

            // Recalculation runs on a worker task; later UI updates are expected through the
            // instrument subscription, since the table is not refreshed here.
            if ((rowKey == YTMKey || rowKey == YieldKey) && actionIndex == 0)
            {
                await Task.Factory.StartNew(() => AppContext.CurrentUser().DataCache.DCache.Instruments.RecalculateYield(currentInstrument));
            }

            // Accrued interest is recalculated the same way, also without refreshing the table
            // here.
            if (rowKey == AccruedInterestKey && actionIndex == 0)
            {
                await Task.Factory.StartNew(() => AppContext.CurrentUser().DataCache.DCache.Instruments.RecalculateAccruedInterest(currentInstrument));
            }
        }
    }
}
