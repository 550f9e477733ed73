namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The service settings of the console screen (Screens.ConsoleForm) and the mode it and the
    /// login screen ask about.
    /// </summary>
    public partial class Utils
    {
        /// <summary>The console's "Get instrument timeout" (0 to 100).</summary>
        public static int InstrumentTimeout;

        /// <summary>The console's "Delay in receiving non-fixed symbol".</summary>
        public static bool DelayNonFixedSymbol;

        /// <summary>The console's "All message logging".</summary>
        public static bool AllMessageLogging;

        /// <summary>The console's "Layout Manager".</summary>
        public static bool LayoutManagerEnabled;

        /// <summary>
        /// A local path as it may leave the machine (the console's settings export): the drive and
        /// the file name stay, the folders between them are hidden.
        /// </summary>
        public static string HidePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string root = System.IO.Path.GetPathRoot(path);
            string name = System.IO.Path.GetFileName(path.TrimEnd('\\', '/'));
            return root + "..." + "\\" + name;
        }
    }
}
