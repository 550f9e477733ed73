using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalnoNor.Workspaces
{
    /// <summary>
    /// The files of one pattern in a folder (the workspace files the user has). The list is read
    /// from the folder and read again whenever the watcher sees a file come, go or change its name.
    /// </summary>
    public class FileWatcher : IDisposable
    {
        private readonly string folder;
        private readonly string pattern;
        private readonly object sync = new object();
        private FileSystemWatcher watcher;
        private List<string> files;

        public FileWatcher(string folder, string pattern, NotifyFilters filters)
        {
            this.folder = folder;
            this.pattern = pattern;
            try
            {
                if (Directory.Exists(folder))
                {
                    watcher = new FileSystemWatcher(folder, pattern) { NotifyFilter = filters };
                    watcher.Created += OnChanged;
                    watcher.Deleted += OnChanged;
                    watcher.Renamed += OnChanged;
                    watcher.EnableRaisingEvents = true;
                }
            }
            catch (Exception)
            {
                watcher = null;
            }
        }

        /// <summary>
        /// The full paths of the files.
        /// </summary>
        public List<string> GetFilePaths()
        {
            lock (sync)
            {
                if (files == null || watcher == null)
                {
                    files = Directory.Exists(folder) ? Directory.GetFiles(folder, pattern).ToList() : new List<string>();
                }
                return new List<string>(files);
            }
        }

        /// <summary>
        /// The names of the files without folder and extension (a workspace's name).
        /// </summary>
        public List<string> GetFileNames()
        {
            return GetFilePaths().Select(Path.GetFileNameWithoutExtension).ToList();
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            lock (sync)
            {
                files = null;
            }
        }

        public void Dispose()
        {
            if (watcher != null)
            {
                watcher.Dispose();
                watcher = null;
            }
        }
    }
}
