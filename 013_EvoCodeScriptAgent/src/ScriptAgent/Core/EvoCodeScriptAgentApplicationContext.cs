/*
 * Runs a hidden WinForms agent process that takes commands over a message channel bound to its
 * form's window handle, queues them to a MessageProcessor, and runs back tests on background
 * threads. Main checks the environment, builds the app, initializes the trading application and
 * its session, sets isReady, and then runs the message loop. A BACKTESTING_TASK message stores a
 * BackTestingResultInfo under the input's ID and starts RunBacktest, which waits for readiness and
 * for a DATACACHE_COMPLETE message before running the strategy. Clients then read results with
 * GET_BACKTESTING_RESULT. A half-second timer copies runner progress into the active result and
 * exits the process after three minutes without activity.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;

namespace ScriptAgent.Core {
    partial class EvoCodeScriptAgentApp : ApplicationContext {
        /// <summary>
        /// The form is never shown. Its handle identifies this agent: a message with a
        /// FilterHandleID other than -1 must equal it, and the form is the control passed when
        /// sending replies.
        /// </summary>
        internal Form mainForm = null;
        private int processId = 0;
        public bool isReady = false;
        private System.Threading.Timer activityTimer;
        /// <summary>
        /// Three minutes is 3 × 600,000,000 = 1,800,000,000 ticks, compared against differences of
        /// server-time ticks.
        /// </summary>
        private const long InactivityTimeoutTicks = TimeSpan.TicksPerMinute * 3;
        /// <summary>
        /// Refreshed by each BACKTESTING_TASK message and by every timer tick while a run is
        /// active, so the inactivity countdown only starts after the last run ends.
        /// </summary>
        internal long lastActivityTicks = Utils.ServerTime.Ticks;
        /// <summary>
        /// Keyed by InputData.ID. Results stay here after a run finishes, so GET_BACKTESTING_RESULT
        /// can still return them.
        /// </summary>
        internal Dictionary<string, BackTestingResultInfo> backTestingResults = new Dictionary<string, BackTestingResultInfo>();
        internal string activeBacktestId = null;
        public EvoCodeScriptAgentMessage backtestRequest = null;
        public bool dataCacheComplete = false;
        /// <summary>
        /// Replaced with a new list at the start of each WaitForDataCache call. Tasks added by the
        /// default command case before that point are not waited on.
        /// </summary>
        private List<Task> pendingTasks = new List<Task>();
        internal bool isBacktestRunning = false;
        /// <summary>
        /// Message IDs awaiting a reply. The value stays null until UpdateMessage stores the reply.
        /// </summary>
        private ConcurrentDictionary<long, EvoCodeScriptAgentMessage> pendingResponses =
            new ConcurrentDictionary<long, EvoCodeScriptAgentMessage>();

        /// <summary>
        /// The endpoint is attached to the form's window handle, the agent channel is registered,
        /// and then the receive handler is added. After that the timer is started, firing first
        /// after 500 ms and then every 500 ms on a thread-pool thread.
        /// </summary>
        public EvoCodeScriptAgentApp() {
            mainForm = new Form();
            mainForm.CreateControl();
            ae = new MessageProcessor(this);
            processId = Process.GetCurrentProcess().Id;
            v = new __n779c7b43a41884833fa1d763.ChannelEndpoint();
            v.AssignHandle(mainForm.Handle);
            v.GetChannels().Register(__nace610bb5dc23c8bbc321a66.AgentChannels.GetAgentChannel());
            v.AddReceivedHandler(OnMessageReceived);
            activityTimer = new System.Threading.Timer(OnTimerTick);
            activityTimer.Change(500, 500);
        }

        private void OnTimerTick(object obj) {
            // Runs on each tick, whether or not a back test is active.
            Builder.BuilderManager.ResumeDebugger();
            DateTime c = Utils.ServerTime;
            // Only while the builder's runner reports IsRunning and a back test ID is set does the
            // tick count as activity and copy the runner's progress into that ID's result.
            if (Builder.BuilderManager.Instance != null && Builder.BuilderManager.Instance.Runner != null && Builder.BuilderManager.Instance.Runner.IsRunning && !string.IsNullOrEmpty(activeBacktestId)) {
                lastActivityTicks = c.Ticks;
                BackTestingResultInfo h = null;
                if (backTestingResults.TryGetValue(activeBacktestId, out h))
                    h.progressInfo = Builder.BuilderManager.Instance.Runner.Progress;
            }
            // Example: if the last activity was at 10:00:00 and nothing runs afterwards, the first
            // tick after 10:03:00 ends the message loop.
            if (c.Ticks - lastActivityTicks > InactivityTimeoutTicks) {
                Application.Exit();
            }
        }

        /// <summary>
        /// Accepts only agent-channel messages whose data is an EvoCodeScriptAgentMessage. Handling
        /// is deferred to the processor's queue rather than done on the receiving thread.
        /// </summary>
        private void OnMessageReceived(object sender, __n779c7b43a41884833fa1d763.__neb2a904fc9f35c2c79eb0124 e) {
            if (e.GetChannel() == __nace610bb5dc23c8bbc321a66.AgentChannels.GetAgentChannel()) {
                if (e.GetData() is EvoCodeScriptAgentMessage msg) {
                    // -1 addresses every agent. Any other value must match this form's handle, or
                    // the message is dropped.
                    if (msg.FilterHandleID != -1 && msg.FilterHandleID != (int)mainForm.Handle)
                        return;
                    ae.Push(msg);
                }
            }
        }

        /// <summary>
        /// obj is the object[] { result, data } built by the BACKTESTING_TASK case.
        /// </summary>
        internal void RunBacktest(object obj) {
            BackTestingResultInfo result = (BackTestingResultInfo)((object[])obj)[0];
            InputData data = (InputData)((object[])obj)[1];
            int retrayCounter = 0;
            // The loop sleeps before counting, so it gives up on the 51st check, after about 5.1
            // seconds.
            while (!isReady) {
                Thread.Sleep(100);
                retrayCounter++;
                if (retrayCounter > 50) {
                    result.ErrorMsg = "Agent is not ready";
                    result.Success = false;
                    isBacktestRunning = false;
                    return;
                }
            }
            // Called outside the try block below. A failure here only sets the error fields and
            // clears isBacktestRunning.
            if (!WaitForDataCache()) {
                result.ErrorMsg = "Can't receive datacahce";
                result.Success = false;
                isBacktestRunning = false;
                return;
            }
            try {
                try {
                    // Sets the worker thread count from the request before the strategy runner
                    // starts.
                    Utils.SetThreadCount(data.MaxEvoCodeScriptAgentCount);
                    result.Success = Strategies.StrategyRunner.Instance.Run(data);
                    result.ErrorMsg = Strategies.StrategyRunner.Instance.ErrorMessage;
                    result.Finished = true;
                } catch (Exception e) {
                    result.ErrorMsg = "Backtesting finished with error: " + e.Message;
                    result.Success = false;
                }
            } finally {
                // Clearing the ID stops the timer from treating the runner as activity, so the
                // three-minute exit countdown begins. This block also runs when STOP_BACKTESTING
                // aborts the thread.
                activeBacktestId = null;
                result.backTestingThread = null;
                isBacktestRunning = false;
            }
        }

        /// <summary>
        /// Resets the completion flag, then polls it once a second for up to five minutes. Next it
        /// waits for every data-cache task queued since the reset, and finally polls the session's
        /// IsReady. A DATACACHE_COMPLETE handled before the reset is not counted.
        /// </summary>
        private bool WaitForDataCache() {
            pendingTasks = new List<Task>();
            dataCacheComplete = false;
            int timeOutInMinutes = 5;
            DateTime st = DateTime.UtcNow;
            while (!dataCacheComplete) {
                Thread.Sleep(1000);
                if ((DateTime.UtcNow - st).TotalMinutes >= timeOutInMinutes)
                    return false;
            }
            Task.WaitAll(pendingTasks.ToArray());
            // The agent's data cache is its own session's (logged in with the saved connection): the run waits for it
            // within the same five minutes.
            return TradeHistory.ThreadRunner.PollUntil(1000, timeOutInMinutes * 60, false, () => global::Charting.UserSession.Current.IsReady);
        }

        /// <summary>
        /// Called from the processor's queue thread while RunBacktest may be waiting on the same
        /// list.
        /// </summary>
        public void AddPendingTask(Task task) {
            pendingTasks.Add(task);
        }

        /// <summary>
        /// Registers a null placeholder and polls until UpdateMessage fills it or PollUntil gives
        /// up. The entry is then removed whether or not a reply came, and the reply itself is not
        /// returned.
        /// </summary>
        private void WaitForResponse(long msgID) {
            pendingResponses.TryAdd(msgID, null);
            TradeHistory.ThreadRunner.PollUntil(10, 100, false, () => {
                EvoCodeScriptAgentMessage m = null;
                pendingResponses.TryGetValue(msgID, out m);

                return m != null;
            });

            EvoCodeScriptAgentMessage msg;
            pendingResponses.TryRemove(msgID, out msg);
        }

        internal void UpdateMessage(EvoCodeScriptAgentMessage am) {
            // Replaces only a null placeholder. Replies for unregistered IDs, and second replies
            // for the same ID, are ignored.
            pendingResponses.TryUpdate(am.MessageId, am, null);
        }
    }

    /// <summary>
    /// Runs the strategy runner directly on the calling thread, without the readiness, data-cache
    /// and result bookkeeping of RunBacktest.
    /// </summary>
    class BacktestRunner {
        internal static bool RunWithInput(InputData inputData) {
            return Strategies.StrategyRunner.Instance.Run(inputData);
        }

        /// <summary>
        /// Builds fixed inputs: one symbol, a 10,000 balance, and a window from 40 days before the
        /// server date to the following day, which is 41 days, expressed as ticks.
        /// </summary>
        internal static bool RunDefaultBacktest() {
            InputData inputData = new InputData();
            inputData.FileName = @"C:\Users\jdoe\Documents\.Net Station\My scripts\bin\strategies\3MACrossAdvisor.dll";
            inputData.Snapshot =
                @"C:\Users\jdoe\Documents\.Net Station\My snapshots\demo_account\demo_account.dat";
            // Supplies the time frame and range values used in the property list below.
            Builder.BackTestSettings cs = new Builder.BackTestSettings(null);
            inputData.Properties = new System.Collections.ArrayList {
                new ChartStyles.PropertyItem("Symbol", "EUR/USD:FX Open 2", 55, "property.General"),
                new ChartStyles.PropertyItem("TFInfo", cs.TimeFrameInfo, 175, "property.General"),
                new ChartStyles.PropertyItem("Range", (int)cs.Range, 185, "property.General"),
                new ChartStyles.PropertyItem("Modelling shema", "O H L C", 3, "property.General"),
                new ChartStyles.PropertyItem("HistoryType", 1, 185, "property.General"),
                new ChartStyles.PropertyItem("Balance, USD", 10000.0, 1, "property.General"),
                new ChartStyles.PropertyItem("Maximum loss level, %", 100, 0, "property.General"),
                new ChartStyles.PropertyItem("StartTime", Utils.ServerTime.Date.AddDays(-40).Ticks, 7, "property.General"),
                new ChartStyles.PropertyItem("StopTime", Utils.ServerTime.Date.AddDays(1).Ticks, 7, "property.General")
            };
            inputData.OutputFileName = @"C:\Downloads\1.txt";
            return RunWithInput(inputData);
        }
    }

    partial class MessageProcessor : Utilities.EventQueue<EvoCodeScriptAgentMessage> {
        /// <summary>
        /// Keeps the app so each command can read and set its shared fields and send replies
        /// through its endpoint.
        /// </summary>
        public MessageProcessor(EvoCodeScriptAgentApp EvoCodeScriptAgentApp) : base("EvoCodeScriptAgentAppMessageProcessor", true) {
            at = EvoCodeScriptAgentApp;
        }

        /// <summary>
        /// Dispatches on the Command string. Commands not listed here are tried as data-cache task
        /// names.
        /// </summary>
        protected override void OnProcess(EvoCodeScriptAgentMessage message) {
            base.OnProcess(message);
            EvoCodeScriptAgentMessage inputMsg = message;
            if (inputMsg == null) return;

            switch (inputMsg.Command) {
                case "GET_LOADING_INFO":
                    LoadingInfo msg = new LoadingInfo();
                    // Reports busy only while a run's thread has not yet reached its finally block
                    // or an early return.
                    msg.IsBusy = at.isBacktestRunning;
                    SendResponse(inputMsg.ResponceChannelName,
                        EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg,
                            msg), at.mainForm);
                    break;
                case "GET_BACKTESTING_RESULT":
                    // For an unknown ID, am stays null and a reply with null data is still sent.
                    String id = (String)inputMsg.Data;
                    BackTestingResultInfo am = null;
                    at.backTestingResults.TryGetValue(id, out am);
                    SendResponse(inputMsg.ResponceChannelName,
                        EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, am), at.mainForm);
                    break;
                case "STOP_BACKTESTING":
                    EvoCodeScriptAgentSettings settings = new EvoCodeScriptAgentSettings();
                    settings.BacktesterSpeed = Utils.DefaultBacktesterSpeed;
                    id = (String)inputMsg.Data;
                    // For any known ID, this stops the builder's runner, not only the runner for
                    // that ID's run. It then aborts the thread, and any exception is swallowed.
                    if (at.backTestingResults.TryGetValue(id, out am)) {
                        Builder.BuilderManager.Instance.Runner.Stop();
                        try {
                            if (am.backTestingThread != null) {
                                am.backTestingThread.Abort();
                                am.backTestingThread = null;
                            }
                        } catch { }
                    }
                    break;
                case "BACKTESTING_TASK":
                    // Counts as activity before the thread starts, resetting the inactivity clock.
                    at.lastActivityTicks = Utils.ServerTime.Ticks;
                    InputData data = inputMsg.Data as InputData;
                    BackTestingResultInfo destributionResult = new BackTestingResultInfo();
                    // Dictionary.Add throws if an ID is reused, so the thread is not started in
                    // that case.
                    at.backTestingResults.Add(data.ID, destributionResult);
                    at.activeBacktestId = data.ID;
                    // Kept so INPUT_PARAMETERS_MESSAGE can later replace the request's properties.
                    at.backtestRequest = inputMsg;
                    destributionResult.backTestingThread =
                        TradeHistory.ThreadRunner.StartBackground(new WaitCallback(at.RunBacktest),
                            new object[] { destributionResult, data });
                    at.isBacktestRunning = true;
                    break;

                // Exits only when no other window besides this one listens on the
                // "EvoCodeBroadCast" name.
                case "NOTIFY_EVO_CODE_CLOSING":
                    List<__n779c7b43a41884833fa1d763.ChannelRegistration> apps = __nace610bb5dc23c8bbc321a66.AgentChannels.FindOtherListeners((int)at.mainForm.Handle,
                        "EvoCodeBroadCast");
                    if (apps.Count == 0)
                        Application.Exit();
                    break;
                case "STRATEGY_QUOTE_RESPONSE_MESSAGE":
                    // Fills the matching placeholder left by WaitForResponse.
                    at.UpdateMessage(inputMsg);
                    break;

                case "EVO_CODE_SCRIPT_AGENT_PING_MESSAGE":
                    SendResponse(inputMsg.ResponceChannelName,
                        EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, "ping"), at.mainForm);
                    break;
                case "INPUT_PARAMETERS_MESSAGE":
                    // Ignored when no back test has been requested, or when either property list
                    // is null. The stored request's properties are then replaced by the sent ones.
                    InputData origData = at?.backtestRequest?.Data as InputData;
                    if (origData == null) return;
                    InputData sendedData = inputMsg.Data as InputData;
                    if (origData.Properties == null || sendedData.Properties == null) return;
                    ((InputData)at.backtestRequest.Data).Properties = sendedData.Properties;
                    break;

                case "DATACACHE_COMPLETE":
                    // Releases the first waiting loop in WaitForDataCache.
                    at.dataCacheComplete = true;
                    break;

                default:
                    string asString = inputMsg.Command;
                    if (string.IsNullOrEmpty(asString)) return;
                    TradeHistory.DataCache2.DataCacheTaskType? intEnum = null;
                    // Matches against "DATACACHE_TASK_PREFIX_" followed by the upper-cased enum
                    // member name. For example, a member named Bars would need the command
                    // "DATACACHE_TASK_PREFIX_BARS". Unmatched commands are ignored.
                    foreach (TradeHistory.DataCache2.DataCacheTaskType item in Enum.GetValues(typeof(TradeHistory.DataCache2.DataCacheTaskType))) {
                        string enumString = "DATACACHE_TASK_PREFIX_" + item.ToString().ToUpper();
                        if (enumString == asString) {
                            intEnum = item;
                            break;
                        }
                    }

                    if (!intEnum.HasValue) return;
                    // The task runs on the thread pool with the message data as a string. Adding
                    // it to pendingTasks makes WaitForDataCache wait for it.
                    at.AddPendingTask(Task.Factory.StartNew(() => {
                        global::Charting.UserSession.Current.DCache.ExecuteTask(
                            intEnum.Value, inputMsg.Data as string);
                    }));
                    break;
            }
        }

        private void SendResponse(string channelName, EvoCodeScriptAgentMessage messageData, Control c) {
            // Sends through the app's channel endpoint, using the given control.
            at.v.Send(channelName, messageData, c);
        }
    }

    public partial class Program : TradeHistory.ApplicationHost {
        [STAThread]
        static void Main(string[] args) {
            // Any startup failure is logged and the process ends without a message.
            try {
                Application.SetCompatibleTextRenderingDefault(false);
                ConfigureRuntime();
                // On a failed check, Main returns before any app or timer exists.
                if (!TradeCore.AppEnvironment.CheckEnvironment())
                    return;
                // The constructor already starts the timer, so the three-minute inactivity clock
                // runs from here.
                EvoCodeScriptAgentApp app = new EvoCodeScriptAgentApp();
                TradeCore.AppEnvironment.Prepare();
                VendorServices.LoadVendors();

                // The application, and its trade panel beside it (the tester's configuration), as the terminal makes them.
                new Program().StartTradePanelInstance(new TradeHistory.TradeApplication());

                Utils.IsLocked = true;
                Utils.m_bLoadScriptAgent = true;

                // Each argument containing "/wd:" is parsed on its own. A parse failure is logged
                // and startup continues.
                if (args != null && args.Length > 0) {
                    foreach (var s in args) {
                        if (s != null) {
                            if (s.Contains("/wd:")) {
                                try {
                                    var param = Utils.ParseCommandLineArgs(new string[] { s }).ToArray();
                                    if (param.Length == 1 &&
                                        param[0].Key == Utils.CommandLineKey.WorkingDirectory) {
                                        string workDir = param[0].Value.Remove(param[0].Value.Length - 1) + @"\";
                                    }
                                } catch (Exception ie) {
                                    Utils.LogException(ie,
                                        "scriptagent can't parse path to terminal client");
                                }
                            }
                        }
                    }
                }

                // isReady is set only at the end of InitializeApplication. Application.Run then
                // blocks until the timer or a closing notice calls Application.Exit.
                InitializeApplication(app, null);
                Application.Run(app);
            } catch (Exception e) {
                Utils.LogException(e, "scriptagent startup failed");
            }
        }

        /// <summary>
        /// Must complete before RunBacktest's roughly five-second wait for isReady expires, or
        /// queued back tests fail with an error.
        /// </summary>
        internal static void InitializeApplication(EvoCodeScriptAgentApp evoCodeScriptAgentApp,
                EvoCodeScriptAgentSettings settings = null) {
            // The settings document (program.ini in the settings folder: the saved connection, the proxy) is loaded
            // before the application reads its connections from it, as the terminal's start does.
            Charting.AppConfig.LoadSettings();
            TradeHistory.TradeApplication.Instance.Initialize();
            // The main form is the control the program marshals to its UI thread with; it stays hidden.
            ControlLayout.UiHelper.MainInvokeControl = Screens.MainForm.Instance;
            Utils.Initialize();

            // Both handlers forward to the main form's handlers.
            System.Windows.Forms.Application.ThreadException +=
                new System.Threading.ThreadExceptionEventHandler(OnThreadException);
            System.AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(OnUnhandledException);

            // The builder: its runner and back tester run the agent's back tests.
            Builder.BuilderManager.Startup();
            // The skin, as the terminal's start sets it up, before the saved properties choose its theme.
            InitializeSkin();

            // Saved properties are read from the "properties" node and applied through the main
            // form's callBack after the skin is set up.
            System.Xml.XmlNode n = Charting.SettingsXmlStore.GetNode("properties");
            System.Collections.ArrayList properties = Screens.MainFormBase.ParseProperties(n);
            ((Screens.MainFormBase)Screens.MainForm.Instance)
                .callBack(properties);

            // The agent's session: logged in with the saved connection, its data cache is the back tests' data.
            TradeHistory.TradeApplication.Instance.Connections.ReconnectActive();

            // Set last, so back tests start only after the reconnect has been issued.
            evoCodeScriptAgentApp.isReady = true;
        }


        public override void StartBaseApplicationInstance(TradeHistory.ISymbolFinder h) {
            new TradeHistory.TradeApplication();
        }

        public override void StartTradePanelInstance(TradeHistory.TradeApplication app) {
            // Ignores the passed application and creates the tester configurator.
            new TradeHistory.TesterConfigurator();
        }

        public static void ConfigureRuntime() {
            try {
                // Any exception from applying these settings is swallowed, and startup goes on.
                ApplyRuntimeSettings(21, 2, true);
            } catch { }
        }

        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            Screens.MainForm.OnUnhandledException(sender, e);
        }

        public static void OnThreadException(object sender, ThreadExceptionEventArgs e) {
            Screens.MainForm.OnThreadException(sender, e);
        }
    }
}
