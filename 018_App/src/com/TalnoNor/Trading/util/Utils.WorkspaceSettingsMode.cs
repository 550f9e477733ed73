namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>
        /// The program keeps its settings per workspace (the settings form then edits and follows the workspace's
        /// settings instead of the main window's). Nothing in the program turns this mode on, so it is off.
        /// </summary>
        public static bool IsKpcEnabled
        {
            get { return false; }
        }
    }
}
