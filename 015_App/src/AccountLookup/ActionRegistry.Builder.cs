using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Builder;
using BuilderPanels;
using BuildMode = RssManagement.BuildMode;

namespace AccountLookup
{
    /// <summary>
    /// The script builder's commands (the BUILDER_ group of the catalogue and the builder's keys): each runs
    /// what the builder's manager, its active editor or its runner has for it. The mode switches set the
    /// builder's mode and show the mode's panels, made by the builder's manager (BuilderManager.CreatePanel).
    /// A command does nothing while the builder is not started.
    /// </summary>
    public partial class ActionRegistry
    {
        // The panels each mode shows: the explorer and output while editing, the back tester's chart and
        // its result lists while back-testing, the optimizer while optimizing.
        private static readonly string[] EditingPanels = { "BUILDEREXPLORERPANEL", "BUILDEROUTPUTPANEL" };
        private static readonly string[] BacktestingPanels = { "BUILDERBACKTESTERPANEL", "BUILDERPERFORMANCEPANEL", "BUILDERTRADESPANEL", "BUILDERORDERSPANEL", "BUILDERPOSITIONPANEL", "BUILDERLOGPANEL" };
        private static readonly string[] OptimizationPanels = { "BUILDEROPTIMIZERPANEL", "BUILDERBACKTESTERPANEL" };

        partial void RegisterBuilderActions()
        {
            // Files
            RegisterBuilder("BUILDER_NEWMODULE", manager => manager.CreateNewModule());
            RegisterBuilder("BUILDER_OPEN", manager => manager.ShowOpenDialog());
            RegisterEditor("BUILDER_SAVE", editor => editor.SaveDocument());
            RegisterBuilder("BUILDER_SAVEAS", manager =>
            {
                EditorsPanel editor = manager.CurrentEditor;
                if (editor != null && editor.ProjectModule != null)
                    manager.SaveModuleAs(editor.ProjectModule, editor.ProjectModule.FileName);
            });
            RegisterBuilder("BUILDER_SAVEALL", manager => manager.Solution.SaveChangedModules());
            RegisterBuilder("BUILDER_CLOSE", manager => AppContext.Instance?.CloseActivePanel(false));
            RegisterBuilder("BUILDER_CLOSE_ALL_BUT_THIS", manager =>
            {
                EditorsPanel current = manager.CurrentEditor;
                foreach (App.Panels.ApplicationPanelBase panel in manager.GetPanels("BUILDEREDITORSPANEL", false))
                {
                    if (panel != current)
                        panel.ClosePanel(App.Panels.CloseReason.Default);
                }
            });
            RegisterBuilder("BUILDER_COPYPATH", manager =>
            {
                string file = CurrentFile(manager);
                if (!string.IsNullOrEmpty(file))
                    Clipboard.SetText(file);
            });
            RegisterBuilder("BUILDER_OPENFOLDER", manager =>
            {
                string file = CurrentFile(manager);
                if (!string.IsNullOrEmpty(file))
                    System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(file));
            });
            RegisterBuilder("BUILDER_EXPORT", manager => AppContext.Instance?.OptimizerPanel?.Optimizer.ExportResults(null, EventArgs.Empty));
            RegisterBuilder("BUILDER_IMPORT", manager => AppContext.Instance?.OptimizerPanel?.Optimizer.ImportResults(null, EventArgs.Empty));
            RegisterBuilder("BUILDER_CONSOLE", manager =>
            {
                Performance.IAccountPerformItems strategy = AppContext.Instance?.ActiveItem?.TestedStrategy as Performance.IAccountPerformItems;
                if (strategy != null)
                    ProjectWizard.ScriptConsoleVersionForm.OpenForOwner(mainForm, strategy);
            });
            RegisterEditor("BUILDER_PRINT", editor => editor.PrintDocument());
            Register("BUILDER_EXIT", (object parameter) => mainForm.Close());
            RegisterBuilder("BUILDER_SHOW_MAIN_SCRIPT_PROPERTIES", manager => ShowScriptProperties(PropertyGroup.General));
            RegisterBuilder("BUILDER_SHOW_INPUT_PROPERTIES", manager => ShowScriptProperties(PropertyGroup.Input));

            // Editing
            RegisterEditor("BUILDER_UNDO", editor => editor.UndoEdit());
            RegisterEditor("BUILDER_REDO", editor => editor.RedoEdit());
            RegisterEditor("BUILDER_COPY", editor => editor.CopyText());
            RegisterEditor("BUILDER_CUT", editor => editor.CutText());
            RegisterEditor("BUILDER_PASTE", editor => editor.PasteText());
            RegisterEditor("BUILDER_DELETE", editor => editor.DeleteText());
            RegisterEditor("BUILDER_SELECT_ALL", editor => editor.SelectAllText());
            RegisterEditor("BUILDER_COMMENT", editor => editor.ShowSearchPanel());
            RegisterEditor("BUILDER_UNCOMMENT", editor => editor.HideSearchPanel());
            RegisterBuilder("BUILDER_FIND", manager => manager.SetFindReplaceMode(false));
            RegisterBuilder("BUILDER_REPLACE", manager => manager.SetFindReplaceMode(true));

            // Build, run and debug
            Register("BUILDER_COMPILE", (object parameter) => BuilderManager.Instance?.CurrentEditor?.Editor?.PrepareModuleAsync() ?? Task.CompletedTask);
            Register("BUILDER_COMPILE_ALL", (object parameter) => BuilderManager.Instance?.CompileAllAsync(true) ?? Task.CompletedTask);
            RegisterBuilder("BUILDER_RUN", manager => Run(manager, null));
            RegisterBuilder("BUILDER_STOP", manager => manager.RunDebugger());
            RegisterBuilder("BUILDER_TOGGLE_BREAKPOINT", manager => manager.CurrentEditor?.ToggleBreakpoint());
            RegisterEditor("BUILDER_CLEAR_BREAKPOINT", editor => editor.ClearBreakPoints());
            RegisterBuilder("BUILDER_STEPINTO", manager => manager.StepInto());
            RegisterBuilder("BUILDER_STEPOVER", manager => manager.StepOver());
            RegisterBuilder("BUILDER_STEPOUT", manager => manager.StepOut());

            // The run kinds (the toolbar's run combo: release or debug build, quick or visual back test,
            // optimization or walk-forward) and the run of each (the run menu's items carry the kind).
            RegisterBuilder("BUILDER_EDITING_RELEASE", manager => SetDebug(manager, false));
            RegisterBuilder("BUILDER_EDITING_DEBUG", manager => SetDebug(manager, true));
            RegisterBuilder("BUILDER_EDITING_DEBUG_COMBOBOX", manager => SetDebug(manager, true));
            RegisterBuilder("BUILDER_BACKTESTING_QUICKBACKTESTING", manager => SetVisual(false));
            RegisterBuilder("BUILDER_BACKTESTING_QUICKBACKTESTING_COMBOBOX", manager => SetVisual(false));
            RegisterBuilder("BUILDER_BACKTESTING_VISUALIZEBACKTESTING", manager => SetVisual(true));
            RegisterBuilder("BUILDER_OPTIMIZATION_OPTIMIZATION", manager => SetWalkForward(false));
            RegisterBuilder("BUILDER_OPTIMIZATION_OPTIMIZATION_COMBOBOX", manager => SetWalkForward(false));
            RegisterBuilder("BUILDER_OPTIMIZATION_WALKFORWARD", manager => SetWalkForward(true));
            RegisterBuilder("BUILDER_RUN_DEBUG", manager => Run(manager, "debug"));
            RegisterBuilder("BUILDER_RUN_RELEASE", manager => Run(manager, "release"));
            RegisterBuilder("BUILDER_RUN_QUICK_BACKTESTING", manager => Run(manager, "backtesting"));
            RegisterBuilder("BUILDER_RUN_VISUALIZE_BACKTESTING", manager => Run(manager, "visualize"));
            RegisterBuilder("BUILDER_RUN_OPTIMIZATION", manager => Run(manager, "optimization"));
            RegisterBuilder("BUILDER_RUN_WALKFORWARD", manager => Run(manager, "walkforward"));

            // The builder's modes
            RegisterBuilder("BUILDER_EDITING_MODE", manager => SwitchMode(manager, BuildMode.Editing, EditingPanels));
            RegisterBuilder("BUILDER_BACKTESTING_MODE", manager => SwitchMode(manager, BuildMode.Backtesting, BacktestingPanels));
            RegisterBuilder("BUILDER_OPTIMIZATION_MODE", manager => SwitchMode(manager, BuildMode.Optimization, OptimizationPanels));
            Register("BUILDER_SHOW_TOOLBAR", (object parameter) =>
            {
                Screens.MainForm main = mainForm as Screens.MainForm;
                if (main != null)
                    main.ToolbarVisible = !main.ToolbarVisible;
            });
        }

        private void RegisterBuilder(string id, Action<BuilderManager> action)
        {
            Register(id, (object parameter) =>
            {
                BuilderManager manager = BuilderManager.Instance;
                if (manager != null)
                    action(manager);
            });
        }

        private void RegisterEditor(string id, Action<EditorPanel> action)
        {
            RegisterBuilder(id, manager =>
            {
                EditorPanel editor = manager.CurrentEditor?.Editor;
                if (editor != null)
                    action(editor);
            });
        }

        private static string CurrentFile(BuilderManager manager)
        {
            return (manager.CurrentEditor?.ProjectModule as App.Scripting.ProjectModule)?.FileName;
        }

        /// <summary>
        /// The active script's settings of one group (its general settings, its inputs) in the settings dialog;
        /// the accepted values go back to the script.
        /// </summary>
        private static void ShowScriptProperties(PropertyGroup group)
        {
            BackTestSettings item = AppContext.Instance?.ActiveItem;
            System.Collections.ArrayList properties = item?.GetPropertiesByType(group);
            if (properties != null && App.Binding.PropertiesForm.ShowModal(new AccountSelection.ObjectEditRequest(properties, item, AccountSelection.EditMode.Setup)))
                item.callBack(properties);
        }

        private static void SwitchMode(BuilderManager manager, BuildMode mode, string[] panels)
        {
            if (AppContext.Instance == null)
                return;
            AppContext.Instance.BuildMode = mode;
            foreach (string name in panels)
            {
                if (manager.GetPanels(name, false).Count == 0)
                    manager.CreatePanel(name, true, true);
            }
        }

        private static void SetDebug(BuilderManager manager, bool debug)
        {
            if (manager.Runner != null)
                manager.Runner.DebugEnabled = debug;
        }

        private static void SetVisual(bool visual)
        {
            if (AppContext.Instance != null)
                AppContext.Instance.VisualizeBacktesting = visual;
        }

        private static void SetWalkForward(bool walkForward)
        {
            ObbemexOptimizerPanel optimizer = AppContext.Instance?.OptimizerPanel;
            if (optimizer != null)
                optimizer.Optimizer.ViewMode = walkForward ? FilePerformanceType.WalkForward : FilePerformanceType.Optimization;
        }

        /// <summary>
        /// Runs the active script as the editor's Run does, in the kind the command names: a release or debug
        /// build, a quick or visual back test (back-testing mode), an optimization or a walk-forward run
        /// (optimization mode); no kind keeps the current one.
        /// </summary>
        private static void Run(BuilderManager manager, string kind)
        {
            switch (kind)
            {
                case "debug":
                case "release":
                    SetDebug(manager, kind == "debug");
                    break;
                case "backtesting":
                case "visualize":
                    SetVisual(kind == "visualize");
                    SwitchMode(manager, BuildMode.Backtesting, BacktestingPanels);
                    break;
                case "optimization":
                case "walkforward":
                    SwitchMode(manager, BuildMode.Optimization, OptimizationPanels);
                    SetWalkForward(kind == "walkforward");
                    break;
            }
            manager.DebugStep();
        }
    }
}
