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
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        private ProgramRun(string home, string[] args)
        {
            Home = home;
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
            string home = Path.Combine(Path.GetTempPath(), "startup019-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return new ProgramRun(home, args);
        }

        public int ExitCode => process.ExitCode;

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
            try { Directory.Delete(Home, true); } catch { }
        }
    }
}
