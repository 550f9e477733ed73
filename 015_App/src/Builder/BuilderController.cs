/*
 * Coordinates the script builder's editors, module solution, compiler, debugger host and tool
 * panels through one static controller instance. CreateInstance prepares the application context,
 * captures the main form, constructs the controller and then runs Initialize, which creates the
 * settings, the module solution and the async host and wires their callbacks; until then, and
 * after Dispose clears the host, the static accessors return false or null. Files reach editors
 * through OpenFiles, which checks each extension and then opens the file in this process, hands it
 * to another instance, only creates an editor, or only validates it. Compile and debugger commands
 * keep each module's debug mode in line with the application state, and the find and replace
 * methods keep the previous search in fields so that repeated calls continue the search.
 */
using AppSettings;
using AppSettings2;
using BuilderPanels;
using BuilderTools;
using Calendar;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Contracts;
using CoreTypes;
using HotKeys;
using Localization;
using NetTrader;
using OrderEntry;
using Orders2;
using Panels;
using Projects;
using QuickTables;
using RssManagement;
using Runtime.Script;
using Runtime.Shared;
using ScriptBuilder;
using ScriptLanguages;
using Scripting;
using StrategySettings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using LorbeVik.DebugServer;
using Ui2;
using WidgetKit;

namespace Builder;

public partial class BuilderController : ISettingsHolder, IDisposable, IThemeable, IQuickTableProvider
{
    /// <summary>
    /// Returns the shared application state, not a form. Callers such as SetStatus and
    /// RefreshChartForScript check the result for null.
    /// </summary>
    internal AppState GetMainWindow() {
        return AppState.Current;
    }

    /// <summary>
    /// The ContextInitializer is created only for the effect of its constructor; its reference is
    /// not kept. Instance is assigned before Initialize runs, so BuilderController.Instance is
    /// already non-null while Initialize executes. ActiveWorkspace and GetAllPanels read the static
    /// mainForm captured here, so they depend on this call having run first.
    /// </summary>
    public static void CreateInstance() {
        new ContextInitializer();
        AppContext2.AppContext.GetInstance().EnsureInitialized();
        mainForm = MainForm.Instance;
        Instance = new BuilderController();
        Instance.Initialize();
    }
    
    /// <summary>
    /// Reads through the static mainForm, so it fails if CreateInstance has not run yet.
    /// </summary>
    internal Workspace ActiveWorkspace => mainForm.Workspaces.ActiveWorkspace;

    /// <summary>
    /// Null until CreateInstance. The setter is private, so CreateInstance is the only place in
    /// this class that assigns it.
    /// </summary>
    public static BuilderController Instance {
        get {
            return instance;
        }
        private set {
            instance = value;
        }
    }

    /// <summary>
    /// Reports false both before Initialize creates the host and after Dispose sets it to null, so
    /// callers need no null checks of their own.
    /// </summary>
    public static bool IsRunning {
        get {
            if (Instance == null || Instance.asyncState == null) {
                return false;
            }
			return Instance.asyncState.IsRunning;
        }
    }

    /// <summary>
    /// Switches on both debug and trace on the host at once. Nothing in this class switches them
    /// off again. Does nothing when there is no instance or host.
    /// </summary>
    public static void EnableDebugFlags() {
        if (Instance == null || Instance.asyncState == null) {
            return;
        }
		Instance.asyncState.DebugEnabled = true;
		Instance.asyncState.TraceEnabled = true;
    }

    /// <summary>
    /// A static entry point for code that holds no controller reference. StopDebugging adds its own
    /// check that the host is actually running.
    /// </summary>
    public static void StopActiveDebugging() {
        if (Instance == null || Instance.asyncState == null) {
            return;
        }
		Instance.StopDebugging();
    }

    /// <summary>
    /// Null when there is no instance or host. Otherwise it returns the host's progress object as
    /// it stands.
    /// </summary>
    public static BackTestingProgressInfo BackTestProgress {
        get {
            if (Instance == null || Instance.asyncState == null) {
                return null;
            }
			return Instance.asyncState.Progress;
        }
    }

    internal void SetState(bool state){}

    /// <summary>
    /// Seeds only the find state. The value -1 means that no selection is remembered yet.
    /// FindPlace.None makes the first IsSameSearch call with any real place report a new search.
    /// Settings, solution and host stay null until Initialize.
    /// </summary>
    internal BuilderController(){
		lastFindPlace = FindPlace.None;
		lastSelectionStart = -1;
		lastSelectionEnd = -1;
		findPanels = new List<ChartPanel>();
    }

    private string ProductName {
        get {
            return ProductInfo.GetProductName();
        }
    }

    /// <summary>
    /// The order matters. The host must exist before RefreshBacktesterPanels runs, because that
    /// method calls Host.RefreshState on asyncState. The solution must exist before any editor or
    /// explorer panel is created, since CreatePanel passes it to them.
    /// </summary>
    private void Initialize(){
        settings = new BuilderSettings();
        solution = new ModuleSolution(settings, new CompilerHost(null), true);
        // Routes module status text to the status bar through OnModuleStatus. Solution messages go
        // to every output panel through OnSolutionMessage.
        solution.AddStatusHandler(new ModuleStatusHandler(OnModuleStatus));
        solution.AddMessageHandler(new SolutionMessageHandler(OnSolutionMessage));
        asyncState = new AsyncState(this);
        // Host events are forwarded through HandleStrategyEvent and HandleIndicatorEvent. Dispose
        // removes these subscriptions with new delegates over the same methods; these compare
        // equal, so the removal matches.
        asyncState.StrategyEvent += new Action<StrategyScript>(HandleStrategyEvent);
        asyncState.IndicatorEvent += new Action<InputVariableHelper>(HandleIndicatorEvent);
        // Called only for its effect. The returned resolver is not stored here; ForwardKeyToPanel
        // fetches it again when needed.
        HotKeyResolver.GetInstance();
        RefreshBacktesterPanels();
        Localize();
        QuickTableRegistry.Register(this);
        // Dispose removes this handler again with a new delegate over ShowScriptWarning. Delegate
        // equality compares target and method, so the removal matches.
        ScriptNotifications.AddWarningHandler(new ScriptNotifications.WarningHandler(ShowScriptWarning));
        ScriptNotifications.StrategyStarted = StrategyPanelHelper.OnStrategyStarted;
    }

    /// <summary>
    /// Forwards to the strategyEventHandler field only when one is set. With no handler attached,
    /// the event is dropped.
    /// </summary>
    public void HandleStrategyEvent(StrategyScript strategy){
        if (strategyEventHandler != null) {
            strategyEventHandler(strategy);
        }
    }

    /// <summary>
    /// Same forwarding rule as for strategies: with no indicatorEventHandler set, the indicator
    /// event is dropped.
    /// </summary>
    public void HandleIndicatorEvent(InputVariableHelper indicator){
        if (indicatorEventHandler != null) {
            indicatorEventHandler(indicator);
        }
    }

    private void ShowScriptWarning(string name, string message){
        BuilderDialogs.ShowWarning(name, message);
    }

    private AppContext2.AppContext Context {
        get {
            return AppContext2.AppContext.GetInstance();
        }
    }

    public string ApplicationTitle {
        get {
            return ProductInfo.GetProductName();
        }
    }

    /// <summary>
    /// First refreshes the host, then asks each backtest panel in the current workspace to reload
    /// its settings. A panel registered under that name that is not a BacktestPanel is skipped.
    /// </summary>
    public void RefreshBacktesterPanels(){
        Host.RefreshState();
        foreach (ApplicationPanel panel in GetPanelsByName("BUILDERBACKTESTERPANEL", false)) {
            BacktestPanel backtestPanel = panel as BacktestPanel;
            if (backtestPanel != null) {
                backtestPanel.RefreshSettings();
            }
        }
    }

    /// <summary>
    /// Clears the static notification hooks first, so that no more warnings or strategy-start
    /// callbacks reach this instance. Next it tells the debugger to stop, and only then detaches
    /// from and disposes the host. The Debugger property reads through asyncState, so the stop must
    /// come before asyncState is set to null.
    /// </summary>
    public void Dispose(){
        ScriptNotifications.StrategyStarted = null;
        ScriptNotifications.RemoveWarningHandler(new ScriptNotifications.WarningHandler(ShowScriptWarning));
        if (Debugger != null) {
            Debugger.DebuggingStep = DebuggingProgressStep.Stop;
        }
        if (asyncState != null) {
            asyncState.StrategyEvent -= new Action<StrategyScript>(HandleStrategyEvent);
            asyncState.IndicatorEvent -= new Action<InputVariableHelper>(HandleIndicatorEvent);
            // After the host is set to null, IsRunning, BackTestProgress and Debugger report false
            // or null, not an object that has been disposed.
            asyncState.Dispose();
            asyncState = null;
        }
    }

    /// <summary>
    /// A key that some earlier handler already marked as handled is ignored. Otherwise the key is
    /// turned into a command string by the hotkey resolver and passed on only when the active panel
    /// is a backtest panel. Any other panel type gets nothing.
    /// </summary>
    protected void ForwardKeyToPanel(KeyEventArgs e){
        if (!e.Handled) {
            string command = HotKeyResolver.GetInstance().GetCommand(e);
            ApplicationPanel panel = ActiveWorkspace.ActivePanel;
            if (panel != null && panel is BacktestPanel) {
                panel.ProcessKey(command);
            }
        }
    }

    /// <summary>
    /// Builds a new one-element list on each call, so callers may change it without touching shared
    /// state.
    /// </summary>
    internal List<string> GetBuilderTags() {
        return new List<string>(new[] {
                "Builder"
            });
    }

    internal BuilderSettings Project {
        get {
            return settings;
        }
    }

    public ArrayList Properties {
        get {
            return settings.Properties;
        }
    }

    /// <summary>
    /// The time zone is applied before the remaining properties are handed to the settings object.
    /// When the list has no "CurrentTimeZone" entry, the current zone id is passed as the fallback
    /// value. The settings step is skipped before Initialize, when settings is still null.
    /// </summary>
    public void callBack(ArrayList properties){
        AppContext2.AppContext.GetInstance().GetDateTimeManager().SetTimeZoneId((string)DynProperty.GetValue(properties, "CurrentTimeZone", Context.GetDateTimeManager().GetTimeZoneId()));
        if (settings != null) {
            settings.callBack(properties);
        }
    }

    public void Localize() { }

    internal void ReloadLocalization(){
        Localize();
    }

    internal ModuleSolution Solution {
        get {
            return solution;
        }
    }

    /// <summary>
    /// Null when no editor is active. Otherwise it is the module attached to the active item's
    /// editor.
    /// </summary>
    internal ProjectModule ActiveModule {
        get {
            if (ActiveEditor == null) {
                return null;
            }
			return ActiveEditor.Module;
        }
    }

    /// <summary>
    /// Nothing happens unless the dialog closes with OK. StartEvoCode runs before the module is
    /// created from the dialog, which is passed in as the module information. The using block
    /// disposes the form afterwards.
    /// </summary>
    internal void ShowNewModuleDialog(){
        using (NewModuleForm form = new()) {
            if (form.ShowDialog() == DialogResult.OK) {
                MainForm.Instance.StartEvoCode(null, null);
                CreateModuleFromInfo(form);
            }
        }
    }

    /// <summary>
    /// A failed insert still opens an editor, with an empty file name and no module; its debug mode
    /// is then left unset.
    /// </summary>
    internal ChartPanel CreateModuleFromInfo(IProjectModule information){
        // The ternary covers the null result that solution.Insert can return.
        ProjectModule module = solution.Insert(information);
        ChartPanel panel = CreateEditorPanel(module != null ? module.FileName : "");
        // Cast with as: a module that is a ProjectModule but not a ScriptModule leaves
        // panel.Module null, so the debug-mode step below is skipped as well.
        panel.Module = module as ScriptModule;
        if (AppState.Current != null && panel.Module != null) {
            ((ProjectModule)panel.Module).DebugMode = AppState.Current.GetDebugMode();
        }
        // Switches to Editing mode only when there is an active item and that item reports that it
        // is not active.
        if (AppState.Current != null && AppState.Current.ActiveItem != null && !AppState.Current.ActiveItem.IsActive) {
            AppState.Current.Mode = LogMode.Editing;
        }
        return panel;
    }

    /// <summary>
    /// WinForms filter format: label and pattern pairs joined by '|'. "All files" comes first, so
    /// it is selected by default, because FilterIndex starts at 1.
    /// </summary>
    internal string ModuleFileFilter {
        get {
            StringBuilder filter = new StringBuilder("All files (*.*)|*.*");
            filter.Append("|C# source files(*.cs)|*.cs");
            filter.Append("|Compiled files(*.dll)|*.dll");
            return filter.ToString();
        }
    }

    internal bool ShowOpenDialog(){
        string fileName = "";
        string[] fileNames = null;
        // Short-circuit: OpenFiles runs only if the dialog was accepted. Passing the editor tab
        // strip makes the 15-tab limit apply. The empty fileName makes the dialog start in the
        // last used folder.
        return ShowOpenMultiDialog(ref fileName, ModuleFileFilter, out fileNames) && OpenFiles(fileNames, AppState.Current.EditorTabs, FileOpenMode.Open);
    }

    /// <summary>
    /// Opens a file in this process. A .prj path is redirected to a sibling .script file, or
    /// failing that an .els file; for example "C:\s\Alpha.prj" tries "C:\s\Alpha.script" and then
    /// "C:\s\Alpha.els". When neither exists, the .prj path itself is opened. The extension test is
    /// case-sensitive, so ".PRJ" is not redirected.
    /// </summary>
    internal void OpenFile(string fileName){
        try {
            ChartPanel panel;
            if (Path.GetExtension(fileName) == ".prj") {
                string scriptFile = fileName.Replace(".prj", ".script");
                if (!File.Exists(scriptFile)) {
                    scriptFile = fileName.Replace(".prj", ".els");
                }
                if (File.Exists(scriptFile)) {
                    fileName = scriptFile;
                }
            }
            // A file that is already open is only brought to the front; no second editor is
            // created for it.
            panel = FindEditorPanel(fileName);
            if (panel != null) {
                panel.ActivatePanel();
                return;
            }
            // Goes back through OpenFiles in NewEditor mode, so the extension checks run again.
            // Because that mode does not call OpenFile, this does not recurse.
            OpenInNewEditor(fileName);
            // Requires RefreshAllowed, which OpenFiles switches off during a batch of several
            // files. As a result, a batch open never switches the mode to Editing here.
            if (AppState.Current.ActiveItem != null && !AppState.Current.ActiveItem.IsActive && AppState.Current.RefreshAllowed) {
                AppState.Current.Mode = LogMode.Editing;
            }
        } catch (Exception ex) {
            // Errors are only logged. The caller, for example OpenFiles in Open mode, still counts
            // the file as opened.
            Utils.Log(ex);
        }
    }

    /// <summary>
    /// Searches only the current workspace and compares file names with exact string equality, so
    /// differences in case or path spelling count as different files. Panels without module info
    /// never match.
    /// </summary>
    private ChartPanel FindEditorPanel(string fileName){
        foreach (ChartPanel panel in GetPanelsByName("BUILDEREDITORSPANEL", false)) {
            if (panel.ModuleInfo != null && panel.ModuleInfo.FileName == fileName) {
                return panel;
            }
        }
        return null;
    }

    /// <summary>
    /// Reports false when there is no solution. Otherwise it returns the solution's own save
    /// result.
    /// </summary>
    private bool SaveSolution(){
        if (solution == null) {
            return false;
        }
		return solution.Save();
    }

    /// <summary>
    /// The filter is built from the current extension; for example "Alpha.cs" gives "*.cs|*.cs". If
    /// the chosen name has no extension, the module's existing file extension is appended, so
    /// "Beta" becomes "Beta.cs". If the dialog is cancelled, nothing is saved and the method
    /// returns false.
    /// </summary>
    internal bool SaveModuleAs(ScriptModule mod, string fileName){
        string extension = Path.GetExtension(fileName);
        string filter = string.Format("*{0}|*{0}", extension);
        if (ShowSaveDialog(ref fileName, filter)) {
            extension = Path.GetExtension(fileName);
            if (extension == "") {
                fileName += Path.GetExtension(((ProjectModule)mod).FileName);
            }
            mod.Save(fileName);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shared by the open and save dialogs. fileNames is set to an empty array first, so the out
    /// value is assigned on every path, including the null-dialog return. The chosen file's folder
    /// is stored as LastFolder, so the next dialog opens there.
    /// </summary>
    private bool ShowFileDialog(FileDialog fileDialog, ref string fileName, out string[] fileNames, string filter){
        fileNames = new string[0];
        if (fileDialog == null) {
            return false;
        }
        fileDialog.RestoreDirectory = false;
        fileDialog.AddExtension = true;
        fileDialog.Filter = filter;
        // Uses the folder of the given file when a name is supplied, and the last used folder
        // otherwise. A bare name without a folder yields "", which fails the Directory.Exists
        // check and leads to the startup path.
        string folder = fileName != null && fileName != "" ? Path.GetDirectoryName(fileName) : settings.LastFolder;
        if (Directory.Exists(folder)) {
            fileDialog.InitialDirectory = folder;
            // The name and default extension are taken from fileName only when its folder exists.
            // If the startup path is used instead, the dialog shows no suggested name.
            fileDialog.FileName = Path.GetFileNameWithoutExtension(fileName);
            fileDialog.DefaultExt = Path.GetExtension(fileName);
        } else {
            fileDialog.InitialDirectory = ApplicationInfo.GetStartupPath();
        }
        // Only an OK result is accepted. On cancel, fileName keeps its incoming value and
        // fileNames stays empty.
        bool accepted = fileDialog.ShowDialog() == DialogResult.OK;
        if (accepted) {
            fileName = fileDialog.FileName;
            fileNames = fileDialog.FileNames;
            settings.LastFolder = Path.GetDirectoryName(fileName);
        }
        return accepted;
    }

    /// <summary>
    /// Preselects the given folder only if it is non-empty and exists; otherwise the last used
    /// folder is preselected. On OK, the ref argument and LastFolder both receive the new path. On
    /// cancel, the argument is left unchanged.
    /// </summary>
    internal bool BrowseFolder(ref string folder){
        using FolderBrowserDialog dialog = new FolderBrowserDialog();
        dialog.ShowNewFolderButton = true;
        dialog.SelectedPath = folder != null && folder != "" && Directory.Exists(folder) ? folder : settings.LastFolder;
        if (dialog.ShowDialog() == DialogResult.OK) {
            settings.LastFolder = folder = dialog.SelectedPath;
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Wraps ShowFileDialog with a save dialog and discards the array of names. The using
    /// declaration disposes the dialog when the method returns.
    /// </summary>
    internal bool ShowSaveDialog(ref string fileName, string filter){
        string[] fileNames = null;
        using SaveFileDialog saveDialog = new SaveFileDialog();
        return ShowFileDialog(saveDialog, ref fileName, out fileNames, filter);
    }

    /// <summary>
    /// Allows several files, each of which must exist. fileNames returns every selection, and
    /// fileName the primary one.
    /// </summary>
    internal bool ShowOpenMultiDialog(ref string fileName, string filter, out string[] fileNames){
        using OpenFileDialog o = new OpenFileDialog();
        o.ShowReadOnly = false;
        o.Multiselect = true;
        o.CheckFileExists = true;
        o.CheckPathExists = true;
        return ShowFileDialog(o, ref fileName, out fileNames, filter);
    }

    /// <summary>
    /// Builds a sibling path with the .asl extension, so "C:\s\Alpha.dll" becomes "C:\s\Alpha.asl".
    /// The whole text of that file is read and treated as a path. It is returned only if a file
    /// exists at that path. A missing .asl file, a read error, or text that names no existing file
    /// all give null.
    /// </summary>
    public static string ReadAslSource(string fileName){
        string aslFile = fileName.Replace(Path.GetFileName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".asl");
        string result = null;
        if (File.Exists(aslFile)) {
            try {
                result = File.ReadAllText(aslFile);
                if (!File.Exists(result)) {
                    result = null;
                }
            } catch {
                result = null;
            }
        }
        return result;
    }

    /// <summary>
    /// A .cs file is used as it is; any other file is resolved through its .asl file. A null or
    /// empty result shows the FileNotFound message with no file list. With the new menu the file
    /// opens in this process; otherwise OpenFiles hands it to another running instance or starts
    /// one.
    /// </summary>
    public void OpenSourceFile(string fileName){
        string sourceFile = Path.GetExtension(fileName) == ".cs" ? fileName : ReadAslSource(fileName);
        if (string.IsNullOrEmpty(sourceFile)) {
            ShowFileTypeError(MessageKind.FileNotFound, null, 1);
            return;
        }
        if (Utils.UseNewMenu) {
            OpenFile(sourceFile);
            return;
        }
        OpenFiles(new[] {
                sourceFile
            }, null, FileOpenMode.OpenExternal);
    }

    /// <summary>
    /// The same object as asyncState: null before Initialize and after Dispose.
    /// </summary>
    internal AsyncState Host {
        get {
            return asyncState;
        }
    }

    /// <summary>
    /// Null whenever the host is missing, so the debugger commands below check it before use.
    /// </summary>
    internal DebuggerCore Debugger {
        get {
            if (asyncState == null) {
                return null;
            }
			return asyncState.Debugger;
        }
    }

    /// <summary>
    /// Compiles every module in the solution. While a run is active, the first loop stops debugging
    /// as soon as it finds one module that would be rebuilt and is in use; the break follows
    /// because one stop ends the whole run. The second loop lines up each module's debug mode with
    /// the application before the solution compiles.
    /// </summary>
    internal async Task<bool> CompileAllAsync(bool isRebuild){
        if (asyncState.IsRunning) {
            foreach (ProjectModule module in solution.GetModules()) {
                ScriptModule scriptModule = module as ScriptModule;
                if (scriptModule != null) {
                    if (isRebuild || module.NeedCompilation) {
                        if (asyncState.IsModuleInUse(scriptModule)) {
                            StopDebugging();
                            break;
                        }
                    }
                }
            }
        }
        foreach (ProjectModule module in solution.GetModules()) {
            ScriptModule scriptModule = module as ScriptModule;
            // Example: if the application is in debug mode and a module was built without it,
            // DebugMode becomes true and the old result is dropped. That module is then rebuilt
            // even when isRebuild is false.
            if (AppState.Current != null && scriptModule != null && module.DebugMode != AppState.Current.GetDebugMode()) {
                module.DebugMode = AppState.Current.GetDebugMode();
                scriptModule.DropCompilationResult();
            }
        }
        bool result = false;
        int failCount = 0;
        // Without a solution the result stays false with zero failures, which ShowCompileResult
        // reports as the generic "Compile failed!".
        if (solution != null) {
            (result, failCount) = await solution.CompileAsync(isRebuild);
        }
        ShowCompileResult(result, failCount);
        return result;
    }

    /// <summary>
    /// Compiles one module. The debug mode is first lined up with the application. Plugins are then
    /// set to debug mode, and this comes after the line-up step so that it overrides it. A run that
    /// is using this module is stopped before compiling.
    /// </summary>
    internal async Task<bool> CompileModuleAsync(ScriptModule module){
        ProjectModule projectModule = (ProjectModule)module;
        if (module != null && AppState.Current != null && projectModule.DebugMode != AppState.Current.GetDebugMode()) {
            projectModule.DebugMode = AppState.Current.GetDebugMode();
            module.DropCompilationResult();
        }
        if (module != null && projectModule.ModuleType == ProjectType.Plugin) {
            projectModule.DebugMode = true;
        }
        if (asyncState.IsRunning && asyncState.IsModuleInUse(module)) {
            StopDebugging();
        }
        // A module that is already up to date returns true at once, with no compile and no
        // notification.
        if (!projectModule.NeedCompilation) {
            return true;
        }
        bool result = false;
        if (solution != null && module != null) {
            result = await solution.CompileAsync(module);
        }
        ShowCompileResult(result);
        return result;
    }

    /// <summary>
    /// async void: callers such as ResumeDebugging and StepInto cannot await it, and control
    /// returns to them at the first await. The module compiles only if it is a ScriptModule. Any
    /// module that no longer needs compilation afterwards is reported to the application state
    /// through OnModuleCompiled, including one that was up to date from the start.
    /// </summary>
    internal async void CompileOnDemandAsync(ProjectModule module){
        GetMainWindow();
        if (module != null && asyncState != null) {
            ScriptModule scriptModule = module as ScriptModule;
            if (scriptModule != null) {
                // Goes through the static Instance, not this.
                await Instance.CompileModuleAsync(scriptModule);
            }
            if (!module.NeedCompilation) {
                AppState.Current.OnModuleCompiled(module);
            }
        }
    }

    /// <summary>
    /// Only does something when needChangeChart is true and there is an application state. In
    /// Backtesting mode the strategy panel is updated first and then the chart panel, and the
    /// method returns after the chart panel. In other modes the chart panel comes first; the
    /// strategy panel follows only for a non-indicator module with an editor. Last, the optimizer
    /// chart's period is assigned its own current value, which passes it through the setter again.
    /// </summary>
    public void RefreshChartForScript(OptimizationPanel item, bool needChangeChart){
        if (needChangeChart) {
            AppState state = GetMainWindow();
            if (state != null) {
                if (state.Mode == LogMode.Backtesting) {
                    BacktestPanel strategyPanel = state.StrategyBacktestPanel;
                    if (strategyPanel != null && strategyPanel.ScriptItem == item) {
                        UpdateChartPanel(strategyPanel, item);
                    }
                    BacktestPanel chartPanel = state.ChartBacktestPanel;
                    if (chartPanel != null && chartPanel.ScriptItem == item) {
                        UpdateChartPanel(chartPanel, item);
                        return;
                    }
                } else {
                    BacktestPanel chartPanel = state.ChartBacktestPanel;
                    if (chartPanel != null && chartPanel.ScriptItem == item) {
                        UpdateChartPanel(chartPanel, item);
                    }
                    // An item with no editor panel gives a null module here, so the strategy panel
                    // is left alone in that case.
                    ScriptModule module = item.EditorPanel != null ? item.EditorPanel.Module : null;
                    if (module != null && ((ProjectModule)module).ModuleType != ProjectType.Indicator) {
                        BacktestPanel strategyPanel = state.StrategyBacktestPanel;
                        if (strategyPanel != null && strategyPanel.ScriptItem == item) {
                            UpdateChartPanel(strategyPanel, item);
                        }
                    }
                    if (state.OptimizerPanel != null) {
                        state.OptimizerPanel.Chart.Period = state.OptimizerPanel.Chart.Period;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops the message when there is no host, no cache or no message. Otherwise the quote goes
    /// into the backtest history first. Then every cached order, and every position, whose tradable
    /// id and quote route id both match is told about the new quote and updated. Any exception,
    /// including one from the cast of a position to Order, is logged and ends the processing of
    /// this quote.
    /// </summary>
    public void ProcessQuoteMessage(QuoteMessage message){
        if (asyncState == null || asyncState.Cache == null || message == null) {
            return;
        }
        try {
            asyncState.History.AddQuote(message);
            foreach (Order order in ((OrderCacheSource)asyncState.Cache.GetSource()).GetOrders()) {
                if (order.GetTradableId() == message.TradableId && order.GetQuoteRouteId() == message.QuoteRouteId) {
                    order.newQuoteBacktesting();
                    order.OnUpdate();
                }
            }
            foreach (IPosition position in ((OrderCacheSource)asyncState.Cache.GetSource()).GetPositions()) {
                Order positionOrder = (Order)position;
                if (positionOrder.GetTradableId() == message.TradableId && positionOrder.GetQuoteRouteId() == message.QuoteRouteId) {
                    positionOrder.newQuoteBacktesting();
                    positionOrder.OnUpdate();
                }
            }
        } catch (Exception ex) {
            Utils.Log(ex);
        }
    }

    /// <summary>
    /// Re-targets a backtest panel's chart to the item's active instrument and series. It picks the
    /// period whose count matches the item's date range, and falls back to the last listed period
    /// when none matches.
    /// </summary>
    public void UpdateChartPanel(BacktestPanel btPanel, OptimizationPanel scriptItem){
        try {
            if (btPanel == null) {
                return;
            }
            if (scriptItem == null || scriptItem.MainInstrument == null) {
                return;
            }
            IAdvancedChart chart = btPanel.Chart;
            // BeginInvoke needs a created window handle, hence the Created check. The reset is
            // queued to the chart's UI thread, so it runs later, not before the settings below.
            if (((Control)chart).Created) {
                ((Control)chart).BeginInvoke(new ActionCallback(btPanel.ResetChart));
            }
            Instrument2 instrument;
            ChartSeries series;
            scriptItem.GetActiveInstrument(out instrument, out series);
            // IsUpdating wraps the instrument, series, history type and period changes as one
            // batch. The catch block resets it if an exception is thrown.
            btPanel.Chart.State.IsUpdating = true;
            btPanel.Chart.Controller.SetInstrument(instrument);
            btPanel.Chart.Controller.SetSeries(series);
            btPanel.Chart.Controller.SetHistoryType(ChartHistoryTypeHelper.Resolve(ChartHistoryType.Default, instrument.DefaultChartHistoryType));
            List<PeriodDesc> periods = ChartPeriodSettings.GetPeriods(Charting2.StatisticsChartNames.GetTimeInterval(series));
            // Integer division. Example: a 90-day range gives months 3 and years 0. A 400-day
            // range gives months 13 and years 1.
            int days = BuilderSettings.GetRangeDays(scriptItem.Range);
            int months = days / 30;
            int years = days / 365;
            PeriodDesc period = null;
            for (int j = 0; j < periods.Count; j++) {
                // The first period in list order wins. Period 1440 is compared with the day count,
                // 43200 with the month count and 525960 with the year count. A zero month or year
                // count skips its test, so a 20-day range can match only on days.
                if ((periods[j].Period == 1440 && periods[j].Koef == days) || (months > 0 && periods[j].Period == 43200 && periods[j].Koef == months) || (years > 0 && periods[j].Period == 525960 && periods[j].Koef == years)) {
                    period = periods[j];
                    break;
                }
            }
            // When nothing matches, the last period in the list is used. An empty list leaves
            // period null, and null is what SetPeriod receives.
            if (period == null && periods.Count > 0) {
                period = periods[periods.Count - 1];
            }
            btPanel.Chart.Controller.SetPeriod(period);
            btPanel.Chart.State.IsUpdating = false;
        } catch (Exception ex) {
            if (btPanel != null && btPanel.Chart != null && btPanel.Chart.State != null) {
                btPanel.Chart.State.IsUpdating = false;
            }
            Utils.Log(ex);
        }
    }

    /// <summary>
    /// On success, a notification is shown when an application state exists, and the status text is
    /// set. SetStatus checks for a missing state itself. On failure, zero failures gives the
    /// generic text and two failures give "2 script(s) were not compiled!". The failure path sets
    /// no status text.
    /// </summary>
    private void ShowCompileResult(bool result, int failCount = 0){
        if (result) {
            if (AppState.Current != null) {
                Notifications.ShowCompletion("Compile succeeded", ThemeManager.Current2().ThemePalette.GetBitmap("o_notification.48x48_icon_succeeded.png", false), AppState.Current);
            }
            SetStatus("Compiling finished sucessfully.");
            return;
        }
        string text = failCount == 0 ? "Compile failed!" : failCount + " script(s) were not compiled!";
        if (AppState.Current != null) {
            Notifications.ShowCompletion(text, ThemeManager.Current2().ThemePalette.GetBitmap("o_notification.48x48_icon_failed.png", false), AppState.Current);
        }
    }

    /// <summary>
    /// Follows active item, then editor panel, then editor. The result is null if any link in that
    /// chain is missing.
    /// </summary>
    internal EditorView ActiveEditor {
        get {
            if (AppState.Current != null && AppState.Current.ActiveItem != null && AppState.Current.ActiveItem.EditorPanel != null) {
                return AppState.Current.ActiveItem.EditorPanel.Editor;
            }
            return null;
        }
    }

    /// <summary>
    /// Creates, populates and shows an editor panel for the file. The cast holds because
    /// CreatePanel builds a ChartPanel for this name.
    /// </summary>
    private ChartPanel CreateEditorPanel(string fileName){
        return (ChartPanel) CreatePanel("BUILDEREDITORSPANEL", true, true, fileName);
    }

    /// <summary>
    /// Returns true when at least one file did not fail. A single tab over the 15-tab limit aborts
    /// the whole batch in Open mode, but other modes go on. Opening more than one file turns tab
    /// refresh off until the finally block turns it back on. An exception is logged and returns
    /// false.
    /// </summary>
    public static bool OpenFiles(string[] filesArray, AdvancedTabStrip tabStrip = null, FileOpenMode checkType = FileOpenMode.Open){
        int failedCount = 0;
        bool tooManyTabs = false;
        List<string> failedFiles = new List<string>();
        // Tab refresh is switched off only for batches of more than one file. The finally block
        // uses the same test to switch it back on.
        if (AppState.Current != null && filesArray.Length > 1) {
            AppState.Current.RefreshAllowed = false;
        }
        try {
            MessageKind kind = MessageKind.None;
            // An empty array returns false at once. With one file or none, the finally block
            // changes nothing.
            if (filesArray.Length == 0) {
                return false;
            }
            for (int f = 0; f < filesArray.Length; f++) {
                bool canOpen = false;
                // A file that is already open is exempt from the tab limit, because opening it
                // only activates its existing tab.
                if (Instance.FindEditorPanel(filesArray[f]) != null) {
                    canOpen = true;
                }
                // Counts the tabs of the strip passed in. With a null strip, as used by
                // OpenInNewEditor and OpenSourceFile, there is no limit.
                if (!canOpen && tabStrip != null && tabStrip.TabItems.Count >= 15) {
                    tooManyTabs = true;
                }
                // Once set, tooManyTabs stays true for the rest of the batch. In Open mode the
                // error is shown and later files are skipped, while earlier files stay open. In
                // other modes the flag has no effect.
                if (tooManyTabs && checkType == FileOpenMode.Open) {
                    ShowFileTypeError(MessageKind.TooManyTabs, null, 1);
                    return false;
                }
                // Reset to true here, so the already-open check above affects only the tab limit
                // and not whether the file is processed.
                canOpen = true;
                // Lowercased, so ".DLL" and ".dll" are treated alike.
                string extension = Path.GetExtension(filesArray[f]).ToLower();
                // A DLL is accepted only if it exposes at least one script constructor and at
                // least one of them belongs to a type that implements ICSharpStrategy. Failing the
                // first test records NotSupported; failing the second records DllNotSupported.
                if (extension == ".dll") {
                    List<ConstructorInfo> constructors = ScriptLoader.GetScriptConstructors(filesArray[f], false, false);
                    if (constructors.Count == 0) {
                        failedCount++;
                        failedFiles.Add(Path.GetFileName(filesArray[f]));
                        kind = MessageKind.NotSupported;
                        continue;
                    }
                    bool hasStrategy = false;
                    foreach (ConstructorInfo constructor in constructors) {
                        if (typeof(ICSharpStrategy).IsAssignableFrom(constructor.ReflectedType)) {
                            hasStrategy = true;
                            break;
                        }
                    }
                    if (!hasStrategy) {
                        failedCount++;
                        failedFiles.Add(Path.GetFileName(filesArray[f]));
                        kind = MessageKind.DllNotSupported;
                        continue;
                    }
                } else if (!LanguageRegistry.Current2().GetFileExtensions().Contains(extension) || (Utils.IsLinux() && (extension == ".mq4" || extension == ".mqh" || extension == ".mql"))) {
                    canOpen = false;
                    kind = MessageKind.NotSupported;
                    failedFiles.Add(Path.GetFileName(filesArray[f]));
                    failedCount++;
                }
                // CheckOnly, as used by OpenAndCompile, matches no case here, so in that mode the
                // loop only validates files and reports errors.
                if (canOpen) {
                    switch (checkType) {
                        case FileOpenMode.Open: {
                            Instance.OpenFile(filesArray[f]);
                            break;
                        }

                        // The path is sent as UTF-16 bytes with message id 1 to a running instance
                        // of the product. If there is no such instance or the send fails, a new
                        // instance is started with the argument wrapped as "/f:path" in quotes.
                        // This also rewrites that element of the caller's array.
                        case FileOpenMode.OpenExternal: {
                            System.Diagnostics.Process process = ProcessMessenger.FindRunningInstance(ProductInfo.GetProductName());
                            bool sent = false;
                            if (process != null) {
                                sent = ProcessMessenger.SendData(process, 1, Encoding.Unicode.GetBytes(filesArray[f]));
                            }
                            if (!sent) {
                                filesArray[f] = "\"/f:" + filesArray[f]+"\"";
                                MainForm.Instance.StartEvoCode(null, filesArray[f]);
                            }
                            break;
                        }

                        case FileOpenMode.NewEditor: {
                            Instance.CreateEditorPanel(filesArray[f]);
                            break;
                        }
                    }
                }
                // Runs after each file, including files that failed the extension checks.
                AppState.Current?.EditorTabs?.Refresh();
            }
            // One message is shown per batch. With a single failure it uses that failure's kind.
            // With more than one failure it uses the combined kind and passes the count; for
            // example, a DLL with no constructors plus an unsupported .txt file gives failedCount
            // 2, with both names listed.
            if (kind != MessageKind.None) {
                if (failedCount > 1) {
                    kind = MessageKind.SeveralNotSupported;
                }
                StringBuilder text = new StringBuilder();
                foreach (string failedFile in failedFiles) {
                    text.Append(failedFile + "\r\n");
                }
                ShowFileTypeError(kind, text.ToString(), failedCount);
            }
        } catch (Exception ex) {
            Utils.Log(ex);
            return false;
        } finally {
            // Runs on every exit, including the early returns and exceptions, so a batch cannot
            // leave tab refresh switched off.
            if (AppState.Current != null && filesArray.Length > 1) {
                AppState.Current.RefreshAllowed = true;
                AppState.Current.EditorTabs.Refresh();
            }
        }
        // Example: three files with one failure returns true. The TooManyTabs and exception paths
        // return false before this line.
        return filesArray.Length > failedCount;
    }

    /// <summary>
    /// The caption defaults to the file-type text. FileNotFound uses its own text for both caption
    /// and body. Only the combined kind puts the count into the translated text. A kind not listed
    /// here, such as None, shows an empty body. A null errorFiles adds nothing after the line
    /// break, because concatenating null with a string yields an empty string.
    /// </summary>
    public static void ShowFileTypeError(MessageKind code, string errorFiles = null, int counterValue = 1){
        string text = "";
        string caption = Localizer.Translate("builder.filetypeNotSupported.caption");
        switch (code) {
            case MessageKind.TooManyTabs: {
                text = Localizer.Translate("builder.MaximumOpenedTabs.15");
                break;
            }

            case MessageKind.FileNotFound: {
                text = Localizer.Translate("controls.ObbemexTradeForm.MessageBox.FileNotFound") + "\r\n" + errorFiles;
                caption = Localizer.Translate("controls.ObbemexTradeForm.MessageBox.FileNotFound");
                break;
            }

            case MessageKind.NotSupported: {
                text = Localizer.Translate("builder.filetypeNotSupported.text") + "\r\n" + errorFiles;
                break;
            }

            case MessageKind.SeveralNotSupported: {
                text = Localizer.Translate("builder.filetypesNotSupported.text", new[] {
                        counterValue.ToString()
                    }, null) + "\r\n" + errorFiles;
                break;
            }

            case MessageKind.DllNotSupported: {
                text = Localizer.Translate("builder.dllFiletypeNotSupported.text") + "\r\n" + errorFiles;
                break;
            }
        }
        AdvancedMessageBox.ShowWithOptions(text, caption, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Exclamation, true, null, null, true);
    }

    /// <summary>
    /// Passes no tab strip, so an editor opened this way is not held to the tab limit.
    /// </summary>
    private void OpenInNewEditor(string fileName){
        OpenFiles(new[] {
                fileName
            }, null, FileOpenMode.NewEditor);
    }

    /// <summary>
    /// Creates and shows an editor panel for the module's file, then attaches that same module to
    /// it.
    /// </summary>
    private void OpenModuleEditor(ScriptModule module){
        CreateEditorPanel(((ProjectModule)module).FileName).Module = module;
    }

    /// <summary>
    /// Returns an empty list when there is no application state, so callers can loop over the
    /// result without a null check. By default only the current workspace is searched.
    /// </summary>
    internal List<ApplicationPanel> GetPanelsByName(string name, bool searchAllWorkspaces = false){
        if (AppState.Current == null) {
            return new List<ApplicationPanel>();
        }
        return AppState.Current.FindPanels(name, searchAllWorkspaces);
    }

    /// <summary>
    /// Collects panels from every workspace of the main form. Nulls are skipped, and a panel that
    /// appears in more than one workspace is listed once, checked with Contains.
    /// </summary>
    internal List<ApplicationPanel> GetAllPanels(){
        List<ApplicationPanel> panels = new List<ApplicationPanel>();
        foreach (Workspace workspace in mainForm.Workspaces.AllWorkspaces) {
            foreach (ApplicationPanel panel in workspace.Panels) {
                if (panel != null && !panels.Contains(panel)) {
                    panels.Add(panel);
                }
            }
        }
        return panels;
    }

    internal ChartPanel CurrentEditor {
        get {
            if (AppState.Current != null) {
                return AppState.Current.ActiveEditorPanel;
            }
            return null;
        }
    }

    /// <summary>
    /// Returns the first output panel found, or null. The as cast also gives null if a panel under
    /// that name is of another type.
    /// </summary>
    internal OutputPanel OutputPanel {
        get {
            List<ApplicationPanel> panels = GetPanelsByName("BUILDEROUTPUTPANEL", false);
            if (panels.Count <= 0) {
                return null;
            }
            return panels[0] as OutputPanel;
        }
    }

    /// <summary>
    /// Same rule as OutputPanel: the first watch panel in the current workspace, or null.
    /// </summary>
    internal WatchPanel WatchPanel {
        get {
            List<ApplicationPanel> panels = GetPanelsByName("BUILDERWATCHPANEL", false);
            if (panels.Count <= 0) {
                return null;
            }
            return panels[0] as WatchPanel;
        }
    }

    /// <summary>
    /// FindAll reads this to decide whether it must create a results panel.
    /// </summary>
    internal FindResultsPanel FindResultsPanel {
        get {
            List<ApplicationPanel> panels = GetPanelsByName("BUILDERFINDRESULTSPANEL", false);
            if (panels.Count <= 0) {
                return null;
            }
            return panels[0] as FindResultsPanel;
        }
    }

    internal ExplorerPanel ExplorerPanel {
        get {
            List<ApplicationPanel> panels = GetPanelsByName("BUILDEREXPLORERPANEL", false);
            if (panels.Count <= 0) {
                return null;
            }
            return panels[0] as ExplorerPanel;
        }
    }

    /// <summary>
    /// Unlike the panel lookups above, this creates a browser panel sized 600 by 450 when none
    /// exists. The hard cast throws if a panel registered under that name is not a BrowserPanel.
    /// </summary>
    internal BrowserPanel BrowserPanel {
        get {
            List<ApplicationPanel> panels = GetPanelsByName("BROWSERPANEL", false);
            if (panels.Count == 0) {
                BrowserPanel browser = (BrowserPanel) CreatePanel("BROWSERPANEL", true, true, "");
                if (browser != null) {
                    browser.ResizePanel(600, 450);
                }
                return browser;
            }
            return (BrowserPanel) panels[0];
        }
    }

    /// <summary>
    /// Shows the find and replace tool in the tools workspace. The replace flag is set only if a
    /// current manager exists after that. Without an application state nothing happens.
    /// </summary>
    internal void SetFindReplaceMode(bool isReplace){
        if (AppState.Current != null) {
            FindReplaceManager.Show(Context, AppState.Current.ToolsWorkspace);
            if (FindReplaceManager.Current != null) {
                FindReplaceManager.Current.IsReplaceMode = isReplace;
            }
        }
    }

    private void CloseBuilderPanel(ApplicationPanel panel){
        panel.ClosePanel(ClosePanelReason.Default);
    }

    /// <summary>
    /// Creates a panel by its registered name. An unknown name returns null and touches nothing.
    /// </summary>
    internal ApplicationPanel CreatePanel(string name, bool populate, bool show, string fileName = ""){
        ApplicationPanel panel = null;
        switch (name) {
            case "BUILDEREDITORSPANEL": {
                panel = new ChartPanel(Context, solution, false, fileName);
                break;
            }

            case "BUILDEROUTPUTPANEL": {
                panel = new OutputPanel(Context);
                break;
            }

            case "BUILDERPROFILERPANEL": {
                panel = new ProfilerPanel(Context);
                break;
            }

            case "BUILDERWATCHPANEL": {
                panel = new WatchPanel(Context);
                break;
            }

            // Both lookup names create the same panel type.
            case "BUILDERFUNCTIONLOOKUPPANEL":
            case "BUILDERFUNCTIONLOOKUPNEWPANEL": {
                panel = new FunctionLookupPanel(Context);
                break;
            }

            // Acts as a toggle: if a results panel exists, it is closed and null is returned
            // instead of a new panel. FindAll calls this only when none exists, so it always gets
            // a new one.
            case "BUILDERFINDRESULTSPANEL": {
                if (FindResultsPanel != null) {
                    CloseBuilderPanel(FindResultsPanel);
                    break;
                }
                panel = new FindResultsPanel(Context);
                break;
            }

            case "BUILDEREXPLORERPANEL": {
                panel = new ExplorerPanel(solution, Context);
                break;
            }

            case "BUILDEROPTIMIZERPANEL": {
                panel = new ChartSession(Context);
                break;
            }

            case "BUILDERLOGPANEL": {
                panel = new LogPanel(Context);
                break;
            }

            case "BUILDERTRADESPANEL": {
                panel = new TradesPanel(Context);
                break;
            }

            case "BUILDERORDERBOOKPANEL": {
                panel = new OrderBookPanel(Context);
                break;
            }

            case "BUILDERPOSITIONHISTORYPANEL": {
                panel = new PositionHistoryPanel(Context);
                break;
            }

            case "BUILDERPOSITIONPANEL": {
                panel = new PositionsPanel(Context);
                break;
            }

            case "BUILDERORDERSPANEL": {
                panel = new OrdersPanel(Context);
                break;
            }

            case "BUILDERPERFORMANCEPANEL": {
                panel = new PerformancePanel(Context, true);
                break;
            }

            case "BUILDERBACKTESTERPANEL": {
                panel = new BacktestPanel(Context);
                break;
            }

            case "BUILDERALCOTESTERPANEL": {
                panel = new AlgoTesterPanel(Context);
                break;
            }
        }
        if (panel != null) {
            if (AppState.Current != null) {
                // Builder panels are locked in place and can be neither closed nor floated by the
                // user. Editors go into the editor workspace and every other panel into the tools
                // workspace. Without an application state the panel is added to no workspace but
                // is still populated and returned.
                panel.AllowClose = panel.AllowFloat = false;
                panel.Locked = true;
                Workspace workspace = AppState.Current.ToolsWorkspace;
                if (panel is ChartPanel) {
                    workspace = AppState.Current.EditorWorkspace;
                }
                if (workspace != null) {
                    workspace.AddPanel(panel, show, false);
                }
            }
            if (populate) {
                panel.populate();
            }
            if (show) {
                // Default settings are saved only for panels that are shown, after populate has
                // filled them.
                panel.SaveDeafaultSettings(true);
            }
        }
        return panel;
    }

    /// <summary>
    /// Lists names that count as builder panels. This includes BUILDERFINDPANEL,
    /// BUILDERSTRATEGYRESULTSPANEL and MAIN, for which CreatePanel has no case, and leaves out
    /// BROWSERPANEL, which it does create.
    /// </summary>
    internal bool IsBuilderPanelName(string name){
        return name == "BUILDERFINDPANEL" || name == "BUILDEROUTPUTPANEL" || name == "BUILDERWATCHPANEL" || name == "BUILDEREDITORSPANEL" || name == "BUILDEREXPLORERPANEL" || name == "BUILDERFUNCTIONLOOKUPPANEL" || name == "BUILDERFUNCTIONLOOKUPNEWPANEL" || name == "BUILDERFINDRESULTSPANEL" || name == "BUILDERBACKTESTERPANEL" || name == "BUILDERSTRATEGYRESULTSPANEL" || name == "BUILDEROPTIMIZERPANEL" || name == "BUILDERALCOTESTERPANEL" || name == "BUILDERPROFILERPANEL" || name == "BUILDERLOGPANEL" || name == "BUILDERTRADESPANEL" || name == "BUILDERORDERBOOKPANEL" || name == "BUILDERPOSITIONHISTORYPANEL" || name == "BUILDERPOSITIONPANEL" || name == "BUILDERORDERSPANEL" || name == "BUILDERPERFORMANCEPANEL" || name == "MAIN";
    }

    /// <summary>
    /// The status text is updated only when the main window exists and the call is already on its
    /// UI thread. Status from other threads, and empty text, are dropped, not marshalled.
    /// </summary>
    private void OnModuleStatus(ScriptModule sender, ModuleStatusEventArgs csea){
        if (mainForm.Window != null && !mainForm.Window.InvokeRequired && !string.IsNullOrEmpty(csea.StatusText)) {
            SetStatus(csea.StatusText);
        }
    }

    /// <summary>
    /// Appends the message to every output panel in the current workspace. The hard cast throws if
    /// a panel under that name is not an OutputPanel.
    /// </summary>
    private void OnSolutionMessage(ModuleSolution sol, SolutionMessage message){
        List<ApplicationPanel> panels = GetPanelsByName("BUILDEROUTPUTPANEL", false);
        for (int index = 0; index < panels.Count; index++) {
            var panel = (OutputPanel)panels[index];
            panel.AppendText(message.Text);
        }
    }

    /// <summary>
    /// Copies edited values back into the module. Keys take the form "&lt;module
    /// name&gt;:&lt;field&gt;", so a module named "Alpha" looks for "Alpha:Version". info and
    /// editable are the same object, so Name is updated last; renaming first would change the
    /// prefix for the lookups that follow. Returns true if any field was found. If the module is
    /// not an EditableModuleInfo and a field is found, the resulting exception is logged and the
    /// method returns false.
    /// </summary>
    public static bool ReadModuleInfo(IProjectModule module, ArrayList result){
        try {
            if (module == null || result == null) {
                return false;
            }
            IProjectModule info = module;
            EditableModuleInfo editable = module as EditableModuleInfo;
            bool changed = false;
            DynProperty property = DynProperty.FindProperty(result, info.Name + ":Version");
            if (property != null) {
                editable.Version = property.Value.ToString();
                changed = true;
            }
            property = DynProperty.FindProperty(result, info.Name + ":Copyright");
            if (property != null) {
                editable.Copyright = property.Value.ToString();
                changed = true;
            }
            property = DynProperty.FindProperty(result, info.Name + ":Company");
            if (property != null) {
                editable.Company = property.Value.ToString();
                changed = true;
            }
            property = DynProperty.FindProperty(result, info.Name + ":Comments");
            if (property != null) {
                editable.Comments = property.Value.ToString();
                changed = true;
            }
            property = DynProperty.FindProperty(result, info.Name + ":Author");
            if (property != null) {
                editable.Author = property.Value.ToString();
                changed = true;
            }
            property = DynProperty.FindProperty(result, info.Name + ":Name");
            if (property != null) {
                editable.Name = property.Value.ToString();
                changed = true;
            }
            return changed;
        } catch (Exception ex) {
            Utils.Log(ex);
            return false;
        }
    }

    public static ArrayList BuildModuleProperties(IProjectModule module, string moduleOptionsGroup){
        ArrayList properties = new ArrayList();
        try {
            IProjectModule info = module;
            DynProperty property = new DynProperty(info.Name + ":Author", info.Author, 3, moduleOptionsGroup);
            property.PropertyComment = Localizer.Translate("builder.mainform.author");
            property.SortIndex = 50;
            properties.Add(property);
            property = new DynProperty(info.Name + ":Comments", info.Comments, 3, moduleOptionsGroup);
            property.PropertyComment = Localizer.Translate("builder.mainform.comments");
            property.SortIndex = 60;
            properties.Add(property);
            property = new DynProperty(info.Name + ":Company", info.Company, 3, moduleOptionsGroup);
            property.PropertyComment = Localizer.Translate("builder.mainform.company");
            property.SortIndex = 70;
            properties.Add(property);
            property = new DynProperty(info.Name + ":Copyright", info.Copyright, 3, moduleOptionsGroup);
            property.PropertyComment = Localizer.Translate("builder.mainform.copyrights");
            property.SortIndex = 80;
            properties.Add(property);
            property = new DynProperty(info.Name + ":Version", info.Version, 3, moduleOptionsGroup);
            property.PropertyComment = Localizer.Translate("builder.mainform.version");
            property.SortIndex = 90;
            properties.Add(property);
        } catch (Exception ex) {
            Utils.Log(ex);
        }
        return properties;
    }

    public void OnFileOpened(string @file){ }

    /// <summary>
    /// Does nothing when there is no application state.
    /// </summary>
    internal void SetStatus(string statusText){
        AppState state = GetMainWindow();
        if (state == null) {
            return;
        }
        state.SetStatusText(statusText);
    }

    /// <summary>
    /// Same rule as SetStatus, but for the progress text.
    /// </summary>
    internal void SetProgress(string progressText){
        AppState state = GetMainWindow();
        if (state == null) {
            return;
        }
        state.SetProgressText(progressText);
    }

    /// <summary>
    /// Takes a snapshot of the editor workspace's editor panels in workspace order; other panel
    /// types are skipped. The start index is the last panel for an upward search and 0 otherwise.
    /// With no editors the index is -1 or 0, and the search loops do not run.
    /// </summary>
    private void CollectEditorPanels(FindOptions options){
        findPanels.Clear();
        for (int index = 0; index < AppState.Current.EditorWorkspace.Panels.Count; index++) {
            ChartPanel panel = AppState.Current.EditorWorkspace.PanelArray[index] as ChartPanel;
            if (panel != null) {
                findPanels.Add(panel);
            }
        }
        if (options.SearchUp) {
            findIndex = findPanels.Count - 1;
            return;
        }
        findIndex = 0;
    }

    /// <summary>
    /// Compares this search with the previous call, then stores the current call as the previous
    /// one whatever the result. A change of panel clears the remembered selection. Direction is
    /// ignored for AllDocuments, because that search collects panels again on restart.
    /// </summary>
    private bool IsSameSearch(ChartPanel panel, string what, FindOptions options){
        bool same = true;
        if (panel != null && panel != lastFindPanel) {
            lastSelectionStart = lastSelectionEnd = -1;
            same = false;
        }
        if (lastFindText != what) {
            same = false;
        }
        if (lastSearchUp != options.SearchUp && options.FindPlace != FindPlace.AllDocuments) {
            same = false;
        }
        if (lastFindPlace != options.FindPlace) {
            same = false;
        }
        // Runs only when every other test matched; the & evaluates both sides. This block is also
        // the only place where the selection bounds are stored.
        if (options.FindPlace == FindPlace.Selection & same) {
            int start, end;
            string selected = panel.Editor.GetSelectedText(out start, out end);
            // When nothing is selected, the find tool's scope is reset. The comparison below then
            // sees a null selection and falls through to the bounds test.
            if (selected != null) {
                selected = selected.ToLower();
            } else if (FindReplaceManager.Current != null) {
                FindReplaceManager.Current.ResetScope();
            }
            // A selection equal to the search text, ignoring case, still counts as the same
            // search. Any other selection counts as a new search only if its bounds differ from
            // the stored ones.
            if (what.ToLower() != selected) {
                if (start != lastSelectionStart || end != lastSelectionEnd) {
                    same = false;
                }
                lastSelectionStart = start;
                lastSelectionEnd = end;
            }
        }
        lastFindPanel = panel;
        lastFindText = what;
        lastSearchUp = options.SearchUp;
        lastFindPlace = options.FindPlace;
        return same;
    }

    /// <summary>
    /// An empty search text does nothing. Each place has its own handling of a failed search.
    /// </summary>
    public void FindNext(string what, FindOptions options){
        if (string.IsNullOrEmpty(what)) {
            return;
        }
        ChartPanel panel;
        int position;
        switch (options.FindPlace) {
            case FindPlace.Selection: {
                panel = CurrentEditor;
                if (panel == null) {
                    return;
                }
                // The selection search is set up again for a new search, or after the previous
                // call hit the end.
                if (!IsSameSearch(panel, what, options) || findWrapped) {
                    panel.Editor.InitSearch(options);
                    findWrapped = false;
                }
                position = panel.Editor.Find(what, options, false);
                // The value -1 means not found in the selection, and -2 means the search came back
                // to its starting point. Both clear the highlight and set findWrapped, so the next
                // call starts over.
                if (position == -1) {
                    AdvancedMessageBox.ShowError(Localizer.Translate("builder.mainform.Can not find in current selection", new[] {
                            what
                        }, null), null);
                    panel.Editor.ClearSearchSelection();
                    findWrapped = true;
                    return;
                } else if (position == -2) {
                    AdvancedMessageBox.ShowError(Localizer.Translate("builder.mainform.Search reached the starting point"), Localizer.Translate("builder.mainform.Warning"));
                    panel.Editor.ClearSearchSelection();
                    findWrapped = true;
                    return;
                }
                break;
            }

            case FindPlace.CurrentDocument: {
                panel = CurrentEditor;
                if (!IsSameSearch(panel, what, options)) {
                    panel.Editor.ClearSearchState();
                }
                // The current document gets one wrap: on -1 the editor moves to the search start
                // and searches once more before reporting failure.
                position = panel.Editor.Find(what, options, false);
                if (position == -1) {
                    panel.Editor.MoveToSearchStart(options);
                    position = panel.Editor.Find(what, options, false);
                }
                if (position == -1) {
                    AdvancedMessageBox.ShowError("Can not find \"" + what + "\" in current document!", null);
                    return;
                }
                break;
            }

            case FindPlace.AllDocuments: {
                bool restart = false;
                // A new search, or one after a wrap, collects the editor panels again and resets
                // findIndex.
                if (!IsSameSearch(null, what, options) || findWrapped) {
                    restart = true;
                    CollectEditorPanels(options);
                }
                if (options.SearchUp) {
                    // The first panel continues from its current position unless the search
                    // restarted. Every later panel begins at its search start, because restart
                    // becomes true after the first miss. On a match, that panel's index is stored
                    // and its tab selected.
                    for (int index = findIndex; index >= 0; index--) {
                        ChartPanel editorPanel = findPanels[index];
                        if (restart) {
                            editorPanel.Editor.MoveToSearchStart(options);
                        }
                        if (editorPanel.Editor.Find(what, options, false) != -1) {
                            findIndex = index;
                            findWrapped = false;
                            SelectEditorTab(editorPanel);
                            return;
                        }
                        restart = true;
                    }
                } else {
                    for (int index = findIndex; index < findPanels.Count; index++) {
                        ChartPanel editorPanel = findPanels[index];
                        if (restart) {
                            editorPanel.Editor.MoveToSearchStart(options);
                        }
                        if (editorPanel.Editor.Find(what, options, false) != -1) {
                            findIndex = index;
                            findWrapped = false;
                            SelectEditorTab(editorPanel);
                            return;
                        }
                        restart = true;
                    }
                }
                // The first full pass without a match sets findWrapped and calls itself once. That
                // call collects the panels again and starts from the first or last panel. If that
                // pass also fails, findWrapped is already set, so the message is shown and the
                // flag cleared. This limits the recursion to one level. Example: with three
                // editors, searching down from index 1 for text found only in editor 0, the first
                // pass misses in 1 and 2, and the second pass finds it in 0.
                if (findWrapped) {
                    findWrapped = false;
                    AdvancedMessageBox.ShowError("Can not find \"" + what + "\" in open documents!", ProductInfo.GetProductName());
                    return;
                }
                findWrapped = true;
                FindNext(what, options);
                break;
            }
        }
    }

    /// <summary>
    /// Changes the selected tab only when it differs from the current one. Errors are logged and
    /// the method returns quietly.
    /// </summary>
    private static void SelectEditorTab(ChartPanel ed){
        try {
            AdvancedTabItem tab = AppState.Current.GetTabItem(ed);
            if (tab != null && AppState.Current.EditorTabs.SelectedTabItem != tab) {
                AppState.Current.EditorTabs.SelectedTabItem = tab;
            }
        } catch (Exception ex) {
            Utils.Log(ex);
        }
    }

    /// <summary>
    /// Collects every match in the chosen place into the results panel, creating that panel if none
    /// exists. An empty result list is still shown.
    /// </summary>
    public void FindAll(string what, FindOptions options){
        if (string.IsNullOrEmpty(what)) {
            return;
        }
        ChartPanel panel;
        int position = 0;
        List<FindResult> results = new List<FindResult>();
        FindResultsPanel resultsPanel = FindResultsPanel;
        if (resultsPanel == null) {
            resultsPanel = (FindResultsPanel) CreatePanel("BUILDERFINDRESULTSPANEL", true, true, "");
        }
        FindPlace place = options.FindPlace;
        switch (place) {
            case FindPlace.Selection: {
                panel = CurrentEditor;
                panel.Editor.InitSearch(options);
                panel.Editor.MoveToSearchStart(options);
                // Passing true to Find, as in every FindAll loop, collects successive matches. The
                // selection loop stops on any negative result, while the document loops stop only
                // on -1.
                while (position >= 0) {
                    position = panel.Editor.Find(what, options, true);
                    if (position >= 0) {
                        results.Add(CreateFindResult(panel, position, what));
                    }
                }
                break;
            }

            case FindPlace.CurrentDocument: {
                panel = CurrentEditor;
                panel.Editor.MoveToSearchStart(options);
                while (position != -1) {
                    position = panel.Editor.Find(what, options, true);
                    if (position != -1) {
                        results.Add(CreateFindResult(panel, position, what));
                    }
                }
                break;
            }

            case FindPlace.AllDocuments: {
                // Every editor starts from its own search start, and position is reset to 0 for
                // each editor so that its loop runs.
                CollectEditorPanels(options);
                for (int index = 0; index < findPanels.Count; index++) {
                    position = 0;
                    panel = findPanels[index];
                    panel.Editor.MoveToSearchStart(options);
                    while (position != -1) {
                        position = panel.Editor.Find(what, options, true);
                        if (position != -1) {
                            results.Add(CreateFindResult(panel, position, what));
                        }
                    }
                }
                break;
            }
        }
        resultsPanel.ShowResults(results, what);
    }

    /// <summary>
    /// Any exception is swallowed, so a partly filled result, for example one without its line
    /// text, is still returned and listed.
    /// </summary>
    private FindResult CreateFindResult(ChartPanel panel, int offset, string what){
        FindResult result = new FindResult();
        try {
            result.Offset = offset;
            result.Panel = panel;
            result.Text = what;
            result.LineText = panel.Editor.GetLineText(offset);
            result.Length = what.Length;
        } catch { }
        return result;
    }

    /// <summary>
    /// A replacement text may be empty, which deletes the match, but not null. If the current match
    /// could not be replaced, the search is set up again. The search then moves on to the next
    /// match, and -2 sets findWrapped so that the next FindNext starts over.
    /// </summary>
    public void ReplaceNext(string what, string to, FindOptions options){
        if (string.IsNullOrEmpty(what) || to == null) {
            return;
        }
        ChartPanel panel = CurrentEditor;
        if (!panel.Editor.ReplaceCurrent(what, to, options)) {
            panel.Editor.InitSearch(options);
        }
        if (panel.Editor.Find(what, options, false) == -2) {
            AdvancedMessageBox.ShowError("Search reached the starting point", "Warning");
            panel.Editor.ClearSearchSelection();
            findWrapped = true;
        }
    }

    /// <summary>
    /// Selection replaces only inside the selection, passed as true. AllDocuments collects the
    /// editors again and replaces throughout each one. An empty search text or a null replacement
    /// does nothing.
    /// </summary>
    public void ReplaceAll(string what, string to, FindOptions options){
        if (string.IsNullOrEmpty(what) || to == null) {
            return;
        }
        FindPlace place = options.FindPlace;
        switch (place) {
            case FindPlace.Selection: {
                CurrentEditor.Editor.ReplaceAll(what, to, options, true);
                return;
            }

            case FindPlace.CurrentDocument: {
                CurrentEditor.Editor.ReplaceAll(what, to, options, false);
                return;
            }

            case FindPlace.AllDocuments: {
                CollectEditorPanels(options);
                for (int index = 0; index < findPanels.Count; index++) {
                    findPanels[index].Editor.ReplaceAll(what, to, options, false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// An editor already open with the same FilePath is activated and true is returned, without
    /// compiling and with exeFileName left empty. A file that fails OpenFiles' check also returns
    /// true, after OpenFiles has shown its error.
    /// </summary>
    public static bool OpenAndCompile(string fileName, Workspace wrk, bool quitMode, string specificFolder, out string exeFileName){
        exeFileName = "";
        if (wrk == null) {
            return false;
        }
        ArrayList panels = wrk.PanelArray;
        for (int index = 0; index < panels.Count; index++) {
            if (panels[index] is ChartPanel && (panels[index] as ChartPanel).FilePath == fileName) {
                (panels[index] as ApplicationPanel).ActivatePanel();
                return true;
            }
        }
        if (!OpenFiles(new[] {
                    fileName
                }, null, FileOpenMode.CheckOnly)) {
            return true;
        }
        // The third argument is true only when a target folder is given.
        ChartPanel panel = new ChartPanel(AppContext2.AppContext.CurrentUser(), Instance.Solution, !string.IsNullOrEmpty(specificFolder), fileName);
        panel.AskToSave = false;
        if (!quitMode) {
            wrk.AddPanel(panel, true, false);
        }
        if (panel.FilePath == null) {
            return false;
        }
        // OutputDirectory is assigned before ExeFileName is read below.
        if (!string.IsNullOrEmpty(specificFolder) && panel.Editor != null && panel.Editor.Module != null) {
            panel.Editor.Module.OutputDirectory = specificFolder;
        }
        if (panel.Editor != null && panel.Editor.Module != null) {
            exeFileName = panel.Editor.Module.ExeFileName;
        }
        // In quit mode the panel is never added to a workspace. It is compiled through its compile
        // click handler, then closed and destroyed. When a target folder was given, the built file
        // is registered as a strategy.
        if (quitMode) {
            panel.OnCompileClick(null, null);
            panel.ClosePanel(ClosePanelReason.Default);
            panel.destroy();
            panel = null;
            if (!string.IsNullOrEmpty(specificFolder)) {
                ((StrategySettingsManager)AppContext2.AppContext.CurrentUser().StrategyManager.GetSettings()).AddStrategy(exeFileName, true);
            }
        }
        return true;
    }

    /// <summary>
    /// Leaves the editor open when compiling fails.
    /// </summary>
    public static bool EditExternalFile(string fileName, Workspace wrk, string specificFolder){
        return EditAndCompileExternal(fileName, wrk, specificFolder, true);
    }

    /// <summary>
    /// An editor already open for the file is activated and true is returned. Otherwise a temporary
    /// editor is loaded; if loading fails it is discarded and false is returned. Errors are logged
    /// under the given tag and return false.
    /// </summary>
    public static bool EditAndCompileExternal(string fileName, Workspace wrk, string specificFolder, bool isShowEditor){
        try {
            if (wrk == null) {
                return false;
            }
            ArrayList panels = wrk.PanelArray;
            for (int index = 0; index < panels.Count; index++) {
                if (panels[index] is ChartPanel && (panels[index] as ChartPanel).FilePath == fileName) {
                    (panels[index] as ApplicationPanel).ActivatePanel();
                    return true;
                }
            }
            ChartPanel panel = null;
            try {
                // The flag is cleared in finally, so a constructor that throws cannot leave the
                // layout in restoring mode.
                wrk.Layout.IsRestoring = true;
                panel = new ChartPanel(AppContext2.AppContext.CurrentUser(), Instance.Solution, false, fileName);
            } finally {
                wrk.Layout.IsRestoring = false;
            }
            panel.IsExternal = true;
            panel.AskToSave = false;
            if (panel.FilePath == null || panel.LoadStatus != EditorLoadStatus.Loaded) {
                panel.ClosePanel(ClosePanelReason.Default);
                panel.destroy();
                panel = null;
                return false;
            }
            string exec = panel.Editor.Module.ExeFileName;
            // .Result waits for the compile on the calling thread. On success the temporary panel
            // is discarded and true is returned. On failure it is shown only when isShowEditor is
            // set, and the method returns false either way.
            if (panel.Editor.CompileAsync().Result) {
                panel.ClosePanel(ClosePanelReason.Default);
                panel.destroy();
                panel = null;
                return true;
            }
            if (isShowEditor) {
                wrk.AddPanel(panel, true, false);
            } else {
                panel.ClosePanel(ClosePanelReason.Default);
                panel.destroy();
                panel = null;
            }
            return false;
        } catch (Exception ex) {
            Utils.Log(ex, "Builder::EditCompileExternal");
            return false;
        }
    }

    /// <summary>
    /// Builds an editor for new code in the given workspace. The panel carries the instrument and
    /// period, and the module is created according to the language: X# or C#. The module is
    /// attached and inserted into the solution before the text is set, and saved before the compile
    /// is requested. The panel is added to the workspace last. A null workspace does nothing.
    /// </summary>
    public static void OpenStrategyEditor(IProjectModule inf, string code, Workspace wrk, InstrumentDescription symbol, int period){
        if (wrk == null) {
            return;
        }
        ChartPanel panel = new(AppContext2.AppContext.CurrentUser(), Instance.Solution, false, inf.FileName);
        panel.Instrument = symbol;
        panel.Period = period;
        panel.Compiled += new EventHandler(OnStrategyEditorCompiled);
        panel.Editor.InitializeNew();
        ScriptModule module = null;
        if (LanguageRegistry.IsXsharpLanguage(inf.ModuleLanguage)) {
            module = new ModuleXsharp(inf, Instance.Solution);
        } else {
            module = new ModuleCS(inf, Instance.Solution);
        }
        module.AttachEditor(panel.Editor);
        Instance.Solution.Insert((ProjectModule)module);
        panel.Module = module;
        panel.Editor.SourceText = code;
        ((ProjectModule)module).Save();
        panel.OnCompileClick(null, null);
        panel.Toolbar.Visible = true;
        wrk.AddPanel(panel, true, false);
    }

    /// <summary>
    /// The sender is unpacked as an object array of module, instrument and period, in that order;
    /// any other sender throws here. Strategy settings are looked up by the module name, and the
    /// strategy's Mode property is set to a translated value. A backtest starts only if the columns
    /// dialog is confirmed.
    /// </summary>
    private static void OnStrategyEditorCompiled(object obj, EventArgs args){
        object[] values = (object[]) obj;
        ScriptModule module = (ScriptModule) values[0];
        InstrumentDescription symbol = values[1] as InstrumentDescription;
        int period = (int) values[2];
        string name = ((ProjectModule) module).Name;
        StrategySettingsEntry entry = AppContext2.AppContext.CurrentUser().StrategyManager.GetSettings().GetStrategySettings(name, ProjectType.Strategy);
        StrategyScript strategy = StrategyScript.Create(entry.GetName(), entry.GetProperties());
        if (strategy != null) {
            ArrayList properties = ((InputVariableHelper) strategy).Properties;
            DynProperty dynProperty = DynProperty.FindProperty(properties, "Mode");
            if (dynProperty != null) {
                dynProperty.Value = Localizer.Translate("<strategy_setup_scr_mode>2");
            }
            if (Ui3.ActionDispatcher.Execute(new ColumnsDialogRequest(properties, strategy, ColumnsDialogKind.Default))) {
                AppContext2.AppContext.CurrentUser().StrategyManager.StartBacktest(strategy, symbol, period, 1);
            }
        }
    }

    /// <summary>
    /// Sends a synthetic key press through HandleKeyDown and reports whether it was marked as
    /// handled. Enter, Escape and F3 are acted on but never marked, so they return false.
    /// </summary>
    internal bool HandleShortcut(Keys keys){
        KeyEventArgs keyEventArgs = new KeyEventArgs(keys);
        HandleKeyDown(null, keyEventArgs);
        return keyEventArgs.Handled;
    }

    /// <summary>
    /// Enter and Escape go to the find tool first. Escape closes it and Enter runs find next.
    /// Neither is marked as handled.
    /// </summary>
    internal void HandleKeyDown(object sender, KeyEventArgs e){
        if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape) {
            FindReplaceManager findManager = FindReplaceManager.Current;
            if (findManager != null) {
                if (e.KeyCode == Keys.Escape) {
                    findManager.ClosePanel(ClosePanelReason.Default);
                } else if (e.KeyCode == Keys.Return) {
                    findManager.FindNextClick(this, EventArgs.Empty);
                }
            }
        }
        // Ctrl+N and Ctrl+O are ignored while the application is busy, but are still marked as
        // handled, so the key press is swallowed.
        if (e.KeyData == (Keys.N | Keys.Control)) {
            if (mainForm == null || AppState.Current == null || !AppState.Current.IsBusy) {
                ShowNewModuleDialog();
            }
            e.Handled = true;
            return;
        }
        if (e.KeyData == (Keys.O | Keys.Control)) {
            if (mainForm == null || AppState.Current == null || !AppState.Current.IsBusy) {
                ShowOpenDialog();
            }
            e.Handled = true;
            return;
        }
        // Ctrl+Shift+S saves the whole solution, not only the active module.
        if (e.KeyData == (Keys.S | Keys.Shift | Keys.Control)) {
            if (solution != null) {
                solution.Save();
            }
            e.Handled = true;
            return;
        }
        // Debugger keys: Shift+F5 stops, F11 steps into, F10 steps over and Shift+F11 steps out.
        if (e.KeyData == (Keys.F5 | Keys.Shift)) {
            StopDebugging();
            e.Handled = true;
            return;
        }
        if (e.KeyData == Keys.F11) {
            StepInto();
            e.Handled = true;
            return;
        }
        if (e.KeyData == Keys.F10) {
            StepOver();
            e.Handled = true;
            return;
        }
        if (e.KeyData == (Keys.F11 | Keys.Shift)) {
            StepOut();
            e.Handled = true;
            return;
        }
        // F3 repeats the search without marking the key as handled. Ctrl+Space skips all the
        // remaining checks and is left unhandled.
        if (e.KeyData == Keys.F3) {
            if (FindReplaceManager.Current != null) {
                FindReplaceManager.Current.FindNextClick(null, null);
                return;
            }
        } else if (e.KeyData != (Keys.Space | Keys.Control)) {
            if (e.KeyData == (Keys.W | Keys.Control)) {
                AppState.Current.CloseActiveTab(false);
                e.Handled = true;
                return;
            }
            if (e.KeyData == (Keys.B | Keys.Control)) {
                AccountLookup.ActionDispatcher.Instance.Dispatch("BUILDER_BACKTESTING_MODE");
                e.Handled = true;
                return;
            }
            // Ctrl+Tab moves to the next editor tab only when the application is not busy, and is
            // marked as handled either way.
            if (e.KeyData == (Keys.Tab | Keys.Control)) {
                if (asyncState != null && !AppState.Current.IsBusy) {
                    AppState.Current.EditorTabs.ScrollNext();
                }
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// When paused, a changed active module is rebuilt through a restart, and an unchanged one
    /// simply continues. When not paused, an idle host compiles the active module. A running host
    /// whose step is still Undefined is set to Run.
    /// </summary>
    internal void ResumeDebugging(){
        if (Debugger != null && Debugger.IsPaused) {
            if (ActiveModule != null && ActiveModule.IsChanged) {
                RestartDebugging();
                return;
            }
            Debugger.DebuggingStep = DebuggingProgressStep.Run;
            return;
        }
        if (asyncState != null && ActiveModule != null) {
            if (!asyncState.IsRunning) {
                CompileOnDemandAsync(ActiveModule);
                return;
            }
            if (Debugger.CurrentStep == DebuggingProgressStep.Undefined) {
                Debugger.DebuggingStep = DebuggingProgressStep.Run;
            }
        }
    }

    /// <summary>
    /// Stops the debugger and then the host. It then processes pending window messages and pauses
    /// the calling thread for 500 ms before compiling again.
    /// </summary>
    private void RestartDebugging(){
        Debugger.DebuggingStep = DebuggingProgressStep.Stop;
        asyncState.Stop();
        Application.DoEvents();
        Thread.Sleep(500);
        CompileOnDemandAsync(ActiveModule);
    }

    /// <summary>
    /// Does nothing unless a debugger exists and the host is running.
    /// </summary>
    public void StopDebugging(){
        if (Debugger != null && Host != null && Host.IsRunning) {
            Debugger.DebuggingStep = DebuggingProgressStep.Stop;
            asyncState.Stop();
        }
    }

    /// <summary>
    /// Sets the step before any other test. If a rebuild is needed, or the host is idle, the step
    /// is also stored as PendingStep before restarting or compiling. Unlike StepOver, an idle host
    /// compiles the active editor's module.
    /// </summary>
    internal void StepInto(){
        if (Debugger != null) {
            Debugger.DebuggingStep = DebuggingProgressStep.StepInto;
            if (ActiveModule != null && ActiveModule.IsChanged) {
                Debugger.PendingStep = DebuggingProgressStep.StepInto;
                RestartDebugging();
                return;
            }
            if (Host != null && !Host.IsRunning && ActiveEditor != null) {
                Debugger.PendingStep = DebuggingProgressStep.StepInto;
                CompileOnDemandAsync(ActiveEditor.Module);
            }
        }
    }

    /// <summary>
    /// The step is set only when paused or not yet defined, so a step over sent during a free run
    /// leaves that run as it is.
    /// </summary>
    internal void StepOver(){
        if (Debugger != null) {
            if (Debugger.IsPaused || Debugger.CurrentStep == DebuggingProgressStep.Undefined) {
                Debugger.DebuggingStep = DebuggingProgressStep.StepOver;
            }
            if (ActiveModule != null && ActiveModule.IsChanged) {
                Debugger.PendingStep = DebuggingProgressStep.StepOver;
                RestartDebugging();
                return;
            }
            if (Host != null && !Host.IsRunning && ActiveModule != null) {
                Debugger.PendingStep = DebuggingProgressStep.StepOver;
                CompileOnDemandAsync(ActiveModule);
            }
        }
    }

    /// <summary>
    /// Takes effect only while the host is running, and stores no pending step, so it has no effect
    /// before a run starts.
    /// </summary>
    internal void StepOut(){
        if (Debugger != null && Host != null && Host.IsRunning) {
            Debugger.DebuggingStep = DebuggingProgressStep.StepOut;
        }
    }

    internal void ResetDebugState(){

    }

    /// <summary>
    /// Lists one item per table row in row order. Headers come from the grid's columns when a grid
    /// exists, and from the table columns otherwise. The trimmed panel header becomes the table
    /// name.
    /// </summary>
    private static NavigatorParams CreateTableParams(ApplicationPanel app){
        List<TreeRow> rows = app.QuickTable.Rows;
        IQuickTableItem[] items = new IQuickTableItem[rows.Count];
        for (int index = 0; index < rows.Count; index++) {
            items[index] = rows[index].Item;
        }
        string[] headers;
        if (app.QuickTable.Grid != null) {
            GridItem grid = app.QuickTable.Grid;
            headers = new string[grid.ColumnCount()];
            for (int index = 0; index < headers.Length; index++) {
                headers[index] = grid.GetColumnParams(index).Title;
            }
        } else {
            List<TableColumn> columns = app.QuickTable.tableColumns;
            headers = new string[columns.Count];
            for (int index = 0; index < headers.Length; index++) {
                headers[index] = columns[index].HeaderText;
            }
        }
        return new NavigatorParams(app.PanelHeader.Trim(), items, headers);
    }

    /// <summary>
    /// Scans every workspace in the registry, not those of the main form. A panel listed in more
    /// than one workspace yields one entry per listing. An exception is logged and the tables
    /// gathered so far are returned.
    /// </summary>
    List<NavigatorParams> IQuickTableProvider.GetAllTables(){
        List<NavigatorParams> tables = new List<NavigatorParams>();
        try {
            foreach (Workspace workspace in WorkspaceRegistry.Current2.AllWorkspaces) {
                for (int index = 0; index < workspace.PanelArray.Count; index++) {
                    ApplicationPanel panel = workspace.PanelArray[index] as ApplicationPanel;
                    if (panel != null && panel.QuickTable != null) {
                        tables.Add(CreateTableParams(panel));
                    }
                }
            }
        } catch (Exception ex) {
            Utils.Log(ex);
        }
        return tables;
    }

    /// <summary>
    /// Matches the trimmed panel header against name exactly; name itself is not trimmed.
    /// </summary>
    List<NavigatorParams> IQuickTableProvider.GetTableByName(string name){
        List<NavigatorParams> tables = new List<NavigatorParams>();
        try {
            foreach (Workspace workspace in WorkspaceRegistry.Current2.AllWorkspaces) {
                for (int index = 0; index < workspace.PanelArray.Count; index++) {
                    ApplicationPanel panel = workspace.PanelArray[index] as ApplicationPanel;
                    if (panel != null && panel.QuickTable != null && panel.PanelHeader.Trim() == name) {
                        tables.Add(CreateTableParams(panel));
                    }
                }
            }
        } catch (Exception ex) {
            Utils.Log(ex);
        }
        return tables;
    }

    /// <summary>
    /// Matches the panel's ToString() text against type exactly.
    /// </summary>
    List<NavigatorParams> IQuickTableProvider.GetTableByType(string type){
        List<NavigatorParams> tables = new List<NavigatorParams>();
        try {
            foreach (Workspace workspace in WorkspaceRegistry.Current2.AllWorkspaces) {
                for (int index = 0; index < workspace.PanelArray.Count; index++) {
                    ApplicationPanel panel = workspace.PanelArray[index] as ApplicationPanel;
                    if (panel != null && panel.QuickTable != null && panel.ToString() == type) {
                        tables.Add(CreateTableParams(panel));
                    }
                }
            }
        } catch (Exception ex) {
            Utils.Log(ex);
        }
        return tables;
    }
}
