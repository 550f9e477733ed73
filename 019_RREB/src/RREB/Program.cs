/*
 * Program entry point: the type's static constructor checks file integrity first. Main then either
 * runs the "/compile" console mode or brings the trading application up step by step and hands
 * control to the main form. A failed startup check ends Main with -1 and a requested detection run
 * ends it with 1. The other exits return 0, including the path through the catch block that logs
 * an unexpected exception. The finally block stops the integrity watcher on every exit from the
 * try, and helpers check fonts, copy settings once from an older installation and forward
 * unhandled exceptions to the main form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CommandLine;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace RREB
{
    public class Starter : TradeHistory.ApplicationHost
    {
        /// <summary>
        /// Runs before Main because Main is the first static member used; a failed check ends the
        /// process through FailFast before any startup step.
        /// </summary>
        static Starter()
        {
            IntegrityMonitor.VerifyIntegrity();
        }

        [STAThread]
        public static int Main(string[] args)
        {
            try
            {

                // In "/compile" mode Main returns 0 here, before any visual style, instance check
                // or window is set up.
                if (argumentsForBreakExecution(args))
                {
                    return 0;
                }

                // SetCompatibleTextRenderingDefault must be called before the first window is
                // created, so both calls come ahead of every later step that may make a form.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ConfigureRuntime();
                // When the instance guard returns true, Main returns 0 without starting; the
                // finally block still stops the watcher.
                if (Instances.InstanceGuard.CheckInstanceCount(null))
                {
                    return 0;
                }


                // Fonts are checked before any vendor or environment work, so a missing font stops
                // startup with -1 after only its message box.
                if (!IsFontsCorrectlyInstalled())
                {
                    return -1;
                }

                TradeCore.AppEnvironment.Prepare();
                com.TalnoNor.Trading.VendorServices.ClearTmp();
                com.TalnoNor.Trading.VendorServices.LoadVendors();
                TradeServices.AppInfo.VersionLogging();

                if (!TradeCore.AppEnvironment.CheckEnvironment())
                {
                    return -1;
                }

                if (!TradeCore.ArgumentValidator.CheckArguments())
                {
                    return -1;
                }

                new TradeHistory.TradeApplication();
                // The start is the host of the application: beside it, it makes the application's
                // trade panel (TradeApplication.TradePanel), which the data cache tells its own
                // positions and quotes apart from.
                new Starter().StartTradePanelInstance(TradeHistory.TradeApplication.Instance);
                // Arguments are parsed only after the application and its trade panel exist. A
                // "detection" argument then returns 1 before skin, settings or windows are set up.
                CommandLineOptions options = new CommandLineOptions();
                options.ParseArgs(args);

                if (options.DetectionRequested)
                {
                    return 1;
                }

                try
                {
                    // If InitializeSkin throws, myDesignMode keeps its previous value and the
                    // failure is ignored.
                    InitializeSkin();
                    AdvancedForm.myDesignMode = false;
                }
                catch { }

                if (!TradeCore.AppEnvironment.CheckSavedApplicationArguments())
                {
                    return -1;
                }

                // Runs before the settings are loaded, so any files it copies from an older
                // installation are already in place then.
                TransferOldSettings();

                // The settings document (program.ini in the settings folder, copied there from beside the program)
                // is loaded before the application reads its connections from it.
                Charting.AppConfig.LoadSettings();

                try
                {
                    CreateWpfWindow();
                }
                catch { }

                // The application (its data manager and connection list) is set up before the main
                // window is made: the window's constructor subscribes to the manager's events.
                TradeHistory.TradeApplication.Instance.Initialize();

                // The main form is the control that marshals calls to the UI thread: it needs its
                // window handle for that, and its first handle marks this thread as the UI thread
                // (MainForm.OnHandleCreated), which the main form's Initialize after login reads.
                Control uiThreadControl = Screens.MainForm.Instance;
                _ = uiThreadControl.Handle;
                ControlLayout.UiHelper.MainInvokeControl = uiThreadControl;

                Utils.Initialize();

                TradeServices.AppInfo.NetFramework46Logging();

                TradeServices.AppInfo.LogPaths(TradeHistory.TradeApplication.Instance);
                TradeHistory.TradeApplication.Instance.CheckTransferSettings();

                App.Sounds.SoundManager.InitializeSoundFiles();

                Screens.MainForm mainForm = Screens.MainForm.Instance;

                mainForm.InitializeLocale();

                Modules.ModuleManager.Initialize();

                ControlLayout.UiHelper.HelpLinkHandler = new Action<string>(App.Panels.BrowserPanel.OpenUrl);

                Charting.AppConfig.EnsureDirectory(Charting.AppConfig.DocumentsAppFolder);

                // Reading Visible makes the tooltip singleton be created on this thread, before
                // WorkerManager.Start.
                _ = Screens.Tooltiper.Instance.Visible;

                BackgroundWorkers.WorkerManager.Start();

                // These handlers are added only after the startup steps above, so failures before
                // this point reach Main's catch instead.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

                // Set just before the main form runs, once every startup step above has succeeded.
                Charting.AppConfig.IsStartupComplete = true;

                if (mainForm == null)
                {

                }
                else
                {
                    // AutoConnect is null unless the first argument was "autoconnect", in which
                    // case it is true.
                    mainForm.Run(options.AutoConnect);
                }
            }
            catch (Exception eddd)
            {
                // Control then leaves the catch and runs the finally block, and Main returns 0
                // even after this failure.
                Utils.LogException(eddd, "Starter");

                if (!Instances.InstanceGuard.IsQuietMode())
                {
                    MessageBox.Show("An error occured during starting application. Error message: " + eddd.Message + " Inner exception: " + eddd.InnerException, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // The integrity watcher's thread waits in a read that Mono's shutdown does not
                // always break: it ends here, with Main, so that the process ends too.
                IntegrityMonitor.Stop();
            }

            return 0;
        }

        private static bool IsFontsCorrectlyInstalled()
        {
            // Each font must exist and offer both Bold and Regular. The FontFamily constructor
            // throws for a font that is not installed, and either missing style throws here too.
            string[] afonts = { "Tahoma", "Microsoft Sans Serif" };
            string lastFontName = string.Empty;
            try
            {
                foreach (var af in afonts)
                {
                    // Recorded before the lookup so the message names the font that failed, for
                    // example "Microsoft Sans Serif" when Tahoma passes and it does not.
                    lastFontName = af;
                    System.Drawing.FontFamily fontC = new System.Drawing.FontFamily(lastFontName);
                    if (!fontC.IsStyleAvailable(System.Drawing.FontStyle.Bold))
                    {
                        throw new Exception();
                    }

                    if (!fontC.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                    {
                        throw new Exception();
                    }

                }
                return true;
            }
            catch
            {
                MessageBox.Show("An error occured during starting application. Error message:\n Font \"" + lastFontName + "\" is not correctly installed on PC. You need reinstall this font", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private static bool argumentsForBreakExecution(string[] args)
        {
            // Any call whose first argument is "/compile" returns true, so Main exits with 0
            // whether or not compilation succeeds; errors are swallowed.
            if (args != null && args.Length > 0 && args[0] == "/compile")
            {
                try
                {
                    AttachConsole(-1);
                    Console.WriteLine("");
                    Console.WriteLine("-----------------------------------------------------------");
                    Console.WriteLine("For compilation use '/compile' command, then if you need specific");
                    Console.WriteLine("output directory you may use '\"/out:PATH\"', then list of files");
                    Console.WriteLine("to compile separated by space characters");
                    Console.WriteLine("-----------------------------------------------------------");
                    List<string> listSources = new List<string>();
                    string outputFolder = null;
                    if (args.Length > 1)
                    {
                        // The loop sees every argument, including the first. "/compile" itself is
                        // skipped. Each "/out:" value replaces the output folder, or resets it to
                        // null when the folder does not exist. Everything else is a source file,
                        // so {"/compile", "/out:bin", "a.cs", "b.cs"} compiles a.cs and b.cs into
                        // bin if bin exists.
                        foreach (var arg in args)
                        {
                            if (arg.StartsWith("/out:"))
                            {
                                outputFolder = arg.Substring("/out:".Length);
                                if (Directory.Exists(outputFolder))
                                {
                                    Console.WriteLine("output directory is set to: " + outputFolder);
                                }
                                else
                                {
                                    Console.WriteLine("\"/out:PATH\" is not valid PATH: " + outputFolder);
                                    outputFolder = null;
                                }
                            }
                            else if (arg != "/compile")
                            {
                                listSources.Add(arg);
                            }
                        }
                    }
                    // With only "/compile" given, args.Length is 1, the list stays empty and only
                    // this message is printed.
                    if (listSources.Count > 0)
                    {
                        Scripting.ScriptCompiler.Compile(listSources, outputFolder);
                    }
                    else
                    {
                        Console.WriteLine("Some parameters are incorrect, at least 1 filename expected.");
                    }
                }
                catch { }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies settings once from an older installation, whose folder name comes from the
        /// oldname line of the transfer ini. Files from that name's ApplicationData folder go into
        /// the app-data folder, and its Personal folder is copied into the documents folder. The
        /// name is then appended to the finished marker, and a later start that finds the marker's
        /// whole text equal to the name does nothing.
        /// </summary>
        private static void TransferOldSettings()
        {
            try
            {
                if (!File.Exists(Charting.AppConfig.ExecutableTransferIniPath))
                {
                    return;
                }

                var allLines = File.ReadAllLines(Charting.AppConfig.ExecutableTransferIniPath);

                string afPath = null;

                // The loop does not stop at a match, so the last line starting with "oldname"
                // wins. For example, "oldname = Old" gives " = Old", then "= Old", then " Old"
                // after TrimStart, and finally "Old".
                for (int i = 0; i < allLines.Length; i++)
                {
                    if (allLines[i].StartsWith("oldname"))
                    {
                        afPath = allLines[i].Substring("oldname".Length).Trim().TrimStart(new char[] { '=' }).Trim();
                    }
                }

                if (string.IsNullOrEmpty(afPath))
                {
                    return;
                }

                if (File.Exists(Charting.AppConfig.TransferFinishedPath) && File.ReadAllText(Charting.AppConfig.TransferFinishedPath) == afPath)
                {
                    return;
                }

                string dataPath = Charting.AppConfig.GetSpecialFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + afPath + "\\";

                if (Directory.Exists(dataPath))
                {
                    List<string> filesToCopy = new List<string>();

                    // The fixed names are listed whether or not they exist; the File.Exists check
                    // below skips absent ones.
                    filesToCopy.AddRange(new string[]
                    {
                        "program.ini",
                        "proxy.ini",
                        "scripts.dat",
                        "detachedPanels.dat",
                    });

                    var files = Directory.GetFiles(dataPath, "*.ttp");
                    for (int n = 0; n < files.Length; n++)
                    {
                        filesToCopy.Add(Path.GetFileName(files[n]));
                    }

                    // Only layouts whose names begin with "custom." are copied, and they keep
                    // their Layouts subfolder in the destination.
                    files = Directory.GetFiles(dataPath + "Layouts\\", "*.ttp");
                    for (int n = 0; n < files.Length; n++)
                    {
                        if (Path.GetFileName(files[n]).StartsWith("custom."))
                        {
                            filesToCopy.Add("Layouts\\" + Path.GetFileName(files[n]));
                        }
                    }

                    for (int i = 0; i < filesToCopy.Count; i++)
                    {
                        // Each copy has its own catch, so a failing file is logged and the rest
                        // are still copied; existing destination files are overwritten.
                        try
                        {
                            if (File.Exists(Path.Combine(dataPath, filesToCopy[i])))
                            {
                                string pathDest = Path.Combine(Charting.AppConfig.AppDataAppFolder, filesToCopy[i]);
                                // The destination folder, such as Layouts, is created first
                                // because File.Copy does not create directories.
                                Charting.AppConfig.EnsureDirectory(Path.GetDirectoryName(pathDest));
                                File.Copy(Path.Combine(dataPath, filesToCopy[i]), pathDest, true);
                            }
                        }
                        catch (Exception eddd)
                        {
                            Utils.LogException(eddd, "Error on copy: " + filesToCopy[i]);
                        }
                    }
                }

                try
                {
                    string dataPath1 = Charting.AppConfig.GetSpecialFolderPath(Environment.SpecialFolder.Personal) + "\\" + afPath + "\\";
                    if (Directory.Exists(dataPath1))
                    {
                        Utils.CopyDirectory(dataPath1, Charting.AppConfig.DocumentsAppFolder, true, false);
                    }
                }
                catch (Exception eddd)
                {
                    Utils.LogException(eddd, "Copy full \"My documents\"");
                }
                // Written even when some copies failed or the ApplicationData folder was absent.
                // The equality check above then skips a later transfer when the marker holds only
                // this name.
                File.AppendAllText(Charting.AppConfig.TransferFinishedPath, afPath);
            }
            catch (Exception eddd)
            {
                Utils.LogException(eddd, "CheckTransferSettings");
            }
        }

        /// <summary>
        /// Makes a new TradeApplication and ignores the given symbol finder.
        /// </summary>
        public override void StartBaseApplicationInstance(TradeHistory.ISymbolFinder baseApplication)
        {
            new TradeHistory.TradeApplication();
        }

        public override void StartTradePanelInstance(TradeHistory.TradeApplication app)
        {
            // An application's trade panel (TradeApplication.TradePanel) is the tester
            // configuration, which registers itself when it is made.
            new TradeHistory.TesterConfigurator();
        }

        /// <summary>
        /// Both handlers pass the event straight to the main form's static handlers of the same
        /// name.
        /// </summary>
        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Screens.MainForm.OnUnhandledException(sender, e);
        }

        public static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Screens.MainForm.OnThreadException(sender, e);
        }

        /// <summary>
        /// Apart from Main because the runtime loads the WPF assemblies a method names when it
        /// compiles the method: where WPF is absent only this call fails, inside Main's catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CreateWpfWindow()
        {
            new System.Windows.Window();
        }

        /// <summary>
        /// The console of the process that started the program (-1: the parent's) takes the
        /// "/compile" output. A Windows GUI program has no console of its own; elsewhere the output
        /// already goes to the terminal that started it.
        /// </summary>
        private static bool AttachConsole(int processId)
        {
            // Outside Windows NT it returns true without the native call, so kernel32 is never
            // looked up there.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }
            return AttachConsoleNative(processId);
        }

        /// <summary>
        /// EntryPoint binds the Win32 AttachConsole export to this differently named method, which
        /// leaves the name AttachConsole to the wrapper above.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
        private static extern bool AttachConsoleNative(int processId);

        public static void ConfigureRuntime()
        {
            try
            {
                // Any exception here is ignored, so startup continues whether or not the settings
                // were applied.
                ApplyRuntimeSettings(21, 2, true);
            }
            catch
            {

            }
        }

    }
}
