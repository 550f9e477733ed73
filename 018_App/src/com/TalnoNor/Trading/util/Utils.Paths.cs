using Charting;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The folders of AppConfig that the log and the start read.
    /// </summary>
    public partial class Utils
    {
        static partial void GetLogsFolder(ref string folder)
        {
            folder = AppConfig.AppDataLogsFolder;
        }

        /// <summary>
        /// A path as the settings keep it, with the folder markers ([%PROGRAM%], [%APP_DATA%],
        /// [%PROGRAM_FILES%], [%MY_DOCUMENTS%]) replaced by the folders of this machine.
        /// </summary>
        public static string ResolvePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return path.Replace(ProgramPathToken, AppConfig.ApplicationFolder)
                .Replace(AppDataPathToken, AppConfig.AppDataFolder)
                .Replace(ProgramFilesPathToken, AppConfig.ProgramFilesFolder)
                .Replace(DocumentsPathToken, AppConfig.MyDocumentsFolder);
        }

        /// <summary>
        /// The reverse of ResolvePath: a path under one of the program's folders gets that folder's
        /// marker, so the settings stay valid on another machine (the longest matching folder wins;
        /// other paths are kept as they are).
        /// </summary>
        public static string CollapsePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var folders = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>
            {
                new System.Collections.Generic.KeyValuePair<string, string>(AppConfig.ApplicationFolder, ProgramPathToken),
                new System.Collections.Generic.KeyValuePair<string, string>(AppConfig.AppDataFolder, AppDataPathToken),
                new System.Collections.Generic.KeyValuePair<string, string>(AppConfig.ProgramFilesFolder, ProgramFilesPathToken),
                new System.Collections.Generic.KeyValuePair<string, string>(AppConfig.MyDocumentsFolder, DocumentsPathToken),
            };
            folders.Sort((a, b) => (b.Key ?? string.Empty).Length.CompareTo((a.Key ?? string.Empty).Length));
            foreach (var folder in folders)
            {
                if (!string.IsNullOrEmpty(folder.Key) && path.StartsWith(folder.Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    return folder.Value + path.Substring(folder.Key.Length);
                }
            }

            return path;
        }

        /// <summary>
        /// The full path of a program file the settings name (an external platform to start): its
        /// folder markers resolved, and a relative name taken from the program's folder.
        /// </summary>
        public static string getApplicationPath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            string path = ResolvePath(fileName);
            return System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(AppConfig.ApplicationFolder, path);
        }
    }
}
