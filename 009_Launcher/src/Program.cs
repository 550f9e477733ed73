/*
 * Starts the desktop trading application: Main runs a fixed chain of setup steps and stops early
 * if command-line handling returns true or if the installation or startup checks fail. It loads
 * and applies settings, wires the handlers for settings and theme changes, registers global
 * exception handlers, and builds the main form. Command-line arguments are split into files to
 * open and other options, both stored on that form. Saved connections are then loaded if their
 * file exists, and the login command runs. The two overrides create the base application and trade
 * panel when the base class calls them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using TradeCore;
using TradeForms;
using TradeMenus;
using TradeOptions;
using TradePanels;
using TradePermissions;
using TradeSettings;
using TradeShell;
using TradeThemes;
using TradeThreading;
using TradeWindows;

namespace Launcher
{
    public partial class Program : VendorApplication
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Any exception during startup is shown in an error message before the process ends.
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // When this returns true, Main ends before any settings, checks or windows are set
                // up.
                if (CommandLineHandler.HandleCommand(args)) return;
                ApplyStartupSettings();
                AppEnvironment.Initialize();
                VendorServices.ClearTmp();
                VendorServices.LoadVendors();
                // A failed check ends Main quietly; only thrown exceptions produce the error
                // message.
                if (!AppEnvironment.VerifyInstallation()) return;
                if (!StartupCheck.Run()) return;
                new SessionContext();
                Utils.IsApplicationMode = true;
                Localization.Load();
                // Stored settings load before defaults, and both are applied to the shared
                // instance before it initializes.
                SettingUtils.Load();
                SettingUtils.LoadDefaults();
                SettingUtils.Apply(BaseApplication.GetInstance());
                BaseApplication.GetInstance().Initialize();

                try
                {
                    // Each assignment routes one kind of settings change to its handler; an
                    // exception here is swallowed, so startup continues with whatever callbacks
                    // were set before it.
                    SettingsCallbacks.SettingsChanged = new SettingsChangedHandler(SettingHandlers.OnSettingsChanged);
                    SettingsCallbacks.ThemeChanged = new ThemeChangedHandler(ThemeHandlers.OnThemeChanged);
                    SettingsCallbacks.LanguageChanged = new LanguageChangedHandler(SettingHandlers.OnLanguageChanged);
                    SettingsCallbacks.FontChanged = new FontChangedHandler(SettingHandlers.OnFontChanged);
                    SettingsCallbacks.LayoutChanged = new LayoutChangedHandler(SettingHandlers.OnLayoutChanged);
                    SettingsCallbacks.ColorsChanged = new ColorsChangedHandler(SettingHandlers.OnColorsChanged);
                    SettingsCallbacks.StorageChanged = new StorageChangedHandler(AppEnvironment.OnStorageChanged);
                    SettingsCallbacks.WorkspaceChanged = new WorkspaceChangedHandler(SettingHandlers.OnWorkspaceChanged);
                    ThemeManager.FormChangedCallback = new FormChangedSubscriber(GlobalSettingsMenu.OnFormChanged);
                    AdvancedForm.myDesignMode = false;
                }
                catch
                {
                }

                MainForm.Prepare();
                if (!AppEnvironment.VerifyStartup())
                {
                    return;
                }

                MainForm mainForm;

                try
                {
                    System.Windows.Window w = new System.Windows.Window();
                    w = null;
                }
                catch
                {
                }

                PermissionManager.Initialize();

                AppEnvironment.StatusCallback = new Action<string>(StatusBar.ShowStatus);

                SettingUtils.ApplyStyle(SettingUtils.GetBackColorStyle());
                SettingUtils.ApplyStyle(SettingUtils.GetForeColorStyle());

                ToolbarSettings.Load();
                // These handlers are attached only at this point, so exceptions from the earlier
                // steps reach the outer catch instead of AppWindow.
                Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
                OptionsManager.Initialize();
                new TradePanel(BaseApplication.GetInstance());
                FormsManager.Instance = new FormsManager(null);
                ApplicationSettings.Initialize();
                Utils.PrepareDirectories();
                Utils.PrepareCulture();
                // The static Instance is set right away because the argument handling below writes
                // through MainForm.Instance rather than the local variable.
                mainForm = new MainForm();
                MainForm.Instance = mainForm;
                AppEnvironment.RegisterMainForm(mainForm);
                Utils.ApplyMainFormSettings();
                FindingFolderForContentFiles.Find();

                // Example: if parsing yields two FilePath items and one other item, StartupFiles
                // gets the two paths in order and StartupOptions gets the single pair. With only
                // file paths, StartupOptions is left unassigned. StartupFiles is set only when
                // args is non-empty.
                if (args != null && args.Length != 0)
                {
                    List<string> list = new List<string>();
                    List<KeyValuePair<Utils.ArgumentKind, string>> list2 = new List<KeyValuePair<Utils.ArgumentKind, string>>();
                    foreach (KeyValuePair<Utils.ArgumentKind, string> item in Utils.ParseArguments(args))
                    {
                        if (item.Key == Utils.ArgumentKind.FilePath)
                        {
                            list.Add(item.Value);
                        }
                        else
                        {
                            list2.Add(item);
                        }
                    }

                    MainForm.Instance.StartupFiles = list.ToArray();
                    if (list2.Count > 0)
                    {
                        MainForm.Instance.StartupOptions = list2;
                    }
                }

                LoadConnectionList();
                // The command runs through UiDispatcher after the main form exists and before it
                // is shown.
                UiDispatcher.Invoke(() => FormsManager.Instance.ExecuteCommand("ENVIROMENT_LOGIN"));
                ((IStartupWindow)mainForm)?.ShowWindow(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only the existence of the connections file is tested here; the document itself comes
        /// from LoadDocument(null). If the document has no connectionList element, the XmlNodeList
        /// indexer returns null and that null is passed to LoadConnections.
        /// </summary>
        private static void LoadConnectionList()
        {
            if (File.Exists(SettingUtils.GetConnectionsFilePath()))
            {
                XmlDocument document = SettingFormLoader.LoadDocument(null);
                XmlNode connectionList = document.GetElementsByTagName("connectionList")[0];
                BaseApplication.GetInstance().LoadConnections(connectionList);
            }
        }

        public override void StartBaseApplicationInstance(ApplicationHost host)
        {
            new BaseApplication();
        }

        public override void StartTradePanelInstance(BaseApplication app)
        {
            new TradePanel(app);
        }

        /// <summary>
        /// Any exception from ConfigureProcess is ignored, so startup goes on with the process left
        /// as it was.
        /// </summary>
        public static void ApplyStartupSettings()
        {
            try
            {
                ConfigureProcess(21, 2, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Covers exceptions raised on threads other than the Windows Forms UI thread, forwarding
        /// them to AppWindow.
        /// </summary>
        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AppWindow.HandleUnhandledException(sender, e);
        }

        /// <summary>
        /// Covers exceptions thrown on the Windows Forms UI thread; Windows Forms raises this event
        /// for them instead of letting them end the process.
        /// </summary>
        public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            AppWindow.HandleThreadException(sender, e);
        }
    }
}
