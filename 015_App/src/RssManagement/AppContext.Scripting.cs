using System.Collections.Generic;
using App.Panels;
using BuilderPanels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using CloseReason = App.Panels.CloseReason;
using DockPanel = TalnoNor.Workspaces.Workspace;
using RssManagement;

namespace Charting
{
	/// <summary>
	/// The script IDE's state as its panels reach it through the application context: the IDE's mode, the
	/// panels and editors it shows (in the main window's workspaces, where the IDE is hosted) and the run
	/// state of the builder's script runner.
	/// </summary>
	public partial class AppContext
	{
		private BuildMode buildMode = BuildMode.Default;
		private bool autoSwitchMode = true;
		private Builder.BackTestSettings activeItem;
		private EditorsPanel activeEditor;
		private readonly List<EditorsPanel> editors = new List<EditorsPanel>();
		private readonly Dictionary<string, bool> explorerExpandedFolders = new Dictionary<string, bool>();
		private bool breakPointsEnabled = true;

		#region the IDE's mode

		/// <summary>
		/// The IDE's mode (editing, back-testing, optimization ...).
		/// </summary>
		public BuildMode BuildMode
		{
			get { return buildMode; }
			set { buildMode = value; }
		}

		/// <summary>
		/// Opening a file switches the IDE back to the default mode unless this is off (a multi-file open
		/// turns it off while it runs).
		/// </summary>
		public bool AutoSwitchMode
		{
			get { return autoSwitchMode; }
			set { autoSwitchMode = value; }
		}

		/// <summary>
		/// A back test is visual (its chart and result lists follow each replayed quote) unless a quick one is
		/// chosen (the results come at its end).
		/// </summary>
		public bool VisualizeBacktesting { get; set; } = true;

		/// <summary>
		/// The kind of result the IDE's mode produces: a Pro back-test in the Pro mode, else a grid search.
		/// </summary>
		public FilePerformanceType PerformanceType
		{
			get { return BuildMode == BuildMode.Pro ? FilePerformanceType.Pro : FilePerformanceType.Optimization; }
		}

		/// <summary>
		/// Set when a script item's settings changed what its chart shows (symbol, range, time frame).
		/// </summary>
		public bool NeedsRefresh { get; set; }

		/// <summary>
		/// Set when the IDE's layout or settings changed and are to be saved.
		/// </summary>
		public bool IsDirty { get; set; }

		/// <summary>
		/// An optimization is running: its settings tables are read-only meanwhile.
		/// </summary>
		public bool IsOptimizing
		{
			get { return Builder.BuilderManager.IsRunning && BuildMode == BuildMode.Optimization; }
		}

		/// <summary>
		/// Scripts are built with the debugger's calls (the runner's debugging is on).
		/// </summary>
		public bool IsDebugMode()
		{
			Builder.BuilderManager manager = Builder.BuilderManager.Instance;
			return manager != null && manager.Runner != null && manager.Runner.DebugEnabled;
		}

		public bool IsLoaded
		{
			get { return MainWindow != null && MainWindow.IsInitialized; }
		}

		public bool IsClosing
		{
			get { return MainWindow != null && MainWindow.ClosingInProgress; }
		}

		#endregion

		#region the active script item

		/// <summary>
		/// The script item (its editor and back-test settings) the IDE works on: the one last set, else
		/// the active editor's.
		/// </summary>
		internal Builder.BackTestSettings ActiveItem
		{
			get
			{
				if (activeItem != null)
					return activeItem;
				EditorsPanel editor = ActiveEditorsPanel;
				return editor != null ? editor.ScriptModule : null;
			}
		}

		internal void SetActiveItem(Builder.BackTestSettings item)
		{
			activeItem = item;
		}

		#endregion

		#region panels and editors

		/// <summary>
		/// The workspace the IDE's panels are docked in (the main window's active one); the editors go
		/// to the same one.
		/// </summary>
		public DockPanel MainDockPanel
		{
			get { return MainWindow != null && MainWindow.Docking != null ? MainWindow.Docking.ActiveWorkspace : null; }
		}

		/// <summary>
		/// The tab strip of the workspaces: a file is opened into the workspace a tab shows.
		/// </summary>
		public AdvancedTabStrip TabStrip
		{
			get { return MainWindow != null ? MainWindow.WorkspaceTabs : null; }
		}

		/// <summary>
		/// The panels of the given type (the name a panel's ToString gives) in the active workspace, or in
		/// every workspace; a panel shared by several is listed once.
		/// </summary>
		public List<ApplicationPanelBase> GetPanels(string name, bool searchAllWorkspaces)
		{
			List<ApplicationPanelBase> result = new List<ApplicationPanelBase>();
			if (MainWindow == null || MainWindow.Docking == null)
				return result;
			List<DockPanel> places = searchAllWorkspaces ? MainWindow.Docking.Workspaces : new List<DockPanel> { MainWindow.Docking.ActiveWorkspace };
			foreach (DockPanel ws in places)
			{
				if (ws == null)
					continue;
				foreach (ApplicationPanelBase p in ws.Panels)
				{
					if (p != null && p.ToString() == name && !result.Contains(p))
						result.Add(p);
				}
			}
			return result;
		}

		private ApplicationPanelBase FirstPanel(string name)
		{
			List<ApplicationPanelBase> panels = GetPanels(name, true);
			return panels.Count > 0 ? panels[0] : null;
		}

		public ObbemexOptimizerPanel OptimizerPanel
		{
			get { return FirstPanel("BUILDEROPTIMIZERPANEL") as ObbemexOptimizerPanel; }
		}

		/// <summary>
		/// The back-tester's chart (one chart panel serves the back-test and the optimizer's applied result).
		/// </summary>
		internal BuilderBackTesterPanel BackTesterPanel
		{
			get { return FirstPanel("BUILDERBACKTESTERPANEL") as BuilderBackTesterPanel; }
		}

		/// <summary>
		/// Set while the back-tester's chart is not to jump to the trades picked in the trade lists.
		/// </summary>
		public bool stopFormatChart { get; set; }

		/// <summary>
		/// The current document: the editor last made the active panel of a workspace (it stays so while the find
		/// panel or a result list is active), while the editors' workspace holds it.
		/// </summary>
		public EditorsPanel ActiveEditorsPanel
		{
			get { return MainDockPanel != null && MainDockPanel.PanelList.Contains(activeEditor) ? activeEditor : null; }
			set { activeEditor = value; }
		}

		public EditorPanel Editor
		{
			get { return ActiveEditorsPanel != null ? ActiveEditorsPanel.Editor : null; }
		}

		/// <summary>
		/// An editor whose module is set registers here once the IDE is up; the IDE closes its editors
		/// through this list.
		/// </summary>
		public void RegisterPanel(EditorsPanel editor)
		{
			if (editor != null && !editors.Contains(editor))
				editors.Add(editor);
			// The editor's script gets its back-test and optimization settings (the item hands itself to the editor).
			if (editor != null && editor.ScriptModule == null)
				new Builder.BackTestSettings(editor);
		}

		/// <summary>
		/// The tab of the workspace that holds the editor.
		/// </summary>
		public AdvancedTabItem FindTab(EditorsPanel editor)
		{
			if (editor == null || MainWindow == null || MainWindow.Docking == null)
				return null;
			foreach (DockPanel ws in MainWindow.Docking.Workspaces)
			{
				if (ws.PanelList.Contains(editor))
					return MainWindow.Docking.FindTabItem(ws);
			}
			return null;
		}

		/// <summary>
		/// Closes the active editor; its changed module is saved first unless discardChanges.
		/// </summary>
		public void CloseActivePanel(bool discardChanges)
		{
			CloseEditor(ActiveEditorsPanel, discardChanges);
		}

		/// <summary>
		/// Closes every editor of the IDE; changed modules are saved first unless discardChanges.
		/// </summary>
		public void CloseAllDocuments(bool discardChanges)
		{
			List<EditorsPanel> open = new List<EditorsPanel>(editors);
			if (MainDockPanel != null)
			{
				foreach (ApplicationPanelBase p in MainDockPanel.Panels)
				{
					EditorsPanel editor = p as EditorsPanel;
					if (editor != null && !open.Contains(editor))
						open.Add(editor);
				}
			}
			foreach (EditorsPanel editor in open)
				CloseEditor(editor, discardChanges);
		}

		private void CloseEditor(EditorsPanel editor, bool discardChanges)
		{
			if (editor == null)
				return;
			if (!discardChanges && editor.ProjectModule != null && editor.ProjectModule.IsChanged)
				editor.ProjectModule.Save();
			editors.Remove(editor);
			editor.ClosePanel(CloseReason.Default);
		}

		/// <summary>
		/// Adds the expression to the watch panel.
		/// </summary>
		public void AddWatch(string expression)
		{
			Builder.BuilderManager manager = Builder.BuilderManager.Instance;
			if (manager != null && manager.WatchPanel != null)
				manager.WatchPanel.AddWatch(expression);
		}

		/// <summary>
		/// The IDE's status (compile and debug messages) in the main window's status line.
		/// </summary>
		public void SetStatusText(string text)
		{
			if (MainWindow != null)
				MainWindow.SetStatusText(text);
		}

		/// <summary>
		/// The compile progress text: the main window has one status line, so it is shown there too.
		/// </summary>
		public void SetProgressText(string text)
		{
			if (MainWindow != null)
				MainWindow.SetStatusText(text);
		}

		/// <summary>
		/// The explorer tree's expanded folders (by full path), kept while the program runs.
		/// </summary>
		public Dictionary<string, bool> ExplorerExpandedFolders
		{
			get { return explorerExpandedFolders; }
		}

		/// <summary>
		/// The IDE-wide breakpoint switch: while it is off, a breakpoint set in an editor starts disabled. It is on
		/// unless switched off (nothing in the program switches it off yet).
		/// </summary>
		public bool AreBreakPointsEnabled()
		{
			return breakPointsEnabled;
		}

		/// <summary>
		/// The file extensions of the script languages the IDE opens.
		/// </summary>
		public static List<string> SupportedExtensions
		{
			get { return LanguageConfig.LanguageRegistry.Instance.AllExtensions; }
		}

		/// <summary>
		/// The builder's results panel: the back test's performance summary (the builder's performance panel), which
		/// reloads when the tested item's chart settings change.
		/// </summary>
		internal PerformancePanel ResultsPanel
		{
			get { return FirstPanel("BUILDERPERFORMANCEPANEL") as PerformancePanel; }
		}

		/// <summary>
		/// Runs a module the builder has compiled: the session's module store loads it by its name and kind and it
		/// runs on the back tester's chart, as the runner's current module.
		/// </summary>
		internal void RunModule(App.Scripting.ProjectModule module)
		{
			// A strategy is back-tested with the active item's settings; the back tester's chart shows the result.
			if (module != null && module.ModuleType == Runtime.Shared.ProjectType.Strategy)
			{
				Builder.BackTestSettings item = ActiveItem;
				BuilderBackTesterPanel chart = BackTesterPanel;
				// An optimization runs with the optimizer panel's settings: the panel shows the item (its inputs' ranges,
				// limits and targets) and its tables are put into the item before the run.
				BuilderPanels.OptimizerPanel optimizer = OptimizerPanel?.Optimizer;
				if (item != null && optimizer != null && BuildMode == BuildMode.Optimization)
				{
					if (optimizer.ScriptItem != item)
						optimizer.ScriptItem = item;
					optimizer.SaveSettingsToScript();
				}
				if (Builder.BuilderManager.Instance?.Runner?.RunTest(item, module) != true)
					return;
				// As an applied optimization result: the item's chart, then the result in each result panel (the
				// chart's trades, the performance report, the trades, orders and positions lists).
				if (chart != null)
				{
					chart.SetTestItem(item, true);
					Builder.BuilderManager.Instance.UpdateChartForItem(item, true);
				}
				for (int i = 0; MainDockPanel != null && i < MainDockPanel.Panels.Count; i++)
				{
					if (MainDockPanel.Panels[i] is IPanel)
						((IPanel)MainDockPanel.Panels[i]).CurrentPerformItems = item.PerformItems;
				}
				return;
			}
			TradeHistory.IndicatorManager store = global::Charting.UserSession.Current?.Manager?.ModuleStore;
			if (module == null || store == null)
				return;
			Indicators.ScriptIndicator indicator = store.LoadByName(module.Name, module.ModuleType);
			if (indicator == null)
				return;
			Optimization.ScriptRunner runner = Builder.BuilderManager.Instance?.Runner;
			if (runner != null)
				runner.CurrentModule = indicator;
			BuilderBackTesterPanel tester = BackTesterPanel;
			if (tester != null)
				tester.AddIndicatorToTester(indicator);
		}

		/// <summary>
		/// The file dialogs the builder's panels import and export with (the optimizer's results file dialog); none
		/// when the program runs without a user to answer them (no desktop: the start's quiet mode).
		/// </summary>
		public object FileDialogs
		{
			get { return System.Environment.UserInteractive ? typeof(ResultsFileDialog) : null; }
		}

		#endregion
	}
}
