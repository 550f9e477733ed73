using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace __n779c7b43a41884833fa1d763
{
    /// <summary>
    /// Which windows listen on which channel, for all the processes of the user: a small text
    /// file in the program's data folder, one line a registration (channel, window handle,
    /// process id, port, tab-separated). The file is held exclusively while it is read or
    /// changed; lines of processes that no longer run are dropped whenever it is read.
    /// </summary>
    internal static class ChannelRegistry
    {
        internal const string FileName = "channels.dat";

        private static string path;

        /// <summary>
        /// The registry file. The folder is looked up once, so a process keeps one registry even
        /// if the product folder's name is read again later.
        /// </summary>
        internal static string FilePath
        {
            get
            {
                if (path == null)
                {
                    string folder = Charting.AppConfig.AppDataAppFolder;
                    Directory.CreateDirectory(folder);
                    path = Path.Combine(folder, FileName);
                }
                return path;
            }
        }

        internal static void Add(string channel, int handle, int port)
        {
            int processId = Process.GetCurrentProcess().Id;
            Update(list =>
            {
                list.RemoveAll(w => w.Channel == channel && w.Handle == handle);
                list.Add(new ChannelRegistration(channel, handle, processId, port));
            });
        }

        /// <summary>
        /// Removes the registrations of one window, or only those on one channel.
        /// </summary>
        internal static void Remove(int handle, string channel = null)
        {
            Update(list => list.RemoveAll(w => w.Handle == handle && (channel == null || w.Channel == channel)));
        }

        /// <summary>
        /// The windows listening on the channel, in the order they registered.
        /// </summary>
        internal static List<ChannelRegistration> Find(string channel)
        {
            List<ChannelRegistration> found = null;
            Update(list => found = list.FindAll(w => w.Channel == channel));
            return found;
        }

        private static void Update(Action<List<ChannelRegistration>> change)
        {
            using (FileStream file = Open())
            {
                List<ChannelRegistration> list = Read(file);
                string old = Format(list);
                list.RemoveAll(w => !IsRunning(w.ProcessId));
                change(list);
                string text = Format(list);
                if (text != old)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    file.SetLength(0);
                    file.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Another process may hold the file for a moment; it is tried again for up to five
        /// seconds.
        /// </summary>
        private static FileStream Open()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (attempt >= 500)
                    {
                        throw;
                    }
                    Thread.Sleep(10);
                }
            }
        }

        private static List<ChannelRegistration> Read(FileStream file)
        {
            List<ChannelRegistration> list = new List<ChannelRegistration>();
            byte[] bytes = new byte[file.Length];
            int read = 0;
            while (read < bytes.Length)
            {
                int n = file.Read(bytes, read, bytes.Length - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }
            foreach (string line in Encoding.UTF8.GetString(bytes, 0, read).Split('\n'))
            {
                string[] parts = line.TrimEnd('\r').Split('\t');
                int handle, processId, port;
                if (parts.Length == 4 && int.TryParse(parts[1], out handle) && int.TryParse(parts[2], out processId) && int.TryParse(parts[3], out port))
                {
                    list.Add(new ChannelRegistration(parts[0], handle, processId, port));
                }
            }
            return list;
        }

        private static string Format(List<ChannelRegistration> list)
        {
            StringBuilder text = new StringBuilder();
            foreach (ChannelRegistration w in list)
            {
                text.Append(w.Channel).Append('\t').Append(w.Handle).Append('\t').Append(w.ProcessId).Append('\t').Append(w.Port).Append('\n');
            }
            return text.ToString();
        }

        private static bool IsRunning(int processId)
        {
            try
            {
                Process.GetProcessById(processId).Dispose();
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
