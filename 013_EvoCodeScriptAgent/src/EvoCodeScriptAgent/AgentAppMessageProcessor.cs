/*
 * Dispatches each incoming agent message by its Command string. Queries are answered through the
 * app's output channel, with the backtesting form as the control. A backtesting task is recorded
 * in the app's BacktestingsTable under its ID and then run on a worker thread. Stop and result
 * requests look up that same ID, parameter messages update the current backtesting message, and
 * data-cache commands are matched to enum values and run as tasks. Parameters are applied only
 * after a BACKTESTING_TASK has set CurrentBacktestingMessage, and stop or result requests find
 * only IDs added by an earlier task message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using ScriptManaging;
using TradeLogic;

namespace EvoCodeScriptAgent
{
    partial class AgentAppMessageProcessor : MessageProcessor<com.TalnoNor.Trading.EvoCodeScriptAgentMessage>
    {
        /// <summary>
        /// Passes a fixed processor name and true to the base MessageProcessor, and keeps the app
        /// so every command can read and update its shared backtesting state.
        /// </summary>
        public AgentAppMessageProcessor(AgentApp EvoCodeScriptAgentApp) : base("EvoCodeScriptAgentAppMessageProcessor", true)
        {
            evoCodeScriptAgentApp = EvoCodeScriptAgentApp;
        }

        /// <summary>
        /// The base handler runs before the null check, so it also sees null messages.
        /// </summary>
        protected override void OnProcess(com.TalnoNor.Trading.EvoCodeScriptAgentMessage message)
        {
            base.OnProcess(message);
            var inputMsg = message;
            if (inputMsg == null)
                return;

            string taskId = null;
            com.TalnoNor.Trading.BackTestingResultInfo btInfo = null;

            switch (inputMsg.Command)
            {
                case "GET_LOADING_INFO":
                    var loadingInfo = new com.TalnoNor.Trading.LoadingInfo();
                    loadingInfo.IsBusy = evoCodeScriptAgentApp.IsBackTestingRunning;
                    // IsBusy mirrors IsBackTestingRunning, which BACKTESTING_TASK sets to true and
                    // nothing in this class resets.
                    SendResponceMessage(inputMsg.ResponceChannelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, loadingInfo), evoCodeScriptAgentApp.BackTestingForm);
                    break;
                case "GET_BACKTESTING_RESULT":
                    taskId = (string)inputMsg.Data;
                    btInfo = null;
                    // For an unknown ID, TryGetValue leaves btInfo null, so the reply still goes
                    // out with null data.
                    evoCodeScriptAgentApp.BacktestingsTable.TryGetValue(taskId, out btInfo);
                    SendResponceMessage(inputMsg.ResponceChannelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, btInfo), evoCodeScriptAgentApp.BackTestingForm);
                    break;
                case "STOP_BACKTESTING":

                    var dflts = new com.TalnoNor.Trading.EvoCodeScriptAgentSettings();
                    dflts.BacktesterSpeed = com.TalnoNor.Trading.util.Utils.BacktesterSpeedDefault;

                    taskId = (string)inputMsg.Data;
                    // For an unknown ID this does nothing and sends no reply.
                    if (evoCodeScriptAgentApp.BacktestingsTable.TryGetValue(taskId, out btInfo))
                    {
                        // The strategy system is stopped before the worker thread is aborted, and
                        // the thread reference is then cleared so a second stop for the same ID
                        // skips the abort.
                        ScriptManagingAgent.RuntimeStopStrategySystem();

                        try
                        {
                            if (btInfo.backTestingThread != null)
                            {
                                btInfo.backTestingThread.Abort();
                                btInfo.backTestingThread = null;
                            }
                        }
                        catch (System.Exception e)
                        {
 
                        }
                    }
                    break;
                case "NOTIFY_EVO_CODE_CLOSING":
                    // The application exits only when no stream tagged "EvoCodeBroadCast" remains
                    // for the form's handle, and otherwise keeps running.
                    var evo = TradeLogic.ChannelManager.getAllStreamsByTag((int)evoCodeScriptAgentApp.BackTestingForm.Handle, "EvoCodeBroadCast");
                    if (evo.Count == 0)
                        Application.Exit();
                    break;
                case "BACKTESTING_TASK":
                    evoCodeScriptAgentApp.BackTestingStarted = com.TalnoNor.Trading.util.Utils.GetUtcNow().Ticks;
                    var idata = inputMsg.Data as InputData;
                    btInfo = new com.TalnoNor.Trading.BackTestingResultInfo();
                    // The result entry is registered before the thread starts, so
                    // GET_BACKTESTING_RESULT and STOP_BACKTESTING can find it as soon as this
                    // message is handled.
                    evoCodeScriptAgentApp.BacktestingsTable.Add(idata.ID, btInfo);
                    evoCodeScriptAgentApp.CurrentBacktestingId = idata.ID;
                    // The whole message is kept so that INPUT_PARAMETERS_MESSAGE can later replace
                    // the Properties of its InputData.
                    evoCodeScriptAgentApp.CurrentBacktestingMessage = inputMsg;

                    // create backtesting thread
                    btInfo.backTestingThread = TradeLogic.ThreadHelper.StartThread(
                        new WaitCallback(evoCodeScriptAgentApp.OnStartBackTesting), new object[] { btInfo, idata }
                    );
                    // OnStartBackTesting receives btInfo and idata packed as a two-element object
                    // array, and the running flag is set only after the thread has been started.
                    evoCodeScriptAgentApp.IsBackTestingRunning = true;
                    break;
                case "STRATEGY_QUOTE_RESPONSE_MESSAGE":
                    evoCodeScriptAgentApp.StrategyQuoteResponseMessage(inputMsg);
                    break;
                case "EVO_CODE_SCRIPT_AGENT_PING_MESSAGE":
                    SendResponceMessage(inputMsg.ResponceChannelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage.CreateResponceMessage(inputMsg, "ping"), evoCodeScriptAgentApp.BackTestingForm);
                    break;
                case "INPUT_PARAMETERS_MESSAGE":
                    // If there is no current backtesting message, or its Data is not InputData,
                    // the return leaves OnProcess without changing anything.
                    var origMessageInputData = evoCodeScriptAgentApp?.CurrentBacktestingMessage?.Data as InputData;
                    if (origMessageInputData == null)
                        return;
                    var idata2 = inputMsg.Data as InputData;
                    // Properties is replaced only when both the stored and the incoming data
                    // already have it, and the other fields of the stored InputData stay as they
                    // were.
                    if (origMessageInputData.Properties == null || idata2.Properties == null)
                        return;
                    ((InputData)evoCodeScriptAgentApp.CurrentBacktestingMessage.Data).Properties = idata2.Properties;
                    break;
                case "DATACACHE_COMPLETE":
                    evoCodeScriptAgentApp.BacktestingDataCacheComplete = true;
                    break;
                default:
                    // Any other command may be a data-cache task request, and empty commands are
                    // ignored.
                    var command = inputMsg.Command;
                    if (string.IsNullOrEmpty(command))
                        return;
                    DataCacheTaskType? taskType = null;
                    // Each enum name is upper-cased, prefixed and compared exactly, and the first
                    // match wins; for example, a value named Load would match
                    // "DATACACHE_TASK_PREFIX_LOAD".
                    foreach (DataCacheTaskType type in Enum.GetValues(typeof(DataCacheTaskType)))
                    {
                        if ("DATACACHE_TASK_PREFIX_" + type.ToString().ToUpper() == command)
                        {
                            taskType = type;
                            break;
                        }
                    }
                    if (!taskType.HasValue)
                        return;
                    // The work runs through Task.Factory.StartNew and is handed to
                    // AddDataCacheTask, and Data is passed with "as string", so non-string data
                    // arrives as null.
                    evoCodeScriptAgentApp.AddDataCacheTask(Task.Factory.StartNew(() =>
                    {
                        SmartApplication.GetInstance().DataCache.DCache.ExecuteTask(taskType.Value, inputMsg.Data as string);
                    }));
                    break;
            }
        }

        /// <summary>
        /// Every response goes through the app's OutputChannelWriter to the named channel, and all
        /// callers here pass the backtesting form as the control.
        /// </summary>
        void SendResponceMessage(string channelName, com.TalnoNor.Trading.EvoCodeScriptAgentMessage messageData, System.Windows.Forms.Control c)
        {
            evoCodeScriptAgentApp.OutputChannelWriter.PutMessage(channelName, messageData, c);
        }
    }
}
