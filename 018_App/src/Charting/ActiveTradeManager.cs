/*
 * Holds application-wide constants and static helpers for trading: numeric codes for order sides,
 * order kinds and time-in-force values, with methods that turn those codes into display text and
 * parse text back into codes. Branding and product details come from branding rules, localized
 * texts and the profile or terminal configuration, with a built-in default when they are missing.
 * Server rules are read through the shared CurrentSession, and the rule checks return false until
 * it is set. The static constructor fills the time-in-force tables and a table of per-order-kind
 * flag bits that the Has...Flag methods query. Nested enums name order request kinds and the
 * screen or channel an order was placed from.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// All members shown are static or constant, so an instance carries no state of its own.
    /// </summary>
    public class ActiveTradeManager
    {
        /// <summary>
        /// Returned by the product name and network name lookups when configuration and branding
        /// give nothing.
        /// </summary>
        private const string DefaultProductName = "VeldeLix";
        private const string ProductCode = "EvoCode";

        /// <summary>
        /// Shared process-wide; IsDayOptionsAllowed and UseLastBusinessDayForOptions treat null as
        /// the rule being off.
        /// </summary>
        private static TradingDataManager currentSession;

        public const int HistoryDepthLimit = 5;
        public const string AmpersandPlaceholder = "_AMPERSAND_";
        /// <summary>
        /// These read-only values are assigned in the static constructor, which runs before any
        /// static member is first used.
        /// </summary>
        public static readonly string CsvFileFilter;
        public static readonly string TableTemplateFileFilter;
        public static readonly string TableTemplateExtension;
        public static readonly string IndicatorTemplateExtension;
        public const int StartLevel = 1;
        public const int MaxLevel = 4;
        public const int Code1000 = 1000;
        public const int Code1001 = 1001;
        public const int Code1002 = 1002;
        public const int BuyOrderSide = 10000;
        public const int SellOrderSide = 10001;
        public const int SellShortOrderSide = 10002;
        public const int NoValue = -1;
        public const int DefaultCode = 0;
        public const int UnitValue = 1;
        public const int MarketOrderKind = 10030;
        public const int LimitOrderKind = 10031;
        public const int StopOrderKind = 10073;
        public const int StopLimitOrderKind = 10033;
        public const int TrailingOrderKind = 10076;
        public const int OcoOrderKind = 10034;
        public const int BracketOrderKind = 10060;
        public const int IcebergOrderKind = 10070;
        public const int HiddenOrderKind = 10071;
        public const int ReserveOrderKind = 10072;
        public const int PeggedOrderKind = 10075;
        public const int AlgoOrderKind = 10074;
        public const int NoPrice = -99999;
        public const int NoIndex = -1;
        /// <summary>
        /// Unlike the flag table, this list includes the limit kind, for which HasExchangeFlag
        /// reports false.
        /// </summary>
        public static readonly int[] ExchangeOrderKinds;
        public const string QtyOpenPriceLabel = "Qty@open price";
        public const string PlCurrencyLabel = "P/L, currency";
        public const string PlTicksLabel = "P/L, ticks";
        public const int DayTifCode = 10011;
        public const int GtcTifCode = 10008;
        public const int IocTifCode = 10010;
        public const int FokTifCode = 11000;
        public const int OnOpenTifCode = 11001;
        public const int OnCloseTifCode = 11002;
        public const int GtdTifCode = 11003;
        public const int OpgTifCode = 11004;
        public const int GttTifCode = 11005;
        public const int FakTifCode = 11006;
        public const int AtcTifCode = 11007;
        public const int GtsTifCode = 11009;
        public const int UnsupportedTifCode = -1;
        /// <summary>
        /// TifCodes and TifNames are parallel arrays: the code at each index is named by the entry
        /// at the same index, and GetTifName and ParseTif depend on both having the same length and
        /// order.
        /// </summary>
        public static readonly int[] TifCodes;
        public static readonly string[] TifNames;
        public static readonly string[] BasicTifNames;
        public static readonly string[] FileSizeLimitLabels;
        /// <summary>
        /// Maps each order-kind code to a boxed int of flag bits; kinds absent from it have no
        /// flags.
        /// </summary>
        private static Hashtable orderKindFlags;
        private static int exchangeFlag;
        private static int stopFlag;
        private static int limitFlag;
        public const string AllLabel = "All";
        public const string OrderBookReportTitle = "Order Book Report";
        public const string TradesReportTitle = "Trades Report";
        public const string DebugConfig = "Debug";
        public const string ReleaseConfig = "Release";
        public const string X86Platform = "x86";
        public const string X64Platform = "x64";
        public const string AnyCpuPlatform = "Any CPU";
        internal static readonly string AvalonEditHomeUrl;
        public const string CompanyLegalName = "VeldeLix Global LTD";

        public static TradingDataManager CurrentSession
        {
            get { return currentSession; }
            set { currentSession = value; }
        }

        public static bool IsDayOptionsAllowed()
        {
            // Without a session there are no server rules, so day options count as not allowed.
            if (CurrentSession == null)
            {
                return false;
            }
            string value = CurrentSession.GetRuleValue("ALLOW_DAY_OPTIONS", null);
            if (value == null)
            {
                return false;
            }
            // Case-insensitive "true" or exactly "1" enables it; any other text, such as "yes",
            // disables it.
            if (value.ToLower() == "true" || value.ToLower() == "1")
            {
                return true;
            }
            return false;
        }

        public static string ProductName
        {
            get { return GetProductName(); }
        }

        public static string GetProductName()
        {
            string name = null;
            // The profile store's AppDataPath wins when it is set and non-empty; otherwise the
            // terminal configuration is read.
            if (TradeApplication.ProfileStore != null && !string.IsNullOrEmpty(TradeApplication.ProfileStore.AppDataPath))
            {
                name = TradeApplication.ProfileStore.AppDataPath;
            }
            return name ?? GetConfiguredProductName();
        }

        private static string GetConfiguredProductName()
        {
            // Loads the configuration afresh from the application folder on every call; a null
            // result or a null AppDataPath falls back to the built-in default name.
            string name = TerminalConfig.Load(AppConfig.ApplicationFolder, true)?.AppDataPath;
            if (name == null)
            {
                return DefaultProductName;
            }
            return name;
        }

        public static string CompanyUrl
        {
            get { return BrandingManager.FindRuleText("BRANDING_COMPANY_URL"); }
        }

        public static bool HasDemoRegistration()
        {
            string value = GetDemoRegistrationValue();
            // An absent or empty rule means no demo registration; "0" and "-1" also switch it off,
            // while any other text, "1" included, turns it on.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            return value != "0" && value != "-1";
        }

        public static bool IsDemoRegistrationOnly()
        {
            // "1" marks demo registration without a link of its own, which GetDemoRegistrationUrl
            // relies on.
            return GetDemoRegistrationValue() == "1";
        }

        public static string GetDemoRegistrationUrl()
        {
            // Returns the rule text only when it is a link rather than a switch value: empty, "0",
            // "-1" and "1" all give an empty string.
            if (!HasDemoRegistration())
            {
                return string.Empty;
            }
            if (IsDemoRegistrationOnly())
            {
                return string.Empty;
            }
            return GetDemoRegistrationValue();
        }

        private static string GetDemoRegistrationValue()
        {
            return BrandingManager.FindRuleText("BRANDING_DEMOREGISTRATION_URL");
        }

        public static string GetNetName()
        {
            string name = BrandingManager.FindRuleText("BRANDING_NET_NAME");
            // An empty or missing branding rule falls back to the built-in default name.
            if (string.IsNullOrEmpty(name))
            {
                return DefaultProductName;
            }
            return name;
        }

        public static string GetProductCode()
        {
            return ProductCode;
        }

        public static string CopyrightText
        {
            get { return Localization2.Translate("screen.about.copyright"); }
        }

        public static string HeaderImageText
        {
            get { return Localization2.Translate("general.HeaderImageText"); }
        }

        public static string GetNetHelpUrl()
        {
            return BrandingManager.FindRuleText("BRANDING_NET_HELP");
        }

        public static string WithdrawUrl
        {
            // A null from the branding lookup becomes an empty string, so callers need no null
            // check.
            get { return BrandingManager.FindRuleText("BRANDING_WITHDRAW_URL") ?? ""; }
        }

        public static string CopyrightUrl
        {
            get { return Localization2.Translate("screen.about.copyrightUrl"); }
        }

        public static string GetOrderSideName(int bs)
        {
            switch (bs)
            {
                case BuyOrderSide:
                    return "Buy";
                case SellOrderSide:
                    return "Sell";
                case SellShortOrderSide:
                    return "Sell Short";
                default:
                    // Unknown codes give "BuySell: " followed by the number instead of throwing.
                    return "BuySell: " + bs.ToString();
            }
        }

        public static int ParseOrderSide(string bs)
        {
            // Matching is by lowercase substring first, then by the localized Buy or Sell word.
            // "buy" is tested before "sell", so text containing both yields BuyOrderSide, and
            // "Sell Short" yields SellOrderSide because no short-sell text is matched. Anything
            // else returns DefaultCode (0), which is not an order side.
            bs = bs.ToLower();
            if (bs.Contains("buy") || bs == Localization2.Translate("AdditionalProperty.Buy").ToLower())
            {
                return BuyOrderSide;
            }
            if (bs.Contains("sell") || bs == Localization2.Translate("AdditionalProperty.Sell").ToLower())
            {
                return SellOrderSide;
            }
            return DefaultCode;
        }

        public static string GetTifName(int tif)
        {
            // Walks TifCodes and returns the name at the same index: GtcTifCode sits at index 1,
            // giving "GTC". UnsupportedTifCode (-1) maps to "Unsupported", and codes not in the
            // table give "tif: " plus the number.
            int index = 0;
            foreach (int code in TifCodes)
            {
                if (code == tif)
                {
                    return TifNames[index];
                }
                index++;
            }
            return "tif: " + tif.ToString();
        }

        public static string FormatTif(int tif, DateTime expireTime, DataCache2 dCache)
        {
            // The untranslated name forms the localization key, for example "property.GTD".
            string name = Localization2.Translate("property." + GetTifName(tif));
            // && binds tighter than ||, so only GTD and GTT with a set expiry get a date appended;
            // every other code returns the bare translated name.
            if (tif != GtdTifCode && tif != GttTifCode || expireTime == DateTime.MinValue)
            {
                return name;
            }
            DateTime displayTime = TradeApplication.Instance.Session.ToLocalTime(expireTime, dCache);
            // GTT always shows hours and minutes; GTD shows them only when the current user has
            // FUNCTION_SHOW_TIME_FOR_GTD, and otherwise uses the current culture's short date.
            string dateText = TradeApplication.Instance.TradeManager.IsAllowedForCurrentUser("FUNCTION_SHOW_TIME_FOR_GTD") || tif == GttTifCode
                ? displayTime.ToString("dd.MM.yyyy HH:mm")
                : displayTime.ToShortDateString();
            return name + " (" + dateText + ")";
        }

        private static int ParseTif(string tif)
        {
            // Compares against the untranslated names exactly and case-sensitively, so "gtc" or a
            // localized name gives DefaultCode (0).
            int index = 0;
            foreach (string name in TifNames)
            {
                if (name == tif)
                {
                    return TifCodes[index];
                }
                index++;
            }
            return DefaultCode;
        }

        public static (int, DateTime) ParseTifWithExpiry(string str)
        {
            // Without parentheses the whole string is taken as a bare name and the expiry is
            // DateTime.MinValue.
            if (!str.Contains("(") && !str.Contains(")"))
            {
                return (ParseTif(str), DateTime.MinValue);
            }
            try
            {
                // Splitting on both parentheses and dropping empty pieces turns "GTD (date)" into
                // the name with a trailing space and the date text; a missing date piece makes
                // parts[1] throw, which the catch turns into (0, MinValue).
                string[] parts = str.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                int tif = ParseTif(parts[0].Trim());
                DateTime expiry = DateTime.MinValue;
                // The day.month.year form is tried first under US culture rules; if it fails, a
                // general parse in the current culture is tried, which can also accept text
                // carrying a time.
                if (!DateTime.TryParseExact(parts[1].Trim(), "dd.MM.yyyy", new CultureInfo("en-us"), DateTimeStyles.None, out expiry))
                {
                    DateTime.TryParse(parts[1].Trim(), out expiry);
                }
                // Both parts must succeed: an unknown name or an unparsed date gives (0,
                // DateTime.MinValue) instead of a partial result.
                if (tif != 0 && expiry != DateTime.MinValue)
                {
                    return (tif, expiry);
                }
                return (0, DateTime.MinValue);
            }
            catch
            {
                return (0, DateTime.MinValue);
            }
        }

        public static bool TryParseExpirationDate(string expirationDateStr, out DateTime expirationDate)
        {
            expirationDate = DateTime.MinValue;
            try
            {
                // Only the exact day.month.year form with two-digit day and month is accepted;
                // text with a time, or null, returns false.
                if (DateTime.TryParseExact(expirationDateStr, "dd.MM.yyyy", new CultureInfo("en-us"), DateTimeStyles.None, out expirationDate))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool TryParseValidity(string validityStr, out int validity, string locale = null)
        {
            validity = 0;
            try
            {
                // Each name is translated into the requested locale, or the current one when none
                // is given, and compared exactly with the input; the first match wins, and its
                // code comes from ParseTif.
                for (int i = 0; i < TifNames.Length; i++)
                {
                    if (Localization2.TranslateIn("property." + TifNames[i], locale ?? Localization2.CurrentLocale) == validityStr)
                    {
                        validity = ParseTif(TifNames[i]);
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        static ActiveTradeManager()
        {
            CsvFileFilter = "CSV files(*.csv)|*.csv";
            TableTemplateFileFilter = "Table template files (*.ttp)|*.ttp";
            TableTemplateExtension = "ttp";
            IndicatorTemplateExtension = "itp";
            ExchangeOrderKinds = new int[] { LimitOrderKind, MarketOrderKind, StopOrderKind, StopLimitOrderKind, OcoOrderKind, TrailingOrderKind };
            // Must stay aligned with TifNames on the next line: 13 entries each, with -1 at index
            // 8 matching "Unsupported".
            TifCodes = new int[] { DayTifCode, GtcTifCode, IocTifCode, FokTifCode, GtdTifCode, OnOpenTifCode, OnCloseTifCode, OpgTifCode, UnsupportedTifCode, GttTifCode, FakTifCode, AtcTifCode, GtsTifCode };
            TifNames = new string[] { "Day", "GTC", "IOC", "FOK", "GTD", "OnOpen", "OnClose", "OPG", "Unsupported", "GTT", "FAK", "ATC", "GTS" };
            BasicTifNames = new string[] { "Day", "GTC", "IOC" };
            FileSizeLimitLabels = new string[] { "No limit", "50 MB", "100 MB", "200 MB", "500 MB", "1000 MB" };
            orderKindFlags = new Hashtable();
            // Flag bits are exchange 1, stop 2 and limit 16; a kind may combine them, so exchange
            // plus stop is 3.
            exchangeFlag = 1;
            stopFlag = 2;
            limitFlag = 16;
            AvalonEditHomeUrl = "http://avalonedit.net/";
            // Hashtable.Add throws on a duplicate key, which would fail the type initializer and
            // make every later use of the class throw, so each kind may be added once. Limit is
            // stored as 0 and reports no flag.
            orderKindFlags.Add(MarketOrderKind, exchangeFlag);
            orderKindFlags.Add(LimitOrderKind, 0);
            orderKindFlags.Add(StopLimitOrderKind, exchangeFlag + stopFlag);
            orderKindFlags.Add(BracketOrderKind, exchangeFlag + stopFlag);
            orderKindFlags.Add(TrailingOrderKind, exchangeFlag + stopFlag);
            orderKindFlags.Add(OcoOrderKind, limitFlag);
            orderKindFlags.Add(StopOrderKind, stopFlag);
            orderKindFlags.Add(IcebergOrderKind, exchangeFlag);
        }

        public static bool HasLimitFlag(int orderType)
        {
            return HasOrderFlag(orderType, limitFlag);
        }

        public static bool HasExchangeFlag(int orderType)
        {
            return HasOrderFlag(orderType, exchangeFlag);
        }

        public static bool HasStopFlag(int orderType)
        {
            return HasOrderFlag(orderType, stopFlag);
        }

        public static bool HasOrderFlag(int orderType, int flag)
        {
            try
            {
                // Kinds absent from the table, such as the hidden, reserve, pegged and algo kinds,
                // report no flag.
                if (!orderKindFlags.ContainsKey(orderType))
                {
                    return false;
                }
                int flags = (int)orderKindFlags[orderType];
                // Every bit of flag must be set: HasStopFlag on StopLimitOrderKind tests 2 & 3 ==
                // 2, which is true, while HasExchangeFlag on LimitOrderKind tests 1 & 0, which is
                // false. A flag of 0 passes for any kind in the table.
                if ((flag & flags) == flag)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The folder scripts keep their data in: the program's data folder (the history folder
        /// before the application has set it).
        /// </summary>
        public static string GetDataPath()
        {
            return TradeHistory.TradeApplication.Instance?.DataPath ?? AppConfig.HistoryFolder;
        }

        public static string GetOptionTypeName(int code)
        {
            // Only 0 and 1 are recognized; any other number gives the fixed "Unknown Option Type"
            // text.
            if (code == 0)
            {
                return "Call";
            }
            if (code == 1)
            {
                return "Put";
            }
            return "Unknown Option Type";
        }

        /// <summary>
        /// The time-in-force codes in the order they are offered (same as TifCodes).
        /// </summary>
        public static int[] TifValues => TifCodes;

        public static string GetOperationName(int bs) => GetOrderSideName(bs);

        public static string GetPutCallName(int code) => GetOptionTypeName(code);

        /// <summary>
        /// Whether option expiries are shown on the last business day of their month (the server
        /// rule USE_LAST_BUSINESS_DAY_FOR_OPTIONS, off when absent).
        /// </summary>
        public static bool UseLastBusinessDayForOptions()
        {
            string value = CurrentSession?.GetRuleValue("USE_LAST_BUSINESS_DAY_FOR_OPTIONS", null);
            // Uses the same test as IsDayOptionsAllowed: case-insensitive "true" or exactly "1",
            // and a missing session or rule gives false.
            return value != null && (value.ToLower() == "true" || value == "1");
        }

        /// <summary>
        /// The last weekday (Monday to Friday) of the month of the given date.
        /// </summary>
        public static int GetLastBusinessDay(int year, int month, int day)
        {
            // Starts on the month's last calendar day and steps back over Saturday and Sunday; for
            // a month ending on a Sunday, two steps back land on Friday. Holidays are not
            // considered.
            DateTime date = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                date = date.AddDays(-1);
            return date.Day;
        }

        public static int GetExpirationDay(int year, int month, int day)
        {
            try
            {
                // All three zero means no date, and the day (0) comes back unchanged.
                if (year == 0 && month == 0 && day == 0)
                {
                    return day;
                }
                // A day that is already given is returned as is, without being checked against the
                // month.
                if (day > 0)
                {
                    return day;
                }
                DateTime date = new DateTime(year, month, 1);
                DayOfWeek dayOfWeek = date.DayOfWeek;
                // Finds the first Friday as the days from the 1st to Friday, wrapped into 0..6. If
                // the 1st is a Wednesday, the offset is 5 - 3 = 2, giving the 3rd; if it is a
                // Saturday, 5 - 6 = -1 becomes 6, giving the 7th.
                int offset = (int)DayOfWeek.Friday - (int)dayOfWeek;
                if (offset < 0)
                {
                    offset += 7;
                }
                date = date.AddDays(offset);
                // Two weeks after the first Friday is the third Friday: the 17th and the 21st in
                // those examples.
                date = date.AddDays(14d);
                return date.Day;
            }
            catch (Exception e)
            {
                // An invalid year or month makes the DateTime constructor throw; the error is
                // logged and 0 is returned.
                Utils.LogError("error in Const.getExpDay " + e.Message);
            }
            return 0;
        }

        public ActiveTradeManager()
        {
        }

        public enum ExportFormat
        {
            Compact = 16,
            Extended = 19,
            Minimal = 5,
        }

        /// <summary>
        /// Several names are aliases that share a value: ModifyOrder and ModifyPosition equal
        /// Modify, MutualClose equals Close, and AnyPrice equals Place. A stored value therefore
        /// cannot tell them apart, and ToString may return either name.
        /// </summary>
        public enum OrderRequestKind
        {
            Place = 0,
            Modify = 1,
            Cancel = 2,
            CancelAll = 3,
            Close = 4,
            CloseAll = 5,
            Reverse = 6,
            Split = 7,
            Other = 8,
            ModifyOrder = Modify,
            ModifyPosition = Modify,
            MutualClose = Close,
            AnyPrice = Place,
        }

        public delegate void DroppedItemsHandler(object[] droppedItems);

        public enum Alignment
        {
            Left = 0,
            Center = 1,
            Right = 2,
        }

        /// <summary>
        /// Every member has an explicit number, so inserting or reordering members leaves existing
        /// values unchanged; the numbers leave gaps between their ranges.
        /// </summary>
        [Serializable]
        [Obfuscation(ApplyToMembers = true, Exclude = true)]
        public enum PlacedFrom
        {
            TABLE_ALERT = 1,
            CUSTOM_COLUMN_BTN_SCRIPT = 2,
            SDK = 3,
            OE = 4,
            FXBOARD = 5,
            MARKETDEPTH = 6,
            MATRIX = 7,
            CHART_OE = 8,
            CHART_VISUAL = 9,
            CURRENCY_EXCHANGE = 10,
            POSITIONS_PANEL_HOT_BTN = 11,
            POSITIONS_PANEL_DB_CLICK_OR_CONTEXT_MENU = 12,
            ORDERS_PANEL_HOT_BTN = 13,
            ORDERS_PANEL_DB_CLICK_OR_CONTEXT_MENU = 14,
            OPTION_MASTER = 15,
            SAVED_ORDERS = 16,
            SCALPER = 17,
            HOT_BUTTON = 18,
            CHART_VISUAL_DB_CLICK_OR_CONTEXT_MENU = 19,
            TRADINGSYSTEMLIST = 20,
            /// <summary>An order a strategy places without a script of its own (the trading systems).</summary>
            Strategy = TRADINGSYSTEMLIST,
            MATRIX_OE = 21,
            MAM_OE = 22,
            CONSOLE = 23,
            LADDER_VIEW = 24,
            LADDER_VIEW_OE = 25,
            TRADING_IDEA_CARD = 26,
            WEB_CHART_OE = 50,
            WEB_CHART_VISUAL = 51,
            WEB_CHART_VISUAL_DB_CLICK_OR_CONTEXT_MENU = 52,
            WEB_MARKETDEPTH = 53,
            WEB_OE = 54,
            WEB_FXBOARD = 55,
            WEB_OPTION_MASTER = 56,
            WEB_ORDERS_PANEL_HOT_BTN = 57,
            WEB_ORDERS_PANEL_DB_CLICK_OR_CONTEXT_MENU = 58,
            WEB_POSITIONS_PANEL_HOT_BTN = 59,
            WEB_POSITIONS_PANEL_DB_CLICK_OR_CONTEXT_MENU = 60,
            MOB_CHART_OE = 70,
            MOB_WL_OE = 71,
            MOB_MARKETDEPTH = 72,
            MOB_ORDERS_HOT_BTN = 73,
            MOB_POSITIONS_HOT_BTN = 74,
            MOB_TAB_CHART_VISUAL_HOT_BTN = 75,
            MOB_CANCEL_ALL_ORDERS = 76,
            MOB_CLOSE_ALL_POSITIONS = 77,
            MOB_OTHER = 78,
            MOB_CHART_VISUAL_TRADING = 80,
            MOB_TRADING_IDEAS = 81,
            MOB_INV_CHART_OE = 82,
            MOB_INV_WATCHLIST_OPTION_OE = 83,
            MOB_INV_ASSETS_SELL_ASSETS = 84,
            MOB_INV_POSITIONS_INCREASE = 85,
            MOB_INV_CANCEL_ORDERS = 86,
            MOB_INV_CLOSE_POSITIONS = 87,
            MOB_INV_TRADING_IDEAS = 88,
            MOB_INV_OTHER = 89,
            CLOSE_ALL_ORDERS = 97,
            CLOSE_ALL_POSITIONS = 98,
            /// <summary>
            /// OTHER is 0, the enum's default, so an unset PlacedFrom field reads as OTHER, and so
            /// does TABLE_PORTFOLIOS_MANAGEMENT.
            /// </summary>
            OTHER = 0,
            WEB_OTHER = 100,
            REST = 102,
            ALERTS_DESKTOP = 105,
            ALERTS_WEB = 106,
            ALERTS_MAC = 107,
            ALERTS_ANDROID = 108,
            ALERTS_IOS = 109,
            SERVER = 255,
            // The panels' names: the option trader is the option master; the portfolio-management table has
            // no origin code of its own (other).
            OptionTrader = OPTION_MASTER,
            TABLE_PORTFOLIOS_MANAGEMENT = OTHER,
        }
    }
}
