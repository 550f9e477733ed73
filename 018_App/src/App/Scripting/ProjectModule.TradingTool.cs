namespace App.Scripting
{
    public partial class ProjectModule
    {
        /// <summary>
        /// The module is one of the program's own trading tools (strategies): its file lies in the strategies folder of
        /// the program's scripts, whence it is copied into the user's trading-tool folder before it is edited.
        /// </summary>
        public bool InTradingTool()
        {
            string file = FileName;
            if (string.IsNullOrEmpty(file))
                return false;
            string folder = System.IO.Path.GetFullPath(global::Charting.AppConfig.StrategiesFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(file).StartsWith(folder, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
