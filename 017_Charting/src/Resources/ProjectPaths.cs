namespace Resources
{
    /// <summary>The program's folders (Charting.AppConfig) as the panels ask for them.</summary>
    public class ProjectPaths : global::Charting.AppConfig
    {
        protected ProjectPaths()
        {
        }

        #region The builder's folders

        /// <summary>Where the builder keeps back-test result files: "backtesting" beside the optimization and walk-forward folders.</summary>
        public static string GetReportsFolder()
        {
            return System.IO.Path.Combine(AppDataAppFolder, "backtesting");
        }

        /// <summary>The scripts' library folder (where the packages are kept), the script explorer's second root.</summary>
        public static string GetLibraryDirectory()
        {
            return GetProjectFolder(global::Runtime.Shared.ProjectType.Package);
        }

        /// <summary>The start of the paths the script lookup leaves out: the library folder (its packages are not scripts to pick).</summary>
        public static string GetExcludedPrefix()
        {
            return GetLibraryDirectory() ?? string.Empty;
        }

        /// <summary>The user's desktop.</summary>
        public static string GetDesktopFolder()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
        }

        #endregion

        #region The panels' dialogs and the report's files

        // The folder the file dialogs last opened in, and the folder reports were last exported to
        // (null: not chosen yet in this run).
        private static string dialogLocation;
        private static string lastReportExportDir;

        /// <summary>The folder the open and save dialogs start in (the program's documents folder until one is set).</summary>
        public static string GetDialogLocation()
        {
            return dialogLocation ?? DocumentsAppFolder;
        }

        public static void SetDefaultDialogLocation(string folder)
        {
            dialogLocation = folder;
        }

        /// <summary>The folder reports are exported to (the export folder until one is remembered).</summary>
        public static string GetLastReportExportDir()
        {
            return lastReportExportDir ?? ExportFolder;
        }

        /// <summary>Remembers the folder of the report export for the next export.</summary>
        public static void RememberDir(string folder)
        {
            lastReportExportDir = folder;
        }

        public static string GetBrokerinfoImageFilePath()
        {
            return System.IO.Path.Combine(ImagesFolder, "brokerinfo.png");
        }
#endregion
#region The workspace

        #endregion

        #region The chart's folders

        #endregion
    }
}
