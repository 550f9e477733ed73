/*
 * Dispatches each queued command message by its Command string to the shared app object, reads and
 * updates its state, and sends replies over the channel named in the request. A BACKTESTING_TASK
 * registers a result record under the input ID, stores the request message and starts a worker
 * thread. GET_BACKTESTING_RESULT and STOP_BACKTESTING look that record up by ID, and
 * INPUT_PARAMETERS_MESSAGE edits the stored request. So these commands only have an effect after a
 * matching BACKTESTING_TASK. Commands without their own case are matched against data-cache task
 * names and run as tasks.
 */
using com.TalnoNor.Trading.util;
using EvoCode;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace EvoCodeScriptAgent
{
    partial class EvoCodeScriptAgentMessageProcessor : MessageQueueProcessor<com.TalnoNor.Trading.EvoCodeScriptAgentMessage>
    {
        /// <summary>
        /// The app reference is kept so every command handler can read and change the app's shared
        /// fields and reach its channel agent.
        /// </summary>
        public EvoCodeScriptAgentMessageProcessor(EvoCodeScriptAgentApp EvoCodeScriptAgentApp)
    : base("EvoCodeScriptAgentAppMessageProcessor", true)
        {
            this.evoCodeScriptAgentApp = EvoCodeScriptAgentApp;
        }
        /// <summary>
        /// Message processor.
        /// </summary>
        protected override void OnProcess(com.TalnoNor.Trading.EvoCodeScriptAgentMessage message)
        {
            // Base processing runs before the null check, so it also receives a null message.
            base.OnProcess(message);
            var inputMsg = message;
            if (inputMsg == null) return;

            string uid = null;
            com.TalnoNor.Trading.BackTestingResultInfo btr = null;
            switch (inputMsg.Command)
            {
                case "GET_LOADING_INFO":
                    var info = new com.TalnoNor.Trading.LoadingInfo();
                    info.IsBusy = evoCodeScriptAgentApp.isBusy;
                    // The reply carries the isBusy value as it is at this moment; BACKTESTING_TASK
                    // is the only shown case that sets it.
                    ProcessMessage(inputMsg.ResponceChannelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, info), evoCodeScriptAgentApp.dummyForm);
                    break;
                case "GET_BACKTESTING_RESULT":
                    uid = (string)inputMsg.Data;
                    btr = null;
                    // An unknown ID leaves btr null, so the requester gets a response whose data
                    // is null rather than no response.
                    evoCodeScriptAgentApp.backTestingResults.TryGetValue(uid, out btr);
                    ProcessMessage(inputMsg.ResponceChannelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, btr), evoCodeScriptAgentApp.dummyForm);
                    break;
                case "STOP_BACKTESTING":
                    var backTestingSettings = new com.TalnoNor.Trading.EvoCodeScriptAgentSettings();
                    backTestingSettings.BacktesterSpeed = Utils.DefaultBacktesterSpeed;
                    uid = (string)inputMsg.Data;
                    // Only an ID that BACKTESTING_TASK registered triggers a stop; the watcher is
                    // stopped before the worker thread is aborted, and any exception from the
                    // abort is discarded.
                    if (evoCodeScriptAgentApp.backTestingResults.TryGetValue(uid, out btr))
                    {
                        EvoCodeWatcher.EvoCodeWatcher.Stop();
                        try
                        {
                            if (btr.backTestingThread != null)
                            {
                                btr.backTestingThread.Abort();
                                // Clearing the reference makes a repeated STOP for the same ID
                                // skip the abort; the record stays in the results, so
                                // GET_BACKTESTING_RESULT still finds it.
                                btr.backTestingThread = null;
                            }
                        }
                        catch (Exception) { }
                    }
                    break;
                case "NOTIFY_EVO_CODE_CLOSING":
                    // The application exits only when the broadcast-window lookup for this form's
                    // handle and the "EvoCodeBroadCast" name returns no entries.
                    var list = com.TalnoNor.Trading.BroadCastWindow.Get((int)this.evoCodeScriptAgentApp.dummyForm.Handle, "EvoCodeBroadCast");
                    if (list.Count == 0)
                        Application.Exit();
                    break;
                case "BACKTESTING_TASK":
                    this.evoCodeScriptAgentApp.BacktestingStartTime = Utils.GetCurrentTime().Ticks;
                    var inputData = inputMsg.Data as com.TalnoNor.Trading.InputData;
                    var bkTestingResultInfo = new com.TalnoNor.Trading.BackTestingResultInfo();
                    // The record is registered before the thread starts, so a GET or STOP arriving
                    // while the thread runs can find it.
                    this.evoCodeScriptAgentApp.backTestingResults.Add(inputData.ID, bkTestingResultInfo);
                    this.evoCodeScriptAgentApp.backtestingId = inputData.ID;
                    evoCodeScriptAgentApp.backTestingMessage = inputMsg;

                    // The thread gets the record and the input data in one object array, and the
                    // returned thread is stored on the record so STOP_BACKTESTING can abort it.
                    bkTestingResultInfo.backTestingThread = com.TalnoNor.Trading.ThreadStarter.StartThread(new System.Threading.WaitCallback(this.evoCodeScriptAgentApp.ExecuteBacktestingTask), new object[] { bkTestingResultInfo, inputData });
                    this.evoCodeScriptAgentApp.isBusy = true;
                    break;
                case "STRATEGY_QUOTE_RESPONSE_MESSAGE":
                    evoCodeScriptAgentApp.HandleStrategyQuoteData(inputMsg);
                    break;
                case "EVO_CODE_SCRIPT_AGENT_PING_MESSAGE":
                    ProcessMessage(inputMsg.ResponceChannelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, "ping"), evoCodeScriptAgentApp.dummyForm);
                    break;
                case "INPUT_PARAMETERS_MESSAGE":
                    var inputData0 = evoCodeScriptAgentApp?.backTestingMessage?.Data as com.TalnoNor.Trading.InputData;
                    if (inputData0 == null) return;
                    var inputData1 = inputMsg.Data as com.TalnoNor.Trading.InputData;

                    // The stored request's properties are replaced only when both the stored and
                    // the incoming properties are non-null; otherwise the message is dropped.
                    if (inputData0.Properties == null || inputData1.Properties == null) return;
                    ((com.TalnoNor.Trading.InputData)evoCodeScriptAgentApp.backTestingMessage.Data).Properties = inputData1.Properties;

                    break;
                case "DATACACHE_COMPLETE":
                    this.evoCodeScriptAgentApp.isDataCacheEnd = true;
                    break;
                default:
                    var command = inputMsg.Command;
                    if (string.IsNullOrEmpty(command)) return;

                    int? dcParameter = null;
                    var dataCacheCommands = Enum.GetValues(typeof(com.TalnoNor.Trading.DataCacheTaskType));
                    foreach (var dataCacheCommandObj in dataCacheCommands)
                    {
                        var dataCacheCommand = (com.TalnoNor.Trading.DataCacheTaskType)dataCacheCommandObj;

                        // A command matches when it equals the prefix plus the upper-cased enum
                        // member name, so a member named Foo matches "DATACACHE_TASK_PREFIX_FOO";
                        // an empty or unmatched command is ignored.
                        var constName = "DATACACHE_TASK_PREFIX_" + dataCacheCommand.ToString().ToUpper();
                        if (constName == command)
                        {
                            dcParameter = (int)dataCacheCommand;
                            break;
                        }
                    }
                    if (dcParameter == null) return;

                    // The data-cache task runs through Task.Factory.StartNew and is handed to
                    // AddCompleteTask; message data that is not a string reaches ExecuteTask as
                    // null.
                    this.evoCodeScriptAgentApp.AddCompleteTask(System.Threading.Tasks.Task.Factory.StartNew(() => com.TalnoNor.Trading.TerminalApplication.I().GlobalSettings.DCache.ExecuteTask((com.TalnoNor.Trading.DataCacheTaskType)dcParameter.Value, inputMsg.Data as string)));
                    break;
            }

        }
        void ProcessMessage(string channelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage messageData, Control c)
        {
            this.evoCodeScriptAgentApp.channelAgent.SendMessageToChannel(channelName, messageData, c);
        }                                          
    }
}
