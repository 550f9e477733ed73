using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Connect006
{
    /// <summary>
    /// The stand-in trading server (stubs/TradeServer) as a process of its own on a free port,
    /// seeded, with one user demo:demo holding one account (or the accounts asked); killed in Dispose.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly int Port;
        private readonly Process process;
        private bool disposed;

        public StandInServer()
            : this(FreePort())
        {
        }

        /// <summary>
        /// The stand-in on a given port (a server started again where a lost one listened).
        /// </summary>
        internal StandInServer(int port)
            : this(port, 1)
        {
        }

        /// <summary>
        /// The stand-in whose user holds the given number of accounts.
        /// </summary>
        internal static StandInServer WithAccounts(int accounts)
        {
            return new StandInServer(FreePort(), accounts);
        }

        private StandInServer(int port, int accounts)
        {
            Port = port;

            string tests = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);
            string exe = Path.GetFullPath(Path.Combine(tests, "..", "..", "..", "stubs", "TradeServer", "bin", "Debug", "TradeServer.exe"));
            Assert(File.Exists(exe), "no " + exe);
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" --port " + Port + " --users demo:demo --accounts " + accounts + " --seed 1 --interval 100")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    if (process.HasExited || DateTime.UtcNow > deadline)
                    {
                        Dispose();
                        throw new InvalidOperationException("the stand-in server did not start on port " + Port);
                    }
                    Thread.Sleep(100);
                }
            }
        }

        public string Address => "127.0.0.1:" + Port;

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            try
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new FileNotFoundException(message);
        }
    }
}
