using System;
using System.IO;
using Xunit;

namespace Tests.Startup019
{
    /// <summary>
    /// The command line's jobs, run as a user runs them: RREB.exe started from its build folder
    /// with a settings folder of its own.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// "detection" checks the environment and the arguments and ends with exit code 1 before
        /// any window is made.
        /// </summary>
        [Fact]
        public void DetectionRunEndsWithExitCodeOne()
        {
            using (ProgramRun run = ProgramRun.Start("detection"))
            {
                Assert.True(run.WaitForExit(120), "RREB.exe detection did not end");
                Assert.Equal(1, run.ExitCode);
            }
        }

        /// <summary>
        /// "/compile" builds each given script into a library in the "/out:" folder with the
        /// program's compiler and says how many files it built.
        /// </summary>
        [Fact]
        public void CompileBuildsScriptIntoOutFolder()
        {
            string output = Path.Combine(Path.GetTempPath(), "startup019-out-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(output);
            try
            {
                // The program saves a script before it compiles it: it gets a copy, not the repository's file.
                string script = Path.Combine(output, "OBV.cs");
                File.Copy(Path.Combine(ProgramRun.Root, "022_Volume", "src", "OBV.cs"), script);
                using (ProgramRun run = ProgramRun.Start("/compile", "/out:" + output, script))
                {
                    Assert.True(run.WaitForExit(300), "RREB.exe /compile did not end");
                    Assert.Equal(0, run.ExitCode);
                    Assert.Contains("1 files compiled sucessfully to " + output, run.Output);
                }
                Assert.True(File.Exists(Path.Combine(output, "OBV.dll")));
            }
            finally
            {
                try { Directory.Delete(output, true); } catch { }
            }
        }

        /// <summary>
        /// A script that does not compile leaves no library and is named as failed; no count of
        /// built files follows.
        /// </summary>
        [Fact]
        public void CompileReportsFailedScript()
        {
            string output = Path.Combine(Path.GetTempPath(), "startup019-bad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(output);
            try
            {
                string script = Path.Combine(output, "Broken.cs");
                File.WriteAllText(script, "public class Broken { int x = ; }");
                using (ProgramRun run = ProgramRun.Start("/compile", "/out:" + output, script))
                {
                    Assert.True(run.WaitForExit(300), "RREB.exe /compile did not end");
                    Assert.Contains("build failed: '" + script + "'", run.Output);
                    Assert.DoesNotContain("compiled sucessfully", run.Output);
                }
                Assert.False(File.Exists(Path.Combine(output, "Broken.dll")));
            }
            finally
            {
                try { Directory.Delete(output, true); } catch { }
            }
        }

        /// <summary>
        /// "autoconnect" logs in with the saved connection as soon as the login screen shows: the
        /// stand-in server takes the login, the main window's session starts, its data loads and its
        /// panels (the account bar among them) are filled, which the program writes to its log.
        /// The main window's settings reach all its parts, the script builder started with the
        /// add-on modules among them (a failing part is logged as "callBack(main)").
        /// Without the argument nobody presses the login button.
        /// </summary>
        [Fact]
        public void AutoConnectLogsInAndLoadsMainWindowData()
        {
            using (Tests.Connect006.StandInServer server = new Tests.Connect006.StandInServer())
            using (ProgramRun run = ProgramRun.StartConnected(server.Address, "autoconnect"))
            {
                string log = run.WaitForLog("Startup: ready", 240);
                Assert.True(log != null, "no \"Startup: ready\" in the program's log; output:\n" + run.Output);
                Assert.Contains("Startup: session starting", log);
                Assert.Contains("Startup: data loaded", log);
                Assert.DoesNotContain("callBack(main)", log);
            }
        }

        /// <summary>
        /// A second start while the program runs hands over to the running one (which listens on
        /// the port its settings folder names) and ends at once with exit code 0.
        /// </summary>
        [Fact]
        public void SecondStartHandsOverToRunningProgram()
        {
            using (ProgramRun first = ProgramRun.Start())
            {
                string portFile = Path.Combine(first.SettingsFolder, "instance.port");
                DateTime deadline = DateTime.UtcNow.AddSeconds(120);
                int port;
                while (!(File.Exists(portFile) && int.TryParse(File.ReadAllText(portFile).Trim(), out port)))
                {
                    Assert.False(first.HasExited, "the first start ended; output:\n" + first.Output);
                    Assert.True(DateTime.UtcNow < deadline, "the first start wrote no port file");
                    System.Threading.Thread.Sleep(200);
                }

                using (ProgramRun second = first.StartAnother())
                {
                    Assert.True(second.WaitForExit(60), "the second start did not end");
                    Assert.Equal(0, second.ExitCode);
                }
                Assert.False(first.HasExited);
            }
        }

        /// <summary>
        /// A second start that names a workspace file hands it to the running program, which opens it:
        /// a file that holds no workspace is tried and its failure logged by the running one.
        /// </summary>
        [Fact]
        public void SecondStartHandsItsWorkspaceFileToRunningProgram()
        {
            string dir = Path.Combine(Path.GetTempPath(), "startup019-second-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "handed.wrk");
                File.WriteAllText(file, "not a workspace");
                using (Tests.Connect006.StandInServer server = new Tests.Connect006.StandInServer())
                using (ProgramRun first = ProgramRun.StartConnected(server.Address, "autoconnect"))
                {
                    Assert.True(first.WaitForLog("Startup: ready", 240) != null, "the first start did not log in; output:\n" + first.Output);
                    using (ProgramRun second = first.StartAnother(file))
                    {
                        Assert.True(second.WaitForExit(60), "the second start did not end");
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.True(first.WaitForLog("WorkSpace::Load(File: " + file, 60) != null, "the running program did not open " + file);
                }
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch { }
            }
        }

        /// <summary>
        /// A transfer.ini beside the program naming an older product ("oldname = X") has the start
        /// copy that product's settings (program.ini, layouts: only the custom ones of its Layouts
        /// folder) and documents into the program's folders, then note X as done.
        /// </summary>
        [Fact]
        public void StartTransfersSettingsOfOlderProductName()
        {
            string transferIni = Path.Combine(ProgramRun.ProgramBin, "transfer.ini");
            string old = "OldProduct" + Guid.NewGuid().ToString("N").Substring(0, 8);
            File.WriteAllText(transferIni, "[transfer]\noldname = " + old + "\n");
            try
            {
                using (ProgramRun run = ProgramRun.StartPrepared(home =>
                {
                    string oldSettings = Path.Combine(home, ".config", old);
                    Directory.CreateDirectory(Path.Combine(oldSettings, "Layouts"));
                    File.WriteAllText(Path.Combine(oldSettings, "program.ini"), File.ReadAllText(Path.Combine(ProgramRun.ProgramBin, "program.ini")));
                    File.WriteAllText(Path.Combine(oldSettings, "main.ttp"), "<layout />");
                    File.WriteAllText(Path.Combine(oldSettings, "Layouts", "custom.mine.ttp"), "<layout />");
                    File.WriteAllText(Path.Combine(oldSettings, "Layouts", "shipped.ttp"), "<layout />");
                    Directory.CreateDirectory(Path.Combine(home, old, "My workspaces"));
                    File.WriteAllText(Path.Combine(home, old, "My workspaces", "old.wrk"), "<settings />");
                }))
                {
                    string marker = Path.Combine(run.SettingsFolder, "transfer_finished.dat");
                    DateTime deadline = DateTime.UtcNow.AddSeconds(120);
                    while (!File.Exists(marker) || File.ReadAllText(marker).Length == 0)
                    {
                        Assert.False(run.HasExited, "the program ended; output:\n" + run.Output);
                        Assert.True(DateTime.UtcNow < deadline, "no transfer_finished.dat");
                        System.Threading.Thread.Sleep(200);
                    }

                    Assert.Equal(old, File.ReadAllText(marker));
                    Assert.True(File.Exists(Path.Combine(run.SettingsFolder, "main.ttp")));
                    Assert.True(File.Exists(Path.Combine(run.SettingsFolder, "Layouts", "custom.mine.ttp")));
                    Assert.False(File.Exists(Path.Combine(run.SettingsFolder, "Layouts", "shipped.ttp")));
                    Assert.True(File.Exists(Path.Combine(run.Home, Charting.ActiveTradeManager.ProductName, "My workspaces", "old.wrk")));
                }
            }
            finally
            {
                File.Delete(transferIni);
            }
        }

        /// <summary>
        /// "collectmessages" switches on the keeping of the protocol's message records from the
        /// start, for the full log panel to show later.
        /// </summary>
        [Fact]
        public void CollectMessagesKeepsMessageRecords()
        {
            try
            {
                new CommandLine.CommandLineOptions().ParseArgs(new[] { "collectmessages" });
                App.Content2.MessageRecord record = new App.Content2.MessageRecord();
                App.Content2.ContentRegistry.ContentCreated?.Invoke(record);
                Assert.Contains(record, App.Content2.CollectionSwitch.collectedItems);
            }
            finally
            {
                App.Content2.CollectionSwitch.IsCollecting = false;
            }
        }

        /// <summary>
        /// A path argument ("&lt;SPC&gt;" standing for a space) names the workspace the start opens
        /// when the file exists; a missing file clears it, and "autoconnect" leaves it alone.
        /// </summary>
        [Fact]
        public void PathArgumentSetsStartupWorkspaceOnlyWhenFileExists()
        {
            string dir = Path.Combine(Path.GetTempPath(), "startup019 ws-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "my workspace.wrk");
                File.WriteAllText(file, "<workspace />");

                CommandLine.CommandLineOptions options = new CommandLine.CommandLineOptions();
                options.ParseArgs(new[] { file.Replace(" ", "<SPC>") });
                Assert.Equal(file, Charting.AppContext.StartupWorkspaceFile);
                Assert.Null(options.AutoConnect);

                CommandLine.CommandLineOptions autoConnect = new CommandLine.CommandLineOptions();
                autoConnect.ParseArgs(new[] { "autoconnect", file });
                Assert.True(autoConnect.AutoConnect);
                Assert.Equal(file, Charting.AppContext.StartupWorkspaceFile);

                new CommandLine.CommandLineOptions().ParseArgs(new[] { Path.Combine(dir, "missing.wrk") });
                Assert.Null(Charting.AppContext.StartupWorkspaceFile);
            }
            finally
            {
                Charting.AppContext.StartupWorkspaceFile = null;
                try { Directory.Delete(dir, true); } catch { }
            }
        }
    }
}
