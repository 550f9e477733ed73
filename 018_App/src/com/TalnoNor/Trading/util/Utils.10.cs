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
    }
}
