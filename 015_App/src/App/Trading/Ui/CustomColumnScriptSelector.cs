/*
 * Lets the user pick a custom-column script for one panel type, with buttons to edit the picked
 * script or create a new one. ReloadScripts rebuilds the combo box from the current workspace's
 * custom-column scripts and keeps the previous pick by identifier. Workspace script notifications
 * don't reload directly: they set a flag or start a countdown, and the main form's GUI timer
 * handler appEvent does the reload on a later tick. Hosts read SelectedScript and listen to
 * ScriptChanged, and Dispose detaches every listener the constructor attached.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Linq;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using NetTrader;
using Ui2;

using Runtime.Shared;
using Runtime.Script;
using Builder;
using AppSettings;
using Localization;
using Theming;
using Contracts;
using ScriptHost;
using BuilderController = Builder.BuilderManager;

namespace App.Trading.Ui {
    [ControlName("CustomColumnScriptSelector")]
    public class CustomColumnScriptSelector : UserControl, ISupportLocalize, IContentControl {

        private string Guid_;
        /// <summary>
        /// Panel type string that ReloadScripts uses to filter scripts and newButton_Click uses to
        /// choose the type of a new script.
        /// </summary>
        private string panelType_;
        /// <summary>
        /// Set by scriptUpdated or by the countdown reaching zero; appEvent clears it and reloads
        /// on the same tick.
        /// </summary>
        private bool needReloadScripts;
        /// <summary>
        /// Timer ticks left before a forced reload, where 0 means no wait is pending. scriptChanged
        /// sets it to 4, and scriptUpdated drops it when a reload is already due.
        /// </summary>
        private int _fileLoadWaitCounter;
        private System.ComponentModel.IContainer _components = null;
        private AdvancedComboBox scriptComboBox;
        private AdvancedButton editButton;
        private AdvancedButton newButton;
        
        public CustomColumnScriptSelector(string panelType) {
            Guid_ = GuidGenerator.NewGuid();
            InitializeComponent();
            panelType_ = panelType;
            AppContext2.AppContext.CurrentUser().Workspace.Scripts().AddScriptUpdatedListener(new ScriptEventHandler(scriptUpdated));
            AppContext2.AppContext.CurrentUser().Workspace.Scripts().AddScriptBuiltListener(new ScriptEventHandler(scriptUpdated));
            AppContext2.AppContext.CurrentUser().Workspace.Scripts().AddScriptMessageListener(new ScriptEventHandler(scriptChanged));
            MainForm.Instance.GuiTimerTick6Elapsed += new ActionCallback(appEvent);
            ReloadScripts();
            Localize();
        }
        public string Guid {
            get {
                return Guid_;
            }
        }

        public void Localize() {
            editButton.Text = Localizer.GetString("CustomColumnScriptSelector.editButton");
            newButton.Text = Localizer.GetString("CustomColumnScriptSelector.newButton");
            ToolTipHelper.ToolTipService().SetToolTip(scriptComboBox, Localizer.GetString("CustomColumnScriptSelector.select.descr"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(editButton, Localizer.GetString("CustomColumnScriptSelector.editButton.descr"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(newButton, Localizer.GetString("CustomColumnScriptSelector.newButton.descr"), false, false);
        }

        /// <summary>
        /// Runs on each GUI timer tick. For example, after scriptChanged sets the counter to 4,
        /// ticks take it to 3, 2, 1 and 0, and the fourth tick both sets the flag and reloads.
        /// </summary>
        private void appEvent() {
            if (_fileLoadWaitCounter > 0) {
                _fileLoadWaitCounter--;
                if (_fileLoadWaitCounter == 0) {
                    needReloadScripts = true;
                }
            }

            if (needReloadScripts) {
                needReloadScripts = false;
                ReloadScripts();
            }
        }

        /// <summary>
        /// Only SCRIPT_FILE_UPDATED counts, and only when the file name without its extension names
        /// a known custom-column script file; the countdown is then dropped and the next tick
        /// reloads.
        /// </summary>
        private void scriptUpdated(APP_MESSAGE mode, string fileName, string moduleName) {
            // If the file we updated tied into our existing script, stop waiting
            if (mode == APP_MESSAGE.SCRIPT_FILE_UPDATED) {
                if (AppContext2.AppContext.CurrentUser().Workspace.Scripts().findScriptFile(Path.GetFileNameWithoutExtension(fileName), ProjectType.CUSTOM_COLUMN) != null) {
                    _fileLoadWaitCounter = 0;
                    needReloadScripts = true;
                }
            }
        }

        /// <summary>
        /// Starts or restarts the four-tick wait, which a later matching scriptUpdated can cut
        /// short.
        /// </summary>
        private void scriptChanged(APP_MESSAGE mode, string fileName, string moduleName) {
            if (mode == APP_MESSAGE.SCRIPT_FILE_UPDATED) {
                _fileLoadWaitCounter = 4;
            }
        }

        /// <summary>
        /// Rebuilds the list as a None entry with a null value, followed by each script that has no
        /// panel type or whose converted panel types include panelType_. The entry whose identifier
        /// matches the pre-rebuild selection is selected again; with no match the null value is
        /// selected. Exceptions go to Utils.HandleException instead of propagating.
        /// </summary>
        public void ReloadScripts() {
            try {
                string prevIdentifier = null;
                if (scriptComboBox.SelectedItem != null && ((ComboItem)scriptComboBox.SelectedItem).value is ScriptInfo) {
                    prevIdentifier = ((ScriptInfo)((ComboItem)scriptComboBox.SelectedItem).value).getIdentifier();
                }
                ScriptInfo selectInfo = null;
                scriptComboBox.Items.Clear();
                List<ComboItem> items_ = new List<ComboItem>();
                items_.Add(new ComboItem(Localizer.GetString("CustomColumnScriptSelector.None"), null));
                string[] scripts = ((IScriptRepository)AppContext2.AppContext.CurrentUser().Workspace.Scripts()).getScripts(ProjectType.CUSTOM_COLUMN);

                // Order follows the script name strings, not the chartName_ text shown in the
                // list.
                Array.Sort(scripts);

                for (int i = 0; i < scripts.Length; i++) {
                    ScriptInfo p = AppContext2.AppContext.CurrentUser().Workspace.Scripts().findScript(scripts[i], ProjectType.CUSTOM_COLUMN);
                    if (p != null) {
                        if (p.panelType_ == Runtime.Script.PanelType.NONE || PanelTypeConverter.Convert(p.panelType_).Contains(panelType_)) {
                            items_.Add(new ComboItem(p.chartName_, p));

                            if (p.getIdentifier() == prevIdentifier)
                                selectInfo = p;
                        }
                    }
                }

                scriptComboBox.Items.AddRange(items_.ToArray());

                ComboHelper.SelectValue(scriptComboBox, selectInfo);
                scriptComboBox.Enabled = scriptComboBox.Items.Count > 0;

            } catch (Exception e) {
                Utils.HandleException(e);
            }
        }

        /// <summary>
        /// The edit button is disabled for the None entry or an empty selection, since only a real
        /// script can be opened. ScriptChanged fires on any index change.
        /// </summary>
        private void scriptComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
            editButton.Enabled = scriptComboBox.Items.Count > 0 && scriptComboBox.SelectedItem != null && ((ComboItem)scriptComboBox.SelectedItem).value != null;
            ScriptChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ScriptChanged;

        /// <summary>
        /// Listeners and the timer handler are removed whether or not disposing is true, so the
        /// workspace and main form stop calling into this control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            AppContext2.AppContext.CurrentUser().Workspace.Scripts().RemoveScriptUpdatedListener(new ScriptEventHandler(scriptUpdated));
            AppContext2.AppContext.CurrentUser().Workspace.Scripts().RemoveScriptBuiltListener(new ScriptEventHandler(scriptUpdated));
            AppContext2.AppContext.CurrentUser().Workspace.Scripts().RemoveScriptMessageListener(new ScriptEventHandler(scriptChanged));
            MainForm.Instance.GuiTimerTick6Elapsed -= new ActionCallback(appEvent);

            if (disposing) {
                if (_components != null) {
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Converts panelType_ to the script panel type and asks the main form to start the script
        /// editor with that type in a /cc: argument; in terminal mode nothing happens.
        /// </summary>
        private void newButton_Click(object sender, System.EventArgs e) {
            Runtime.Script.PanelType newType = PanelTypeConverter.Convert(panelType_);
            if (!Utils.isTerminal)
                MainForm.Instance.StartEvoCode(null, "/cc:" + newType.ToString());
        }

        /// <summary>
        /// The type check skips the None entry, whose value is null.
        /// </summary>
        private void editButton_Click(object sender, System.EventArgs e) {
            if (scriptComboBox.SelectedItem != null && ((ComboItem)scriptComboBox.SelectedItem).value is ScriptInfo) {
                ScriptInfo scriptInfo = ((ComboItem)scriptComboBox.SelectedItem).value as ScriptInfo;
                BuilderController.Instance.OpenSourceFile(scriptInfo.getIdentifier());
            }
        }

        private void InitializeComponent() {
            scriptComboBox = new AdvancedComboBox();
            editButton = new AdvancedButton();
            newButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.editButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newButton)).BeginInit();
            this.SuspendLayout();
            this.scriptComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.scriptComboBox.DroppedDown = false;
            this.scriptComboBox.Location = new System.Drawing.Point(0, 3);
            this.scriptComboBox.MaxDisplayedItems = 10;
            this.scriptComboBox.MaxDropDownWidth = 400;
            this.scriptComboBox.MinDropDownWidth = 20;
            this.scriptComboBox.Name = "scriptComboBox";
            this.scriptComboBox.SelectedIndex = -1;
            this.scriptComboBox.SelectedItem = null;
            this.scriptComboBox.Size = new System.Drawing.Size(98, 21);
            this.scriptComboBox.TabIndex = 0;
            this.scriptComboBox.UseVisualStyleBackColor = true;
            this.scriptComboBox.SelectedIndexChanged += new System.EventHandler(this.scriptComboBox_SelectedIndexChanged);
            // 
            // editButton
            // 
            this.editButton.Checked = false;
            this.editButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.editButton.Image = null;
            this.editButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.editButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.editButton.Location = new System.Drawing.Point(102, 3);
            this.editButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(47, 21);
            this.editButton.TabIndex = 1;
            this.editButton.AdvancedButtonStyle = AdvancedButtonStyle.Explorer;
            this.editButton.Text = "Edit...";
            this.editButton.Tooltip = null;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // newButton
            // 
            this.newButton.Checked = false;
            this.newButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.newButton.Image = null;
            this.newButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.newButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.newButton.Location = new System.Drawing.Point(153, 3);
            this.newButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.newButton.Name = "newButton";
            this.newButton.Size = new System.Drawing.Size(47, 21);
            this.newButton.TabIndex = 2;
            this.newButton.AdvancedButtonStyle = AdvancedButtonStyle.Explorer;
            this.newButton.Text = "New..";
            this.newButton.Tooltip = null;
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // 
            // CustomColumnScriptSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.scriptComboBox);
            this.Name = "CustomColumnScriptSelector";
            this.Size = new System.Drawing.Size(223, 25);
            ((System.ComponentModel.ISupportInitialize)(this.editButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newButton)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns null when nothing or the None entry is selected; setting a value selects its
        /// entry through ComboHelper.SelectValue.
        /// </summary>
        public ScriptInfo SelectedScript {
            get {
                if (scriptComboBox.SelectedItem == null)
                    return null;
                return ((ComboItem)scriptComboBox.SelectedItem).value as ScriptInfo;
            }
            set {
                ComboHelper.SelectValue(scriptComboBox, value);
            }
        }

    }
}
