namespace TradeHistory
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Keeps a live list of the full paths of the files in one folder. It starts from a snapshot
    /// and then follows watcher events.
    /// </summary>
    public class DirectoryFileTracker : IDisposable
    {
        private List<string> onTickFiles = null;

        private FileSystemWatcher watcher_c_tick = null;

        public List<string> Files
        {
            get
            {
                // Returns a copy, so callers can iterate it while watcher events change the
                // underlying list.
                lock (this.onTickFiles)
                {
                    return this.onTickFiles.ToList();
                }
            }
        }

        public List<string> FileNames
        {
            get
            {
                lock (this.onTickFiles)
                {
                    return this.onTickFiles.Select(file => Path.GetFileName(file)).ToList();
                }
            }
        }

        public List<string> FileNamesWithoutExtension
        {
            get
            {
                lock (this.onTickFiles)
                {
                    return this.onTickFiles.Select(file => Path.GetFileNameWithoutExtension(file)).ToList();
                }
            }
        }

        public DirectoryFileTracker(string path, string searchPattern, NotifyFilters notifyFilters)
        {
            this.onTickFiles = new List<string>();

            Charting.AppConfig.EnsureDirectory(path);
            // The snapshot lists the files that match the search pattern, as the watcher does.
            if (Directory.Exists(path))
            {
                // Take a snapshot of the file system.
                string[] files = Directory.GetFiles(path, string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern);

                // List the names of all files in the specified directory.
                if (files != null)
                {
                    for (int i = 0; i < files.Count(); i++)
                    {
                        this.onTickFiles.Add(files[i]);
                    }
                }

                // Create a new FileSystemWatcher and set its properties.
                this.watcher_c_tick = new FileSystemWatcher(path, searchPattern);

                // see https://msdn.microsoft.com/ru-ru/library/system.io.filesystemwatcher.notifyfilter.aspx
                this.watcher_c_tick.NotifyFilter = notifyFilters;

                // Add event handlers.
                this.watcher_c_tick.Created += new FileSystemEventHandler(this.OnFileTick_Created);
                // Watcher handlers run on thread-pool threads and change the list under a lock
                // shared with the getters.
                this.watcher_c_tick.Deleted += new FileSystemEventHandler(this.OnFileTick_Deleted);
                // A rename is handled as removing the old path and adding the new one, which keeps
                // the list at the same size.
                this.watcher_c_tick.Renamed += new RenamedEventHandler(this.OnFileTick_Renamed);

                // Begin watching.
                this.watcher_c_tick.EnableRaisingEvents = true;
            }
        }

        #region Обработчики событий watcher

        private void OnFileTick_Renamed(object sender, RenamedEventArgs e)
        {
            // Specify what is done when a file is renamed.
            lock (this.onTickFiles)
            {
                this.onTickFiles.Remove(e.OldFullPath);
                this.onTickFiles.Add(e.FullPath);
            }
        }

        private void OnFileTick_Deleted(object sender, FileSystemEventArgs e)
        {
            // Specify what is done when a file is deleted.
            lock (this.onTickFiles)
            {
                this.onTickFiles.Remove(e.FullPath);
            }
        }

        private void OnFileTick_Created(object sender, FileSystemEventArgs e)
        {
            // Specify what is done when a file is created.
            lock (this.onTickFiles)
            {
                this.onTickFiles.Add(e.FullPath);
            }
        }

        #endregion

        public void Dispose()
        {
            if (this.watcher_c_tick != null)
            {
                // Events are switched off before the handlers are detached, so no callback reaches
                // the list while it is being torn down.
                this.watcher_c_tick.EnableRaisingEvents = false;
                this.watcher_c_tick.Created -= new FileSystemEventHandler(this.OnFileTick_Created);
                this.watcher_c_tick.Deleted -= new FileSystemEventHandler(this.OnFileTick_Deleted);
                this.watcher_c_tick.Renamed -= new RenamedEventHandler(this.OnFileTick_Renamed);
                this.watcher_c_tick.Dispose();
                this.watcher_c_tick = null;
            }
        }
    }
}
