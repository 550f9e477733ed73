namespace Resources
{
    /// <summary>The program's folders (Charting.AppConfig) as the panels ask for them.</summary>
    public class ProjectPaths : global::Charting.AppConfig
    {
        protected ProjectPaths()
        {
        }

        /// <summary>The folder of the user's settings (the panels' saved defaults among them).</summary>
        public static string GetSettingsDirectory()
        {
            return AppDataAppFolder;
        }

        #region The builder's folders

        /// <summary>Where the builder keeps back-test result files: "backtesting" beside the optimization and walk-forward folders.</summary>
        public static string GetReportsFolder()
        {
            return System.IO.Path.Combine(AppDataAppFolder, "backtesting");
        }

        /// <summary>Where optimization (grid search) result files are kept.</summary>
        public static string GetGridSearchFolder()
        {
            return OptimizationFolder;
        }

        /// <summary>Where walk-forward result files are kept.</summary>
        public static string GetWalkForwardFolder()
        {
            return WalkForwardingFolder;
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

        /// <summary>The program's folder of the user's data.</summary>
        public static string GetUserDataPath()
        {
            return AppDataAppFolder;
        }

        /// <summary>The folder of the user's script projects.</summary>
        public static string GetProjectDir()
        {
            return MyScriptsFolder;
        }

        /// <summary>The compiled indicators' and strategies' (experts') folders of the user's scripts.</summary>
        public static string Indicators()
        {
            return MyScriptsIndicatorsFolder;
        }

        public static string Experts()
        {
            return MyScriptsStrategiesFolder;
        }

        /// <summary>The script explorer's roots: the user's data folder, the program's folder, and the user's strategies.</summary>
        public static string GetUserDataDir()
        {
            return AppDataAppFolder;
        }

        public static string GetInstallDir()
        {
            return ApplicationFolder;
        }

        public static string GetStrategiesFolder()
        {
            return MyScriptsStrategiesFolder;
        }

        #endregion

        #region The panels' dialogs and the report's files

        // The folder the file dialogs last opened in, and the folder reports were last exported to
        // (null: not chosen yet in this run).
        private static string dialogLocation;
        private static string lastReportExportDir;

        /// <summary>
        /// The id of this installation's builder settings: the program's folder of the user's data
        /// (read again whenever the settings are applied, so it follows the current paths).
        /// </summary>
        public static string GetInstanceId()
        {
            return AppDataAppFolder;
        }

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

        /// <summary>Where the report header's broker image is written (the images folder) and its file.</summary>
        public static string GetBrokerInfoImageDirectory()
        {
            return ImagesFolder;
        }

        public static string GetBrokerinfoImageFilePath()
        {
            return System.IO.Path.Combine(GetBrokerInfoImageDirectory(), "brokerinfo.png");
        }
#endregion
#region The workspace

        #endregion

        #region The chart's folders

        /// <summary>The program's folder (saved indicator paths hold it as "[%PROGRAM%]").</summary>
        public static string GetProgramFolder()
        {
            return ApplicationFolder;
        }

        /// <summary>The program's indicators folder.</summary>
        public static string GetIndicatorsFolder()
        {
            return IndicatorsFolder;
        }

        /// <summary>The folder of the user's compiled indicators.</summary>
        public static string GetUserIndicatorsFolder()
        {
            return MyScriptsIndicatorsFolder;
        }

        #endregion
    }
}
