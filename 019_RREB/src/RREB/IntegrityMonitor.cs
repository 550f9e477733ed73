/*
 * Checks the program's files against SHA-256 hashes listed in the application configuration file
 * and ends the process when the check fails. The static constructor starts a watcher over the base
 * directory and all its subdirectories before the first check runs, because it executes before any
 * member is first used. After that, each change, creation, deletion or rename touching a .dll or
 * .exe runs the whole check again, and so does each watcher error. These checks run on the thread
 * that raises the watcher's event, and Stop disposes the watcher, which ends them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;

namespace RREB
{
    public static class IntegrityMonitor
    {
        private static readonly FileSystemWatcher watcher;

        static IntegrityMonitor()
        {
            watcher = new FileSystemWatcher(BaseDirectory)
            {
                Filter = "*.*",
                IncludeSubdirectories = true,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime
            };
            watcher.Changed += OnFileChanged;
            watcher.Created += OnFileChanged;
            watcher.Deleted += OnFileChanged;
            watcher.Renamed += OnFileRenamed;
            watcher.Error += OnWatcherError;
            watcher.EnableRaisingEvents = true;
        }

        private static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Any exception from the check shows its message and then FailFast ends the process
        /// without running finally blocks or further handlers. That covers a missing config file or
        /// section, a missing listed file and a hash mismatch.
        /// </summary>
        public static void VerifyIntegrity()
        {
            try { VerifyFiles(); }
            catch (Exception e)
            {
                MessageBox.Show("Application files integrity check failed.\n\n" + e.Message, "Security error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.FailFast("File integrity check failed.", e);
            }
        }

        private static void VerifyFiles()
        {
            string baseDir = BaseDirectory;
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (!File.Exists(configFile)) throw new FileNotFoundException("Config file for integrity check not found.", configFile);

            XmlDocument xml = new XmlDocument();
            xml.Load(configFile);

            XmlNode fileIntegrityNode = xml.SelectSingleNode("/configuration/FileIntegrity");
            if (fileIntegrityNode == null) throw new InvalidOperationException("FileIntegrity section not found in configuration.");

            // File elements lacking a path or a hash attribute are skipped, and a section with no
            // File elements passes.
            foreach (XmlNode fileNode in fileIntegrityNode.SelectNodes("File"))
            {
                XmlAttribute pathAttr = fileNode.Attributes["path"];
                XmlAttribute hashAttr = fileNode.Attributes["hash"];
                if (pathAttr == null || hashAttr == null) continue;

                string relPath = pathAttr.Value;
                // Case does not matter in the comparison, which is ordinal ignore-case, so the
                // upper-casing only shapes the error message.
                string expected = hashAttr.Value.ToUpperInvariant();
                string full = Path.GetFullPath(Path.Combine(baseDir, relPath));
                if (!File.Exists(full)) throw new FileNotFoundException($"Required file '{relPath}' was not found for integrity check.", full);
                string actual = ComputeFileHash(full);
                if (!string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException($"Integrity check failed for '{relPath}'. Expected: {expected}, Actual: {actual}");
            }
        }

        private static void OnFileChanged(object sender, FileSystemEventArgs e) { if (!IsBinaryFile(e.FullPath)) return; VerifyIntegrity(); }
        private static void OnFileRenamed(object sender, RenamedEventArgs e) { if (!IsBinaryFile(e.FullPath) && !IsBinaryFile(e.OldFullPath)) return; VerifyIntegrity(); }
        private static void OnWatcherError(object sender, ErrorEventArgs e) { VerifyIntegrity(); }
        public static void Stop() { watcher.Dispose(); }

        private static string ComputeFileHash(string path)
        {
            using (SHA256 sha256Obj = SHA256.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                byte[] hash = sha256Obj.ComputeHash(fs);
                // BitConverter gives dash-separated upper-case hex; for example, bytes 0xAB 0x01
                // become "AB-01" and then "AB01".
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        private static bool IsBinaryFile(string path)
        {
            string ext = Path.GetExtension(path);
            // A path with no extension gives an empty string and counts as not binary.
            return ext.Equals(".dll", StringComparison.OrdinalIgnoreCase) || ext.Equals(".exe", StringComparison.OrdinalIgnoreCase);
        }
    }
}
