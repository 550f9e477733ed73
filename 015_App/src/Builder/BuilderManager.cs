/*
 * Runs the strategy builder as one process-wide instance. Startup creates it, and it owns the
 * settings, the script solution and the script runner, wires their compile, progress and load
 * events, and then answers static calls from the rest of the program. Files reach editors through
 * OpenFiles, which checks each path by extension (and, for DLLs, by looking for constructors of
 * types implementing the C# script interface) before opening it, handing it to another process or
 * creating an editor panel. Compiling goes through the solution and is reported by popup and
 * status line, while running and stepping drive the runner's debug session. Find and replace keep
 * the last search's panel, text, direction, scope and selection in fields, so a repeated call
 * carries on from where the previous one stopped. The ITableSource methods expose the rows of
 * panels that have a position store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;

using AccountSelection;
using App.Panels;
using Bindings2;
using Builder.Panels;
using BuilderPanels;
using Charting;
using Controls2;
using Debugging;
using ITableItem2;
using Instruments2;
using Optimization;
using OrderEntry2;
using Parties;
using ProjectWizard;
using Projects;
using QuickTableControls;
using Resources;
using RssManagement;
using Screens;
using ScriptApi;
using TableItems;
using Runtime.Script;
using Runtime.Shared;
using TableRow = QuickTableControls.TableRow;
// The script languages' registry (LanguageConfig.LanguageRegistry) under the namespace name CreateStrategyPanel gives it.
using Languages = LanguageConfig;

namespace Builder
{
	using PropertyHelper = Indicators.ScriptIndicator;
	// The back test's orders and positions as one (OnQuoteReceived): the base both of them have (Order = ProtectiveOrder,
	// IPosition = Position2), with the tradable id, quote route and change notification it matches them by.
	using TradingItem = OrderTypes.PositionBase;
	// A chart's history depth (Count units of UnitMinutes) and the depths offered for a period: the chart's own.
	using ChartRange = ChartStyles.ChartScale;
	using ChartRanges = Charting.HistoryIntervals;
	// The history kind the back test's chart is set to: the builder's ChartHistoryType (Default: the instrument's own).
	using ChartDataKind = Builder.ChartHistoryType;
	// The interface a compiled C# script's class implements (the program's script base, Runtime.Script.CSharpScript, has it).
	using ICSharpStrategy = Runtime.Script.ICSharpScript;
	using TimeFrame = Parties.TimeFrame;
	using OrdersPanel = BuilderPanels.OrdersPanel;
	using OrderBookPanel = BuilderPanels.OrderBookPanel;
	using Localizable = Charting.ILocalizable;
	using ITableSource = App.Panels.ITableCatalog;
	using DockPanel = TalnoNor.Workspaces.Workspace;
	// A C# strategy's editor module (CreateStrategyPanel): the script module made from the project's info, in the info's own
	// language (App.Scripting.CSharpModule only loads compiled C# scripts and is no editable ScriptModule2).
	using CSharpModule = App.Scripting.ScriptModule;
	using ScriptModule = App.Scripting.ScriptModule;
	using ScriptSolution = App.Scripting.Solution;
	using IScriptModule = App.Scripting.ScriptModule2;
	using ModuleBase = App.Scripting.ProjectModule;
	using IProjectInfo = App.Scripting.IModuleInfo;
	using DebugOutputEventArgs = App.Scripting.ProgressEventArgs;
	using CompileMessageEventArgs = App.Scripting.MessageEventArgs;
	using NotificationPopup = AdvancedControls.NotificationWindow;
	using ProcessMessenger = AdvancedControls.WindowMessenger;
	using IProjectHeader = App.Scripting.IProjectInfo;
	/// <summary> 
	/// Used to build C# modules and launch and test trading systems
	/// </summary>
	public partial class BuilderManager : Localizable, IDisposable, IPropertyProvider, ITableSource
	{
		/// <summary>
		/// Returns the application context singleton, not a form; it can be null, so SetStatusText,
		/// SetProgressText and UpdateChartForItem test the result before using it.
		/// </summary>
		internal Charting.AppContext GetMainForm()
		{
			return Charting.AppContext.Instance;
		}

		/// <summary>
		/// Order matters here. The bootstrapper and Utils.Initialize run first, and mainForm is
		/// captured before the manager exists because Workspace and GetAllPanels read it.
		/// InitializeComponents runs only after Instance is assigned. Until Startup has run,
		/// IsRunning, EnableDebugMode, ResumeDebugger and BackTestProgress see a null Instance and
		/// fall back to false, no action or null.
		/// </summary>
		public static void Startup()
		{
			new Core2.Bootstrapper();
			Utils.Initialize();
			mainForm = MainForm.Instance;
			Instance = new BuilderManager();
			Instance.InitializeComponents();
		}

		/// <summary>
		/// Read from the docking on each call, so it follows workspace switches; ProcessKeyPress
		/// uses it to find the panel that receives keys.
		/// </summary>
		internal DockPanel Workspace
		{
			get => mainForm.Docking.ActiveWorkspace; 
		}
		
		/// <summary>
		/// The single manager set by Startup; the setter is private, so only Startup replaces it.
		/// It stays null until then, which the static members below check for.
		/// </summary>
		public static BuilderManager Instance
		{
			get
			{
				return instance;
			}
			private set
			{
				instance = value;
			}
		}

		/// <summary>
		/// True only while the runner is in a debugging session; it is false before Startup and
		/// after Dispose has cleared the runner. HandleKeyDown uses it to decide whether Ctrl+N and
		/// Ctrl+O may open dialogs and whether Ctrl+Tab scrolls tabs.
		/// </summary>
		public static bool IsRunning
		{
			get
			{
				if (Instance == null || Instance.runner == null)
					return false;

				return Instance.runner.IsDebugging;
			}
		}

		/// <summary>
		/// Sets up the runner so that the next run debugs and breaks at its start; both flags are
		/// set together, and nothing happens when there is no manager or runner.
		/// </summary>
		public static void EnableDebugMode()
		{
			if (Instance == null || Instance.runner == null)
				return;
			Instance.runner.DebugEnabled = true;
			Instance.runner.BreakOnStart = true;
		}

		/// <summary>
		/// Forwards to RunDebugger, which acts only while a debug session is active: it sets the
		/// session to Break and stops the runner. Without a manager or runner it does nothing.
		/// </summary>
		public static void ResumeDebugger()
		{
			if (Instance == null || Instance.runner == null)
				return;

			Instance.RunDebugger();
		}

		/// <summary>
		/// The runner's current progress object, or null when there is no manager or runner, so
		/// callers must handle null.
		/// </summary>
		public static com.TalnoNor.Trading.BackTestingProgressInfo BackTestProgress
		{
			get
			{
				if (Instance == null || Instance.runner == null)
					return null;

				return Instance.runner.Progress;
			}
		}

		internal void OnStateChanged(bool state)
		{

		}

		/// <summary>
		/// Starts the search state as "nothing searched yet": FindPlace.None matches no real place
		/// and -1 marks no recorded selection, so IsSameSearch treats the first search as a new
		/// one. CollectOpenEditors clears and refills the openEditors list rather than replacing
		/// it.
		/// </summary>
		internal BuilderManager()
		{
			lastFindPlace = FindPlace.None;
			selectionStart = -1;
			selectionEnd = -1;
			openEditors = new List<EditorsPanel>();
		}

		private string MainTitle
		{
			get
			{
				return ActiveTradeManager.GetProductName();
			}
		}

		/// <summary>
		/// Initializes inner structures ant fields
		/// </summary>
		private void InitializeComponents()
		{
			// The runner must exist before RefreshBacktestPanels, which calls Runner.Reset. The
			// solution's events are hooked before anything can build, so progress reaches the
			// status bar and compiler messages reach output panels from the first compile on.
			settings = new BuilderSettings();
			solution = new ScriptSolution(settings, new NewModuleInfo(null), true);
			solution.CompileProgress += OnDebugOutput;
			solution.MessageLogged += OnCompileMessage;
			runner = new ScriptRunner(this);
			runner.StrategyLoaded += OnStrategyChanged;
			runner.IndicatorLoaded += OnIndicatorChanged;
			KeyGestureParser.Instance();
			RefreshBacktestPanels();
			Localize();
			PanelNameMapper.SetSearcher(this);
			// Script alerts are shown as alert screens, and scripts that start a strategy go
			// through StrategyLauncher.OpenStrategy; Dispose removes both hooks.
			ScriptNotifications.AddAlertHandler(OnScriptAlert);
			ScriptNotifications.StrategyStarted = StrategyLauncher.OpenStrategy;
		}

		/// <summary>
		/// Relays the runner's StrategyLoaded event to this manager's own strategyLoaded
		/// subscribers; with no subscribers the notification is dropped.
		/// </summary>
		public void OnStrategyChanged(IAccountPerformItems strategy)
		{
			if (strategyLoaded != null)
				strategyLoaded(strategy);
		}

		/// <summary>
		/// Relays the runner's IndicatorLoaded event in the same way, to indicatorLoaded
		/// subscribers.
		/// </summary>
		public void OnIndicatorChanged(PropertyHelper indicator)
		{
			if (indicatorLoaded != null)
				indicatorLoaded(indicator);
		}

		private void OnScriptAlert(string name, string message)
		{
			ScriptAlertScreen.ShowAlert(name, message);
		}

		/// <summary>
		/// The same singleton GetMainForm returns; CreatePanel and SetFindReplaceMode hand it to
		/// panels.
		/// </summary>
		private Charting.AppContext Context
		{
			get
			{
				return Charting.AppContext.Instance;
			}
		}

		public string ApplicationTitle
		{
			get
			{
				return ActiveTradeManager.GetProductName();
			}
		}		

		/// <summary>
		/// Resets the runner, then clears pending state on the back tester panels of the current
		/// workspace only, because GetPanels is called with searchAllWorkspaces false. Panels with
		/// that name that are not BuilderBackTesterPanel are skipped.
		/// </summary>
		public void RefreshBacktestPanels()
		{
			Runner.Reset();
			foreach (ApplicationPanelBase panel in GetPanels("BUILDERBACKTESTERPANEL", false))
			{
				BuilderBackTesterPanel tester = panel as BuilderBackTesterPanel;
				if (tester != null)
				{
					tester.ClearPendingState();					
				}
			}
		}

		/// <summary>
		/// Undoes the hooks made in InitializeComponents. The notification callbacks are removed
		/// first, so script alerts and strategy starts no longer arrive here, and a live debug
		/// session is told to Break. The runner is then unsubscribed, disposed and set to null,
		/// after which IsRunning, BackTestProgress and the debug helpers act as if no runner
		/// existed. The solution and settings are left as they are.
		/// </summary>
		public void Dispose()
		{
			ScriptNotifications.StrategyStarted = null;
			ScriptNotifications.RemoveAlertHandler(OnScriptAlert);
			if (ActiveDebugger != null)
			{
				ActiveDebugger.DebuggingStep = DebuggingStep.Break;
			}
			if (runner != null)
			{
				runner.StrategyLoaded -= OnStrategyChanged;
				runner.IndicatorLoaded -= OnIndicatorChanged;
				runner.Dispose();
				runner = null;
			}
		}

		/// <summary>
		/// Forwards only unhandled keys, and only to an active BuilderBackTesterPanel, as the
		/// string KeyGestureParser builds from the event; any other active panel gets nothing.
		/// </summary>
		protected void ProcessKeyPress(KeyEventArgs e)
		{
			if (!e.Handled)
			{
				string keyName = KeyGestureParser.Instance().GetKeyString(e);
				ApplicationPanelBase activePanel = Workspace.ActivePanel;
				if (activePanel != null)
				{
					if (activePanel is BuilderBackTesterPanel)
						activePanel.ProcessKey(keyName);
				}
			}
		}

		/// <summary>
		/// Returns a new list on each call holding the single category "Builder", so callers may
		/// change it freely.
		/// </summary>
		internal List<string> GetDefaultCategories()
		{
			return new List<string> (new string[] {
				"Builder"
			});
		}

		internal BuilderSettings BuilderSettings { get { return settings; } }

		/// <summary>
		/// The settings' own property list; callBack applies an edited copy back.
		/// </summary>
		public ArrayList Properties
		{
			get { return settings.Properties; }
		}

		/// <summary>
		/// Applies an edited property list. The time zone is set first and falls back to the
		/// current zone id when the list has no CurrentTimeZone entry, so such a list leaves the
		/// zone unchanged. The remaining values go to BuilderSettings when it exists.
		/// </summary>
		public void callBack(ArrayList properties)
		{
			Charting.AppContext.Instance.GetSettings().SetTimeZone((string)PropertyItem.GetValue(properties, "CurrentTimeZone", Context.GetSettings().GetTimeZoneId()));

			if (settings != null)
				settings.callBack(properties);
		}

		public void Localize()
		{
			
		}

		internal void RelocalizeUi()
		{
			Localize();
		}

		/// <summary>
		/// The script solution created in InitializeComponents; null before Startup has run.
		/// </summary>
		internal ScriptSolution Solution { get { return solution; } }

		/// <summary>
		/// The source module of the editor for the context's active item, or null when there is no
		/// active item, editors panel or editor. DebugStep, StepInto and StepOver read IsChanged on
		/// it to decide whether to restart.
		/// </summary>
		internal ModuleBase ActiveProject
		{
			get
			{
				if (ActiveStrategy == null)
					return null;
				return ActiveStrategy.SourceModule;
			}
		}

		/// <summary>
		/// Shows the project wizard modally. Only on OK does it start the code environment and open
		/// an editor, passing the form itself as the project info; the using block disposes the
		/// form after OpenModuleEditor has read it.
		/// </summary>
		internal void CreateNewModule()
		{
			using (CreateProjectForm newModuleForm = new CreateProjectForm())
			{
				if (newModuleForm.ShowDialog() == DialogResult.OK)
				{
					MainForm.Instance.StartEvoCode(null, null);
					OpenModuleEditor(newModuleForm);
				}
			}
		}

		/// <summary>
		/// Adds the module to the solution and opens an editor for it; when AddModule returns null
		/// the editor gets an empty file name. The module's debug mode is copied from the context
		/// so its first compile matches the current debug setting, and the build mode returns to
		/// Default unless the active item asks to keep it.
		/// </summary>
		internal EditorsPanel OpenModuleEditor(IProjectInfo information)
		{
			ModuleBase module = solution.AddModule(information);
			EditorsPanel newEditorPanel = CreateEditor(module != null ? module.FileName : "");
			newEditorPanel.ProjectModule = module as IScriptModule;

			if (Charting.AppContext.Instance != null)
				newEditorPanel.ProjectModule.DebugMode = Charting.AppContext.Instance.IsDebugMode();

			if (Charting.AppContext.Instance != null && Charting.AppContext.Instance.ActiveItem != null && !Charting.AppContext.Instance.ActiveItem.KeepBuildMode)
				Charting.AppContext.Instance.BuildMode = BuildMode.Default;
			return newEditorPanel;
		}

		/// <summary>
		/// Builds "All files (*.*)|*.*|C# source files(*.cs)|*.cs|Compiled files(*.dll)|*.dll":
		/// three description and pattern pairs, in that order, as file dialogs expect.
		/// </summary>
		internal string OpenFileFilter
		{
			get
			{
				StringBuilder filter = new StringBuilder("All files (*.*)|*.*");
				filter.Append("|C# source files(*.cs)|*.cs");
				filter.Append("|Compiled files(*.dll)|*.dll");
				return filter.ToString();
			}
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so OpenFiles runs only when the dialog returned OK and
		/// Cancel yields false with nothing opened. All selected files go to OpenFiles together,
		/// which applies the 15-tab limit against the context's tab strip.
		/// </summary>
		internal bool ShowOpenDialog()
		{
			string fileName = "";
			string[] fileNames = null;
			return ShowOpenFileDialog(ref fileName, OpenFileFilter, out fileNames) && OpenFiles(fileNames, Charting.AppContext.Instance.TabStrip, CheckType.LoadOpenInBuilder);
		}

		/// <summary>
		/// Opens one file in an editor, or brings forward the editor that already shows it. A .prj
		/// path is swapped for a sibling .script file, or else a .els file, and stays .prj when
		/// neither exists; for example Plan.prj becomes Plan.script when that file is there. Any
		/// exception is logged and swallowed, so callers get no failure signal.
		/// </summary>
		internal void OpenFile(string fileName)
		{
			try
			{
				if (Path.GetExtension(fileName) == ".prj")
				{
					//try to open the .script.
					string fileNameEels = fileName.Replace(".prj", ".script");
					if (!File.Exists(fileNameEels))
						fileNameEels = fileName.Replace(".prj", ".els");
					if (File.Exists(fileNameEels))
						fileName = fileNameEels;
				}

				EditorsPanel editor = FindEditor(fileName);
				if (editor != null)
				{
					editor.ActivatePanel();
					return;
				}
				// OpenInEditor goes back through OpenFiles in LoadOpenInBuilderWithoutWatching
				// mode, so the type checks run again before CreateEditor builds the panel.
				OpenInEditor(fileName);

				// Build mode is reset only while AutoSwitchMode is on; OpenFiles turns it off when
				// it opens several files, so a batch open does not switch mode once per file.
				if (Charting.AppContext.Instance.ActiveItem != null && !Charting.AppContext.Instance.ActiveItem.KeepBuildMode && Charting.AppContext.Instance.AutoSwitchMode)
					Charting.AppContext.Instance.BuildMode = BuildMode.Default;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Searches only the current workspace and needs the module's FileName to equal the path
		/// exactly, so the same file written another way is not found.
		/// </summary>
		private EditorsPanel FindEditor(string fileName)
		{
			foreach (EditorsPanel panel in GetPanels("BUILDEREDITORSPANEL", false))
			{
				if (panel.CurrentModule != null && panel.CurrentModule.FileName == fileName)
					return panel;
			}
			return null;
		}

		/// <summary>
		/// False when there is no solution; otherwise whatever the solution reports for saving the
		/// modules that have changes.
		/// </summary>
		private bool SaveAllModules()
		{
			if (solution == null)
				return false;

			return solution.SaveChangedModules();
		}

		/// <summary>
		/// The dialog filter comes from the current extension, so "Foo.cs" gives "*.cs|*.cs". When
		/// the chosen name has no extension, the module's own extension is appended, so "Bar"
		/// becomes "Bar.cs" for a .cs module, before saving. Cancel returns false and saves
		/// nothing.
		/// </summary>
		internal bool SaveModuleAs(IScriptModule mod, string fileName)
		{
			string ext = Path.GetExtension(fileName);
			string filter = string.Format("*{0}|*{0}", ext);
			if (ShowSaveDialog(ref fileName, filter))
			{
				ext = Path.GetExtension(fileName);
				if (ext == "")
					fileName += Path.GetExtension(mod.FileName);
				mod.Save(fileName);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shared by the open and save dialogs. fileNames starts as an empty array, so it is never
		/// null on return, even on cancel. The start folder is fileName's directory, or LastFolder
		/// when fileName is empty. The name and default extension are preset only when that folder
		/// exists; otherwise the dialog opens in the app data folder with no name. On OK, fileName,
		/// fileNames and LastFolder are updated; on cancel, fileName keeps what was passed in.
		/// </summary>
		private bool ShowFileDialog(FileDialog fileDialog, ref string fileName, out string[] fileNames, string filter)
		{
			fileNames = new string[0];

			if (fileDialog == null)
				return false;

			fileDialog.RestoreDirectory = false;
			fileDialog.AddExtension = true;
			fileDialog.Filter = filter;
			string savePath = (fileName != null && fileName != "") ? Path.GetDirectoryName(fileName) : settings.LastFolder;

			if (Directory.Exists(savePath))
			{
				fileDialog.InitialDirectory = savePath;
				fileDialog.FileName = Path.GetFileNameWithoutExtension(fileName);
				fileDialog.DefaultExt = Path.GetExtension(fileName);
			}
			else
				fileDialog.InitialDirectory = ProjectPaths.AppDataAppFolder;

			bool res = fileDialog.ShowDialog() == DialogResult.OK;
			if (res == true)
			{
				fileName = fileDialog.FileName;
				fileNames = fileDialog.FileNames;
				settings.LastFolder = Path.GetDirectoryName(fileName);
			}
			return res;
		}

		/// <summary>
		/// Starts at folder when it names an existing directory, otherwise at LastFolder. On OK
		/// both folder and LastFolder take the chosen path and true is returned; on cancel neither
		/// changes.
		/// </summary>
		internal bool ShowFolderDialog(ref string folder)
		{
			using FolderBrowserDialog file = new FolderBrowserDialog();
			file.ShowNewFolderButton = true;
			file.SelectedPath = (folder != null && folder != "" && Directory.Exists(folder)) ? folder : settings.LastFolder;

			if (file.ShowDialog() == DialogResult.OK)
			{
				settings.LastFolder = folder = file.SelectedPath;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The file name array is thrown away; only fileName carries the result back.
		/// </summary>
		internal bool ShowSaveDialog(ref string fileName, string filter)
		{
			string[] fileNames = null;
			
			using SaveFileDialog file = new SaveFileDialog();
			return ShowFileDialog(file, ref fileName, out fileNames, filter);
		}

		/// <summary>
		/// Allows several files and requires each one to exist. The names come back through
		/// fileNames, while fileName holds the dialog's FileName, which is the first selection.
		/// </summary>
		internal bool ShowOpenFileDialog(ref string fileName, string filter, out string[] fileNames)
		{
			using OpenFileDialog file = new OpenFileDialog();
			file.ShowReadOnly = false;
			file.Multiselect = true;
			file.CheckFileExists = true;
			file.CheckPathExists = true;
			return ShowFileDialog(file, ref fileName, out fileNames, filter);
		}

		/// <summary>
		/// Finds the .asl file beside fileName, with the same folder and base name (lib\Foo.dll
		/// gives lib\Foo.asl), reads its whole text and treats that text as the path of a source
		/// file. That path is returned only if the file exists; a missing .asl, a read error or a
		/// path to no file all give null.
		/// </summary>
		public static string ReadAslSource(string fileName)
		{
			string file = fileName.Replace(Path.GetFileName(fileName),
				Path.GetFileNameWithoutExtension(fileName) + ".asl");
			string oldFile = null;
			if (File.Exists(file))
			{
				try
				{
					oldFile = File.ReadAllText(file);
					if (!File.Exists(oldFile))
						oldFile = null;
				}
				catch
				{
					oldFile = null;
				}
			}

			return oldFile;
		}

		/// <summary>
		/// .cs files are used as given; any other file is resolved to its source through
		/// ReadAslSource, and a null result shows the not-found message. A console run opens the
		/// file in this process; otherwise OpenFiles, in LoadConvertsIndicatorsStrategies mode,
		/// hands the path to a running builder process or starts a new one.
		/// </summary>
		public void OpenSourceFile(string fileName)
		{
			string internalFileName = Path.GetExtension(fileName) == ".cs" ? fileName : ReadAslSource(fileName);

			if (string.IsNullOrEmpty(internalFileName))
			{
				ShowFileError(MessageCode.NotFound, null, 1);
				return;
			}
			if (Utils.isRunFromConsole)
			{
				OpenFile(internalFileName);
				return;
			}

			string[] aModulesToLoad = new string[] { internalFileName };
			OpenFiles(aModulesToLoad, null, CheckType.LoadConvertsIndicatorsStrategies);
		}

		/// <summary>
		/// Null before InitializeComponents has run and after Dispose.
		/// </summary>
		internal ScriptRunner Runner { get { return runner; } }

		/// <summary>
		/// The runner's debug session, or null when there is no runner; the stepping methods test
		/// it before use.
		/// </summary>
		internal DebugSession ActiveDebugger
		{
			get
			{
				if (runner == null)
					return null;
				return runner.AppState;
			}
		}

		/// <summary>
		/// Works in three phases, in order. While debugging, the session is stopped once if any
		/// module this build compiles is in use by the runner; on a rebuild that means any script
		/// module, otherwise only those that need compiling. Next, each script module's DebugMode
		/// is aligned with the context, and its compiled result is dropped when the mode changes,
		/// so the build compiles it again. Finally the solution is built and the result reported.
		/// The runner is read without a null check, so a live runner is required.
		/// </summary>
		internal async Task<bool> CompileAllAsync(bool isRebuild)
		{
			if (runner.IsDebugging)
				foreach (ModuleBase item in solution.Modules)
				{
					IScriptModule module = item as IScriptModule;
					if (module != null &&
					    (isRebuild || module.NeedCompilation))
					{
						if (runner.IsModuleInUse(module) == true)
						{
							RunDebugger();
							break;
						}
					}
				}

			foreach (ModuleBase item in solution.Modules)
			{
				IScriptModule module = item as IScriptModule;
				if (Charting.AppContext.Instance != null && module != null && module.DebugMode != Charting.AppContext.Instance.IsDebugMode())
				{
					module.DebugMode = Charting.AppContext.Instance.IsDebugMode();
					module.DropCompilationResult();
				}
			}

			bool result = false;
			int debugFails = 0;
			if (solution != null)
			{
				(bool success, int debugFail) = await solution.BuildAsync(isRebuild);
				result = success;
				debugFails = debugFail;
			}
			ShowCompileResult(result, debugFails);	
			return result;
		}

		/// <summary>
		/// Builds a selected module
		/// </summary>
		/// <param name="module"> Module to be build</param>
		/// <returns>true, if module is successfully built. Othervise - false</returns>
		internal async Task<bool> CompileModuleAsync(IScriptModule module)
		{
			// Debug mode is synced first, so a compile made under the other mode is dropped and
			// NeedCompilation becomes true.
			if (module != null && Charting.AppContext.Instance != null && module.DebugMode != Charting.AppContext.Instance.IsDebugMode())
			{
				module.DebugMode = Charting.AppContext.Instance.IsDebugMode();
				module.DropCompilationResult();
			}

			// Indicator groups are forced into debug mode after the sync, without their compiled
			// result being dropped.
			if (module != null && module.ModuleType == ProjectType.IndicatorGroup) {
				module.DebugMode = true;
			}

			// A session that uses this module is stopped before the module is rebuilt; the runner
			// must not be null here.
			if (runner.IsDebugging && runner.IsModuleInUse(module))
				RunDebugger();

			// An up-to-date module returns true at once, with no build and no notification. A null
			// module skips this test and reaches a failed result that shows "Compile failed!".
			if (module != null && !module.NeedCompilation)
				return true;

			bool result = false;
			if (solution != null && module != null)
				result = await solution.BuildAsync(module);

			ShowCompileResult(result, 0);
			return result;			
		}

		/// <summary>
		/// Script modules are compiled first. The module then runs through the context only when it
		/// no longer needs compiling, so a failed build leaves it unrun and only the compile
		/// notification appears. Modules that are not IScriptModule skip compiling and run only if
		/// they are already up to date.
		/// </summary>
		internal async Task RunModuleAsync(ModuleBase module)
		{
			if (module == null || runner == null)
				return;

			IScriptModule scriptModule = module as IScriptModule;
			if (scriptModule != null)
				await Instance.CompileModuleAsync(scriptModule);

			if (!module.NeedCompilation)
				Charting.AppContext.Instance.RunModule(module);
		}

		/// <summary>
		/// Does nothing unless needChangeChart is set, or when there is no context. Chart settings
		/// go only to the context's back tester panel, and only when its testItem is this same
		/// item; outside optimization mode the results panel's summary is reloaded as well.
		/// </summary>
		public void UpdateChartForItem(BackTestSettings item, bool needChangeChart)
		{
			if (needChangeChart)
			{
				Charting.AppContext context = GetMainForm();
				if (context == null)
					return;

				if (context.BuildMode == BuildMode.Optimization)
				{
					BuilderBackTesterPanel backTesterPanel = context.BackTesterPanel;
					if (backTesterPanel != null && backTesterPanel.testItem == item)
						ApplyChartSettings(backTesterPanel, item);
					BuilderBackTesterPanel optimizerPanel = context.BackTesterPanel;
					if (optimizerPanel != null && optimizerPanel.testItem == item)
						ApplyChartSettings(optimizerPanel, item);
				}
				else
				{
					BuilderBackTesterPanel optimizerPanel = context.BackTesterPanel;
					if (optimizerPanel != null && optimizerPanel.testItem == item)
						ApplyChartSettings(optimizerPanel, item);
					IScriptModule module = item?.EditorsPanel != null ? item.EditorsPanel.ProjectModule : null;
					if (module != null && module.ModuleType != ProjectType.Indicator)
					{
						BuilderBackTesterPanel backTesterPanel = context.BackTesterPanel;
						if (backTesterPanel != null && backTesterPanel.testItem == item)
							ApplyChartSettings(backTesterPanel, item);
					}
					if (context.ResultsPanel != null)
						context.ResultsPanel.Summary.Reload();
				}
			}
		}

		/// <summary>
		/// Feeds a quote into the back test's account. The quote processor sees it first, so the
		/// orders and positions refreshed next read the new values. Only orders and positions whose
		/// tradable id and quote route both match the message are refreshed and raise Changed. Any
		/// exception is logged rather than thrown, so later quotes are still processed.
		/// </summary>
		public void OnQuoteReceived(QuoteMessage message)
		{
			if (runner == null || runner.TradingAccount == null || message == null)
				return;

			try
			{
				runner.QuoteProcessor.ProcessQuote(message);
				foreach (OrderTypes.ProtectiveOrder order in ((Core2.TradingState)runner.TradingAccount.GetState()).GetOrders())
				{
					if (order.GetTradableId() == message.TradableId && order.GetQuoteRouteId() == message.QuoteRouteId)
					{
						order.RefreshFromLastQuote();
						order.RaiseChanged();
					}
				}
				foreach (OrderTypes.Position2 position in ((Core2.TradingState)runner.TradingAccount.GetState()).GetPositions())
				{
					if (position.GetTradableId() == message.TradableId && position.GetQuoteRouteId() == message.QuoteRouteId)
					{
						position.RefreshQuoteValues();
						position.RaiseChanged();
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Points the back tester's chart at the item's active instrument and time frame and picks
		/// a history depth from the item's range; refresh is suspended while the view settings
		/// change and resumed at the end. A null panel, item or instrument returns without changes.
		/// </summary>
		internal void ApplyChartSettings(BuilderBackTesterPanel btPanel, BackTestSettings scriptItem)
		{
			try
			{
				if (btPanel == null)
					return;

				if (scriptItem == null || scriptItem.Instrument == null)
					return;

				Charting.AdvancedChartControl chart = btPanel.Chart;
				// BeginInvoke queues the instrument list refresh on the chart's UI thread; it
				// needs the chart's handle, so before the chart is created this refresh is
				// skipped.
				if (chart.Created)
					chart.BeginInvoke(new RefreshHandler(btPanel.RefreshInstrumentList));

				Trading.Orders.IInstrument instrument;
				TimeFrame timeFrame;
				scriptItem.GetActiveInstrument(out instrument, out timeFrame);
				btPanel.Chart.ScaleSettings.SuspendRefresh = true;
				btPanel.Chart.ViewSettings.Instrument = instrument;
				btPanel.Chart.ViewSettings.SetTimeFrame(timeFrame);
				btPanel.Chart.ViewSettings.SetHistoryType(OverlayHelper.GetHistoryType(ChartDataKind.Default, instrument.DefaultChartHistoryType));
				List<ChartRange> ranges = ChartRanges.GetIntervals(timeFrame.Period);
				// The range becomes days, then whole months (days / 30) and years (days / 365) by
				// integer division. With 400 days, months is 13 and years is 1, so the first
				// interval that is 400 of unit 1440, 13 of unit 43200 or 1 of unit 525960 wins.
				// With 20 days both are 0, and only the day form can match.
				int days = BuilderSettings.RangeToDays(scriptItem.Range);
				int months = days / 30;
				int years = days / 365;
				ChartRange selectedRange = null;
				for (int k = 0; k < ranges.Count; k++)
				{
					if (ranges[k].Unit == 1440 && ranges[k].Count == days
						|| (months > 0 && ranges[k].Unit == 43200 && ranges[k].Count == months
						|| years > 0 && ranges[k].Unit == 525960 && ranges[k].Count == years))
					{
						selectedRange = ranges[k];
						break;
					}
				}
				// With no match, the last interval offered for the period is used; an empty list
				// leaves the current interval null.
				if (selectedRange == null && ranges.Count > 0)
					selectedRange = ranges[ranges.Count - 1];
				btPanel.Chart.ViewSettings.CurrentInterval = selectedRange;
				btPanel.Chart.ScaleSettings.SuspendRefresh = false;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Success shows a popup and sets the status line. Failure shows only a popup, with the
		/// count when failCount is above zero. Popups need a context and are skipped without one.
		/// </summary>
		private void ShowCompileResult(bool result, int failCount = 0)
		{
			if (result)
			{
				if (Charting.AppContext.Instance != null)
					NotificationPopup.ShowNotification("Compile succeeded",
						AppContext2.Instance.ThemeColors.GetBitmap("o_notification.48x48_icon_succeeded.png", false),
						Charting.AppContext.MainWindow);
				SetStatusText("Compiling finished sucessfully.");
			}
			else
			{
				string message = failCount == 0 ?
					"Compile failed!" : failCount.ToString() +
					" script(s) were not compiled!";
				if (Charting.AppContext.Instance != null)
					NotificationPopup.ShowNotification(message,
						AppContext2.Instance.ThemeColors.GetBitmap("o_notification.48x48_icon_failed.png", false),
						Charting.AppContext.MainWindow);
			}
		}

		/// <summary>
		/// Returns the editor of the active item
		/// </summary>
		/// <returns> Editor of the active item </returns>
		internal EditorPanel ActiveStrategy
		{
			get
			{
				// The null-conditional chain yields null when the context, its active item or that
				// item's editors panel is missing.
				if (Charting.AppContext.Instance?.ActiveItem?.EditorsPanel != null)
					return Charting.AppContext.Instance.ActiveItem.EditorsPanel.Editor;
				return null;
			}
		}

		/// <summary>
		/// Create the new the source editor
		/// </summary>
		private EditorsPanel CreateEditor(string fileName)
		{
			// Goes through CreatePanel, so the editor is populated, shown, locked and added to the
			// main dock panel.
			return (EditorsPanel)CreatePanel("BUILDEREDITORSPANEL", true, true, fileName);
		}

		/// <summary>
		/// Loads the existing source files 
		/// </summary>
		/// <param name="filesArray"></param>
		/// <param name="tabStrip"></param>
		/// <param name="checkType"></param>
		/// <returns>true - at least one of the files is supported by the builder, otherwise - false</returns>
		public static bool OpenFiles(string[] filesArray, AdvancedTabStrip tabStrip = null, CheckType checkType = CheckType.LoadOpenInBuilder)
		{
			// Checks each path and opens the supported ones the way checkType asks. The result is
			// true when fewer files were rejected than were passed: 3 files with 1 rejected gives
			// true, while an empty array or hitting the tab limit gives false. Exceptions are
			// swallowed, and the count reached so far decides the result.
			int nNotSupportedFiles = 0;
			bool isMaxTabOpened = false;
			List<string> notSupportedFileNames = new List<string>();

			// When several files are passed, AutoSwitchMode is turned off so OpenFile does not
			// switch build mode for each one; the finally block turns it back on and refreshes the
			// tab strip, even after an early return.
			if (Charting.AppContext.Instance != null && filesArray.Length > 1)
				Charting.AppContext.Instance.AutoSwitchMode = false;

			try
			{
				MessageCode eErr = MessageCode.noError;

				if (filesArray.Length == 0)
					return false;

				for (int i = 0; i < filesArray.Length; i++)
				{
					bool isCalledLegally = false;
					// if already opened - skip check
					if (Instance.FindEditor(filesArray[i]) != null)
						isCalledLegally = true;

					// Once the given strip has 15 tabs, a new file in LoadOpenInBuilder mode ends
					// the whole call with the limit message, and files before it stay opened.
					// Other modes set the flag but ignore it, and a null tabStrip skips the test.
					if (isCalledLegally == false && tabStrip != null && tabStrip.TabItems.Count >= 15)
						isMaxTabOpened = true;

					if (isMaxTabOpened && checkType == CheckType.LoadOpenInBuilder)
					{
						ShowFileError(MessageCode.MaximumOpenedTabsLimit, null, 1);
						return false;
					}

					// From here isCalledLegally means "passes the type checks" and is set to true
					// for every file, whatever the already-open test found.
					isCalledLegally = true;
					string ext = Path.GetExtension(filesArray[i]).ToLower();
					// A .dll is accepted only when at least one script constructor found in it
					// belongs to a type implementing the C# script interface. No constructors at
					// all gives NotSupported; constructors only of other types give
					// DllNotSupported.
					if (ext == ".dll")
					{
						System.Collections.Generic.List<ConstructorInfo> constructor =
							ScriptHosting.ScriptHost.FindScriptConstructors(filesArray[i], false, false);

						if (constructor.Count == 0)
						{
							isCalledLegally = false;
							nNotSupportedFiles++;
							notSupportedFileNames.Add(Path.GetFileName(filesArray[i]));
							eErr = MessageCode.NotSupported;
							continue;
						}
						bool isCorrect = false;
						foreach (ConstructorInfo ciConstructor in constructor)
						{
							if (typeof(ICSharpStrategy).IsAssignableFrom(ciConstructor.ReflectedType))
							{
								isCorrect = true;
								break;
							}
						}
						if (!isCorrect)
						{
							isCalledLegally = false;
							nNotSupportedFiles++;
							notSupportedFileNames.Add(Path.GetFileName(filesArray[i]));
							eErr = MessageCode.DllNotSupported;
							continue;
						}
					}
					else if (
						!LanguageConfig.LanguageRegistry.Instance.AllExtensions
							.Contains(ext)
						|| (Utils.IsWinOS() && (ext == ".mq4" || ext == ".mqh" || ext == ".mql")))
					{
						// Reached for a non-DLL file whose extension the language registry does
						// not know, or which is .mq4, .mqh or .mql on Windows even if registered;
						// the extension was lowercased above, so case does not matter.
						isCalledLegally = false;
						eErr = MessageCode.NotSupported;
						notSupportedFileNames.Add(Path.GetFileName(filesArray[i]));
						nNotSupportedFiles++;
					}

					if (isCalledLegally)
					{

						// LoadOpenInBuilder opens through OpenFile, which reuses an open editor,
						// and LoadOpenInBuilderWithoutWatching creates an editor directly. Any
						// other mode, such as the clean mode RunProjectFile uses, only checks the
						// file.
						switch (checkType)
						{
							case CheckType.LoadOpenInBuilder:
								Instance.OpenFile(filesArray[i]);
								break;
							case CheckType.LoadConvertsIndicatorsStrategies:
								// The path is first sent as UTF-16 bytes to a process found under
								// the product name. Only when none is found or sending fails is a
								// new instance started, with the path wrapped as a quoted "/f:"
								// argument; that wrapped text replaces the entry in the caller's
								// array.
								Process runningBuilder = ProcessMessenger.FindProcess(ActiveTradeManager.GetProductName());
								bool isSent = false;
								if (runningBuilder != null)
								{
									isSent = ProcessMessenger.SendData(
										runningBuilder, 
										1, 
										Encoding.Unicode.GetBytes(filesArray[i]));
								}

								if (isSent)
									break;

								filesArray[i] = "\"/f:" + filesArray[i] + "\"";
								MainForm.Instance.StartEvoCode(null, filesArray[i]);
								break;
							case CheckType.LoadOpenInBuilderWithoutWatching:
								Instance.CreateEditor(filesArray[i]);
								break;
							default:
								break;
						}												
					}
					Charting.AppContext.Instance?.TabStrip?.Refresh();
				}

				// eErr holds the last rejection's code. With more than one rejected file it
				// becomes NotAllSupported, and the rejected names, one per line, go to
				// ShowFileError together with the count.
				if (eErr != MessageCode.noError)
				{
					if (nNotSupportedFiles > 1)
						eErr = MessageCode.NotAllSupported;
					StringBuilder errFiles = new StringBuilder();
					foreach (string str in notSupportedFileNames)
						errFiles.Append(str + "\r\n");

					ShowFileError(eErr, errFiles.ToString(), nNotSupportedFiles);
				}
			}
			catch
			{
			}
			finally
			{
				if (Charting.AppContext.Instance != null && filesArray.Length > 1)
				{
					Charting.AppContext.Instance.AutoSwitchMode = true;
					Charting.AppContext.Instance.TabStrip.Refresh();
				}
			}
			return filesArray.Length > nNotSupportedFiles;
		}

		/// <summary>
		/// Shows error messages related with module loading.
		/// </summary>
		public static void ShowFileError(MessageCode code, string errorFiles = null, int counterValue = 1)
		{
			// Every code except NotFound uses the "not supported" caption, and a code with no case
			// shows empty text. errorFiles follows a line break for NotFound and the file-type
			// codes, and counterValue is used only by NotAllSupported, whose message is given the
			// count as text, such as "2".
			string text = "";
			string caption = Localization2.Translate("builder.filetypeNotSupported.caption");
			switch (code)
			{
				case MessageCode.MaximumOpenedTabsLimit:
					text = Localization2.Translate("builder.MaximumOpenedTabs.15");
					break;
				case MessageCode.NotFound:
					text = Localization2.Translate("controls.ObbemexTradeForm.MessageBox.FileNotFound") + "\r\n" + errorFiles;
					caption = Localization2.Translate("controls.ObbemexTradeForm.MessageBox.FileNotFound");
					break;
				case MessageCode.NotSupported:
					text = Localization2.Translate("builder.filetypeNotSupported.text") + "\r\n" + errorFiles;
					break;
				case MessageCode.NotAllSupported:
					text = Localizer.GetString("builder.filetypesNotSupported.text",
							new string[] { counterValue.ToString() }, null) +
						"\r\n" + errorFiles;
					break;
				case MessageCode.DllNotSupported:
					text = Localization2.Translate("builder.dllFiletypeNotSupported.text") + "\r\n" + errorFiles;
					break;
			}
			AdvancedMessageBox.ShowWithFocus(text, caption, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
		}

		/// <summary>
		/// Launch the existing source file code for editing
		/// </summary>
		/// <param name="fileName"></param>
		private void OpenInEditor(string fileName)
		{
			// Going through OpenFiles checks the file type again, so an unsupported file gets no
			// editor here either.
			string[] aModulesToLoad = new string[] { fileName };
			OpenFiles(aModulesToLoad, null, CheckType.LoadOpenInBuilderWithoutWatching);
		}

		/// <summary>
		/// Launch the source code editor form with the given module for editing
		/// </summary>
		/// <param name="module">module to edit</param>
		private void OpenInEditor(IScriptModule module)
		{
			// Unlike the string overload, this skips the type checks and binds the given module to
			// a new editor.
			EditorsPanel newEditorPanel = CreateEditor(module.FileName);
			newEditorPanel.ProjectModule = module;
		}

		/// <summary>
		///  Returns the panels with the given name
		/// </summary>
		/// <param name="name">panel name</param>
		/// <param name="searchAllWorkspaces">if true search in all workspaces</param>
		internal List<ApplicationPanelBase> GetPanels(string name, bool searchAllWorkspaces = false)
		{
			// Without a context an empty list comes back, so callers can test Count and index
			// without a null check.
			if (Charting.AppContext.Instance == null)
				return new List<ApplicationPanelBase>();

			return Charting.AppContext.Instance.GetPanels(name, searchAllWorkspaces);
		}

		/// <summary>
		/// Returns the panels of all dock panels
		/// </summary>
		internal List<ApplicationPanelBase> GetAllPanels()
		{
			// Walks every workspace in the main form's docking, skipping nulls and panels already
			// listed, so a panel present in two workspaces appears once.
			List<ApplicationPanelBase> builderEditorsPanels = new List<ApplicationPanelBase>();
			foreach (DockPanel ws in mainForm.Docking.Workspaces)
			{
				foreach (ApplicationPanelBase p in ws.Panels)
				{
					if (p != null && !builderEditorsPanels.Contains(p))
						builderEditorsPanels.Add(p);
				}
			}
			return builderEditorsPanels;
		}

		/// <summary>
		/// Editor that is currently activated.
		/// </summary>
		internal EditorsPanel CurrentEditor
		{
			get
			{
				// Null without a context or when no editors panel is active; FindText,
				// FindAllText, ReplaceNext and ReplaceAll use it without a null check, so they
				// expect an active editor.
				if (Charting.AppContext.Instance != null)
					return Charting.AppContext.Instance.ActiveEditorsPanel;
				return null;
			}
		}

		/// <summary>
		/// Output OutputPanel
		/// </summary>
		internal OutputPanel OutputPanel
		{
			get
			{
				// The first panel with this name in the current workspace, or null when there is
				// none or it has another type; the three getters below work the same way.
				List<ApplicationPanelBase> outputP = GetPanels("BUILDEROUTPUTPANEL", false);
				if (outputP.Count > 0)
					return outputP[0] as OutputPanel;
				return null;
			}
		}

		/// <summary>
		/// Output WatchPanel
		/// </summary>
		internal BuilderWatchPanel WatchPanel
		{
			get
			{
				List<ApplicationPanelBase> watchPanel = GetPanels("BUILDERWATCHPANEL", false);
				if (watchPanel.Count > 0)
					return watchPanel[0] as BuilderWatchPanel;
				return null;
			}
		}

		/// <summary>
		/// Output FindResultsPanel
		/// </summary>
		internal FindResultsPanel FindResultsPanel
		{
			get
			{
				List<ApplicationPanelBase> outputP = GetPanels("BUILDERFINDRESULTSPANEL", false);
				if (outputP.Count > 0)
					return outputP[0] as FindResultsPanel;
				return null;
			}
		}

		/// <summary>
		/// Project explorer panel
		/// </summary>
		internal ExplorerPanel ExplorerPanel
		{
			get
			{
				List<ApplicationPanelBase> explorerP = GetPanels("BUILDEREXPLORERPANEL", false);
				if (explorerP.Count > 0)
					return explorerP[0] as ExplorerPanel;
				return null;
			}
		}

		/// <summary>
		/// Browser 
		/// </summary>
		internal BrowserPanel BrowserPanel
		{
			get
			{
				// Unlike the other getters, this creates the panel when none exists, shown and
				// limited to 600 by 450.
				List<ApplicationPanelBase> builderEditorPanels = GetPanels("BROWSERPANEL", false);
				if (builderEditorPanels.Count == 0)
				{
					BrowserPanel panel = (BrowserPanel)CreatePanel("BROWSERPANEL", true, true, "");
					panel.SetSizeLimited(600, 450);
					return panel;
				}
				return (BrowserPanel)builderEditorPanels[0];
			}
		}

		/// <summary>
		/// Shows the find panel
		/// </summary>
		/// <param name="isReplace"> true - find and replace in text</param>
		internal void SetFindReplaceMode(bool isReplace)
		{
			// Shows the find panel in the main dock panel and selects the replace tab when
			// isReplace is true; without a context nothing happens.
			if (Charting.AppContext.Instance != null)
			{
				FindPanel.ShowPanel(Context, Charting.AppContext.Instance.MainDockPanel);
				if (FindPanel.Current != null)
					FindPanel.Current.ReplaceTabSelected = isReplace;
			}
		}

		/// <summary>
		/// Closes with the default reason; CreatePanel uses it to close an existing find results
		/// panel.
		/// </summary>
		private void CloseBuilderPanel(ApplicationPanelBase panel)
		{
			panel.ClosePanel(App.Panels.CloseReason.Default);
		}

		/// <summary>
		/// Creates the builder panel of the given type
		/// </summary>
		/// <param name="name">panel type</param>
		/// <param name="populate"> if true init the panel. else leave it not inited</param>
		/// <param name="show">if true show the panel</param>
		/// <param name="fileName">source file of an editor panel</param>
		internal ApplicationPanelBase CreatePanel(string name, bool populate, bool show, string fileName = "")
		{
			// Maps a panel name to a new panel; a name with no case returns null and nothing is
			// docked.
			ApplicationPanelBase panel = null;

			switch (name)
			{ 
				case "BUILDEREDITORSPANEL":
					panel = new EditorsPanel(Context, solution, false, fileName);
					break;
				case "BUILDEROUTPUTPANEL":
					panel = new OutputPanel(Context);
					break;
				case "BUILDERPROFILERPANEL":
					panel = new ProfilerPanel(Context);
					break;
				case "BUILDERWATCHPANEL":
					panel = new BuilderWatchPanel(Context);
					break;
				case "BUILDERFUNCTIONLOOKUPPANEL":
				case "BUILDERFUNCTIONLOOKUPNEWPANEL":
					panel = new FunctionLookupPanel(Context);
					break;
				case "BUILDERFINDRESULTSPANEL":
					// Asking for find results while such a panel exists closes it and returns
					// null, so repeated requests for this name open and close it in turn.
					// FindAllText asks only when none exists.
					if (FindResultsPanel != null)
					{
						CloseBuilderPanel(FindResultsPanel);
						break;
					}
					panel = new FindResultsPanel(Context);
					break;
				case "BUILDEREXPLORERPANEL":
					panel = new ExplorerPanel(solution, Context);
					break;
				case "BUILDEROPTIMIZERPANEL":
					panel = new ObbemexOptimizerPanel(Context);
					break;
				case "BUILDERLOGPANEL":
					panel = new LogPanel(Context);
					break;
				case "BUILDERTRADESPANEL":
					panel = new BuilderTradesHistoryPanel(Context);
					break;
				case "BUILDERORDERBOOKPANEL":
					panel = new OrderBookPanel(Context);
					break;
				case "BUILDERPOSITIONHISTORYPANEL":
					panel = new BuilderPositionsHistoryPanel(Context);
					break;
				case "BUILDERPOSITIONPANEL":
					panel = new BuilderPositionPanel(Context);
					break;
				case "BUILDERORDERSPANEL":
					panel = new OrdersPanel(Context);
					break;
				case "BUILDERPERFORMANCEPANEL":
					panel = new PerformancePanel(Context, true);
					break;
				case "BUILDERBACKTESTERPANEL":
					panel = new BuilderBackTesterPanel(Context);
					break;
				case "BUILDERALCOTESTERPANEL":
					panel = new BacktesterPanel(Context);
					break;
			}
			if (panel != null)
			{
				if (Charting.AppContext.Instance != null)
				{
					// Each created panel is fixed in place: it cannot be undocked or closed and is
					// locked. Editors and all other panels go to the context's main dock panel
					// alike; without a context the panel is neither set up this way nor docked.
					panel.IsUndockable = panel.AllowClose = false;					
					panel.Locked = true;
					DockPanel workspace = Charting.AppContext.Instance.MainDockPanel;

					if (panel is EditorsPanel)
						workspace = Charting.AppContext.Instance.MainDockPanel;

					if (workspace != null)
						workspace.AddPanel(panel, show, false);
				}
				// populate runs after docking, and default settings are saved only for panels that
				// are shown.
				if (populate)
					panel.populate();

				if (show)
					panel.SaveDeafaultSettings(true);
			}

			return panel;
		}

		/// <summary>
		/// Checks whether the name belongs to a builder panel
		/// </summary>
		/// <param name="name">checked name</param>
		internal bool IsBuilderPanelName(string name)
		{
			// Exact, case-sensitive comparison. Every name CreatePanel builds is accepted, plus
			// BUILDERFINDPANEL, BUILDERSTRATEGYRESULTSPANEL and MAIN, which it does not build;
			// BROWSERPANEL is not counted as a builder panel.
			return name == "BUILDERFINDPANEL" ||
				   name == "BUILDEROUTPUTPANEL" ||
				   name == "BUILDERWATCHPANEL" ||
				   name == "BUILDEREDITORSPANEL" ||
				   name == "BUILDEREXPLORERPANEL" ||
				   name == "BUILDERFUNCTIONLOOKUPPANEL" ||
				   name == "BUILDERFUNCTIONLOOKUPNEWPANEL" ||
				   name == "BUILDERFINDRESULTSPANEL" ||
				   name == "BUILDERBACKTESTERPANEL" ||
				   name == "BUILDERSTRATEGYRESULTSPANEL" ||
				   name == "BUILDEROPTIMIZERPANEL" ||
				   name == "BUILDERALCOTESTERPANEL" ||
				   name == "BUILDERPROFILERPANEL" ||
				   name == "BUILDERLOGPANEL" ||
				   name == "BUILDERTRADESPANEL" ||
				   name == "BUILDERORDERBOOKPANEL" ||
				   name == "BUILDERPOSITIONHISTORYPANEL" ||
				   name == "BUILDERPOSITIONPANEL" ||
				   name == "BUILDERORDERSPANEL" ||
				   name == "BUILDERPERFORMANCEPANEL" ||
				   name == "MAIN";
		}

		/// <summary>
		/// Changes the status line text
		/// </summary>
		/// <param name="sender"> sender</param>
		/// <param name="csea"> debug output event argument</param>
		private void OnDebugOutput(IScriptModule sender, DebugOutputEventArgs csea)
		{
			// Updates the status line only on the status bar's own thread (InvokeRequired false)
			// and only for a non-empty comment; progress raised on another thread is dropped
			// rather than marshalled.
			if (mainForm.StatusBar != null && !mainForm.StatusBar.InvokeRequired && !string.IsNullOrEmpty(csea.Comment))
				SetStatusText(csea.Comment);
		}

        /// <summary>
        /// Changes the output panel text
        /// </summary>
        /// <param name="sol"> Compiled solution</param>
        /// <param name="message">Compile event arguments</param>
        private void OnCompileMessage(ScriptSolution sol, CompileMessageEventArgs message)
		{
			// Each compiler message goes to every output panel in the current workspace; with none
			// open, the message is lost.
			List<ApplicationPanelBase> outputPanels = GetPanels("BUILDEROUTPUTPANEL", false);
			for (int i = 0; i < outputPanels.Count; i++)
			{
				((OutputPanel)outputPanels[i]).WriteOutput(message.Message);
			}
		}

		/// <summary>
		/// Applies header information from the settings list to the module
		/// </summary>
		/// <param name="module"> module to be updated</param>
		/// <param name="result"> list of module settings</param>
		public static bool LoadModuleProperties(IProjectInfo module, ArrayList result)
		{
			try
			{
				// Reads header values from keys of the form "<module name>:<field>", so a module
				// named Alpha reads "Alpha:Version". Returns true when at least one key is found.
				// Null arguments give false, and any exception is logged and also gives false.
				if (module == null || result == null)
					return false;

				IProjectInfo abModule = module;
				IProjectHeader abModuleProject = module as IProjectHeader;
				bool headerSaved = false;
				PropertyItem baProperty = PropertyItem.Find(result, abModule.Name + ":Version");
				if (baProperty != null)
				{
					abModuleProject.Version = baProperty.Value.ToString();
					headerSaved = true;
				}
				baProperty = PropertyItem.Find(result, abModule.Name + ":Copyright");
				if (baProperty != null)
				{
					abModuleProject.Copyright = baProperty.Value.ToString();
					headerSaved = true;
				}
                
                baProperty = PropertyItem.Find(result, abModule.Name + ":Company");
				if (baProperty != null)
				{
					abModuleProject.Company = baProperty.Value.ToString();
					headerSaved = true;
				}
				baProperty = PropertyItem.Find(result, abModule.Name + ":Comments");
				if (baProperty != null)
				{
					abModuleProject.Comments = baProperty.Value.ToString();
					headerSaved = true;
				}
				baProperty = PropertyItem.Find(result, abModule.Name + ":Author");
				if (baProperty != null)
				{
					abModuleProject.Author = baProperty.Value.ToString();
					headerSaved = true;
				}
				// Name is read last, after every lookup built from abModule.Name has been made.
				baProperty = PropertyItem.Find(result, abModule.Name + ":Name");
				if (baProperty != null)
				{
					abModuleProject.Name = baProperty.Value.ToString();
					headerSaved = true;
				}
				return headerSaved;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return false;
			}
		}

		/// <summary>
		/// Generates the module settings that will use in contscruction of the Properties collection
		/// </summary>
		/// <param name="module">module to be analyzed</param>
		/// <param name="moduleOptionsGroup">options group name in Properties</param>
		public static ArrayList BuildModuleProperties(IProjectInfo module, string moduleOptionsGroup)
		{
			ArrayList result = new ArrayList();
			try
			{
				IProjectInfo abModule = module;
				PropertyItem author = new PropertyItem(abModule.Name + ":Author", abModule.Author, 3, moduleOptionsGroup);
				author.Caption = Localization2.Translate("builder.mainform.author");
				author.SortIndex = 50;
				result.Add(author);

				PropertyItem commets = new PropertyItem(abModule.Name + ":Comments", abModule.Comments, 3, moduleOptionsGroup);
				commets.Caption = Localization2.Translate("builder.mainform.comments");
				commets.SortIndex = 60;
				result.Add(commets);

				PropertyItem company = new PropertyItem(abModule.Name + ":Company", abModule.Company, 3, moduleOptionsGroup);
				company.Caption = Localization2.Translate("builder.mainform.company");
				company.SortIndex = 70;
				result.Add(company);

				PropertyItem copyright = new PropertyItem(abModule.Name + ":Copyright", abModule.Copyright, 3, moduleOptionsGroup);
				copyright.Caption = Localization2.Translate("builder.mainform.copyrights");
				copyright.SortIndex = 80;
				result.Add(copyright);

				PropertyItem version = new PropertyItem(abModule.Name + ":Version", abModule.Version, 3, moduleOptionsGroup);
				version.Caption = Localization2.Translate("builder.mainform.version");
				version.SortIndex = 90;
				result.Add(version);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return result;
		}

		public void OnFileOpened(string file)
		{

		}

		/// <summary>
		/// Changes the text in the status line.
		/// </summary>
		/// <param name="statusText">status string</param>
		internal void SetStatusText(string statusText)
		{
			// Without a context the text is dropped; SetProgressText below works the same way.
			Charting.AppContext context = GetMainForm();

			if (context == null)
				return;

			context.SetStatusText(statusText);
		}

		/// <summary>
		///  Changes the progress  line text
		/// </summary>
		/// <param name="progressText"> progress string</param>
		internal void SetProgressText(string progressText)
		{
			Charting.AppContext context = GetMainForm();

			if (context == null)
				return;

			context.SetProgressText(progressText);
		}

		/// <summary>
		/// Takes a new snapshot of the editors in the main dock panel, in panel order, and sets
		/// editorIndex to the last one for an upward search or the first otherwise, so FindText
		/// walks them in the search direction.
		/// </summary>
		private void CollectOpenEditors(FindOptions options)
		{
			this.openEditors.Clear();
			for (int i = 0; i < Charting.AppContext.Instance.MainDockPanel.Panels.Count; i++)
			{
				EditorsPanel p = Charting.AppContext.Instance.MainDockPanel.PanelList[i] as EditorsPanel;
				if (p != null)
					this.openEditors.Add(p);
			}
			if (options.SearchUp)
				this.editorIndex = this.openEditors.Count - 1;
			else
				this.editorIndex = 0;
		}

		/// <summary>
		/// Checks whether the requested string has changed or not
		/// </summary>
		/// <param name="panel">panel</param>
		/// <param name="what">searched string</param>
		/// <param name="options">search options</param>
		private bool IsSameSearch(EditorsPanel panel, string what, FindOptions options)
		{
			// Decides whether a search continues the previous one: a different panel, text or
			// scope, or a different direction (ignored for open documents), makes it new. Moving
			// to another panel also forgets the recorded selection. The current values are stored
			// at the end in every case, so the next call compares against this one.
			bool result = true;
			if (panel != null && panel != this.lastPanel)
			{
				this.selectionStart = this.selectionEnd = -1;
				result = false;
			}
			if (this.lastWhat != what)
				result = false;
			if (this.lastSearchUp != options.SearchUp && options.FindPlace != FindPlace.OpenDocuments)
				result = false;
			if (this.lastFindPlace != options.FindPlace)
				result = false;
			// In selection scope, when the selected text (lowercased) is not the search text, the
			// selection is not a previous match. Its range is then compared with the stored one,
			// and a different range makes the search new: searching "abc" with 10 to 20 stored and
			// 30 to 40 now selected starts over. When the selection is the search text, as right
			// after a find, the range is neither compared nor stored.
			if (panel != null && options.FindPlace == FindPlace.Selection && result)
			{
				int lastSelectionStart, lastSelectionEnd;
				string selText = panel.Editor.GetSelectionRange(out lastSelectionStart, out lastSelectionEnd);
				if (selText != null)
					selText = selText.ToLower();
				else if (FindPanel.Current != null)
					FindPanel.Current.ReloadScopeOptions();
				if (what.ToLower() != selText)
				{
					if (this.selectionStart != lastSelectionStart || this.selectionEnd != lastSelectionEnd)
						result = false;
					this.selectionStart = lastSelectionStart;
					this.selectionEnd = lastSelectionEnd;
				}
			}
			this.lastPanel = panel;
			this.lastWhat = what;
			this.lastSearchUp = options.SearchUp;
			this.lastFindPlace = options.FindPlace;
			return result;
		}

		/// <summary>
		/// Search the requested string in the current document
		/// </summary>
		/// <param name="what">string being searched</param>
		/// <param name="options">search options</param>
		public void FindText(string what, FindOptions options)
		{
			// Finds the next match in the chosen scope. FindNext's -1 is reported as not found and
			// -2 as having reached the starting point, as the messages below show.
			if (string.IsNullOrEmpty(what))
				return;

			switch (options.FindPlace)
			{
				case FindPlace.Selection:
					// search in current selection
					EditorsPanel searchPanel = this.CurrentEditor;
					// A new search, or one after an end was reported, captures the selection again
					// as the search range; setting searchRestarted on -1 or -2 makes the next call
					// start over.
					if (!this.IsSameSearch(searchPanel, what, options) || this.searchRestarted)
					{
						searchPanel.Editor.CaptureSelectionRange(options);
						this.searchRestarted = false;
					}
					int offset = searchPanel.Editor.FindNext(what, options, false);
					if (offset == -1)
					{
						AdvancedMessageBox.ShowErrorDialog(Localizer.GetString("builder.mainform.Can not find in current selection", new string[] { what }, null), null);
						searchPanel.Editor.SelectFoundRange();
						this.searchRestarted = true;
						return;
					}
					else if (offset == -2)
					{
						AdvancedMessageBox.ShowErrorDialog(Localization2.Translate("builder.mainform.Search reached the starting point"), Localization2.Translate("builder.mainform.Warning"));
						searchPanel.Editor.SelectFoundRange();
						this.searchRestarted = true;
						return;
					}
					break;
				case FindPlace.CurrentDocument:
					// search in current document
					searchPanel = this.CurrentEditor;
					// A new search records its start point. When FindNext gives -1 the start is
					// reset and the search is tried once more, which wraps it around; only a
					// second -1 is reported.
					if (!this.IsSameSearch(searchPanel, what, options))
						searchPanel.Editor.SaveSearchStart();
					offset = searchPanel.Editor.FindNext(what, options, false);
					if (offset == -1)
					{
						searchPanel.Editor.ResetSearchStart(options);
						offset = searchPanel.Editor.FindNext(what, options, false);
					}
					if (offset == -1)
					{
						AdvancedMessageBox.ShowErrorDialog("Can not find \"" + what + "\" in current document!", null);
						return;
					}
					break;
				case FindPlace.OpenDocuments:
					// search in open documents
					bool useAll = false;
					// Editors are walked from editorIndex in the search direction. The first one
					// keeps its position when the search continues, so it resumes after its last
					// match; every later editor is reset to its start. A match selects that
					// editor's tab and stores its index.
					if (!this.IsSameSearch(null, what, options) || this.searchRestarted)
					{
						useAll = true;
						this.CollectOpenEditors(options);
					}
					if (options.SearchUp)
					{
						for (int i = this.editorIndex; i >= 0; i--)
						{
							EditorsPanel pan = this.openEditors[i];
							if (useAll)
								pan.Editor.ResetSearchStart(options);
							if (pan.Editor.FindNext(what, options, false) != -1)
							{
								this.editorIndex = i;
								this.searchRestarted = false;
								SelectEditorTab(pan);
								return;
							}
							useAll = true;
						}
					}
					else
					{
						for (int i = this.editorIndex; i < this.openEditors.Count; i++)
						{
							EditorsPanel pan = this.openEditors[i];
							if (useAll)
								pan.Editor.ResetSearchStart(options);
							if (pan.Editor.FindNext(what, options, false) != -1)
							{
								this.editorIndex = i;
								this.searchRestarted = false;
								SelectEditorTab(pan);
								return;
							}
							useAll = true;
						}
					}
					// With no match anywhere, the first pass sets searchRestarted and calls itself
					// once. That call collects the editors again and resets all of them; if it
					// also fails, searchRestarted is already true, so the not-found message is
					// shown and the recursion stops after two passes.
					if (this.searchRestarted)
					{
						this.searchRestarted = false;
						AdvancedMessageBox.ShowErrorDialog("Can not find \"" + what + "\" in open documents!", ActiveTradeManager.GetProductName());
						return;
					}
					this.searchRestarted = true;
					FindText(what, options);
					break;
			}
		}

		/// <summary>
		/// Selects the editor's tab only when it is not already selected; errors are logged.
		/// </summary>
		private static void SelectEditorTab(EditorsPanel ed)
		{
			try
			{
				AdvancedTabItem tab = Charting.AppContext.Instance.FindTab(ed);
				if (tab != null)
					if (Charting.AppContext.Instance.TabStrip.SelectedTabItem != tab)
						Charting.AppContext.Instance.TabStrip.SelectedTabItem = tab;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Выполнить поиск всех возможных вхождений
		/// </summary>
		public void FindAllText(string what, FindOptions options)
		{
			// Gathers every match in the chosen scope into the results panel, creating that panel
			// when none exists. Each scope resets the search start first, then calls FindNext with
			// true as its last argument until no match is reported; the selection loop also stops
			// on -2, because it needs offset >= 0.
			if (string.IsNullOrEmpty(what))
				return;

			int offset = 0;
			List<FindResult> resultList = new List<FindResult>();
			FindResultsPanel resultPanel = FindResultsPanel;
			if (resultPanel == null)
				resultPanel = (FindResultsPanel)CreatePanel("BUILDERFINDRESULTSPANEL", true, true, "");
			switch (options.FindPlace)
			{
				case FindPlace.Selection:
					EditorsPanel searchPanel = this.CurrentEditor;
					searchPanel.Editor.CaptureSelectionRange(options);
					searchPanel.Editor.ResetSearchStart(options);
					while (offset >= 0)
					{
						offset = searchPanel.Editor.FindNext(what, options, true);
						if (offset >= 0)
							resultList.Add(this.CreateFindResult(searchPanel, offset, what));
					}
					break;
				case FindPlace.CurrentDocument:
					searchPanel = this.CurrentEditor;
					searchPanel.Editor.ResetSearchStart(options);
					while (offset != -1)
					{
						offset = searchPanel.Editor.FindNext(what, options, true);
						if (offset != -1)
							resultList.Add(this.CreateFindResult(searchPanel, offset, what));
					}
					break;
				case FindPlace.OpenDocuments:
					this.CollectOpenEditors(options);
					for (int i = 0; i < this.openEditors.Count; i++)
					{
						// offset is reset for each editor, so the loop runs again after the
						// previous editor ended at -1.
						offset = 0;
						searchPanel = this.openEditors[i];
						searchPanel.Editor.ResetSearchStart(options);
						while (offset != -1)
						{
							offset = searchPanel.Editor.FindNext(what, options, true);
							if (offset != -1)
								resultList.Add(this.CreateFindResult(searchPanel, offset, what));
						}
					}
					break;
			}
			resultPanel.ShowResults(resultList, what);
		}

		/// <summary>
		/// Fills the result from the editor. If reading the column throws, the result keeps what
		/// was already set (offset, panel, text) and is still returned, without a length.
		/// </summary>
		private FindResult CreateFindResult(EditorsPanel panel, int offset, string what)
		{
			FindResult result = new FindResult();
			try
			{
				result.Offset = offset;
				result.Panel = panel;
				result.Text = what;
				result.Column = panel.Editor.GetColumn(offset);
				result.Length = what.Length;
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Выполнить замену
		/// </summary>
		public void ReplaceNext(string what, string to, FindOptions options)
		{
			// An empty search text or a null replacement does nothing; an empty replacement string
			// is allowed.
			if (string.IsNullOrEmpty(what) || to == null)
				return;

			EditorsPanel searchPanel = this.CurrentEditor;
			// When the selection is not a match to replace, it is captured again as the range.
			// Then the next match is found, and -2 shows the wrap message and marks the search as
			// restarted.
			if (!searchPanel.Editor.ReplaceSelection(what, to, options))
				searchPanel.Editor.CaptureSelectionRange(options);
			if (searchPanel.Editor.FindNext(what, options, false) == -2)
			{
				AdvancedMessageBox.ShowErrorDialog("Search reached the starting point", "Warning");
				searchPanel.Editor.SelectFoundRange();
				this.searchRestarted = true;
			}
		}

		/// <summary>
		/// Выполнить массовую замену
		/// </summary>
		public void ReplaceAll(string what, string to, FindOptions options)
		{
			// Same input rule as ReplaceNext. Selection scope passes true as the last argument and
			// the other scopes pass false; open documents collects the editors again and replaces
			// in each.
			if (string.IsNullOrEmpty(what) || to == null)
				return;

			switch (options.FindPlace)
			{
				case FindPlace.Selection:
					this.CurrentEditor.Editor.ReplaceAll(what, to, options, true);
					break;
				case FindPlace.CurrentDocument:
					this.CurrentEditor.Editor.ReplaceAll(what, to, options, false);
					break;
				case FindPlace.OpenDocuments:
					this.CollectOpenEditors(options);
					for (int i = 0; i < this.openEditors.Count; i++)
					{
						EditorsPanel pan = this.openEditors[i];
						pan.Editor.ReplaceAll(what, to, options, false);
					}
					break;
			}
		}

		/// <summary>
		/// Opens or compiles a project file in the given workspace. An editor already showing the
		/// file is activated and true is returned. Otherwise OpenFiles runs in clean mode, which
		/// only checks the file; a rejected file still returns true, with exeFileName empty. False
		/// comes only from a null workspace or an editor with no file path.
		/// </summary>
		public static bool RunProjectFile(string fileName, DockPanel wrk, bool quitMode, string specificFolder, out string exeFileName)
		{
			exeFileName = "";

			if (wrk == null)
				return false;

			System.Collections.ArrayList panels = wrk.PanelList;
			for (int i = 0; i < panels.Count; i++)
			{
				if ((panels[i] is EditorsPanel) && ((EditorsPanel)panels[i]).FilePath == fileName)
				{
					//activate it, if it is already open and return
					((ApplicationPanelBase)panels[i]).ActivatePanel();
					return true;
				}
			}

			string[] modulesToLoad = new string[] { fileName };
			if (!OpenFiles(modulesToLoad, null, CheckType.LoadOpenInBuilderInCleanMode))
				return true;

			// The third argument is true exactly when specificFolder is given; that folder then
			// becomes the module's output directory before exeFileName is read from it.
			EditorsPanel newEditorPanel = new EditorsPanel(Charting.AppContext.Instance, BuilderManager.Instance.Solution, !string.IsNullOrEmpty(specificFolder), fileName);
			newEditorPanel.AllowCompile = false;

			if (!quitMode)
			   wrk.AddPanel(newEditorPanel, true, false);
			if (newEditorPanel.FilePath == null)
				return false;

			if (!string.IsNullOrEmpty(specificFolder))
				newEditorPanel.Editor.SourceModule.OutputDirectory = specificFolder;
			if (newEditorPanel.Editor != null && newEditorPanel.Editor.SourceModule != null)
				exeFileName = newEditorPanel.Editor.SourceModule.ExeFileName;

			// In quit mode the editor is never docked: it compiles, closes and is destroyed. With
			// a specific folder, the module registered under exeFileName is then removed from the
			// session's modules.
			if (quitMode)
			{
				newEditorPanel.OnCompileModuleClick(null, null);
				newEditorPanel.ClosePanel(App.Panels.CloseReason.Default);
				newEditorPanel.destroy();
				newEditorPanel = null;

				if (!string.IsNullOrEmpty(specificFolder))
					UserSession.Current.GetModules().RemoveModule(exeFileName, true);
			}

			return true;
		}

		/// <summary>
		/// Creates the source code module. Compiles and launches it
		/// </summary>
		/// <param name="inf">module task</param>
		/// <param name="code">source text</param>
		/// <param name="wrk">workspace where module is to be launched</param>
		public static void CreateStrategyPanel(IProjectInfo inf, string code, DockPanel wrk,
							   LorbeVik.Cache.Instruments.InstrumentDescription symbol, int period)
		{
			// Without a workspace nothing is created.
			if (wrk == null)
				return;

			EditorsPanel newEditorPanel = new EditorsPanel(Charting.AppContext.Instance, BuilderManager.Instance.Solution, false, inf.FileName);
			newEditorPanel.Symbol = symbol;
			newEditorPanel.Period = period;
			// OnRunStrategyRequested expects the sender to be an array holding the module, the
			// symbol and the period.
			newEditorPanel.RunStrategyRequested += new EventHandler(OnRunStrategyRequested);
			newEditorPanel.Editor.ShowOutline();

			IScriptModule newModule = null;
			// Script-language modules are built as ScriptModule, any other language through the
			// CSharpModule alias. Both aliases name App.Scripting.ScriptModule, so both branches
			// construct the same class.
			if (Languages.LanguageRegistry.IsScriptLanguage(inf.ModuleLanguage))
				newModule = new ScriptModule(inf, BuilderManager.Instance.Solution);
			else
				newModule = new CSharpModule(inf, BuilderManager.Instance.Solution);

			// The steps run in this order: the editor becomes the module's text source before the
			// module joins the solution, the text goes into the editor after the module is bound,
			// and the module is saved before the compile starts. The panel is docked last.
			newModule.TextSource = newEditorPanel.Editor;
			BuilderManager.Instance.Solution.AddModule(newModule);
			newEditorPanel.ProjectModule = newModule;
			newEditorPanel.Editor.DocumentText = code;
			newModule.Save();
			newEditorPanel.OnCompileModuleClick(null, null);
			newEditorPanel.OutputView.Visible = true;
			wrk.AddPanel(newEditorPanel, true, false);
		}

		private static void OnRunStrategyRequested(object obj, EventArgs args)
		{
			// The sender must be an object array of module, instrument and int period; any other
			// shape throws on these casts. The strategy's setup is looked up by the module's name
			// and an instance is created with its Mode preset. It starts only when the properties
			// dialog returns true, and a null strategy skips all of this.
			object[] objs = (object[])obj;
			IScriptModule abStrategy = (IScriptModule)objs[0];

			LorbeVik.Cache.Instruments.InstrumentDescription symbol =
				objs[1] as LorbeVik.Cache.Instruments.InstrumentDescription;
			int period = (int)objs[2];
			string strategyName = abStrategy.Name;
			Modules.ModuleSetup strategySetup = UserSession.Current.GetModules().GetModuleSetup(strategyName, ProjectType.Strategy);
			IAccountPerformItems strategy = IAccountPerformItems.Create(strategySetup.GetTypeName(), strategySetup.GetModuleParams());
			if (strategy != null)
			{
				ArrayList properties = ((PropertyHelper)strategy).Properties;
				PropertyItem mode = PropertyItem.Find(properties, "Mode");
				if (mode != null)
					mode.Value = Localization2.Translate("<strategy_setup_scr_mode>2");
				if (App.Binding.PropertiesForm.ShowModal(new ObjectEditRequest(properties, strategy, EditMode.Setup)))
				{
					UserSession.Current.StartStrategy(strategy, symbol, period, 1);
				}
			}
		}

		internal bool ProcessShortcut(Keys keys)
		{
			// Runs the key through HandleKeyDown as a synthetic event and reports whether any
			// branch marked it handled.
			KeyEventArgs e = new KeyEventArgs(keys);
			HandleKeyDown(null, e);
			return e.Handled;
		}

		internal void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Enter and Escape act on an open find panel without marking the key handled, so the
			// branches below still test it.
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				FindPanel find = FindPanel.Current;
				if (find != null)
				{
					if (e.KeyCode == Keys.Escape)
						find.ClosePanel(App.Panels.CloseReason.Default);
					else if (e.KeyCode == Keys.Enter)
						find.FindNext_Click(this, EventArgs.Empty);
				}
			}
			// Ctrl+N returns at once; the remaining branches exclude one another.
			if (e.KeyData == (Keys.N | Keys.Control))
			{
				// New and open run unless a debug session is active, or when mainForm or the
				// context is missing; the key counts as handled either way.
				if (mainForm == null || Charting.AppContext.Instance == null || !IsRunning)
					CreateNewModule();
				e.Handled = true;
				return;
			}
			if (e.KeyData == (Keys.O | Keys.Control))
			{
				if (mainForm == null || Charting.AppContext.Instance == null || !IsRunning)
					ShowOpenDialog();
				e.Handled = true;
			}
			else if (e.KeyData == (Keys.Control | Keys.Shift | Keys.S))
			{
				if (solution != null)
					solution.SaveChangedModules();
				e.Handled = true;
			}
			//Shift+F5
			else if (e.KeyData == (Keys.F5 | Keys.Shift))
			{
				RunDebugger();
				e.Handled = true;
			}
			//F11
			else if (e.KeyData == Keys.F11)
			{
				StepInto();
				e.Handled = true;
			}
			//F10
			else if (e.KeyData == Keys.F10)
			{
				StepOver();
				e.Handled = true;
			}
			//Shift+F11
			else if (e.KeyData == (Keys.F11 | Keys.Shift))
			{
				StepOut();
				e.Handled = true;
			}
			else if (e.KeyData == Keys.F3)
			{
				// F3 searches again but leaves the key unhandled.
				if (FindPanel.Current != null)
					FindPanel.Current.FindNext_Click(null, null);
			}
			else if (e.KeyData == (Keys.F | Keys.Shift | Keys.Control) || e.KeyData == (Keys.H | Keys.Control))
			{
				// The editor menu's find and replace keys (EditorsPanel's popup menu)
				SetFindReplaceMode(e.KeyData == (Keys.H | Keys.Control));
				e.Handled = true;
			}
			else if (e.KeyData == (Keys.W | Keys.Control))
			{
				Charting.AppContext.Instance.CloseActivePanel(false);
				e.Handled = true;
			}
			else if (e.KeyData == (Keys.B | Keys.Control))
			{
				// Ctrl+B runs the registered action with this id.
				AccountLookup.ActionRegistry.ActionDispatcher.Execute("BUILDER_BACKTESTING_MODE");
				e.Handled = true;
			}
			else if (e.KeyData == (Keys.Tab | Keys.Back | Keys.Control))
			{
				// Keys.Tab is 9 and Keys.Back is 8, so Tab | Back equals Tab and this branch
				// matches Ctrl+Tab. Tabs scroll only when a runner exists and no debug session is
				// active.
				if (runner != null && !IsRunning)
				{
					Charting.AppContext.Instance.TabStrip.ScrollNext();
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Launches the debug process for the module from the active editor
		/// </summary>
		internal void DebugStep()
		{
			// When paused, an edited project is restarted, otherwise execution continues. When not
			// paused, the active project is started if no session runs, or a session with no
			// current step is told to continue. RunModuleAsync is started without being awaited.
			if (ActiveDebugger != null && ActiveDebugger.IsPaused)
			{
				if (ActiveProject.IsChanged)
					RestartDebugging();
				else
					ActiveDebugger.DebuggingStep = DebuggingStep.Continue;
			}
			else
			{
				if (runner != null && ActiveProject != null)
				{
					if (!runner.IsDebugging)
						RunModuleAsync(ActiveProject);
					else
					{
						if (ActiveDebugger.CurrentStep == DebuggingStep.Nil)
							ActiveDebugger.DebuggingStep = DebuggingStep.Continue;
					}
				}
			}
		}

		private void RestartDebugging()
		{
			// Breaks and stops the session, processes pending window messages, then blocks this
			// thread for 500 ms before starting the project again. The new run is not awaited, so
			// this returns before the module has compiled.
			ActiveDebugger.DebuggingStep = DebuggingStep.Break;
			runner.Stop();
			Application.DoEvents();
			Thread.Sleep(500);
			RunModuleAsync(ActiveProject);
		}

		/// <summary>
		/// Stops debug process
		/// </summary>
		public void RunDebugger()
		{
			// Only a live debug session is stopped: the step is set to Break first, then the
			// runner stops. CompileAllAsync and CompileModuleAsync call this before rebuilding a
			// module in use.
			if (ActiveDebugger != null && Runner != null && Runner.IsDebugging)
			{
				ActiveDebugger.DebuggingStep = DebuggingStep.Break;
				runner.Stop();
			}
		}

		/// <summary>
		/// Steps into
		/// </summary>
		internal void StepInto()
		{
			if (ActiveDebugger != null)
			{
				// The step is set to StepInto first. An edited project restarts with NextStep
				// StepInto, so the new run steps in at once, and with no session running the
				// active strategy starts the same way. While a session runs and nothing has
				// changed, only the step is set.
				ActiveDebugger.DebuggingStep = DebuggingStep.StepInto;

				if (ActiveProject.IsChanged)
				{
					ActiveDebugger.NextStep = DebuggingStep.StepInto;
					RestartDebugging();
				}
				else
				{
					if (Runner != null && !Runner.IsDebugging && ActiveStrategy != null)
					{
						ActiveDebugger.NextStep = DebuggingStep.StepInto;
						RunModuleAsync(ActiveStrategy.SourceModule);
					}
				}
			}
		}

		/// <summary>
		/// Steps over
		/// </summary>
		internal void StepOver()
		{
			if (ActiveDebugger != null)
			{
				// The step changes only while paused or when there is no current step. The restart
				// and start paths below run in either case, each with NextStep set to StepOver.
				if (ActiveDebugger.IsPaused ||
					ActiveDebugger.CurrentStep == DebuggingStep.Nil)
				{
					ActiveDebugger.DebuggingStep = DebuggingStep.StepOver;
				}
				if (ActiveProject.IsChanged)
				{
					ActiveDebugger.NextStep = DebuggingStep.StepOver;
					RestartDebugging();
				}
				else
				{
					if (Runner != null && !Runner.IsDebugging && ActiveProject != null)
					{
						ActiveDebugger.NextStep = DebuggingStep.StepOver;
						RunModuleAsync(ActiveProject);
					}
				}
			}
		}

		/// <summary>
		/// Steps out
		/// </summary>
		internal void StepOut()
		{
			// Has an effect only during a debug session.
			if (ActiveDebugger != null && Runner != null && Runner.IsDebugging)
			{
				ActiveDebugger.DebuggingStep = DebuggingStep.StepOut;
			}
		}

		internal void OnActivated()
		{

		}

		private static NamedTable CreateNamedTable(ApplicationPanelBase app)
		{
			// Turns a panel's table into a NamedTable: one row item per stored row, with headers
			// taken from the data item's column keys when there is one and from the table columns'
			// header text otherwise. The trimmed panel header is the name, so a panel "Orders "
			// with 3 rows gives "Orders" and 3 row models.
			List<TableRow> columnStyles = app.PositionStore.Rows;
			ITableItem[] colParams = new ITableItem[columnStyles.Count];
			for (int i = 0; i < columnStyles.Count; i++)
				colParams[i] = columnStyles[i].Item;
			string[] headers;
			if (app.PositionStore.Data != null)
			{
				ITableItem cols = app.PositionStore.Data;
				headers = new string[cols.ColumnCount()];
				for (int i = 0; i < headers.Length; i++)
					headers[i] = cols.GetColumnParams(i).HeaderKey;
			}
			else
			{
				List<QuickTableColumn> cols = app.PositionStore.tableColumns;
				headers = new string[cols.Count];
				for (int i = 0; i < headers.Length; i++)
					headers[i] = cols[i].HeaderText;
			}
			// The scripts read the rows as table models (PanelRowModel over each row item).
			return new NamedTable(app.PanelHeader.Trim(), Array.ConvertAll(colParams, item => (App.Panels.ITableModel)new PanelRowModel(item)), headers);
		}

		System.Collections.Generic.List<NamedTable> ITableSource.GetAllTables()
		{
			// Scans every panel in every workspace the workspace manager knows, not just the main
			// form's docking, and wraps each one that has a position store. An exception ends the
			// scan and is logged, and the tables found so far are returned.
			System.Collections.Generic.List<NamedTable> result = new System.Collections.Generic.List<NamedTable>();

			try
			{
				foreach (DockPanel wrk in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
				{
					for (int i = 0; i < wrk.PanelList.Count; i++)
					{
						ApplicationPanelBase panel = wrk.PanelList[i] as ApplicationPanelBase;
						if (panel != null && panel.PositionStore != null)
							result.Add(CreateNamedTable(panel));
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}

			return result;
		}

		System.Collections.Generic.List<NamedTable> ITableSource.GetTableByName(string name)
		{
			// Same scan, keeping panels whose trimmed header equals name exactly, so several
			// panels with one header all appear.
			System.Collections.Generic.List<NamedTable> result = new System.Collections.Generic.List<NamedTable>();

			try
			{
				foreach (DockPanel wrk in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
				{
					for (int i = 0; i < wrk.PanelList.Count; i++)
					{
						ApplicationPanelBase panel = wrk.PanelList[i] as ApplicationPanelBase;
						if (panel != null && panel.PositionStore != null && panel.PanelHeader.Trim() == name)
							result.Add(CreateNamedTable(panel));
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}

			return result;
		}

		System.Collections.Generic.List<NamedTable> ITableSource.GetTableByType(string type)
		{
			// Same scan, matching each panel's ToString() against type, so the result depends on
			// what each panel's ToString returns.
			System.Collections.Generic.List<NamedTable> result = new System.Collections.Generic.List<NamedTable>();

			try
			{
				foreach (DockPanel wrk in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
				{
					for (int i = 0; i < wrk.PanelList.Count; i++)
					{
						ApplicationPanelBase panel = wrk.PanelList[i] as ApplicationPanelBase;
						if (panel != null && panel.PositionStore != null && panel.ToString() == type)
							result.Add(CreateNamedTable(panel));
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}

			return result;
		}
	}
}
