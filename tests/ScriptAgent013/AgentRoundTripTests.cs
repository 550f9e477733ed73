using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using com.TalnoNor.Trading;
using ControlLayout;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using AgentChannels = __nace610bb5dc23c8bbc321a66.AgentChannels;

namespace Tests.ScriptAgent013
{
    /// <summary>
    /// The script agent's round trip as the terminal drives it (ControlLayout.AgentClient): the client starts
    /// ScriptAgent.exe beside the program and hands it a back test of a compiled strategy; the agent logs in with the
    /// saved connection, runs the test on the simulated server, answers its progress and result and writes the result
    /// file; a second task on the same agent is stopped by the client.
    /// </summary>
    public class AgentRoundTripTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AgentRoundTripTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void TheAgentRunsABackTestAnswersItsResultAndIsStopped()
        {
            string strategy = Tests.Backtest015.BackTesterTests.CompileStrategy();
            Action restoreSettings = LogInForAgents(server);
            int[] agentsBefore = RunningAgents();
            string result = Path.Combine(Path.GetTempPath(), "agent-result-" + Guid.NewGuid().ToString("N") + ".xml");
            // The test's settings: the last three hours of the item's default instrument.
            DateTime now = DateTime.UtcNow;
            ArrayList lastHour = new ArrayList
            {
                new ChartStyles.PropertyItem("Range", (int)Optimization.RangeType.Custom, 3, "property.General"),
                new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddHours(-3), now), 3, "property.General")
            };
            string id = null;
            int agent = -1;
            // The user's colour scheme is an imported theme (its resource folder, listed by its path's hash, and its
            // colours): the agent's start applies it with the other saved properties, and logs no error doing so.
            string name = "agent-" + Guid.NewGuid().ToString("N");
            string theme = Path.Combine(Charting.AppConfig.ExportedThemesFolder, "resources", "theme", name);
            string colours = Path.Combine(Charting.AppConfig.ExportedThemesFolder, "xml", name + ".xml");
            Directory.CreateDirectory(theme);
            Directory.CreateDirectory(Path.GetDirectoryName(colours));
            File.WriteAllText(colours, "<theme />");
            var settings = new System.Xml.XmlDocument();
            settings.Load(Charting.SettingsXmlStore.FilePath);
            ((System.Xml.XmlElement)settings.SelectSingleNode("/settings/properties/property[@name='property.colorScheme']")).SetAttribute("value", theme.GetHashCode().ToString());
            settings.Save(Charting.SettingsXmlStore.FilePath);
            long logged = File.Exists(com.TalnoNor.Trading.util.Utils.TraceFilePath) ? new FileInfo(com.TalnoNor.Trading.util.Utils.TraceFilePath).Length : 0;
            try
            {
                Assert.True(AgentClient.Instance.fwf(strategy, null, lastHour, result, out id, out agent, strategy), "first task");
                BackTestingResultInfo info = null;
                Assert.True(ThreadRunner.PollUntil(20, 6000, () => (info = AgentClient.Instance.fwh(id, agent)) != null && info.Finished),
                    info == null ? "no answer" : info.ErrorMsg);
                Assert.True(info.Success, info.ErrorMsg);
                using (var log = new FileStream(com.TalnoNor.Trading.util.Utils.TraceFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    log.Position = logged;
                    Assert.DoesNotContain("callBack(main)", new StreamReader(log).ReadToEnd());
                }
                // The result file: the strategy's round trip, its buy and its closing sell.
                var file = new BuilderPanels.BacktestResult(result, true, 0);
                Assert.Equal(2, file.TradeMessages.Count);
                Assert.True(file.TradeMessages[1].IsClosing);

                // A second task on the same (now idle) agent, over a week, answers its progress and is stopped by the client
                // once it has begun: it ends without success.
                ArrayList lastWeek = new ArrayList
                {
                    new ChartStyles.PropertyItem("Range", (int)Optimization.RangeType.Custom, 3, "property.General"),
                    new ChartStyles.PropertyItem("RangeTime", Tuple.Create(now.AddDays(-7), now), 3, "property.General")
                };
                string stopped;
                int sameAgent;
                Assert.True(AgentClient.Instance.fwf(strategy, null, lastWeek, result, out stopped, out sameAgent, strategy), "second task");
                Assert.Equal(agent, sameAgent);
                Assert.True(ThreadRunner.PollUntil(100, 300, () => (info = AgentClient.Instance.fwh(stopped, sameAgent)) != null && info.progressInfo != null), "no progress");
                AgentClient.Instance.fwi(stopped, sameAgent);
                Assert.True(ThreadRunner.PollUntil(100, 100, () => (info = AgentClient.Instance.fwh(stopped, sameAgent)) != null && (info.Finished || info.ErrorMsg != null)), info == null ? "no answer" : "running");
                Assert.False(info.Success);
            }
            finally
            {
                EndAgents(agentsBefore);
                TradeApplication.TradePanel?.Connections.DisconnectAll();
                TradeApplication.Instance.Connections.DisconnectAll();
                File.Delete(result);
                Directory.Delete(theme);
                File.Delete(colours);
                restoreSettings();
            }
        }

        /// <summary>
        /// Logs in to the stand-in as the login screen does with its password saved: the saved connection (in the
        /// settings folder's program.ini) is the one an agent logs in with. Gives back what puts the settings back.
        /// </summary>
        internal static Action LogInForAgents(StandInServer server)
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            // A first start finds no settings in the settings folder and takes the program.ini beside the program.
            string folder = Path.Combine(Charting.AppConfig.AppDataFolder, Charting.ActiveTradeManager.ProductName);
            string settingsFile = Path.Combine(folder, Charting.AppConfig.SettingsInfo.ConfigFileName);
            bool firstStart = !File.Exists(settingsFile);
            if (firstStart)
            {
                Directory.CreateDirectory(folder);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "program.ini"), settingsFile);
            }
            Charting.AppConfig.LoadSettings();
            Assert.Equal(settingsFile, Charting.SettingsXmlStore.FilePath);
            string savedSettings = File.ReadAllText(settingsFile);
            TradeApplication.Instance.Connections.activeConnections[0].SavePassword = true;
            Connections.VendorConnection.SaveConnectionSettings();
            Assert.Contains(server.Address, File.ReadAllText(settingsFile));
            return () => { if (firstStart) File.Delete(settingsFile); else File.WriteAllText(settingsFile, savedSettings); };
        }

        /// <summary>The processes of the agents listening now.</summary>
        internal static int[] RunningAgents()
        {
            return AgentChannels.FindOtherListeners(-1, AgentChannels.GetAgentChannel()).Select(w => w.ProcessId).ToArray();
        }

        /// <summary>
        /// Ends the agents started since the given ones ran (they would end three minutes after their last task), those
        /// still starting too: a later test's settings would meet an agent that outlived its test. Only the agents of
        /// this program folder (AgentClient starts them with it as their working folder, "/wd:"): another program's
        /// agents on the machine are left running.
        /// </summary>
        internal static void EndAgents(int[] before)
        {
            string folder = "/wd:" + Path.GetFullPath(Path.Combine(Charting.AppConfig.ApplicationFolder, "."));
            var agents = RunningAgents().Select(id => id.ToString()).Concat(Directory.GetDirectories("/proc").Select(d => Path.GetFileName(d)).Where(d => d.All(char.IsDigit)))
                .Where(d => { try { string command = File.ReadAllText("/proc/" + d + "/cmdline"); return command.Contains("ScriptAgent.exe") && command.Contains(folder); } catch (IOException) { return false; } catch (UnauthorizedAccessException) { return false; } })
                .Select(int.Parse);
            foreach (int id in agents.Distinct().Except(before))
            {
                try { Process.GetProcessById(id).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            }
        }
    }
}
