namespace BuilderPanels
{
    using ModuleState = App.Scripting.ProjectModule;
    using TradingScriptObject = App.Scripting.ScriptModule2;
    using IMultilanguageObject = Charting.ILocalizable;
    using HotKeyButton = AccountSelection.MenuItemAction;
    using Solution = App.Scripting.Solution;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using AccountSelection;
    using App.Panels;
    using Builder;
    using Controls2;
    using ICSharpCode.AvalonEdit;
    using ICSharpCode.AvalonEdit.Folding;
    using Optimization;
    using OrderEntry2;
    using Resources;
    using Runtime.Shared;
    using com.TalnoNor.Trading.controls.element;
    using com.TalnoNor.Trading.util;

    [ScreenName("EditorsPanel")]
    public partial class EditorsPanel : ApplicationPanelBase, IMultilanguageObject, IKeyPanel
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Controls

        private IContainer components;

        private ToolStripMenuItem compileToolStripMenuItem;
        private ToolStripMenuItem buildToolStripMenuItem;
        private ToolStripMenuItem addBreakpointToolStripMenuItem;
        private ToolStripMenuItem runToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem cutToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripMenuItem printToolStripMenuItem;
        private ToolStripMenuItem commentToolStripMenuItem;
        private ToolStripMenuItem uncommentToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem findToolStripMenuItem1;
        private ToolStripMenuItem replaceToolStripMenuItem1;
        private ToolStripMenuItem outlingMenuItem;
        private ToolStripMenuItem toggleOutlingMenuItem;
        private ToolStripMenuItem toggleAllOutlingMenuItem;
        private ToolStripMenuItem stopOutlingMenuItem;
        private ToolStripMenuItem collapseToDefinitionsMenuItem;
        private ToolStripMenuItem encodingsToolStripMenuItem;
        private ToolStripMenuItem saveMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;


        private ToolStripMenuItem toDefinitionMenuItem;

        private ToolStripMenuItem addWatchMenuItem;

        private ToolStripSeparator toolStripMenuItem3;

        private ToolStripSeparator toolStripMenuItem4;

        private ToolStripSeparator toolStripMenuItem5;

        private ToolStripMenuItem formatToolStripMenuItem;

        #endregion

        private EditorPanel editor;
        private Solution solution;
        private BackTestSettings scriptModule;
        private EditorViewKind viewKind;
        private ModuleState activeModule;
        private TradingScriptObject outputState;
        private bool allowCompile;
        private string fileName;
        private Thread asyncLoader;
        private string pendingEncoding;
        private ErrorsControl errorsControl;
        private AdvancedSplitter outputSplitter;
        private bool isStarting;
        private object barsSelector;
        private int cycleCount;
        private ToolStripMenuItem defaultEncodingMenuItem;
        private bool initialized;
        private bool bottomPanelVisible;

        /// <summary>
        /// Editor source panel
        /// </summary>
        internal EditorsPanel(Charting.AppContext application, Solution solution, bool issatelite, string fileName)
            : base(application, issatelite)
        {
            // Text view is the default until a project module sets module view.
            viewKind = EditorViewKind.Text;
            allowCompile = true;

            InitializeComponent();

            HasHeader = false;
            this.solution = solution;
            SetSizeLimited(800, 650);
            PositionOnOwner();

            AllowFloat = false;
            IsInSelectionMode = false;

            HelpTopic = "EditorsPanel.helpIndex";
            editor = new EditorPanel(this, fileName);
            editor.Dock = DockStyle.Fill;
            this.editor.BottomPanelButton.Click += OnBottomPanelButtonClick;
            this.editor.ExternalCommand += editor_OnPanelEvent;
            Controls.Add(editor);
            editor.BringToFront();

            FilePath = fileName;

            this.ThemeChanged();

            // Subscribed only when the manager exists. destroy unsubscribes only when a solution
            // is set.
            if (BuilderManager.Instance != null)
                BuilderManager.Instance.BuilderSettings.EncodingChanging += OnNewBarEncoding;

            Localize();
        }

        public BackTestSettings ScriptModule
        {
            get { return scriptModule; }
            set { scriptModule = value; }
        }

        internal EditorViewKind ViewKind
        {
            get { return viewKind; }
        }

        /// <summary>
        /// Guarded so the menus and panes are built once; later calls from the module setters and
        /// OnModuleLoaded do nothing. The view kind at the first call decides the menu layout, so a
        /// module must be set before it runs.
        /// </summary>
        public override void jbInit()
        {
            if (initialized)
                return;

            initialized = true;

            PopupMenu.Opening += toolBar_Opening;
            ContextMenuStrip = PopupMenu;

            List<string> encodings = BuilderManager.Instance.BuilderSettings.GetEncodingNames();

            defaultEncodingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            // The tag holds the default encoding's display name. Later checks compare the module's
            // encoding name against this tag to tick the Default item.
            defaultEncodingMenuItem.Tag = Optimization.BuilderSettings.EncodingDisplayName(BuilderManager.Instance.BuilderSettings.DefaultEncoding);
            defaultEncodingMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.Default") + 
                $" ({defaultEncodingMenuItem.Tag?.ToString()})";
            defaultEncodingMenuItem.Click += EncodingMenuItem_Click;
            encodingsToolStripMenuItem.DropDownItems.Add(defaultEncodingMenuItem);

            foreach (var enc in encodings)
            {
                var menuItem = new System.Windows.Forms.ToolStripMenuItem();
                menuItem.Text = enc;
                menuItem.Tag = enc;
                menuItem.Click += EncodingMenuItem_Click;
                encodingsToolStripMenuItem.DropDownItems.Add(menuItem);
            }
            settingsToolStripMenuItem.Enabled = outputState != null;

            if (viewKind == EditorViewKind.Text)
            {
                // Text view needs a non-null fileName here; FileInfo throws on null.
                var file = new System.IO.FileInfo(fileName);
                VisName = file.Name;

                PopupMenu.Items.AddRange(new ToolStripItem[]
                {
                    saveMenuItem,
                    toolStripMenuItem1,
                    cutToolStripMenuItem,
                    copyToolStripMenuItem,
                    pasteToolStripMenuItem,
                    toolStripMenuItem2,
                    findToolStripMenuItem1,
                    replaceToolStripMenuItem1
                });


            }
            else
            {
                // The errors pane and splitter exist only in module view. The code that shows or
                // hides them checks for null first.
                this.errorsControl = new ErrorsControl(outputState);
                errorsControl.Dock = DockStyle.Bottom;
                errorsControl.GotoRequested += OnGotoRequested;
                errorsControl.CollapseChanged += OnConsoleRestore;
                errorsControl.Visible = false;

                Controls.Add(errorsControl);

                outputSplitter = new AdvancedSplitter();
                outputSplitter.Dock = DockStyle.Bottom;
                outputSplitter.Height = 5;
                outputSplitter.MinSize = 50;

                Controls.Add(outputSplitter);

                // Sending the errors pane to the back keeps it docked below the splitter and the
                // fill-docked editor.
                errorsControl.SendToBack();
                BottomPanelVisible = false;

                this.PopupMenu.Items.AddRange(new ToolStripItem[] {
            this.compileToolStripMenuItem,
            this.buildToolStripMenuItem,
            this.runToolStripMenuItem,
            this.addBreakpointToolStripMenuItem,
            this.toolStripMenuItem1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.printToolStripMenuItem,
            this.commentToolStripMenuItem,
            this.uncommentToolStripMenuItem,
             this.encodingsToolStripMenuItem,
                this.formatToolStripMenuItem,
                this.toolStripMenuItem2,
                this.findToolStripMenuItem1,
                this.replaceToolStripMenuItem1,
                this.toolStripMenuItem3,
                this.addWatchMenuItem,
                this.toDefinitionMenuItem,
                this.outlingMenuItem,
                this.toolStripMenuItem4,
                this.settingsToolStripMenuItem});
            } 
        }



        /// <summary>
        /// The errors pane reports collapsed as true, so the bottom panel shows when it is not
        /// collapsed.
        /// </summary>
        private void OnConsoleRestore(bool state)
        {
            BottomPanelVisible = !state;
        }

        public override void UpdateSettings(bool showLots)
        {
        }

        internal ModuleState ActiveModule
        {
            get { return activeModule; }
            set
            {
                // Only the first non-null module is taken. Later assignments still re-register the
                // panel but do not swap the module.
                if (value != null && activeModule == null)
                {
                    activeModule = value;
                    this.editor.SourceModule = this.activeModule;
                    this.fileName = activeModule.FileName;
                    this.viewKind = EditorViewKind.Text;
                    jbInit();
                    Localize();
                }

                // Panels are registered only when not starting.
                if (!this.isStarting && Charting.AppContext.Instance != null)
                {
                    Charting.AppContext.Instance.RegisterPanel(this);
                }
            }
        }

        public ModuleState CurrentModule
        {
            get
            {
                // While a project module is loaded it wins over the text-view module.
                return (outputState == null) ? activeModule : outputState;
            }
        }

        internal TradingScriptObject ProjectModule
        {
            get
            {
                return outputState;
            }
            set
            {
                // Set-once, like ActiveModule. The source-changed handler is attached here and
                // removed in destroy, so it is registered once per panel.
                if (value != null && (outputState == null))
                {
                    outputState = value;

                    outputState.FileCheckRequested += SourceChanged;

                    this.editor.SourceModule = this.outputState;
                    this.fileName = outputState.FileName;
                    this.viewKind = EditorViewKind.Module;
                    jbInit();

                    outputState.TextSource = Editor;

                    Localize();
                }

                // Unlike ActiveModule, registration here also waits until the application context
                // is loaded.
                if (Charting.AppContext.Instance != null && Charting.AppContext.Instance.IsLoaded && !this.isStarting)
                {
                    Charting.AppContext.Instance.RegisterPanel(this);
                }
            }
        }

        bool SourceChanged(string source)
        {
            // inside the application folder
            var path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // A module loaded from the application's own directory is copied into the user project
            // or trading-tool directory before it is edited. Returning true tells the caller the
            // source was redirected.
            if (source.StartsWith(path))
            {
                string defaultsolution, localpath;
                if (CurrentModule != null && CurrentModule.InTradingTool())
                {
                    defaultsolution = ProjectPaths.GetTradingToolDir(ProjectType.NewRobot);
                }
                else
                {
                    defaultsolution = ProjectPaths.MyScriptsFolder;
                }

                localpath = System.IO.Path.Combine(defaultsolution, System.IO.Path.GetFileName(source));

                try
                {
                    // A failure to create the directory is ignored; SaveModuleAs then runs with a
                    // path whose folder may not exist.
                    if (!System.IO.Directory.Exists(defaultsolution))
                        System.IO.Directory.CreateDirectory(defaultsolution);
                }
                catch (Exception)
                {
                }

                // replace with copy
                if (BuilderManager.Instance != null)
                    BuilderManager.Instance.SaveModuleAs(outputState, localpath);

                return true;
            }
            return false;
        }

        public bool AllowCompile {
            get { return allowCompile; }
            set { allowCompile = value; }
        }

        /// <summary>
        /// Имя файла с исходным текстом модуля
        /// </summary>
        internal string FilePath
        {
            get { return fileName; }
            set
            {
                bool success = false;
                if (value != null && System.IO.File.Exists(value))
                {
                    var extension = System.IO.Path.GetExtension(value).ToLower();
                    if (extension == ".cs")
                    {
                        fileName = value;

                        if (solution != null)
                        {
                            // Only one background load runs at a time; a pending load for an
                            // earlier path is aborted before a new one starts.
                            if (asyncLoader != null)
                            {
                                asyncLoader.Abort();
                                asyncLoader = null;
                            }

                            // With compiling allowed, the module loads on a pool thread and the
                            // setter returns at once, so the rest of this method never runs.
                            // OnModuleLoaded finishes the setup on the UI thread.
                            if (allowCompile)
                            {
                                asyncLoader = Core2.ThreadPool2.StartThread(new WaitCallback(LoadModuleAsynx), value);
                                return;
                            }

                            // The synchronous path goes through ProjectModule, which accepts only
                            // the first non-null module; later loads into the same panel are
                            // ignored.
                            ProjectModule = solution.AddModule(value, false) as TradingScriptObject;
                            success = (ProjectModule != null);
                        }
                    }
                    else
                    {
                        // Non-.cs files open as plain text and always count as success. Only .pcm
                        // and .dll are loaded as solution modules.
                        success = true;
                        viewKind = EditorViewKind.Text;
                        fileName = value;

                        if (solution != null && 
                           (extension == ".pcm" || extension == ".dll"))
                        {
                            ActiveModule = solution.AddModule(value, false);
                        }
                        else
                        {
                            if (!isStarting && Charting.AppContext.Instance != null)
                            {
                                Charting.AppContext.Instance.RegisterPanel(this);
                            }
                        }
                    }
                }

                if (success)
                {
                    fileName = value;
                    jbInit();
                    Localize();
                }
                else
                {
                    // A missing file, or a .cs file that failed to load, closes the active panel.
                    // A null or empty value does not.
                    if (!String.IsNullOrEmpty(value))
                    {
                        AfterModuleDeleted();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. An encoding read from settings before the module existed is
        /// applied here, after ProjectModule is set, because EncodingMenuItem needs outputState.
        /// </summary>
        void OnModuleLoaded(object obj)
        {
            try
            {
                TradingScriptObject module = obj as TradingScriptObject;
                if (module != null)
                {
                    ProjectModule = module;
                    if (!string.IsNullOrEmpty(pendingEncoding))
                    {
                        EncodingMenuItem(pendingEncoding);
                        pendingEncoding = null;
                    }
                    jbInit();
                    ThemeChanged();
                    Localize();
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Runs on a pool thread. The UI is touched only through BeginInvoke on the first control found:
        /// the created editor, then the shared UI control once it has its handle (a workspace is
        /// restored at login, before the main form is shown), then the created main form. If none
        /// exists, the loaded module is dropped silently.
        /// </summary>
        void LoadModuleAsynx(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                string path = obj.ToString();
                TradingScriptObject moduleState = solution.AddModule(path, false) as TradingScriptObject;
                if (moduleState != null)
                {
                    if (Charting.AppContext.Instance != null)
                        moduleState.MaxVisibleBars = Charting3.ChartHost.MaxBarsCount;
                    fileName = path;
                    Control control = null;
                    if (editor.Created)
                        control = editor;
                    else if (Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.IsHandleCreated)
                        control = Bindings2.ComboBoxHelper.UiThreadControl;
                    else if (Screens.MainForm.Instance != null && Screens.MainForm.Instance.Created)
                        control = Screens.MainForm.Instance;
                    control?.BeginInvoke(new WaitCallback(OnModuleLoaded), new object[] { moduleState });
                }
                else
                {
                    AfterModuleDeleted();
                }
            }
            catch { }

            asyncLoader = null;
        }        

        /// <summary>
        /// Кодовый редактор на панели
        /// </summary>
        internal EditorPanel Editor
        {
            get { return editor; }
        }

        public override bool CanClose()
        {
            return ConfirmSaveChanges() != DialogResult.Cancel;
        }

        /// <summary>
        /// Событие на запуск выполнения на истории
        /// </summary>
        public event EventHandler RunStrategyRequested;

        void editor_OnPanelEvent(string text)
        {
            if (text == "Save")
            {
                saveClick(null, null);
            }
            else if (text == "Settings")
            {
                settingsMenuItem_Click(null, null);
            }
            else if (text == "Run")
            {
                // Run saves first, so the run uses the text on disk. The sender is an array of the
                // module, the bars selector and the cycle count; the event args are null.
                saveClick(null, null);
                // Run
                if (this.RunStrategyRequested != null)
                    this.RunStrategyRequested(new object[] { outputState, barsSelector, cycleCount }, null);
            }
        }

        public bool BottomPanelVisible
        {
            get { return this.bottomPanelVisible; }
            set
            {
                this.bottomPanelVisible = value;

                if (this.errorsControl != null)
                    this.errorsControl.Visible = this.bottomPanelVisible;
                if (this.outputSplitter != null)
                    this.outputSplitter.Visible = this.bottomPanelVisible;
                if (this.editor != null && this.editor.BottomPanelButton != null)
                    this.editor.BottomPanelButton.Checked = this.bottomPanelVisible;
            }
        }

        private Solution CurrentSolution
        {
            get
            {
                if (BuilderManager.Instance == null)
                    return null;
                return BuilderManager.Instance.Solution;
            }
        }

        void AfterModuleDeleted()
        {
            Charting.AppContext evs = Charting.AppContext.Instance;
            if (evs != null)
            {
                evs.CloseActivePanel(false);
            }
        }

        public override string ToString()
        {
            return "BUILDEREDITORSPANEL";
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
        {
            XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
            // Only common settings carry the file, encoding and script properties. The path is
            // stored in abstract form and SetXmlSettings resolves it back with GetRealPath.
            if (isCommon)
            {
                XmlElement child = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("fileName");
                string path = fileName;
                if (BuilderManager.Instance != null && BuilderManager.Instance.BuilderSettings != null)
                    path = BuilderManager.Instance.BuilderSettings.GetAbstractPath(fileName);
                child.InnerText = path;
                element.AppendChild(child);

                // An encoding is written only when the module has one of its own; with no entry,
                // the default encoding is used on load.
                if (outputState?.GetEncoding() != null)
                {
                    child = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("encoding");
                    child.InnerText = Optimization.BuilderSettings.EncodingDisplayName(outputState.GetEncoding());
                    element.AppendChild(child);
                }

                if (scriptModule != null)
                {
                    try
                    {
                        child = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("scriptItem");
                        ArrayList properties = scriptModule.Properties;
                        if (properties != null)
                        {
                            for (int i = 0; i < properties.Count; i++)
                            {
                                if (properties[i] is PropertyItem)
                                {
                                    XmlNode node = ((PropertyItem)properties[i]).ToXmlNode();
                                    if (node != null)
                                        child.AppendChild(node);
                                }
                            }
                        }
                        element.AppendChild(child);
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex);
                    }
                }
            }
            return element;
        }

        public override void SetXmlSettings(XmlElement element)
        {
            foreach (XmlElement child in element.ChildNodes)
            {
                if (child.Name == "fileName")
                {
                    string path = child.InnerText;
                    if (BuilderManager.Instance != null && BuilderManager.Instance.BuilderSettings != null)
                        path = BuilderManager.Instance.BuilderSettings.GetRealPath(path);
                    FilePath = path;
                }
                else if (child.Name == "encoding")
                {
                    // When the module has not loaded yet, the encoding is kept until
                    // OnModuleLoaded applies it.
                    if (outputState != null)
                    {
                        EncodingMenuItem(child.InnerText);
                        pendingEncoding = null;
                    }
                    else
                    {
                        pendingEncoding = child.InnerText;
                    }
                }
                else if (child.Name == "position")
                {
                    // The position has the form "AxBxC". Only the first part is used, as the line
                    // to scroll to, and "0" means none. For example, "120x5x3" goes to line 120,
                    // column 0.
                    string[] parts = child.InnerText.Split(new char[] { 'x' });
                    if (parts.Length == 3 && editor != null)
                    {
                        // int.Parse throws on a non-numeric line, and nothing here catches it.
                        if (parts[0] != "0")
                            editor.GoToLine(int.Parse(parts[0]), 0);
                    }
                }
                else if (child.Name == "breakpoints")
                {
                    // Breakpoints are stored as space-separated line numbers. Each is toggled, so
                    // a number listed twice ends with no breakpoint, and entries that do not parse
                    // are skipped.
                    string[] lines = child.InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (editor != null)
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            int line;
                            if (int.TryParse(lines[i], out line))
                                editor.ToggleBreakPointAtLine(line);
                        }
                    }
                }
                else if (child.Name == "scriptItem" && scriptModule != null)
                {
                    try
                    {
                        ArrayList items = new ArrayList();
                        // Each child node becomes one PropertyItem. They are stored as
                        // SavedProperties, not applied to the live Properties.
                        for (int i = 0; i < child.ChildNodes.Count; i++)
                        {
                            items.Add(new PropertyItem(child.ChildNodes[i]));
                        }
                        scriptModule.SavedProperties = items;
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex);
                    }
                }
            }
            base.SetXmlSettings(element);
        }

        public override void UpdateTotal()
        {
            if (editor != null)
                editor.AdvanceParseCounter();
            base.UpdateTotal();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (editor != null)
                editor.ThemeChanged();
            if (errorsControl != null)
                errorsControl.ThemeChanged();
            outputSplitter?.ThemeChanged();
        }

        /// <summary>
        /// With a solution, the module is unloaded from the solution before the editor detaches,
        /// and disposed after it. The menu handlers are always unhooked.
        /// </summary>
        public override void destroy()
        {
            if (solution != null)
            {
                if (BuilderManager.Instance != null)
                    BuilderManager.Instance.BuilderSettings.EncodingChanging -= OnNewBarEncoding;

                if (outputState != null)
                {
                    outputState.FileCheckRequested -= SourceChanged;
                    solution.RemoveModule(outputState);
                }

                if (editor != null)
                {
                    editor.ExternalCommand -= editor_OnPanelEvent;
                    editor.BottomPanelButton.Click -= OnBottomPanelButtonClick;
                    editor.Detach();
                    editor = null;
                }

                if (outputState != null)
                {
                    outputState.Dispose();
                    outputState = null;
                }

                solution = null;
                scriptModule = null;
            }

            if (PopupMenu != null)
                PopupMenu.Opening -= toolBar_Opening;

            compileToolStripMenuItem.Click -= OnCompileModuleClick;
            addWatchMenuItem.Click -= addWatchItem_Click;
            toDefinitionMenuItem.Click -= toDefinitionItem_Click;
            buildToolStripMenuItem.Click -= buildToolStripMenuItem_Click;
            addBreakpointToolStripMenuItem.Click -= addBreakpointToolStripMenuItem_Click;
            runToolStripMenuItem.Click -= runToolStripMenuItem_Click;
            cutToolStripMenuItem.Click -= cutToolStripMenuItem_Click;
            copyToolStripMenuItem.Click -= copyToolStripMenuItem_Click;
            pasteToolStripMenuItem.Click -= pasteToolStripMenuItem_Click;
            printToolStripMenuItem.Click -= printToolStripMenuItem_Click;
            commentToolStripMenuItem.Click -= commentToolStripMenuItem_Click;
            uncommentToolStripMenuItem.Click -= uncommentToolStripMenuItem_Click;
            findToolStripMenuItem1.Click -= findToolStripMenuItem_Click;
            replaceToolStripMenuItem1.Click -= replaceToolStripMenuItem_Click;
            saveMenuItem.Click -= saveClick;
            settingsToolStripMenuItem.Click -= settingsMenuItem_Click;
            outlingMenuItem.DropDownOpened -= outlingMenuItem_Opened;
            toggleOutlingMenuItem.Click -= toggleOutlingMenuItem_Click;
            toggleAllOutlingMenuItem.Click -= toggleAllOutlingMenuItem_Click;
            stopOutlingMenuItem.Click -= stopOutlingMenuItem_Click;
            collapseToDefinitionsMenuItem.Click -= collapseToDefinitionsMenuItem_Click;
            formatToolStripMenuItem.Click -= formatToolStripMenuItem_Click;

            // Every encoding item is unhooked, including the Default item added in jbInit.
            foreach (var item in encodingsToolStripMenuItem.DropDownItems)
            {
                ((ToolStripMenuItem)item).Click -= EncodingMenuItem_Click;
            }

            if (errorsControl != null)
            {
                errorsControl.GotoRequested -= OnGotoRequested;
                errorsControl.CollapseChanged -= OnConsoleRestore;
                errorsControl.Dispose();
                errorsControl = null;
            }

            base.destroy();
        }

        public void Localize()
        {
            toDefinitionMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.toDefinition");
            addWatchMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.addWatch");
            compileToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.compile");
            buildToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.compileall");
            runToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.run");
            addBreakpointToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.AddBreakpoint");
            cutToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.cut");
            copyToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.copy");
            pasteToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.paste");
            commentToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.comment");
            uncommentToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.uncomment");
            findToolStripMenuItem1.Text = Charting.Localization2.Translate("builder.mainform.menu.find");
            replaceToolStripMenuItem1.Text = Charting.Localization2.Translate("builder.mainform.menu.replace");
            settingsToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.settings");
            saveMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.save");
            encodingsToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.encoding");
            formatToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.format");
            outlingMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.outling");
            toggleOutlingMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.toggle");
            toggleAllOutlingMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.toggleall");
            stopOutlingMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.stopoutling");
            collapseToDefinitionsMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.collapse");
            printToolStripMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.print");
        }

        private void OnBottomPanelButtonClick(object sender, EventArgs e)
        {
            BottomPanelVisible = !bottomPanelVisible;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
        }

        private void OnGotoRequested(string module, int line, int column)
        {
            editor.GoToLine(line, column);
        }

        // Обработка команд
        internal bool CanExecuteAction(EditorActions action)
        {
            // Print and any action not listed report false.
            switch (action)
            {
                case EditorActions.Undo:
                    return Editor != null && Editor.CanUndo;
                case EditorActions.Redo:
                    return Editor != null && Editor.CanRedo;
                case EditorActions.Cut:
                case EditorActions.Copy:
                case EditorActions.Delete:
                    return Editor != null && Editor.SelectionExists;
                case EditorActions.Paste:
                    return Editor != null && Editor.CanPaste;
                case EditorActions.SelectAll:
                case EditorActions.Find:
                case EditorActions.Replace:
                case EditorActions.GoToLine:
                    return Editor != null;
                case EditorActions.Print:
                default:
                    return false;
            }
        }

        internal void ToggleBreakpoint()
        {
            if (Editor != null)
            {
                Editor.ToggleBreakPointAtCaret();
            }
        }

        private void toDefinitionItem_Click(object sender, EventArgs e)
        {
            Editor.Editor.GoToDefinition();
        }

        /// <summary>
        /// Adds the selection, or else the word at the caret, as a watch. Empty text or a bare
        /// newline is ignored.
        /// </summary>
        void addWatchItem_Click(object sender, EventArgs e)
        {
            Charting.AppContext manager = BuilderManager.Instance.GetMainForm();
            if (manager != null)
            {
                string curExpress = null;

                if (Editor.HasSelection)
                {
                    int start, stop;
                    curExpress = Editor.GetSelectionRange(out start, out stop);
                }
                else
                {
                    curExpress = Editor.GetWordAtCaret();
                }

                // A selection of a single line break is not added as a watch.
                if (!string.IsNullOrEmpty(curExpress) && curExpress != Environment.NewLine)
                    manager.AddWatch(curExpress);
            }
        }

        private void uncommentToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (Editor != null)
            {
                Editor.HideSearchPanel();
            }
        }

        private void commentToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (Editor != null)
            {
                Editor.ShowSearchPanel();
            }
        }

        private void outlingMenuItem_Opened(object sender, EventArgs e)
        {
            this.stopOutlingMenuItem.Checked = !editor.FoldingEnabled;
        }

        /// <summary>
        /// When folding is off, turning it on starts a parse. The collapse waits for ParsingEnded,
        /// when the foldings exist, and the handler removes itself so it runs once.
        /// </summary>
        void collapseToDefinitionsMenuItem_Click(object sender, EventArgs e)
        {
            if (!editor.FoldingEnabled)
            {
                EventHandler delF = null;
                delF = (o, iner) =>
                {
                    CollapseAllFoldings();
                    editor.ParsingEnded -= delF;
                };
                editor.ParsingEnded += delF;

                ToggleFoldingMode();

                return;
            }
            CollapseAllFoldings();
        }

        public void CollapseAllFoldings()
        {
            foreach (FoldingSection fold in editor.Editor.GetFoldingManager().AllFoldings)
            {
                // Sections that are collapsed manually only are left open.
                if (!fold.IsCollapsedManuallyOnly)
                    fold.IsFolded = true;
            }
        }

        public void ToggleFoldingMode()
        {
            editor.FoldingEnabled = !editor.FoldingEnabled;
        }

        public void ExpandAllFoldings()
        {
            foreach (FoldingSection fold in editor.Editor.GetFoldingManager().AllFoldings)
            {
                fold.IsFolded = false;
            }
        }

        public void ToggleFoldAtCaret()
        {
            // GetFoldingsContaining lists enclosing sections outermost first, so the last is the
            // innermost around the caret, and that one is toggled.
            var foldings = editor.Editor.GetFoldingManager().GetFoldingsContaining(((TextEditor)Editor.Editor).TextArea.Caret.Offset);
            if (foldings.Count != 0)
                foldings[foldings.Count - 1].IsFolded = !foldings[foldings.Count - 1].IsFolded;
        }

        void stopOutlingMenuItem_Click(object sender, EventArgs e)
        {
            ToggleFoldingMode();
        }

        /// <summary>
        /// Like collapse-to-definitions, but expands all once parsing ends when folding was off.
        /// </summary>
        void toggleAllOutlingMenuItem_Click(object sender, EventArgs e)
        {
            if (!editor.FoldingEnabled)
            {
                EventHandler delF = null;
                delF = (o, iner) =>
                {
                    ExpandAllFoldings();
                    editor.ParsingEnded -= delF;
                };
                editor.ParsingEnded += delF;

                ToggleFoldingMode();

                return;
            }
            ExpandAllFoldings();
        }

        /// <summary>
        /// Same deferral as above, for the fold at the caret.
        /// </summary>
        void toggleOutlingMenuItem_Click(object sender, EventArgs e)
        {
            if (!editor.FoldingEnabled)
            {
                EventHandler delF = null;
                delF = (o, iner) =>
                {
                    ToggleFoldAtCaret();
                    editor.ParsingEnded -= delF;
                };
                editor.ParsingEnded += delF;

                ToggleFoldingMode();

                return;
            }
            ToggleFoldAtCaret();
        }

        void toolBar_Opening(object sender, CancelEventArgs e)
        {
            if(defaultEncodingMenuItem != null)
            {
                defaultEncodingMenuItem.Text = Charting.Localization2.Translate("builder.mainform.menu.Default") +
                $" ({defaultEncodingMenuItem.Tag?.ToString()})";
            }
            // This visibility is overridden a few lines below, where the separator and settings
            // item are always hidden.
            toolStripMenuItem4.Visible = outlingMenuItem.Visible = editor.CanEdit;

            ScriptRunner sh = null;
            if (BuilderManager.Instance != null)
            {
                sh = BuilderManager.Instance.Runner;
            }
            if (sh != null)
            {
                runToolStripMenuItem.Enabled = sh.AppState.IsPaused || !sh.IsRunning;
            }

            addBreakpointToolStripMenuItem.Text = editor.GetBreakPointMenuText();

            bool indicatorSourceFile = this.outputState != null && this.outputState.ModuleType == ProjectType.IndicatorFile;
            runToolStripMenuItem.Visible = !indicatorSourceFile;

            toolStripMenuItem4.Visible = settingsToolStripMenuItem.Visible = false;

            if (Editor != null)
            {
                addWatchMenuItem.Visible = !String.IsNullOrEmpty(Editor.GetWordAtCaret()) || Editor.HasSelection;
            }
            else
            {
                toDefinitionMenuItem.Visible = false;
                addWatchMenuItem.Visible = false;
            }

            if (Localizer.IsHidden("builder.mainform.menu.print"))
                printToolStripMenuItem.Visible = false;

            formatToolStripMenuItem.Visible = this.outputState != null && this.outputState.ModuleLanguage == ProgramLanguage.CSharp;
            encodingsToolStripMenuItem.Visible = this.outputState != null && this.outputState.ModuleLanguage == ProgramLanguage.BasicEL;

            var enc = this.outputState?.GetEncoding();
            if (enc == null)
            {
                foreach(var item in encodingsToolStripMenuItem.DropDownItems)
                {
                    ((ToolStripMenuItem)item).Checked = false;
                }
                defaultEncodingMenuItem.Checked = true;
            }
            else
            {
                var chain = Optimization.BuilderSettings.EncodingDisplayName(enc);
                // When the module's encoding has the same name as the default, the Default item is
                // ticked instead of the named entry, so only one item is checked.
                if(defaultEncodingMenuItem.Tag.ToString() == chain)
                {
                    foreach (var item in encodingsToolStripMenuItem.DropDownItems)
                    {
                        ((ToolStripMenuItem)item).Checked = false;
                    }
                    defaultEncodingMenuItem.Checked = true;
                }
                else
                {
                    foreach (var item in encodingsToolStripMenuItem.DropDownItems)
                    {
                        ((ToolStripMenuItem)item).Checked = ((ToolStripMenuItem)item).Tag.ToString() == chain;
                    }
                }
            }
            // Compile and build are disabled while a run is being prepared. This reads the context
            // without a null check.
            compileToolStripMenuItem.Enabled = buildToolStripMenuItem.Enabled = !Builder.BuilderManager.IsRunning;
        }

        private void replaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (BuilderManager.Instance != null)
            {
                BuilderManager.Instance.SetFindReplaceMode(true);
            }
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (BuilderManager.Instance != null)
            {
                BuilderManager.Instance.SetFindReplaceMode(false);
            }
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Editor != null)
                Editor.PasteText();
        }

        private void formatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Editor != null)
            {
                Editor.ShowCodeActions();
            }
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Editor != null)
            {
                Editor.CopyText();
            }
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Editor != null)
            {
                Editor.PrintDocument();
            }
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Editor != null)
            {
                Editor.CutText();
            }
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (BuilderManager.Instance != null)
            {
                BuilderManager.Instance.DebugStep();
            }
        }

        private void addBreakpointToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (Editor != null)
                Editor.ToggleBreakPointAtCaret();
        }

        private async void buildToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (BuilderManager.Instance != null)
                await BuilderManager.Instance.CompileAllAsync(true);
        }

        internal async void OnCompileModuleClick(object sender, EventArgs e)
        {
            if (Editor != null)
                await Editor.PrepareModuleAsync();
        }

        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            
        }

        private void saveClick(object sender, EventArgs e)
        {
            if (Editor != null)
            {
                Editor.SaveDocument();
            }
        }

        public string PanelName
        {
            get { return this.ToString(); }
        }

        public List<ActionInfo> PanelHotKeys
        {
            // Only the compile item is exposed as a panel hot key.
            get { return new List<ActionInfo>() { new HotKeyButton(compileToolStripMenuItem) }; }
        }

        public void Panel_KeyUp(object sender, KeyEventArgs e)
        {
            // The builder's keys, as the editor's own key handler hands them (its text area's keys).
            if (!e.Handled && BuilderManager.Instance != null)
                e.Handled = BuilderManager.Instance.ProcessShortcut(e.KeyData);
        }

        void OnNewBarEncoding(EncodingInfo newEnc)
        {
            if (editor == null)
                return;
            // Reloading for a new default encoding applies only when the module has no encoding of
            // its own; a module with an explicit encoding keeps it and ignores the change.
            if (outputState == null || outputState.GetEncoding() != null)
                return;
            
            try
            {
                if (outputState.IsChanged)
                {
                    if (AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("builder.AskForLoseChanges"), outputState.Name, MessageBoxButtons.YesNo,
                        AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.No)
                        return;
                }
                
                // The decoded text replaces the editor contents without a save. The module is
                // marked changed, so closing later asks whether to save.
                editor.ReplaceTextKeepingCaret(newEnc.GetEncoding().GetString(System.IO.File.ReadAllBytes(outputState.FileName)));
                editor.SetChanged(true);
                outputState.ResetTradingResult();
                outputState.DropCompilationResult();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        void EncodingMenuItem_Click(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
                return;
            EncodingMenuItem(menuItem.Tag as string);
        }

        void EncodingMenuItem(string encoding)
        {
            try
            {
                // The test runs before the null check on outputState below, so the lose-changes
                // prompt runs against outputState first. Answering No leaves the text and the
                // stored encoding unchanged.
                if (BuilderManager.Instance == null || 
                    (outputState.IsChanged && AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("builder.AskForLoseChanges"), outputState.Name, MessageBoxButtons.YesNo,
                        AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.No))
                    return;
                // An unknown display name yields null here, which is treated as "use the default".
                // That is how the Default menu item, whose tag is the default's display name, ends
                // in SetEncoding(null).
                EncodingInfo enc = BuilderManager.Instance.BuilderSettings.FindEncodingByDisplayName(encoding);
                    
                if (outputState == null || editor == null)
                    return;

                // The file on disk is decoded again with the chosen encoding, so unsaved edits in
                // the editor are replaced, which is why the prompt above asks first.
                var bytes = System.IO.File.ReadAllBytes(outputState.FileName);
                string text = null;
                if (enc == null)
                {
                    outputState.FileEncoding = null;
                    text = BuilderManager.Instance.BuilderSettings.DefaultEncoding.GetEncoding().GetString(bytes);
                }
                else
                {
                    outputState.FileEncoding = enc;
                    text = enc.GetEncoding().GetString(bytes);
                }
                // A byte order mark decoded into the text becomes a space rather than being
                // dropped, so the text keeps its length and the caret offset stays valid.
                text = text.Replace('\uFEFF'.ToString(), " ");
                
                editor.SuspendLayout();
                editor.ReplaceTextKeepingCaret(text);
                editor.ResumeLayout();
                // The text came from disk but may differ from the saved bytes under the new
                // encoding, so the document is flagged changed. Trading and compilation results
                // from the old text are dropped.
                editor.SetChanged(true);
                outputState.ResetTradingResult();
                outputState.DropCompilationResult();
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// No is the result when nothing changed, so CanClose allows the close. Only Cancel keeps
        /// the panel open.
        /// </summary>
        internal DialogResult ConfirmSaveChanges()
        {
            DialogResult res = DialogResult.No;

            if (outputState != null && outputState.IsChanged)
            {
                res = AdvancedMessageBox.ShowWithFocus(
                    String.Format(CultureInfo.CurrentCulture, "{0} \"{1}\"?", Charting.Localization2.Translate("builder.mainform.savepr"), outputState.Name),
                    Charting.Localization2.Translate("builder.mainform.confirm"),
                    MessageBoxButtons.YesNoCancel, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                if (res == DialogResult.Yes)
                    outputState.Save();
            }
            else
            if (outputState == null && editor != null && editor.IsChanged)
            {

                res = AdvancedMessageBox.ShowWithFocus(
                    String.Format(CultureInfo.CurrentCulture, "{0} \"{1}\"?", Charting.Localization2.Translate("builder.mainform.savepr"), System.IO.Path.GetFileName(fileName)),
                    Charting.Localization2.Translate("builder.mainform.confirm"),
                    MessageBoxButtons.YesNoCancel, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                if (res == DialogResult.Yes)
                {
                    try
                    {
                        string text = editor.GetText();
                        // A plain text file is written back in an encoding chosen from its
                        // content, falling back to the system default. A write failure is logged
                        // and the close still goes ahead.
                        System.IO.File.WriteAllText(fileName, text, TradingScriptObject.DetectEncoding(text, Encoding.Default));
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex);
                    }
                }
            }
            
            return res;
        }
    }
}
