using System;
using System.Threading;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The user's terminal settings that the main window reads from program.ini (callBack of
    /// Screens.MainForm) and the order entry, panels and connection read back, with the small
    /// switches and services of the main window, the login screen and the panel base.
    /// </summary>
    public partial class Utils
    {
        // Confirmations asked before an order or position action is sent.
        public static bool ConfirmOrderDelete = true;
        public static bool ConfirmOrderPlacement = true;
        public static bool confirmClosePosition = true;
        public static bool confirmOrderCancel = true;
        public static bool confirmOrderChange = true;
        public static bool confirmReversePosition = true;
        public static bool confirmSendAlert = true;
        public static bool isShowConfirms = true;

        // Warnings before an order goes out: each with the amount it is checked against.
        public static bool warningIfTwoOrdersIsIdentical = true;
        public static bool warnIfTodayVolumeExeed;
        public static double todayVolumeExceed;
        public static bool warnIfOrderQtyExceed;
        public static double orderQtyExceed;
        public static bool warnIfOrderCapitalExceed;
        public static double orderCapitalExceed;
        public static bool warnIfTodayGrossLess;
        public static double todayGrossLess;
        public static bool warnIfAvailibleFundsLess;
        public static double availibleFundsLess;
        public static bool warnIfManualPriceDifferFromMarketPrice;
        public static double permissibleManualPriceDeviation;
        public static bool warnIfQuantityToCloseMoreThanMaxLot = true;
        public static bool warnRunningStrategy = true;

        // Order defaults: the time in force and expiry of limit, stop-limit and stop orders, the
        // SL/TP default in percent, the stop-limit offset in ticks.
        public static int tif_Limit;
        public static DateTime months56_Limit;
        public static int tif_StopLimit;
        public static DateTime months56_StopLimit;
        public static int tif_Stop;
        public static DateTime months56_Stop;
        public static bool isMarginTrading;
        public static bool DefaultOvernightExecution;
        public static bool RoundAvgPrice;
        public static bool useStopLimitInsteadStop;
        public static int percentDefaultValue;
        public static int stopLimitOffset;
        public static string OERiskDefaultValues = string.Empty;
        private static bool sltpOffsetMode = true;

        /// <summary>
        /// Whether stop loss and take profit are entered as an offset from the price (true) or as
        /// a price.
        /// </summary>
        public static bool GetSltpOffsetMode() { return sltpOffsetMode; }

        public static void SetSLTPOffsetMode(bool value) { sltpOffsetMode = value; }

        // Layout: the order entry bound to the selected instrument, linked panels, the workspace
        // to open.
        private static bool bindOrderEntry = true;

        public static bool bindOEDefaultState() { return true; }

        public static void bindOE(bool value) { bindOrderEntry = value; }

        public static bool useBindDetails = true;
        public static bool linking = true;
        public static string specificWorkspace = string.Empty;

        // Views and notifications.
        public static bool autoHideQuickOE;
        public static bool useSellBuy;
        public static bool showCommissionsOE = true;
        public static bool showFullMarginInOE;
        public static bool showLevel2OE = true;
        public static bool syncCrossHair;
        public static bool oneClickTrading;
        public static bool scrollToCenterByTrade;
        public static int DefaultNumRowsInMarketDepth = 10;
        public static string defaultPeriodControlValues = string.Empty;
        public static float backSymblsOpacity = 0.5f;
        public static bool hideTradingIdeasPopup;
        public static bool showInApplicationTray = true;
        public static bool showInstrumentHalt = true;
        public static bool overnightMargin_Notification = true;
        public static bool saveloadOffline;
        public static string diskSpaceLimit = string.Empty;
        public static bool bMainFormCanBeHiddenFromTaskbar;
        public static bool showLanguageSelectorOnLogin;

        // Logins the settings keep: the knowledge base, the script server, the account last used.
        public static string login = string.Empty;
        public static string password = string.Empty;
        public static string SSPLogin = string.Empty;
        public static string SSPPassword = string.Empty;
        public static string CurrentAccountLogin = string.Empty;

        // Routing defaults of a dealer: the account, order type, expiration, placement and
        // closing columns offered first.
        public static string routingAccount = string.Empty;
        public static string routingOrderType = string.Empty;
        public static string routingExpiration = string.Empty;
        public static string routingPlacement = string.Empty;
        public static string routingClosing = string.Empty;

        public static bool isLoggingMode;
        public static bool isWebTerminal;

        /// <summary>
        /// The web order system is online: the terminal then runs inside it and the language
        /// follows it (false for the desktop terminal).
        /// </summary>
        public static bool isWOSOnline() { return isWebTerminal && IsSessionActive; }

        // The login screen: an error met before login, the language picker, the connecting thread.
        public static string StartupMessage;
        public static Thread ConnectThread;

        /// <summary>
        /// A server's login refusal as the login screen shows it: the text without surrounding
        /// blanks and line breaks; a localization key such as "password.expired" is kept as is.
        /// </summary>
        public static string NormalizeErrorMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }
            return message.Replace("\r", " ").Replace("\n", " ").Trim();
        }

        // The panel base: the main window's shell, help, workspace loading.
        public static bool UseAlternateShell;
        public static bool IsHelpHeaderMode;
        public static bool ShowHelpButton;
        public static bool IsHelpOnline;
        public static bool ArrangmentLoadMode;
        public static bool IsRssManagementMode;
        public static bool IsSafeMode;
        public static bool RunOverNightMarginNotificationMessageHandler = true;
        public static Action PropertiesChanged;

        /// <summary>
        /// True while a trial (test) licence is in use; set where the licence is read.
        /// </summary>
        public static bool IsTestLic;

        public static string GetAppVersion() { return ApplicationVersion ?? GetVersionLabel(); }

        /// <summary>
        /// The characters besides letters and digits that, typed into a panel, open the symbol
        /// lookup (they occur in symbols: BRK.B, EUR/USD, ES-Z4).
        /// </summary>
        public static string GetLookupChars() { return "./-_#"; }

        /// <summary>
        /// The characters besides letters the symbol lookup's filter box accepts.
        /// </summary>
        public static string GetAllowedSymbolChars() { return "0123456789./-_#"; }

        /// <summary>
        /// The number format the server sets (rule DOUBLE_FORMAT) when it gives one, else the default.
        /// </summary>
        public static void ReadFormat(string serverFormat, ref string format, string defaultFormat)
        {
            format = string.IsNullOrEmpty(serverFormat) ? defaultFormat : serverFormat;
        }

        // The main window's start and stop.
        private static Thread mainThread;

        public static void SetMainThread(bool isMain)
        {
            mainThread = isMain ? Thread.CurrentThread : null;
        }

        /// <summary>
        /// Runs the static initialisation of the helpers before the first window opens, so the
        /// first use does not stall the interface.
        /// </summary>
        public static void WarmUp()
        {
            DateTime unused = ServerTime;
        }

        /// <summary>
        /// Drops the login screen's state (its message and connecting thread) when the user logs
        /// out.
        /// </summary>
        public static void ResetCache()
        {
            StartupMessage = null;
            ConnectThread = null;
        }

        /// <summary>
        /// Marks the moment the server time was last taken.
        /// </summary>
        public static void SyncServerTime()
        {
            LastSyncTime = ServerTime;
        }

        // The session of the connection: the addresses that tell the client its public address
        // (';'-separated, asked before logon; empty sends none), logout for inactivity, the
        // script agent's history host.
        public static string ClientAddressUrls = string.Empty;
        public static bool InactivityLogout;
        public static bool m_bLoadScriptAgent;

        /// <summary>
        /// Turns the subscription to the server's market signals off (TradingIdeaCache); nothing
        /// sets it in this terminal, so the signals are subscribed when the rules allow them.
        /// </summary>
        public static bool aatm;
    }
}
