/*
 * Centralises the file and folder locations the application uses, plus helpers that read, write,
 * copy and package those files. The static constructor captures the special folders and the entry
 * assembly's folder once. The computed path properties then rebuild their values on each access by
 * joining those roots, the product name from ActiveTradeManager and fixed names. LoadSettings must
 * run after SettingsInfo is assigned. It picks a settings XML file, loads it into
 * SettingsXmlStore, pushes proxy values into Utils and reads the ping and login-screen properties.
 * SaveSettingsOnExit writes the store's nodes back to the AppData copy.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.IO.Compression;


using com.TalnoNor.Trading.util;
using Dialogs;
using TradeHistory;
using Connections;
using App.Security;
using Runtime.Shared;
using SettingsTemplateKind = Charting.SettingsTemplate;
using ProxySettings = Charting.ProxyIni;


namespace Charting
{
    /// <summary>
    /// Every member shown is static, so the roots set in the static constructor are shared by the
    /// whole process. Reassigning AppDataFolder or MyDocumentsFolder later moves every path derived
    /// from them.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Extensions keep their leading dot so they can be appended straight to a base name, e.g.
        /// "errors" + LogExtension gives "errors.log".
        /// </summary>
        public const string LogExtension = ".log";
        public const string SetExtension = ".set";
        public const string WorkExtension = ".wrk";
        public const string XmlExtension = ".xml";
        public const string DllExtension = ".dll";
        public const string PcmExtension = ".pcm";
        public const string ExeExtension = ".exe";
        public const string SvgExtension = ".svg";
        public const string BakExtension = ".bak";
        /// <summary>
        /// File names are bare names with no folder; the path properties below join each one to the
        /// folder it belongs in.
        /// </summary>
        public const string TseFileName = "tse.xml";
        public const string TransferIniFileName = "transfer.ini";
        public const string TransferFinishedFileName = "transfer_finished.dat";
        public const string ProgramIniFileName = "program.ini";
        public const string ProgramIniBackupFileName = "program_ini.bak";
        public const string ProxyIniFileName = "proxy.ini";
        public const string BuilderIniFileName = "builder.ini";
        public const string LegacyCodeConfigFileName = "evocode.ini";
        public const string CodeConfigFileName = "CodeConfig.ini";
        public const string CustomIniFileName = "custom.ini";
        public const string AlertsFileName = "alerts.dat";
        public const string ScriptsFileName = "scripts.dat";
        public const string UpdatesFileName = "updates.txt";
        public const string ChatSettingsFileName = "chatSettings.dat";
        public const string DealerTerminalFlagFileName = "dealerTerminalFlag.dat";
        /// <summary>
        /// Used only by ProgramIniTempPath, which places it under the application's branddef folder
        /// rather than under AppData.
        /// </summary>
        private const string ProgramIniTempFileName = "program.ini.tmp";
        public const string BrokerLogoFileName = "brokerLogo.png";
        public const string ErrorsFileName = "errors.txt";
        public const string RulesFileName = "rules.xml";
        public const string BuilderBacktestingFileName = "builder_backtesting.wrk";
        public const string BuilderOptimizationFileName = "builder_optimization.wrk";
        public const string BuilderEditingFileName = "builder_editing.wrk";
        public const string EventLogsFileName = "event.logs";
        public const string TradeLogicDllName = "TradeLogic.dll";
        public const string SettingsFileName = "settings.xml";
        public const string ClientApiDllName = "ClientApi.dll";
        public const string ProtectedDataDllName = "System.Security.Cryptography.ProtectedData.dll";

        /// <summary>
        /// Folder names are combined with a root by the properties below. BrandDefFolderName is
        /// public and is joined to both the AppData root and the application folder.
        /// </summary>
        private const string OptimizationFolderName = "optimization";
        private const string VendorsFolderName = "vendors";
        private const string WalkForwardingFolderName = "walkforwarding";
        private const string UpdatesFolderName = "updates";
        private const string KnowledgeBaseFolderName = "KnowledgeBase";
        private const string DefaultWorkspacesFolderName = "DefaultWorkspaces";
        public const string BrandDefFolderName = "branddef";
        private const string BrandCacheFolderName = "brandcache";
        private const string BrandingFolderName = "branding";

        public static string OptimizationFolder { get { return Path.Combine(AppDataAppFolder, OptimizationFolderName); } }
        public static string WalkForwardingFolder { get { return Path.Combine(AppDataAppFolder, WalkForwardingFolderName); } }
        public static string VendorsFolder { get { return Path.Combine(AppDataAppFolder, VendorsFolderName); } }
        public static string UpdatesFolder { get { return Path.Combine(AppDataAppFolder, UpdatesFolderName); } }
        public static string KnowledgeBaseFolder { get { return Path.Combine(AppDataAppFolder, KnowledgeBaseFolderName); } }
        public static string DefaultWorkspacesFolder { get { return Path.Combine(AppDataAppFolder, DefaultWorkspacesFolderName); } }
        public static string BrandDefFolder { get { return Path.Combine(AppDataAppFolder, BrandDefFolderName); } }
        /// <summary>
        /// Same folder name as BrandDefFolder, but under the executable's folder instead of the
        /// per-user AppData folder, so the two can hold different files.
        /// </summary>
        public static string AppBrandDefFolder { get { return Path.Combine(ApplicationFolder, BrandDefFolderName); } }
        public static string BrandCacheFolder { get { return Path.Combine(AppDataAppFolder, BrandCacheFolderName); } }
        /// <summary>
        /// Two levels below AppData, e.g. AppData\P\brandcache\branding. ServerSideSettingsFolder
        /// and BrokerLogoPath hang beneath it.
        /// </summary>
        public static string BrandingFolder { get { return Path.Combine(BrandCacheFolder, BrandingFolderName); } }


        private const string MyWorkspacesFolderName = "My workspaces";
        /// <summary>
        /// Set by the static constructor from Environment.GetFolderPath. They are public writable
        /// fields, so every property derived from them follows a reassignment.
        /// </summary>
        public static string AppDataFolder;
        public static string MyDocumentsFolder;
        public static string ProgramFilesFolder;
        /// <summary>
        /// Set in the static constructor to fixed namespace strings; nothing else in this class
        /// reads them.
        /// </summary>
        public static string LanguagesNamespace;
        public static string TemplatesNamespace;
        /// <summary>
        /// Backing field for SettingsInfo, null until assigned. LoadSettings and SaveSettingsOnExit
        /// read its ConfigFileName. While it is null, LoadSettings swallows the resulting
        /// exceptions and SaveSettingsOnExit returns false.
        /// </summary>
        private static TradeApplication settingsInfo = null;
        /// <summary>
        /// The static constructor sets this to false; nothing in this class sets it to true.
        /// </summary>
        public static bool IsStartupComplete;
        /// <summary>
        /// The Documents-based folders sit under MyDocuments\ProductName. EvoCodeWorkspacesFolder
        /// is nested inside this one, e.g. Documents\P\My workspaces\EvoCode workspaces.
        /// </summary>
        public static string MyWorkspacesFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, MyWorkspacesFolderName); } }
        private const string BackupsFolderName = "Backups";
        private const string EvoCodeWorkspacesFolderName = "EvoCode workspaces";
        public static string EvoCodeWorkspacesFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, MyWorkspacesFolderName, EvoCodeWorkspacesFolderName); } }
        private const string MyPlugInsFolderName = "My plug-ins";
        public static string MyPlugInsFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, MyPlugInsFolderName); } }
        private const string MyScriptsFolderName = "My scripts";
        public static string MyScriptsFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, MyScriptsFolderName); } }

        private const string BinFolderName = "bin";
        /// <summary>
        /// The per-user compiled script folders (indicators, strategies, custom columns,
        /// autobrokers, packages, macroses) sit below this bin folder. GetProjectFolder instead
        /// uses MyScriptsFolder itself.
        /// </summary>
        public static string MyScriptsBinFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, MyScriptsFolderName, BinFolderName); } }
        private const string MyDatabasesFolderName = "My databases";
        public static string MyDatabasesFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, MyDatabasesFolderName); } }
        private const string ExportFolderName = "Export";
        public static string ExportFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, ExportFolderName); } }
        private const string ExportedThemesFolderName = "Exported themes";
        public static string ExportedThemesFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, ExportedThemesFolderName); } }

        private const string ScriptsFolderName = "Scripts";
        /// <summary>
        /// Lies beside the executable, so IndicatorsFolder, StrategiesFolder and
        /// CustomColumnsFolder point at installed copies, separate from the per-user bin folders.
        /// </summary>
        public static string ScriptsFolder { get { return Path.Combine(ApplicationFolder, ScriptsFolderName); } }

        public const string IndicatorsFolderName = "Indicators";
        public const string StrategiesFolderName = "Strategies";
        public const string MacrosesFolderName = "Macroses";

        public static string IndicatorsFolder { get { return Path.Combine(ScriptsFolder, IndicatorsFolderName); } }
        public static string StrategiesFolder { get { return Path.Combine(ScriptsFolder, StrategiesFolderName); } }
        /// <summary>
        /// CustomColumnsFolderName is declared further down; constant order inside a class does not
        /// matter in C#.
        /// </summary>
        public static string CustomColumnsFolder { get { return Path.Combine(ScriptsFolder, CustomColumnsFolderName); } }
        public static string MyScriptsIndicatorsFolder { get { return Path.Combine(MyScriptsBinFolder, IndicatorsFolderName); } }
        public static string MyScriptsStrategiesFolder { get { return Path.Combine(MyScriptsBinFolder, StrategiesFolderName); } }
        /// <summary>
        /// Gives the same path as BinCustomColumnsFolder, since both join MyScriptsBinFolder and
        /// CustomColumnsFolderName.
        /// </summary>
        public static string MyScriptsCustomColumnsFolder { get { return Path.Combine(MyScriptsBinFolder, CustomColumnsFolderName); } }

        /// <summary>
        /// Utils.IsLocked switches between the nested workspace folder and MyWorkspacesFolder. The
        /// three Builder*Path properties follow whichever is active at the moment they are read.
        /// </summary>
        public static string CurrentWorkspaceFolder { get { return Utils.IsLocked ? EvoCodeWorkspacesFolder : MyWorkspacesFolder; } }

        /// <summary>
        /// Always under MyWorkspacesFolder, whatever Utils.IsLocked says.
        /// </summary>
        public static string WorkspaceBackupsFolder { get { return Path.Combine(MyWorkspacesFolder, BackupsFolderName); } }

        public static string DocumentsAppFolder { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName); } }
        /// <summary>
        /// Root for the per-user settings, caches and ini files in this class, e.g.
        /// AppData\Roaming\P.
        /// </summary>
        public static string AppDataAppFolder { get { return Path.Combine(AppDataFolder, ActiveTradeManager.ProductName); } }

        private const string LibraryFolderName = "Library";
        private const string LayoutsFolderName = "Layouts";
        public static string LayoutsFolder { get { return Path.Combine(AppDataAppFolder, LayoutsFolderName); } }

        private const string LogsFolderName = "logs";
        /// <summary>
        /// LogsFolder lies under Documents and AppDataLogsFolder under AppData. Both are named
        /// "logs" but are distinct locations; ErrorsFilePath uses the AppData one.
        /// </summary>
        private const string AppDataLogsFolderName = "logs";
        private const string HistoryFolderName = "History";
        public static string HistoryFolder { get { return Path.Combine(AppDataAppFolder, HistoryFolderName); } }
        private const string ServerSideSettingsFolderName = "ServerSideSettings";
        public static string ServerSideSettingsFolder { get { return Path.Combine(BrandingFolder, ServerSideSettingsFolderName); } }
        private const string ChartTemplatesFolderName = "Chart templates";
        /// <summary>
        /// Asks the OS for MyDocuments on every read instead of using MyDocumentsFolder, so a
        /// reassignment of that field does not affect this path.
        /// </summary>
        public static string ChartTemplatesFolder { get { return Path.Combine(GetSpecialFolderPath(Environment.SpecialFolder.MyDocuments), ActiveTradeManager.ProductName, ChartTemplatesFolderName); } }
        public static string LogsFolder { get { return Path.Combine(DocumentsAppFolder, LogsFolderName); } }
        public static string AppDataLogsFolder { get { return Path.Combine(AppDataAppFolder, AppDataLogsFolderName); } }
        /// <summary>
        /// The literal matches TempFolderName; the folder lives under the user's temp path, not
        /// under any product folder.
        /// </summary>
        public static string TempFolder { get { return Path.Combine(Path.GetTempPath(), "tetemp"); } }


        private const string AutobrokersFolderName = "Autobrokers";
        public static string AutobrokersFolder { get { return Path.Combine(MyScriptsBinFolder, AutobrokersFolderName); } }

        private const string CustomColumnsFolderName = "CustomColumns";

        public const string ImportFolderName = "Import";

        public const string IncludeFolderName = "Include";

        public const string LibrariesFolderName = "libraries";

        public const string PackagesFolderName = "Packages";
        public static string PackagesFolder { get { return Path.Combine(MyScriptsBinFolder, PackagesFolderName); } }

        public const string FilesFolderName = "Files";
        public const string ExpertsFolderName = "experts";
        public const string ExamplesFolderName = "Examples";
        public const string TempFolderName = "tetemp";

        public static string MacrosesFolder { get { return Path.Combine(MyScriptsBinFolder, MacrosesFolderName); } }

        public static string BinCustomColumnsFolder { get { return Path.Combine(MyScriptsBinFolder, CustomColumnsFolderName); } }

        private const string ImagesFolderName = "Images";
        private const string InstrumentLogosFolderName = "InstrumentLogos";
        public static string ImagesFolder { get { return Path.Combine(AppDataAppFolder, ImagesFolderName); } }
        public static string InstrumentLogosFolder { get { return Path.Combine(ImagesFolder, InstrumentLogosFolderName); } }

        public static string ProxyIniPath
        {
            get
            {
                return Path.Combine(AppDataAppFolder, ProxyIniFileName);
            }
        }

        /// <summary>
        /// The per-user AppData copy of program.ini. ActiveProgramIniPath prefers the branddef copy
        /// beside the executable when that file exists.
        /// </summary>
        public static string ProgramIniPath { get { return Path.Combine(AppDataAppFolder, ProgramIniFileName); } }

        public static string ProgramIniBackupPath { get { return Path.Combine(AppDataAppFolder, ProgramIniBackupFileName); } }

        /// <summary>
        /// Stored under Documents, unlike ScriptsFilePath and ChatSettingsFilePath, which live
        /// under AppData.
        /// </summary>
        public static string AlertsFilePath { get { return Path.Combine(MyDocumentsFolder, ActiveTradeManager.ProductName, AlertsFileName); } }

        public static string ScriptsFilePath { get { return Path.Combine(AppDataAppFolder, ScriptsFileName); } }

        public static string UpdatesFilePath { get { return Path.Combine(UpdatesFolder, UpdatesFileName); } }

        public static string ChatSettingsFilePath { get { return Path.Combine(AppDataAppFolder, ChatSettingsFileName); } }
        public static string TseFilePath { get { return Path.Combine(AppDataAppFolder, TseFileName); } }
        /// <summary>
        /// Uses the per-user BrandDefFolder, whereas RulesFilePath and ProgramIniTempPath use
        /// AppBrandDefFolder beside the executable.
        /// </summary>
        public static string DealerTerminalFlagFilePath { get { return Path.Combine(BrandDefFolder, DealerTerminalFlagFileName); } }

        public static string TransferIniPath { get { return Path.Combine(AppDataAppFolder, TransferIniFileName); } }

        public static string TransferFinishedPath { get { return Path.Combine(AppDataAppFolder, TransferFinishedFileName); } }

        public static string ProgramIniTempPath
        {
            get
            {
                return Path.Combine(AppBrandDefFolder, ProgramIniTempFileName);
            }
        }

        /// <summary>
        /// Points at the application folder. MigrateCodeConfig works on a copy with the same name
        /// under AppData, so these are two different files.
        /// </summary>
        public static string CodeConfigPath
        {
            get
            {
                return Path.Combine(ApplicationFolder, CodeConfigFileName);
            }
        }
        public static string ActiveProgramIniPath
        {
            get
            {
                // BrandDefProgramIniPath is null when its file is missing, so the ?? falls back.
                // If app\branddef\program.ini exists, that path is returned; otherwise
                // AppData\P\program.ini is returned. Every read checks the disk.
                return BrandDefProgramIniPath ?? ProgramIniPath;
            }
        }
        public static string BrokerLogoPath
        {
            get
            {
                return Path.Combine(BrandingFolder, BrokerLogoFileName);
            }
        }

        /// <summary>
        /// The builder work files follow CurrentWorkspaceFolder, so toggling Utils.IsLocked changes
        /// where they are read and written.
        /// </summary>
        public static string BuilderBacktestingPath { get { return Path.Combine(CurrentWorkspaceFolder, BuilderBacktestingFileName); } }

        public static string BuilderOptimizationPath { get { return Path.Combine(CurrentWorkspaceFolder, BuilderOptimizationFileName); } }

        public static string BuilderEditingPath { get { return Path.Combine(CurrentWorkspaceFolder, BuilderEditingFileName); } }

        public static string ErrorsFilePath { get { return Path.Combine(AppDataLogsFolder, ErrorsFileName); } }

        public static string RulesFilePath { get { return Path.Combine(AppBrandDefFolder, RulesFileName); } }

        public static string SettingsFilePath { get { return Path.Combine(ApplicationFolder, SettingsFileName); } }

        public static string ClientApiPath { get { return Path.Combine(ApplicationFolder, ClientApiDllName); } }

        /// <summary>
        /// Only program.ini has a backup location. The comparison is exact and case-sensitive, so
        /// "Program.ini" or a full path gives an empty string, never null.
        /// </summary>
        public static string ResolveBackupPath(string fileName)
        {
            string restore = (fileName == ProgramIniFileName) ? ProgramIniBackupPath :
                             "";

            return restore;
        }
        /// <summary>
        /// A new list is built on every read, so a caller can modify it without affecting other
        /// callers.
        /// </summary>
        public static List<string> CoreAssemblyFiles
        {
            get
            {
                return new List<string>
                {
                    "TradeApi.dll",
                    "TradeLogic.dll"
                };
            }
        }

        /// <summary>
        /// Names carry no extension, unlike CoreAssemblyFiles. A new list is returned on each read.
        /// </summary>
        public static List<string> ComponentNames
        {
            get
            {
                return new List<string>
                {
                    "TradeGraphics",
                    "TradeLogic",
                    "TradeControls",
                    "TradeControlsBase",
                    "DataProviderBase",
                    "TradeApi",
                    "TextEditor2",
                    "SQLite.Interop",
                };
            }
        }

        /// <summary>
        /// Both executable names are bare file names; they must be combined with a folder such as
        /// ApplicationFolder to form a path.
        /// </summary>
        public static string ScriptAgentExeName
        {
            get
            {
                return "ScriptAgent.exe";
            }
        }

        public static string MainExeName
        {
            get
            {
                return "EvoCode.exe";
            }
        }

        /// <summary>
        /// Returns null without logging when the file is missing. It also returns null when no
        /// element has the tag, since the XmlNodeList indexer gives null for an index out of range.
        /// Parse or IO errors are logged and give null. The node belongs to a temporary document,
        /// so it must be imported before being attached to another document.
        /// </summary>
        public static XmlNode LoadSettingsNode(string name, string filename)
        {
            try
            {
                if (!File.Exists(filename))
                    return null;
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                // The first match in document order anywhere in the tree, not only at the top
                // level.
                return doc.GetElementsByTagName(name)[0];
            }
            catch (Exception e)
            {
                Utils.LogException(e, "loadShemFromFile");
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh document from the Scheme template, appends a deep copy of the node and
        /// overwrites the file. Returns true on success; any failure is logged and gives false.
        /// </summary>
        public static bool SaveSettingsNode(XmlNode xmlSettings, string filename)
        {
            try
            {
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(SettingsXmlStore.GetTemplate(SettingsTemplateKind.Scheme));
                // ChildNodes[2] is the template's third top-level node, counting any declaration.
                // With fewer than three, the indexer gives null, AppendChild throws and the method
                // returns false.
                tempDoc.ChildNodes[2].AppendChild(tempDoc.ImportNode(xmlSettings, true));
                tempDoc.Save(filename);
                return true;
            }
            catch (Exception e)
            {
                Utils.LogException(e, "FilesHelper::saveShemToFile");
                return false;
            }
        }

        /// <summary>
        /// Supplies ConfigFileName, the settings file name used by LoadSettings and
        /// SaveSettingsOnExit; assign it before either is called.
        /// </summary>
        public static TradeApplication SettingsInfo
        {
            get { return settingsInfo; }
            set { settingsInfo = value; }
        }

        /// <summary>
        /// Runs once, before the first static member is used. The special folders are captured
        /// first and ApplicationFolder is set last.
        /// </summary>
        static AppConfig()
        {
            AppDataFolder = GetSpecialFolderPath(Environment.SpecialFolder.ApplicationData);
            MyDocumentsFolder = GetSpecialFolderPath(Environment.SpecialFolder.MyDocuments);
            ProgramFilesFolder = GetSpecialFolderPath(Environment.SpecialFolder.ProgramFiles);

            LanguagesNamespace = "com.TalnoNor.Trading.ScriptCompilerServices.Languages";
            TemplatesNamespace = "com.TalnoNor.Trading.ScriptCompilerServices.Languages.Templates";

            IsStartupComplete = false;
            Bytecode.ScriptUtilities.DefaultPassword = MyScriptsFolder;
            // If there is no entry assembly, ApplicationFolder stays "" and the paths built on it
            // become relative, e.g. RulesFilePath becomes branddef\rules.xml.
            InitializeApplicationFolder();
        }

        /// <summary>
        /// Makes up to three attempts. The first reads the AppData copy. If that throws anything, a
        /// fallback seeds and reads the AppData copy when the user profile path is known, and
        /// otherwise reads the copy beside the executable. The property scan at the end then runs
        /// on whichever file SettingsXmlStore.FilePath names. Only the seeding fallback logs its
        /// errors.
        /// </summary>
        public static void LoadSettings()
        {
            string dirName = ActiveTradeManager.ProductName;

            // These stay empty if GetFolderPath throws. An empty userProfilePath later selects the
            // executable-folder branch.
            string userProfilePath = "";
            string appDataPath = "";
            try
            {
                userProfilePath = GetSpecialFolderPath(System.Environment.SpecialFolder.UserProfile);
                appDataPath = GetSpecialFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }
            catch (Exception)
            {
            }
            try
            {
                string mainDir = Path.Combine(appDataPath, dirName);
                // Throws NullReferenceException while SettingsInfo is unassigned, which sends
                // control to the fallback branch.
                string settingsPath = Path.Combine(mainDir, settingsInfo.ConfigFileName);
                XmlDocument xDoc = SettingsXmlStore.LoadDocument(settingsPath);

                // When LoadDocument returns null, the provider keeps its earlier content, but
                // FilePath is still pointed at this file below.
                if (xDoc != null)
                {
                    SettingsXmlStore.XmlDocumentProvider.LoadXml(xDoc.OuterXml);
                }

                SettingsXmlStore.FilePath = settingsPath;

                string srvAddr = "", proxyLogin = "", proxyPass = "";
                int srvPort = 0;
                bool noProxy = false, useProxy = false;
                // The ref variables start as empty, 0 and false, so those are the values Utils
                // receives for any field ProxySettings.Load leaves unchanged.
                ProxySettings.Load(Path.Combine(mainDir, "proxy.ini"), ref srvAddr, ref srvPort, ref proxyLogin, ref proxyPass, ref noProxy, ref useProxy);

                Utils.ProxyAddress = srvAddr;
                Utils.ProxyPort = srvPort;
                Utils.ProxyLogin = proxyLogin;
                Utils.ProxyPassword = proxyPass;
                Utils.NoProxy = noProxy;
                Utils.UseProxy = useProxy;
            }
            catch (Exception)
            {
                // The AppData fallback is taken only when the user profile path resolved;
                // otherwise the settings are read from the executable's folder.
                if (userProfilePath != null && userProfilePath != "")
                {
                    try
                    {
                        // spfPath is the AppData root itself, created before the product subfolder
                        // beneath it.
                        string spfPath = appDataPath;
                        if (!Directory.Exists(spfPath))
                        {
                            Directory.CreateDirectory(spfPath);
                        }

                        string mainDir = Path.Combine(appDataPath, dirName);
                        if (!Directory.Exists(mainDir))
                        {
                            Directory.CreateDirectory(mainDir);
                        }

                        // nowSettingsPath is the copy beside the executable and onSettingsPath the
                        // per-user copy under AppData\ProductName.
                        string nowSettingsPath = Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName, settingsInfo.ConfigFileName);
                        string onSettingsPath = Path.Combine(appDataPath, dirName, settingsInfo.ConfigFileName);
                        // A default file is created only when neither the AppData copy nor the
                        // copy beside the executable exists. Otherwise the executable copy, when
                        // present, overwrites the AppData one, and an AppData copy alone is kept
                        // as it is.
                        if (!File.Exists(onSettingsPath) && !File.Exists(nowSettingsPath))
                        {
                            SettingsXmlStore.CreateDefault(onSettingsPath);
                        }
                        else if (File.Exists(nowSettingsPath))
                        {
                            File.Copy(nowSettingsPath, onSettingsPath, true);
                        }

                        // If LoadDocument returns null here, OuterXml throws. The catch logs it,
                        // and FilePath and the proxy values are left as they were.
                        SettingsXmlStore.XmlDocumentProvider.LoadXml(SettingsXmlStore.LoadDocument(onSettingsPath).OuterXml);

                        SettingsXmlStore.FilePath = onSettingsPath;

                        string srvAddr = "", proxyLogin = "", proxyPass = "";
                        int srvPort = 0;
                        bool noProxy = false, useProxy = false;
                        ProxySettings.Load(Path.Combine(appDataPath, dirName, "proxy.ini"), ref srvAddr, ref srvPort, ref proxyLogin, ref proxyPass, ref noProxy, ref useProxy);

                        Utils.ProxyAddress = srvAddr;
                        Utils.ProxyPort = srvPort;
                        Utils.ProxyLogin = proxyLogin;
                        Utils.ProxyPassword = proxyPass;
                        Utils.NoProxy = noProxy;
                        Utils.UseProxy = useProxy;
                    }
                    catch (Exception e)
                    {
                        Utils.LogException(e, "AppConfig::LoadSettings");
                    }
                }
                else
                {
                    try
                    {
                        // Here nowSettingsPath is a directory, not a file. Both the settings file
                        // and proxy.ini are read from the executable's folder, and failures are
                        // ignored.
                        string nowSettingsPath = new FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName;
                        string settingsPath = Path.Combine(nowSettingsPath, settingsInfo.ConfigFileName);
                        SettingsXmlStore.XmlDocumentProvider.LoadXml(SettingsXmlStore.LoadDocument(settingsPath).OuterXml);

                        SettingsXmlStore.FilePath = settingsPath;

                        string srvAddr = "", proxyLogin = "", proxyPass = "";
                        int srvPort = 0;
                        bool noProxy = false, useProxy = false;
                        ProxySettings.Load(Path.Combine(nowSettingsPath, "proxy.ini"), ref srvAddr, ref srvPort, ref proxyLogin, ref proxyPass, ref noProxy, ref useProxy);

                        Utils.ProxyAddress = srvAddr;
                        Utils.ProxyPort = srvPort;
                        Utils.ProxyLogin = proxyLogin;
                        Utils.ProxyPassword = proxyPass;
                        Utils.NoProxy = noProxy;
                        Utils.UseProxy = useProxy;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Runs whichever branch above succeeded, re-reading the file at FilePath into a
            // separate document. A null document or a missing <settings> element throws, and the
            // whole scan is skipped silently.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.LoadXml(SettingsXmlStore.LoadDocument(SettingsXmlStore.FilePath).OuterXml);
                // Takes the first <settings> element anywhere in the document.
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("settings")[0].ChildNodes;

                // Only element children are scanned, so comment or text nodes under
                // <settings> are skipped.
                foreach (XmlElement node in nodeList.OfType<XmlElement>())
                {
                    // Every <properties> section is scanned, so when a property appears in several
                    // sections, the last value read wins.
                    if (node.Name != "properties") continue;
                    foreach (XmlElement nodeItem in node.ChildNodes.OfType<XmlElement>())
                    {
                        if (nodeItem.Name == "property" && nodeItem.Attributes["name"] != null)
                        {
                            if (nodeItem.Attributes["name"].Value == "ShowLanguageSelectorOnLoginScreenProgramIni")
                            {
                                var property = new DynProperty(nodeItem);
                                // The value of ShowLanguageSelectorOnLoginScreenProgramIni drives
                                // ConfirmOnCancel. A value that is not a bool is ignored.
                                if (property.Value is bool)
                                    Utils.ConfirmOnCancel = (bool)property.Value;
                            }
                            if (nodeItem.Attributes["name"].Value == "PingTimeOut")
                            {
                                var property = new DynProperty(nodeItem);
                                // PingTimeOut feeds PingInterval and PingPeriod feeds PingPeriod.
                                // Values that are not int are ignored.
                                if (property.Value is int)
                                    PingMonitor.PingInterval = (int)property.Value;
                            }
                            if (nodeItem.Attributes["name"].Value == "PingPeriod")
                            {
                                var property = new DynProperty(nodeItem);
                                if (property.Value is int)
                                    PingMonitor.PingPeriod = (int)property.Value;
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when the user declines to save or the save succeeds. Returns false on
        /// Cancel or when writing the settings or proxy file throws.
        /// </summary>
        public static bool SaveSettingsOnExit(bool ask)
        {
            if (ask)
            {
                PromptResult dr = MessageBoxes.ShowMessage(Localization2.Translate("save_ask"),
                    "Exit", PromptButtons.YesNoCancel, PromptIcon.Question, true, null, null, true);

                // No returns true without writing anything and Cancel returns false. Yes, or any
                // other result, falls through to the save.
                if (dr == PromptResult.No)
                {
                    return true;
                }
                if (dr == PromptResult.Cancel)
                {
                    return false;
                }
            }

            // Starts from the Default template and appends every node under its third top-level
            // node, as SaveSettingsNode does.
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.LoadXml(SettingsXmlStore.GetTemplate(SettingsTemplateKind.Default));

            for (int i = 0; i < SettingsXmlStore.Nodes.Count; i++)
            {
                try
                {
                    // Each node is imported on its own. One that fails, e.g. an entry that is not
                    // an XmlNode and so gives null from as, is dropped silently and the rest are
                    // still saved.
                    tempDoc.ChildNodes[2].AppendChild(tempDoc.ImportNode(SettingsXmlStore.Nodes[i] as XmlNode, true));
                }
                catch { }
            }

            try
            {
                // Always writes to the AppData copy, even when LoadSettings read the file from the
                // executable's folder.
                string settingsPath = Path.Combine(AppDataAppFolder, settingsInfo.ConfigFileName);
                SettingsXmlStore.SaveDocument(tempDoc, settingsPath);

                // The proxy file is written only when Utils.IsLocked is false; the port is stored
                // as its string form.
                if (!Utils.IsLocked)
                {
                    ProxySettings.Save(ProxyIniPath, Utils.ProxyAddress,
                        Utils.ProxyPort.ToString(), Utils.ProxyLogin, Utils.ProxyPassword, Utils.NoProxy, Utils.UseProxy);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces a file's text with the result of CryptoHelper.EncryptTripleDes. A missing
        /// file's exception passes through the same catch, so the logger is called twice and the
        /// final message reads "Error encrypting a.log: a.log File C:\d\a.log Not Exists". Every
        /// failure is rethrown as a plain Exception, so the original exception type is lost.
        /// </summary>
        public static void EncryptFile(string directory, string fileName, System.Action<string> logger = null)
        {
            try
            {
                string pathName = Path.Combine(directory, fileName);
                if (!File.Exists(pathName))
                {
                    logger?.Invoke(fileName + " File " + pathName + " Not Exists");
                    throw new Exception(fileName + " File " + pathName + " Not Exists");
                }

                string log = File.ReadAllText(pathName);
                File.Delete(pathName);
                File.WriteAllText(pathName, CryptoHelper.EncryptTripleDes(log, true));
            }
            catch (Exception e)
            {
                logger?.Invoke("Error encrypting " + fileName + ": " + e.Message);
                throw new Exception("Error encrypting " + fileName + ": " + e.Message);
            }
        }

        /// <summary>
        /// Environment.GetFolderPath returns an empty string when the folder is not available, so
        /// callers can receive "".
        /// </summary>
        public static string GetSpecialFolderPath(System.Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        /// <summary>
        /// Maps a project type to its source folder directly under MyScriptsFolder, not under the
        /// bin folder. Package maps to Library, not Packages, and Strategy and Autobroker share one
        /// folder. Any other value returns MyScriptsFolder itself.
        /// </summary>
        public static string GetProjectFolder(Runtime.Shared.ProjectType projectType)
        {
            switch (projectType)
            {
                case Runtime.Shared.ProjectType.Macros:
                    return Path.Combine(MyScriptsFolder, MacrosesFolderName);

                case Runtime.Shared.ProjectType.Strategy:
                case Runtime.Shared.ProjectType.Autobroker:
                    return Path.Combine(MyScriptsFolder, StrategiesFolderName);

                case Runtime.Shared.ProjectType.Indicator:
                case Runtime.Shared.ProjectType.NinjaIndicator:
                    return Path.Combine(MyScriptsFolder, IndicatorsFolderName);

                case Runtime.Shared.ProjectType.Package:
                    return Path.Combine(MyScriptsFolder, LibraryFolderName);

                case Runtime.Shared.ProjectType.CustomColumn:
                    return Path.Combine(MyScriptsFolder, CustomColumnsFolderName);
            }

            return MyScriptsFolder;
        }

        /// <summary>
        /// Null or empty input is ignored. A trailing separator is trimmed only for the existence
        /// test, and CreateDirectory also creates missing parents. Errors are logged, not thrown,
        /// so a caller cannot tell whether it worked; CreateArchive checks again for that reason.
        /// </summary>
        public static void EnsureDirectory(string folder)
        {
            try
            {
                if (string.IsNullOrEmpty(folder))
                    return;

                if (!Directory.Exists(folder.TrimEnd(Path.DirectorySeparatorChar)))
                {
                    Directory.CreateDirectory(folder);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Creates an empty file when it is missing and leaves an existing file untouched. A
        /// missing parent folder makes File.Create throw, and that error is only logged.
        /// </summary>
        public static void EnsureFile(string file)
        {
            try
            {
                if (string.IsNullOrEmpty(file))
                    return;

                if (!File.Exists(file))
                {
                    // Disposing the stream right away releases the handle, so the new empty file
                    // can be opened by others at once.
                    using (File.Create(file))
                    {
                        // Create the file and let it be closed first.
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Merges source into destination without overwriting. filePredicate filters files at every
        /// level. dirPredicate decides which subfolders are entered, and a rejected folder's whole
        /// subtree is skipped. With recursive false, only top-level files are copied. A null or
        /// empty argument, or a missing source, does nothing.
        /// </summary>
        public static void CopyDirectory(string source, string destination, Predicate<DirectoryInfo> dirPredicate = null, Predicate<FileInfo> filePredicate = null, bool recursive = true)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(destination))
                return;

            try
            {
                DirectoryInfo dir = new DirectoryInfo(source);

                if (!dir.Exists)
                    return;

                // Subfolders are listed before the destination is created. A destination inside
                // source that does not exist yet is therefore not copied into itself at this
                // level.
                DirectoryInfo[] dirs = dir.GetDirectories();

                // Errors here are logged but not rethrown, so the copies below may throw. The
                // outer catch then logs the error and stops the copy part way through.
                EnsureDirectory(destination);

                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    if (filePredicate == null || filePredicate(file))
                    {
                        string tempPath = Path.Combine(destination, file.Name);
                        // Existing files are never overwritten. A file whose name already exists
                        // in the destination is skipped and the copy goes on.
                        if (!File.Exists(tempPath))
                            file.CopyTo(tempPath, false);
                    }
                }

                // Each recursive call has its own try, so an error in one subfolder is logged
                // there and its sibling folders still get copied.
                if (recursive)
                {
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        if (dirPredicate == null || dirPredicate(subdir))
                        {
                            string tempPath = Path.Combine(destination, subdir.Name);
                            CopyDirectory(subdir.FullName, tempPath, dirPredicate, filePredicate, recursive);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Null until InitializeApplicationFolder runs from the static constructor, and "" when
        /// there is no entry assembly.
        /// </summary>
        private static string applicationFolder;
        public static string ApplicationFolder
        {
            get
            {
                return applicationFolder;
            }
            private set
            {
                applicationFolder = value;
            }
        }

        public static void InitializeApplicationFolder()
        {
            // Reset to "" first, so a failure leaves an empty string rather than a stale value;
            // calling again recomputes it.
            ApplicationFolder = "";

            try
            {
                var assembly = Assembly.GetEntryAssembly();
                if (assembly != null)
                {
                    ApplicationFolder = Path.GetDirectoryName(assembly.Location);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string BrandDefProgramIniPath
        {
            get
            {
                // The literals equal BrandDefFolderName and ProgramIniFileName, so this is the
                // same path as Path.Combine(AppBrandDefFolder, ProgramIniFileName).
                string path = Path.Combine(Path.Combine(ApplicationFolder, "branddef"), "program.ini");
                if (File.Exists(path))
                {
                    return path;
                }

                return null;
            }
        }


        public static string ExecutableTransferIniPath
        {
            get
            {
                // Reads the entry assembly directly instead of ApplicationFolder, so with no entry
                // assembly this throws NullReferenceException rather than giving a relative path.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), TransferIniFileName);
            }
        }

        /// <summary>
        /// Проверка файлов на одинаковость по хешу.
        /// </summary>
        public static bool AreFilesEqual(string file1, string file2)
        {
            // Either file missing gives false, so two missing paths are never reported equal.
            if (!File.Exists(file1) || !File.Exists(file2))
                return false;
            // One MD5 instance serves both files; ComputeHash resets its state on each call, so
            // the two digests do not affect each other.
            using (var md5 = MD5.Create())
            {
                FileStream fs1 = null;
                FileStream fs2 = null;
                try
                {
                    fs1 = File.OpenRead(file1);
                    fs2 = File.OpenRead(file2);
                    var hash1 = md5.ComputeHash(fs1);
                    var hash2 = md5.ComputeHash(fs2);
                    // Both files are read in full and their digests compared byte by byte; sizes
                    // are not compared first.
                    return hash1.SequenceEqual(hash2);

                }
                catch (SystemException e)
                {
                    Utils.LogException(e, "FilesHelper::IsEquals");
                }
                finally
                {
                    fs1?.Dispose();
                    fs2?.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Заменяет конфиг evocode.ini на CodeConfig.ini в AppData.
        /// </summary>
        public static void MigrateCodeConfig()
        {
            try
            {
                string newConfigPath = Path.Combine(AppDataAppFolder, CodeConfigFileName);
                // An existing new-style file wins, and any old file is then left in place.
                if (File.Exists(newConfigPath))
                    return;

                string oldConfigPath = Path.Combine(AppDataAppFolder, LegacyCodeConfigFileName);
                if (File.Exists(oldConfigPath))
                {
                    // Renames rather than copies, so the old name disappears. Any failure is
                    // swallowed and the next call tries again.
                    File.Move(oldConfigPath, newConfigPath);
                }
            }
            catch (Exception)
            {
                // Игнорируем ошибки
            }
        }

        /// <summary>
        /// Возвращает первые полные пути к count файлам, созданным позже остальных.
        /// </summary>
        public static List<string> GetLatestFiles(string directory, int count)
        {
            var paths = new List<string>();

            // A missing directory gives an empty list rather than an exception.
            if (!Directory.Exists(directory))
                return paths;

            var list = new List<FileInfo>();

            foreach (var path in Directory.GetFiles(directory))
            {
                list.Add(new FileInfo(path));
            }

            // Only top-level files are considered, newest CreationTimeUtc first. Files created at
            // 10:00, 11:00 and 12:00 with count 2 give the 12:00 and 11:00 paths. A count above
            // the file count returns all of them; zero or a negative count returns none.
            return list.OrderByDescending(fileInfo => fileInfo.CreationTimeUtc).Take(count).Select(fileInfo => fileInfo.FullName).ToList();
        }

        /// <summary>
        /// Упаковка файлов в zip архив.
        /// </summary>
        public static bool CreateArchive(string outputDirectory, params string[] files)
        {
            // Stages copies in outputDirectory, zips them to a sibling named outputDirectory +
            // ".zip", then deletes the staging folder. Any exception gives false.
            try
            {
                // An existing folder at that path is deleted with all its contents before staging.
                if (Directory.Exists(outputDirectory))
                {
                    Directory.Delete(outputDirectory, true);
                }

                EnsureDirectory(outputDirectory);
                // Checked again because EnsureDirectory logs its errors instead of throwing.
                if (!Directory.Exists(outputDirectory))
                    return false;

                foreach (var file in files)
                {
                    // Copies are flattened to their file names. Two inputs with the same name make
                    // File.Copy throw, giving false and leaving the staging folder behind.
                    File.Copy(file, Path.Combine(outputDirectory, Path.GetFileName(file)));
                }

                // For outputDirectory C:\out\diag the archive is C:\out\diag.zip. An archive
                // already at that path makes CreateFromDirectory throw, so the method returns
                // false.
                ZipFile.CreateFromDirectory(outputDirectory, outputDirectory + ".zip");
                Directory.Delete(outputDirectory, true);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
