/*
 * Sets up the trading application's runtime: a TradeApplication registers itself as the global
 * instance, and Initialize builds the trading data manager, a new session and the gateway
 * connection list, while module folders load on a background thread. Events run both ways: the
 * data manager asks this class for quote subscriptions, history and connection endpoints, which it
 * resolves by vendor name in the connection list, and connection events push messages, vendor data
 * and active-connection changes into the data manager and are re-raised as ConnectionChanged and
 * RulesChanged. Initialize must run before any connection event fires, since several handlers use
 * TradeManager without a null check. Dispose closes connections, saves strategies, then disposes
 * the manager.
 */
using System;
using System.Xml;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;

using Runtime;
using HistoryProvider = Charting3;

namespace TradeHistory
{
    using Gateway = Connections;

    public class TradeApplication
    {
        #region Variables, Properties, Events

        /// <summary>
        /// Backing store for the process-wide application. The constructor sets it, so the most
        /// recently built non-tester application, or the first tester, is the one other code sees.
        /// </summary>
        private static TradeApplication instance = null;
        public static TradeApplication Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        public static string ConfigDirectory;

        private string dataPath;
        /// <summary>
        /// Every assignment also hands the new path to Charting.AppConfig.EnsureDirectory, so
        /// setting it has a side effect beyond storing the string.
        /// </summary>
        public string DataPath
        {
            get { return dataPath; }
            set
            {
                dataPath = value;
                Charting.AppConfig.EnsureDirectory(dataPath);
            }
        }

        private static TesterConfigurator tradePanel = null;
        public static TesterConfigurator TradePanel
        {
            get { return tradePanel; }
            set { tradePanel = value; }
        }

        /// <summary>
        /// Subclasses override this to read a different settings file; CodeTradeApplication returns
        /// "CodeConfig.ini".
        /// </summary>
        public virtual string ConfigFileName
        {
            get { return "program.ini"; }
        }

        /// <summary>
        /// A TesterConfigurator only claims Instance and SettingsInfo when no instance exists yet,
        /// so a tester built after the main application does not replace it. It also gets its own
        /// connection list at once and becomes TradePanel. Any other object overwrites Instance and
        /// SettingsInfo unconditionally.
        /// </summary>
        public TradeApplication()
        {
            var app = this as TradeHistory.TesterConfigurator;
            if (app != null)
            {
                if (Instance == null)
                {
                    Instance = this;
                    Charting.AppConfig.SettingsInfo = this;
                }

                Connections = new Gateway.ConnectionList();
                TradePanel = app;
            }
            else
            {
                Charting.AppConfig.SettingsInfo = this;
                Instance = this;
            }
        }

        // Data
        private ClientSettings session = null;
        public ClientSettings Session
        {
            get { return session; }
            private set { session = value; }
        }

        /// <summary>
        /// Stays null until Initialize runs; Initialize and Reinitialize replace it with a new
        /// manager each time.
        /// </summary>
        public TradingDataManager TradeManager;

        //
        public void Initialize()
        {
            // init quote provider
            TradeManager = new TradingDataManager(!(this is TradeHistory.TesterConfigurator));
            // These subscriptions let the data manager pull quotes, history, endpoints and account
            // updates through this class, so they are made before connections load and can start
            // raising requests.
            TradeManager.VendorSubscribed += OnSubscribeQuote;
            TradeManager.VendorSubscribeRequested += OnUnsubscribeQuote;

            TradeManager.HistoryRequested += Data_HistoryRequested;
            TradeManager.InstrumentRequested += FindConnectionEndpoint;
            TradeManager.AccountsUpdated += subscripions_QuotesReceived;

            // Create Data
            Session = new ClientSettings();
            // Only a non-tester application publishes its manager as the active session; a tester
            // keeps its manager private.
            if (!(this is TradeHistory.TesterConfigurator))
            {
                Charting.ActiveTradeManager.CurrentSession = TradeManager;
            }

            // Folder loading runs concurrently with the remaining steps. It relies on TradeManager
            // already being assigned above, so this call cannot move before the manager is
            // created.
            ThreadRunner.StartBackground(LoadScriptFolders);

            // init gateway interfaces
            LoadConnections(Charting.SettingsXmlStore.GetNode("connectionList"));

            // The log path below is built by plain concatenation, so the folder string needs a
            // trailing separator: a history folder of "C:\Data\" gives "C:\Data\Events.log", while
            // "C:\Data" would give "C:\DataEvents.log".
            DataPath = Charting.AppConfig.HistoryFolder;

            // Log system events
            TradeManager.ReportLog.Import(dataPath + "Events.log");
        }

        /// <summary>
        /// Builds a new ConnectionList on every call and wires its seven events before any
        /// connections are loaded, so events raised while loading already reach the handlers. The
        /// XML node is applied only when it exists and Utils.IsScaled is false. Any exception from
        /// applying it is swallowed, and the list stays wired.
        /// </summary>
        public void LoadConnections(XmlNode nodeConnections)
        {
            Connections = new Gateway.ConnectionList();
            Connections.MessageRouted += pro_MessageReceived;
            Connections.MessageReceived += conn_MessageReceived;
            Connections.ConnectionSelecting += pro_FatalError;
            Connections.ActiveConnectionChanging += pro_StatusUpdated;
            Connections.RulesRequested += GetRules;
            Connections.StateChanged += pro_SignalSet;
            Connections.DataChanged += pro_RulesUpdated;
            try
            {
                if (nodeConnections != null && !com.TalnoNor.Trading.util.Utils.IsScaled)
                {
                    Connections.ConnectionsNode = nodeConnections;
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs on the background thread started by Initialize. Normally it scans seven script and
        /// knowledge-base folders. When Utils.IsScaled is set, only the indicator, user indicator
        /// and knowledge-base folders are scanned. Both sets are searched for *.pcm and *.dll
        /// files.
        /// </summary>
        private void LoadScriptFolders(object obj)
        {
            String[] patterns = new String[] { Charting.AppConfig.IndicatorsFolder,
                                           Charting.AppConfig.StrategiesFolder,
                                           Charting.AppConfig.CustomColumnsFolder,
                                           Charting.AppConfig.MyScriptsIndicatorsFolder,
                                           Charting.AppConfig.MyScriptsStrategiesFolder,
                                           Charting.AppConfig.MyScriptsCustomColumnsFolder,
                                           Charting.AppConfig.KnowledgeBaseFolder
                                         };

            if (com.TalnoNor.Trading.util.Utils.IsScaled)
            {
                patterns = new String[] { Charting.AppConfig.IndicatorsFolder,
                                           Charting.AppConfig.MyScriptsIndicatorsFolder,
                                           Charting.AppConfig.KnowledgeBaseFolder
                                         };
            }

            TradeManager.ModuleStore.LoadDirectories(patterns, new String[] { "*.pcm", "*.dll" }, true, null, null);

            try
            {
                // Failure to prepare the macros project folder is ignored, so module loading above
                // counts as done even if this step throws.
                Charting.AppConfig.EnsureDirectory(Charting.AppConfig.GetProjectFolder(Runtime.Shared.ProjectType.Macros));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hashtable messages are applied to the data cache named after the sending connection;
        /// messages from other sender types, or those arriving before Initialize, are dropped.
        /// </summary>
        private void conn_MessageReceived(object sender, Hashtable message)
        {
            var conn = sender as Gateway.VendorConnection;
            if (conn != null && this.TradeManager != null)
            {
                this.TradeManager.GetDataCache(conn.Name).ApplyHashtableSettings(message);
            }
        }

        //
        public void Reinitialize()
        {
            Initialize();
        }

        /// <summary>
        /// Each entry is cast to Account, and null entries are skipped through ?. An exception,
        /// including a failed cast, ends the loop silently, so accounts after the failing one are
        /// not updated.
        /// </summary>
        private void subscripions_QuotesReceived(DataCache2 sender, object[] accounts)
        {
            try
            {
                foreach (object acc in accounts)
                    ((com.TalnoNor.Trading.cache.Account)acc)?.OnUpdate();
            }
            catch { }
        }

        /// <summary>
        /// The accessors combine or remove the delegate without a lock. Each attempt swaps in the
        /// new delegate only if the field still holds the value read; if another thread changed it
        /// in between, CompareExchange returns that newer value and the loop retries with it.
        /// </summary>
        public event System.EventHandler ConnectionChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler current = this.connectionChanged;
                do
                {
                    handler2 = current;
                    EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler>(ref this.connectionChanged, value2, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler current = this.connectionChanged;
                do
                {
                    handler2 = current;
                    EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler>(ref this.connectionChanged, value2, handler2);
                }
                while (current != handler2);
            }
        }

        private EventHandler connectionChanged;

        /// <summary>
        /// Raised by the connection list's DataChanged event and forwarded unchanged to
        /// ConnectionChanged subscribers. The cast throws if the sender is not a VendorConnection.
        /// </summary>
        private void pro_RulesUpdated(object sender, EventArgs e)
        {
            var provider = (Gateway.VendorConnection)sender;

            if (this.connectionChanged != null)
            {
                this.connectionChanged(sender, e);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as ConnectionChanged, on its own field.
        /// </summary>
        public event System.EventHandler RulesChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler current = this.rulesChanged;
                do
                {
                    handler2 = current;
                    EventHandler value2 = (EventHandler)Delegate.Combine(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler>(ref this.rulesChanged, value2, handler2);
                }
                while (current != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler current = this.rulesChanged;
                do
                {
                    handler2 = current;
                    EventHandler value2 = (EventHandler)Delegate.Remove(handler2, value);
                    current = Interlocked.CompareExchange<EventHandler>(ref this.rulesChanged, value2, handler2);
                }
                while (current != handler2);
            }
        }

        private EventHandler rulesChanged = null;

        /// <summary>
        /// Raised by StateChanged. The vendor's properties are copied into the data manager first,
        /// so RulesChanged subscribers see the updated vendor data when they are notified.
        /// </summary>
        private void pro_SignalSet(object sender, EventArgs e)
        {
            var provider = (Gateway.VendorConnection)sender;
            this.TradeManager.UpdateVendorData(provider.Name, DataCache2.GetVendorProperties(provider.VendorConnectionObject));

            if (this.rulesChanged != null)
            {
                this.rulesChanged(sender, e);
            }
        }

        /// <summary>
        /// Gives the connection list the rules kept in the data cache of the same name, or null
        /// when the manager has no cache for that connection.
        /// </summary>
        private com.TalnoNor.Trading.cache.Rules GetRules(Gateway.VendorConnection sender)
        {
            var connection = this.TradeManager.GetDataCache(sender.Name);

            if (connection == null)
                return null;

            return connection.Rules;
        }

        /// <summary>
        /// Also serves the data manager's InstrumentRequested event. It returns null both for an
        /// unknown name and, when the connection's endpoint object is null, for a known name.
        /// </summary>
        public Gateway.ConnectionEndpoint FindConnectionEndpoint(string name)
        {
            Gateway.VendorConnection p = this.Connections[name];
            if (p == null)
            {
                return null;
            }
            return p.VendorConnectionObject;
        }

        /// <summary>
        /// Raised on ActiveConnectionChanging; the manager is handed the whole current active list
        /// rather than just the change.
        /// </summary>
        private void pro_StatusUpdated(object sender, EventArgs e)
        {
            this.TradeManager.ApplyActiveConnections(this.Connections.activeConnections);
        }

        /// <summary>
        /// Raised on ConnectionSelecting. The connection's name is added as a vendor before the
        /// active list is reapplied.
        /// </summary>
        private void pro_FatalError(Gateway.VendorConnection conn)
        {
            this.TradeManager.AddVendor(conn.Name);
            this.TradeManager.ApplyActiveConnections(this.Connections.activeConnections);
        }

        /// <summary>
        /// Order matters: connections close first, then FlushLog saves strategies while
        /// TradeManager is still alive, and only then is the manager disposed. IsRefreshing is set
        /// before any of this.
        /// </summary>
        public virtual void Dispose()
        {
            com.TalnoNor.Trading.util.Utils.IsRefreshing = true;
            this.Connections.Dispose();
            this.FlushLog();
            this.TradeManager.Dispose();
        }

        /// <summary>
        /// Does nothing before Initialize or in offline mode, so it is safe to call from Dispose in
        /// both cases.
        /// </summary>
        public void FlushLog()
        {
            if (this.TradeManager == null || this.TradeManager.IsOfflineMode)
                return;

            this.TradeManager.SaveStrategies();
        }

        private void pro_MessageReceived(string name, com.TalnoNor.Trading.message.Message msg)
        {
            this.TradeManager.RouteMessage(name, msg);
        }

        /// <summary>
        /// The endpoint is cast through object to VendorConnection2, which throws if the endpoint
        /// has another type. When no connection or endpoint exists, data is left as the caller
        /// passed it.
        /// </summary>
        protected virtual void Data_HistoryRequested(App.Alerts.QuoteController quoteController, ref List<HistoryProvider.BaseInterval> data, HistoryProvider.HistoryRequest historyParams)
        {
            var conn = this.Connections[quoteController.VendorName];
            var provider = conn != null ? (Gateway.VendorConnection2)(object)conn.VendorConnectionObject : null;
            if (provider != null)
            {
                data = provider.GetHistory(historyParams);
            }
        }

        /// <summary>
        /// Every null-conditional step means an unknown vendor name, or a connection with no
        /// Connection object, is silently ignored.
        /// </summary>
        protected virtual void OnUnsubscribeQuote(App.Alerts.QuoteController sender, App.Messages.SubscriptionList subscribeVendorMessage)
        {
            this.Connections[sender.VendorName]?.Connection?.UnSubscribeQuote(subscribeVendorMessage);
        }

        protected virtual void OnSubscribeQuote(App.Alerts.QuoteController sender, App.Messages.SubscriptionList subscribeVendorMessage)
        {
            this.Connections[sender.VendorName]?.Connection?.SubscribeQuote(subscribeVendorMessage);
        }

        public Gateway.ConnectionList Connections
        {
            get { return this.connections; }
            private set { this.connections = value; }
        }

        /// <summary>
        /// The result is the first active connection, not the first entry of the whole list.
        /// </summary>
        public Gateway.VendorConnection FirstConnection
        {
            // Returns null when there is no list or no active connection yet.
            get => (this.Connections == null || this.Connections.Count <= 0 || this.Connections.activeConnections.Count <= 0)
                         ? null
                         : this.Connections.activeConnections[0];
        }

        private Gateway.ConnectionList connections = null;

        public static TerminalConfig ProfileStore
        {
            get { return profileStore; }
            private set { profileStore = value; }
        }

        /// <summary>
        /// Reloads the profile from the application folder each call and reports whether the load
        /// returned a config.
        /// </summary>
        public static bool LoadProfile()
        {
            ProfileStore = TerminalConfig.Load(Charting.AppConfig.ApplicationFolder, true);
            return ProfileStore != null;
        }

        private static TerminalConfig profileStore = null;

        /// <summary>
        /// The base version passes the description through unchanged; subclasses may override it to
        /// adjust instruments.
        /// </summary>
        /// <summary>
        /// Moves settings files of an earlier version to where this version reads them. The
        /// terminal keeps its files where they were; the code application moves its config.
        /// </summary>
        public virtual void CheckTransferSettings()
        {
        }

        public virtual LorbeVik.Cache.Instruments.InstrumentDescription TransformInstrument(LorbeVik.Cache.Instruments.InstrumentDescription insDescription)
        {
            return insDescription;
        }
        #endregion
    }

    /// <summary>
    /// Reads CodeConfig.ini and, when settings are checked, migrates the code application's config
    /// through Charting.AppConfig.MigrateCodeConfig; all other behaviour is inherited.
    /// </summary>
    public class CodeTradeApplication : TradeApplication
    {
        public override string ConfigFileName
        {
            get { return "CodeConfig.ini"; }
        }

        public override void CheckTransferSettings()
        {
            Charting.AppConfig.MigrateCodeConfig();
        }
    }

    /// <summary>
    /// Deriving from MarshalByRefObject lets a host in another application domain be used through a
    /// proxy. Subclasses start either the base application or a trade panel for an existing
    /// application.
    /// </summary>
    public abstract class ApplicationHost : MarshalByRefObject
    {
        public abstract void StartBaseApplicationInstance(ISymbolFinder h);

        public abstract void StartTradePanelInstance(TradeApplication app);

        /// <summary>
        /// Sets the minimum worker and I/O completion threads of the thread pool that the host
        /// starts with. With raiseOnly a minimum the pool already exceeds is kept.
        /// </summary>
        protected static void ApplyRuntimeSettings(int minWorkerThreads, int minIoThreads, bool raiseOnly)
        {
            // Example: if the pool's current worker minimum is 8 and 4 is requested, raiseOnly
            // keeps 8, while without it the minimum drops to 4. The I/O minimum is handled the
            // same way.
            ThreadPool.GetMinThreads(out int workers, out int ioThreads);
            if (raiseOnly)
            {
                minWorkerThreads = Math.Max(workers, minWorkerThreads);
                minIoThreads = Math.Max(ioThreads, minIoThreads);
            }
            ThreadPool.SetMinThreads(minWorkerThreads, minIoThreads);
        }

        /// <summary>
        /// The skin's set-up: the theme manager reads its images, cursors, icons, texts, cultures, help topics,
        /// resource streams and the imported themes (their names and colour files) through these.
        /// </summary>
        protected static void InitializeSkin()
        {
            App.Runtime.ThemeManager.Colors = new App.Runtime.BitmapLoader(Charting.Localization2.GetBitmap);
            App.Runtime.ThemeManager.CursorSource = new App.Runtime.CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            App.Runtime.ThemeManager.Buttons = new App.Runtime.IconLoader(Charting.Localization2.GetIcon);
            App.Runtime.ThemeManager.Lookup = new App.Runtime.StringLoader(Charting.Localization2.Translate);
            App.Runtime.ThemeManager.Grids = new App.Runtime.CultureProvider(Charting.Localization2.GetCulture);
            App.Runtime.ThemeManager.Menus = new App.Runtime.ResourceExistsCheck(Localization.Localizer.IsHidden);
            // Form.ActiveForm is read when a help topic is opened, not when the skin is set up, so
            // the owner is whichever form is active then and may be null.
            App.Runtime.ThemeManager.Toolbars = new App.Runtime.ResourceNameAction(topic => ControlLayout.UiHelper.OpenHelpTopic(System.Windows.Forms.Form.ActiveForm, topic));
            App.Runtime.ThemeManager.StatusBars = new App.Runtime.StreamLoader(Charting.Localization2.GetResourceStream);
            App.Runtime.ThemeManager.ThemeNameProvider = new App.Runtime.ThemeColorMapProvider(Charting.ThemeLoader.ListThemes);
            App.Runtime.ThemeManager.Images = new App.Runtime.XmlThemeLoader(Charting.ThemeLoader.LoadThemeXml);
        }
    }
}
