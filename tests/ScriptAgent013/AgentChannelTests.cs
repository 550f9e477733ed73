using System.Collections.Concurrent;
using System.Diagnostics;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using Xunit;
using AgentChannels = __nace610bb5dc23c8bbc321a66.__n4e7538eb4514b00f1b4134b8;
using ChannelMessage = __n779c7b43a41884833fa1d763.__neb2a904fc9f35c2c79eb0124;
using Endpoint = __n779c7b43a41884833fa1d763.__n2b325e8fd1654521c2b81cd1;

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
                agent.__n06212ceb4ac8ef7dca42ffa9().__n5b0f3d8766d6940a30b9d250(AgentChannels.__nb136f2f43122a4631b7c1586());
                agent.__nce51a9a1045a479250493f62((s, e) => atAgent.Add(e));
                terminal.AssignHandle(terminalWindow.Handle);
                terminal.__n06212ceb4ac8ef7dca42ffa9().__n5b0f3d8766d6940a30b9d250(replyChannel);
                terminal.__nce51a9a1045a479250493f62((s, e) => atTerminal.Add(e));
                int agentHandle = (int)agentWindow.Handle;

                Assert.Contains(AgentChannels.__n7159e6af45bb3d6c01127c6a((int)terminalWindow.Handle, AgentChannels.__nb136f2f43122a4631b7c1586()),
                    w => w.Handle == agentHandle && w.ProcessId == Process.GetCurrentProcess().Id);

                var task = new EvoCodeScriptAgentMessage(EvoCodeScriptAgentMessage.BACKTESTING_TASK, replyChannel,
                    new InputData { ID = "task-1", FileName = "strategy.dll", MaxEvoCodeScriptAgentCount = 2 }, agentHandle);
                terminal.__nb863b0ea5558130d09549cf9(AgentChannels.__nb136f2f43122a4631b7c1586(), task, terminalWindow);

                ChannelMessage received;
                Assert.True(atAgent.TryTake(out received, 10000));
                Assert.Equal(AgentChannels.__nb136f2f43122a4631b7c1586(), received.__n00dfb49029a38860fe870cd8());
                var message = (EvoCodeScriptAgentMessage)received.__ndb4eecd5905f2b67808b66b8();
                Assert.Equal(EvoCodeScriptAgentMessage.BACKTESTING_TASK, message.Command);
                Assert.Equal(agentHandle, message.FilterHandleID);
                Assert.Equal("task-1", ((InputData)message.Data).ID);

                agent.__nb863b0ea5558130d09549cf9(message.ResponceChannelName,
                    EvoCodeScriptAgentMessage.CreateResponceMessage(message, new LoadingInfo { IsBusy = true }), agentWindow);

                Assert.True(atTerminal.TryTake(out received, 10000));
                var answer = (EvoCodeScriptAgentMessage)received.__ndb4eecd5905f2b67808b66b8();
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
