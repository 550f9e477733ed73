/*
 * Starts the script agent process. Main configures the runtime and stops early if
 * AppState.ClientsKilled or StartupGuard.CanStart returns false. It then creates the AgentApp,
 * loads vendors and the data cache client, reads "/wd:" arguments, initializes the application and
 * runs the message loop on the AgentApp. InitializeApplication sets up, in order, the
 * SmartApplication singleton, the persistent stores, logging and proxy info, global exception
 * handlers, script managing, skin and fonts, and the doc server, and only then marks the agent as
 * started. Startup failures are logged through Utils.LogAppStartupException rather than rethrown.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Windows.Forms;
using TradeCommon.Utilities.Persistent;
using TalnoNor.Trading;
using com.TalnoNor.Trading;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.WorkSpaceManager;
using com.TalnoNor.Trading.UserControls.BasketTrading;
using com.TalnoNor.Trading.analytics;
using com.TalnoNor.Trading.datacache;
using TChannel;
using TTWorkSpace;
using TradeLogic;
using ScriptManaging;
using TalnoNor;

namespace EvoCodeScriptAgent
{
    public class AgentLauncher : ApplicationStartup
    {
        /// <summary> 
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Any exception up to and through Application.Run is logged here, so Main returns
            // normally.
            try
            {
                // WinForms requires this call before any window is created, which is why it comes
                // first.
                Application.SetCompatibleTextRenderingDefault(false);
                ConfigureRuntime();

                // Both early returns end the process before any AgentApp exists.
                if (!AppState.ClientsKilled())
                    return;

                if (!StartupGuard.CanStart())
                    return;

                AgentApp EvoCodeScriptAgentApp = new AgentApp();

                AppState.SetRunningIndicator();
                VendorServices.LoadVendors();
                new TradeLogic.DataCacheClient();

                Utils.IsApplicationRunning = true;
                Utils.colorIndicatorState = true;

                // Only arguments containing "/wd:" are parsed, one at a time, so a parse failure
                // in one is logged without stopping the others.
                if (args != null && args.Length > 0)
                    foreach (string arg in args)
                        if (arg != null && arg.Contains("/wd:"))
                        {
                            try
                            {
                                var pairs = Utils.ParseCommandLine(new[] { arg }); // "/wd:"

                                // The path is taken only when parsing yields exactly one pair
                                // whose key equals Utils.nwMB.WorkingDirectory.
                                if (pairs.Count == 1 && pairs[0].Key == Utils.nwMB.WorkingDirectory)
                                {
                                    var appPath = pairs[0].Value.Remove(pairs[0].Value.Length - 1) + "\\";
                                }
                            }
                            catch (Exception e)
                            {
                                Utils.LogAppStartupException(e, "scriptagent can't parse path to terminal client");
                            }
                        }

                // Initialization finishes before the message loop starts, so stores, handlers and
                // settings are in place before any message is processed.
                InitializeApplication(EvoCodeScriptAgentApp);

                // This blocks until the form closes or Application.Exit is called, which
                // NOTIFY_EVO_CODE_CLOSING in the message processor can do.
                Application.Run(EvoCodeScriptAgentApp);
            }
            catch (Exception e)
            {
                Utils.LogAppStartupException(e, "scriptagent startup failed");
            }
        }

        /// <summary>
        /// Failures from InitializeDebugHook never stop startup, because they are caught here.
        /// </summary>
        public static void ConfigureRuntime()
        {
            try
            {
                InitializeDebugHook(21, 2, true);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The SmartApplication singleton is registered and initialized before the stores, which
        /// are built from the settings paths.
        /// </summary>
        internal static void InitializeApplication(AgentApp evoCodeScriptAgentApp, EvoCodeScriptAgentSettings settings = null)
        {
            PersistentStoreUtils.CRYPT();
            PersistentStoreUtils.SetApplication(SmartApplication.GetInstance());
            SmartApplication.GetInstance().Initialize();

            try
            {
                // Any failure while building the stores is logged, and later steps can run with
                // some stores unset.
                PersistentStore.Store = new PersistentStoreXML(StoreSettings.AppConfigPath);
                PersistentStore.Manager = new PersistentStoreManager(AppEnvironment.AppPath);
                PersistentStore.CommonSettings = new PersistentStoreCommonSettings(StoreSettings.PersistentStoreCommonSettings);
                PersistentStore.ChartSettings = new PersistentStoreChartSettings(StoreSettings.PersistentStoreChartSettings);
                PersistentStore.HelpClientSettings = new PersistentStoreHelpClientSettings(StoreSettings.PersistentStoreHelpClientSettings);
                PersistentStore.TerminalClientSettings = new PersistentStoreTerminalClientSettings(StoreSettings.PersistentStoreTerminalClientSettings);
                PersistentStore.WorkSpaceManagerClientSettings = new PersistentStoreWorkSpaceManagerClientSettings(AppState.WorkSpaceManagerClientSettings);
                PersistentStore.OSLTradingClientSettings = new PersistentStoreOSLTradingClientSettings(StoreSettings.PersistentStoreOSLTradingClientSettings);
                WorkSpaceSettings.Manager = new WorkSpaceManagerXMLConfig(WorkSpaceDefaults.DataSource);
            }
            catch (Exception e)
            {
                Utils.LogAppStartupException(e, "scriptagent can't create persistent stores");
            }

            // AppState log output is routed to LogWriter.WriteLog.
            AppState.WriteLogValue = new Action<string>(LogWriter.WriteLog);
            // Proxy info is set twice, common first and chart second.
            PersistentStoreUtils.SetProxyInfo(PersistentStoreUtils.GetCommonProxyInfo());
            PersistentStoreUtils.SetProxyInfo(PersistentStoreUtils.GetChartProxyInfo());

            // Exceptions thrown before these handlers are registered reach the catch in Main
            // instead.
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            ScriptManagingAgent.OnStart();
            // The null argument is cast to SettingReadWriter to select that constructor overload.
            SettingsStorage.SettingsProvider.Instance = new SettingsStorage.SettingsProvider((SettingManager.SettingReadWriter)null);

            SkinManager.Initialize();
            Utils.SetFontSizeFromSettings();
            Utils.WebBrowserClass();

            // The skin font is read from the "properties" node and passed to the reader's
            // callback; the cast throws if the reader is not a SettingXMLReader, and Main's catch
            // then logs it.
            var pp = StoreHelper.SelectSingleNode("properties");

            var skinFont = SettingManager.SettingXMLReader.GetSkinFont(pp);

            ((SettingManager.SettingXMLReader)SettingManager.SettingReadWriter.GetSettingReader()).callBack(skinFont);
            Utils.LoadMapTypes();

            HelpClientManager.HelpClientManager.StartDocServer();

            // This flag is set only if every step above that lies outside the store try block
            // completed without throwing.
            evoCodeScriptAgentApp.IsScriptAgentStarted = true;
        }

        /// <summary>
        /// Creates the SmartApplication instance that the rest of startup reaches through
        /// SmartApplication.GetInstance.
        /// </summary>
        public override void StartBaseApplicationInstance(ApplicationStartupState clientApplicationStartupState)
        {
            new SmartApplication();
        }

        public override void StartTradePanelInstance(SmartApplication app)
        {
            new TalnoNorInstance(app);
        }

        /// <summary>
        /// Both global handlers forward to SettingReadWriter unchanged.
        /// </summary>
        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            SettingManager.SettingReadWriter.HandleUnhandledException(sender, e);
        }

        public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SettingManager.SettingReadWriter.HandleThreadException(sender, e);
        }
    }
}
