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
        internal Form mainForm = null;
        private int processId = 0;
        public bool isReady = false;
        private System.Threading.Timer activityTimer;
        /// <summary>
        /// Three minutes is 3 × 600,000,000 = 1,800,000,000 ticks, checked every 500 ms by the
        /// activity timer.
        /// </summary>
        private const long InactivityTimeoutTicks = TimeSpan.TicksPerMinute * 3;
        /// <summary>
        /// The inactivity clock starts when the app object is built, so the three-minute limit runs
        /// from construction until the first activity.
        /// </summary>
        internal long lastActivityTicks = Utils.__ne8e2d81c671e0dc5c406f46d().Ticks;
        /// <summary>
        /// Results stay here for the life of the process. No shown code removes an entry, so a
        /// result can be read after its run ends.
        /// </summary>
        internal Dictionary<string, BackTestingResultInfo> backTestingResults = new Dictionary<string, BackTestingResultInfo>();
        internal string activeBacktestId = null;
        public EvoCodeScriptAgentMessage backtestRequest = null;
        public bool dataCacheComplete = false;
        private List<Task> pendingTasks = new List<Task>();
        internal bool isBacktestRunning = false;
        /// <summary>
        /// A null value means a response is still awaited. UpdateMessage only fills entries that
        /// are still null.
        /// </summary>
        private ConcurrentDictionary<long, EvoCodeScriptAgentMessage> pendingResponses =
            new ConcurrentDictionary<long, EvoCodeScriptAgentMessage>();

        public EvoCodeScriptAgentApp() {
            // The hidden form only supplies a window handle. It is used as this agent's address
            // and as the parent handle for the message channel.
            mainForm = new Form();
            // CreateControl makes the handle without showing the form. It must exist before
            // AssignHandle and before any Handle comparison.
            mainForm.CreateControl();
            ae = new MessageProcessor(this);
            processId = Process.GetCurrentProcess().Id;
            v = new __n779c7b43a41884833fa1d763.__n2b325e8fd1654521c2b81cd1();
            v.AssignHandle(mainForm.Handle);
            v.__n06212ceb4ac8ef7dca42ffa9().__n5b0f3d8766d6940a30b9d250(__nace610bb5dc23c8bbc321a66.__n4e7538eb4514b00f1b4134b8.__nb136f2f43122a4631b7c1586());
            v.__nce51a9a1045a479250493f62(OnMessageReceived);
            activityTimer = new System.Threading.Timer(OnTimerTick);
            // The first tick comes after 500 ms, then one every 500 ms on a thread-pool thread.
            activityTimer.Change(500, 500);
        }

        private void OnTimerTick(object obj) {
            __n7a40ea8ddf821a1218e14b36.__n185c9c0ac54a747706305178.__nd83fae1ebd6ba8c571511ac5();
            DateTime c = Utils.__ne8e2d81c671e0dc5c406f46d();
            // While a backtest is active and reporting, activity is refreshed every tick, so a
            // long run never hits the inactivity exit.
            if (__n7a40ea8ddf821a1218e14b36.__n185c9c0ac54a747706305178.__ndb01e19e4a3b4f2e9a1f19b7() && !string.IsNullOrEmpty(activeBacktestId)) {
                lastActivityTicks = c.Ticks;
                BackTestingResultInfo h = null;
                // Progress is stored on the result so GET_BACKTESTING_RESULT can return it while
                // the run is still going.
                if (backTestingResults.TryGetValue(activeBacktestId, out h))
                    h.progressInfo = __n7a40ea8ddf821a1218e14b36.__n185c9c0ac54a747706305178.__nfd80d302e574ad475cd1b200();
            }
            // This needs strictly more than three minutes with no refresh from this timer or a
            // BACKTESTING_TASK message.
            if (c.Ticks - lastActivityTicks > InactivityTimeoutTicks) {
                Application.Exit();
            }
        }

        private void OnMessageReceived(object sender, __n779c7b43a41884833fa1d763.__neb2a904fc9f35c2c79eb0124 e) {
            if (e.__n00dfb49029a38860fe870cd8() == __nace610bb5dc23c8bbc321a66.__n4e7538eb4514b00f1b4134b8.__nb136f2f43122a4631b7c1586()) {
                if (e.__ndb4eecd5905f2b67808b66b8() is EvoCodeScriptAgentMessage msg) {
                    // -1 marks a broadcast. Any other value must equal this form's handle, or the
                    // message belongs to another agent and is dropped.
                    if (msg.FilterHandleID != -1 && msg.FilterHandleID != (int)mainForm.Handle)
                        return;
                    // Messages are queued to the processor, so handling does not run on the
                    // receiving thread.
                    ae.Push(msg);
                }
            }
        }

        internal void RunBacktest(object obj) {
            // The argument must be object[] { result, data }, in that order, as built for
            // BACKTESTING_TASK.
            BackTestingResultInfo result = (BackTestingResultInfo)((object[])obj)[0];
            InputData data = (InputData)((object[])obj)[1];
            int retrayCounter = 0;
            // Waits up to about 5 seconds (51 sleeps of 100 ms) for InitializeApplication to set
            // isReady.
            while (!isReady) {
                Thread.Sleep(100);
                retrayCounter++;
                if (retrayCounter > 50) {
                    // Finished stays false on every failure path, so callers must check Success
                    // and ErrorMsg as well.
                    result.ErrorMsg = "Agent is not ready";
                    result.Success = false;
                    isBacktestRunning = false;
                    return;
                }
            }
            if (!WaitForDataCache()) {
                result.ErrorMsg = "Can't receive datacahce";
                result.Success = false;
                isBacktestRunning = false;
                return;
            }
            try {
                try {
                    Utils.__n192938c7d92c280dbc4d75f3(data.MaxEvoCodeScriptAgentCount);
                    result.Success = Strategies.StrategyRunner.Instance.Run(data);
                    result.ErrorMsg = Strategies.StrategyRunner.Instance.ErrorMessage;
                    result.Finished = true;
                } catch (Exception e) {
                    result.ErrorMsg = "Backtesting finished with error: " + e.Message;
                    result.Success = false;
                }
            } finally {
                // The finally block clears the active id so the timer stops refreshing activity,
                // and clears the busy flag reported by GET_LOADING_INFO.
                activeBacktestId = null;
                result.backTestingThread = null;
                isBacktestRunning = false;
            }
        }

        private bool WaitForDataCache() {
            // The task list and flag are reset before waiting. Only cache tasks and a
            // DATACACHE_COMPLETE that arrive after this point count for this run.
            pendingTasks = new List<Task>();
            dataCacheComplete = false;
            int timeOutInMinutes = 5;
            DateTime st = DateTime.UtcNow;
            // Polls once a second for up to 5 minutes. UtcNow keeps the timeout unaffected by
            // local clock changes.
            while (!dataCacheComplete) {
                Thread.Sleep(1000);
                if ((DateTime.UtcNow - st).TotalMinutes >= timeOutInMinutes)
                    return false;
            }
            // Cache tasks may still be running when the complete signal arrives, so all of them
            // are awaited. WaitAll rethrows a task failure as AggregateException.
            Task.WaitAll(pendingTasks.ToArray());
            __nace610bb5dc23c8bbc321a66.__nd8ad0a79a3c52edee9c50bab c = (__nace610bb5dc23c8bbc321a66.__nd8ad0a79a3c52edee9c50bab)TradeHistory.TradeApplication.Instance.TradeManager.DCache.__n91045d7755a681ccdc29fd54();
            c.__nfcda1d1f85c892ae0331a955(false);
            __nfbd2a975eb46aab1823cd5cc.__na399464ee7252cbf177b4995 msg = new __nfbd2a975eb46aab1823cd5cc.__na399464ee7252cbf177b4995();
            msg.callBack(TradeHistory.TradeApplication.Instance.TradeManager.DCache.__nb359ae12b24aa8f37c5affa8);
            __nace610bb5dc23c8bbc321a66.__n0790be62334d9f60e68b12da.__n39a2af0390bb281afbec154c().__n3f7b4d7fe087c0a9c91421fa(msg.__nc05c2d9f9a6b95a7fd07a704(), msg);
            return true;
        }

        /// <summary>
        /// Called from the message processor thread for each DATACACHE_TASK_PREFIX_ command.
        /// </summary>
        public void AddPendingTask(Task task) {
            pendingTasks.Add(task);
        }

        private void WaitForResponse(long msgID) {
            // Registers the id with a null placeholder before waiting, so a response that arrives
            // during the wait can be stored.
            pendingResponses.TryAdd(msgID, null);
            TradeHistory.ThreadRunner.PollUntil(10, 100, false, () => {
                EvoCodeScriptAgentMessage m = null;
                pendingResponses.TryGetValue(msgID, out m);

                return m != null;
            });

            EvoCodeScriptAgentMessage msg;
            // The entry is always removed after the wait, whether or not a response came, so a
            // late response finds no slot and is dropped.
            pendingResponses.TryRemove(msgID, out msg);
        }

        internal void UpdateMessage(EvoCodeScriptAgentMessage am) {
            // TryUpdate only succeeds while the stored value is still null. Unregistered ids and
            // second responses for the same id are ignored.
            pendingResponses.TryUpdate(am.MessageId, am, null);
        }
    }

    class BacktestRunner {
        internal static bool RunWithInput(InputData inputData) {
            return Strategies.StrategyRunner.Instance.Run(inputData);
        }

        internal static bool RunDefaultBacktest() {
            InputData inputData = new InputData();
            // The paths in this method are fixed, so it only works where these files exist.
            inputData.FileName = @"C:\Users\jdoe\Documents\.Net Station\My scripts\bin\strategies\3MACrossAdvisor.dll";
            inputData.Snapshot =
                @"C:\Users\jdoe\Documents\.Net Station\My snapshots\demo_account\demo_account.dat";
            __n7a40ea8ddf821a1218e14b36.__nc6596b898edb5877491fa866 cs = new __n7a40ea8ddf821a1218e14b36.__nc6596b898edb5877491fa866((__nc8d5392a998226e73499e08e.__n712ae68f0c8d087876bb70b7)null);
            inputData.Properties = new System.Collections.ArrayList {
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("Symbol", "EUR/USD:FX Open 2", 55, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("TFInfo", cs.__ndbfc45e9ebe035702e7c411b, 175, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("Range", cs.__n265d44dc52a3243dabb48166, 185, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("Modelling shema", "O H L C", 3, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("HistoryType", 1, 185, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("Balance, USD", 10000.0, 1, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("Maximum loss level, %", 100, 0, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("StartTime", Utils.__n43f3e626504898ae8157b08f().Date.AddDays(-40).Ticks, 7, "property.General"),
                new __ne232d7667f2d64a2a71181af.__n338bbb0110e429033bc32c58("StopTime", Utils.__n43f3e626504898ae8157b08f().Date.AddDays(1).Ticks, 7, "property.General")
            };
            inputData.OutputFileName = @"C:\Downloads\1.txt";
            return RunWithInput(inputData);
        }
    }

    partial class MessageProcessor : Utilities.EventQueue<EvoCodeScriptAgentMessage> {
        public MessageProcessor(EvoCodeScriptAgentApp EvoCodeScriptAgentApp) : base("EvoCodeScriptAgentAppMessageProcessor", true) {
            at = EvoCodeScriptAgentApp;
        }

        protected override void OnProcess(EvoCodeScriptAgentMessage message) {
            base.OnProcess(message);
            EvoCodeScriptAgentMessage inputMsg = message;
            // A null message is ignored after the base class has handled it.
            if (inputMsg == null) return;

            switch (inputMsg.Command) {
                case "GET_LOADING_INFO":
                    LoadingInfo msg = new LoadingInfo();
                    // Busy reflects only the running flag, not data-cache loading.
                    msg.IsBusy = at.isBacktestRunning;
                    SendResponse(inputMsg.ResponceChannelName,
                        EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg,
                            msg), at.mainForm);
                    break;
                case "GET_BACKTESTING_RESULT":
                    String id = (String)inputMsg.Data;
                    BackTestingResultInfo am = null;
                    // An unknown id leaves am null, and the reply then carries null data.
                    at.backTestingResults.TryGetValue(id, out am);
                    SendResponse(inputMsg.ResponceChannelName,
                        EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, am), at.mainForm);
                    break;
                case "STOP_BACKTESTING":
                    EvoCodeScriptAgentSettings settings = new EvoCodeScriptAgentSettings();
                    settings.BacktesterSpeed = Utils.__n2b6149fa6f2d8bcbce843600;
                    id = (String)inputMsg.Data;
                    // An unknown id is ignored. The empty catch keeps a failed stop from ending
                    // message processing.
                    if (at.backTestingResults.TryGetValue(id, out am)) {
                        __n7a40ea8ddf821a1218e14b36.__n185c9c0ac54a747706305178.__nc7fe5ef5951514f1de2676b4();
                        try {
                            if (am.backTestingThread != null) {
                                am.backTestingThread.Abort();
                                am.backTestingThread = null;
                            }
                        } catch { }
                    }
                    break;
                case "BACKTESTING_TASK":
                    // A new task counts as activity, so the inactivity exit does not fire before
                    // the run starts reporting.
                    at.lastActivityTicks = Utils.__ne8e2d81c671e0dc5c406f46d().Ticks;
                    InputData data = inputMsg.Data as InputData;
                    BackTestingResultInfo destributionResult = new BackTestingResultInfo();
                    // Dictionary.Add throws on a repeated ID before any of the state below
                    // changes, so IDs must be unique for the life of the process.
                    at.backTestingResults.Add(data.ID, destributionResult);
                    // The active id must be set before the run starts so the timer can attach
                    // progress to this result.
                    at.activeBacktestId = data.ID;
                    at.backtestRequest = inputMsg;
                    destributionResult.backTestingThread =
                        TradeHistory.ThreadRunner.StartBackground(new WaitCallback(at.RunBacktest),
                            new object[] { destributionResult, data });
                    at.isBacktestRunning = true;
                    break;

                case "NOTIFY_EVO_CODE_CLOSING":
                    // The agent exits only when no other application remains on the broadcast
                    // channel. Otherwise it stays for them.
                    List<__n779c7b43a41884833fa1d763.__n4968f5c456cc6a65c77f923b> apps = __nace610bb5dc23c8bbc321a66.__n4e7538eb4514b00f1b4134b8.__n7159e6af45bb3d6c01127c6a((int)at.mainForm.Handle,
                        "EvoCodeBroadCast");
                    if (apps.Count == 0)
                        Application.Exit();
                    break;
                case "STRATEGY_QUOTE_RESPONSE_MESSAGE":
                    // Delivers the reply to a WaitForResponse call waiting on the same MessageId.
                    at.UpdateMessage(inputMsg);
                    break;

                case "EVO_CODE_SCRIPT_AGENT_PING_MESSAGE":
                    SendResponse(inputMsg.ResponceChannelName,
                        EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, "ping"), at.mainForm);
                    break;
                case "INPUT_PARAMETERS_MESSAGE":
                    // Properties are replaced only when a request is pending and both property
                    // lists are present. Otherwise the message is ignored.
                    InputData origData = at?.backtestRequest?.Data as InputData;
                    if (origData == null) return;
                    InputData sendedData = inputMsg.Data as InputData;
                    if (origData.Properties == null || sendedData.Properties == null) return;
                    ((InputData)at.backtestRequest.Data).Properties = sendedData.Properties;
                    break;

                case "DATACACHE_COMPLETE":
                    // Releases the wait loop in WaitForDataCache.
                    at.dataCacheComplete = true;
                    break;

                default:
                    // Other commands must be "DATACACHE_TASK_PREFIX_" plus an enum member name in
                    // upper case. For example, a member named Bars matches
                    // "DATACACHE_TASK_PREFIX_BARS". The match is case-sensitive, and a command
                    // with no match is ignored.
                    string asString = inputMsg.Command;
                    if (string.IsNullOrEmpty(asString)) return;
                    __nace610bb5dc23c8bbc321a66.__nb46afea5cb0bb38d05398667.__n7eb5552e077b6f4335544565? intEnum = null;
                    foreach (__nace610bb5dc23c8bbc321a66.__nb46afea5cb0bb38d05398667.__n7eb5552e077b6f4335544565 item in Enum.GetValues(typeof(__nace610bb5dc23c8bbc321a66.__nb46afea5cb0bb38d05398667.__n7eb5552e077b6f4335544565))) {
                        string enumString = "DATACACHE_TASK_PREFIX_" + item.ToString().ToUpper();
                        if (enumString == asString) {
                            intEnum = item;
                            break;
                        }
                    }

                    if (!intEnum.HasValue) return;
                    // The task is recorded so WaitForDataCache waits for it. Data that is not a
                    // string is passed as null.
                    at.AddPendingTask(Task.Factory.StartNew(() => {
                        TradeHistory.TradeApplication.Instance.TradeManager.DCache.__nacfd38aef54d6ac262a2379b(
                            intEnum.Value, inputMsg.Data as string);
                    }));
                    break;
            }
        }

        private void SendResponse(string channelName, EvoCodeScriptAgentMessage messageData, Control c) {
            at.v.__nb863b0ea5558130d09549cf9(channelName, messageData, c);
        }
    }

    public partial class Program : TradeHistory.ApplicationHost {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            // Any startup failure is swallowed and the process ends without a message.
            try {
                Application.SetCompatibleTextRenderingDefault(false);
                ConfigureRuntime();
                // If this check fails the process returns before any agent or window exists.
                if (!__nace610bb5dc23c8bbc321a66.__n0e1ac0ad42e8f125e79ef725.__n6bbf7ba4fe7dfc5ba91116ae())
                    return;
                // The constructor creates the window handle and starts the inactivity timer, so
                // the three-minute limit runs from here.
                EvoCodeScriptAgentApp app = new EvoCodeScriptAgentApp();
                __nace610bb5dc23c8bbc321a66.__n0e1ac0ad42e8f125e79ef725.__nd3f539510f9c388df56526fc();
                VendorServices.LoadVendors();

                new __nace610bb5dc23c8bbc321a66.__n1348deada87a228fce464db6();

                Utils.__n366d4518e6c8e51ff1b9030a = true;
                Utils.__nc0e5e9451f961eb5a1b420ce = true;

                if (args != null && args.Length > 0) {
                    foreach (var s in args) {
                        if (s != null) {
                            if (s.Contains("/wd:")) {
                                // An empty /wd: value makes Remove(-1) throw
                                // ArgumentOutOfRangeException, which is caught and logged here.
                                try {
                                    var param = Utils.__n9b574e27f77b69376fe2dcdc(new string[] { s }).ToArray();
                                    if (param.Length == 1 &&
                                        param[0].Key == Utils.__n4eee02a5b8ccecf664218eaf.__nf4b6ced086fd241a3afb1cea) {
                                        string workDir = param[0].Value.Remove(param[0].Value.Length - 1) + @"\";
                                    }
                                } catch (Exception ie) {
                                    Utils.__n93ab36ab64f21d2f8564a0ae(ie,
                                        "scriptagent can't parse path to terminal client");
                                }
                            }
                        }
                    }
                }

                // InitializeApplication runs before Application.Run, so no window messages are
                // pumped until initialization ends.
                InitializeApplication(app, null);
                Application.Run(app);
            } catch { }
        }

        internal static void InitializeApplication(EvoCodeScriptAgentApp evoCodeScriptAgentApp,
                EvoCodeScriptAgentSettings settings = null) {
            __ne232d7667f2d64a2a71181af.__n549808c7be53bb201410ea3c.__n186b6c59d55793439174c5e7();
            __ne232d7667f2d64a2a71181af.__n549808c7be53bb201410ea3c.__ncf2466304ea5b26ebf6f65da(TradeHistory.TradeApplication.Instance);
            TradeHistory.TradeApplication.Instance.Initialize();

            // A failure in this block is ignored and initialization goes on.
            try {
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__n19f8215c6736506402f93cd0 = new __nace610bb5dc23c8bbc321a66.__n504bb68f7c97073916655dd2(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__nc86159fe30ee2e4700db4940);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__nc05b268c38cdd1828dd2d3bb = new __nace610bb5dc23c8bbc321a66.__n33d12e6593a6d06e8aec324e(__nace610bb5dc23c8bbc321a66.__n0bc525e4645d8a3c494de4f3.__n47f6655ba34af8d3d6b5b5a4);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__neae9229a0613902fdcafb8c4 = new __nace610bb5dc23c8bbc321a66.__nb6f8788f6d1a640b9309c02f(
                    __ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ncda1725144ed572f9c0aee84);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__n5afc35e04091ea8b9050c841 =
                    new __nace610bb5dc23c8bbc321a66.__n8aba1a5b7b13c6cd20888882(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__neadafa877fe48b5b66a31775 =
                    new __nace610bb5dc23c8bbc321a66.__na52c4ff97cbef2b44da86703(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__nabc94791ca48c3d0bd85e766);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__ne780f44eb0183503b824cea2 =
                    new __nace610bb5dc23c8bbc321a66.__n4084d94d594fb9f7d1434ea9(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__ne83d84d732343abd41bcce62);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__n9c5b76431d7419639d735673 =
                    new __nace610bb5dc23c8bbc321a66.__n6289bed0e9fb9c1da3f7d06f(__nace610bb5dc23c8bbc321a66.__n0e1ac0ad42e8f125e79ef725.__n5bb084ccb9271101d22cf7de);
                __nace610bb5dc23c8bbc321a66.__nde0f8a1635ebf584a673862d.__ne6efbfe539102ed6c674d92e =
                    new __nace610bb5dc23c8bbc321a66.__n405e110624228930a0cc5e88(__ne232d7667f2d64a2a71181af.__n9fbaf970defc174384f76eb3.__nb53afa7f63bae98666621afc);
                __n7e0fa4a557af8addfd02e6a5.__n6bf61d3fcd6734032d4fe3cb.__ndc3e27bc9a0fc2da0bdd350b = new __n7e0fa4a557af8addfd02e6a5.__n2033942d1746326837808585(__n61a6aeb82406cea2c4035b96.__n0f027de0c32e4c9cad03baab.__ne0c6fb230756c5a080000990);
            } catch { }

            __nace610bb5dc23c8bbc321a66.__n0e1ac0ad42e8f125e79ef725.__nfffdc7741ba2eca5e4e9873d = __nb94ddde254fc114687f65694.__n616e55e96a88cb68ea80632c.__ne55b24e319c67f660d63a187;
            __ne232d7667f2d64a2a71181af.__n549808c7be53bb201410ea3c.__n3cd4286d4bcd00d589f549cf(
                __ne232d7667f2d64a2a71181af.__n549808c7be53bb201410ea3c.__nc2d7474d3b0074ca4b1ad69b());
            __ne232d7667f2d64a2a71181af.__n549808c7be53bb201410ea3c.__n3cd4286d4bcd00d589f549cf(
                __ne232d7667f2d64a2a71181af.__n549808c7be53bb201410ea3c.__ne7fee0e4e4744c380f6dfb1f());

            // The handlers are registered only after the steps above, so earlier failures reach
            // the outer catch in Main instead.
            System.Windows.Forms.Application.ThreadException +=
                new System.Threading.ThreadExceptionEventHandler(OnThreadException);
            System.AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(OnUnhandledException);

            __n7a40ea8ddf821a1218e14b36.__n185c9c0ac54a747706305178.__n3f96b575e740ad0b882e8908();
            __n87f25a92f642ed04df4e8b0e.__nf793ac3c65427f2eab25c1ab.__n375a43d62d60b8371152076f = new __n87f25a92f642ed04df4e8b0e.__nf793ac3c65427f2eab25c1ab((__n346e68ed496bbc1dc2c4312e.__n913e5712eb17fafb38a0dc80)null);
            __nace610bb5dc23c8bbc321a66.__ncb1398c9452b1bc8b572cb90.__nef993ee59b88e239b1504e5f();
            Utils.__nd5e348122fa0a07b5b1ea061();
            Utils.__n483d9bbd4ce7c21e5f5f493f();

            System.Xml.XmlNode n = __ne232d7667f2d64a2a71181af.__n60b4375d15b477ccb10f6243.__n030998e3c117211368e7feca("properties");
            System.Collections.ArrayList properties = __n346e68ed496bbc1dc2c4312e.__n415d394232769f4ea99fb899.__ncad10a5731ae33dfee2e7ccd(n);
            ((__n346e68ed496bbc1dc2c4312e.__n415d394232769f4ea99fb899)__n346e68ed496bbc1dc2c4312e.__n913e5712eb17fafb38a0dc80.__n7339d11ae3a91f3d33124685())
                .callBack(properties);

            Utils.__n12a2b14c1e02d827c7d4c2a9();

            __nab77d8ebc33987a95c06b1b8.__nb44f0b4c9b310feef386cfb3.__n90877d37cd1d2bfd81d46e31();

            // This must stay the last step, because RunBacktest waits on this flag before using
            // anything set up above.
            evoCodeScriptAgentApp.isReady = true;
        }


        public override void StartBaseApplicationInstance(TradeHistory.ISymbolFinder h) {
            new TradeHistory.TradeApplication();
        }

        public override void StartTradePanelInstance(TradeHistory.TradeApplication app) {
            new __nb94ddde254fc114687f65694.__nebfb14cca1e648e2ce56b816(app);
        }

        public static void ConfigureRuntime() {
            try {
                // Any failure here is ignored and startup continues.
                ApplyRuntimeSettings(21, 2, true);
            } catch { }
        }

        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            __n346e68ed496bbc1dc2c4312e.__n913e5712eb17fafb38a0dc80.__n273442090a241db6265ed4ef(sender, e);
        }

        public static void OnThreadException(object sender, ThreadExceptionEventArgs e) {
            __n346e68ed496bbc1dc2c4312e.__n913e5712eb17fafb38a0dc80.__n7b3a18850d45c50203b29839(sender, e);
        }
    }
}
