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
        /// The folder that holds the terminal config (config.xml): the program's folder.
        /// </summary>
        public static string GetConfigPath()
        {
            return AppConfig.ApplicationFolder;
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
    }
}
