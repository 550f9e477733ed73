/*
 * Lets the user choose a chart script for a custom column from a combo box, open the chosen script
 * for editing, or start a new one. The constructor registers with the script storage's loaded,
 * reloaded and failed events and with the main form's GUI tick, and Dispose removes those
 * handlers. Load and reload notifications for a stored chart script set a pending flag; failures
 * start a four-tick countdown. OnGuiTick turns either one into a single RefreshScripts call.
 * RefreshScripts rebuilds the list, keeps only scripts whose panel type fits this selector and
 * restores the previous choice by script name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Runtime.Shared;
using Runtime.Script;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Resources;
using Controls2;
using Core2;
using CoreTypes;
using Scripting;
using Screens;
using Builder;
using Bindings2;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;

namespace ChartControls
{
    [ScreenName("CustomColumnScriptSelector")]
    public class CustomColumnScriptSelector : UserControl, ILocalizable, IThemeable, CellBase
    {
        /// <summary>
        /// The stored panel type string is converted to the script panel type, whose name is passed
        /// as the "/cc:" argument. Nothing happens in limited mode.
        /// </summary>
        private void OnNewButtonClick(object sender, EventArgs e)
        {
            Runtime.Script.PanelType scriptPanelType = ITableItem2.PanelTypeHelper.Convert(panelType);
            if (!Utils.IsLimitedMode)
                MainForm.Instance.StartEvoCode(null, "/cc:" + scriptPanelType.ToString());
        }

        private void OnEditButtonClick(object sender, EventArgs e)
        {
            // The "None" entry holds a null value, so the edit action does nothing until a real
            // script is selected.
            if (scriptComboBox.SelectedItem != null
                && (scriptComboBox.SelectedItem as ComboItem).value is ScriptInfo)
            {
                ScriptInfo script = (scriptComboBox.SelectedItem as ComboItem).value as ScriptInfo;
                BuilderManager.Instance.OpenSourceFile(script.GetScriptName());
            }
        }

        /// <summary>
        /// A countdown of N refreshes on the Nth tick. For example, after a failure sets 4, the
        /// ticks count down 3, 2, 1, 0, and the fourth tick both sets the flag and refreshes.
        /// </summary>
        private void OnGuiTick()
        {
            if (reloadCountdown > 0)
            {
                reloadCountdown--;
                if (reloadCountdown == 0)
                {
                    reloadPending = true;
                }
            }

            if (reloadPending)
            {
                // The flag is cleared before refreshing, so each request produces one rebuild,
                // however many events set it between ticks.
                reloadPending = false;
                RefreshScripts();
            }
        }

        /// <summary>
        /// Both the loaded and the reloaded events are routed here. Only custom-script events for a
        /// file whose base name is a stored Chart script trigger a refresh. Setting the countdown
        /// to 0 also cancels any delayed refresh that a failure scheduled.
        /// </summary>
        private void OnScriptLoaded(ScriptLookupMode mode, string fileName, string moduleName)
        {
            if (mode == ScriptLookupMode.CustomScript)
            {
                if (Core2.AppContext.AppSession().AccountData.GetScriptStorage()
                    .FindScript(Path.GetFileNameWithoutExtension(fileName), ProjectType.Chart) != null)
                {
                    reloadCountdown = 0;
                    reloadPending = true;
                }
            }
        }

        private void OnScriptError(ScriptLookupMode mode, string fileName, string moduleName)
        {
            if (mode == ScriptLookupMode.CustomScript)
            {
                // A failure does not refresh at once. It schedules a refresh four ticks later. A
                // successful load within that window replaces the delay with an immediate refresh.
                reloadCountdown = 4;
            }
        }

        /// <summary>
        /// The previous selection is matched by script name, not by object reference, so it
        /// survives the list being rebuilt with objects fetched again from storage.
        /// </summary>
        public void RefreshScripts() //Fill combo
        {
            try
            {
                string prevItem = null;
                //Saving prev active item and clearing combo
                if (!(scriptComboBox.SelectedItem == null) && (scriptComboBox.SelectedItem as ComboItem).value is ScriptInfo)
                {
                    prevItem = ((scriptComboBox.SelectedItem as ComboItem).value as ScriptInfo).GetScriptName();
                }

                ScriptInfo activeItem = null;
                scriptComboBox.Items.Clear();
                List<ComboItem> items = new List<ComboItem>();
                //Filling item None
                items.Add(new ComboItem(Localizer.GetString("CustomColumnScriptSelector.None"), null));

                IScriptStorage scriptStorage = (IScriptStorage)Core2.AppContext.AppSession().AccountData.GetScriptStorage();
                //Filling combo with scripts
                string[] all = scriptStorage.GetScriptNames(ProjectType.Chart);
                // Scripts are ordered by script name, even though the combo shows each script's
                // display name.
                Array.Sort(all);
                for (int i = 0; i < all.Length; i++)
                {
                    ScriptInfo ch = Core2.AppContext.AppSession().AccountData.GetScriptStorage().GetScript(all[i], ProjectType.Chart);
                    if (ch != null)
                    {
                        // A script with no panel type set is offered by every selector. Otherwise,
                        // the converted panel type must contain this selector's panelType string.
                        if (ch.PanelType == Runtime.Script.PanelType.NotSet
                            || ITableItem2.PanelTypeHelper.Convert(ch.PanelType).Contains(panelType))
                        {
                            items.Add(new ComboItem(ch.DisplayName, ch));
                            if (ch.GetScriptName() == prevItem)
                            {
                                activeItem = ch;
                            }
                        }
                    }
                }

                scriptComboBox.Items.AddRange(items.ToArray());

                // activeItem stays null when the previous selection was "None", or when that
                // script is gone or no longer passes the filter. The selection is then set by the
                // value null.
                this.SelectedScript = activeItem;
                scriptComboBox.Enabled = scriptComboBox.Items.Count > 0;
            }
            catch (Exception ex)
            {
                // If an exception occurs after the clear, the combo may be left empty or partly
                // filled. It is only logged.
                Utils.LogException(ex);
            }
        }

        private void OnScriptComboSelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit is enabled only while a real script, not "None", is selected. ScriptChanged
            // fires on every index change.
            editButton.Enabled = scriptComboBox.Items.Count > 0 && scriptComboBox.SelectedItem != null && (scriptComboBox.SelectedItem as ComboItem).value != null;
            ScriptChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Raises when select script in combo
        /// </summary>
        public event EventHandler ScriptChanged;
        /// <summary>
        /// Retrieve active script or null
        /// </summary>
        public ScriptInfo SelectedScript
        {
            get
            {
                if (scriptComboBox.SelectedItem == null)
                {
                    return null;
                }
                return (scriptComboBox.SelectedItem as ComboItem).value as ScriptInfo;
            }
            set
            {
                ComboBoxHelper.SelectByValue(scriptComboBox, value);
            }
        }

        /// <summary>
        /// Release resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The handlers are removed whether or not disposing is true. The reloaded event was
            // registered with OnScriptLoaded, so the same delegate is removed here.
            Core2.AppContext.AppSession().AccountData.GetScriptStorage().RemoveScriptLoadedHandler(OnScriptLoaded);
            Core2.AppContext.AppSession().AccountData.GetScriptStorage().RemoveScriptReloadedHandler(OnScriptLoaded);
            Core2.AppContext.AppSession().AccountData.GetScriptStorage().RemoveScriptFailedHandler(OnScriptError);

            MainForm.Instance.GuiTick6 -= OnGuiTick;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private string panelGuid;
        /// <summary>
        /// Panel type filter given to the constructor. It is compared against each script's
        /// converted panel type.
        /// </summary>
        private string panelType;
        private bool reloadPending;
        /// <summary>
        /// Ticks left before a delayed refresh. Zero means none is scheduled.
        /// </summary>
        private int reloadCountdown;
        private IContainer components = null;

        private AdvancedComboBox scriptComboBox = default;
        private AdvancedButton editButton = default;
        private AdvancedButton newButton = default;

        /// <summary>
        /// Script Guid
        /// </summary>
        public string Guid
        {
            get
            {
                return panelGuid;
            }
        }


        /// <summary>
        /// Require script with specific panel type ("Chart" and/or "Panel")
        /// </summary>
        public CustomColumnScriptSelector(string panelType)
        {
            // A new identifier is generated per instance and exposed through Guid.
            panelGuid = GuidFactory.NewGuid();
            InitializeComponent();
            // panelType must be assigned before RefreshScripts below, because the filter reads it.
            this.panelType = panelType;

            Core2.AppContext.AppSession().AccountData.GetScriptStorage()
                .AddScriptLoadedHandler(OnScriptLoaded);

            Core2.AppContext.AppSession().AccountData.GetScriptStorage()
                .AddScriptReloadedHandler(OnScriptLoaded);

            Core2.AppContext.AppSession().AccountData.GetScriptStorage()
                .AddScriptFailedHandler(OnScriptError);

            MainForm.Instance.GuiTick6 += OnGuiTick;
            // The list is filled once at construction. Later updates arrive only through the
            // storage events and the GUI tick.
            RefreshScripts();
            Localize();
            ThemeChanged();
        }

        private void InitializeComponent()
        {
            this.scriptComboBox = new AdvancedComboBox();
            this.editButton = new AdvancedButton();
            this.newButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.editButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newButton)).BeginInit();
            this.SuspendLayout();
            // 
            // scriptComboBox
            // 
            this.scriptComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.scriptComboBox.DroppedDown = false;
            this.scriptComboBox.Location = new Point(0, 0);
            this.scriptComboBox.MaxDisplayedItems = 10;
            this.scriptComboBox.MaxDropDownWidth = 400;
            this.scriptComboBox.MinDropDownWidth = 20;
            this.scriptComboBox.Name = "scriptComboBox";
            this.scriptComboBox.SelectedIndex = -1;
            this.scriptComboBox.SelectedItem = null;
            this.scriptComboBox.Size = new Size(117, 25);
            this.scriptComboBox.TabIndex = 0;
            this.scriptComboBox.UseVisualStyleBackColor = true;
            this.scriptComboBox.SelectedIndexChanged += OnScriptComboSelectedIndexChanged;
            // 
            // editButton
            // 
            this.editButton.AccessibleRole = AccessibleRole.PushButton;
            this.editButton.Checked = false;
            this.editButton.Cursor = Cursors.Default;
            this.editButton.DialogResult = DialogResult.None;
            this.editButton.Image = null;
            this.editButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.editButton.Location = new Point(118, 0);
            this.editButton.MinimumDropDownSize = new Size(0, 0);
            this.editButton.Name = "editButton";
            this.editButton.Size = new Size(40, 25);
            this.editButton.StandartContextMenuBehaviour = true;
            this.editButton.TabIndex = 1;
            this.editButton.Style = AdvancedButtonStyle.ToolBar;
            this.editButton.Tooltip = null;
            this.editButton.Click += OnEditButtonClick;
            // 
            // newButton
            // 
            this.newButton.AccessibleRole = AccessibleRole.PushButton;
            this.newButton.Checked = false;
            this.newButton.Cursor = Cursors.Default;
            this.newButton.DialogResult = DialogResult.None;
            this.newButton.Image = null;
            this.newButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.newButton.LinkArea = new LinkArea(0, 0);
            this.newButton.Location = new Point(159, 0);
            this.newButton.MinimumDropDownSize = new Size(0, 0);
            this.newButton.Name = "newButton";
            this.newButton.Size = new Size(40, 25);
            this.newButton.TabIndex = 2;
            this.newButton.Style = AdvancedButtonStyle.ToolBar;
            this.newButton.Tooltip = null;
            this.newButton.Click += OnNewButtonClick;
            // 
            // CustomColumnScriptSelector
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.scriptComboBox);
            this.Name = "CustomColumnScriptSelector";
            this.Size = new Size(223, 25);
            ((System.ComponentModel.ISupportInitialize)(this.editButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newButton)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Called at construction and again whenever the theme switches, so the button icons follow
        /// the theme.
        /// </summary>
        public void ThemeChanged()
        {
            this.newButton.Image = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_custom_column_new_script.png", false);
            this.editButton.Image = AppContext2.Current2().ThemeColors.GetBitmap("common_icons.16x16_custom_column_edit_script.png", false);
        }

        public void Localize()
        {
            TooltipTypes.ToolTipR.Current2()
                .SetTooltip(scriptComboBox, Localizer.GetString("CustomColumnScriptSelector.select.descr"), false, false);

            TooltipTypes.ToolTipR.Current2()
                .SetTooltip(editButton, Localizer.GetString("CustomColumnScriptSelector.editButton.descr"), false, false);

            TooltipTypes.ToolTipR.Current2()
                .SetTooltip(newButton, Localizer.GetString("CustomColumnScriptSelector.newButton.descr"), false, false);
        }
    }
}
