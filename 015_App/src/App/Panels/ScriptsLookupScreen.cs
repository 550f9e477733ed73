/*
 * A modal Windows Forms dialog that shows the script projects known to the session's script
 * manager as a searchable tree, grouped by kind (indicators, strategies, autobrokers, macros) and
 * then by folder. The user can pick a script, or create, edit, delete or import one. Construction
 * fills the kind combo, subscribes to the script manager's change and removal events, and sets the
 * mode. From then on, every filter edit, combo change or script event goes through RefreshTree.
 * RefreshTree clears the tree, calls LoadScriptsLib once per permitted kind, updates the status
 * counts and reselects the node that was selected before. The static pickers create the dialog,
 * rebuild it with their options, show it and read the selection back; the expand state is kept in
 * a static list shared by all instances. OpenScript resolves a script name to a source file
 * through a static, lazily filled cache of file paths.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Runtime.Shared;
using AccountSelection;
using Accounts;
using App.Trees;
using Builder;
using Charts;
using Controls2;
using Core2;
using OrderEntry2;
using Performance;
using ProjectWizard;
using QuickTableControls;
using Resources;
using Screens;
using Scripting;
using Search;
// A script project of the user's script folders (the module store's entry).
using ScriptProject = ProjectModel.ProjectEntry;

namespace App.Panels
{
    /// <summary>
    /// Dialog for looking up and selecting scripts.
    /// </summary>
    [ScreenName("ScriptsLookupScreen")]
    public class ScriptsLookupScreen : AdvancedForm, IMovableNows, IDialogContent, IDisposable
    {
        #region Fields

        /// <summary>
        /// The text typed here is the search pattern that SearchFilter returns, and every change to
        /// it rebuilds the whole tree through filterTextBox_TextChanged.
        /// </summary>
        public AdvancedTextBox filterTextBox;
        /// <summary>
        /// The item positions in this combo are fixed by the Mode getter and setter: 0 All, 1
        /// Indicator, 2 Strategy, 3 AutoBroker. LoadModulesList adds positions 2 and 3 only when
        /// the user has the matching permissions.
        /// </summary>
        public AdvancedComboBox scriptTypeCombo;
        public AdvancedButton importButton;
        public AdvancedButton okButton;
        public AdvancedButton cancelButton;
        public ConfirmationAreaPanel buttonsPanel;
        public Panel InfoPanel;
        public Panel topPanel;
        public AdvancedLabel StatusLabel;
        public ConfirmationAreaPanel centerPanel;
        /// <summary>
        /// Root nodes are either group headers or, outside All mode, the hoisted children of the
        /// single group. Script and folder nodes carry a ScriptTreeItem in Object; group headers
        /// carry no object.
        /// </summary>
        public QuickTree2 treeView;
        public Panel allcontentPaddingPanel;
        public AdvancedButton btnExpandAll;
        public AdvancedButton btnCollapseAll;

        /// <summary>
        /// One menu is shared by the form and the tree. Its items' visibility and enabled state are
        /// recomputed in _contextMenu_Opening every time it opens, not when the selection changes.
        /// </summary>
        protected ChartActionToolStrip _contextMenu = new ChartActionToolStrip();
        protected ToolStripMenuItem editScriptItem;
        protected ToolStripMenuItem deleteScriptItem;
        protected ToolStripMenuItem createNewScriptItem;
        protected ToolStripSeparator separatorItem;
        protected ToolStripMenuItem expandAllItem;
        protected ToolStripMenuItem collapseAllItem;

        private QuickTable infoTable;
        /// <summary>
        /// When true, LoadScriptsLib skips any script that is a macro or passes
        /// IAccountPerformItems.IsScriptAllowed. When false, it keeps only those scripts. The
        /// pickers overwrite this value before they rebuild the tree.
        /// </summary>
        private bool _excludeMacroses = true;
        /// <summary>
        /// When true, script nodes get checkboxes, and SelectedScriptPath falls back to the first
        /// checked script node if the selected node gives no class name.
        /// </summary>
        private bool _useCheckBoxes;
        /// <summary>
        /// Chooses whether the outer RefreshTree passes Indicator or All as the mode filter
        /// argument to the inner rebuild.
        /// </summary>
        private bool _onlyIndicators;
        /// <summary>
        /// Counts scripts that pass the kind, exclusion-prefix and macro filters, before the search
        /// text is applied. RefreshTree resets it to zero before each rebuild, and it is shown as
        /// the total in the status label.
        /// </summary>
        private int _totalNodesCount;
        /// <summary>
        /// Counts only the script nodes actually added, that is, those that also match the search
        /// text. It is reset together with _totalNodesCount.
        /// </summary>
        private int _filteredNodesCount;
        /// <summary>
        /// The item to reselect after a rebuild. It is taken from the selected node when the
        /// rebuild starts, or set by importButton_Click. RefreshTree clears it when done.
        /// </summary>
        private ScriptTreeItem _recentTreeNode;
        /// <summary>
        /// The freshly built node whose script is the same object as _recentTreeNode's script.
        /// LoadScriptsLib finds it, and RefreshTree selects and scrolls to it.
        /// </summary>
        private FunctionNode _recentSelectedNode;
        /// <summary>
        /// Lets the Strategy group appear even without the FUNCTION_BUILDER permission. Only
        /// PickScript sets it, and it must be set before that method's RefreshTree call.
        /// </summary>
        private bool _forceAllowStrategy;
        /// <summary>
        /// Set by collapse-all. RefreshTree in All mode expands everything, so the next filter edit
        /// collapses the tree again once the rebuild is done, then clears this flag.
        /// </summary>
        private bool _collapsePending;
        /// <summary>
        /// The normal and hover info icons are placed on every script node built by LoadScriptsLib.
        /// ThemeChanged reloads them, so nodes built after a theme change use the new images.
        /// </summary>
        private Bitmap infoImageNormal;
        private Bitmap infoImageHover;
        /// <summary>
        /// Filled by Localize and shown by HandleInfoFunction on the disabled import button, which
        /// is why the constructor calls Localize first.
        /// </summary>
        private string disabledTooltip;
        /// <summary>
        /// Once the Mode setter receives anything other than All, this value pins the Mode getter
        /// and the combo is hidden. Nothing in this class sets it back to All.
        /// </summary>
        private ScriptLookupMode hiddenMode = ScriptLookupMode.All;
        private IContainer components = null;
        /// <summary>
        /// Copy of the tree's selection, taken in treeView_SelectionChanged and exposed through
        /// SelectedNode. It is separate from treeView.SelectedNode and can differ from it after a
        /// rebuild.
        /// </summary>
        private FunctionNode _selectedItem;
        private string _selectedState;

        /// <summary>
        /// Static cache of .cs and .vb paths from RefreshProjectPaths, shared by every instance. A
        /// null value means it is not loaded yet or was dropped so that getProjectPath reloads it.
        /// </summary>
        private static string[] scriptProjectFiles = null;
        /// <summary>
        /// Static snapshot of node texts and expand flags. SaveTreeState fills it and
        /// RestoreTreeState reads it, so expand state carries from one ShowScriptPickerWithNames
        /// dialog to the next.
        /// </summary>
        private static List<SavableNode> savedNodesList = new List<SavableNode>();

        #endregion Fields

        #region Properties
        public virtual string SearchFilter
        {
            get { return filterTextBox.Text; }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// The order matters. InitializeComponent creates the controls. LoadModulesList must fill
        /// the combo before SetMode, because the Mode setter selects by index. ThemeChanged and
        /// Localize must run before HandleInfoFunction, which reads disabledTooltip.
        /// </summary>
        public ScriptsLookupScreen(ScriptLookupMode mode, AppContext app, bool isSatelite)
        {
            InitializeComponent();

            importButton.Visible = !Localizer.IsHidden("screen.lookup.scripts.Import");
            StartPosition = FormStartPosition.CenterScreen;
            Font = AppContext2.Instance.GetFonts().GetRegularFont();
            Icon = Localizer.GetIcon("resources.Panels.scriptsLookupPanel.ico");

            // Setting the combo's SelectedIndex to 0 raises SelectedIndexChanged, so the tree is
            // first built here, before the theme images or the mode are set.
            LoadModulesList();
            // Every script change or removal reported by the script manager rebuilds the tree.
            // Dispose removes both handlers, built from the same instance and methods.
            global::Charting.UserSession.Current.GetScriptManager().AddScriptRemovedListener(new ScriptChangedHandler(this.OnScriptDeleted));
            global::Charting.UserSession.Current.GetScriptManager().AddScriptChangedListener(new ScriptChangedHandler(this.OnScriptChanged));

            // The info table is bound to a blank row only to set up its two columns. It sits 35
            // pixels below the top of InfoPanel and stretches with it.
            infoTable = new QuickTable();
            infoTable.BindTable(new ScriptInfoRow(null, null), null);
            infoTable.Bounds = new Rectangle(0, 35, InfoPanel.Width, InfoPanel.Height - 35);
            infoTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            infoTable.HeaderVisible = false;
            infoTable.IsReadOnly = true;
            InfoPanel.Controls.Add(infoTable);

            // A mode other than All selects its combo position, pins hiddenMode and hides the
            // combo. All only selects position 0.
            SetMode(mode);

            _contextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            _contextMenu.Opening += _contextMenu_Opening;
            this.ContextMenuStrip = _contextMenu;

            treeView.AllowColumnReorder = false;
            treeView.ContextMenuStrip = _contextMenu;
            treeView.ExpandMemory = ExpandMemoryMode.Remember;
            treeView.SelectionMode = App.Trees.SelectionMode.Single;
            // The label is chosen from the constructor's mode argument; Localize later replaces it
            // based on Mode.
            createNewScriptItem = new ToolStripMenuItem(global::Charting.Localization2.Translate(mode == ScriptLookupMode.Indicator ? "screen.lookup.scripts.createNewScript.indicator" : "screen.lookup.scripts.createNewScript.strategy"));
            createNewScriptItem.Click += new EventHandler(CreateNewScriptItem_Click);
            _contextMenu.Items.Add(createNewScriptItem);
            editScriptItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("screen.lookup.scripts.editScript"));
            editScriptItem.Click += new EventHandler(EditScriptItem_Click);
            editScriptItem.Enabled = false;
            _contextMenu.Items.Add(editScriptItem);
            deleteScriptItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("screen.lookup.scripts.deleteScript"));
            deleteScriptItem.Click += new EventHandler(DeleteScriptItem_Click);
            deleteScriptItem.Enabled = false;
            _contextMenu.Items.Add(deleteScriptItem);
            separatorItem = new ToolStripSeparator();
            _contextMenu.Items.Add(separatorItem);

            expandAllItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("screen.lookup.scripts.expandAll"));
            // Both menu items and both toolbar buttons share MenuItem_Click, which tells expand
            // from collapse by comparing the sender.
            expandAllItem.Click += new EventHandler(MenuItem_Click);
            _contextMenu.Items.Add(expandAllItem);
            collapseAllItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("screen.lookup.scripts.collapseAll"));
            collapseAllItem.Click += new EventHandler(MenuItem_Click);
            _contextMenu.Items.Add(collapseAllItem);
            btnExpandAll.Click += new EventHandler(MenuItem_Click);
            btnCollapseAll.Click += new EventHandler(MenuItem_Click);

            filterTextBox.TabIndex = 0;
            // Puts keyboard focus in the filter box once the dialog is on screen, so typing
            // filters immediately.
            this.Shown += new System.EventHandler(this.ScriptsLookupScreen_Shown);

            // ThemeChanged loads the info icons and button images. Localize sets disabledTooltip,
            // which HandleInfoFunction reads right after it.
            ThemeChanged();
            Localize();
            HandleInfoFunction();
        }

        #endregion Constructors

        /// <summary>
        /// The import button starts disabled in InitializeComponent. It is enabled only when
        /// FUNCTION_INDICATOR_IMPORT is allowed; otherwise it shows the localized disabled tooltip.
        /// </summary>
        private void HandleInfoFunction()
        {
            var isInfoDisplay = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_INDICATOR_IMPORT");
            importButton.Enabled = isInfoDisplay;
            importButton.Tooltip = isInfoDisplay ? null : disabledTooltip;
        }

        private void ScriptsLookupScreen_Shown(object sender, EventArgs e)
        {
            filterTextBox.Focus();
        }

        /// <summary>
        /// Processes dialog keys (Esc/Enter).
        /// </summary>
        /// <param name="msg">Message.</param>
        /// <param name="keyData">Key code.</param>
        /// <returns>True if key data has been processed.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Every command key is passed to ProcessEscEnter with this form, and its result tells
            // Windows Forms whether the key was handled.
            return ProcessEscEnter(this, keyData);
        }

        /// <summary>
        /// A pinned hiddenMode wins over the combo. Otherwise the combo position maps to the mode,
        /// and position -1 or any unknown position gives All. For example, constructing with
        /// Strategy pins Strategy even if the combo index later changes.
        /// </summary>
        public ScriptLookupMode Mode
        {
            get
            {
                if (hiddenMode != ScriptLookupMode.All)
                {
                    return hiddenMode;
                }

                switch (scriptTypeCombo.SelectedIndex)
                {
                    case 0: return ScriptLookupMode.All;
                    case 1: return ScriptLookupMode.Indicator;
                    case 2: return ScriptLookupMode.Strategy;
                    case 3: return ScriptLookupMode.AutoBroker;
                }

                return ScriptLookupMode.All; //default
            }
            set
            {
                // Any exception while selecting the combo position is swallowed; the hiding step
                // after it in the try block is then skipped.
                try
                {
                    switch (value)
                    {
                        case ScriptLookupMode.All:
                            scriptTypeCombo.SelectedIndex = 0;
                            break;
                        case ScriptLookupMode.Indicator:
                            scriptTypeCombo.SelectedIndex = 1;
                            break;
                        case ScriptLookupMode.Strategy:
                            scriptTypeCombo.SelectedIndex = 2;
                            break;
                        case ScriptLookupMode.AutoBroker:
                            scriptTypeCombo.SelectedIndex = 3;
                            break;
                        default:
                            scriptTypeCombo.SelectedIndex = 0;
                            break;
                    }

                    // Pinning the mode and hiding the combo limits the dialog to one kind, so the
                    // user cannot switch to another.
                    if (value != ScriptLookupMode.All)
                    {
                        hiddenMode = value;
                        scriptTypeCombo.Visible = false;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The combo always gets "all" and indicators. It also gets strategies with
        /// FUNCTION_BUILDER, and autobrokers only with both FUNCTION_BUILDER and
        /// FUNCTION_POSITIONSADMIN, so it holds two, three or four items.
        /// </summary>
        private void LoadModulesList()
        {
            scriptTypeCombo.Items.Clear();

            scriptTypeCombo.Items.AddRange(new object[] {
                                                              global::Charting.Localization2.Translate("screen.lookup.scripts.all"),
                                                              global::Charting.Localization2.Translate("panel.indicators") });

            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER", null))
            {
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null))
                {
                    scriptTypeCombo.Items.AddRange(new object[] {
                                                              global::Charting.Localization2.Translate("panel.strategies"),
                                                              global::Charting.Localization2.Translate("panel.autobrokers")});
                }                
                else
                {
                    scriptTypeCombo.Items.AddRange(new object[] {
                                                              global::Charting.Localization2.Translate("panel.strategies")});
                }

            }
            // Selecting position 0 raises SelectedIndexChanged, which rebuilds the tree.
            scriptTypeCombo.SelectedIndex = 0;
        }

        public void SetMode(ScriptLookupMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// Every change of kind in the combo rebuilds the tree from scratch.
        /// </summary>
        private void scriptTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshTree();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the form
        /// and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing here matters because the script manager lives on after the dialog and
            // would otherwise keep calling RefreshTree on a disposed tree.
            global::Charting.UserSession.Current.GetScriptManager().RemoveScriptRemovedListener(new ScriptChangedHandler(this.OnScriptDeleted));
            global::Charting.UserSession.Current.GetScriptManager().RemoveScriptChangedListener(new ScriptChangedHandler(this.OnScriptChanged));

            if (_contextMenu != null)
            {
                _contextMenu.Opening -= _contextMenu_Opening;

                // A failure while clearing the menu items is ignored, so the menu is still
                // disposed and the field cleared.
                try
                {
                    _contextMenu.Items.Clear();
                }
                catch
                {
                }

                _contextMenu.Dispose();
                _contextMenu = null;
            }

            // The tree is disposed whether or not disposing is true, before the components
            // container and the base form.
            treeView.Dispose();

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Edit and create are visible only with FUNCTION_SCRIPT_BUILDER and when the mode's
        /// create-label key is not hidden. Edit and delete are enabled only for a selected,
        /// non-built-in script that yields a path.
        /// </summary>
        private void _contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            editScriptItem.Visible = createNewScriptItem.Visible =
                global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER", null) &&
                !Localizer.IsHidden(Mode == ScriptLookupMode.Indicator ? "screen.lookup.scripts.createNewScript.indicator" : "screen.lookup.scripts.createNewScript.strategy");
            editScriptItem.Enabled =
            deleteScriptItem.Enabled = SelectedScriptPath != null;

            // Built-in projects can be neither edited nor deleted from the menu; a missing
            // selection disables both items.
            if (treeView.SelectedNode != null)
            {
                ScriptProject script = (treeView.SelectedNode.Object as ScriptTreeItem)?.Script as ScriptProject;
                deleteScriptItem.Enabled = SelectedScriptPath != null && !script.IsBuiltIn;
                editScriptItem.Enabled = SelectedScriptPath != null && !script.IsBuiltIn;
            }
            else
            {
                deleteScriptItem.Enabled = false;
                editScriptItem.Enabled = false;
            }
        }

        /// <summary>
        /// Expand-all and collapse-all act on the whole tree; any other sender does nothing.
        /// </summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            if (sender == expandAllItem || sender == btnExpandAll)
            {
                this.treeView.ExpandAll();
            }
            else if (sender == collapseAllItem || sender == btnCollapseAll)
            {
                // The selection is cleared first so that a selected node does not stay visible
                // inside collapsed branches. The pending flag makes the next filter rebuild
                // collapse again.
                this.treeView.SelectedNode = null;
                this.treeView.CollapseAll();
                _collapsePending = true;
            }
        }

        /// <summary>
        /// Utils.UseInternalBuilder chooses between the in-process builder and launching the
        /// external builder with a fixed argument and no file.
        /// </summary>
        private void CreateNewScriptItem_Click(object sender, EventArgs e)
        {
            if (Utils.UseInternalBuilder)
            {
                BuilderManager.Instance.CreateNewModule();
            }
            else
            {
                // run Script Builder
                MainForm.Instance.StartEvoCode(null, "/cs:");
            }
        }

        /// <summary>
        /// Editing requires FUNCTION_BUILDER. It opens the project's source file and closes the
        /// dialog without setting DialogResult, so a modal caller sees Cancel and gets no
        /// selection.
        /// </summary>
        private void EditScriptItem_Click(object sender, EventArgs e)
        {
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER", null))
            {
                return;
            }

            ScriptTreeItem script = treeView.SelectedNode.Object as ScriptTreeItem;
            if (script == null)
            {
                return;
            }

            ScriptProject curScript = script.Script as ScriptProject;

            if (curScript != null)
            {
                BuilderManager.Instance.OpenSourceFile(curScript.FileName);
                this.Close();
            }
        }

        /// <summary>
        /// Deletion is refused while a running script's name equals the file name. Otherwise the
        /// user confirms, the file is deleted if it exists, and the tree is rebuilt.
        /// </summary>
        private void DeleteScriptItem_Click(object sender, EventArgs e)
        {
            ScriptProject curScript = (treeView.SelectedNode.Object as ScriptTreeItem).Script as ScriptProject;

            if (curScript != null)
            {
                string curScriptName = curScript.FileName;

                // The running-script list is re-read on each pass and compared by exact string
                // equality with the project's full file name.
                for (int i = 0; i < global::Charting.UserSession.Current.GetRunningScripts().Count; i++)
                {
                    if (global::Charting.UserSession.Current.GetRunningScripts()[i].GetName() == curScript.FileName)
                    {
                        AdvancedMessageBox.ShowErrorDialog(global::Charting.Localization2.Translate("screen.lookup.scripts.CannotDeleteSelectedScript") + " " + curScriptName, global::Charting.ActiveTradeManager.GetProductName());
                        return;
                    }
                }

                if (AdvancedMessageBox.ShowWithFocus(Localizer.GetString("screen.lookup.scripts.deleteScriptQuestion", new string[] { curScriptName }, null), global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) == DialogResult.Yes)
                {
                    try
                    {
                        // A file that is already gone is skipped, but the tree is still rebuilt;
                        // any IO error is shown in a message box instead.
                        if (System.IO.File.Exists(curScriptName))
                        {
                            System.IO.File.Delete(curScriptName);
                        }

                        RefreshTree();
                    }
                    catch (Exception ex)
                    {
                        AdvancedMessageBox.ShowWithFocus(ex.Message, global::Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    }
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// The mode and names are ignored; the whole tree is rebuilt. RefreshTree marshals itself
        /// to the tree's thread, so this can be raised from any thread.
        /// </summary>
        private void OnScriptChanged(ScriptLookupMode mode, string name, string moduleName)
        {
            RefreshTree();
        }

        /// <summary>
        /// Handles removals the same way as changes: a full rebuild, marshaled to the UI thread.
        /// </summary>
        private void OnScriptDeleted(ScriptLookupMode mode, string name, string moduleName)
        {
            RefreshTree();
        }

        /// <summary>
        /// Applies localized texts to the control.
        /// </summary>
        public void Localize()
        {
            // Only Indicator mode gets the indicator title and create label; All, Strategy,
            // AutoBroker and any other mode get the strategy texts.
            if (Mode == ScriptLookupMode.Indicator)
            {
                this.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.title.indicators");
                createNewScriptItem.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.createNewScript.indicator");
            }
            else
            {
                this.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.title.strategy");
                createNewScriptItem.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.createNewScript.strategy");
            }

            filterTextBox.WatermarkText = global::Charting.Localization2.Translate("screen.lookup.scripts.watermark");
            okButton.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.ok");
            cancelButton.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.cancel");
            importButton.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.Import");
            editScriptItem.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.editScript");
            deleteScriptItem.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.deleteScript");
            expandAllItem.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.expandAll");
            collapseAllItem.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.collapseAll");
            btnExpandAll.Tooltip = global::Charting.Localization2.Translate("panel.ScriptsLookupScreen.expandAllButton");
            btnCollapseAll.Tooltip = global::Charting.Localization2.Translate("panel.ScriptsLookupScreen.collapseAllButton");
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.filterTextBox, global::Charting.Localization2.Translate("screen.lookup.scripts.SelectScript"), false, false);
            // Kept for HandleInfoFunction, which shows it on the import button when importing is
            // not allowed.
            disabledTooltip = global::Charting.Localization2.Translate("screen.lookup.scripts.Import.disabled");
        }

        /// <summary>
        /// Handles theme changes.
        /// </summary>
        public override void ThemeChanged()
        {
            // The base theme is applied first, then the window, confirm-area and separator colors,
            // then the button images for both toolbar buttons.
            base.ThemeChanged();
            Theme curTheme = AppContext2.Instance.ThemeColors;
            com.TalnoNor.Trading.ThemeColors cols = curTheme.Colors;

            // Set colors
            this.treeView.BackColor = cols.Window_BackgroundColor;
            this.BackColor = cols.Window_BackgroundColor;
            this.buttonsPanel.BackColor = cols.Window_ConfirmAreaBackgroundColor;
            this.buttonsPanel.AreaSeparator.SetBorder(cols.Window_SeparatorConfirmTopColor);
            this.buttonsPanel.AreaSeparator.BorderBottomColor = cols.Window_SeparatorConfirmBottomColor;

            AdvancedControls.ButtonStyleMap style = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
            Bitmap collapseAllButtonImage = curTheme.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_default.png", false);
            Bitmap collapseAllButtonImageHover = curTheme.GetBitmap("components.advanced_symbol_lookup.icon_collapse_all_hover.png", false);
            style.SetImages(collapseAllButtonImage, collapseAllButtonImageHover, collapseAllButtonImageHover, null);
            btnCollapseAll.ApplyStyles(style);

            AdvancedControls.ButtonStyleMap style2 = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.Standard);
            Bitmap expandAllButtonImage = curTheme.GetBitmap("components.advanced_symbol_lookup.icon_expand_exchanges_default.png", false);
            Bitmap expandAllButtonImageHover = curTheme.GetBitmap("components.advanced_symbol_lookup.icon_expand_exchanges_hover.png", false);
            style2.SetImages(expandAllButtonImage, expandAllButtonImageHover, expandAllButtonImageHover, null);
            btnExpandAll.ApplyStyles(style2);

            this.InfoPanel.BackColor = cols.Window_BackgroundColor;

            // The theme's info icons as drawn (the size kind `GraphicsType.Toolbar24` is declared
            // nowhere; the theme loads them as the buttons' images above).
            infoImageNormal = curTheme.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", false);
            infoImageHover = curTheme.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", false);

            // Tell to tree node that theme has been changed                
            treeView.ThemeChanged();
        }

        /// <summary>
        /// Sets OK explicitly before closing, so ShowDialog returns OK and the pickers read the
        /// selection.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Sets Cancel before closing, so the pickers return null.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// For a script node, returns its LowerPath with VisibleName as the full name and BaseName
        /// as the short name. Otherwise it falls back to SelectedScriptPath and leaves both names
        /// empty.
        /// </summary>
        public string GetSelectedScript(out string fullName, out string shortName)
        {
            fullName = string.Empty;
            shortName = string.Empty;

            if (treeView.SelectedNode != null)
            {
                ScriptProject script = (treeView.SelectedNode.Object as ScriptTreeItem)?.Script as ScriptProject;
                if (script != null)
                {
                    fullName = script.VisibleName;
                    shortName = script.BaseName;
                    return script.LowerPath;
                }
            }

            return SelectedScriptPath;
        }

        /// <summary>
        /// Gives null for no selection or for group headers. For a sub-component node it prefixes
        /// the parent's class. For example, parent class "A" and sub-component class "B" give
        /// "A:B".
        /// </summary>
        public string SelectedScriptPath
        {
            get
            {
                string use_class = "";

                FunctionNode node = treeView.SelectedNode;

                if (node == null || !(node.Object is ScriptTreeItem))
                    return null;

                if (((ScriptTreeItem)node.Object).IsSubComponent)
                {
                    use_class = ":" + ((ScriptTreeItem)node.Object).ClassName;
                    // For a sub-component, Script holds the parent FunctionNode, not a project, so
                    // the checks below run on the parent.
                    node = (FunctionNode)((ScriptTreeItem)node.Object).Script;
                }

                if (node.Object != null && !((ScriptTreeItem)node.Object).IsProject && ((ScriptTreeItem)node.Object).ClassName != null)
                    return ((ScriptTreeItem)node.Object).ClassName.ToString() + use_class;

                // The checked-node fallback returns the first checked node in depth-first order
                // that is not a project and has a class name; it does not add a sub-component
                // suffix.
                if (_useCheckBoxes)
                {
                    List<FunctionNode> checkeNodes = new List<FunctionNode>();
                    for (int i = 0; i < treeView.Nodes.Count; i++)
                    {
                        CollectCheckedNodes(treeView.Nodes[i], checkeNodes);
                    }
                    for (int i = 0; i < checkeNodes.Count; i++)
                    {
                        if (checkeNodes[i].Object != null && !((ScriptTreeItem)checkeNodes[i].Object).IsProject && ((ScriptTreeItem)checkeNodes[i].Object).ClassName != null)
                        {
                            return ((ScriptTreeItem)checkeNodes[i].Object).ClassName.ToString();
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Collects the checked nodes.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkeNodes"></param>
        protected void CollectCheckedNodes(FunctionNode node, List<FunctionNode> checkeNodes)
        {
            if (node.IsChecked)
                checkeNodes.Add(node);

            for (int i = 0; i < node.Children.Count; i++)
                CollectCheckedNodes(node.Children[i], checkeNodes);
        }

        /// <summary>
        /// A fixed identifier rather than the form's caption.
        /// </summary>
        public override string ToString()
        {
            return "SCRIPTEXPLORER";
        }

        /// <summary>
        /// Three cases. For example, filtered 0 shows "noitems" even when total is 0; 7 of 7 shows
        /// "showing" with 7; 5 of 12 shows "showingof" with 5 and 12.
        /// </summary>
        protected void UpdateStatusText(int total, int filtered)
        {
            if (filtered == 0)
            {
                StatusLabel.Text = global::Charting.Localization2.Translate("screen.lookup.scripts.noitems");
            }
            else if (filtered == total)
            {
                StatusLabel.Text = Localizer.GetString("screen.lookup.scripts.showing", new string[] { total.ToString() }, null);
            }
            else
            {
                StatusLabel.Text = Localizer.GetString("screen.lookup.scripts.showingof", new string[] { filtered.ToString(), total.ToString() }, null);
            }
        }

        /// <summary>
        /// A virtual hook so derived screens can change how a field is matched against the search
        /// constraints built from the filter text.
        /// </summary>
        protected virtual bool IsMatch(string text, TextSearch.Filters.SearchConstraints orSearch)
        {
            return orSearch.Matches(text);
        }        

        /// <summary>
        /// Loads list of scripts info.
        /// </summary>
        public void RefreshTree()
        {
            if (treeView.InvokeRequired)
            {
                treeView.Invoke(new Action(RefreshTree));
                return;
            }

            try
            {
                // The counters must be zeroed here because LoadScriptsLib only increments them,
                // once per kind group.
                _totalNodesCount = 0;
                _filteredNodesCount = 0;

                RefreshTree(treeView, null, SearchFilter, _onlyIndicators ? ScriptLookupMode.Indicator : ScriptLookupMode.All);

                UpdateStatusText(_totalNodesCount, _filteredNodesCount);

                if (_recentSelectedNode != null)
                {
                    treeView.SelectedNode = _recentSelectedNode;
                    treeView.ScrollNodeIntoView(_recentSelectedNode);
                }
                // Both remembered fields are cleared after use, so an old selection is never
                // restored by a later rebuild.
                _recentSelectedNode = null;
                _recentTreeNode = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads list of scripts info for project script explorer form.
        /// </summary>
        /// <param name="treeView">Tree view.</param>
        /// <param name="filter">Filter for a script names (if null then no filtering).</param>
        private void RefreshTree(QuickTree2 treeView, List<string> filter, string pattern, ScriptLookupMode modeFilter)
        {
            // One constraints object is built from the pattern and shared by every kind group in
            // this rebuild.
            TextSearch.Filters.SearchConstraints orSearch = new TextSearch.Filters.SearchConstraints(pattern);

            // If a node is selected, its item becomes the one to reselect; if none is,
            // _recentTreeNode keeps any earlier value, such as the one set by importButton_Click.
            _recentSelectedNode = null;
            if (treeView.SelectedNode != null)
            {
                _recentTreeNode = treeView.SelectedNode.Object as ScriptTreeItem;
            }

            // Drawing stays suspended while nodes are cleared and rebuilt. Both the early exit and
            // the normal end resume drawing and schedule a refresh.
            treeView.IsDrawingSuspended = true;

            // clear current structure
            treeView.Nodes.Clear();

            // add script sections
            FunctionNode groupNode;
            // A group is added only if it got at least one script node, and its key is its
            // translated text.
            if ((Mode & ScriptLookupMode.Indicator) == ScriptLookupMode.Indicator)
            {
                groupNode = new FunctionNode(global::Charting.Localization2.Translate("panel.indicators"));
                groupNode.Key = groupNode.Text;
                LoadScriptsLib(ProjectType.Indicator, groupNode, filter, orSearch);
                if (groupNode.Children.Count > 0)
                    treeView.Nodes.Add(groupNode);
            }
            // Strategies need FUNCTION_BUILDER or _forceAllowStrategy. Autobrokers need
            // FUNCTION_POSITIONSADMIN. Macros need FUNCTION_BUILDER.
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER", null) || _forceAllowStrategy)
            {
                if ((Mode & ScriptLookupMode.Strategy) == ScriptLookupMode.Strategy)
                {
                    groupNode = new FunctionNode(global::Charting.Localization2.Translate("panel.strategies"));
                    groupNode.Key = groupNode.Text;
                    LoadScriptsLib(ProjectType.Strategy, groupNode, filter, orSearch);
                    if (groupNode.Children.Count > 0)
                        treeView.Nodes.Add(groupNode);
                }
            }
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", null) && (Mode & ScriptLookupMode.AutoBroker) == ScriptLookupMode.AutoBroker)
            {
                groupNode = new FunctionNode(global::Charting.Localization2.Translate("panel.autobrokers"));
                groupNode.Key = groupNode.Text;
                LoadScriptsLib(ProjectType.Autobroker, groupNode, filter, orSearch);
                if (groupNode.Children.Count > 0)
                    treeView.Nodes.Add(groupNode);
            }
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_BUILDER", null) && (Mode & ScriptLookupMode.Macro) == ScriptLookupMode.Macro)
            {
                groupNode = new FunctionNode(global::Charting.Localization2.Translate("panel.macroses"));
                groupNode.Key = groupNode.Text;
                LoadScriptsLib(ProjectType.Macros, groupNode, filter, orSearch);
                if (groupNode.Children.Count > 0)
                    treeView.Nodes.Add(groupNode);
            }

            // With no group added, the tree is left empty and the expand, hoist and restore steps
            // are skipped.
            if (treeView.Nodes.Count == 0)
            {
                treeView.IsDrawingSuspended = false;
                treeView.ScheduleRefresh();
                return;
            }

            // In All mode every group is expanded. In any other mode the first root's children
            // replace it at top level; for example, in Indicator mode the folders and scripts
            // under the indicators header become roots.
            if (Mode == ScriptLookupMode.All)
                treeView.ExpandAll();
            else
            {
                //since this dialog can display only one type, skip headers
                var node = treeView.Nodes[0];
                treeView.Nodes.Remove(node);
                List<FunctionNode> temp2 = new List<FunctionNode>();
                for (int i = 0; i < node.Children.Count; i++)
                    temp2.Add(node.Children[i]);

                treeView.Nodes.AddRange(temp2.ToArray());
                node = null;
            }

            // Each root then gets its remembered expansion back from the tree, which keeps it
            // because ExpandMemory is set to Remember in the constructor.
            for (int i = 0; i < treeView.Nodes.Count; i++)
                treeView.RestoreExpandedState(treeView.Nodes[i]);

            treeView.IsDrawingSuspended = false;
            treeView.ScheduleRefresh();
        }

        /// <summary>
        /// Both strings are split on line breaks with empty entries dropped, then paired by index,
        /// up to the shorter list. For example, titles "Comments: \nAuthor: \n" and values "x\ny\n"
        /// give the name line, then "Comments: x" and "Author: y".
        /// </summary>
        public string BuildScriptDescription(string text, string values, string caption)
        {
            string[] titles = text.Split(new string[] { "\n\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] items = values.Split(new string[] { "\n\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder description = new StringBuilder();
            description.AppendLine(global::Charting.Localization2.Translate("builder.projectexplorerform.name") + ": " + caption);
            for (int i = 0; i < titles.Length; i++)
            {
                if (titles.Length > i && items.Length > i)
                {
                    description.AppendLine(titles[i] + items[i]);
                }
            }
            return description.ToString();
        }

        /// <summary>
        /// Runs only when BuilderManager.Instance exists. The wizard allows macros when
        /// _excludeMacroses is false. Exceptions from either stage are logged, not shown.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (BuilderManager.Instance == null)
                {
                    return;
                }

                string fileName = "";
                if (ImportWizard.ShowImport(!_excludeMacroses, ref fileName))
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // The imported file is looked up as a strategy, then an indicator,
                            // then an autobroker, then a macro; the first kind that finds it wins.
                            ScriptProject script = global::Charting.UserSession.Current.GetScriptManager().FindProject(fileName, ProjectType.Strategy);
                            if (script == null)
                            {
                                script = global::Charting.UserSession.Current.GetScriptManager().FindProject(fileName, ProjectType.Indicator);
                            }
                            if (script == null)
                            {
                                script = global::Charting.UserSession.Current.GetScriptManager().FindProject(fileName, ProjectType.Autobroker);
                            }
                            if (script == null)
                            {
                                script = global::Charting.UserSession.Current.GetScriptManager().FindProject(fileName, ProjectType.Macros);
                            }
                            if (script != null)
                            {
                                // Stored so the rebuild can reselect the imported script, if no
                                // other node is selected when the rebuild starts.
                                _recentTreeNode = new ScriptTreeItem(script, script.ProjectName);
                            }
                        }

                        RefreshTree();
                    }
                    catch (Exception ex)
                    {
                        Utils.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// The rebuild runs first, because in All mode it expands everything; only after that can a
        /// pending collapse take effect.
        /// </summary>
        private void filterTextBox_TextChanged(object sender, EventArgs e)
        {
            RefreshTree();
            if (_collapsePending)
            {
                treeView.CollapseAll();
                _collapsePending = false;
            }
        }

        /// <summary>
        /// Parse Script XML File.
        /// </summary>
        /// <param name="xmlDoc">the XML file.</param>
        /// <returns>specific data.</returns>
        public static String[] GetScriptDetails(XmlDocument xmlDoc, bool isSystemScript)
        {
            System.Text.StringBuilder toolTipHeader = new System.Text.StringBuilder();
            System.Text.StringBuilder toolTipInfo = new System.Text.StringBuilder();
            string header = GetXmlValue(xmlDoc, "comments");
            string headerParam = global::Charting.Localization2.Translate("builder.projectexplorerform.comments") + ": ";
            if (!string.IsNullOrEmpty(header))
            {
                toolTipHeader.Append(headerParam + "\n");
                toolTipInfo.Append(header + "\n");
            }
            if (!isSystemScript)
            {
                header = GetXmlValue(xmlDoc, "author");
                headerParam = global::Charting.Localization2.Translate("builder.projectexplorerform.author") + ": ";
                if (!string.IsNullOrEmpty(header))
                {
                    toolTipHeader.Append(headerParam + "\n");
                    toolTipInfo.Append(header + "\n");
                }
                header = GetXmlValue(xmlDoc, "copyrights");
                headerParam = global::Charting.Localization2.Translate("builder.projectexplorerform.copyrights") + ":";
                if (!string.IsNullOrEmpty(header))
                {
                    toolTipHeader.Append(headerParam + "\n");
                    toolTipInfo.Append(header + "\n");
                }
                header = GetXmlValue(xmlDoc, "company");
                headerParam = global::Charting.Localization2.Translate("builder.projectexplorerform.company") + ":";
                if (!string.IsNullOrEmpty(header))
                {
                    toolTipHeader.Append(headerParam + "\n");
                    toolTipInfo.Append(header + "\n");
                }
                header = GetXmlValue(xmlDoc, "dateOfCreation");
                string dateTime = null;
                long date;
                // The creation date is stored as a tick count and becomes a DateTime only if it
                // parses as a long.
                if (long.TryParse(header, out date))
                {
                    dateTime = Utils.FormatLongDateTime(new DateTime(date));
                }
                headerParam = global::Charting.Localization2.Translate("builder.projectexplorerform.creadate") + ": ";
                // The date label is added whenever the raw value is non-empty, even if parsing
                // failed; its value line is then only a line break.
                if (!string.IsNullOrEmpty(header))
                {
                    toolTipHeader.Append(headerParam + "\n");
                    toolTipInfo.Append(dateTime + "\n");
                }
            }
            return (new string[] { toolTipHeader.ToString(), toolTipInfo.ToString() });
        }

        /// <summary>
        /// Reads a single named value from the project XML through the project registry.
        /// </summary>
        public static String GetXmlValue(XmlDocument strat, String paramName)
        {
            return (String)ProjectModel.ProjectRegistry.GetXmlValue(strat, paramName, false);
        }

        #region Static methods

        /// <summary>
        /// Custom scripts are placed under a "custom" folder, then their group. For example, group
        /// "Trend" and name "MyInd" give custom\Trend\MyInd; a null or empty group gives
        /// custom\MyInd, because Path.Combine skips empty parts.
        /// </summary>
        private static string GetFilePath(string fullName, string groupName = null)
        {
            if (string.IsNullOrEmpty(groupName)) groupName = string.Empty;

            return Path.Combine("custom",                
                        groupName,
                        fullName
            );
        }

        /// <summary>
        /// A shortcut that excludes macros and discards the two names.
        /// </summary>
        public static string ShowScriptPicker(ScriptLookupMode mode)
        {
            string fullName, shortName;
            return ShowScriptPickerWithNames(mode, true, true, out fullName, out shortName);
        }

        /// <summary>
        /// The order is needed: SetMode, then the exclusion flag, then RefreshTree, because the
        /// constructor's first build used the default flag; the static expand state is restored
        /// after that. The state is saved on OK and on Cancel, and the dialog is disposed by the
        /// using block.
        /// </summary>
        public static string ShowScriptPickerWithNames(ScriptLookupMode mode, bool ExcludeMacroses, bool dummy, out string fullName, out string shortName)
        {
            fullName = string.Empty;
            shortName = string.Empty;
            using (ScriptsLookupScreen screen = new ScriptsLookupScreen(mode, AppContext.Instance, true))
            {
                screen.SetMode(mode);
                screen._excludeMacroses = ExcludeMacroses;
                screen.RefreshTree();
                screen.RestoreTreeState();

                if (screen.ShowDialog() == DialogResult.OK)
                {
                    string ret = screen.GetSelectedScript(out fullName, out shortName);
                    screen.SaveTreeState();
                    return ret;
                }
                else
                {
                    screen.SaveTreeState();
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike ShowScriptPickerWithNames, this returns the project object itself and neither
        /// restores nor saves the expand state. It returns null on Cancel or when the selected node
        /// is not a script.
        /// </summary>
        public static ScriptProject PickScript(ScriptLookupMode mode, bool forceAllowStrategy, bool ExcludeMacroses, IWin32Window owner = null)
        {
            using (ScriptsLookupScreen screen = new ScriptsLookupScreen(mode, AppContext.Instance, true))
            {
                screen._forceAllowStrategy = forceAllowStrategy;
                screen.SetMode(mode);
                screen._excludeMacroses = ExcludeMacroses;
                screen.RefreshTree();

                if (screen.ShowDialog(owner) == DialogResult.OK)
                {
                    ScriptProject script = null;
                    if (screen.treeView.SelectedNode != null && screen.treeView.SelectedNode.Object is ScriptTreeItem)
                    {
                        script = ((ScriptTreeItem)screen.treeView.SelectedNode.Object).Script as ScriptProject;
                    }
                    return script;                    
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Three cases. Names containing a fixed folder marker, and names when realPath is false,
        /// are looked up by file name without extension. Names ending in "class" try the parent
        /// folder name, then the file name. Any other name with realPath true is opened as given.
        /// </summary>
        public static void OpenScript(string name, bool realPath)
        {
            if (!string.IsNullOrEmpty(name))
            {
                string fileName;
                if (name.Contains("NinjaTrader.Custom\\"))
                {
                    fileName = getProjectPath(Path.GetFileNameWithoutExtension(name), true, new App.Panels.ProjectComparer());
                }
                else
                {
                    if (name.EndsWith("class"))
                    {
                        string projName = name;
                        // For example, "C:\a\Proj\Foo.class" gives projName "Proj". With only one
                        // backslash, as in "Proj\Foo.class", start is -1, so the text before it is
                        // used.
                        int splitPos = name.LastIndexOf('\\');
                        if (splitPos > -1)
                        {
                            int start = name.LastIndexOf('\\', splitPos - 1);
                            projName = name.Substring(start + 1, splitPos - start - 1);
                        }

                        fileName = getProjectPath(projName, true, new App.Panels.ProjectComparer());
                        if (fileName == null)
                        {
                            projName = Path.GetFileNameWithoutExtension(name);
                            fileName = getProjectPath(projName, true, new App.Panels.ProjectComparer());
                        }
                    }
                    else if(realPath)
                    {
                        fileName = name;
                    }
                    else
                    {
                        name = Path.GetFileNameWithoutExtension(name);
                        fileName = getProjectPath(name, true, new App.Panels.ProjectComparer());
                    }
                }
                BuilderManager.Instance.OpenSourceFile(fileName);
            }
        }

        /// <summary>
        /// Scans the app data folder, a relative "Examples" folder and the application folder
        /// recursively for .cs and .vb files. An exception stops the scan but keeps the paths found
        /// so far. The method always returns true.
        /// </summary>
        private static bool RefreshProjectPaths()
        {
            List<string> allFiles = new List<string>();
            try
            {
                var rootPaths = new string[] { ProjectPaths.AppDataAppFolder, "Examples", ProjectPaths.ApplicationFolder };
                foreach (var path in rootPaths)
                {
                    if (Directory.Exists(path))
                    {
                        allFiles.AddRange(Directory.GetFiles(path, "*.cs", SearchOption.AllDirectories));
                        allFiles.AddRange(Directory.GetFiles(path, "*.vb", SearchOption.AllDirectories));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Errer during getting project files: " + ex.Message);
            }
            scriptProjectFiles = allFiles.ToArray();
            allFiles = null;
            return true;
        }

        /// <summary>
        /// Loads the cache if it is empty, then returns the first path whose file name without
        /// extension equals projectName exactly and that still exists. If nothing matches and the
        /// cache was old, it drops the cache and tries once more with refresh turned off.
        /// </summary>
        private static string getProjectPath(string projectName, bool allowRefresh, ProjectComparer comparer)
        {
            bool refreshed = false;

            if (scriptProjectFiles == null)
            {
                if (RefreshProjectPaths() == false)
                    return null;

                refreshed = true;
            }
            foreach (string file in scriptProjectFiles)
            {
                if (Path.GetFileNameWithoutExtension(file) == projectName &&
                    File.Exists(file))
                {
                    return file;
                }
            }
            if (allowRefresh && scriptProjectFiles != null && !refreshed)
            {
                scriptProjectFiles = null;
                return getProjectPath(projectName, false, comparer);
            }

            return null;
        }
        #endregion Static methods

        #region Script lib loading and cache methods

        /// <summary>
        /// Loads script lib.
        /// </summary>
        private void LoadScriptsLib(ProjectType type, FunctionNode node, List<string> filter, TextSearch.Filters.SearchConstraints orSearch)
        {
            FunctionNode currentNode = node;

            string[] filesList = global::Charting.UserSession.Current.GetScriptManager().GetProjectFiles(type);
            Array.Sort(filesList);

            // clear current structure
            node.Children.Clear();

            // Relative paths are taken against the strategies folder for strategies and against
            // the indicators folder for every other kind.
            string sys = type == ProjectType.Strategy ?
                            ProjectPaths.MyScriptsStrategiesFolder
                            :
                            ProjectPaths.IndicatorsFolder;

            ArrayList scripts = new ArrayList();
            for (int i = 0; i < filesList.Length; i++)
                if (filesList[i] != null)
                {
                    ScriptProject script = global::Charting.UserSession.Current.GetScriptManager().FindProject(filesList[i], type);

                    // Projects whose file name starts with the excluded prefix are skipped; the
                    // comparison ignores case.
                    if (script != null && !(script.FileName.ToLower().StartsWith(ProjectPaths.GetExcludedPrefix().ToLower())))
                    {
                        if (filter == null || filter.Contains(script.VisibleName))
                        {
                            // Macros always count as needed. Other kinds count only if the account
                            // allows the script, and _excludeMacroses then decides whether needed
                            // scripts are dropped or kept.
                            bool isNeedScripToAdd = (type == ProjectType.Macros) || IAccountPerformItems.IsScriptAllowed(script.FileName);

                            if (_excludeMacroses)
                            {
                                if (isNeedScripToAdd)
                                    continue;
                            }
                            else
                                if (!isNeedScripToAdd)
                                    continue;

                            // Counted before the search text is applied, so the status can show,
                            // for example, 3 of 10.
                            _totalNodesCount++;
                            scripts.Add(script);
                        }
                    }
                }
            //sort
            Utils.SortScripts(scripts, sys);
            //add next objects
            for (int i = 0; i < scripts.Count; i++)
            {
                // An exception while building one script's node skips that script only; the total
                // count already includes it.
                try
                {
                    ScriptProject script = (ScriptProject)scripts[i];

                    // A script is shown if the search constraints match its base name, visible
                    // name or version text.
                    if (IsMatch(script.BaseName, orSearch) ||
                        IsMatch(script.VisibleName, orSearch) || 
                        IsMatch(script.VisibleName, orSearch) ||
                        IsMatch(script.GetVersion(), orSearch))
                    {
                        // Custom scripts replace this path with custom\group\name. For example,
                        // indicator "MyInd" in group "Trend" gets folders "custom" and "Trend",
                        // with the script inside "Trend".
                        string path = ScriptPaths.GetRelativePath(script.FileName, sys).ToLower();

                        if (script.IsBuiltIn == false)
                        {
                            if (type == ProjectType.Indicator)
                                path = GetFilePath(script.VisibleName, script.GroupName);
                            else if (type == ProjectType.Strategy)
                            {
                                path = GetFilePath(script.VisibleName, script.GroupName);
                                if (System.IO.Path.IsPathRooted(path))
                                    path = GetFilePath(script.VisibleName, script.GroupName);
                            }
                            else if (type == ProjectType.Autobroker)
                                path = GetFilePath(script.VisibleName, script.GroupName);
                            else if (type == ProjectType.Lab)
                                path = GetFilePath(script.VisibleName, script.GroupName);
                            else if (type == ProjectType.Macros)
                                path = GetFilePath(script.VisibleName, script.GroupName);
                        }
                        // Built-in scripts with a group get that group prepended as an extra top
                        // folder.
                        if (script.IsBuiltIn == true && !String.IsNullOrEmpty(script.GroupName))
                            path = script.GroupName + "\\" + path;


                        // The last segment stands for the script itself; only the segments before
                        // it become folder nodes.
                        string[] pathItems = path.Split('\\');

                        FunctionNode folderNode = currentNode;

                        if (pathItems.Length > 1)
                        {
                            for (int pi = 0; pi < pathItems.Length - 1; pi++)
                            {
                                FunctionNode subFolderNode = null;

                                string f_name;
                                // A segment gets a localized folder label when a key for it
                                // exists; otherwise the raw segment is used as the label.
                                if (!Localizer.HasKey("screen.lookup.scripts." + pathItems[pi]))
                                    f_name = pathItems[pi];
                                else
                                    f_name = global::Charting.Localization2.Translate("screen.lookup.scripts." + pathItems[pi]);

                                // An existing child with the same label is reused, so scripts in
                                // the same folder share one folder node; its key is reset to the
                                // script's lower-cased directory.
                                for (int k = 0; k < folderNode.Children.Count; k++)
                                {
                                    if (folderNode.Children[k].Text == f_name)
                                    {
                                        subFolderNode = folderNode.Children[k];
                                        subFolderNode.Key = script.FileName.ToLower().Substring(0, script.FileName.LastIndexOf('\\'));
                                        break;
                                    }
                                }

                                // if such folder doesn't exist crate new 
                                if (subFolderNode == null)
                                {
                                    // New folders carry a folder-only ScriptTreeItem, are keyed by
                                    // the kind's root folder, and get built-in or custom icons
                                    // based on the script that first creates them.
                                    subFolderNode = new FunctionNode(f_name);
                                    subFolderNode.Object = new ScriptTreeItem(true);
                                    subFolderNode.Key = sys.ToLower();
                                    subFolderNode.Font = AppContext2.Instance.GetFonts().GetBoldFont();
                                    subFolderNode.IsFolder = true;
                                    if (script.IsBuiltIn)
                                    {
                                        subFolderNode.Image = Localizer.GetImage("resources.main.folder.png");
                                        subFolderNode.SelectedImage = Localizer.GetImage("resources.main.folderOpen.png");
                                    }
                                    else
                                    {
                                        subFolderNode.Image = Localizer.GetImage("resources.main.folderCustom.png");
                                        subFolderNode.SelectedImage = Localizer.GetImage("resources.main.folderOpenCustom.png");
                                    }
                                    folderNode.Children.Add(subFolderNode);
                                }

                                folderNode = subFolderNode;
                            }
                        }

                        node = folderNode;

                        // The label shows the visible name followed by the version in brackets,
                        // for example "MyInd (1.2)".
                        FunctionNode scriptNode = new FunctionNode(script.VisibleName + " (" + script.GetVersion() + ")");
                        // Clicking the info icon calls ImageClick, which shows the description
                        // tooltip for this node.
                        scriptNode.InfoImages = new NodeImageSet() { Image = infoImageNormal, HoverImage = infoImageHover, Click = new Action<object>(this.ImageClick) };
                        if (_useCheckBoxes)
                            scriptNode.Checkable = true;
                        scriptNode.Object = new ScriptTreeItem(script, script.ProjectName);
                        string[] scriptDetails = GetScriptDetails(script.Description, script.IsBuiltIn);
                        ScriptTreeItem scriptItem = (ScriptTreeItem)scriptNode.Object;

                        // The two-part label/value array from GetScriptDetails is attached unless
                        // the description key is hidden; in that case an empty string is stored
                        // instead.
                        if (!Localizer.IsHidden("scriptLookup.description"))
                            scriptItem.Description = scriptDetails;
                        else
                            scriptItem.Description = "";
                        // Script nodes are keyed by the project's file name.
                        scriptNode.Key = scriptNode.Key ?? script.FileName;

                        node.Children.Add(scriptNode);

                        _filteredNodesCount++;

                        // Matched by reference, so only the same project object found in this
                        // rebuild is selected again.
                        if (_recentTreeNode != null && _recentTreeNode.Script == (object)script)
                            _recentSelectedNode = scriptNode;
                    }
                }
                catch
                {
                }
            }

            // update folder weights
            UpdateWeight(currentNode);
        }

        /// <summary>
        /// The tooltip pairs the clicked node's labels with their values and uses the tree's
        /// currently selected node text as the name line.
        /// </summary>
        private void ImageClick(object arg)
        {
            string[] details = (string[])((ScriptTreeItem)((NodeImageClickArgs)arg).Node.Object).Description;
            string toolTipText = BuildScriptDescription(details[0], details[1], treeView.SelectedNode.Text);
            TooltipTypes.ToolTipR.Instance().SetToolTip(this, toolTipText, true, true);        
        }     

        /// <summary>
        /// A node's weight is the sum of its children's weights, and a node with no children weighs
        /// 1. For example, a folder holding a subfolder with two scripts plus one script weighs 3.
        /// Only folder nodes store the value.
        /// </summary>
        private int UpdateWeight(FunctionNode node)
        {
            int weight = 0;

            foreach (FunctionNode childNode in node.Children)
                weight += UpdateWeight(childNode);

            if (weight == 0)
                weight += node.Children.Count;

            if (weight == 0)
                weight += 1;

            if (node.IsFolder)
                node.Weight = weight;

            return weight;
        }

        #endregion Script lib loading and cache methods

        /// <summary>
        /// Raised with the selected node as sender and null arguments.
        /// </summary>
        public event EventHandler NodeSelected;

        /// <summary>
        /// Hides any open tooltip, copies the selection and its text, notifies listeners, and
        /// resets the info panel to its 30-pixel strip.
        /// </summary>
        private void treeView_SelectionChanged(object sender, EventArgs e)
        {
            AdvancedControls.ToolTipForm.Instance.HideTip();
            SelectedNode = treeView.SelectedNode;
            if (SelectedNode != null)
            {
                SelectedNodeName = SelectedNode.Text;
            }
            if (NodeSelected != null)
                NodeSelected(SelectedNode, null);

            this.InfoPanel.Height = 30;
        }

        /// <summary>
        /// Double-click accepts the dialog only when the node yields a script path, so folders and
        /// headers only toggle.
        /// </summary>
        private void treeView_NodeDoubleClicked(object sender, NodeEventArgs ev)
        {
            if (SelectedScriptPath != null)
                okButton_Click(null, null);
        }

        /// <summary>
        /// Down arrow moves focus into the tree and selects the first root if nothing is selected,
        /// so keyboard users can go from search to results.
        /// </summary>
        private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && treeView.Nodes.Count > 0)
            {
                if (treeView.SelectedNode == null)
                    treeView.SelectedNode = treeView.Nodes[0];
                treeView.Focus();
            }
        }

        /// <summary>
        /// Up on the first root goes back to the filter. Enter accepts a script. Delete removes a
        /// selected non-built-in script through the same confirmation as the menu.
        /// </summary>
        private void treeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up && treeView.Nodes.Count > 0 &&
                treeView.Nodes[0] == treeView.SelectedNode)
            {
                filterTextBox.Focus();
            }
            else if (e.KeyCode == Keys.Enter && SelectedScriptPath != null)
            {
                okButton_Click(sender, e);
            }
            else if (e.KeyCode == Keys.Delete && SelectedScriptPath != null && treeView.SelectedNode != null && treeView.SelectedNode.Object is ScriptTreeItem)
            {
                ScriptProject script = (treeView.SelectedNode.Object as ScriptTreeItem).Script as ScriptProject;
                if (script != null && !script.IsBuiltIn)
                {
                    DeleteScriptItem_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Handles both mouse move and mouse wheel: it hit-tests the node under the cursor and
        /// repaints the tree on every event.
        /// </summary>
        private void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            FunctionNode node = treeView.HitTest(e.Location.X, e.Location.Y, false).Node;
            if (node != null)
            {
                OnMouseMove(node);
            }
            treeView.Refresh();
        }

        private void OnMouseMove(FunctionNode n)
        {
        }

        /// <summary>
        /// Saves tree nodes and their state in the local object (mapping technique).
        /// </summary>
        public void SaveTreeState()
        {
            savedNodesList.Clear();
            if (treeView != null && treeView.Nodes.Count > 0)
            {
                for (int i = 0; i < treeView.Nodes.Count; i++)
                {
                    savedNodesList.Add(CreateSavableNode(treeView.Nodes[i]));
                }
            }
        }

        /// <summary>
        /// Creates node with its subnodes.
        /// </summary>
        /// <param name="treeNode">Parent node.</param>
        /// <returns>Savable Node object.</returns>
        private SavableNode CreateSavableNode(FunctionNode treeNode)
        {
            if (treeNode != null)
            {
                SavableNode parentNode = new SavableNode(treeNode.Text, !treeNode.Collapsed);
                if (treeNode.Children.Count > 0)
                {
                    for (int i = 0; i < treeNode.Children.Count; i++)
                    {
                        SavableNode childNode = CreateSavableNode(treeNode.Children[i]);
                        if (childNode != null)
                        {
                            parentNode.AddChildNode(childNode);
                        }
                    }
                }

                return parentNode;
            }

            return null;
        }

        /// <summary>
        /// Loads nodes and their saved collapse/expand state.
        /// </summary>
        public void RestoreTreeState()
        {
            if (treeView != null && treeView.Nodes.Count > 0 && savedNodesList.Count > 0)
            {
                for (int i = 0; i < treeView.Nodes.Count; i++)
                {
                    LoadAllNodes(treeView.Nodes[i], savedNodesList);
                }
            }
        }

        /// <summary>
        /// Loads nodes recursively.
        /// </summary>
        /// <param name="treeNode">Root tree node.</param>
        /// <param name="savedNodesList">List of root nodes.</param>
        private void LoadAllNodes(FunctionNode treeNode, List<SavableNode> savedNodesList)
        {
            if (treeNode != null && savedNodesList != null)
            {
                for (int i = 0; i < savedNodesList.Count; i++)
                {
                    if (savedNodesList[i].Node == treeNode.Text)
                    {
                        treeNode.Collapsed = !savedNodesList[i].Expanded;
                        for (int j = 0; j < treeNode.Children.Count; j++)
                        {
                            LoadAllNodes(treeNode.Children[j], savedNodesList[i].Children);
                        }

                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Gets selected item of tree structure.
        /// </summary>
        public FunctionNode SelectedNode
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
            }
        }

        /// <summary>
        /// Gets name of selected item.
        /// </summary>
        public string SelectedNodeName
        {
            // The text of the node last copied into SelectedNode; it keeps its old value when the
            // selection becomes empty.
            get
            {
                return _selectedState;
            }
            set
            {
                _selectedState = value;
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Lays out the form. The button strip is docked at the bottom of the form. Inside the
        /// padded content panel, the filter and combo sit on top, the status and expand/collapse
        /// strip sits at the bottom, and the tree fills the centre. OK and Cancel also carry dialog
        /// results of their own.
        /// </summary>
        private void InitializeComponent()
        {
            this.filterTextBox = new AdvancedTextBox();
            this.scriptTypeCombo = new AdvancedComboBox();
            this.importButton = new AdvancedButton();
            this.okButton = new AdvancedButton();
            this.cancelButton = new AdvancedButton();
            this.buttonsPanel = new ConfirmationAreaPanel();
            this.InfoPanel = new System.Windows.Forms.Panel();
            this.StatusLabel = new AdvancedLabel();
            this.topPanel = new System.Windows.Forms.Panel();
            this.centerPanel = new ConfirmationAreaPanel();
            this.treeView = new QuickTree2();
            this.allcontentPaddingPanel = new System.Windows.Forms.Panel();
            this.btnExpandAll = new AdvancedButton();
            this.btnCollapseAll = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.importButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnExpandAll)).BeginInit();
            this.buttonsPanel.SuspendLayout();
            this.InfoPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.centerPanel.SuspendLayout();
            this.allcontentPaddingPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterTextBox
            // 
            this.filterTextBox.AutoCompleteMode = AutoCompleteMode.None;
            this.filterTextBox.AutoCompleteSource = AutoCompleteSource.None;
            this.filterTextBox.BackColor = Color.Transparent;
            this.filterTextBox.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.filterTextBox.ForceHideScrollbar = false;
            this.filterTextBox.Location = new System.Drawing.Point(0, 3);
            this.filterTextBox.MaxLength = 32767;
            this.filterTextBox.Multiline = false;
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.PasswordChar = '\0';
            this.filterTextBox.ReadOnly = false;
            this.filterTextBox.ScrollBars = ScrollBars.Vertical;
            this.filterTextBox.SelectionLength = 0;
            this.filterTextBox.SelectionStart = 0;
            this.filterTextBox.Size = new System.Drawing.Size(200, 20);
            this.filterTextBox.TabIndex = 0;
            this.filterTextBox.WatermarkText = "";
            this.filterTextBox.WordWrap = true;
            this.filterTextBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
            this.filterTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterTextBox_KeyDown);
            // 
            // scriptTypeCombo
            // 
            this.scriptTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.scriptTypeCombo.DroppedDown = false;
            this.scriptTypeCombo.Location = new System.Drawing.Point(204, 3);
            this.scriptTypeCombo.MaxDisplayedItems = 10;
            this.scriptTypeCombo.MaxDropDownWidth = 400;
            this.scriptTypeCombo.MinDropDownWidth = 20;
            this.scriptTypeCombo.Name = "scriptTypeCombo";
            this.scriptTypeCombo.SelectedIndex = -1;
            this.scriptTypeCombo.SelectedItem = null;
            this.scriptTypeCombo.Size = new System.Drawing.Size(200, 21);
            this.scriptTypeCombo.TabIndex = 1;
            this.scriptTypeCombo.UseVisualStyleBackColor = true;
            this.scriptTypeCombo.SelectedIndexChanged += new System.EventHandler(this.scriptTypeCombo_SelectedIndexChanged);
            // 
            // importButton
            // 
            this.importButton.IsTradingButton = true;
            this.importButton.Checked = false;
            this.importButton.DialogResult = DialogResult.None;
            this.importButton.Image = null;
            this.importButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.importButton.LinkArea = new LinkArea(0, 0);
            this.importButton.Location = new System.Drawing.Point(5, 8);
            this.importButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(98, 25);
            this.importButton.TabIndex = 2;
            this.importButton.Style = AdvancedButtonStyle.Standard;
            this.importButton.Text = "Import";
            this.importButton.Tooltip = null;
            this.importButton.TooltipSubButton = null;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            this.importButton.Enabled = false;
            // 
            // okButton
            // 
            this.okButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.okButton.Checked = false;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Image = null;
            this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.okButton.LinkArea = new LinkArea(0, 0);
            this.okButton.Location = new System.Drawing.Point(175, 8);
            this.okButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(98, 25);
            this.okButton.TabIndex = 2;
            this.okButton.Style = AdvancedButtonStyle.Blue;
            this.okButton.Text = "OK";
            this.okButton.Tooltip = null;
            this.okButton.TooltipSubButton = null;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.cancelButton.Checked = false;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.LinkArea = new LinkArea(0, 0);
            this.cancelButton.Location = new System.Drawing.Point(279, 8);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(98, 25);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Style = AdvancedButtonStyle.Standard;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipSubButton = null;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Controls.Add(this.importButton);
            this.buttonsPanel.Dock = DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(0, 460);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(418, 40);
            this.buttonsPanel.TabIndex = 3;
            // 
            // InfoPanel
            // 
            this.InfoPanel.BackColor = SystemColors.ControlDark;

            this.InfoPanel.Controls.Add(this.StatusLabel);
            this.InfoPanel.Controls.Add(this.btnCollapseAll);
            this.InfoPanel.Controls.Add(this.btnExpandAll);

            this.InfoPanel.Dock = DockStyle.Bottom;
            this.InfoPanel.Location = new System.Drawing.Point(5, 430);
            this.InfoPanel.Name = "InfoPanel";
            this.InfoPanel.Size = new System.Drawing.Size(408, 30);
            this.InfoPanel.Padding = new Padding(0, 0, 7, 0);
            this.InfoPanel.TabIndex = 4;
            // 
            // StatusLabel
            // 
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.StatusLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.StatusLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.StatusLabel.Dock = DockStyle.Right;
            this.StatusLabel.Location = new System.Drawing.Point(358, 4);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(69, 30);
            this.StatusLabel.MinimumSize = new System.Drawing.Size(0, 30);
            this.StatusLabel.TabIndex = 0;
            this.StatusLabel.Text = "StatusLabel";
            this.StatusLabel.TextAlign = ContentAlignment.MiddleRight;
            this.StatusLabel.TextAlignment = StringAlignment.Far;
            this.StatusLabel.TextLineAlignment = StringAlignment.Center;
            this.StatusLabel.Visible = true;
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.filterTextBox);
            this.topPanel.Controls.Add(this.scriptTypeCombo);
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(5, 2);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(408, 28);
            this.topPanel.TabIndex = 5;
            // 
            // centerPanel
            // 
            this.centerPanel.Controls.Add(treeView);
            this.centerPanel.Dock = DockStyle.Fill;
            this.centerPanel.Location = new System.Drawing.Point(5, 31);
            this.centerPanel.MinimumSize = new System.Drawing.Size(0, 200);
            this.centerPanel.Name = "centerPanel";
            this.centerPanel.Size = new System.Drawing.Size(408, 396);
            this.centerPanel.TabIndex = 7;
            // 
            // treeView
            // 
            this.treeView.AccessibleRole = AccessibleRole.Outline;
            this.treeView.AllowDrop = true;
            this.treeView.BackColor = System.Drawing.SystemColors.Window;
            this.treeView.Dock = DockStyle.Fill;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.SelectedNode = null;
            this.treeView.Size = new System.Drawing.Size(408, 396);
            this.treeView.TabIndex = 28;
            this.treeView.NodeDoubleClicked += new NodeEventHandler(this.treeView_NodeDoubleClicked);
            this.treeView.SelectionChangedEvent += new System.EventHandler(this.treeView_SelectionChanged);
            this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyDown);
            this.treeView.MouseMove += new MouseEventHandler(this.TreeView_MouseMove);
            this.treeView.MouseWheel += new MouseEventHandler(TreeView_MouseMove);
            this.treeView.ButtonAlignment = ButtonAlignment.Right;
            this.treeView.ShowExpandButtons = true;
            // 
            // allcontentPaddingPanel
            // 
            this.allcontentPaddingPanel.Controls.Add(this.centerPanel);
            this.allcontentPaddingPanel.Controls.Add(this.topPanel);
            this.allcontentPaddingPanel.Controls.Add(this.InfoPanel);
            this.allcontentPaddingPanel.Dock = DockStyle.Fill;
            this.allcontentPaddingPanel.Location = new System.Drawing.Point(0, 0);
            this.allcontentPaddingPanel.Name = "allcontentPaddingPanel";
            this.allcontentPaddingPanel.Padding = new Padding(5, 2, 5, 5);
            this.allcontentPaddingPanel.Size = new System.Drawing.Size(418, 460);
            this.allcontentPaddingPanel.TabIndex = 0;
            // 
            // btnCollapseAll
            // 
            this.btnCollapseAll.Name = "btnCollapseAll";
            this.btnCollapseAll.Size = new System.Drawing.Size(25, 25);
            this.btnCollapseAll.Location = new System.Drawing.Point(0, 5);
            this.btnCollapseAll.MainButtonGroupLocation = AdvancedButtonGroupLocation.ToolStrip;
            this.btnCollapseAll.ImageAlign = ContentAlignment.MiddleCenter;
            // 
            // btnExpandAll
            // 
            this.btnExpandAll.Name = "btnExpandAll";
            this.btnExpandAll.Size = new System.Drawing.Size(25, 25);
            this.btnExpandAll.Location = new System.Drawing.Point(29, 5);
            this.btnExpandAll.Style = AdvancedButtonStyle.Standard;
            this.btnExpandAll.MainButtonGroupLocation = AdvancedButtonGroupLocation.ToolStrip;
            this.btnExpandAll.ImageAlign = ContentAlignment.MiddleCenter;
            // 
            // ScriptsLookupScreen form
            // 
            this.ClientSize = new System.Drawing.Size(418, 500);
            this.Controls.Add(this.allcontentPaddingPanel);
            this.Controls.Add(this.buttonsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MinimumSize = new System.Drawing.Size(418, 347);
            this.Name = "ScriptsLookupScreen";

            ((System.ComponentModel.ISupportInitialize)(this.importButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnExpandAll)).EndInit();
            this.buttonsPanel.ResumeLayout(false);
            this.InfoPanel.ResumeLayout(false);
            this.InfoPanel.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.centerPanel.ResumeLayout(false);
            this.allcontentPaddingPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #region Nested Interfaces and Classes

        /// <summary>
        /// A two-column row of label and value for the info table. Each instance gets a numeric
        /// string id from a static counter shared by every row.
        /// </summary>
        public class ScriptInfoRow : TableItemBase, ITableItem2.ITableItem, IDisposable
        {
            /// <summary>
            /// Starts at 0 in the static constructor and is incremented by each new row, so the
            /// first row's id is "1".
            /// </summary>
            private static int idx;
            private static ColumnParams[] m_Columns;
            private static QuickTableComparingType[] m_DataTypes;

            private string text;
            private string header;
            private string itemId;

            public string Text
            {
                get { return text; }
                set { text = value; }
            }

            public string Header
            {
                get { return header; }
                set { header = value; }
            }

            public string ItemId
            {
                get { return itemId; }
            }

            /// <summary>
            /// The base is built from the application's settings; the header and text are stored as
            /// given, including null.
            /// </summary>
            public ScriptInfoRow(string header, string text)
                : base(AppContext.Instance.GetSettings())
            {
                idx++;
                itemId = idx.ToString();
                this.text = text;
                this.header = header;
            }

            public void Dispose()
            {
            }

            #region ITableItem Members

            public int ColumnCount()
            {
                return m_Columns.Length;
            }

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            /// <summary>
            /// Column 0 gives the header and column 1 the text; any other column gives an empty
            /// string.
            /// </summary>
            public object getValue(int column)
            {
                try
                {
                    switch (column)
                    {
                        case 0: return header;
                        case 1: return text;
                    }

                    return "";
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                    return "";
                }
            }

            /// <summary>
            /// A null value becomes an empty label, and the raw value is also returned through o.
            /// </summary>
            public virtual string getColumnLabel(int column, out object o)
            {
                o = getValue(column);
                if (o == null)
                    return "";
                else
                    return o.ToString();
            }

            public ColumnParams GetColumnParams(int i)
            {
                return m_Columns[i];
            }

            /// <summary>
            /// Columns 0 and 1 use the default value stored in the two-entry array; any higher
            /// index is compared as Double.
            /// </summary>
            public override QuickTableComparingType GetDataType(int columnIndex)
            {
                if (columnIndex < m_DataTypes.Length)
                    return m_DataTypes[columnIndex];
                else
                    return QuickTableComparingType.Double;
            }

            #endregion ITableItem Members

            #region Static members

            /// <summary>
            /// Defines a header column of width 80 and a text column of width 200, shared by every
            /// row of the info table.
            /// </summary>
            static ScriptInfoRow()
            {
                idx = 0;
                m_Columns = new ColumnParams[]
			{
				new ColumnParams ("header", 80, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
				new ColumnParams ("text", 200, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
			};
                m_DataTypes = new QuickTableComparingType[2];
            }
            #endregion Static members
        }
        #endregion Nested Interfaces Classes
    }
}
