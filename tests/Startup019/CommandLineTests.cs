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
                string script = Path.Combine(ProgramRun.Root, "022_Volume", "src", "OBV.cs");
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
                Assert.Equal(file, AppCore.ApplicationContext.StartupWorkspaceFile);
                Assert.Null(options.AutoConnect);

                CommandLine.CommandLineOptions autoConnect = new CommandLine.CommandLineOptions();
                autoConnect.ParseArgs(new[] { "autoconnect", file });
                Assert.True(autoConnect.AutoConnect);
                Assert.Equal(file, AppCore.ApplicationContext.StartupWorkspaceFile);

                new CommandLine.CommandLineOptions().ParseArgs(new[] { Path.Combine(dir, "missing.wrk") });
                Assert.Null(AppCore.ApplicationContext.StartupWorkspaceFile);
            }
            finally
            {
                AppCore.ApplicationContext.StartupWorkspaceFile = null;
                try { Directory.Delete(dir, true); } catch { }
            }
        }
    }
}
