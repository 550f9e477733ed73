using System.Collections.Concurrent;
using System.Diagnostics;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using Xunit;
using AgentChannels = __nace610bb5dc23c8bbc321a66.AgentChannels;
using ChannelMessage = __n779c7b43a41884833fa1d763.__neb2a904fc9f35c2c79eb0124;
using Endpoint = __n779c7b43a41884833fa1d763.ChannelEndpoint;

namespace Tests.ScriptAgent013
{
    public class AgentChannelTests
    {
        /// <summary>
        /// The channel between the terminal and its script agents: an agent's endpoint (its hidden
        /// window's handle, registered on the agents' channel) is listed to the terminal with its
        /// process, a backtest task the terminal sends on that channel for the agent's handle reaches
        /// it with its data, and the agent's answer on the terminal's reply channel comes back as
        /// the response to that message.
        /// </summary>
        [Fact]
        public void ATaskReachesTheAgentAndItsAnswerComesBack()
        {
            var agentWindow = new Form();
            var terminalWindow = new Form();
            agentWindow.CreateControl();
            terminalWindow.CreateControl();
            var agent = new Endpoint();
            var terminal = new Endpoint();
            string replyChannel = "EvoCodeScriptAgentClient" + Process.GetCurrentProcess().Id;
            var atAgent = new BlockingCollection<ChannelMessage>();
            var atTerminal = new BlockingCollection<ChannelMessage>();
            try
            {
                agent.AssignHandle(agentWindow.Handle);
                agent.GetChannels().Register(AgentChannels.GetAgentChannel());
                agent.AddReceivedHandler((s, e) => atAgent.Add(e));
                terminal.AssignHandle(terminalWindow.Handle);
                terminal.GetChannels().Register(replyChannel);
                terminal.AddReceivedHandler((s, e) => atTerminal.Add(e));
                int agentHandle = (int)agentWindow.Handle;

                Assert.Contains(AgentChannels.FindOtherListeners((int)terminalWindow.Handle, AgentChannels.GetAgentChannel()),
                    w => w.Handle == agentHandle && w.ProcessId == Process.GetCurrentProcess().Id);

                var task = new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.BACKTESTING_TASK, replyChannel,
                    new InputData { ID = "task-1", FileName = "strategy.dll", MaxEvoCodeScriptAgentCount = 2 }, agentHandle);
                terminal.Send(AgentChannels.GetAgentChannel(), task, terminalWindow);

                ChannelMessage received;
                Assert.True(atAgent.TryTake(out received, 10000));
                Assert.Equal(AgentChannels.GetAgentChannel(), received.GetChannel());
                var message = (EvoCodeScriptAgentMessage)received.GetData();
                Assert.Equal(EvoCodeScriptAgentMessage.BACKTESTING_TASK, message.Command);
                Assert.Equal(agentHandle, message.FilterHandleID);
                Assert.Equal("task-1", ((InputData)message.Data).ID);

                agent.Send(message.ResponceChannelName,
                    EvoCodeScriptAgentMessage.CreateResponceMessage(message, new LoadingInfo { IsBusy = true }), agentWindow);

                Assert.True(atTerminal.TryTake(out received, 10000));
                var answer = (EvoCodeScriptAgentMessage)received.GetData();
                Assert.Equal(EvoCodeScriptAgentMessage.RESPONCE, answer.Command);
                Assert.Equal(task.MessageId, answer.MessageId);
                Assert.True(((LoadingInfo)answer.Data).IsBusy);
            }
            finally
            {
                terminal.Dispose();
                agent.Dispose();
                terminalWindow.Dispose();
                agentWindow.Dispose();
            }
        }
    }
}
