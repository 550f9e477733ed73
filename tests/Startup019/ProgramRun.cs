using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Tests.Startup019
{
    /// <summary>
    /// RREB.exe run by mono from its build folder (019_RREB/bin/Debug, where its integrity list
    /// and the files beside it are), with a home folder of its own for its settings; its output
    /// is collected, and the process is killed in Dispose if it still runs.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        public static readonly string ProgramBin = Path.Combine(Root, "019_RREB", "bin", "Debug");

        public readonly string Home;
        private readonly bool ownsHome;
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        private ProgramRun(string home, bool ownsHome, string[] args)
        {
            Home = home;
            this.ownsHome = ownsHome;
            ProcessStartInfo info = new ProcessStartInfo("mono", "--debug RREB.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = ProgramBin,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Starts the program with a new, empty home folder.</summary>
        public static ProgramRun Start(params string[] args)
        {
            return StartPrepared(home => { }, args);
        }

        /// <summary>Starts the program with a new home folder that prepare has filled first.</summary>
        public static ProgramRun StartPrepared(Action<string> prepare, params string[] args)
        {
            string home = Path.Combine(Path.GetTempPath(), "startup019-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            prepare(home);
            return new ProgramRun(home, true, args);
        }

        /// <summary>Starts the program once more with the home folder of a run that is going on.</summary>
        public ProgramRun StartAnother(params string[] args)
        {
            return new ProgramRun(Home, false, args);
        }

        /// <summary>
        /// Starts the program with a new home folder whose settings (the program.ini beside the
        /// program) point the saved connection at the given server instead.
        /// </summary>
        public static ProgramRun StartConnected(string serverAddress, params string[] args)
        {
            return StartPrepared(home =>
            {
                string settings = Path.Combine(home, ".config", Charting.ActiveTradeManager.ProductName);
                Directory.CreateDirectory(settings);
                string ini = File.ReadAllText(Path.Combine(ProgramBin, "program.ini")).Replace("127.0.0.1:5151", serverAddress);
                File.WriteAllText(Path.Combine(settings, "program.ini"), ini);
            }, args);
        }

        public int ExitCode => process.ExitCode;

        public bool HasExited => process.HasExited;

        /// <summary>The program's settings folder (program.ini, logs, the running instance's port file).</summary>
        public string SettingsFolder => Path.Combine(Home, ".config", Charting.ActiveTradeManager.ProductName);

        /// <summary>
        /// The program's log (logs/*_trace.log in its settings folder) once it holds the text, or
        /// null when it does not within the time or the program ended first.
        /// </summary>
        public string WaitForLog(string text, int seconds)
        {
            string logs = Path.Combine(SettingsFolder, "logs");
            DateTime deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                if (Directory.Exists(logs))
                {
                    foreach (string file in Directory.GetFiles(logs, "*_trace.log"))
                    {
                        string log;
                        using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        using (StreamReader reader = new StreamReader(fs))
                        {
                            log = reader.ReadToEnd();
                        }
                        if (log.Contains(text))
                            return log;
                    }
                }
                if (process.HasExited)
                    return null;
                System.Threading.Thread.Sleep(500);
            }
            return null;
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>True when the program ended within the time; its output is then complete.</summary>
        public bool WaitForExit(int seconds)
        {
            if (!process.WaitForExit(seconds * 1000))
                return false;
            process.WaitForExit();
            return true;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
            if (ownsHome)
            {
                try { Directory.Delete(Home, true); } catch { }
            }
        }
    }
}
