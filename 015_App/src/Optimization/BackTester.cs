/*
 * Runs back-tests and optimization passes of a script against historical data over a dedicated
 * tester connection. ConnectTester must succeed first, because it fills the tester caches that
 * later steps read. A run enters through one of the RunTest overloads. These create the script
 * process and load the histories into a CashItemWindow through LoadTestData, LoadHistories and
 * LoadHistory, then hand off to RunTest(bool). That method binds the strategy to tester-route
 * series, seeds the tester cache with instruments and assets, and sends settings and a data
 * request to the vendor; StartTestRun then replays the quotes through RunQuoteEmulator and
 * FinalizeTestRun closes the run. Fields such as currentProcess, testData, sourceCache and
 * testerCache carry state along that path and are cleared by ResetProgress, StopTest and Dispose,
 * while lifecycle, progress and debugger stops are published through lock-free events.
 */
using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
using System;
using System.Xml;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Runtime.Script;
using Runtime.Shared;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Routes;
using LorbeVik.Cache.Instruments;
using App.Grid;
using App.Trading.Ui;
using AppPaths;
using BarData = Charting3;
using BrokerModels;
using BrokerResponses;
using DebugVisualization;
using ScriptHistory;
using Statistics;
using ScriptRuntime;
using Projects;
using Debugging;
using Scripting;
using Algorithms;
using Messages;
using TradingGateway;
using LargeData;
using Caching;
using Storage;
using ScriptModule = App.Scripting.ProjectModule;
using ProjectModule = App.Scripting.ProjectModule;
using CSharpModule = App.Scripting.CSharpModule;
using TesterHost = Builder.BuilderManager;
using StrategyItem = Builder.BackTestSettings;
using TradingStrategy = Indicators.CustomColumnFactory;
using ScriptInstance = Indicators.ScriptIndicator;
using ScriptProcess = ProjectModel.ErrorReporter;
using CashItem = Charting3.ChartHost;
using CashItemWindow = Statistics.CashItemWindow;
using QuoteCache = TradeHistory.QuoteCache;
using CacheManager = TradeHistory.TradingDataManager;
using IEmulatorHost = TradingGateway.IEmulatorAware;
using TradeServerEmulator = App.IxmevoHistory.EmulatorHandle;
using ExecutionMode = ProjectModel.WatchKind;
using TestConnection = Connections.VendorConnection;
using ConnectionState = Connections.ConnectionState;
using ConnectionModes = Connections.ConnectionModes;
using IVendor = Connections.TradeSession;
using IVendorChannel = Connections.ConnectionEndpoint;
using ServerConnection = Connections.ConnectionEndpoint;
using TestDataRequest = App.IxmevoHistory.Query;
using UpdateSettingsRequest = App.IxmevoHistory.VendorOptionsMessage;
using TestSettingsRequest = App.IxmevoHistory.ServerPropsMessage;
using ConnectMessage = App.IxmevoHistory.ConnectMessage;
using EmulationClock = App.IxmevoHistory.EmulationClock;
using StopTestingRequest = App.IxmevoHistory.StopTestingRequest;
using QuotePack = Charting.QuoteSnapshot;
using AssetMessage = App.Alerts.AssetTypeMessage;
using TradingSessionMessage = App.Alerts.SessionCalendarMessage;
using Position2 = OrderTypes.Position2;
using ProtectiveOrder = OrderTypes.ProtectiveOrder;
using TesterWorkspace = Charting.AppContext;
using LoadResult = ProjectModel.ConnectionMode;
using DocumentVariantTwo = BuilderPanels.BuilderBackTesterPanel;
using IMainChart = Charting.IChartHost;
using ScriptPhase = Indicators.ScriptPhase;
using BreakpointInfo = ProjectModel.CodeLocation;
using DataSnapshotProvider = ProjectModel.MethodLookupHandler;
using ProjectHost = App.Scripting.Solution;
using ScriptContext = ScriptEngine.ScriptContext;
using IChartIndicator = Indicators.IScriptItem;
using ProjectEventHandler = App.Scripting.NotifyEventHandler;
using ProjectEventArgs = App.Scripting.ModuleEventArgs;

namespace Optimization
{
    using Localization = global::Localization.Localizer;
    internal partial class BackTester : IDisposable, IBacktestQuoteState
    {
        private int totalIterations;
        /// <summary>
        /// Keyed run state. The constructor seeds "Next" with null, and StartTestRun removes
        /// "isUnderMarginCall" before each replay, so a margin-call entry from an earlier run is
        /// gone when the next one starts.
        /// </summary>
        private Hashtable state;
        /// <summary>
        /// Set true by RunTest(StrategyItem, ScriptModule) just before the history is loaded, and
        /// set back to false when RunTest(bool) begins the run.
        /// </summary>
        public bool loadingHistory;
        private RuntimeValueEvaluator debugController;
        /// <summary>
        /// Set by RaiseTestStarted and cleared by FinishTest. While it is true, FindProjectModule
        /// matches only currentModule, and CompleteTest notifies OptimizationStopping subscribers.
        /// </summary>
        private bool isTestRunning;
        private EventHandler TestStarted;
        private EventHandler LoadingHistoryStarted;
        private EventHandler LoadingHistoryEnded;
        private EventHandler TestFinished;
        private DateTime startTime;
        /// <summary>
        /// Quote count returned by the data request of an interactive run; UpdateProgress divides
        /// processed quotes by it to get the percentage.
        /// </summary>
        private int totalQuotes;
        /// <summary>
        /// Quotes the emulator passed over because they fell outside the session window.
        /// RunQuoteEmulator increments it through AnotherSessionQuotes, StartTestRun zeroes it, and
        /// UpdateProgress adds it to the processed count so skipped quotes still count toward
        /// progress.
        /// </summary>
        private int anotherSessionQuotes;
        private bool isOptimizing;
        /// <summary>
        /// Pause request. RunQuoteEmulator consumes it by clearing it and marking the strategy
        /// paused, and HandleDebugStep waits in 50 ms steps while it is set outside a debugging
        /// session.
        /// </summary>
        private bool testingPause;
        /// <summary>
        /// Request flags checked and cleared by the LastResult callback in StartTestRun after each
        /// replayed quote. notifyQuote asks for one QuoteProcessed notification;
        /// pendingProgressUpdate, below, asks for one progress refresh on the replay thread.
        /// </summary>
        public bool notifyQuote;
        public bool pendingProgressUpdate;
        /// <summary>
        /// Server time of the last message pump in ProcessUiEvents; StartTestRun resets it to the
        /// current time before each replay.
        /// </summary>
        private DateTime lastUiUpdate;
        /// <summary>
        /// Last truncated percentage from UpdateProgress; the constructor's -1 means nothing has
        /// been computed yet.
        /// </summary>
        private int lastPercent;
        /// <summary>
        /// Timestamp and processed-quote count of the previous UpdateProgress call. The
        /// quotes-per-second figure is computed over the interval between two calls.
        /// </summary>
        private long lastProgressTicks;
        private long lastProcessedQuotes;
        /// <summary>
        /// Latest Quote1 pack handed out by the replay. It goes to QuoteProcessed handlers and is
        /// set to null when the emulator reports an empty balance.
        /// </summary>
        private Quote1Message quote1Message;
        private const int QuoteWaitDelay = 100;
        /// <summary>
        /// Handshake for after-quote stepping: MarkQuoteProcessed sets it, and RunQuoteEmulator
        /// waits for it and then clears it before moving to the next quote.
        /// </summary>
        private bool currentQuoteProcessed;
        /// <summary>
        /// True only while FinalizeTestRun runs; its finally block resets it.
        /// </summary>
        public bool IsFinalizing;
        /// <summary>
        /// Last progress snapshot published by UpdateProgress or ResetProgress.
        /// </summary>
        public BackTestingProgressInfo ProgressInfo;
        private EventHandler EndDebugEvent;
        private const int DoEventsInterval = 2000;
        /// <summary>
        /// Set by RunTest(bool) from the process's project type. HandleDebugStep pumps Windows
        /// messages while stopped, or every 2 s otherwise, only when it is set.
        /// </summary>
        private bool isIndicator;
        /// <summary>
        /// Serializes HandleDebugStep, so only one script thread at a time can enter and hold a
        /// breakpoint.
        /// </summary>
        private object debugLock;
        private OptimizationEventHandler ExceptionEvent;
        private ItemEventHandler AddScriptEvent;
        private ItemEventHandler RemoveScriptEvent;
        /// <summary>
        /// Histories of the current run, with item 0 the main instrument as LoadTestData adds it
        /// first. FinishTest empties each item and then the list.
        /// </summary>
        private CashItemWindow testData;
        /// <summary>
        /// Latest message ShowMessage would have shown while Utils.IsSilentMode is on; each new
        /// message overwrites it.
        /// </summary>
        public string pendingMessage;
        private BacktestProgressHandler OnProgresInc;
        /// <summary>
        /// When true, RunTest(bool) keeps the tester data cache and the strategy's trading-status
        /// history between runs. FinishTest clears it.
        /// </summary>
        private bool isWalkForward;
        private long optimizationStartTicks;
        /// <summary>
        /// Sets up state that does not depend on a run: the debugger controller, whose return to
        /// StepMode.Begin stops the test, the optimizer, the run-state table and the solution's
        /// module notifications. appContext is the trade panel's context, used for every connection
        /// call. No connection is opened here, so ConnectTester has to be called before a test.
        /// </summary>
        internal BackTester(TesterHost builder)
        {
            attachedCharts = new List<CashItem>();
            lastPercent = -1;
            debugLock = new object();
            builderSettings = builder.BuilderSettings;
            appContext = TradeHistory.TradeApplication.TradePanel;
            debugController = new RuntimeValueEvaluator(this);
            debugController.StateChanged += new WorkerAction(OnDebuggerStateChanged);
            CreateOptimizer();
            state = new Hashtable();
            state["Next"] = null;
            ServerHost.ModuleAdded += new ProjectEventHandler(OnProjectOpened);
            ServerHost.ModuleRemoved += new ProjectEventHandler(OnProjectClosed);
        }
        /// <summary>
        /// Add and remove swap the delegate with Interlocked.CompareExchange and retry until no
        /// other thread changed it between the read and the write. Every event in this class uses
        /// the same lock-free pattern, so concurrent subscriptions are not lost.
        /// </summary>
        internal event EpochOptimizedHandler EpochOptimized
        {
            add
            {
                EpochOptimizedHandler a = OneEpochOptimize;
                EpochOptimizedHandler b;
                do
                {
                    b = a;
                    EpochOptimizedHandler c = (EpochOptimizedHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OneEpochOptimize, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                EpochOptimizedHandler a = OneEpochOptimize;
                EpochOptimizedHandler b;
                do
                {
                    b = a;
                    EpochOptimizedHandler c = (EpochOptimizedHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OneEpochOptimize, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        internal int TotalIterations
        {
            get
            {
                return totalIterations;
            }
        }
        /// <summary>
        /// Invokes EpochOptimized with currentItem and the given strategy; with no subscribers
        /// nothing happens.
        /// </summary>
        public void RaiseOneEpochOptimize(StrategyItem item, TradingStrategy strat)
        {
            if (OneEpochOptimize != null)
            {
                OneEpochOptimize(currentItem, strat);
            }
        }
        /// <summary>
        /// Handler for the debugger controller's StateChanged: once the step mode is back at
        /// StepMode.Begin, the test is stopped.
        /// </summary>
        private void OnDebuggerStateChanged()
        {
            if (debugController.DebuggingStep == StepMode.Begin)
            {
                StopTest();
            }
        }
        /// <summary>
        /// Tears down in order: connections, the script process, the debugger (after its handler is
        /// detached), module notifications and the optimizer, then the cache references and chart
        /// list. An exception ends the teardown at that step and is swallowed, so Dispose itself
        /// never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                DisconnectAll();
                appContext = null;
                DisposeDebugger();
                testConnection = null;
                if (debugController != null)
                {
                    debugController.StateChanged -= new WorkerAction(OnDebuggerStateChanged);
                    debugController.Dispose();
                    debugController = null;
                }
                if (ServerHost != null)
                {
                    ServerHost.ModuleAdded -= new ProjectEventHandler(OnProjectOpened);
                    ServerHost.ModuleRemoved -= new ProjectEventHandler(OnProjectClosed);
                }
                DisposeOptimizer();
                vendor = null;
                sourceCache = null;
                testerCache = null;
                attachedCharts.Clear();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Registers a new tester-route connection, then drops every active connection that is not
        /// connected and makes the tester connection active in tester mode. Example: active
        /// connections A (connected) and B (disconnected) become A plus the tester connection.
        /// </summary>
        internal TestConnection CreateTestConnection()
        {
            testConnection = TestConnection.Create(RouteNames.TESTER.ToString(), RouteNames.TESTER.ToString());
            appContext.Connections.AddConnection(testConnection);
            var t = new List<Connections.VendorConnection>();
            foreach (Connections.VendorConnection conn in appContext.Connections.ActiveConnections)
            {
                if (conn.GetState() != ConnectionState.CONNECTED)
                {
                    t.Add(conn);
                }
            }
            // Removal happens in a second pass so ActiveConnections is not changed while it is
            // being enumerated.
            foreach (Connections.VendorConnection conn in t)
            {
                appContext.Connections.ActiveConnections.Remove(conn);
            }
            appContext.Connections.ActiveConnections.Add(testConnection);
            testConnection.SetMode(ConnectionModes.Tester);
            return testConnection;
        }
        internal bool IsConnected
        {
            get
            {
                if (testConnection == null)
                {
                    return false;
                }
                return testConnection.GetState() == ConnectionState.CONNECTED;
            }
        }
        /// <summary>
        /// Makes sure the tester connection exists, is registered and is active, then forces a
        /// fresh connect: a connection already CONNECTED is disconnected so the switch in
        /// ConnectRoute reconnects it. On success it applies the builder's connection settings and
        /// fetches the tester route's quote cache (set Enabled = false) and data cache. Returns
        /// false when the switch fails; ConnectRoute has already shown the message.
        /// </summary>
        internal bool ConnectTester()
        {
            if (testConnection == null)
            {
                CreateTestConnection();
            }
            appContext.Connections.AddConnection(testConnection);
            if (!appContext.Connections.ActiveConnections.Contains(testConnection))
            {
                appContext.Connections.ActiveConnections.Add(testConnection);
            }
            if (testConnection.GetState() == ConnectionState.CONNECTED)
            {
                testConnection.Disconnect(null);
            }
            if (ConnectRoute(testConnection))
            {
                appContext.ApplyConnectionSettings(builderSettings.ConnectionSettings);
                testerQuoteCache = appContext.TradeManager.GetQuoteCache(RouteNames.TESTER.ToString());
                testerQuoteCache.Enabled = false;
                testerDataCache = appContext.TradeManager.GetDataCache(RouteNames.TESTER.ToString());
                return true;
            }
            return false;
        }
        /// <summary>
        /// Switches the active connection to conn by name and reads success from IsConnected, that
        /// is from testConnection's state. Any exception counts as failure, and failure shows the
        /// localized 'builder.needupdate' error.
        /// </summary>
        internal bool ConnectRoute(Connections.VendorConnection conn)
        {
            bool a;
            try
            {
                appContext.Connections.SwitchActiveConnection(conn.GetName(), false);
                a = this.IsConnected;
            }
            catch
            {
                a = false;
            }
            if (!a)
            {
                ShowMessage(Charting.Localization2.Translate("builder.needupdate"), PlacementInfo.ErrorCaption());
            }
            return a;
        }
        /// <summary>
        /// A second Dispose finds appContext already null, so this does nothing then.
        /// </summary>
        private void DisconnectAll()
        {
            if (appContext != null)
            {
                appContext.Connections.DisconnectAll();
            }
        }
        /// <summary>
        /// This and VendorChannel are two casts of the same vendor object, which GetTestSettings
        /// sets; both are null before that.
        /// </summary>
        internal IVendor TradeVendor
        {
            get
            {
                return (IVendor)(object)vendor;
            }
        }
        internal IVendorChannel VendorChannel
        {
            get
            {
                return (IVendorChannel)(object)vendor;
            }
        }
        /// <summary>
        /// The builder singleton's solution; FindProjectModule searches its module list and the
        /// constructor subscribes to its module events.
        /// </summary>
        internal ProjectHost ServerHost
        {
            get
            {
                return TesterHost.Instance.Solution;
            }
        }
        /// <summary>
        /// currentProcess seen as an indicator, or null. RunTest(bool) passes this to
        /// RaiseScriptAdded and then expects a strategy project type, so a strategy is expected to
        /// pass this cast too.
        /// </summary>
        internal ScriptInstance CurrentIndicator
        {
            get
            {
                return currentProcess as ScriptInstance;
            }
        }
        internal TradingStrategy CurrentTestStrategy
        {
            get
            {
                return currentProcess as TradingStrategy;
            }
        }
        internal RuntimeValueEvaluator DebugControllerAccess
        {
            get
            {
                return debugController;
            }
        }
        /// <summary>
        /// Attaches or detaches a handler on the debugger controller's StateChanged; once Dispose
        /// has cleared the controller, both do nothing.
        /// </summary>
        internal void SubscribeDebugState(WorkerAction handler, bool subscribe)
        {
            if (subscribe)
            {
                if (debugController != null)
                {
                    debugController.StateChanged += handler;
                }
            }
            else
            {
                if (debugController != null)
                {
                    debugController.StateChanged -= handler;
                }
            }
        }
        internal bool IsTestRunning
        {
            get
            {
                return isTestRunning;
            }
        }
        /// <summary>
        /// Raised by RaiseTestStarted, which sets isTestRunning first so handlers already see the
        /// run as started.
        /// </summary>
        internal event EventHandler TestStartedEvent
        {
            add
            {
                EventHandler a = TestStarted;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref TestStarted, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                EventHandler a = TestStarted;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref TestStarted, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        private void RaiseTestStarted()
        {
            isTestRunning = true;
            if (TestStarted != null)
            {
                TestStarted(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raised before the history loads, only for single tests whose strategy does not update
        /// immediately.
        /// </summary>
        internal event EventHandler LoadingHistoryBegun
        {
            add
            {
                EventHandler a = LoadingHistoryStarted;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref LoadingHistoryStarted, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                EventHandler a = LoadingHistoryStarted;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref LoadingHistoryStarted, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        private void RaiseLoadingHistoryStarted()
        {
            if (LoadingHistoryStarted != null)
            {
                LoadingHistoryStarted(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raised only when history loading is cut short by a ThreadAbortException, under the same
        /// conditions as LoadingHistoryBegun.
        /// </summary>
        internal event EventHandler LoadingHistoryFinished
        {
            add
            {
                EventHandler a = LoadingHistoryEnded;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref LoadingHistoryEnded, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                EventHandler a = LoadingHistoryEnded;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref LoadingHistoryEnded, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        private void RaiseLoadingHistoryEnded()
        {
            if (LoadingHistoryEnded != null)
            {
                LoadingHistoryEnded(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Its handlers are passed into LoadTestData, and LoadHistory calls them with an empty
        /// string before each history request.
        /// </summary>
        public event LoadingProgressHandler LoadingHistoryProgressed
        {
            add
            {
                LoadingProgressHandler a = LoadingHistoryProgress;
                LoadingProgressHandler b;
                do
                {
                    b = a;
                    LoadingProgressHandler c = (LoadingProgressHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref LoadingHistoryProgress, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                LoadingProgressHandler a = LoadingHistoryProgress;
                LoadingProgressHandler b;
                do
                {
                    b = a;
                    LoadingProgressHandler c = (LoadingProgressHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref LoadingHistoryProgress, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Raised by FinishTest and again at the end of FinalizeTestRun, so one interactive
        /// strategy run can raise it twice and handlers should tolerate repeats.
        /// </summary>
        internal event EventHandler TestFinishedEvent
        {
            add
            {
                EventHandler a = TestFinished;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref TestFinished, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                EventHandler a = TestFinished;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref TestFinished, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Completes the run. For an indicator it then detaches it from each attached chart, stores
        /// its child indicators' settings in currentItem, and clears the children and the chart
        /// list. Any exception is swallowed, and the steps after the failing one are skipped.
        /// </summary>
        private void StopTest()
        {
            try
            {
                CompleteTest();
                if (CurrentIndicator != null)
                {
                    for (int a = 0; a < attachedCharts.Count; a++)
                    {
                        attachedCharts[a].RemoveIndicator(CurrentIndicator, true);
                    }
                    StoreIndicatorsXml();
                    CurrentIndicator.SubIndicators.Clear();
                    attachedCharts.Clear();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes one "indicator" element per child indicator into currentItem.IndicatorsInfo. An
        /// indicator without a property list is left out entirely, and nothing happens without
        /// currentItem.
        /// </summary>
        private void StoreIndicatorsXml()
        {
            if (currentItem != null)
            {
                XmlElement indicatorsElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("indicators");
                for (int a = 0; a < CurrentIndicator.SubIndicators.Count; a++)
                {
                    var props = ((object)CurrentIndicator.SubIndicators[a] as ISettingsGroup).Properties;
                    XmlElement b = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("indicator");
                    b.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
                    b.Attributes["name"].Value = CurrentIndicator.SubIndicators[a].Source.Name;
                    if (props != null)
                    {
                        indicatorsElement.AppendChild(AppendProperties(b, props));
                    }
                }
                // Replaces any earlier IndicatorsInfo rather than merging into it; with no child
                // indicators the result is an empty indicators element.
                currentItem.IndicatorsInfo = indicatorsElement;
            }
        }
        /// <summary>
        /// Entries that are not a DynProperty, or that fail to serialize, are skipped silently.
        /// </summary>
        private XmlElement AppendProperties(XmlElement xml, ArrayList list)
        {
            for (int a = 0; a < list.Count; a++)
            {
                try
                {
                    var b = list[a] as DynProperty;
                    // ImportNode copies the property's node into the target element's document,
                    // which AppendChild requires for a node created by another XmlDocument.
                    xml.AppendChild(xml.OwnerDocument.ImportNode(b.ToXmlNode(), true));
                }
                catch
                {
                }
            }
            return xml;
        }
        /// <summary>
        /// Detaches the breakpoint and exception handlers, empties each loaded history and then the
        /// list, clears the running and walk-forward flags and raises TestFinished. The process
        /// itself stays in currentProcess; DisposeDebugger is what disposes it.
        /// </summary>
        private void FinishTest()
        {
            if (currentProcess != null)
            {
                currentProcess.BreakPointRaised -= OnBreakPointRaised;
                currentProcess.ExceptionRaised -= HandleRuntimeException;
            }
            if (testData != null)
            {
                for (int a = 0; a < testData.Items.Count; a++)
                {
                    testData.Items[a].Clear();
                }
                testData.Items.Clear();
            }
            isTestRunning = false;
            isWalkForward = false;
            RaiseTestFinished();
        }
        private void RaiseTestFinished()
        {
            if (TestFinished != null)
            {
                TestFinished(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Lifts any pause, notifies OptimizationStopping subscribers only when a run was active,
        /// finishes the test and publishes progress -1, the same idle value ResetProgress
        /// publishes.
        /// </summary>
        internal void CompleteTest()
        {
            if (TestingPause)
            {
                TestingPause = false;
            }
            if (isTestRunning)
            {
                if (OptimizationStopped != null)
                {
                    OptimizationStopped();
                }
            }
            FinishTest();
            RaiseProgress(new BackTestingProgressInfo(-1));
        }
        /// <summary>
        /// Detaches the handlers, disposes currentProcess and clears it, so CurrentIndicator and
        /// CurrentTestStrategy return null afterwards.
        /// </summary>
        public void DisposeDebugger()
        {
            if (currentProcess != null)
            {
                currentProcess.BreakPointRaised -= OnBreakPointRaised;
                currentProcess.ExceptionRaised -= HandleRuntimeException;
                currentProcess.Dispose();
                currentProcess = null;
            }
        }
        public int AnotherSessionQuotes
        {
            get
            {
                return anotherSessionQuotes;
            }
            set
            {
                anotherSessionQuotes = value;
            }
        }
        /// <summary>
        /// Core of a single run. It returns true once a run was carried out, or for an optimization
        /// pass once data was requested, leaving the replay to the caller. Set-up of caches,
        /// instruments, assets and vendor settings happens only when a ScriptAdded handler accepted
        /// a strategy. The closing step completes or finishes an indicator and stops everything
        /// else.
        /// </summary>
        private bool RunTest(bool isOptimize)
        {
            if (currentProcess == null)
            {
                return false;
            }
            TradingStrategy strat = CurrentTestStrategy;
            isIndicator = currentProcess.GetProjectType() == ProjectType.Indicator;
            loadingHistory = false;
            // Item 0 is the main instrument's history, as LoadTestData puts it first.
            var lastTestedInstrument = testData.Items[0];
            // For indicator projects that also pass as a strategy, the tested instrument is added
            // to the instrument list when it is missing.
            if (isIndicator && strat != null && (!strat.GetInstruments().Contains(lastTestedInstrument.InstrumentDescription)))
            {
                strat.GetInstruments().Add(lastTestedInstrument.InstrumentDescription);
            }
            RaiseTestStarted();
            // Handlers may set Cancel. A null result (no script), a cancel or a non-strategy skips
            // all set-up and falls through to the closing step at the end.
            var eventCancelArgs = RaiseScriptAdded(CurrentIndicator);
            if ((eventCancelArgs != null) &&
                (!eventCancelArgs.Cancel) &&
                (eventCancelArgs.Script.GetProjectType() == ProjectType.Strategy))
            {
                var addonsInfo = TesterWorkspace.Instance;
                if (addonsInfo != null)
                {
                    foreach (var indadm in new DocumentVariantTwo[] { addonsInfo.BackTesterPanel, addonsInfo.BackTesterPanel })
                    {
                        if (indadm != null)
                        {
                            try
                            {
                                strat.MainChart = (IMainChart)indadm.Chart;
                            }
                            catch (Exception dc)
                            {
                                Utils.LogException(dc);
                            }
                        }
                    }
                }
                // startTime feeds both the processing time in the final log line and
                // UpdateProgress's elapsed and remaining times.
                startTime = Utils.ServerTime;
                if (testData == null || testData.Items.Count == 0)
                {
                    ShowMessage(Charting.Localization2.Translate("builder.NotEnoughData"), PlacementInfo.ErrorCaption());
                    return false;
                }
                // Clears the tester quote cache before the strategy is bound to a series in it.
                testerQuoteCache.ResetCaches(false);
                var acc = testerDataCache.GetCurrentUser().Account;
                // The starting balance comes from the 'Balance, USD' property when present,
                // converted to float for the tester account.
                var balanceField = DynProperty.FindProperty(strat.CustomProperties, "Balance, USD");
                bool multiAsset = (bool)(object)DynProperty.GetValue(strat.CustomProperties, "MultiAsset", false);
                if (balanceField != null)
                {
                    acc.Balance = Convert.ToSingle(balanceField.Value);
                }
                strat.AccountName = acc.ToString();
                strat.Mode = TradingStrategy.ModeOn;
                // TimeFrameInfo is rebuilt twice: first with the session's spread plan, then with
                // the strategy's period and the main history's type.
                strat.TimeFrameInfo = strat.TimeFrameInfo.With(TradeHistory.TradeApplication.Instance.Session.SelectedSpreadPlan);
                int chartPeriod = testData.Items[0].HistoryType;
                // The strategy runs on the tester-route copy of the instrument, while its
                // instrument list keeps the original descriptions.
                var currentDescr = lastTestedInstrument.InstrumentDescription.ChangeRouteToTESTER();
                strat.TimeFrameInfo = strat.TimeFrameInfo.With(strat.Period, chartPeriod);
                // resultData is the tester cache's series for that instrument and time frame. It
                // becomes the strategy's parent and is cleared, so no bars from an earlier run
                // remain.
                var resultData = testerQuoteCache[currentDescr, strat.TimeFrameInfo];
                strat.Parent = resultData;
                strat.InstrumentDescription = currentDescr;
                if (!strat.GetInstruments().Contains(lastTestedInstrument.InstrumentDescription))
                {
                    strat.GetInstruments().Add(lastTestedInstrument.InstrumentDescription);
                }
                resultData.Clear();
                // An optimization pass does not attach the strategy to the series here;
                // RecreateStrategy attaches each new instance.
                if (!isOptimize)
                {
                    resultData.AddIndicator(strat);
                }
                // PotentiallyBigData is OR-ed in, so the result series is flagged when any loaded
                // history is.
                resultData.PotentiallyBigData |= lastTestedInstrument.PotentiallyBigData;
                // Outside walk-forward mode, every run starts from an empty tester data cache and
                // an empty status history.
                if (!isWalkForward)
                {
                    testerDataCache.ResetCaches();
                    strat.ClearTradinsStatusHistory();
                }
                {
                    // Additional histories start at index 1. Each one gets its own tester-route
                    // series, which is cleared and flagged.
                    for (int i = 1; i < testData.Items.Count; ++i)
                    {
                        var addingCashItem = testData.Items[i];
                        var instr = addingCashItem.InstrumentDescription.ChangeRouteToTESTER();
                        if (!strat.GetInstruments().Contains(addingCashItem.InstrumentDescription))
                        {
                            strat.GetInstruments().Add(addingCashItem.InstrumentDescription);
                        }
                        var cx = testerQuoteCache[instr, strat.TimeFrameInfo.With(addingCashItem.Period, testData.Items[i].HistoryType)];
                        cx.Clear();
                        cx.PotentiallyBigData = addingCashItem.PotentiallyBigData;
                        resultData.PotentiallyBigData |= addingCashItem.PotentiallyBigData;
                        // When MainItem is one of the loaded histories, it is replaced by its
                        // tester-route series, so AnimationStarting handlers receive the series
                        // the replay fills.
                        if (Object.ReferenceEquals(addingCashItem, testData.MainItem))
                        {
                            testData.MainItem = cx;
                        }
                    }
                }
                // Animation is offered only for visualized, non-optimizing runs; without a main
                // item the result series is shown.
                if (this.OnAnimationStarted != null)
                {
                    if ((strat.VisualizeBacktesting) && !isOptimize)
                    {
                        this.OnAnimationStarted(this.currentItem, testData.MainItem == null ? resultData : testData.MainItem);
                    }
                }
                // sourceCache is the data cache of the tested instrument's vendor, or the
                // application's default cache when the instrument cannot be resolved; testerCache
                // is the tester route's data cache.
                sourceCache = null;
                var cache = TradeHistory.TradeApplication.Instance.TradeManager;
                if (lastTestedInstrument.GetInstrument() != null)
                {
                    DataCache2 vendorCache = lastTestedInstrument.GetInstrument().DataCache;
                    sourceCache = vendorCache;
                }
                if (sourceCache == null)
                {
                    sourceCache = cache.DCache;
                }
                testerCache = testerDataCache;
                // Seeding happens only when source and tester are different caches: instruments
                // first, then assets reset and account asset balances cleared. Multi-asset mode
                // copies every source asset. Otherwise the base currency is sent first with a
                // minimum of 0, followed by the other assets, skipping any asset with the base
                // currency's name.
                if (!Object.ReferenceEquals(sourceCache, testerCache))
                {
                    List<InstrumentDescription> subscribeInstruments =
                        new List<InstrumentDescription>();
                    // Distinct descriptions of all loaded histories, so an instrument loaded in
                    // several history types is prepared once.
                    foreach (var lastTestedInstr in testData.Items)
                    {
                        if (!subscribeInstruments.Contains(lastTestedInstr.InstrumentDescription))
                        {
                            subscribeInstruments.Add(lastTestedInstr.InstrumentDescription);
                        }
                    }
                    PrepareTesterInstruments(subscribeInstruments, sourceCache, testerCache, testerQuoteCache);
                    testerCache.ClearAssets();
                    acc.assetBalances.Clear();
                    acc.assetBalanceDefault = null;
                    if (multiAsset)
                    {
                        var assets = sourceCache.GetAssets();
                        foreach (var ass in assets)
                        {
                            var assMessage = ass.ToMessage();
                            testerCache.newMessage(this, assMessage);
                        }
                    }
                    else
                    {
                        var defAsMessage = new AssetMessage();
                        defAsMessage.Name = sourceCache.BaseCurrency;
                        defAsMessage.MinValue = 0;
                        testerCache.newMessage(this, defAsMessage);
                        var assets = sourceCache.GetAssets();
                        foreach (var ass in assets)
                        {
                            if (ass.Name == defAsMessage.Name)
                            {
                                continue;
                            }
                            var assMessage = ass.ToMessage();
                            testerCache.newMessage(this, assMessage);
                        }
                    }
                    // The tester's account converts its trades' currencies with the terminal's asset rates.
                    testerCache.crossRatesCache = sourceCache.crossRatesCache;
                }
                // In multi-asset mode, the 'Balances' table becomes a key-to-double map normalized
                // by StatisticReport; otherwise the single 'Balance, USD' value is used. Example:
                // a balance of 10000 gives InitialBalance 10000.0.
                Hashtable balances = (Hashtable)(object)DynProperty.GetValue(strat.CustomProperties, "Balances");
                strat.Report.InitialBalance = multiAsset? StatisticReport.GetNormalizedBalance(balances.Cast<DictionaryEntry>().ToDictionary(e => e.Key, e => Convert.ToDouble(e.Value))): Convert.ToDouble(balanceField.Value);
                Hashtable settings = new Hashtable(1);
                // The modelling schema is converted through BuilderSettings.PeriodToFormat and
                // written back to the property object FindProperty returned, before it goes into
                // the settings message.
                var modschema = DynProperty.FindProperty(strat.CustomProperties, "Modelling shema");
                modschema.Value =
                    BuilderSettings.PeriodToFormat(modschema.Value.ToString());
                settings.Add("Modelling shema", modschema);
                settings.Add("Netting", DynProperty.FindProperty(strat.CustomProperties, "Netting"));
                settings.Add("MultiAsset", DynProperty.FindProperty(strat.CustomProperties, "MultiAsset"));
                settings.Add("OrderTriggerMode", DynProperty.FindProperty(strat.CustomProperties, "OrderTriggerMode"));
                settings.Add("CancelDayOrdersTime", DynProperty.FindProperty(strat.CustomProperties, "CancelDayOrdersTime"));
                // Five vendor settings are sent in one message. A property missing from
                // CustomProperties is sent as null, and the Hashtable's values come out in no
                // defined order.
                var updsettings = new UpdateSettingsRequest(new ArrayList(settings.Values));
                vendor.SendMessageToVendor(updsettings);
                // The price type comes from the tested instrument's data cache, the source cache.
                var accTypeQc = testerQuoteCache;
                testerDataCache.PriceType =
                    sourceCache.PriceType;
                accTypeQc.PriceTypeId =
                    sourceCache.PriceType;
                // Returns the number of quotes the request will deliver; 0 means the chosen range
                // holds no data.
                int requestId = SendTestDataRequest(testData);
                // Only interactive runs record the count as totalQuotes, log the start line with
                // the instrument's display name (or its serialized description) and publish
                // progress 0.
                if (!isOptimize)
                {
                    var inst = (sourceCache != null) ? sourceCache.Instruments.FindInstrument(lastTestedInstrument.InstrumentDescription) : null;
                    totalQuotes = requestId;
                    TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Testing strategy") + 
                                   " '" + strat.Name + "' on " + (inst?.DisplayName ?? lastTestedInstrument.InstrumentDescription.Serialize()) + "...");
                    RaiseProgress(new BackTestingProgressInfo(0));
                }
                isOptimizing = isOptimize;
                // With no quotes, the report is recalculated and the user is told why, with a
                // date-specific text when the start is after the end. An optimization pass returns
                // false; an interactive run still logs and closes below.
                if (requestId == 0)
                {
                    if (strat.Report != null)
                    {
                        strat.Report.Recalculate();
                    }
                    if (testData.StartTime > testData.EndTime)
                    {
                        ShowMessage(Charting.Localization2.Translate("builder.NotEnoughData.Date"), PlacementInfo.ErrorCaption());
                    }
                    else
                    {
                        ShowMessage(Charting.Localization2.Translate("builder.NotEnoughData"), PlacementInfo.ErrorCaption());
                    }
                    if (isOptimize)
                    {
                        return false;
                    }
                }
                else
                {
                    // With data, an optimization pass returns at once and leaves the replay to the
                    // optimizer; an interactive run replays now, and this call blocks until
                    // StartTestRun returns.
                    if (isOptimize)
                    {
                        return true;
                    }
                    StartTestRun(false);
                }

                // Elapsed time since startTime; an empty formatted result is shown as '1s'.
                string processingTime = Utils.FormatTimeSpan(Utils.ServerTime - startTime,
                    TimePeriodsStringFormat.SHORT_ALL_PERIODS);
                if (string.IsNullOrEmpty(processingTime))
                {
                    processingTime = "1s";
                }
                string message = Charting.Localization2.Translate("builder.Testing") + " '" + strat.Name +
                                 "' " + Charting.Localization2.Translate("builder.finished") + ".";
                message += " " + Charting.Localization2.Translate("builder.Processed bars") + ": " +
                                 resultData.Count + ".";
                message += " " + Charting.Localization2.Translate("builder.Processing time") + ": " +
                           processingTime + ".";
                // The message already holds the bar count from resultData, so resetting both
                // caches before logging does not change it.
                testerDataCache.ResetCaches();
                testerQuoteCache.ResetCaches(false);
                TesterHost.Instance.BuilderSettings.Log(message);
                // A strategy whose current mode is RealTime is stopped straight away and true is
                // returned without resetting progress.
                if (strat.CurrentMode == ExecutionMode.RealTime)
                {
                    StopTest();
                    return true;
                }
                // ResetProgress publishes -1, switches a strategy off and drops both cache
                // references; an optimizing strategy is then reinitialized for its next pass.
                ResetProgress();
                if (strat != null)
                {
                    if (isOptimize)
                    {
                        strat.Reinitialize();
                    }
                }
            }
            // Closing step. An indicator that reached ScriptPhase.Completed goes through
            // CompleteTest, which can also notify OptimizationStopping; any other indicator is
            // just finished. Everything else, including a missing or cancelled script, resets the
            // debugger to Begin and stops the test.
            if ((eventCancelArgs != null) &&
                (eventCancelArgs.Script.GetProjectType() == ProjectType.Indicator))
            {
                if (CurrentIndicator.Phase == ScriptPhase.Completed)
                {
                    CompleteTest();
                }
                else
                {
                    FinishTest();
                }
            }
            else
            {
                DebugControllerAccess.DebuggingStep = StepMode.Begin;
                StopTest();
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the tester cache's instrument list from the given descriptions. Instrument
        /// types are copied from the source only into a tester that has none yet. Each instrument
        /// is looked up in the source cache and then in the application's default cache. The first
        /// one that cannot be found, or yields no message, ends the method, so the ones after it
        /// are not added. An exception while adding one instrument is ignored.
        /// </summary>
        internal static void PrepareTesterInstruments(List<InstrumentDescription> instrumentDescriptions, TradeHistory.DataCache2 source, TradeHistory.DataCache2 tester, QuoteCache qc)
        {
            tester.Instruments.Reset();
            if (tester.InstrumentTypes.InstrumentTypes.Count == 0)
            {
                foreach (var it in source.InstrumentTypes.InstrumentTypes)
                {
                    tester.newMessage(null, it.CreateInstrumentTypeMessage());
                }
            }
            foreach (var instrument in instrumentDescriptions)
            {
                IInstrument instr = null;
                if (source != null) instr = source.Instruments.FindInstrument(instrument);
                if (instr == null) instr = TradeHistory.TradeApplication.Instance.TradeManager.DCache.Instruments.FindInstrument(instrument);
                if (instr == null) return;
                var instrMes = instr.CreateInstrumentMessage();
                if (instrMes == null) return;
                try
                {
                    // Each instrument gets the same session message, calendar id 0, with one main
                    // period from 00:00 to 24:00; it is sent again for every instrument.
                    int sessionId = 0;
                    int sessionPeirodId = 0;
                    var session = new TradingSessionMessage();
                    session.CalendarId = sessionId;
                    session.CalendarName = "TESTER SESSION";
                    session.Periods = new List<SessionPeriod>()
                        { new SessionPeriod(sessionPeirodId, "TESTER SESSION PERIOD", DayPeriods.MAIN, TimeSpan.Zero, new TimeSpan(24, 0, 0)) };
                    session.Priority = sessionPeirodId;
                    tester.newMessage(null, session);
                    // The instrument message is copied before its routes and session are changed,
                    // and the copy is what the tester receives, limited to the tester route.
                    InstrumentMessage instrMesCopy = new InstrumentMessage();
                    instrMes.CopyMessageTo(instrMesCopy);
                    string name = instrMesCopy.Name;
                    instrMesCopy.Name = name;
                    var rshRoute = new List<int> { (int)RouteNames.TESTER };
                    instrMesCopy.RoutesSupported = rshRoute;
                    instrMesCopy.TradableRoutes = rshRoute;
                    instrMesCopy.TradingSessionsId = sessionId;
                    tester.newMessage(null, instrMesCopy);
                    // The new instrument is looked up by tradable id on the tester route, then by
                    // name; when found, its route is hidden.
                    IInstrument inst = tester.Instruments.FindInstrument(instrMesCopy.TradableId, (int)RouteNames.TESTER);
                    if (inst == null)
                    {
                        inst = tester.Instruments.GetInstrumentByName(name);
                    }
                    if (inst != null)
                    {
                        inst.SetHideRouteMode(true);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Sends one data request covering every loaded history between the window's start and end.
        /// Both times are relabelled as UTC without shifting their ticks, so a 10:00 start stays
        /// 10:00, now marked UTC. The request is kept in dataRequest because StartTestRun builds
        /// its quote generator from it. Returns the request's quote count.
        /// </summary>
        internal int SendTestDataRequest(CashItemWindow testData)
        {
            TestDataRequest req = new TestDataRequest(testData.Items,
                new DateTime(testData.StartTime.Ticks, DateTimeKind.Utc),
                new DateTime(testData.EndTime.Ticks, DateTimeKind.Utc));
            dataRequest = req;
            vendor.SendMessageToVendor(req);
            return req.getQuotesCount();
        }
        public bool TestingPause
        {
            get
            {
                return testingPause;
            }
            set
            {
                testingPause = value;
            }
        }
        public Quote1Message Quote1Message
        {
            get
            {
                return quote1Message;
            }
            set
            {
                quote1Message = value;
            }
        }
        /// <summary>
        /// Builds a fresh strategy from optimizationModule for the next optimization pass. It moves
        /// the previous instance's properties, time frame, instrument, starting balance and testing
        /// mode onto the new one, then hands it to the optimizer and disposes the old instance.
        /// Without an optimization module, the previous strategy is returned unchanged.
        /// </summary>
        private TradingStrategy RecreateStrategy(TradingStrategy previous)
        {
            if (optimizationModule == null)
            {
                return previous;
            }
            var strat =
                (TradingStrategy)(object)this.CreateProcess(optimizationModule.Document, true, optimizationModule.Kind, optimizationModule.FileName, optimizationModule.OriginalFileName);
            currentItem.OptimizedStrategy = strat;
            currentItem.ActiveProcess = strat;
            strat.CustomProperties = previous.CustomProperties;
            strat.TimeFrameInfo = previous.TimeFrameInfo;
            var settings = previous.Properties;
            strat.callBack(settings);
            strat.InstrumentDescription = previous.InstrumentDescription;
            strat.TimeFrameInfo = previous.TimeFrameInfo;
            strat.Report.InitialBalance = (double)(object)DynProperty.GetValue(settings, "Balance, USD", previous.Report.InitialBalance);
            strat.RuntimeMode = ExecutionMode.Testing;
            // With UpdateImmediately false, RunQuoteEmulator skips per-quote position and order
            // refreshes and all throttling for this instance.
            strat.UpdateImmediately = false;
            // A new instance that came with a different parent is detached from it and moved to
            // the previous parent; one that already shares the parent is only added when that
            // series does not yet contain it.
            if (!ReferenceEquals(strat.Parent, previous.Parent))
            {
                if (strat.Parent != null)
                {
                    strat.Parent.RemoveIndicator(strat, false);
                }
                strat.Parent = previous.Parent;
                previous.Parent.AddIndicator(strat);
            }
            else if (!strat.Parent.ContainsIndicator(strat))
            {
                previous.Parent.AddIndicator(strat);
            }
            SetTaskStrategy(strat);
            if (previous != null)
            {
                previous.Dispose();
            }
            return strat;
        }
        public bool CurrentQuoteProcessed
        {
            get
            {
                return currentQuoteProcessed;
            }
            set
            {
                currentQuoteProcessed = value;
            }
        }
        /// <summary>
        /// Releases the after-quote wait in RunQuoteEmulator for the current quote.
        /// </summary>
        internal void MarkQuoteProcessed()
        {
            currentQuoteProcessed = true;
        }
        /// <summary>
        /// Replays the requested data into the current strategy on the calling thread. It resets
        /// the tester caches, sends the vendor a connect message with the strategy's properties and
        /// a new emulation clock, builds the generator from the data request, and runs
        /// RunQuoteEmulator with callbacks for stepping, progress and notifications.
        /// FinalizeTestRun runs after the replay. If no strategy or trade-server emulator is
        /// available, the method returns before replaying or finalizing.
        /// </summary>
        internal void StartTestRun(bool isOptimize)
        {
            Action freeQuoteProcessorAction = null;
            try
            {
                if (isOptimize)
                {
                    // Each optimization pass works on a fresh strategy from RecreateStrategy.
                    currentProcess = this.RecreateStrategy(CurrentTestStrategy);
                }
                var testUnitStrategy = this.CurrentTestStrategy;
                if (testUnitStrategy == null)
                {
                    return;
                }
                bool isMacros = testUnitStrategy.Script is Runtime.Script.NETMacros;
                testerDataCache.ResetCaches();
                testerQuoteCache.ResetCaches(false);
                // testerCache can be null here after ResetProgress, hence the null-conditional
                // call.
                testerCache?.ResetCaches();
                // The request carries the strategy properties (the account's settings), the clock
                // of the replay, the optimize flag and the script cache. The quote generator used
                // below is the data request's probe driven by this clock.
                ConnectMessage settings = new ConnectMessage(testUnitStrategy.CustomProperties, new EmulationClock());
                settings.SetOptimize(isOptimize);
                settings.SetScriptCache(testUnitStrategy.Script?.ScriptCache);
                VendorChannel.SendMessageToVendor(settings);
                state.Remove("isUnderMarginCall");
                var instrumentInfo = testUnitStrategy.InstrumentDescription;
                var curScript = testUnitStrategy.Script;
                if (curScript != null)
                {
                    curScript.ScriptCache.IsOptimization = isOptimize;
                }
                anotherSessionQuotes = 0;
                // The generator reads the data request's root through the same clock object the
                // connect message carries.
                var quoteGeneratorInfo = new QuoteGeneratorInfo(dataRequest.getRootFail(), settings.GetClock());
                lastUiUpdate = Utils.ServerTime;
                lastProcessedQuotes = 0;
                // The vendor's trade-server emulator. The replay asks it for an empty balance, and
                // FinalizeTestRun uses it to close positions after an optimization pass.
                var tradeServerEmulator = ((IEmulatorHost)(object)vendor).GetTradeServerEmulator();
                if (tradeServerEmulator == null)
                {
                    return;
                }
                freeQuoteProcessorAction = 
                    () => this.FinalizeTestRun(isOptimize, testUnitStrategy, quoteGeneratorInfo, tradeServerEmulator);
                // PendingTicks carries the item's latency only for period 0, which lets the
                // TimeAdvanced handler process quotes ahead of the clock; other periods pass 0 and
                // disable it. IsInitialized is the negation of AllSessions: when true, every quote
                // is processed; when false, quotes are filtered by SessionTimes or by their
                // session flag.
                RunQuoteEmulator(new QuoteGeneratorState(quoteGeneratorInfo)
                    {
                        PendingTicks = currentItem.TimeFrameInfo.Period == 0 ? currentItem.Latency.Ticks : 0,
                        Instrument = instrumentInfo,
                        TestStrategy = testUnitStrategy,
                        QuoteCache = testerQuoteCache,
                        TesterCache = testerDataCache,
                        InstrumentInfo = TradeHistory.TradeApplication.Instance.TradeManager.DCache.Instruments.FindInstrument(instrumentInfo),
                        ActiveGenerator = this,
                        IsInitialized = !currentItem.AllSessions,
                        SessionTimes = currentItem.SessionTimes,
                        Emulator = tradeServerEmulator,
                        IsRunning = isOptimize,
                        IsCancelled = false,
                        CurrentStep = () =>
                        currentProcess.CurrentMode != ExecutionMode.RealTime &&
                        debugController != null &&
                        debugController.DebuggingStep != StepMode.Begin && !isMacros,
                        LastResult = (qm, isThisSession) =>
                            {
                                // Runs on the replay thread after each quote. It applies a
                                // requested progress refresh, then a requested notification, which
                                // unpauses the strategy and calls QuoteProcessed only for
                                // visualized runs and in-session quotes. If the process was
                                // cleared meanwhile it returns early and leaves notifyQuote set.
                                if (!isOptimize && pendingProgressUpdate)
                                {
                                    this.UpdateProgress(testUnitStrategy);
                                    pendingProgressUpdate = false;
                                }
                                if (!isOptimize && notifyQuote)
                                {
                                    if (currentProcess == null)
                                    {
                                        return;
                                    }
                                    testUnitStrategy.IsPaused = false;
                                    if (testUnitStrategy.VisualizeBacktesting & isThisSession && this.OnQuoteProcessed != null)
                                    {
                                        this.OnQuoteProcessed(this.quote1Message, currentItem);
                                    }
                                    notifyQuote = false;
                                }
                            },
                        UpdateCheck = strat => {
                            return this.ShouldUpdateOnQuote(strat);
                        }
                    }
                );
                // The finalizer also runs when the replay thread is aborted. The runtime raises
                // the abort again after that catch block, so the outer catch sees it as well.
                try
                {
                    freeQuoteProcessorAction();
                }
                catch (ThreadAbortException)
                {
                    freeQuoteProcessorAction();
                }
            }
            catch (Exception ex)
            {
                // Best-effort finalize, then tell the vendor testing has stopped, before the
                // exception is thrown again.
                try
                {
                    if (freeQuoteProcessorAction != null)
                    {
                        freeQuoteProcessorAction();
                    }
                }
                catch
                {
                }
                VendorChannel.SendMessageToVendor(new StopTestingRequest());
                throw ex;
            }
        }
        /// <summary>
        /// Pulls quote packs from the generator until it runs out or CurrentStep says stop, and
        /// feeds each pack's Quote1 and Quote3 messages and its day bars into the offline quote
        /// cache. A message whose Send flag is set is not put into the cache by this code. For the
        /// strategy's own symbol the script's spreads are updated first. A strategy that has not
        /// started is started on its first in-session quote of its own symbol.
        /// </summary>
        internal static void RunQuoteEmulator(QuoteGeneratorState emulatorParameters)
        {
            var quoteGeneratorInfo = emulatorParameters.GeneratorInfo;
            long latency = emulatorParameters.PendingTicks;
            InstrumentDescription stratSymbol = emulatorParameters.Instrument;
            var testUnitStrategy = emulatorParameters.TestStrategy;
            var netSc = testUnitStrategy?.Script;
            var OfflineQuoteCache = emulatorParameters.QuoteCache;
            var probe = emulatorParameters.ActiveGenerator;
            bool queueStore = emulatorParameters.IsInitialized;
            var tradeServerEmulator = emulatorParameters.Emulator;
            // CurrentStep from StartTestRun keeps the loop going only while the process is not in
            // RealTime mode, the debugger exists and is not at Begin, and the script is not a .NET
            // macro; a macro therefore replays a single quote.
            var probeInvokerIsValid = emulatorParameters.CurrentStep;
            var tester = emulatorParameters.TesterCache;
            // IsRunning carries the optimize flag; IsCancelled becomes emulate, and StartTestRun
            // passes false, which turns the after-quote wait off.
            var isOptimize = emulatorParameters.IsRunning;
            var emulate = emulatorParameters.IsCancelled;
            QuotePack cacheMessage = null;
            Quote1Message q1m = null;
            Quote3Message q3m = null;
            int processTicksCycle = 0;
            // With latency set, each clock advance processes every pack stamped before the current
            // time plus latency. The first later pack is kept in cacheMessage, and the main loop
            // takes it next instead of asking the generator. Example: latency 500 ms at clock
            // 10:00:00.000: a pack at 10:00:00.300 is processed now, while one at 10:00:00.700
            // waits.
            quoteGeneratorInfo.TimeAdvanced = new TimeAdvanceHandler(curTime =>
            {
                if (latency == 0)
                {
                    return;
                }
                DateTime toTime = curTime.AddTicks(latency);
                do
                {
                    if (cacheMessage == null)
                    {
                        cacheMessage = quoteGeneratorInfo.NextQuotes();
                    }
                    if (cacheMessage == null)
                    {
                        return;
                    }
                    q1m = cacheMessage.Quote1;
                    q3m = cacheMessage.Quote3;
                    // A pack without Quote1, or stamped at or past the limit, stays in
                    // cacheMessage.
                    if (q1m == null || q1m.cTime >= toTime)
                    {
                        return;
                    }
                    quoteGeneratorInfo.ProcessQuotes(cacheMessage);
                    if (stratSymbol.Equals(q1m.quoteAdditionalInfo.InstrumentDescription))
                    {
                        if (netSc != null)
                        {
                            netSc.ScriptCache.UpdateSpreads(q1m);
                        }
                    }
                    // The strategy is flagged IsDeferredCalc only while the early pack goes into
                    // the cache.
                    if (testUnitStrategy != null)
                    {
                        testUnitStrategy.IsDeferredCalc = true;
                    }
                    if (!q1m.quoteAdditionalInfo.Send)
                    {
                        OfflineQuoteCache.ProcessQuote(q1m);
                    }
                    if (!q3m.quoteAdditionalInfo.Send)
                    {
                        OfflineQuoteCache.ProcessQuote(q3m);
                    }
                    if (testUnitStrategy != null)
                    {
                        testUnitStrategy.IsDeferredCalc = false;
                    }
                    cacheMessage = null;
                }
                while (true);
            }
            );
            Thread.Sleep(100);
            QuotePack nextQuotes = null;
            Quote1Message nextQ1m = null;
            Quote3Message nextQ3m = null;
            // A strategy that cannot run "Update" gets no replay; the loop runs only without a
            // strategy or when Update can be invoked.
            if (testUnitStrategy == null || testUnitStrategy.IsInvokatible("Update"))
            {
                do
                {
                    // A pack held back by the latency handler is used before the generator is
                    // asked for a new one.
                    if (cacheMessage != null)
                    {
                        nextQuotes = cacheMessage;
                        nextQ1m = nextQuotes.Quote1;
                        nextQ3m = nextQuotes.Quote3;
                        if (probe != null)
                        {
                            probe.Quote1Message = nextQ1m;
                        }
                        cacheMessage = null;
                    }
                    else
                    {
                        nextQuotes = quoteGeneratorInfo.NextQuotes();
                        nextQ1m = nextQuotes?.Quote1;
                        nextQ3m = nextQuotes?.Quote3;
                        if (probe != null)
                        {
                            probe.Quote1Message = nextQ1m;
                        }
                    }
                    // Session filter. When queueStore is set every quote counts. Otherwise,
                    // distinct From and To times define a time-of-day window that wraps midnight
                    // when From is later; equal times fall back to the quote's session flag being
                    // the main type. Example: From 22:00 and To 06:00 accept 23:30 and 05:00 but
                    // not 12:00; From 09:00 and To 17:00 accept 09:00 through 17:00 inclusive.
                    bool writeToCache = queueStore;
                    if (!queueStore)
                    {
                        bool fromHoursMore = false;
                        var fromTime = emulatorParameters.SessionTimes.From;
                        var toTime = emulatorParameters.SessionTimes.To;
                        bool timesAreDifferent = fromTime != toTime;
                        fromHoursMore = fromTime > toTime;
                        if (timesAreDifferent && (nextQ1m != null))
                        {
                            var time = nextQ1m.cTime.TimeOfDay;
                            writeToCache = (!fromHoursMore && time >= fromTime && time <= toTime)
                                || (fromHoursMore && (time >= fromTime || time <= toTime));
                        }
                        else
                        {
                            writeToCache = nextQ1m != null && SessionPeriod.IsMainType(nextQ1m.SessionFlag.Value);
                        }
                    }
                    // Packs outside the session are not processed by the generator; they are only
                    // counted for progress.
                    if (writeToCache)
                    {
                        quoteGeneratorInfo.ProcessQuotes(nextQuotes);
                    }
                    else if (probe != null)
                    {
                        probe.AnotherSessionQuotes++;
                    }
                    // Once the emulator reports an empty balance, a message is printed, the
                    // strategy is switched off and the pack is treated as the end of data, which
                    // finishes the generator.
                    if (testUnitStrategy != null && tradeServerEmulator != null && tradeServerEmulator.IsEmptyBalance)
                    {
                        nextQ1m = null;
                        if (probe != null)
                        {
                            probe.Quote1Message = null;
                        }
                        testUnitStrategy.PrintMessage(Charting.Localization2.Translate("Panels.BackTester.EmptyBalance"), true);
                        testUnitStrategy.Mode = TradingStrategy.ModeOff;
                    }
                    if (nextQ1m == null)
                    {
                        quoteGeneratorInfo.Finish();
                    }
                    else
                    {
                        // A pause request is turned into IsPaused on the strategy and cleared;
                        // LastResult unpauses the strategy when it next delivers a notification.
                        if (probe != null && probe.TestingPause)
                        {
                            probe.TestingPause = false;
                            if (testUnitStrategy != null)
                            {
                                testUnitStrategy.IsPaused = true;
                            }
                        }
                        emulatorParameters.BestResult?.Invoke(nextQ1m, writeToCache);
                        bool send1_m = nextQ1m.quoteAdditionalInfo.Send;
                        bool send3_m = nextQ3m.quoteAdditionalInfo.Send;
                        if (writeToCache)
                        {
                            bool isStratSymbol = stratSymbol.Equals(nextQ1m.quoteAdditionalInfo.InstrumentDescription);
                            if (isStratSymbol && netSc != null)
                            {
                                netSc.ScriptCache.UpdateSpreads(nextQ1m);
                            }
                            if (testUnitStrategy != null)
                            {
                                // A started strategy, or a quote for another symbol, only feeds
                                // the cache.
                                if (testUnitStrategy.IsStarted || (!isStratSymbol))
                                {
                                    if (!send1_m)
                                    {
                                        OfflineQuoteCache.ProcessQuote(nextQ1m);
                                    }
                                    if (!send3_m)
                                    {
                                        OfflineQuoteCache.ProcessQuote(nextQ3m);
                                    }
                                }
                                else
                                {
                                    // First own-symbol quote for a strategy that has not started:
                                    // the quotes are cached while it is off, then it is switched
                                    // on, initialized with the UpdateCheck result, run once on its
                                    // parent series, and given the unsent quotes directly.
                                    testUnitStrategy.Mode = TradingStrategy.ModeOff;
                                    if (!send1_m)
                                    {
                                        OfflineQuoteCache.ProcessQuote(nextQ1m);
                                    }
                                    if (!send3_m)
                                    {
                                        OfflineQuoteCache.ProcessQuote(nextQ3m);
                                    }
                                    testUnitStrategy.Mode = TradingStrategy.ModeOn;
                                    bool updateWhenEmulation = emulatorParameters.UpdateCheck(testUnitStrategy);
                                    testUnitStrategy.Init(updateWhenEmulation);
                                    testUnitStrategy.OnQuote(testUnitStrategy.Parent, true, false);
                                    if (!send1_m)
                                    {
                                        testUnitStrategy.newQuote(nextQ1m);
                                    }
                                    if (!send3_m)
                                    {
                                        testUnitStrategy.newQuote(nextQ3m);
                                    }
                                }
                            }
                            else if (!send1_m || !send3_m)
                            {
                                if (!send1_m)
                                {
                                    OfflineQuoteCache.ProcessQuote(nextQ1m);
                                }
                                if (!send3_m)
                                {
                                    OfflineQuoteCache.ProcessQuote(nextQ3m);
                                }
                            }
                        }
                        // Day bars go into the cache for every pack, whether inside or outside the
                        // session.
                        var bars = nextQuotes?.DayBars;
                        if (bars != null)
                        {
                            foreach (var ucbm in bars)
                            {
                                OfflineQuoteCache.ProcessQuote(ucbm);
                            }
                        }
                        // Positions and orders on the quote's tradable id and route are refreshed
                        // only for in-session quotes, and only when there is no strategy or it
                        // updates immediately. Errors are logged and the replay continues.
                        if ((testUnitStrategy == null || testUnitStrategy.UpdateImmediately) && writeToCache)
                        {
                            var tradingState = tester.OpenOrdersCache;
                            try
                            {
                                foreach (Position2 curTrade in tradingState.Positions)
                                {
                                    if ((curTrade.TradableId == nextQ1m.TradableId) &&
                                        (curTrade.EffectiveRouteId == nextQ1m.QuoteRouteId))
                                    {
                                        curTrade.UpdateQuote();
                                        curTrade.RaiseChanged();
                                    }
                                }
                                foreach (ProtectiveOrder curBar in tradingState.Orders)
                                {
                                    if ((curBar.TradableId == nextQ1m.TradableId) &&
                                        (curBar.EffectiveRouteId == nextQ1m.QuoteRouteId))
                                    {
                                        curBar.UpdateQuote();
                                        curBar.RaiseChanged();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Utils.LogException(ex);
                            }
                        }
                        emulatorParameters.LastResult?.Invoke(nextQ1m, writeToCache);
                        // Throttling applies only to interactive, immediate, in-session runs whose
                        // speed is not 2. A delay above 1000, or manual stepping, blocks in 100 ms
                        // polls until the setting changes. A delay of 1 sleeps 1 ms on every sixth
                        // quote, and any other positive delay sleeps that many milliseconds per
                        // quote.
                        if (!isOptimize &&
                            (testUnitStrategy == null || testUnitStrategy.UpdateImmediately) &&
                            (testUnitStrategy == null || testUnitStrategy.OptimizationSpeed != 2) &&
                            (Utils.BacktestingDelay > 0 || (Utils.QuoteStepMode == QuoteStepping.Manual)) &&
                            writeToCache)
                        {
                            if (Utils.BacktestingDelay > 1000)
                            {
                                //остановка вещания рынка пользователем: кнопкой
                                while (Utils.BacktestingDelay > 1000)
                                {
                                    Thread.Sleep(100);
                                }
                            }
                            else if (Utils.QuoteStepMode == QuoteStepping.Manual)
                            {
                                //остановка вещания рынка пользователем: кнопкой
                                while (Utils.QuoteStepMode == QuoteStepping.Manual)
                                {
                                    Thread.Sleep(100);
                                }
                            }
                            else if (Utils.BacktestingDelay == 1)
                            {
                                processTicksCycle++;
                                if (processTicksCycle > 5)
                                {
                                    processTicksCycle = 0;
                                    Thread.Sleep(1);
                                }
                            }
                            else
                            {
                                Thread.Sleep(Utils.BacktestingDelay);
                            }
                        }
                    }

                    // After-quote stepping polls every 10 ms until MarkQuoteProcessed is called or
                    // the mode changes. It clears the flag for the next quote only when the mode
                    // is still after-quote.
                    if (emulate && Utils.QuoteStepMode == QuoteStepping.AfterQuote &&
                        probe != null)
                    {
                        while (!probe.CurrentQuoteProcessed && Utils.QuoteStepMode == QuoteStepping.AfterQuote)
                        {
                            Thread.Sleep(10);
                        }
                        if (Utils.QuoteStepMode == QuoteStepping.AfterQuote)
                        {
                            probe.CurrentQuoteProcessed = false;
                        }
                    }
                }
                while (nextQ1m != null && (probeInvokerIsValid == null || probeInvokerIsValid()));
            }
        }
        /// <summary>
        /// True when the strategy does not update immediately or animation is off. It is the Init
        /// argument when a strategy starts during the replay, and it feeds autoMode when
        /// finalizing.
        /// </summary>
        private bool ShouldUpdateOnQuote(TradingStrategy testUnitStrategy)
        {
            return !testUnitStrategy.UpdateImmediately || !TesterWorkspace.Instance.IsAnimationEnabled();
        }
        /// <summary>
        /// Closes a replay. It stamps StatusEnd and starts a strategy that never started. An
        /// optimization pass then stores indicators and resets the strategy, closing positions and
        /// emptying the tester cache; an interactive run completes it and detaches it from its
        /// parent series. Finally it switches the strategy off, tells the vendor to stop,
        /// recalculates the report and raises TestFinished. Errors are swallowed, and the finally
        /// block always clears the finalizing flags.
        /// </summary>
        private void FinalizeTestRun(bool isOptimize, TradingStrategy testUnitStrategy,
            QuoteGeneratorInfo quoteGeneratorInfo,
            TradeServerEmulator tradeServerEmulator)
        {
            try
            {
                this.IsFinalizing = true;
                bool autoMode =
                    testUnitStrategy.RuntimeMode == ExecutionMode.RealTime ||
                    this.ShouldUpdateOnQuote(testUnitStrategy);
                DateTime initTime = Utils.ServerTime;
                testUnitStrategy.StatusEnd = initTime;
                if (!testUnitStrategy.IsStarted)
                {
                    // A strategy that never started gets the next quote into the cache and is
                    // initialized, so it can still be completed.
                    this.quote1Message = quoteGeneratorInfo.NextQuotes().Quote1;
                    if (quote1Message != null)
                    {
                        testerQuoteCache.ProcessQuote(quote1Message);
                    }
                    testUnitStrategy.Init(false);
                }
                if (isOptimize)
                {
                    this.StoreIndicatorsXml();
                    testUnitStrategy.Complete();
                    testUnitStrategy.SubIndicators.Clear();
                    testUnitStrategy.Reset(0);
                }
                else if (testUnitStrategy != null && (testUnitStrategy.Parent != null))
                {
                    testUnitStrategy.CompleteInternal(autoMode);
                    testUnitStrategy.Parent.RemoveIndicator(testUnitStrategy, false);
                    testUnitStrategy.Refresh(false);
                }
                // A RealTime strategy is switched to Testing while positions are closed, then set
                // back, with the report's FinalizingStrategy flag raised for that stretch.
                if (testerCache != null)
                {
                    testUnitStrategy.Report.FinalizingStrategy = true;
                    var initialMode = testUnitStrategy.RuntimeMode;
                    if (testUnitStrategy.RuntimeMode == ExecutionMode.RealTime)
                    {
                        testUnitStrategy.RuntimeMode = ExecutionMode.Testing;
                    }
                    if (isOptimize)
                    {
                        tradeServerEmulator.CloseAllPositions();
                        testerCache.ResetCaches();
                    }
                    if (testUnitStrategy.RuntimeMode != initialMode)
                    {
                        testUnitStrategy.RuntimeMode = initialMode;
                    }
                    testUnitStrategy.Report.FinalizingStrategy = false;
                }
                if (testUnitStrategy != null)
                {
                    testUnitStrategy.Mode = TradingStrategy.ModeOff;
                }
                VendorChannel.SendMessageToVendor(new StopTestingRequest());
                if (testUnitStrategy.Report != null)
                {
                    testUnitStrategy.Report.Recalculate();
                }
                if (!testUnitStrategy.VisualizeBacktesting && !isOptimize)
                {
                    testUnitStrategy.Refresh(false);
                }
            }
            catch (Exception) { }
            finally
            {
                IsFinalizing = false;
                if ((testUnitStrategy != null) && (testUnitStrategy.Report != null))
                {
                    testUnitStrategy.Report.FinalizingStrategy = false;
                }
                RaiseTestFinished();
            }
        }
        /// <summary>
        /// Percent = (processed + out-of-session quotes) / totalQuotes × 100, truncated; e.g. 2,400
        /// processed plus 100 skipped of 10,000 gives 25%. Above 1%, the remaining time is elapsed
        /// × (100 − d) / d, so 30 s at 25% estimates 90 s left. Quotes per second use the processed
        /// count since the previous call, divided by the seconds between calls.
        /// </summary>
        private void UpdateProgress(TradingStrategy testUnitStrategy)
        {
            DateTime a = Utils.ServerTime;
            int b = testUnitStrategy.QuotesProcessed;
            double d = (b + (double)anotherSessionQuotes) / totalQuotes * 100;
            int e = (int)d;
            lastPercent = e;
            string f = null;
            string g = null;
            string h = null;
            if (d > 1)
            {
                long i = (a - startTime).Ticks;
                f = Utils.FormatTimeSpan(new TimeSpan((long)((100 - d) * i / d)),
                    TimePeriodsStringFormat.SHORT_ALL_PERIODS);
            }
            g = e + "%";
            h = Utils.FormatTimeSpan(a - startTime, TimePeriodsStringFormat.SHORT_ALL_PERIODS);
            double j = (a.Ticks - lastProgressTicks) / 10000000.0;
            int quotesInSecond = j != 0.0 ? (int)((b - lastProcessedQuotes) / j) : 0;
            var info = new BackTestingProgressInfo(0);
            info.percent = e;
            info.current = b + anotherSessionQuotes;
            info.total = totalQuotes;
            info.processedBars = g;
            info.strategyName = testUnitStrategy.Name;
            if (!(String.IsNullOrEmpty(f)))
            {
                info.estTime = f;
            }
            if (!(String.IsNullOrEmpty(h)))
            {
                info.processingTime = h;
            }
            info.quotesInSecond = quotesInSecond.ToString();
            info.tradesCount = testUnitStrategy.TradeMessages.Count.ToString();
            this.ProgressInfo = info;
            RaiseProgress(info);
            lastProgressTicks = a.Ticks;
            lastProcessedQuotes = b;
        }
        /// <summary>
        /// Publishes the idle -1 progress, switches a strategy off and drops both cache references;
        /// RunTest(bool) sets them again on the next run.
        /// </summary>
        private void ResetProgress()
        {
            ProgressInfo = new BackTestingProgressInfo(-1);
            RaiseProgress(ProgressInfo);
            if (currentProcess is TradingStrategy)
            {
                ((TradingStrategy)currentProcess).Mode = TradingStrategy.ModeOff;
            }
            sourceCache = null;
            testerCache = null;
        }
        /// <summary>
        /// Returns the module document itself when it is already XML, the parsed generated info for
        /// a C# script, and null for anything else.
        /// </summary>
        private XmlDocument GetXml(object what)
        {
            var xml = what as System.Xml.XmlDocument;
            if (xml != null)
            {
                return xml;
            }
            var cscript = what as CSharpScript;
            if (cscript != null)
            {
                xml = ScriptHosting.ScriptHost.ParseGenInfo(cscript);
            }
            return xml;
        }
        /// <summary>
        /// A null module gives null, and any failure is logged and also gives null; the class name
        /// is passed as an empty string.
        /// </summary>
        internal ScriptProcess CreateProcess(ScriptModule testMod, bool allowNetProxy)
        {
            try
            {
                if (testMod == null)
                {
                    return null;
                }
                return this.CreateProcess(testMod.TestModule, allowNetProxy, testMod.ModuleType, testMod.ExeFileName, "");
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return null;
            }
        }
        /// <summary>
        /// Builds a process in Testing mode for the project kind. An indicator is loaded, its
        /// settings read from the module's XML and its file loaded into the module store. A
        /// strategy is loaded directly. A load failure, missing XML or any other project kind gives
        /// null.
        /// </summary>
        private ScriptProcess CreateProcess(object testModule, bool allowNetProxy, ProjectType modType, string exeFileName, string className)
        {
            ScriptProcess strategy = null;
            var runtimeMode = ExecutionMode.Testing;
            switch (modType)
            {
                case ProjectType.Indicator:
                    strategy = new ScriptInstance();
                    strategy.RuntimeMode = runtimeMode;
                    var isLoadedCS = ScriptProcess.LoadProject(exeFileName, testModule, ref strategy);
                    if (isLoadedCS == LoadResult.Success)
                    {
                        var xml = this.GetXml(testModule);
                        if (xml != null)
                        {
                            strategy = TradeHistory.IndicatorManager.LoadIndicatorSettings(xml, (ScriptInstance)(object)strategy);
                        }
                        else
                        {
                            strategy = null;
                        }
                        appContext.TradeManager.ModuleStore.LoadFile(
                            exeFileName, true);
                    }
                    else
                    {
                        strategy = null;
                    }
                    break;

                case ProjectType.Strategy:
                    strategy =
                        TradingStrategy.Load(exeFileName, testModule, runtimeMode);
                    if (runtimeMode == ExecutionMode.Debug)
                    {
                        ((TradingStrategy)(object)strategy).SetRealTimeTrading(true);
                    }
                    break;

                default:
                    return null;
            }
            return strategy;
        }
        /// <summary>
        /// Takes the tester vendor from the connection, asks it for the server properties and
        /// returns the '__INIT__' list from the 'Users' property. The list is extended with the
        /// modelling schema, netting, trigger mode and day-order cancel time, when offered; these
        /// are the names RunTest(bool) later sends back. testConnection must already exist.
        /// </summary>
        internal ArrayList GetTestSettings()
        {
            vendor = testConnection.GetVendor();
            TestSettingsRequest req = new TestSettingsRequest();
            vendor.SendMessageToVendor(req);
            Hashtable users = req.GetServerProperties();
            Hashtable loginUsers = (Hashtable)(object)((DynProperty)users["Users"]).Value;
            var loginPairs = (ArrayList)loginUsers["__INIT__"];
            if (users.ContainsKey("Modelling shema"))
            {
                loginPairs.Add(users["Modelling shema"]);
            }
            if (users.ContainsKey("Netting"))
            {
                loginPairs.Add(users["Netting"]);
            }
            if (users.ContainsKey("OrderTriggerMode"))
            {
                loginPairs.Add(users["OrderTriggerMode"]);
            }
            if (users.ContainsKey("CancelDayOrdersTime"))
            {
                loginPairs.Add(users["CancelDayOrdersTime"]);
            }
            return loginPairs;
        }
        /// <summary>
        /// A strategy without CustomProperties gets the tester's defaults. Stored indicator
        /// settings are applied only to a process that has a settings key and an Indicator project
        /// type, and only inside the strategy check above.
        /// </summary>
        private void PrepareStrategySettings()
        {
            TradingStrategy a = CurrentTestStrategy;
            if (a != null)
            {
                if (a.CustomProperties == null)
                {
                    a.CustomProperties = GetTestSettings();
                }
                if (currentProcess != null)
                {
                    if (currentProcess.GetSettingsKey() != null)
                    {
                        if (currentProcess.GetProjectType() == ProjectType.Indicator)
                        {
                            IndicatorSettingsStore.Instance().Apply(currentProcess.GetSettingsKey(), (ScriptInstance)(object)currentProcess);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Interactive entry for a module. It loads the histories, announces removal of the
        /// previous indicator, prepares a C# module, and creates the process and records it on the
        /// item. An indicator gets the item's properties inside BeginLoad/EndLoad before the run. A
        /// process that fails to load ends the method quietly.
        /// </summary>
        internal void RunTest(ScriptModule testMod, StrategyItem item)
        {
            if (testMod.TestModule != null)
            {
                this.testData = LoadTestData(item, LoadingHistoryProgress);
                if (CurrentIndicator != null)
                {
                    this.RaiseScriptRemoved(CurrentIndicator);
                }
                var cscriptModule = testMod as CSharpModule;
                if (cscriptModule != null)
                {
                    cscriptModule.Prepare();
                }
                currentProcess = CreateProcess(testMod, true);
                item.ActiveProcess = currentProcess;
                if (currentProcess == null)
                {
                    return;
                }
                var curCSharpStrat = currentProcess as ScriptInstance;
                if (curCSharpStrat != null)
                {
                    var settings = item.BuildProperties(testMod);
                    curCSharpStrat.callBack(settings);
                    curCSharpStrat.BeginLoad();
                }
                if (indicatorLoaded != null)
                {
                    indicatorLoaded(CurrentIndicator);
                }
                try
                {
                    // currentModule is set only for the run, so FindProjectModule prefers it, and
                    // the finally block clears it even on failure.
                    currentModule = testMod as ProjectModule;
                    this.RunTest(currentProcess, false);
                }
                finally
                {
                    currentModule = null;
                    curCSharpStrat?.EndLoad();
                }
            }
        }
        /// <summary>
        /// Makes proc current, fills its settings, attaches the breakpoint and exception handlers
        /// and resets the debugger before running. A thread abort returns false quietly; any other
        /// exception stops the test, shows an error and is logged. A null process shows a load
        /// failure.
        /// </summary>
        internal bool RunTest(ScriptProcess proc, bool isOptimize)
        {
            currentProcess = proc;
            this.PrepareStrategySettings();
            if (currentProcess != null)
            {
                currentProcess.BreakPointRaised += this.OnBreakPointRaised;
                currentProcess.ExceptionRaised += this.HandleRuntimeException;
                DebugControllerAccess.Reset();
                try
                {
                    return RunTest(isOptimize);
                }
                catch (ThreadAbortException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    this.StopTest();
                    ShowMessage("Error during the simulation!", PlacementInfo.ErrorCaption());
                    Utils.LogException(ex);
                }
            }
            else
            {
                ShowMessage("Testing failed: unable to load file", PlacementInfo.ErrorCaption() + " - Tester");
            }
            return false;
        }
        private ProjectModule FindProjectModule(ScriptProcess sender)
        {
            return this.FindProjectModule(sender.FilePath);
        }
        internal bool IsProjectModule(ProjectModule projModule)
        {
            return this.FindProjectModule(currentProcess) == projModule;
        }
        private void OnProjectClosed(object sender, ProjectEventArgs pea)
        {

        }

        private void OnProjectOpened(object sender, ProjectEventArgs pea)
        {

        }
        /// <summary>
        /// Searches the solution's modules, case-insensitively, for one matching filename. It tries
        /// a C# module whose script class file (exe folder plus class name and '.class') matches,
        /// then a module whose exe or source file matches, then a C# project whose file name alone
        /// matches. While a test runs, only currentModule may match. Example: exe C:\p\bin\x.exe
        /// with class Foo matches c:\P\bin\Foo.class. Returns the first match or null.
        /// </summary>
        internal ProjectModule FindProjectModule(string filename)
        {
            ProjectModule a = null;
            foreach (ScriptModule curModule in ServerHost.Modules)
            {
                var tm = curModule as CSharpModule;
                if (tm != null)
                {
                    var curScript = curModule.TestModule as CSharpScript;
                    if (curScript != null)
                    {
                        var name = curScript.GetType().Name;
                        if (string.Compare(Path.Combine(Path.GetDirectoryName(tm.ExeFileName), name + ".class"), filename, true) == 0)
                        {
                            if (!isTestRunning || curModule == currentModule)
                            {
                                a = tm;
                                break;
                            }
                        }
                    }
                }
                var commonModule = curModule as ProjectModule;
                if (commonModule != null)
                {
                    if (String.Compare(commonModule.ExeFileName, filename, true) == 0 || String.Compare(commonModule.FileName, filename, true) == 0)
                    {
                        if (!isTestRunning || curModule == currentModule)
                        {
                            a = commonModule;
                            break;
                        }
                    }

                    if (commonModule.ModuleType == ProjectType.CSharp &&
                        String.Compare(Path.GetFileName(commonModule.FileName), Path.GetFileName(filename), true) == 0)
                    {
                        if (!isTestRunning || curModule == currentModule)
                        {
                            a = commonModule;
                            break;
                        }
                    }
                }
            }
            return a;
        }
        /// <summary>
        /// Raised by HandleDebugStep when a breakpoint is entered, with the file, the line and the
        /// module.
        /// </summary>
        internal event DebugStartHandler DebugStarted
        {
            add
            {
                DebugStartHandler a = StartDebugEvent;
                DebugStartHandler b;
                do
                {
                    b = a;
                    DebugStartHandler c = (DebugStartHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref StartDebugEvent, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                DebugStartHandler a = StartDebugEvent;
                DebugStartHandler b;
                do
                {
                    b = a;
                    DebugStartHandler c = (DebugStartHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref StartDebugEvent, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        internal void RaiseDebugStarted(DebugStartArgs dea)
        {
            if (StartDebugEvent != null)
            {
                StartDebugEvent(this, dea);
            }
        }
        /// <summary>
        /// Raised by HandleDebugStep when execution leaves a breakpoint.
        /// </summary>
        internal event EventHandler DebugEnded
        {
            add
            {
                EventHandler a = EndDebugEvent;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref EndDebugEvent, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                EventHandler a = EndDebugEvent;
                EventHandler b;
                do
                {
                    b = a;
                    EventHandler c = (EventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref EndDebugEvent, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        protected void RaiseDebugEnded()
        {
            if (this.EndDebugEvent != null)
            {
                this.EndDebugEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Pumps Windows messages at most once every 2 s of server time, so frequent calls from an
        /// indicator run do not pump on every step.
        /// </summary>
        private void ProcessUiEvents()
        {
            DateTime now = Utils.ServerTime;
            if (lastUiUpdate.AddMilliseconds(2000.0) < now)
            {
                Application.DoEvents();
                lastUiUpdate = now;
            }
        }
        /// <summary>
        /// Called from the script at each debuggable step. It resolves the script's module once and
        /// caches it in sender.Tag. When a test runs or the debugger is active and the breakpoint
        /// is accepted, it reports progress, raises DebugStarted and QuoteProcessed, then blocks
        /// until the step mode leaves Free; a module that needs compilation marks the debugger
        /// stopped. Without a module or session it only waits out a pause. The returned step mode
        /// tells the script how to continue.
        /// </summary>
        internal void HandleDebugStep(ScriptProcess sender,
            BreakpointInfo bpInfo,
            DataSnapshotProvider getDataSnapShot,
            out StepMode newDebuggingStep)
        {
            lock (debugLock)
            {
                var script = sender.Tag as ProjectModule;
                if (script == null)
                {
                    sender.Tag = script = this.FindProjectModule(sender.FilePath);
                }
                if (script != null && (isTestRunning || debugController.IsActive))
                {
                    if (bpInfo != null &&
                        debugController.TryEnterBreakpoint(bpInfo, sender, script, getDataSnapShot))
                    {
                        var ss = sender as TradingStrategy;
                        if (ss != null)
                        {
                            this.UpdateProgress(ss);
                        }
                        this.RaiseDebugStarted(new DebugStartArgs(sender.FilePath, bpInfo.Line, script));
                        if (OnQuoteProcessed != null)
                        {
                            OnQuoteProcessed(quote1Message, currentItem);
                        }
                        debugController.DebuggingStep = StepMode.Free;
                        // Waits in 10 ms steps; for indicators, Windows messages are also pumped
                        // on each pass.
                        while (debugController.DebuggingStep == StepMode.Free)
                        {
                            if (this.isIndicator)
                            {
                                Application.DoEvents();
                            }
                            Thread.Sleep(10);
                        }
                        if (script.NeedCompilation)
                        {
                            debugController.IsStopped = true;
                        }
                        this.RaiseDebugEnded();
                    }
                    else if (this.isIndicator)
                    {
                        this.ProcessUiEvents();
                    }
                }
                else
                {
                    while (TestingPause)
                    {
                        Thread.Sleep(50);
                    }
                }
                newDebuggingStep = debugController.DebuggingStep;
            }
        }
        internal event OptimizationEventHandler ExceptionOccurred
        {
            add
            {
                OptimizationEventHandler a = ExceptionEvent;
                OptimizationEventHandler b;
                do
                {
                    b = a;
                    OptimizationEventHandler c = (OptimizationEventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref ExceptionEvent, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                OptimizationEventHandler a = ExceptionEvent;
                OptimizationEventHandler b;
                do
                {
                    b = a;
                    OptimizationEventHandler c = (OptimizationEventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref ExceptionEvent, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        protected void RaiseExceptionOccurred(ModuleMessageEventArgs eea)
        {
            if (ExceptionEvent != null)
            {
                ExceptionEvent(this, eea);
            }
        }
        /// <summary>
        /// Reports script exceptions only from processes that are not in RealTime mode and whose
        /// Tag is a module. stop follows the builder's StopOnException setting. With a breakpoint,
        /// the report carries file and line; otherwise only the file, and an empty message is not
        /// reported.
        /// </summary>
        internal void HandleRuntimeException(ScriptProcess sender, BreakpointInfo breakPoint, string excMessage, out bool stop)
        {
            stop = false;
            if (sender == null || sender.CurrentMode == ExecutionMode.RealTime)
            {
                return;
            }
            if (!(sender.Tag is ProjectModule))
            {
                return;
            }
            if (builderSettings != null)
            {
                stop = builderSettings.StopOnException;
            }
            if (breakPoint != null)
            {
                this.RaiseExceptionOccurred(new ModuleMessageEventArgs(excMessage, sender.FilePath, breakPoint.Line));
                return;
            }
            if (!String.IsNullOrEmpty(excMessage) && sender != null)
            {
                this.RaiseExceptionOccurred(new ModuleMessageEventArgs(excMessage, sender.FilePath));
            }
        }
        internal event ItemEventHandler ScriptAdded
        {
            add
            {
                ItemEventHandler a = AddScriptEvent;
                ItemEventHandler b;
                do
                {
                    b = a;
                    ItemEventHandler c = (ItemEventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref AddScriptEvent, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                ItemEventHandler a = AddScriptEvent;
                ItemEventHandler b;
                do
                {
                    b = a;
                    ItemEventHandler c = (ItemEventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref AddScriptEvent, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Strategies go to every ScriptAdded handler. Other scripts go only to handlers whose
        /// target is the back tester panel, invoked through DynamicInvoke; with no panel the
        /// arguments come back unhandled, and failures are logged. Returns null for a null script,
        /// otherwise the arguments, so the caller can read Cancel.
        /// </summary>
        protected ScriptCancelEventArgs RaiseScriptAdded(ScriptInstance indicator)
        {
            if (indicator == null)
            {
                return null;
            }
            var eventCancelArgs = new ScriptCancelEventArgs(indicator);
            if (indicator is TradingStrategy)
            {
                if (this.AddScriptEvent != null)
                {
                    this.AddScriptEvent(this, eventCancelArgs);
                }
            }
            else
            {
                try
                {
                    var curAO = TesterWorkspace.Instance;
                    if (curAO.BackTesterPanel == null)
                    {
                        return eventCancelArgs;
                    }
                    var dels = AddScriptEvent.GetInvocationList();
                    for (int i = 0; curAO != null && i < dels.Length; i++)
                    {
                        if (dels[i].Target == curAO.BackTesterPanel)
                        {
                            dels[i].DynamicInvoke(new object[] { this, eventCancelArgs });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
            return eventCancelArgs;
        }
        internal event ItemEventHandler ScriptRemoved
        {
            add
            {
                ItemEventHandler a = RemoveScriptEvent;
                ItemEventHandler b;
                do
                {
                    b = a;
                    ItemEventHandler c = (ItemEventHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref RemoveScriptEvent, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                ItemEventHandler a = RemoveScriptEvent;
                ItemEventHandler b;
                do
                {
                    b = a;
                    ItemEventHandler c = (ItemEventHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref RemoveScriptEvent, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Notifies handlers about the removed script; unlike ScriptAdded, the arguments' Cancel is
        /// never read.
        /// </summary>
        protected void RaiseScriptRemoved(ScriptInstance indicator)
        {
            if (this.RemoveScriptEvent != null)
            {
                this.RemoveScriptEvent(this, new ScriptCancelEventArgs(indicator));
            }
        }
        /// <summary>
        /// Raised by CompleteTest, and only while a run is active.
        /// </summary>
        internal event OptimizationStoppedHandler OptimizationStopping
        {
            add
            {
                OptimizationStoppedHandler a = OptimizationStopped;
                OptimizationStoppedHandler b;
                do
                {
                    b = a;
                    OptimizationStoppedHandler c = (OptimizationStoppedHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OptimizationStopped, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                OptimizationStoppedHandler a = OptimizationStopped;
                OptimizationStoppedHandler b;
                do
                {
                    b = a;
                    OptimizationStoppedHandler c = (OptimizationStoppedHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OptimizationStopped, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Resets progress and drops the caches first, then completes the test, which notifies
        /// OptimizationStopping when a run was active.
        /// </summary>
        internal void AbortOptimization()
        {
            this.ResetProgress();
            this.CompleteTest();
        }
        /// <summary>
        /// Runs a strategy on already loaded data without loading any history; the strategy is
        /// forced into Testing mode first.
        /// </summary>
        internal bool RunTest(TradingStrategy strat, CashItemWindow data, bool isOptimize)
        {
            testData = data;
            currentProcess = strat;
            strat.RuntimeMode = ExecutionMode.Testing;
            return RunTest(currentProcess, isOptimize);
        }
        /// <summary>
        /// Main entry from the builder. It reloads the module file, finds its cache entry, and
        /// validates and prepares an optimization when the build mode is Optimization. It replaces
        /// the previous process with a new one, configures a strategy from the item and loads its
        /// history, then starts the optimization or runs a single test. The finally block ends
        /// loading and clears currentItem and currentModule on every path, including early returns.
        /// </summary>
        internal bool RunTest(StrategyItem item, ScriptModule module)
        {
            try
            {
                this.currentModule = module as ProjectModule;
                var addonsInfo = TesterWorkspace.Instance;
                if (addonsInfo != null)
                {
                    addonsInfo.IsAnimationEnabled();
                }
                bool updateImmediately = (addonsInfo != null) ? addonsInfo.IsUpdateImmediately() : false;
                // Without a workspace, the speed defaults to 1; RunQuoteEmulator skips throttling
                // only for speed 2.
                int optimizationSpeed = (addonsInfo != null) ? (int)addonsInfo.BuildMode : 1;
                TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore.LoadFile(module.ExeFileName, true);
                // The module file cache entry was loaded again just above, so the lookup by the
                // module's file (an entry's original file) finds the new one.
                string exeFileName = module.ExeFileName;
                optimizationModule = null;
                var finf = TradeHistory.TradeApplication.Instance.TradeManager.ModuleStore.FindByKey(exeFileName, module.ModuleType);
                object testModule = (finf != null) ? finf.Document : null;
                if (testModule != null)
                {
                    this.RaiseOptimizationStarting(item);
                    // Build mode Optimization selects an autonomous optimization; saving
                    // walk-forward results follows item.UseWalkForward whenever a workspace
                    // exists.
                    bool isAutonomous = (addonsInfo != null) ? addonsInfo.BuildMode == RssManagement.BuildMode.Optimization : false;
                    bool isSaveResult = (addonsInfo != null) ? item.UseWalkForward : false;
                    if (isAutonomous)
                    {
                        bool optimizationOk = false;
                        // A failed validation returns false before any process is created.
                        ValidateOptimization(item, ref optimizationOk);
                        if (!optimizationOk)
                        {
                            return false;
                        }
                        optimizationModule = finf;
                    }
                    if (CurrentIndicator != null)
                    {
                        this.RaiseScriptRemoved(CurrentIndicator);
                    }
                    ScriptInstance chart = this.CurrentIndicator;
                    if (chart != null && chart.Parent != null && chart.Parent != null)
                    {
                        TradeHistory.TradeApplication.Instance.TradeManager.RemoveIndicator(chart, true);
                    }
                    // The old process is disposed only while the item still holds it as its tested
                    // strategy.
                    if (item.TestedStrategy == currentProcess && currentProcess != null)
                    {
                        currentProcess.Dispose();
                    }
                    ProjectType projType = (finf != null) ? finf.Kind : ProjectType.Empty;
                    currentProcess = this.CreateProcess(testModule, true, projType, finf?.FileName, finf?.OriginalFileName);
                    currentProcess.UpdateImmediately = updateImmediately;
                    currentProcess.OptimizationSpeed = optimizationSpeed;
                    ((ScriptInstance)(object)currentProcess).BeginLoad();
                    item.ActiveProcess = currentProcess;
                    System.Collections.ArrayList settings = item.BuildProperties(module);
                    object optAlgo = null;
                    TradingStrategy testUnitStrategy = currentProcess as TradingStrategy;
                    if (testUnitStrategy != null)
                    {
                        currentItem = item;
                        if (isAutonomous)
                        {
                            item.RunCount = item.RunCount + 1;
                            item.OptimizedStrategy = testUnitStrategy;
                            PrepareOptimization(item, testUnitStrategy, ref optAlgo);
                        }
                        // The quote cache is reset with true before set-up; the strategy then
                        // takes the tester's defaults, then the item's properties, period and
                        // visualization setting.
                        testerQuoteCache.ResetCaches(true);
                        testUnitStrategy.CustomProperties = TesterHost.Instance.Tester.GetTestSettings();
                        testUnitStrategy.callBack(settings);
                        testUnitStrategy.TimeFrameInfo = testUnitStrategy.TimeFrameInfo.With(item.TimeFrameInfo.Period);
                        testUnitStrategy.RuntimeMode = ExecutionMode.Testing;
                        testUnitStrategy.VisualizeBacktesting = addonsInfo == null || addonsInfo.VisualizeBacktesting;
                        try
                        {
                            TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Loading history..."));
                            // A thread abort during loading is logged as a user cancel. The
                            // runtime raises the abort again after the catch block, so the method
                            // does not go on, but the finally block still runs.
                            loadingHistory = true;
                            if (!isAutonomous && !testUnitStrategy.UpdateImmediately)
                            {
                                this.RaiseLoadingHistoryStarted();
                            }
                            testUnitStrategy.TimeFrameInfo = item.TimeFrameInfo;
                            this.testData = LoadTestData(item, this.LoadingHistoryProgress);
                        }
                        catch (ThreadAbortException)
                        {
                            if (!isAutonomous && !testUnitStrategy.UpdateImmediately)
                            {
                                this.RaiseLoadingHistoryEnded();
                            }
                            TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Cancelled by user..."));
                        }
                        item.TestedStrategy = testUnitStrategy;
                        if (addonsInfo != null)
                        {
                            addonsInfo.SetActiveItem(item);
                        }
                    }
                    // The default cache's optimization mode and Utils.IsOptimizing are set for
                    // both kinds of run, to false for a single test.
                    TradeHistory.TradeApplication.Instance.TradeManager.DCache.SetOptimizationMode(isAutonomous);
                    Utils.IsOptimizing = isAutonomous;
                    if (currentProcess != null)
                    {
                        if (isAutonomous)
                        {
                            // optAlgo stays null when PrepareOptimization produced no algorithm,
                            // which is reported as no strategies to optimize.
                            if (optAlgo == null)
                            {
                                this.ShowMessage(Charting.Localization2.Translate("optimizer.nostrategies"), PlacementInfo.ErrorCaption());
                                return false;
                            }
                            // A test that is still running is completed before the optimization
                            // starts.
                            if (IsTestRunning)
                            {
                                this.CompleteTest();
                            }
                            bool isOk = false;
                            StartOptimization(optAlgo, testData, item, isSaveResult, ref isOk);
                            return isOk;
                        }
                        else
                        {
                            return this.RunTest(currentProcess, false);
                        }
                    }
                }
            }
            finally
            {
                if (currentProcess != null)
                {
                    ((ScriptInstance)(object)currentProcess).EndLoad();
                }
                currentItem = null;
                currentModule = null;
            }
            return false;
        }
        /// <summary>
        /// Loads the main instrument's histories and each additional instrument's into one window.
        /// Null histories are skipped, as are histories whose instrument, period and type equal one
        /// already loaded. For a preset range, the window's start is moved back by the range's days
        /// from the end date; a custom range keeps the item's dates and marks the window loaded.
        /// LoadHistory shifts each request's start the same way.
        /// </summary>
        internal static CashItemWindow LoadTestData(StrategyItem item, LoadingProgressHandler LoadingHistoryProgress)
        {
            DateTime startTime = item.FromDate;
            DateTime stopTime = item.ToDate;
            if (item.Range != RangeType.Custom)
            {
                Utils.ShiftStartTime(ref startTime, stopTime, BuilderSettings.RangeToDays(item.Range));
            }
            var mthost = TradeHistory.TradeApplication.Instance.TradeManager.ActiveCache;
            var allDesc = TradeHistory.TradeApplication.Instance.TradeManager;
            var tt = item.TimeFrameInfo;
            // useOnlyTrades holds only for history type 4.
            bool useOnlyTrades = item.Instrument.DefaultChartHistoryType == 4;
            CashItem nogChart = null;
            var history = new List<CashItem>(
                    LoadHistories(item, tt, item.Instrument.DefaultChartHistoryType, allDesc, mthost, item.Instrument,
                    item.FromDate, item.ToDate, item.Range == RangeType.Custom,
                    BuilderSettings.RangeToDays(item.Range),
                    LoadingHistoryProgress
                    , useOnlyTrades
                    ));
            for (int k = 0; k < item.AdditionalData.Count; k++)
            {
                var addingCashItem = item.AdditionalData[k];
                int loadType = addingCashItem.HistoryType;
                if (loadType == 0)
                {
                    loadType = item.Instrument.DefaultChartHistoryType;
                }
                if (loadType == 1 && item.Instrument.DefaultChartHistoryType == 1000)
                {
                    loadType = 1000; //get both trades and quotes for the ask/bid additional instrument
                }
                mthost = TradeHistory.TradeApplication.Instance.TradeManager.ActiveCache;
                bool usesOnlyTrades = loadType == 4;
                var histories = LoadHistories(item, tt, loadType, allDesc, mthost, addingCashItem.instrument,
                        item.FromDate, item.ToDate, item.Range == RangeType.Custom,
                        BuilderSettings.RangeToDays(item.Range),
                        LoadingHistoryProgress
                        , usesOnlyTrades
                        );
                // An additional history is skipped when one with the same instrument description
                // (compared with ==), period and history type is already in the list.
                foreach (var addingHistoryItem in histories)
                {
                    if (addingHistoryItem == null)
                    {
                        continue;
                    }
                    if (history.FirstOrDefault(x =>
                        addingHistoryItem.InstrumentDescription == x.InstrumentDescription &&
                        addingHistoryItem.Period == x.Period &&
                        addingHistoryItem.HistoryType == x.HistoryType) != null)
                    {
                        continue;
                    }
                    history.Add(addingHistoryItem);
                }
                // For the additional entry at SymbolIndex (the instrument the back tester's chart
                // shows), the main chart is the history matching the item's period and the main
                // instrument's default type. Failing that, a tester-route cache item is built from
                // its first history. With no match MainItem stays null, and RunTest falls back to
                // the result data.
                if (item.SymbolIndex >= 0 && k == item.SymbolIndex)
                {
                    var cache = TradeHistory.TradeApplication.TradePanel.TradeManager.GetQuoteCache(RouteNames.TESTER.ToString());
                    foreach (var h in histories)
                    {
                        if (item.TimeFrameInfo.Period == h.Period &&
                            item.Instrument.DefaultChartHistoryType == h.HistoryType)
                        {
                            nogChart = h;
                            break;
                        }
                    }
                    if (nogChart == null && histories.Length > 0 && histories[0].GetInstrument() != null)
                    {
                        var h = histories[0];
                        var nogDescr = 
                            h.InstrumentDescription.ChangeRouteToTESTER();
                        nogChart = cache[nogDescr,
                            h.TimeFrame.With
                            (item.TimeFrameInfo.Period,
                            item.Instrument.DefaultChartHistoryType)];
                    }
                }
            }
            return new CashItemWindow(history) { StartTime = startTime, EndTime = stopTime, IsLoaded = item.Range == RangeType.Custom, MainItem = nogChart };
        }
        /// <summary>
        /// In silent mode nothing is shown, and only the latest message is kept in pendingMessage.
        /// </summary>
        private void ShowMessage(string message, string caption)
        {
            if (!Utils.IsSilentMode)
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, caption);
            }
            else
            {
                pendingMessage = message;
            }
        }
        /// <summary>
        /// Loads one history for the tester: the bars of the range, as the quote cache's vendor
        /// gives them, come back in a new CashItem built from a new list.
        /// </summary>
        private static CashItem LoadHistory(StrategyItem item, BarData.TimeFrameInfo info,
            int historyType,
            CacheManager md,
            QuoteCache quoteCashe,
            IInstrument ins, DateTime startTime, DateTime stopTIme,
            bool customTimeRange, int daysCount,
            LoadingProgressHandler LoadingHistoryProgress)
        {
            int periodId = info.Period;
            TesterHost.Instance.BuilderSettings.Log(Charting.Localization2.Translate("builder.Tester.Loading history") +
                " " + ins.ShortName + " " + info.ToString());
            if (LoadingHistoryProgress != null)
            {
                LoadingHistoryProgress("");
            }
            if (!customTimeRange)
            {
                Utils.ShiftStartTime(ref startTime, stopTIme, daysCount);
            }
            // The range is converted to UTC ticks and then adjusted by Utils.AdjustHistoryRange
            // for the instrument.
            long fi = startTime.ToUniversalTime().Ticks;
            long ti = stopTIme.ToUniversalTime().Ticks;
            var sp = TradeHistory.TradeApplication.Instance.Session.SelectedSpreadPlan;
            Utils.AdjustHistoryRange(ref fi, ref ti, ins?.InstrumentDescription, null, null, false, customTimeRange);
            var cs = new BarData.HistoryRequest();
            cs.Options = new BarData.TimeFrameInfo(periodId, historyType, sp);
            cs.StartTicks = fi;
            cs.EndTicks = ti;
            cs.SetInstrument(ins);
            // The request carries the current user's account id, or an empty string when there is
            // no account.
            cs.InstrumentsAccount = md?.DCache?.GetCurrentUser()?.Account != null ? md.DCache.GetCurrentUser().Account.AccountId : "";
            if (customTimeRange)
            {
                // For a custom range, IsLargeData gets the whole days between the dates; e.g. 1
                // March 12:00 to 4 March 06:00 gives 2.
                daysCount = (stopTIme - startTime).Days;
            }
            if (IsLargeData(item, periodId, daysCount))
            {
                var tqc = new StreamingCashItem(ins?.InstrumentDescription, quoteCashe, new BarData.TimeFrameInfo(info.Period, historyType, sp));
                tqc.Load(cs);
                return tqc;
            }
            List<BarData.BaseInterval> bars = null;
            // CallOnReload fills bars for the request; a null result becomes an empty series.
            quoteCashe.CallOnReload(ref bars, cs);
            var readyCash = new BarData.ExportedHistorySeries(ins?.InstrumentDescription, quoteCashe,
                new BarData.TimeFrameInfo(periodId, historyType, sp), bars ?? new List<BarData.BaseInterval>(), 0);
            return readyCash;
        }
        /// <summary>
        /// Decides whether history is loaded in parts (StreamingCashItem) rather than in one request. The day count is
        /// multiplied by the number of instruments, main plus additional. Period 1 streams from 365
        /// instrument-days and period 0 from 10, so period 0 over 4 days with 2 additional
        /// instruments gives 12 and streams. Other periods never stream.
        /// </summary>
        private static bool IsLargeData(StrategyItem item, int period, int daysCount)
        {
            double iterationCount = 1 + item.AdditionalData.Count;
            if (period == 1)
            {
                return daysCount * iterationCount >= 365;
            }
            return period == 0 && daysCount * iterationCount >= 10;
        }
        /// <summary>
        /// Loads the requested history type and, unless only trades are wanted, two companion
        /// types. Type 4 or a first history with period 0 adds 1000 and 1; type 1 adds 1000 and 4;
        /// type 1000 adds 1 and 4. Any other type returns an empty array.
        /// </summary>
        private static CashItem[] LoadHistories(StrategyItem item, BarData.TimeFrameInfo info,
            int historyType,
            CacheManager md,
            QuoteCache quoteCashe,
            IInstrument ins, DateTime startTime, DateTime stopTIme,
            bool customTimeRange, int daysCount,
            LoadingProgressHandler LoadingHistoryProgress, bool useOnlyTrades)
        {
            var firstHistory = LoadHistory(item, info, historyType, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress);
            if (useOnlyTrades)
            {
                return new CashItem[] { firstHistory };
            }
            if (historyType == 4 || firstHistory.Period == 0)
            {
                var additionalHistory = LoadHistory(item, info, 1000, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress); //get quotes
                var tradesHistory = LoadHistory(item, info, 1, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress); //get trades
                return new CashItem[] { firstHistory, additionalHistory, tradesHistory };
            }
            if (historyType == 1)
            {
                var askBidHistory = LoadHistory(item, info, 1000, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress); //get quotes
                var ohlcvHistory = LoadHistory(item, info, 4, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress);
                return new CashItem[] { firstHistory, askBidHistory, ohlcvHistory };
            }
            if (historyType == 1000)
            {
                var tradesHistory = LoadHistory(item, info, 1, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress); //get trades
                var ohlcvHistory = LoadHistory(item, info, 4, md, quoteCashe, ins, startTime, stopTIme, customTimeRange, daysCount, LoadingHistoryProgress);
                return new CashItem[] { firstHistory, tradesHistory, ohlcvHistory };
            }
            return new CashItem[0];
        }
        /// <summary>
        /// Raised from the replay's LastResult callback and from HandleDebugStep with the latest
        /// quote and the current item.
        /// </summary>
        public event QuoteProcessedHandler QuoteProcessed
        {
            add
            {
                QuoteProcessedHandler a = OnQuoteProcessed;
                QuoteProcessedHandler b;
                do
                {
                    b = a;
                    QuoteProcessedHandler c = (QuoteProcessedHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OnQuoteProcessed, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                QuoteProcessedHandler a = OnQuoteProcessed;
                QuoteProcessedHandler b;
                do
                {
                    b = a;
                    QuoteProcessedHandler c = (QuoteProcessedHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OnQuoteProcessed, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Receives every progress snapshot, including the -1 idle value from CompleteTest and
        /// ResetProgress.
        /// </summary>
        public event BacktestProgressHandler ProgressIncremented
        {
            add
            {
                BacktestProgressHandler a = OnProgresInc;
                BacktestProgressHandler b;
                do
                {
                    b = a;
                    BacktestProgressHandler c = (BacktestProgressHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OnProgresInc, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                BacktestProgressHandler a = OnProgresInc;
                BacktestProgressHandler b;
                do
                {
                    b = a;
                    BacktestProgressHandler c = (BacktestProgressHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OnProgresInc, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Raised by RunTest(StrategyItem, ScriptModule) once the module document is found, for
        /// single tests as well as optimizations.
        /// </summary>
        public event OptimizationStartingHandler OptimizationStarting
        {
            add
            {
                OptimizationStartingHandler a = OnOptimizationStarted;
                OptimizationStartingHandler b;
                do
                {
                    b = a;
                    OptimizationStartingHandler c = (OptimizationStartingHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OnOptimizationStarted, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                OptimizationStartingHandler a = OnOptimizationStarted;
                OptimizationStartingHandler b;
                do
                {
                    b = a;
                    OptimizationStartingHandler c = (OptimizationStartingHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OnOptimizationStarted, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        /// <summary>
        /// Raised by RunTest(bool) for visualized interactive runs, with the current item and the
        /// series to show.
        /// </summary>
        public event AnimationHandler AnimationStarting
        {
            add
            {
                AnimationHandler a = OnAnimationStarted;
                AnimationHandler b;
                do
                {
                    b = a;
                    AnimationHandler c = (AnimationHandler)(object)Delegate.Combine(b, value);
                    a = Interlocked.CompareExchange(ref OnAnimationStarted, c, b);
                }
                while ((object)a != (object)b);
            }
            remove
            {
                AnimationHandler a = OnAnimationStarted;
                AnimationHandler b;
                do
                {
                    b = a;
                    AnimationHandler c = (AnimationHandler)(object)Delegate.Remove(b, value);
                    a = Interlocked.CompareExchange(ref OnAnimationStarted, c, b);
                }
                while ((object)a != (object)b);
            }
        }
        internal void RaiseOptimizationStarting(StrategyItem item)
        {
            if (OnOptimizationStarted != null)
            {
                OnOptimizationStarted(item);
            }
        }
        public void RaiseProgress(BackTestingProgressInfo info)
        {
            if (OnProgresInc != null)
            {
                OnProgresInc(info);
            }
        }
        internal bool IsWalkForward
        {
            get
            {
                return isWalkForward;
            }
        }
        /// <summary>
        /// The autonomous optimization (BackTester.Optimization.cs): its optimizer and walk-forward
        /// runner, the parameter check, the algorithm set-up and the run. Without that part an
        /// optimization is refused and the single test runs alone.
        /// </summary>
        partial void CreateOptimizer();
        /// <summary>
        /// Called by Dispose after the debugger and the module notifications are released.
        /// </summary>
        partial void DisposeOptimizer();
        /// <summary>
        /// Called by RecreateStrategy with each new instance, before the previous one is disposed.
        /// </summary>
        partial void SetTaskStrategy(TradingStrategy strat);
        /// <summary>
        /// Called before any process is created; leaving isValid false makes RunTest(StrategyItem,
        /// ScriptModule) return false.
        /// </summary>
        partial void ValidateOptimization(StrategyItem item, ref bool isValid);
        /// <summary>
        /// Receives the new strategy after RunCount is incremented; an algorithm left null is later
        /// reported as no strategies.
        /// </summary>
        partial void PrepareOptimization(StrategyItem item, TradingStrategy testUnitStrategy, ref object algorithm);
        /// <summary>
        /// Receives the loaded test data; isOk becomes the result of RunTest(StrategyItem,
        /// ScriptModule).
        /// </summary>
        partial void StartOptimization(object algorithm, CashItemWindow testData, StrategyItem item, bool isSaveResult, ref bool isOk);
    }
}
