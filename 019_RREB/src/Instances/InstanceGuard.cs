using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace Instances
{
    /// <summary>
    /// Keeps one terminal running per user. The first instance listens on a loopback port that it
    /// writes to a file in the settings folder; a later start finds the port there, asks the
    /// running instance to show its main window, hands it its command line (a workspace file to
    /// open) and ends.
    /// </summary>
    public static class InstanceGuard
    {
        private const string ShowRequest = "show";
        private static TcpListener listener;

        /// <summary>
        /// True when another instance answered and takes over; false when this process is the
        /// first one and now listens for the next. A null name stands for the program itself.
        /// </summary>
        public static bool CheckInstanceCount(string instanceName)
        {
            string portFile = Path.Combine(Charting.AppConfig.AppDataAppFolder, (instanceName ?? "instance") + ".port");
            if (HandOver(portFile))
            {
                return true;
            }

            // A port file left by an instance that is gone is simply overwritten.
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Charting.AppConfig.EnsureDirectory(Path.GetDirectoryName(portFile));
            File.WriteAllText(portFile, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            listener.BeginAcceptTcpClient(OnRequest, null);
            return false;
        }

        /// <summary>
        /// Message boxes stay away when nobody can answer them (a service or a session without a
        /// desktop).
        /// </summary>
        public static bool IsQuietMode()
        {
            return !Environment.UserInteractive;
        }

        private static bool HandOver(string portFile)
        {
            int port;
            if (!File.Exists(portFile) || !int.TryParse(File.ReadAllText(portFile).Trim(), out port))
            {
                return false;
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    NetworkStream stream = client.GetStream();
                    // The request word, then one line per argument; a file is named by its full
                    // path, since the running instance has another working folder.
                    string[] args = Environment.GetCommandLineArgs().Skip(1).Select(a => File.Exists(a) ? Path.GetFullPath(a) : a).ToArray();
                    byte[] request = Encoding.UTF8.GetBytes(string.Join("\n", new[] { ShowRequest }.Concat(args)));
                    stream.Write(request, 0, request.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    // The running instance answers with the same word once it has the request.
                    byte[] answer = new byte[ShowRequest.Length];
                    stream.ReadTimeout = 5000;
                    int read = 0, n;
                    while (read < answer.Length && (n = stream.Read(answer, read, answer.Length - read)) > 0)
                    {
                        read += n;
                    }
                    return Encoding.ASCII.GetString(answer, 0, read) == ShowRequest;
                }
            }
            catch (Exception)
            {
                // Nobody listens there any more: this process becomes the running instance.
                return false;
            }
        }

        private static void OnRequest(IAsyncResult ar)
        {
            try
            {
                using (TcpClient client = listener.EndAcceptTcpClient(ar))
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    MemoryStream request = new MemoryStream();
                    stream.CopyTo(request);
                    string[] lines = Encoding.UTF8.GetString(request.ToArray()).Split('\n');
                    if (lines[0] == ShowRequest)
                    {
                        byte[] answer = Encoding.ASCII.GetBytes(ShowRequest);
                        stream.Write(answer, 0, answer.Length);
                        ShowMainWindow(lines.Skip(1).ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                listener.BeginAcceptTcpClient(OnRequest, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The same as the main window's restore message: a window in the tray comes back. The
        /// second start's command line is read as the first one's: a workspace file it names
        /// opens as a tab of its own, or at the login when the workspaces are not there yet.
        /// </summary>
        private static void ShowMainWindow(string[] args)
        {
            if (!Screens.MainForm.HasInstance)
            {
                return;
            }
            Screens.MainForm mainForm = Screens.MainForm.Instance;
            if (!mainForm.IsHandleCreated)
            {
                return;
            }
            mainForm.BeginInvoke(new MethodInvoker(delegate
            {
                if (mainForm.InTray)
                {
                    mainForm.InTray = false;
                }
                mainForm.Activate();
                new CommandLine.CommandLineOptions().ParseArgs(args);
                TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
                if (workspaces.IsInitialized && !string.IsNullOrEmpty(Charting.AppContext.StartupWorkspaceFile))
                {
                    workspaces.RestoreWorkspaces();
                    workspaces.ActiveWorkspace.PopulateAllPanels(null);
                }
            }));
        }
    }
}
