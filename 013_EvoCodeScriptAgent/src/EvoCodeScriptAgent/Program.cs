/*
 * Starts the script-agent process: after the static constructor's bootstrap, Main applies runtime
 * settings, runs two startup checks, creates the app object and terminal services, and reads a
 * "/wd:" working-directory argument. It then calls Initialize and enters the message loop with
 * Application.Run. Initialize sets up connections, reference-data loaders, exception handlers, the
 * code watcher and configuration properties, and marks the app as started as its last step. The
 * IScriptAgentStarter overrides create the terminal application and its trade panel. Any exception
 * raised during startup, including one from Initialize, ends in Main's catch.
 */
using EvoCodeScriptAgent;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Windows.Forms.VisualStyles;


namespace EvoCodeScriptAgent
{
    public partial class Program : com.TalnoNor.Trading.IScriptAgentStarter
    {
        /// <summary>
        /// A static constructor runs before Main's body, so Bootstrap.Initialize precedes every
        /// step below.
        /// </summary>
        static Program() { Bootstrap.Initialize(); }        
        [STAThread]
        static void Main(string[] args)
        {
            // Every startup failure is logged, and the process then exits without an error
            // dialog.
            try                                                     
            {
                // WinForms requires this call before the first window is created; otherwise it
                // throws InvalidOperationException.
                Application.SetCompatibleTextRenderingDefault(false);

                // ApplyRuntimeSettings discards its own exceptions, so a failure there does not
                // stop startup.
                ApplyRuntimeSettings();

                // If either check returns false, Main ends quietly before the app object is
                // created.
                if (!com.TalnoNor.Trading.ApplicationStarter.InitializeApplication()) return;
                if (!com.TalnoNor.Trading.StartupChecker.Check()) return;

                var evoCodeScriptAgentApp = new EvoCodeScriptAgentApp();

                com.TalnoNor.Trading.ApplicationStarter.InitializeTerminal();

                com.TalnoNor.Trading.VendorServices.LoadVendors();

                var dummy = new com.TalnoNor.Trading.GlobalSettings();

                Utils.IsScriptAgentMode = true;

                Utils.tempEvocodeReloader = true;

                string terminal_path = null;

                if (args != null && args.Length > 0)
                    foreach (var arg in args)
                    {
                        if (arg != null)
                        {
                            // Any argument containing "/wd:" anywhere is parsed on its own; when
                            // several match, the last one that parses sets terminal_path.
                            if (arg.Contains("/wd:"))
                            {
                                try
                                {
                                    var parametersToStartListener = Utils.parseCommandLineArgs(new string[] { arg });
                                    // ["/wd:" , path of current application]
                                    if (parametersToStartListener.Count == 1 && parametersToStartListener[0].Key == Utils.CommandLineKey.WorkingDirectory)
                                    {
                                        var path = parametersToStartListener[0].Value;
                                        // The last character of the value is replaced by a
                                        // backslash, so "D:\app/" becomes "D:\app\"; an empty
                                        // value makes Remove(-1) throw
                                        // ArgumentOutOfRangeException, which is logged here.
                                        terminal_path = path.Remove(path.Length - 1) + "\\";
                                    }
                                }
                                catch (Exception e)
                                {
                                    Utils.LogException(e, "scriptagent can't parse path to terminal client");
                                }
                            }
                        }
                    }

                // Initialize finishes before Application.Run, so isApplicationStarted is already
                // true when the message loop starts; Application.Run blocks until that loop ends.
                Program.Initialize(evoCodeScriptAgentApp);
                Application.Run(evoCodeScriptAgentApp);
            }                                                           
            catch (Exception e)
            {
                Utils.LogException(e, "scriptagent startup failed");
            }
        }
        internal static void Initialize(EvoCodeScriptAgentApp evoCodeScriptAgentApp, com.TalnoNor.Trading.EvoCodeScriptAgentSettings settings = null)
        {
            SharpConnect.ConnectionFactory.UseSyncConnectMethod();
            // The terminal application is set as the synchronous connection before its own
            // Initialize runs.
            SharpConnect.ConnectionFactory.SetSyncConnection(com.TalnoNor.Trading.TerminalApplication.I());
            com.TalnoNor.Trading.TerminalApplication.I().Initialize();

            // Any failure creating the reference-data loaders is logged, leaving whichever
            // loaders were set before it.
            try
            {
                com.TalnoNor.Trading.RefDataLoader.IDLoader = new com.TalnoNor.Trading.IDLoader(com.TalnoNor.Trading.ConnectionTypes.ExtIDLoader);
                com.TalnoNor.Trading.RefDataLoader.ListLoader = new com.TalnoNor.Trading.ListLoader(com.TalnoNor.Trading.ConnectionTypes.ExtListLoader);
                com.TalnoNor.Trading.RefDataLoader.FilterLoader = new com.TalnoNor.Trading.FilterLoader(com.TalnoNor.Trading.ConnectionTypes.ExtFilterLoader);
                com.TalnoNor.Trading.RefDataLoader.CalendarLoader = new com.TalnoNor.Trading.CalendarLoader(com.TalnoNor.Trading.ConnectionTypes.ExtCalendarLoader);
                com.TalnoNor.Trading.RefDataLoader.NewsResLoader = new com.TalnoNor.Trading.NewsResLoader(com.TalnoNor.Trading.ConnectionTypes.ExtNewsResLoader);
                com.TalnoNor.Trading.RefDataLoader.DCacheResLoader = new com.TalnoNor.Trading.DCacheResLoader(com.TalnoNor.Trading.ConnectionTypes.ExtDCacheResLoader);
                com.TalnoNor.Trading.RefDataLoader.RelatedValuesLoader = new com.TalnoNor.Trading.RelatedValuesLoader(com.TalnoNor.Trading.ConnectionTypes.ExtRelatedValuesLoader);
                com.TalnoNor.Trading.RefDataLoader.InfoBoardLoader = new com.TalnoNor.Trading.InfoBoardLoader(com.TalnoNor.Trading.ConnectionTypes.ExtInfoBoardLoader);
                com.TalnoNor.Trading.StateCategorySubscribers.DataCacheSubscribers = new com.TalnoNor.Trading.DataCacheSubscribers(com.TalnoNor.Trading.ConnectionTypes.CacheDataLoader);
            }
            catch (Exception e)
            {
                Utils.LogException(e, "scriptagent can't create reference data loaders");
            }
            // This delegate is assigned outside the try, so it is set even when creating a loader
            // fails.
            com.TalnoNor.Trading.ApplicationStarter.LoadApplicationSettingsAction = new Action<string>(ApplicationControls.ApplicationStarterServices.LoadApplicationSettings);


            // The synchronous and asynchronous connections are registered only after the loaders
            // have been created.
            SharpConnect.ConnectionFactory.AddConnection(SharpConnect.ConnectionFactory.GetSyncConnection());
            SharpConnect.ConnectionFactory.AddConnection(SharpConnect.ConnectionFactory.GetAsyncConnection());

            // These handlers are attached only here, so exceptions thrown earlier in Initialize go
            // to Main's catch instead.
            Application.ThreadException += HandleThreadException;
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;

            // The watcher started here is the one that STOP_BACKTESTING stops in the message
            // processor.
            EvoCodeWatcher.EvoCodeWatcher.Start();
            TradeLogic.UsersProvider.Instance = new TradeLogic.UsersProvider((com.TalnoNor.Trading.util.Utils.AppServices)null);
            com.TalnoNor.Trading.TerminalInitializer.Initialize();
            com.TalnoNor.Trading.util.Utils.InitializeEnvironment();
            com.TalnoNor.Trading.util.Utils.InitializePaths();
            // The "properties" configuration node is turned into parameters and passed to the
            // properties receiver; the cast throws InvalidCastException if the receiver is not a
            // PropertiesConverter.
            var mainNode = SharpConnect.ConfigReader.GetNode("properties");

            var properties = com.TalnoNor.Trading.util.Utils.PropertiesConverter.ConvertNodeToParameters(mainNode);
            ((com.TalnoNor.Trading.util.Utils.PropertiesConverter)com.TalnoNor.Trading.util.Utils.AppServices.GetPropertiesReceiver()).callBack(properties);
            com.TalnoNor.Trading.util.Utils.CompleteInitialization();
            TradeControlsBase.Django.Start();
            // This flag is set last, so it stays false when any earlier step in Initialize throws.
            evoCodeScriptAgentApp.isApplicationStarted = true;




        }
        /// <summary>
        /// Constructs a new TerminalApplication without keeping a reference to it; the app argument
        /// is not read.
        /// </summary>
        public override void StartBaseApplicationInstance(com.TalnoNor.Trading.IApplication app)
        {
            new com.TalnoNor.Trading.TerminalApplication();
        }
        public override void StartTradePanelInstance(com.TalnoNor.Trading.TerminalApplication app)
        {
            // The trade panel is a MasterForm built around the given terminal application.
            new ApplicationControls.MasterForm(app);
        }
        public static void ApplyRuntimeSettings()
        {
            try
            {
                // ConfigureRuntime is called with fixed arguments, and any exception it throws is
                // discarded.
                ConfigureRuntime(0x15, 0x2, true);
            }
            catch { }
        }
       
        public static void HandleUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            // Attached to AppDomain.UnhandledException in Initialize, and hands the event to the
            // shared application services.
            com.TalnoNor.Trading.util.Utils.AppServices.UnhandledException(sender, e);
        }
        #region catching drational exception
        public static void HandleThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // Attached to Application.ThreadException in Initialize, so exceptions on the WinForms
            // UI thread are passed to the shared application services.
            com.TalnoNor.Trading.util.Utils.AppServices.UnhandledThreadException(sender, e);
        }
        #endregion
    }
}
