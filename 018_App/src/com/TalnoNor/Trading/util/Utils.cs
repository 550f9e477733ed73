/*
 * Holds one part of the static Utils class: shared static state for the trading program (UI flags,
 * proxy settings with alias properties, layout sizes, counters), fixed strings for asset types,
 * path tokens and panel keys, and helpers that read that state. The helpers chain along a few
 * paths: IsPriceValidForOrder snaps a position's price with GetRoundedPrice and then checks it
 * against the instrument's last quote in IsOpenPriceValid. GetPrecisionAndIncrement falls back to
 * GetMinimumTick for price steps and reads the static OffsetMode when no mode is passed, and
 * MergeTranslationFiles reads with ReadTranslationFile and writes with WriteTranslationFile. The
 * offset and tick converters each take the instrument's last valid quote, use the ask side for
 * operation 10000 and the bid side otherwise, and return a fallback built from their own input
 * when no quote exists. Every field is static, so all readers and writers share one copy, and
 * nothing here locks around them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Charting;
using OrderTypes;

namespace com.TalnoNor.Trading.util
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
    public partial class Utils
    {
        #region Variables
        /// <summary>
        /// These delegate fields have no initializer, so each starts as null like every static
        /// field here without one; a caller has to check for null before invoking it.
        /// </summary>
        public static Action<bool> BoolCallback;
        public static Func<System.Drawing.Color> ColorProvider;
        public static Action<List<InstrumentDescription>> InstrumentsUpdatedHandler;
        public static Func<System.Drawing.Font> FontProvider;
        public static Func<System.Drawing.Color> BackColorProvider;
        public static Func<System.Drawing.Bitmap, System.Drawing.Bitmap> BitmapTransformer;
        public static Action<string> StringCallback;
        public static bool IsAutoSaveEnabled;
        /// <summary>The risk plans offer product types other than General alone (set when the rules arrive): the
        /// tables show their product type column and the confirmations read the product type.</summary>
        public static bool ShowProductType;
        /// <summary>The basket panel's name of ShowProductType.</summary>
        public static bool ShowProductTypes => ShowProductType;
        public static InstrumentMode CurrentSession;
        public static int RetryCount;
        public static int RefreshIntervalSeconds;
        public static bool IsReadOnlyMode;
        public static bool OverrideEnabled;
        public static bool IsCompactView;
        private static bool isEnabledFlag;
        public static bool IsLocked;
        private static int activeLevel;
        public static bool IsFirstRun;
        public static bool IsSessionActive;
        public static DateTime LastSyncTime;
        public static bool IsNotificationsOn;
        public static int PendingCount;
        /// <summary>
        /// A single delegate taking ten arguments and returning object; whoever assigns it fixes
        /// what the arguments mean, since nothing here calls it.
        /// </summary>
        public static Func<object, string, string, decimal, decimal, int, decimal, decimal, string, Func<string, string>, object> FormatterFunc;
        public static bool IsCompressed;
        public static bool IsSecure;
        private static CultureInfo Culture;
        public static bool IsDirty;
        public static string DefaultProfileName;
        public static bool IsInitialized;
        public static Utils.ThemeSettings ActiveTheme;
        public static int ScrollOffset;
        public static bool AbbreviateVolumes;
        public static bool IsToolbarVisible;
        public static bool IsStatusBarVisible;
        public static int WindowIndex;
        public static bool IsMaximized;
        public static bool IsTopMost;
        public static int ZoomLevel;
        public static WorkspaceState ActiveWorkspace;
        public static DateTime LastUpdateTime;
        public static bool IsRefreshing;
        public static string SecondsSuffix;
        public static string MillisecondsSuffix;
        public static string BrokerCode;
        public static string ExportFolder;
        public static string DaysSuffix;
        public static string ConfigFolder;
        public static string TempFolder;
        public static Action<List<TextSegment>, List<TextSegment>> OrdersChangedHandler;
        /// <summary>
        /// The two queues are the only collections here created at type initialization; the thread
        /// fields beside them start null.
        /// </summary>
        private static Queue<WorkItem> QuickTableQueue = new Queue<WorkItem>();
        private static System.Threading.Thread QuickTableThread;
        private static Queue<WorkItem> SlowTableQueue = new Queue<WorkItem>();
        private static System.Threading.Thread SlowTableThread;
        public static int MaxQueueSize;
        public static int ThreadPriorityLevel;
        public static string ProgramTitle;
        public static string CompanyName;
        public static string ApplicationVersion;
        public static string BuildNumber;
        public static string InstallPath;
        public static ExportDataSettings ExportSettings;
        public static ExportDataSettings ImportSettings;

        #region instruments
        /// <summary>
        /// The asset type strings are literal texts, including the space in "Crypto ccy" and the
        /// hyphen in "T-Bill"; changing one changes what any comparison against it matches.
        /// </summary>
        public const string StockAssetType = "Stock";
        public const string FuturesAssetType = "Futures";
        public const string ForwardAssetType = "Forward";
        public const string OptionsAssetType = "Options";
        public const string CfdAssetType = "CFD";
        public const string ForexAssetType = "Forex";
        public const string GeneralAssetType = "General";
        public const string IndexAssetType = "Index";
        public const string CryptoAssetType = "Crypto ccy";
        public const string SpreadbetAssetType = "Spreadbet";
        public const string BondAssetType = "Bond";
        public const string EtfAssetType = "ETF";
        public const string TBillAssetType = "T-Bill";
        public const string SpotAssetType = "Spot";
        public const string CorporateAssetType = "Corporate";
        #endregion

        public static string SelectedTheme;
        public static bool IsTrialMode;
        public static string LicenseKey;
        private static System.Net.WebProxy webProxy;
        public static System.Net.HttpWebRequest ActiveRequest;
        public static string ProxyAddress;
        public static string ProxyUser;
        public static string ProxyPassword;
        public static string ProxyDomain;
        #region the proxy the web requests go through (proxy.ini), under the names its readers use
        public static int ProxyPort;
        public static bool UseProxy;
        public static bool NoProxy;
        public static bool ProxyUseAuthentication;
        /// <summary>
        /// Each alias below only forwards to the backing field named in its body, so a value set
        /// through one name shows under all of them: setting ayjc changes ProxyAddress and
        /// proxyAddress as well.
        /// </summary>
        public static string ProxyLogin { get { return ProxyUser; } set { ProxyUser = value; } }
        public static string proxyAddress { get { return ProxyAddress; } set { ProxyAddress = value; } }
        public static string ayjc { get { return ProxyAddress; } set { ProxyAddress = value; } }
        public static int proxyPort { get { return ProxyPort; } set { ProxyPort = value; } }
        public static int ayje { get { return ProxyPort; } set { ProxyPort = value; } }
        public static string proxyUsername { get { return ProxyUser; } set { ProxyUser = value; } }
        public static string ayjf { get { return ProxyUser; } set { ProxyUser = value; } }
        public static string proxyPassword { get { return ProxyPassword; } set { ProxyPassword = value; } }
        public static string ayjg { get { return ProxyPassword; } set { ProxyPassword = value; } }
        public static bool useProxy { get { return UseProxy; } set { UseProxy = value; } }
        public static bool ayja { get { return UseProxy; } set { UseProxy = value; } }
        public static bool useProxyAuthentication { get { return ProxyUseAuthentication; } set { ProxyUseAuthentication = value; } }
        public static bool ayjb { get { return ProxyUseAuthentication; } set { ProxyUseAuthentication = value; } }
        /// <summary>
        /// The proxy of the machine, used when no proxy of the program's own is set.
        /// </summary>
        public static System.Net.IWebProxy systemProxy { get { return System.Net.WebRequest.DefaultWebProxy; } }
        #endregion
        public const string TradingPathSuffix = "/Trading";
        public static int SelectedTabIndex;
        public static bool IsSplitterLocked;
        public static float SplitterRatio;
        public static bool IsPanelCollapsed;
        public static PanelLayout PanelLayoutState;
        public static string CurrentWorkspaceName;
        public static string LastErrorMessage;
        public static string StatusMessage;
        /// <summary>
        /// These settings are nullable, so null is a third state apart from false, and readers must
        /// handle it before using the value as a bool.
        /// </summary>
        public static bool? ConfirmOnExit;
        public static bool? ConfirmOnCancel;
        public static bool? ShowInstrumentLogos;
        public static bool IsAutoReconnect;
        public static bool IsMinimizedToTray;
        public const int StateZero = 0;
        public const int StateTwo = 2;
        public const int StateThree = 3;
        public const int StateFour = 4;
        public const int StateFive = 5;
        public const int StateSix = 6;
        public const int StateSeven = 7;
        public const int StateEight = 8;
        public const int StateNine = 9;
        public const int StateTen = 10;
        private static string cachedLabel;
        public static bool IsLoaded;
        public static bool IsSaved;
        public static bool IsBusy;
        public static bool IsPrintable;
        /// <summary>
        /// Each size or count value is paired with the flag beside it, because the value alone
        /// cannot show whether it was set: 0 is also its default.
        /// </summary>
        public static double DefaultWidth;
        public static bool IsWidthOverridden;
        public static double DefaultHeight;
        public static bool IsHeightOverridden;
        public static double MinimumWidth;
        public static bool IsMinimumWidthSet;
        public static double MaximumWidth;
        public static bool IsMaximumWidthSet;
        public static double MinimumHeight;
        public static bool IsMinimumHeightSet;
        public static int ColumnCount;
        public static bool IsColumnCountSet;
        public static double Opacity;
        public static bool IsOpacitySet;
        public static int RowCount;
        public static bool IsRowCountSet;
        public static string SettingsPath;
        public static string ConfigFileName;
        public static TradingProfile ActiveTradingProfile;
        public static bool IsProfileLoaded;
        public static bool IsProfileSaved;
        public static bool IsProfileDirty;
        private static Hashtable settingsTable;
        private static bool isSettingsLoaded;
        public static bool IsSettingsDirty;
        public static bool IsTracingEnabled;
        public static bool IsDebugLogging;
        public static bool IsVerbose;
        public static bool IsMetricsEnabled;
        public static bool IsTelemetryEnabled;
        public static bool IsReportingEnabled;
        public static bool IsAnalyticsEnabled;
        public static bool IsUpdateCheckEnabled;
        public static bool IsAutoUpdate;
        public static bool IsUpdatePending;
        // The order type key a new basket order starts with (OrderTypeMapper); none set: no type.
        public static string ScriptsFolder = string.Empty;
        public static string DefaultOrderKey;
        public static string ThemesFolder;
        public static string ImagesFolder;
        public static string ReportsFolder;
        public static bool IsFirewallAllowed;
        public static bool IsOfflineMode;
        public static bool IsDemoMode;
        public static bool IsSimulationMode;
        public static bool IsReplayMode;
        private static bool isBackupRunning;
        private static NumberFormatInfo numberFormatInfo;
        public static TradeHistory.NumberFormatter PriceFormatter;
        private static TradeHistory.NumberFormatter defaultFormatter;
        /// <summary>
        /// The path tokens are bracket-and-percent placeholders; ScriptsPathToken is
        /// AppDataPathToken followed by a single backslash and Scripts, so it depends on the exact
        /// text of that token.
        /// </summary>
        public const string ProgramPathToken = "[%PROGRAM%]";
        public const string AppDataPathToken = "[%APP_DATA%]";
        public const string ProgramFilesPathToken = "[%PROGRAM_FILES%]";
        public const string DocumentsPathToken = "[%MY_DOCUMENTS%]";
        public const string ScriptsPathToken = "[%APP_DATA%]\\Scripts";
        private static XmlDocument configDocument;
        private static System.Reflection.Assembly loadedAssembly;
        public static string CurrentLocale;
        public static CultureInfo UiCulture;
        public static bool IsRightToLeft;
        public static ArrayList RecentItems;
        public static string LastOpenedFile;
        public static string LastSavedFile;
        private static bool isReloading;
        private static bool isSaving;
        private static string pendingLayoutName;
        private static string pendingProfileName;
        public static int LayoutVersion;
        public static string WindowTitle;
        public static string IconName;
        public static string CaptionText;
        /// <summary>
        /// The panel constants are plain string keys; what counts is the value, not the constant's
        /// name, and most values are upper case, while OnlineUsers is in mixed case.
        /// </summary>
        public const string RssPanel = "RSS_PANEL";
        public const string AssetsPanel = "ASSETS_PANEL";
        public const string TradingIdeasPanelV2 = "TRADING_IDEAS_PANEL_V2";
        public const string AlertsPanel = "ALERTS_PANEL";
        public const string AutoBrokerPanel = "AUTOBROKERPANEL";
        public const string ChartPanel = "CHARTPANEL";
        public const string EventsPanel = "EVENTSPANEL";
        public const string InformerPanel = "INFORMERPANEL";
        public const string QuotesPanel = "QUOTESPANEL";
        public const string Level2Panel = "LEVEL2PANEL";
        public const string InstrumentPanel = "INSTRUMENTPANEL";
        public const string NewsPanel = "NEWSPANEL";
        public const string NewsBlotterPanel = "NEWS_BLOTTER_PANEL";
        public const string OrdersPanel = "ORDERSPANEL";
        public const string PositionsPanel = "POSITIONSPANEL";
        public const string BlotterPanel = "BLOTTERPANEL";
        public const string AccountsPanel = "ACCOUNTSPANEL";
        public const string AssetBalancesPanel = "ASSET_BALANCES_PANEL";
        public const string UsersPanel = "USERSPANEL";
        public const string GenInfoPanel = "GENINFOPANEL";
        public const string ExpositionPanel = "EXPOSITIONPANEL";
        public const string BalancePanel = "BALANCEPANEL";
        public const string TradesPanel = "TRADESPANEL";
        public const string DetailsPanel = "DETAILSPANEL";
        public const string OptionsPanel = "OPTIONSPANEL";
        public const string BrowserPanel = "BROWSERPANEL";
        public const string BasketPanel = "BASKETPANEL";
        public const string EmailLogPanel = "EMAILLOGPANEL";
        public const string Main = "MAIN";
        public const string ScriptExplorer = "SCRIPTEXPLORER";
        public const string UserExplorer = "USEREXPLORER";
        public const string NewReportsPanel = "NEWREPORTSPANEL";
        public const string InstrumentExplorer = "INSTRUMENTEXPLORER";
        public const string NameOrderCompositPanel = "NAME_ORDERCOMPOSIT_PANEL";
        public const string NameAdvancedOrderEntryPanel = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
        public const string OptionTraderPanel = "OPTIONTRADERPANEL";
        public const string NameOrderHistoryPanel = "NAME_ORDERHISTORY_PANEL";
        public const string BuilderFindPanel = "BUILDERFINDPANEL";
        public const string BuilderOutputPanel = "BUILDEROUTPUTPANEL";
        public const string BuilderProfilerPanel = "BUILDERPROFILERPANEL";
        public const string BuilderWatchPanel = "BUILDERWATCHPANEL";
        public const string BuilderAlertPanel = "BUILDERALERTPANEL";
        public const string BuilderEditorsPanel = "BUILDEREDITORSPANEL";
        public const string BuilderObbemexTesterPanel = "BUILDERALCOTESTERPANEL";
        public const string BuilderExplorerPanel = "BUILDEREXPLORERPANEL";
        public const string BuilderFunctionLookupPanel = "BUILDERFUNCTIONLOOKUPPANEL";
        public const string BuilderFunctionLookupNewPanel = "BUILDERFUNCTIONLOOKUPNEWPANEL";
        public const string BuilderStrategyResultsPanel = "BUILDERSTRATEGYRESULTSPANEL";
        public const string BuilderFindResultsPanel = "BUILDERFINDRESULTSPANEL";
        public const string BuilderOptimizerPanel = "BUILDEROPTIMIZERPANEL";
        public const string BuilderBacktesterPanel = "BUILDERBACKTESTERPANEL";
        public const string BuilderPropertiesPanel = "BUILDERPROPERTIESPANEL";
        public const string BuilderLogPanel = "BUILDERLOGPANEL";
        public const string BuilderTradesPanel = "BUILDERTRADESPANEL";
        public const string BuilderOrderBookPanel = "BUILDERORDERBOOKPANEL";
        public const string BuilderPositionHistoryPanel = "BUILDERPOSITIONHISTORYPANEL";
        public const string BuilderPositionPanel = "BUILDERPOSITIONPANEL";
        public const string BuilderOrdersPanel = "BUILDERORDERSPANEL";
        public const string BuilderPerformancePanel = "BUILDERPERFORMANCEPANEL";
        public const string TslOrdersPanel = "TSL_ORDERSPANEL";
        public const string TslPositionsPanel = "TSL_POSITIONSPANEL";
        public const string TslTradesPanel = "TSL_TRADESPANEL";
        public const string TslOrderBookPanel = "TSL_ORDERBOOKPANEL";
        public const string TslPositionHistoryPanel = "TSL_POSITIONHISTORYPANEL";
        public const string TslBuilderBacktesterPanel = "TSL_BUILDERBACKTESTERPANEL";
        public const string TslBuilderStrategyInfo = "TSL_BUILDERSTRATEGY_INFO";
        public const string OptionPositionsPanel = "OPTION_POSITIONSPANEL";
        public const string OptionOrdersPanel = "OPTION_ORDERSPANEL";
        public const string GridPanel = "GRIDPANEL";
        public const string ExporterPanel = "EXPORTERPANEL";
        public const string NewTradesPanel = "NEWTRADESPANEL";
        public const string MatrixPanel = "MATRIXPANEL";
        public const string NewMatrixPanel = "NEW_MATRIXPANEL";
        public const string LadderView = "LADDER_VIEW";
        public const string CommunityPanel = "COMMUNITYPANEL";
        public const string InterSrvPanel = "INTERSRVPANEL";
        public const string ArbitragerPanel = "ARBITRAGERPANEL";
        public const string PortfolioInstrumentPanel = "PORTFOLIOINSTRUMENTPANEL";
        public const string PortfolioAccountPanel = "PORTFOLIOACCOUNTPANEL";
        public const string NameFullLogsPanel = "NAME_FULL_LOGS_PANEL";
        public const string NameViewBinaryDbPanel = "NAME_VIEW_BINARY_DB_PANEL";
        public const string NameViewServerHistoryPanel = "NAME_VIEW_SERVER_HISTORY_PANEL";
        public const string NameTerceraChartPanel = "NAME_TERCERACHART_PANEL";
        public const string SystemMonitorPanel = "SYSTEMMONITORPANEL";
        public const string SygnalProviderPanel = "SYGNALPROVIDERPANEL";
        public const string MySygnalProviderPanel = "MYSYGNALPROVIDERPANEL";
        public const string AutoTradingPanel = "AUTOTRADINGPANEL";
        public const string FundamentalDataPanel = "FUNDAMENTALDATAPANEL";
        public const string EconomicCalendarPanel = "ECONOMICCALENDARPANEL";
        public const string AgendaPanel = "AGENDAPANEL";
        public const string TurdexPanel = "TURDEXPANEL";
        public const string IseMarketPanel = "ISEMARKETPANEL";
        public const string OptionStrategyPanel = "OPTION_STRATEGY_PANEL";
        public const string AccountDetailsPanel = "ACCOUNTDETAILSPANEL";
        public const string InstrumentDetailsPanel = "INSTRUMENTDETAILSPANEL";
        public const string InstrumentHolidaysScreen = "INSTRUMENT_HOLIDAYS_SCREEN";
        public const string PortfolioTable = "PORTFOLIOTABLE";
        public const string MarginOeControl = "MARGIN_OE_CONTROL";
        public const string InstrumentLookupDropdownTable = "INSTRUMENTLOOKUPDROPDOWNTABLE";
        public const string NameMamManagerPanel = "NAMEMAMMANAGERPANEL";
        public const string NameAccountOperationPanel = "NAMEACCOUNTOPERATIONPANEL";
        public const string NameProductsPanel = "NAME_PRODUCTS_PANEL";
        public const string ReportsPanel = "REPORTSPANEL";
        public const string ScriptServerPanel = "SCRIPTSERVERPANEL";
        public const string NameVerticalPanel = "NAME_VERTICALPANEL";
        public const string TradePerformancePanel = "TRADEPERFORMANCEPANEL";
        public const string NewTradePerformancePanel = "NEW_TRADEPERFORMANCEPANEL";
        public const string ScalperPanel = "SCALPERPANEL";
        public const string TestOnPaperPanel = "TESTONPAPERPANEL";
        public const string OnlineUsers = "OnlineUsers";
        public const string TypesManagerScreen = "TYPES_MANAGER_SCREEN";
        public const string NameAggressorBalancePanelNew = "NAME_AGGRESSOR_BALANCE_PANEL_NEW";
        public const string NameOmnibusAccountManagementPanel = "NAME_OMNIBUS_ACCOUNT_MANAGEMENT_PANEL";
        public const string NameTradingCentralPanel = "NAME_TRADING_CENTRAL_PANEL";
        public const string NamePortfolioManagementAccountsPanel = "NAME_PORTFOLIO_MANAGEMENT_ACCOUNTS_PANEL";
        public const string NamePortfolioManagementModelsPanel = "NAME_PORTFOLIO_MANAGEMENT_MODELS_PANEL";
        public const string NamePortfolioManagementGrowthPanel = "NAME_PORTFOLIO_MANAGEMENT_GROWTH_PANEL";
        public const string NamePortfolioManagementReturnsPanel = "NAME_PORTFOLIO_MANAGEMENT_RETURNS_PANEL";
        public const string NamePortfolioManagementDrawdownsPanel = "NAME_PORTFOLIO_MANAGEMENT_DRAWDOWNS_PANEL";
        public const string NamePortfolioManagementGrowthChartPanel = "NAME_PORTFOLIO_MANAGEMENT_GROWTH_CHART_PANEL";
        public const string NamePortfolioManagementReturnsChartPanel = "NAME_PORTFOLIO_MANAGEMENT_RETURNS_CHART_PANEL";
        public const string NamePortfolioDrawdownsChartPanel = "NAME_PORTFOLIO_DRAWDOWNS_CHART_PANEL";
        public const string NameAlgorithmMarketConsensusPanel = "NAME_ALGORITHM_MARKET_CONSENSUS_PANEL";
        public const string NameAlgorithmHighLowListPanel = "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL";
        public const string NameAlgorithmGainersLosersListPanel = "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL";
        public const string NameIpoCalendarPanel = "NAME_IPO_CALENDAR_PANEL";
        public const string NameHeatmapPanel = "NAME_HEATMAP_PANEL";
        public const string NameDividendsCalendarPanel = "NAME_DIVIDENDS_CALENDAR_PANEL";
        public const string NameRiskCalculatorPanel = "NAME_RISK_CALCULATOR_PANEL";
        public const string NameNotificationsPanel = "NAME_NOTIFICATIONS_PANEL";
        private static XmlElement configRootElement;
        private static XmlElement configSectionElement;
        public static bool IsMultiMonitor;
        public static bool IsLayoutLocked;
        public static bool IsAutoArrange;
        public static bool IsSnapToGrid;
        public static bool IsShowGrid;
        public static bool IsHighContrast;
        public static bool IsLargeFonts;
        public static string ActiveLayoutName;
        public static bool IsLayoutChanged;
        public static Utils.DisplayMode ActiveDisplayMode;
        public static int DisplayIndex;
        public static AccountProfile CurrentAccountProfile;
        /// <summary>
        /// These dictionaries have no initializer, so they stay null until something assigns them.
        /// </summary>
        private static Dictionary<long, DateTime> lastSeenTimes;
        private static Dictionary<long, DateTime> lastUpdateTimes;
        public static bool IsReconnecting;
        public static bool IsReconnectEnabled;
        private static bool isConnectionLost;
        public static string ServerTimeZone;
        public static string[] ColumnNames;
        public static string DefaultSymbol;
        private static char decimalSeparatorChar;
        public static bool IsDecimalSeparatorOverridden;
        public static readonly DateTime StartupTime;
        internal static long TotalMessagesReceived;
        internal static long TotalMessagesQueued;
        internal static long TotalMessagesProcessed;
        public static bool IsDirtyUi;
        public static List<short> VisibleColumnIndexes;
        public static bool IsColumnsChanged;
        public static bool IsSortChanged;
        public static List<LogEntry> ActiveSubscriptions;
        public static bool IsSubscribed;
        public static bool IsPaused;
        public static bool IsRecording;
        public static Action OnCompleted;
        public static long LastMessageId;
        public static long LastSequenceNumber;
        public static bool IsSequenceValid;
        private const int DefaultPanelWidth = 70;
        private const int DefaultPanelHeight = 192;
        private const int DefaultSplitterOffset = 127;
        private const int DefaultSplitterPosition = 127;
        private const double DefaultScaleFactor = 0.33;
        public static bool IsScaled;
        private static string ProductName;
        private static string ProductSuffix;
        public static DateTime LastLoginTime;
        public static DateTime LastLogoutTime;
        public static DateTime LastReconnectTime;
        public static int MarketTifCode;
        public static int LimitTifCode;
        public static int HeartbeatCount;
        public static bool IsHeartbeatOk;
        public static int SelectedIndex;
        public static ProductType ActiveProductType;
        public static string[] AvailableSymbols;
        public static int NtpOffsetMs;
        public static bool IsPriceLevelLocked;
        /// <summary>
        /// GetPrecisionAndIncrement uses this value as the offset mode whenever its caller passes
        /// none.
        /// </summary>
        public static OffsetModeView OffsetMode;
        public static bool IsOffsetModeLocked;
        public static string[] RecentSymbols;
        public static string LastSymbol;
        #endregion

        #region global functions
        /// <summary>
        /// Only the two invalid login/password server texts are replaced with localized text; any
        /// other reason, including null or empty, comes back unchanged.
        /// </summary>
        public static string TranslateLoginError(string reason)
        {
             if (!String.IsNullOrEmpty(reason) && (reason.Contains("User/password combination is not valid") || reason.Contains("Login/password combination is not valid.")))
             {
                 string cccNumber;

                 // When the server text has an attempt marker, the text after it becomes argument
                 // {0} of the localized template; without a marker the plain localized message is
                 // used.
                 if (reason.Contains("Attempt"))
                 {
                     // "Attempt" is seven characters, so adding 8 also skips the one character
                     // after it: "...not valid. Attempt 2 of 5" yields "2 of 5" after Trim.
                     cccNumber = reason.Substring(reason.IndexOf("Attempt") + 8).Trim();
                     return String.Format(Localization2.Translate("general.connection.Login/password combination is not valid. Attempt"), cccNumber);
                 }
                 return Localization2.Translate("general.connection.Login/password combination is not valid.");
             }
             return reason;
        }
        /// <summary>
        /// Picks the localization key to show as a description: HeaderKey plus ".descr" when that
        /// key exists, else HeaderKey itself; with no Locale the current locale is checked,
        /// otherwise the named one.
        /// </summary>
        public static string GetDescriptionKey(string HeaderKey, string Locale = null)
        {
            if (String.IsNullOrEmpty(Locale))
            {
                if (Localization2.HasKeyInCurrentLocale(HeaderKey + ".descr"))
                    return HeaderKey + ".descr";

                return HeaderKey;
            }

            // Example: with Locale "de" and "orders.qty.descr" defined there, "orders.qty" becomes
            // "orders.qty.descr"; if only "orders.qty" is defined, the key comes back unchanged.
            if (Localization2.HasKeyInLocale(HeaderKey + ".descr", Locale))
                return HeaderKey + ".descr";

            return HeaderKey;
        }

        /// <summary>
        /// The getter is a constant: every call returns true, so any branch on it always takes the
        /// available path.
        /// </summary>
        public static bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Combines element hashes with XOR, so order does not matter ({a,b} equals {b,a}), an
        /// empty sequence gives 0, and any element that appears twice cancels out: {a,a} gives 0
        /// and {a,a,b} equals the hash of b.
        /// </summary>
        public static int XorHashCodes<T>(IEnumerable<T> source)
        {
            int i = 0;
            foreach (T tEl in source)
            {
                i ^= EqualityComparer<T>.Default.GetHashCode(tEl);
            }
            return i;
        }

        /// <summary>
        /// True only when the instrument is non-null, its route is found and every order type
        /// listed is allowed; with no order types passed, finding the route is enough.
        /// </summary>
        public static bool IsRouteAllowingOrderTypes(IInstrument i, params int[] orderTypes)
        {
            if (i == null)
            {
                return false;
            }
            // The route is looked up by the instrument's RouteName in its own data cache's route
            // cache; a route not found there counts as not allowed.
            Route route = i.DataCache.RouteCache.FindRouteByName(i.RouteName);
            if (route == null)
            {
                return false;
            }
            // The first order type the route rejects ends the check with false; the later ones are
            // not tested.
            foreach (int orderType in orderTypes)
            {
                if (!route.IsAllowableOrderType(orderType))
                {
                    return false;
                }
            }
            return true;
        }

        //This function checks whether the passed opening price is greater than Bid (passed BuySell is Buy)
        //This function checks whether the passed opening price is greater than Ask (passed BuySell is Sell)
        public static bool IsOpenPriceValid(Quote1Message msg, int buySell, double openPrice, Account a, IInstrument i)
        {
            // A missing quote fails the check. Only operations 10000 and 10001 read a reference
            // price; any other value leaves the reference at 0 and fails neither condition below,
            // so it returns true.
            if (msg == null) { return false; }
            
            double bidAsk = 0;

            //Get Bid or Ask 
            if (buySell == 10000)
            {
                // Operation 10000 is compared with the bid as BidSpread gives it for this account
                // and instrument, and 10001 with the ask from AskSpread.
                bidAsk = msg.BidSpread(a, i);
            }
            else if (buySell == 10001)
            {
                bidAsk = msg.AskSpread(a, i);
            }

            //Open Price should not be equal to Bid or Ask price
            if (((buySell == 10001) && (openPrice <= bidAsk)) ||
                 ((buySell == 10000) && (openPrice >= bidAsk)))
            {
                // Reached when a 10001 price is at or below the ask-side reference or a 10000
                // price is at or above the bid-side reference. Equality fails on both sides: for
                // 10000 with bid 1.2000, open 1.2000 gives false and open 1.1990 gives true.
                return false;
            }

            return true;
        }

        public static bool IsPriceValidForOrder(Position2 p)
        {
            // A position whose StopLossOrder is null is never valid. The quote used is the instrument's
            // last quote, and it may be null, which makes IsOpenPriceValid return false.
            if (p.StopLossOrder == null)
            {
                return false;
            }
            // The position's price is first put on the tick grid by GetRoundedPrice, and
            // p.Operation then selects the bid or ask side inside IsOpenPriceValid.
            return IsOpenPriceValid(p.Instrument.LastQuote, p.Operation, Utils.GetRoundedPrice(p), p.Account, p.Instrument);
        }

        //Round the Price value in type double
        public static double GetRoundedPrice(Position2 p)
        {

            // A null position gives NaN rather than throwing, so callers comparing the result must
            // allow for NaN.
            if (p == null) { return Double.NaN; }
            double openPriceD = p.Price; //Do not cast it as decimal, opening price could be big
            // The instrument rounds the stored price to its nearest point size; a price already on
            // the grid skips the adjustment below and comes back as stored.
            decimal rpPrice = p.Instrument.RoundPriceToNearestPointSize(p.Price);
            if ((decimal)p.Price != rpPrice)
            {
                decimal newPrice;
                // The grid value fell below the stored price. Operation 10000 moves one tick up
                // from it with CalculatePrice and the others keep it: with a 0.01 step, 1.234
                // rounds to 1.23, giving 1.24 for 10000 and 1.23 otherwise.
                if (rpPrice < (decimal)p.Price)
                {
                    newPrice = (p.Operation == 10000) ? p.Instrument.CalculatePrice((double)rpPrice, 1, false) : rpPrice;
                }
                else
                {
                    // The grid value rose above the stored price. Operation 10000 keeps it and the
                    // others move one tick down: 1.236 rounds to 1.24, giving 1.24 for 10000 and
                    // 1.23 otherwise, so with a one-tick step 10000 ends at or above the stored
                    // price and the rest at or below it.
                    newPrice = (p.Operation == 10000) ? rpPrice : p.Instrument.CalculatePrice((double)rpPrice, -1, false);
                }
                openPriceD = (double)newPrice;
            }
            return openPriceD;
        }

        /// <summary>
        /// Splits a price string into three display parts: a leading part, a two-character part and
        /// an optional last character. The split depends on whether the count of digits after the
        /// separator is even or odd.
        /// </summary>
        public static string[] SplitPriceDigits(string value)
        {

            string[] separatedParts = new string[3];
            // The comma is used as the separator when present, otherwise the dot. With neither,
            // IndexOf returns -1, so the whole length counts: "1234" gives 4.
            int lenfractionalPart = value.Contains(",") ? value.Length - value.IndexOf(',') - 1 : value.Length - value.IndexOf('.') - 1;
            // Strings of three characters or fewer are not split: the whole value goes in the
            // first part and the other two stay empty.
            if (value.Length > 3)
            {
                // Even count: the last two characters form the second part, e.g. "1.2345" gives
                // "1.23", "45", "" and "1234" gives "12", "34", "".
                if (lenfractionalPart % 2 == 0)
                {
                    separatedParts[0] = value.Substring(0, value.Length - 2);
                    separatedParts[1] = value.Substring(value.Length - 2);
                    separatedParts[2] = "";
                }
                else
                {
                    // Odd count: the two characters before the last form the second part and the
                    // last character the third, e.g. "1.23456" gives "1.23", "45", "6".
                    separatedParts[0] = value.Substring(0, value.Length - 3);
                    separatedParts[1] = value.Substring(value.Length - 3, 2);
                    separatedParts[2] = value.Substring(value.Length - 1, 1);
                }
            }
            else
            {
                separatedParts[0] = value;
                separatedParts[1] = "";
                separatedParts[2] = "";
            }
            return separatedParts;

        }

        /// <summary>
        /// Reads the reference file and each translation file into sorted dictionaries, collects
        /// the reference keys each translation lacks, writes the reference back in sorted order,
        /// and writes each translation sorted, with its missing keys appended under a header
        /// together with their reference text.
        /// </summary>
        private static void MergeTranslationFiles(string referenceFile, string[] notSortedFilePaths, string pathToSaveNewReference, string[] sortedFilePaths)
        {
            SortedDictionary<string, string> DictOrign = new SortedDictionary<string, string>();
            SortedDictionary<string, string>[] AllDictTranslation = new SortedDictionary<string, string>[notSortedFilePaths.Length];
            SortedDictionary<string, string>[] NotTranslateddict;

            // A failure while reading any file prints the exception, waits for one console read
            // and returns before anything is written, so no output file changes.
            try
            {
                ReadTranslationFile(referenceFile, DictOrign);
                for (int number = 0; number < notSortedFilePaths.Length; number++)
                {
                    // Translation i keeps index i through every array here, so the missing-key
                    // list and the output path for a file share its index.
                    AllDictTranslation[number] = new SortedDictionary<string, string>();
                    ReadTranslationFile(notSortedFilePaths[number], AllDictTranslation[number]);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Console.Read();
                return;
            }
            // A key counts as missing only if the translation lacks it entirely; a key present
            // with an empty value counts as translated. The missing entry keeps the reference
            // value.
            NotTranslateddict = new SortedDictionary<string, string>[notSortedFilePaths.Length];
            for (int i = 0; i < NotTranslateddict.Length; i++)
            {
                NotTranslateddict[i] = new SortedDictionary<string, string>();
                foreach (KeyValuePair<string, string> pair in DictOrign)
                {
                    if (AllDictTranslation[i].ContainsKey(pair.Key) == false)
                    {
                        NotTranslateddict[i].Add(pair.Key, pair.Value);
                    }
                }
            }
            // The reference is written first, then translation i goes to sortedFilePaths[i], so
            // the two path arrays are paired by index. A write failure after some files have been
            // written leaves those files in their new form.
            try
            {
                WriteTranslationFile(pathToSaveNewReference, DictOrign);
                for (int i = 0; i < sortedFilePaths.Length; i++)
                {
                    WriteTranslationFile(sortedFilePaths[i], AllDictTranslation[i], NotTranslateddict[i]);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Console.Read();
            }
        }
        /// <summary>
        /// Builds the whole file text in memory and writes it with one File.WriteAllText, which
        /// replaces any existing file at that path.
        /// </summary>
        private static void WriteTranslationFile(string sortedFilePath, SortedDictionary<string, string> TranslationDict, SortedDictionary<string, string> notTranslate = null)
        {
            Dictionary<string, string> dictKey = new Dictionary<string, string>();
            StringBuilder text = new StringBuilder(string.Empty);
            // Maps the first dot-separated part of a key to a section caption. The match is
            // case-sensitive, so only keys starting "Branding." get the Branding caption.
            dictKey.Add("workspace", "Workspace");
            dictKey.Add("screen", "Screens");
            dictKey.Add("ribbon", "Ribbon");
            dictKey.Add("property", "Properties");
            dictKey.Add("builder", "Builder");
            dictKey.Add("chart", "Chart");
            dictKey.Add("reports", "Reports");
            dictKey.Add("general", "General");
            dictKey.Add("Branding", "Branding keys");
            dictKey.Add("notTranslate", "Not transleted keys");
            foreach (KeyValuePair<string, string> pair in TranslationDict)
            {
                string value = string.Empty;
                // A caption block is written before the first key, in the dictionary's sorted
                // order, whose first part is in the map; keys whose first part is not mapped get
                // no caption.
                if (dictKey.TryGetValue(pair.Key.Split('.')[0], out value))
                {

                    text.Append("//");
                    text.Append(Environment.NewLine);
                    text.Append("// ");
                    text.Append(value);
                    text.Append(Environment.NewLine);
                    text.Append("//");
                    text.Append(Environment.NewLine);
                    // Removing every map entry that starts with the matched part keeps each
                    // caption to one appearance, e.g. "// Chart" appears before "chart.a" only and
                    // not again before "chart.b".
                    foreach (KeyValuePair<string, string> item in dictKey.Where(p => p.Key.StartsWith(pair.Key.Split('.')[0])).ToList())
                    {
                        dictKey.Remove(item.Key);
                    }
                }
                // Each entry is written as key=value with the value as read, so a value holding
                // '=' is written back unchanged.
                text.Append(pair.Key);
                text.Append("=");
                text.Append(pair.Value);
                text.Append(Environment.NewLine);
            }
            // The missing-keys block, with its own caption, is added only when the list has
            // entries, so the reference file, written without one, never gets this block.
            if (notTranslate != null && notTranslate.Count > 0)
            {
                text.Append("//");
                text.Append(Environment.NewLine);
                text.Append("// ");
                text.Append(dictKey["notTranslate"]);
                text.Append(Environment.NewLine);
                text.Append("//");
                text.Append(Environment.NewLine);
                foreach (KeyValuePair<string, string> pair in notTranslate)
                {
                    text.Append(pair.Key);
                    text.Append("=");
                    text.Append(pair.Value);
                    text.Append(Environment.NewLine);
                }
            }
            File.WriteAllText(sortedFilePath, text.ToString());
        }
        /// <summary>
        /// Fills the given dictionary from a key=value file; entries already in the dictionary stay
        /// unless the file repeats their key.
        /// </summary>
        private static void ReadTranslationFile(string notSortedFilePaths, SortedDictionary<string, string> TranslationDicts)
        {
            char[] ch = new char[] { '=' };
            string line;
            System.IO.StreamReader file = new System.IO.StreamReader(notSortedFilePaths);
            while ((line = file.ReadLine()) != null)
            {
                // Lines that start with // after trimming, empty lines and lines without '=' are
                // skipped, so headers written by WriteTranslationFile are not read back as
                // entries.
                if (Regex.IsMatch(line.Trim(), @"^(//)") == false && line != string.Empty && line.Contains("="))
                {

                    // Splits at the first '=' only and trims both sides, so "a.b = x=y" stores key
                    // "a.b" with value "x=y"; a key repeated later in the file replaces the
                    // earlier value.
                    TranslationDicts[line.Split(ch, 2)[0].Trim()] = line.Split(ch, 2)[1].Trim();
                }
            }
            file.Close();
        }

        /// <summary>
        /// Reads true when either IsEnabled or OverrideEnabled is set, but the setter writes only
        /// OverrideEnabled, so setting false still reads true while IsEnabled is on.
        /// </summary>
        public static bool IsOverrideActive
        {
            get
            {
                if (IsEnabled || OverrideEnabled) return true;
                return false;
            }
            set
            {
                OverrideEnabled = value;
            }
        }

        public static bool IsEnabled
        {
            get { return isEnabledFlag; }
            set
            {
                isEnabledFlag = value;
                // Turning IsEnabled off also clears OverrideEnabled, so IsOverrideActive then
                // reads false; turning it on leaves OverrideEnabled as it was.
                if (!isEnabledFlag) IsOverrideActive = false;
            }
        }
        public static int ActiveLevel
        {
            get { return activeLevel; }
            set { activeLevel = value; }
        }

        public static bool IsUnlocked
        {
            get { return !IsLocked; }
        }

        /// <summary>
        /// Starts from the instrument's MinDelta; only an option symbol with all seven optional
        /// arguments given (none left at -1) gets a tick size derived from its premium.
        /// </summary>
        public static decimal GetMinimumTick(IInstrument instrument, double orderPrice = -1, int ExpMonth = -1, int ExpYear = -1, int ExpDay = -1, double StrikePrice = -1, int PutCall = -1)
        {
            decimal resultMinDelta = (decimal)instrument.MinDelta;

            //if we-re trying to set a price for an option order, then its pipsize may be determined on the base of the option premium
            if (instrument.isOptionSymbol() && orderPrice != -1 && ExpMonth != -1 && ExpYear != -1
                && ExpDay != -1 && StrikePrice != -1 && PutCall != -1)
            {
                // The premium is the order price unless the instrument has a last quote, in which
                // case that quote's Ask replaces it.
                double premium = orderPrice;

                Quote1Message PremiumQuote = instrument.LastQuote;
                if (PremiumQuote != null)//Try to find premium from the latest quote
                    premium = PremiumQuote.Ask;

                // PointSizeOption gives the tick size for that premium, so an option's step can
                // change with its price level.
                if (instrument is IInstrument)
                    resultMinDelta = (decimal)instrument.PointSizeOption(premium);
            }

            return resultMinDelta;
        }

        public static void GetPrecisionAndIncrement(IInstrument instrument, out int precision, out decimal increment, bool forOffset,
                                                double orderPrice = -1, int ExpMonth = -1, int ExpYear = -1, int ExpDay = -1, double StrikePrice = -1, int PutCall = -1,
                                                OffsetModeView? offsetModeView = null
                                                )
        {
            // With no mode passed, the static OffsetMode is used, so the result for offsets can
            // change when that field changes.
            offsetModeView = offsetModeView ?? OffsetMode;

            // A null instrument gives precision 0 and increment 0 instead of throwing.
            if (instrument == null)
            {
                precision = 0;
                increment = 0;
                return;
            }
            
            // Forex offsets not counted in points are shown in pips. The precision is how many
            // point sizes make one pip, as a power of ten.
            if (forOffset && instrument.isForexSymbol() && offsetModeView.Value != OffsetModeView.Points)
            {   // оффсет для форекс-символа, который фиксируется в пипсах
                if (instrument.PointSize != 0)
                {
                    // Example: PipsSize 0.0001 over PointSize 0.00001 is 10, and log10 of that
                    // rounds to 1, so precision 1 and increment 0.1; equal sizes give a ratio of
                    // 1, so precision 0 and increment 1.
                    precision = (int)Math.Round(Math.Log10((double)instrument.PipsSize / instrument.PointSize));
                }
                else
                {
                    precision = 0;
                }
                // Any nonzero precision gets an increment of 0.1, so a ratio of 100 (precision 2)
                // still steps by 0.1.
                increment = precision == 0 ? 1 : 0.1m;
            }
            else if (forOffset && offsetModeView.Value != OffsetModeView.Points)
            {   // оффсет для не форекс-символа в пипсах
                // Offsets for non-forex instruments not counted in points are whole pips: no
                // decimals, step 1.
                precision = 0;
                increment = 1;
            }
            else
            {
                // Prices, and offsets counted in points, use the instrument's own precision and
                // the tick from GetMinimumTick, which passes on the option arguments.
                precision = instrument.getPrecision();
                increment = GetMinimumTick(instrument, orderPrice, ExpMonth, ExpYear, ExpDay, StrikePrice, PutCall);
            }
        }

        /// <summary>
        /// Multiplies a tick count by one fixed pip size: the override when it is neither -1 nor 0,
        /// else the instrument's PipsSize. 5 ticks with 0.0001 gives 0.0005, and a null instrument
        /// returns the tick count unchanged.
        /// </summary>
        [Obsolete("Этот метод не поддерживает переменный тиксайз! Необходимо использовать метод IInstrument.CalculateOffset")]
        public static decimal TicksToAbsolute(IInstrument instrument, decimal ticksOffset, decimal optionsVariousPipsSize = (-1))
        {
            if (instrument == null)
            {
                return ticksOffset;
            }
            if ((optionsVariousPipsSize == (decimal)(-1)) || (optionsVariousPipsSize == 0))
            {
                optionsVariousPipsSize = instrument.PipsSize;
            }

            return ticksOffset * optionsVariousPipsSize;
        }

        /// <summary>
        /// Divides an absolute offset by one fixed pip size, the inverse of TicksToAbsolute: 0.0005
        /// with PipsSize 0.0001 gives 5. A null instrument returns the offset unchanged.
        /// </summary>
        [Obsolete("Этот метод не поддерживает переменный тиксайз! Необходимо использовать метод IInstrument.CalculateTicks")]
        public static decimal AbsoluteToTicks(IInstrument instrument, decimal absoluteOffset, decimal optionsVariousPipsSize = (-1))
        {
            if (instrument == null)
            {
                return absoluteOffset;
            }
            // A zero PipsSize returns 0 before the override is looked at, so even a nonzero
            // override gives 0 here.
            if (instrument.PipsSize == 0)
            {
                return 0.0m;
            }
            if ((optionsVariousPipsSize == (decimal)(-1)) || (optionsVariousPipsSize == 0))
            {
                optionsVariousPipsSize = instrument.PipsSize;
            }

            return absoluteOffset / optionsVariousPipsSize;
        }

        /// <summary>
        /// Turns a tick count into a price away from the current market: the account's
        /// spread-adjusted ask for operation 10000, the bid for every other operation, moved by the
        /// instrument's own tick-size rules.
        /// </summary>
        public static decimal OffsetPriceByTicks(IInstrument instrument, Account account, int operation, decimal numberOfTicks, bool ignoreFractionalTicks = false)
        {
            Quote1Message lastSessionQuote = instrument.GetLastQuote(QuoteValid.Valid); //исключим неактуальную котировку
            if (lastSessionQuote != null)
            {
                double price = operation == 10000 ? lastSessionQuote.AskSpread(account, instrument) : lastSessionQuote.BidSpread(account, instrument);

                // Operations other than 10001, including values outside the two, add the offset to
                // the price; 10001 subtracts an offset computed from the negated tick count.
                if (operation != 10001)	// спред плюс, если не продаём
                {
                    return (decimal)price + instrument.CalculateOffset(price, numberOfTicks, ignoreFractionalTicks);
                }
                else
                {
                    return (decimal)price - instrument.CalculateOffset(price, -numberOfTicks, ignoreFractionalTicks);
                }
            }

            // Without a valid quote the tick count itself comes back, not a price, so callers
            // cannot tell the two results apart by type.
            return numberOfTicks;
        }

        /// <summary>
        /// Moves the current spread-adjusted price by a fixed absolute amount instead of by ticks;
        /// no tick-size rule is applied to the offset.
        /// </summary>
        public static decimal OffsetPriceByAmount(IInstrument instrument, Account account, int operation, double offset)
        {
            Quote1Message lastSessionQuote = instrument.GetLastQuote(QuoteValid.Valid); //исключим неактуальную котировку
            if (lastSessionQuote != null)
            {
                // The reference price is put on the point grid first, so the result is grid price
                // plus or minus the raw offset.
                double price = (double)(double)instrument.RoundPriceToNearestPointSize(operation == 10000 ? lastSessionQuote.AskSpread(account, instrument) : lastSessionQuote.BidSpread(account, instrument));

                if (operation != 10001)
                {
                    // Example: grid price 1.25 and offset 0.1 give 1.35 for any operation other
                    // than 10001 and 1.15 for 10001.
                    return (decimal)price + (decimal)(double)offset;
                }
                else
                {
                    return (decimal)price - (decimal)(double)offset;
                }
            }

            // Without a valid quote the offset itself is returned in place of a price.
            return (decimal)offset;
        }

        /// <summary>
        /// Converts an absolute offset into ticks measured from the current spread-adjusted price,
        /// letting CaclulateTicks apply the instrument's tick-size rules from that price.
        /// </summary>
        public static decimal TicksFromAbsoluteOffset(IInstrument instrument, Account account, int operation, decimal absOffset, bool ignoreFractionalTicks = false)
        {
            Quote1Message lastSessionQuote = instrument.GetLastQuote(QuoteValid.Valid); //исключим неактуальную котировку
            if (lastSessionQuote != null)
            {
                double price = operation == 10000 ? lastSessionQuote.AskSpread(account, instrument) : lastSessionQuote.BidSpread(account, instrument);
                // The offset is negated for operation 10001, so the ticks are counted downward
                // from the reference price on that side.
                int sign = operation == 10001 ? -1 : 1;

                return instrument.CaclulateTicks(price, sign * absOffset, ignoreFractionalTicks);
            }

            // Without a valid quote it falls back to dividing by the fixed PointSize: 0.05 with a
            // 0.01 point size gives 5.
            return absOffset / (decimal)instrument.PointSize;
        }

        /// <summary>
        /// Counts the ticks between the current spread-adjusted price and a target price.
        /// </summary>
        public static decimal TicksFromTargetPrice(IInstrument instrument, Account account, int operation, double price)
        {
            Quote1Message lastSessionQuote = instrument.GetLastQuote(QuoteValid.Valid); //исключим неактуальную котировку
            if (lastSessionQuote != null)
            {
                double referencePrice = operation == 10000 ? lastSessionQuote.AskSpread(account, instrument) : lastSessionQuote.BidSpread(account, instrument);

                // The signed difference target minus reference goes to CaclulateTicks, so a target
                // below the reference gives a negative count: reference 1.20 and target 1.17 pass
                // -0.03.
                return instrument.CaclulateTicks(referencePrice, (decimal)price - (decimal)referencePrice, false);
            }
            else
            {
                // Without a valid quote the target price itself is returned, not a tick count.
                return (decimal)price;
            }
        }

        /// <summary>
        /// Converts a tick count into an absolute distance, but only when ignoreRule is true;
        /// otherwise the count is returned unchanged.
        /// </summary>
        public static decimal TicksFromRoundedOffset(IInstrument instrument, Account account, int operation, decimal numberOfTicks, bool ignoreRule = false, bool ignoreFractionalTicks = false)
        {
            if (!ignoreRule)
            {
                return numberOfTicks;
            }

            Quote1Message lastSessionQuote = instrument.GetLastQuote(QuoteValid.Valid); //исключим неактуальную котировку
            if (lastSessionQuote != null)
            {
                // The reference price is put on the point grid first, so the distance is measured
                // from a grid price.
                double price = (double)(double)instrument.RoundPriceToNearestPointSize(operation == 10000 ? lastSessionQuote.AskSpread(account, instrument) : lastSessionQuote.BidSpread(account, instrument));

                // смещение положительное для покупки и отрицательное для продажи
                int sign = operation == 10001 ? -1 : 1;

                // The price moved by the signed ticks through CalculatePrice, minus the start
                // price, taken as an absolute value, so buy and sell give a positive distance.
                return Math.Abs(instrument.CalculatePrice(price, numberOfTicks * sign, ignoreFractionalTicks) - (decimal)price);
            }

            // Without a valid quote it falls back to ticks times the fixed PointSize: 3 ticks at
            // 0.01 give 0.03.
            return numberOfTicks * (decimal)instrument.PointSize;
        }
        #endregion
    }
}
