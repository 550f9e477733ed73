using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using __n779c7b43a41884833fa1d763;
using AgentChannels = __nace610bb5dc23c8bbc321a66.AgentChannels;

namespace ControlLayout
{
    /// <summary>
    /// The client of the script agent (ScriptAgent.exe beside the program): finds an agent that is
    /// not busy or starts one, hands it a backtest, asks it for the result and stops the run. The
    /// requests go on the agents' channel, addressed to one agent by its window handle; the answers
    /// come back on a channel of this process. The client also listens on the broadcast channel,
    /// so that the agents stay while it runs, and tells them when it closes.
    /// </summary>
    public class AgentClient
    {
        public const string BroadcastChannel = "EvoCodeBroadCast";

        /// <summary>
        /// How long an answer of an agent is waited for, in milliseconds.
        /// </summary>
        private const int ReplyTimeout = 3000;

        /// <summary>
        /// How long a started agent has to open its channel, in milliseconds.
        /// </summary>
        private const int StartTimeout = 30000;

        private static readonly object sync = new object();

        private static AgentClient instance;

        private readonly Form window;

        private readonly ChannelEndpoint endpoint;

        private readonly string replyChannel;

        /// <summary>
        /// The requests waiting for their answer, by message id; null until it comes.
        /// </summary>
        private readonly ConcurrentDictionary<long, EvoCodeScriptAgentMessage> pending = new ConcurrentDictionary<long, EvoCodeScriptAgentMessage>();

        /// <summary>
        /// How many agents may run side by side: one a processor.
        /// </summary>
        public int MaxAgentCount = Environment.ProcessorCount;

        public static AgentClient Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        instance = new AgentClient();
                    }
                    return instance;
                }
            }
        }

        private AgentClient()
        {
            // A hidden window of its own is the client's address, as the agent has one.
            this.window = new Form();
            this.window.CreateControl();
            this.replyChannel = "EvoCodeScriptAgentClient" + Process.GetCurrentProcess().Id;
            this.endpoint = new ChannelEndpoint();
            this.endpoint.AssignHandle(this.window.Handle);
            this.endpoint.GetChannels().Register(this.replyChannel);
            this.endpoint.GetChannels().Register(BroadcastChannel);
            this.endpoint.AddReceivedHandler(OnMessageReceived);
            Application.ApplicationExit += OnApplicationExit;
        }

        /// <summary>
        /// Starts a backtest of the strategy module on an agent: an idle one, or a new one while
        /// fewer than MaxAgentCount run. Gives the task's id and the agent's window handle, which
        /// the result and the stop are asked with. False (handle -1) when no agent takes it.
        /// </summary>
        public bool fwf(string exeFileName, string dataCacheFolder, ArrayList properties, string resultFileName, out string backtestingId, out int agentHandle, string sourceFileName)
        {
            backtestingId = null;
            agentHandle = FindFreeAgent();
            if (agentHandle == -1)
            {
                agentHandle = StartAgent();
            }
            if (agentHandle == -1)
            {
                return false;
            }
            InputData data = new InputData();
            data.ID = Guid.NewGuid().ToString();
            data.FileName = exeFileName;
            data.SourceFileName = sourceFileName;
            data.Properties = properties;
            data.OutputFileName = resultFileName;
            data.CurrentTimeZoneId = (Charting.AppContext.Instance != null ? Charting.AppContext.Instance.GetTimeZone() : TimeZoneInfo.Local).Id;
            data.MaxEvoCodeScriptAgentCount = this.MaxAgentCount;
            Send(new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.BACKTESTING_TASK, this.replyChannel, data, agentHandle));
            // The agent handles its messages in turn: once it answers the ping, the run has started
            // and waits for the data cache.
            if (Request(EvoCodeScriptAgentMessage.EVO_CODE_SCRIPT_AGENT_PING_MESSAGE, null, agentHandle) == null)
            {
                agentHandle = -1;
                return false;
            }
            Send(new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.DATACACHE_COMPLETE, this.replyChannel, null, agentHandle));
            backtestingId = data.ID;
            return true;
        }

        /// <summary>
        /// The state of the task on the agent; null when the agent does not answer (or does not
        /// know the task).
        /// </summary>
        public BackTestingResultInfo fwh(string backtestingId, int agentHandle)
        {
            EvoCodeScriptAgentMessage reply = Request(EvoCodeScriptAgentMessage.GET_BACKTESTING_RESULT, backtestingId, agentHandle);
            BackTestingResultInfo result = (reply == null) ? null : reply.Data as BackTestingResultInfo;
            // A run that has not begun yet still waits for the data cache: the signal may have come
            // before the run started waiting, so it goes again.
            if (result != null && !result.Finished && result.progressInfo == null)
            {
                Send(new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.DATACACHE_COMPLETE, this.replyChannel, null, agentHandle));
            }
            return result;
        }

        /// <summary>
        /// Stops the task on the agent.
        /// </summary>
        public void fwi(string backtestingId, int agentHandle)
        {
            Send(new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.STOP_BACKTESTING, this.replyChannel, backtestingId, agentHandle));
        }

        /// <summary>
        /// The agent takes backtest tasks only; the program has no optimization worker to start,
        /// so the results stay with the caller.
        /// </summary>
        public bool StartOptimizationWorker(string exeFileName, string dataCacheFolder, ArrayList resultFiles, string strategyName, out string cacheFileName, out int cacheVersion, string sourceFileName)
        {
            cacheFileName = null;
            cacheVersion = 0;
            return false;
        }

        private int OwnHandle
        {
            get { return (int)this.endpoint.Handle; }
        }

        /// <summary>
        /// The first running agent that says it is not busy; -1 when there is none.
        /// </summary>
        private int FindFreeAgent()
        {
            foreach (ChannelRegistration agent in AgentChannels.FindOtherListeners(this.OwnHandle, AgentChannels.GetAgentChannel()))
            {
                EvoCodeScriptAgentMessage reply = Request(EvoCodeScriptAgentMessage.GET_LOADING_INFO, null, agent.Handle);
                LoadingInfo info = (reply == null) ? null : reply.Data as LoadingInfo;
                if (info != null && !info.IsBusy)
                {
                    return agent.Handle;
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts ScriptAgent.exe from the program's folder, with that folder as its working
        /// directory argument, and waits for its window on the agents' channel; -1 when it does
        /// not come or MaxAgentCount agents run already.
        /// </summary>
        private int StartAgent()
        {
            string channel = AgentChannels.GetAgentChannel();
            if (AgentChannels.FindOtherListeners(this.OwnHandle, channel).Count >= this.MaxAgentCount)
            {
                return -1;
            }
            // The folder in full: the process is started by its path (an empty program folder is the current one).
            string folder = Path.GetFullPath(Path.Combine(Charting.AppConfig.ApplicationFolder, "."));
            string exe = Path.Combine(folder, Charting.AppConfig.ScriptAgentExeName);
            if (!File.Exists(exe))
            {
                com.TalnoNor.Trading.util.Utils.LogException("Script agent not found: {0}", exe);
                return -1;
            }
            Process process = Process.Start(new ProcessStartInfo(exe, "\"/wd:" + folder + Path.DirectorySeparatorChar + "\"") { UseShellExecute = false, WorkingDirectory = folder });
            int handle = -1;
            TradeHistory.ThreadRunner.PollUntil(100, StartTimeout / 100, () =>
            {
                foreach (ChannelRegistration agent in AgentChannels.FindOtherListeners(this.OwnHandle, channel))
                {
                    if (agent.ProcessId == process.Id)
                    {
                        handle = agent.Handle;
                        return true;
                    }
                }
                return process.HasExited;
            });
            return handle;
        }

        private void Send(EvoCodeScriptAgentMessage message)
        {
            this.endpoint.Send(AgentChannels.GetAgentChannel(), message, this.window);
        }

        /// <summary>
        /// Sends the request to the agent and waits for its answer; null when none comes in time.
        /// </summary>
        private EvoCodeScriptAgentMessage Request(string command, object data, int agentHandle)
        {
            EvoCodeScriptAgentMessage message = new EvoCodeScriptAgentMessage(command, this.replyChannel, data, agentHandle);
            long id = message.MessageId;
            this.pending[id] = null;
            Send(message);
            EvoCodeScriptAgentMessage reply = null;
            TradeHistory.ThreadRunner.PollUntil(10, ReplyTimeout / 10, () => this.pending.TryGetValue(id, out reply) && reply != null);
            this.pending.TryRemove(id, out reply);
            return reply;
        }

        private void OnMessageReceived(object sender, __neb2a904fc9f35c2c79eb0124 e)
        {
            EvoCodeScriptAgentMessage reply = e.GetData() as EvoCodeScriptAgentMessage;
            if (e.GetChannel() == this.replyChannel && reply != null && reply.Command == EvoCodeScriptAgentMessage.RESPONCE)
            {
                this.pending.TryUpdate(reply.MessageId, reply, null);
            }
        }

        /// <summary>
        /// Leaves the broadcast channel, then tells the agents: an agent with no client left on the
        /// broadcast channel ends.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            this.endpoint.Dispose();
            Send(new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.NOTIFY_EVO_CODE_CLOSING, this.replyChannel));
        }
    }
}
