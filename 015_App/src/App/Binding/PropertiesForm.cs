/*
 * Shows a settings window: a side table lists one row per settings group, and a content panel
 * shows the fields of the selected group. The static entry points (ShowSettings, ShowOrActivate,
 * ShowModal, ShowAtLocation) build the form from a ButtonBarInfo. The constructor then loads the
 * fields into the shared `properties` list, builds the group rows and selects a group. Reset,
 * merge and connection-swap steps later rewrite values in that same list and rebuild the content.
 * The static `instance` and `lastGroupKey` fields let the program-settings window stay single and
 * reopen on the group last shown.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.ConnectionSetup;
using TalnoNor.Workspaces;
using ControlLayout;
using App.Grid;
using App.Trading.Ui;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using GridCellEditors;
using Color = System.Drawing.Color;
using Control = System.Windows.Forms.Control;
using FormStartPosition = System.Windows.Forms.FormStartPosition;
using Point = System.Drawing.Point;
using Timer = System.Windows.Forms.Timer;
using PropertyComparer = Controls2.ControlOrderComparer;
// The form's applier of the changed settings (the .5 piece names it propertiesApplier).
using IChangeApplier = App.Binding.IPropertiesApplier;
// The settings source that can go away (a chart's drawing): the form closes when it has.
using UiTradeCaller = Charting.ICallerCheck;
using CallerChangedHandler = System.Action;
using PropertyValue = AppPaths.PropertyValue;

namespace App.Binding
{
    using GridRow = QuickTableControls.TableRow;
    using QuickTable = QuickTableControls.QuickTable;
    using TextResources = global::Localization.Localizer;
    using AppPaths = global::Charting.AppConfig;
    public partial class PropertiesForm : AdvancedForm
    {
        private IChangeApplier changeApplier;

        private List<ISettingsPage> pages;

        /// <summary>
        /// Backing value for ButtonLayout; the setter also moves and shows the buttons, so assign
        /// through the property.
        /// </summary>
        private FormMode buttonLayout;

        /// <summary>
        /// Set only when the constructor takes the window title from the header text.
        /// </summary>
        private bool hasCustomTitle;

        private LabelLayoutSettings labelSettings;

        /// <summary>
        /// True while each field's value and its UiProperty value are exchanged;
        /// UpdateConnectionState flips it so it tracks IsConnectionInactive.
        /// </summary>
        private bool valuesSwapped;

        /// <summary>
        /// Fields of the form, each cast to ConnectionField wherever it is read. BuildGroups sorts
        /// this list in place, and MergeValues and SwapValues write values back into these same
        /// objects.
        /// </summary>
        private ArrayList properties;

        /// <summary>
        /// The selected category. OnResetClicked compares field groups with its Category when
        /// resetting only the current page.
        /// </summary>
        private SettingsScheme currentScheme;

        private ToolStripMenuItem resetToMyItem;

        private ToolStripMenuItem resetToFactoryItem;

        /// <summary>
        /// Group key kept across windows: the program-settings window stores its selected scheme
        /// here on close, and ShowSettings passes it back as FooterText so the next window opens on
        /// the same group.
        /// </summary>
        public static string lastGroupKey;

        /// <summary>
        /// The one program-settings window opened by ShowSettings, or null when none is open; the
        /// static reset handler works on this form.
        /// </summary>
        private static PropertiesForm instance;

        private bool initialized;

        /// <summary>
        /// True by default; ShowAtLocation can replace it with its caller's choice.
        /// </summary>
        private bool showWarningOnClose;

        /// <summary>
        /// Set just before the form closes itself because its settings source's caller no longer
        /// exists.
        /// </summary>
        private bool closedByCaller;

        private IContainer components;

        private ToolStripMenuItem menuItem1;

        private ToolStripMenuItem menuItem2;

        private AdvancedButton saveButton;

        private AdvancedButton cancelButton;

        private AdvancedButton okButton;

        private AdvancedButton resetButton;

        private AdvancedButton extraButton;

        private Panel bottomPanel;

        /// <summary>
        /// Placement example for OkCancel on a 500-pixel-wide form with 75-pixel buttons: Cancel
        /// goes to 500 - (19 + 75) = 406, and OK to 406 - (4 + 75) = 327. SaveCancel puts Save in
        /// the same slot, offset by the OK button's width. Any other value only stores the mode and
        /// leaves the buttons as they are.
        /// </summary>
        public FormMode ButtonLayout
        {
            get
            {
                return this.buttonLayout;
            }
            set
            {
                this.buttonLayout = value;
                switch (this.buttonLayout)
                {
                    case FormMode.OkCancel:
                        this.cancelButton.Left = (base.Width - (19 + this.cancelButton.Width));
                        this.okButton.Left = (this.cancelButton.Left - (4 + this.okButton.Width));
                        this.saveButton.Visible = false;
                        this.okButton.Visible = (this.cancelButton.Visible = true);
                        break;
                    case FormMode.SaveCancel:
                        this.cancelButton.Left = (base.Width - (19 + this.cancelButton.Width));
                        this.saveButton.Left = (this.cancelButton.Left - (4 + this.okButton.Width));
                        this.okButton.Visible = false;
                        this.saveButton.Visible = (this.cancelButton.Visible = true);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the parts that every entry point shares. The reset drop-down gets two items. The
        /// group table is set up with only column 1 visible, and column 2 is kept for sorting.
        /// OnCallerChanged is subscribed on the program settings group in both branches. Fields are
        /// set before InitializeComponent, and ThemeChanged runs last so the new controls take the
        /// current colors.
        /// </summary>
        private PropertiesForm() : base(false)
        {
            this.pages = new List<ISettingsPage>();
            this.showWarningOnClose = true;
            this.InitializeComponent();
            this.isDrawCaptionSeparator = true;
            this.resetButton.ShowSubItems = true;
            this.resetButton.AutoExpandOnClick = true;
            this.resetToMyItem = new ToolStripMenuItem();
            this.resetToMyItem.Text = global::Charting.Localization2.Translate("screen.properties.butResetToMy");
            this.resetToMyItem.Click += this.OnResetToMyClicked;
            this.resetButton.DropDownItems.Add(this.resetToMyItem);
            this.resetToFactoryItem = new ToolStripMenuItem();
            this.resetToFactoryItem.Text = global::Charting.Localization2.Translate("screen.properties.butResetToFactory");
            this.resetToFactoryItem.Click += this.OnResetToFactoryClicked;
            this.resetButton.DropDownItems.Add(this.resetToFactoryItem);
            this.groupTable = new QuickTable();
            this.groupTable.BindTable(new GroupRow(), null);
            this.groupTable.DrawBorders = false;
            this.groupTable.IsEditable = false;
            this.groupTable.RedrawList = false;
            this.groupTable.HeaderVisible = false;
            this.groupTable.AlwaysShowGroupPanel = true;
            this.groupTable.columns[0].Visible = false;
            this.groupTable.columns[2].Visible = false;
            this.groupTable.ShowGridLines = false;
            this.groupTable.SelectedActionType = GridFlags.SAT_GROUP;
            this.groupTable.RowHeight = 21;
            this.groupTable.SelectionChanged += this.OnSelectedGroupChanged;
            // Rows with blank text are painted as divider lines instead of group names; see
            // DrawGroupSeparator.
            this.groupTable.PaintRow += this.DrawGroupSeparator;
            this.groupTable.Dock = DockStyle.Fill;
            this.categoriesPanel.Controls.Add(this.groupTable);
            ToolStripRenderer renderer = App.Runtime.ThemedMenuRenderer.Instance;
            this.menuStrip.Renderer = renderer;
            this.contentPanel.BringToFront();
            this.extraButton.Image = null;
            this.resetButton.Image = null;
            this.DefaultButtonsVisible = false;
            if (Utils.IsKpcEnabled)
            {
                ProgramSettingsGroup.Main.CallerChanged += new CallerChangedHandler(this.OnCallerChanged);
            }
            else
            {
                App.Binding.ProgramSettingsGroup.Main.CallerChanged += new CallerChangedHandler(this.OnCallerChanged);
            }
            this.ThemeChanged();
        }

        /// <summary>
        /// Reports any field edit as a property change with no argument.
        /// </summary>
        private void OnFieldChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged(null);
        }

        /// <summary>
        /// A source that is a caller check and whose caller is gone closes the form, and
        /// closedByCaller is set first so close handling can tell this close from a user close. The
        /// connection state is still refreshed afterwards.
        /// </summary>
        private void OnCallerChanged()
        {
            if (this.settingsSource != null && this.settingsSource is UiTradeCaller && !((UiTradeCaller)this.settingsSource).IsCallerExist)
            {
                this.closedByCaller = true;
                base.Close();
            }
            this.UpdateConnectionState();
        }

        /// <summary>
        /// Swaps only when the flag and the connection state disagree. Example: with the flag false
        /// and the connection dropping, SwapValues(false) disables the fields and the flag becomes
        /// true. When the connection returns, SwapValues(true) enables them and swaps the values
        /// back, because a second exchange restores the first.
        /// </summary>
        private void UpdateConnectionState()
        {
            if (this.valuesSwapped != this.IsConnectionInactive())
            {
                this.SwapValues(this.valuesSwapped);
                this.valuesSwapped = !this.valuesSwapped;
            }
        }

        /// <summary>
        /// Counts a missing connection, or any state other than 0, as inactive.
        /// </summary>
        private bool IsConnectionInactive()
        {
            return AppContext.Instance.GetConnection() == null || (int)AppContext.Instance.GetConnection().GetState() != 0;
        }

        /// <summary>
        /// Exchanges each field's Value with its UiProperty value and sets Enabled to the given
        /// flag. Fields without a UiProperty are left as they are. The list is then reloaded so
        /// groups and dependencies reflect the new values.
        /// </summary>
        private void SwapValues(bool enabled)
        {
            foreach (ConnectionField field in this.properties)
            {
                PropertyValue uiProperty = field.UiProperty;
                if (uiProperty != null)
                {
                    field.Enabled = enabled;
                    object obj = field.Value;
                    field.Value = uiProperty.GetValue();
                    uiProperty.SetValue(obj);
                }
            }
            this.LoadProperties(this.properties);
        }

        /// <summary>
        /// A row whose visible cell text is blank or whitespace is drawn as a two-tone rule 9
        /// pixels below its top. The first line uses the grid pen, and a second line with the
        /// focused-border pen sits one pixel lower. Both are inset 5 pixels on the left and 9 on
        /// the right.
        /// </summary>
        private void DrawGroupSeparator(Graphics gr, GridRow row)
        {
            if (row.Cells[1, true].RawText.Trim() == string.Empty)
            {
                const int yOffset = 9;
                gr.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.TableGridPen, row.Bounds.Left + 5, row.Bounds.Top + yOffset, row.Bounds.Right - 9, row.Bounds.Top + yOffset);
                gr.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowBorderFocusedPen, row.Bounds.Left + 5, row.Bounds.Top + yOffset + 1, row.Bounds.Right - 9, row.Bounds.Top + yOffset + 1);
            }
        }

        /// <summary>
        /// The hotkeys panel, preview panel and group table are each null-checked, so the colors
        /// can be applied whether or not those parts exist.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (this.hotkeysPanel != null)
            {
                this.hotkeysPanel.ThemeChanged();
            }
            if (this.previewPanel != null)
            {
                this.previewPanel.ThemeChanged();
            }
            this.buttonsPanel.TopBorder.SetColor(ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesBorderColor);
            this.categoriesPanel.RightBorder.SetColor(ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesBorderColor);
            if (this.groupTable != null)
            {
                this.groupTable.ThemeChanged();
                this.groupTable.GroupForeColor = ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesForeColor;
                this.groupTable.GroupBackColor = ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesColor;
                this.groupTable.BackColor = ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesColor;
                this.groupTable.AlternateRowBackColor = ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesColor;
                this.groupTable.SelectedGroupForeColor = ThemeManager.Instance.ActiveTheme.Colors.TableSettingsCategoriesSelectedForeColor;
                this.groupTable.SelectedRowBackColor = ThemeManager.Instance.ActiveTheme.Colors.TableSettingsSelectedCategoriesColor;
            }
            this.BackColor = ThemeManager.Instance.ActiveTheme.Colors.PropertySetupScreen_BackColor;
            this.contentPanel.SetBackColor(ThemeManager.Instance.ActiveTheme.Colors.PanelSettingsScreenBackColor);
        }

        /// <summary>
        /// An empty selection is ignored. Otherwise a fresh scheme is built from the selected row's
        /// category, the content is rebuilt, and Update repaints at once.
        /// </summary>
        private void OnSelectedGroupChanged(object sender, EventArgs e)
        {
            if (this.groupTable.SelectedRows.Count > 0)
            {
                this.currentScheme = new SettingsScheme(((GroupRow)this.groupTable.SelectedRows[0]).Category);
                this.UpdateContent();
                this.Update();
            }
        }

        /// <summary>
        /// Order matters here. The size is set before ButtonLayout, so the buttons are placed
        /// against the final width. LoadProperties runs before SelectGroup, because group rows only
        /// exist after BuildGroups. BuildGroups already selects the first group, and a FooterText
        /// then selects that group key instead. ShowFooter hides both the category list and the
        /// bottom panel.
        /// </summary>
        private PropertiesForm(ButtonBarInfo parameter) : this()
        {
            if (!string.IsNullOrEmpty(parameter.HeaderText))
            {
                this.Text = parameter.HeaderText;
                this.hasCustomTitle = true;
            }
            this.Icon = TextResources.GetIcon("resources.main.settings.ico");
            this.SettingsSource = parameter.Source;
            this.owner = parameter.Owner;
            this.DefaultButtonsVisible = parameter.ShowHeader;
            this.labelSettings = parameter.LabelSettings;
            if (parameter.AdvancedButtons != null)
            {
                this.AddButtons(parameter.AdvancedButtons);
            }
            if (parameter.ShowFooter)
            {
                this.categoriesPanel.Visible = false;
                this.bottomPanel.Visible = false;
                if (parameter.PreferredSize.HasValue)
                {
                    base.Size = parameter.PreferredSize.Value;
                }
            }
            this.ButtonLayout = parameter.ButtonLayout;
            this.AllowCloseButton = !parameter.IsExpanded;
            this.LoadProperties(parameter.Properties);
            if (!string.IsNullOrEmpty(parameter.FooterText))
            {
                this.SelectGroup(parameter.FooterText);
            }
            this.ApplyLocalizedText();
        }

        /// <summary>
        /// Collapses all groups, then selects the first row whose group Category equals the key. A
        /// null key matches the first group row. With no match nothing is selected beyond the
        /// collapse. Row information is refreshed before the scan and again after the selection so
        /// row indexes stay current.
        /// </summary>
        private void SelectGroup(string groupKey)
        {
            this.groupTable.ClearGroupExpand();
            this.groupTable.UpdateInformationAboutRows();
            for (int i = 0; i < this.groupTable.Rows.Count; i++)
            {
                if (this.groupTable.Rows[i].Group != null)
                {
                    GroupRow groupRow = (GroupRow)this.groupTable.Rows[i].Group;
                    if (groupKey == null || groupKey == groupRow.Category)
                    {
                        this.groupTable.SelectGroup(this.groupTable.Rows[i]);
                        this.groupTable.UpdateInformationAboutRows();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An empty list returns with the table untouched. Fields are sorted in place, and those in
        /// the hidden group or without a name are skipped. A null group counts as "".
        /// </summary>
        private void BuildGroups()
        {
            if (this.properties.Count <= 0)
            {
                return;
            }
            this.groupTable.BeginUpdate();
            this.groupTable.SortColumnIndex = -1;
            this.groupTable.ArraySorted = true;
            this.properties.Sort(new PropertyComparer());
            GroupingStrategy groupingStrategy = AppContext.Instance.GetGroupingStrategy();
            // Both the outer and inner keys come from field.Group, so each group yields a single
            // row. That row is indented unless its group name is blank.
            Dictionary<string, Dictionary<string, bool>> dictionary = new Dictionary<string, Dictionary<string, bool>>();
            for (int i = 0; i < this.properties.Count; i++)
            {
                ConnectionField field = (ConnectionField)this.properties[i];
                if (!(field.Group == "property.hidden") && !string.IsNullOrEmpty(field.Name))
                {
                    string groupKey = field.Group;
                    if (groupKey == null)
                    {
                        groupKey = "";
                    }
                    if (!dictionary.ContainsKey(groupKey))
                    {
                        dictionary[groupKey] = new Dictionary<string, bool>();
                    }
                    Dictionary<string, bool> dictionary2 = dictionary[groupKey];
                    string key = field.Group;
                    if (key == null)
                    {
                        key = "";
                    }
                    if (!dictionary2.ContainsKey(key))
                    {
                        dictionary2.Add(key, true);
                    }
                }
            }
            // Rows are added while ArraySorted is on and SortColumnIndex is -1. Example: fields in
            // "property.General" and "property.Rss" give two rows, which are then sorted by the
            // hidden column 2. A single group is left in the order it was added.
            using (Dictionary<string, Dictionary<string, bool>>.Enumerator enumerator = dictionary.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, Dictionary<string, bool>> category = enumerator.Current;
                    foreach (KeyValuePair<string, bool> key2 in category.Value)
                    {
                        GroupRow rowKey = new GroupRow(key2.Key, category.Key, groupingStrategy);
                        GridRow row = this.groupTable.AddGroup(rowKey);
                        if (row != null)
                        {
                            row.IsIndent = (!string.IsNullOrEmpty(key2.Key) && key2.Key.Trim() != string.Empty);
                        }
                    }
                }
            }
            this.groupTable.ArraySorted = false;
            if (dictionary.Count > 1)
            {
                this.groupTable.SortColumnIndex = 2;
                this.groupTable.UpdateSortImages(null);
                this.groupTable.SortRows();
            }
            this.SelectGroup(null);
        }

        /// <summary>
        /// Only a modal form handles these keys. Enter moves focus to OK, then runs the OK handler.
        /// Escape sets DialogResult to Cancel, which closes a modal form. Returning true stops
        /// further key handling, and a modeless form passes every key on.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (base.Modal)
            {
                if (keyData == Keys.Return)
                {
                    this.okButton.Focus();
                    this.OnOkApplyClicked(this, EventArgs.Empty);
                    return true;
                }
                if (keyData == Keys.Escape)
                {
                    base.DialogResult = DialogResult.Cancel;
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// A click on the form itself moves focus to the bottom panel, taking it away from whatever
        /// editor held it.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            this.bottomPanel.Focus();
            base.OnMouseClick(e);
        }

        /// <summary>
        /// ShowOrActivate compares this source by reference to find a window that is already open
        /// for the same settings.
        /// </summary>
        public ISettingsGroup SettingsSource
        {
            get
            {
                return this.settingsSource;
            }
            set
            {
                this.settingsSource = value;
            }
        }

        /// <summary>
        /// A null list returns early and keeps the current fields. The fields are rebuilt from the
        /// list, with a set holding "instruments_defaults" passed along, and the groups are
        /// rebuilt. Fields that have dependents apply their dependencies, and if any of those calls
        /// returns true the properties are reloaded once. Errors are logged, not thrown.
        /// </summary>
        private void LoadProperties(ArrayList props)
        {
            try
            {
                if (props == null)
                {
                    return;
                }
                this.properties = PropertiesForm.GetPropertyValues(props, new HashSet<string>(new string[]
                {
                    "instruments_defaults"
                }));
                this.BuildGroups();
                bool flag = false;
                for (int i = 0; i < this.properties.Count; i++)
                {
                    ConnectionField field = (ConnectionField)this.properties[i];
                    if (field.DependentNames.Count > 0)
                    {
                        flag |= ConnectionField.ApplyDependencies(this.properties, field, null);
                    }
                }
                if (flag)
                {
                    this.ReloadProperties();
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        private const string RssSourcesKey = "rss_sources";

        /// <summary>
        /// Keeps a single program-settings window: if one is open it is brought forward and nothing
        /// else runs. When Kpc is enabled, two keys are put into the set passed to
        /// GetPropertyValues. An RSS field is added if the settings lack one, and a Hotkeys field
        /// is appended unless hidden or disabled.
        /// </summary>
        public static void ShowSettings()
        {
            if (PropertiesForm.instance != null)
            {
                PropertiesForm.instance.Activate();
                PropertiesForm.instance.BringToFront();
                return;
            }
            ISettingsGroup settingsGroup = App.Binding.ProgramSettingsGroup.Main;
            if (Utils.IsKpcEnabled)
            {
                settingsGroup = ProgramSettingsGroup.Main;
            }
            HashSet<string> hashSet = new HashSet<string>();
            if (Utils.IsKpcEnabled)
            {
                hashSet.Add("rss_sources");
            }
            if (Utils.IsKpcEnabled)
            {
                hashSet.Add("ribbon.enviroment.showInfoToolbar");
            }
            if (ChartStyles.PropertyItem.Find(settingsGroup.Properties, RssSourcesKey) == null)
            {
                // The RSS sources are kept with the program's settings (the serialized feed list the RSS page
                // edits); settings saved without them start from the sources in use.
                settingsGroup.Properties.Add(new ConnectionField(RssSourcesKey, Serialization.SettingsSerializer.Serialize(RssManagement.RssSourceList.Current.igcB()), 3, "property.Rss"));
            }
            ArrayList arrayList = new ArrayList();
            arrayList = PropertiesForm.GetPropertyValues(settingsGroup.Properties, hashSet);
            if (!TextResources.IsHidden("property.Hotkeys") && !FeatureToggles.IsHotkeysDisabled())
            {
                arrayList.Add(new ConnectionField("Hotkeys", HotkeyTable.Instance(), 29, "property.Hotkeys"));
            }
            // The SMTP password field is shown with the value from the connections provider, not
            // the stored value.
            ChartStyles.PropertyItem field = ConnectionField.Find(arrayList, "property.encrypted-smtpassword"); // (Find gives the base item)
            if (field != null)
            {
                field.Value = UiConnectionsProvider.Instance().GetSmtpPassword();
            }
            // A reset button is offered only when a brand default program ini path exists. Tag 0
            // means reset everything and Tag 1 means reset the current group; OnResetClicked reads
            // these tags.
            List<AdvancedButton> buttons = null;
            if (!string.IsNullOrEmpty(AppPaths.BrandDefProgramIniPath))
            {
                AdvancedButton advancedButton = new AdvancedButton();
                advancedButton.ShowSubItems = true;
                advancedButton.AutoExpandOnClick = false;
                advancedButton.Click += PropertiesForm.OnResetClicked;
                advancedButton.Text = global::Charting.Localization2.Translate("screen.properties.butResetAll");
                advancedButton.Tag = 0;
                advancedButton.Size = new Size(100, 25);
                advancedButton.Style = AdvancedButtonStyle.Standard;
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
                toolStripMenuItem.Text = global::Charting.Localization2.Translate("screen.properties.butResetAll");
                toolStripMenuItem.Tag = 0;
                toolStripMenuItem.Click += PropertiesForm.OnResetClicked;
                advancedButton.DropDownItems.Add(toolStripMenuItem);
                ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem();
                toolStripMenuItem2.Text = global::Charting.Localization2.Translate("screen.properties.butResetCurrent");
                toolStripMenuItem2.Click += PropertiesForm.OnResetClicked;
                toolStripMenuItem2.Tag = 1;
                advancedButton.DropDownItems.Add(toolStripMenuItem2);
                buttons = new List<AdvancedButton>(new AdvancedButton[]
                {
                    advancedButton
                });
            }
            // The window reopens on lastGroupKey. On close the selected scheme name is stored back
            // and the static instance is cleared, so the next call opens a new window.
            PropertiesForm.instance = PropertiesForm.ShowOrActivate(new ButtonBarInfo(arrayList, settingsGroup, FormMode.OkCancel)
            {
                FooterText = PropertiesForm.lastGroupKey,
                AdvancedButtons = buttons
            }, null);
            PropertiesForm.instance.FormClosed += delegate (object sender, FormClosedEventArgs e)
            {
                PropertiesForm.lastGroupKey = PropertiesForm.instance.SelectedSchemeName;
                PropertiesForm.instance = null;
            };
        }

        /// <summary>
        /// Works on the open program-settings window. The scope comes from the sender's int Tag: a
        /// Control's Tag is read first, then a menu item's Tag, and it defaults to 0, reset all.
        /// After a Yes confirmation, the defaults are parsed from the first "properties" element of
        /// the brand ini file. With 0, every field not hidden is kept; otherwise only fields whose
        /// group equals the current category are kept.
        /// </summary>
        private static void OnResetClicked(object sender, EventArgs e)
        {
            try
            {
                PropertiesForm form = PropertiesForm.instance;
                if (form == null)
                {
                    return;
                }
                int num = 0;
                if (sender is Control && ((Control)sender).Tag is int)
                {
                    num = (int)((Control)sender).Tag;
                }
                else
                {
                    ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
                    if (toolStripMenuItem != null && toolStripMenuItem.Tag is int)
                    {
                        num = (int)toolStripMenuItem.Tag;
                    }
                }
                DialogResult dialogResult = OrderEntry2.AdvancedMessageBox.ShowWithFocus((num == 0) ? global::Charting.Localization2.Translate("screen.properties.resetAll_Confirm") : global::Charting.Localization2.Translate("screen.properties.resetCurrent_Confirm"), form.Text, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question, true, form, null, true, "", OrderEntry2.MessageBoxOptions.None);
                if (dialogResult == DialogResult.Cancel || dialogResult == DialogResult.No)
                {
                    return;
                }
                string text = AppPaths.BrandDefProgramIniPath;
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                ArrayList arrayList = PropertiesParser.Parse(global::Charting.SettingsXmlStore.LoadDocument(text).GetElementsByTagName("properties")[0]);
                ArrayList arrayList2 = new ArrayList();
                if (num == 0)
                {
                    for (int i = 0; i < arrayList.Count; i++)
                    {
                        ConnectionField field = arrayList[i] as ConnectionField;
                        if (field != null && field.Group != "property.hidden" && !TextResources.IsHidden(field.Name))
                        {
                            arrayList2.Add(field);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < arrayList.Count; i++)
                    {
                        ConnectionField field = arrayList[i] as ConnectionField;
                        if (field != null && field.Group != "property.hidden")
                        {
                            if (field.Group == form.currentScheme.Category || field.Group == form.currentScheme.Category)
                            {
                                if (!TextResources.IsHidden(field.Name))
                                {
                                    arrayList2.Add(field);
                                }
                            }
                        }
                    }
                }

                // A stored password starting with "#enc#" has that prefix cut off, and the rest
                // goes to DecryptString. For example, "#enc#abc" passes "abc".
                var passwordField = ConnectionField.Find(arrayList2, "property.encrypted-smtpassword");
                if ((passwordField != null) && (passwordField.Value != null) && (passwordField.Value.ToString().StartsWith("#enc#")))
                {
                    var valueToDecrypt = (passwordField.Value.ToString().Substring("#enc#".Length));
                    passwordField.Value = com.TalnoNor.Trading.util.Utils.DecryptString(valueToDecrypt);
                }

                // The defaults are merged into the form. Hotkeys reset too when resetting all or
                // when the Hotkeys page is current, and the settings source receives the same
                // default list through callBack.
                form.MergeValues(arrayList2);
                if (form.hotkeysPanel != null)
                {
                    if (num == 0 || form.currentScheme.Category == "property.Hotkeys")
                    {
                        form.hotkeysPanel.OnResetClicked(null, EventArgs.Empty);
                    }
                }
                
                if (form.settingsSource != null)
                {
                    form.settingsSource.callBack(arrayList2);
                }
            }
            catch (Exception e2)
            {
                Utils.LogException(e2);
            }
        }

        /// <summary>
        /// Places buttons left to right from x = 15, y = 17 with no gap. For example, widths 100
        /// and 80 put them at x = 15 and x = 115.
        /// </summary>
        private void AddButtons(List<AdvancedButton> buttons)
        {
            if (buttons == null)
            {
                return;
            }
            int num = 15;
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].Location = new Point(num, 17);
                this.buttonsPanel.Controls.Add(buttons[i]);
                num += buttons[i].Width;
            }
        }

        /// <summary>
        /// Returns null for a missing or unset parameter. An open form whose source is the same
        /// object is activated and returned instead of opening a second one. Otherwise a new
        /// modeless form is shown, owned by the handle when one is given.
        /// </summary>
        public static PropertiesForm ShowOrActivate(ButtonBarInfo parameter, IWin32Window handle = null)
        {
            if (parameter == null || parameter.IsUnset)
            {
                return null;
            }
            Form form = null;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i] is PropertiesForm && ((PropertiesForm)Application.OpenForms[i]).SettingsSource == parameter.Source)
                {
                    form = Application.OpenForms[i];
                    break;
                }
            }
            if (form != null)
            {
                form.Activate();
                form.BringToFront();
                return (PropertiesForm)form;
            }
            var result = new PropertiesForm(parameter);

            if (handle != null)
            {
                result.Show(handle);
            }
            else
            {
                result.Show();
            }

            return result;
        }

        /// <summary>
        /// Opens a topmost modal form that is disposed when it closes. It returns true only when
        /// the dialog ends with OK.
        /// </summary>
        public static bool ShowModal(ButtonBarInfo parameter)
        {
            if (parameter == null || parameter.IsUnset)
            {
                return false;
            }
            using (PropertiesForm form = new PropertiesForm(parameter)
            {
                TopMost = true
            })
            {
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>
        /// Shows a modal form at a fixed screen point that cannot be moved and has no taskbar
        /// entry. The form is disposed after it closes. Reading Handle creates the content panel's
        /// window handle before the dialog is shown.
        /// </summary>
        public static bool ShowAtLocation(ButtonBarInfo parameter, Form parentFont, Point screenLocation, bool showWarningOnClose)
        {
            if (parameter == null || parameter.IsUnset)
            {
                return false;
            }
            using (PropertiesForm form = new PropertiesForm(parameter))
            {
            form.StartPosition = FormStartPosition.Manual;
            form.Location = screenLocation;
            form.ShowInTaskbar = false;
            form.AllowMove = false;
            form.showWarningOnClose = showWarningOnClose;

            if (!form.contentPanel.IsHandleCreated)
            {
                var handle = form.contentPanel.Handle;
            }

            if (form.ShowDialog(parentFont) == DialogResult.OK)
            {
                return true;
            }
            return false;
            }
        }

        /// <summary>
        /// Right-aligns the label 8 pixels inside the rectangle and 3 pixels below its top.
        /// Example: a rectangle at x = 10 with width 300 has Right 310, so a 16-pixel label goes to
        /// x = 286.
        /// </summary>
        private static Control CreateInfoLabel(Rectangle controlRect, string infoText)
        {
            InfoLabel label = new InfoLabel(infoText);
            label.Location = new Point(controlRect.Right - label.Width - 8, controlRect.Location.Y + 3);
            return label;
        }

        /// <summary>
        /// Senders that are not AdvancedButton are ignored. The previous button is unchecked so
        /// only one stays checked, and the scheme is taken from the button's Tag. Scrolling errors
        /// are swallowed so the page still shows.
        /// </summary>
        private void OnCategoryButtonClicked(object sender, EventArgs e)
        {
            if (!(sender is AdvancedButton))
            {
                return;
            }
            AdvancedButton categoryButton = (AdvancedButton)sender;
            if (this.selectedCategoryButton != null)
            {
                this.selectedCategoryButton.Checked = false;
            }
            categoryButton.Checked = true;
            this.selectedCategoryButton = categoryButton;
            this.currentScheme = (SettingsScheme)categoryButton.Tag;
            this.UpdateContent();
            try
            {
                this.contentPanel.ScrollToTop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each form field, the first entry in the array with the same Name, TypeCode and Group
        /// gives the field its value. Fields of type code 202 never match, and fields with no match
        /// keep their value. The content is then rebuilt, and every row tagged with a
        /// BindingRelation is raised so dependent rows follow the new values. HasChanges is
        /// cleared, so the merged values count as unchanged. Errors are logged with their message.
        /// </summary>
        public void MergeValues(ArrayList array)
        {
            try
            {
                for (int i = 0; i < this.properties.Count; i++)
                {
                    ConnectionField field = (ConnectionField)this.properties[i];
                    for (int j = 0; j < array.Count; j++)
                    {
                        ConnectionField field2 = array[j] as ConnectionField;
                        if (field2 != null && field.Name == field2.Name && field.TypeCode == field2.TypeCode && field.Group == field2.Group && field.TypeCode != 202)
                        {
                            field.Value = field2.Value;
                            break;
                        }
                    }
                }
                this.UpdateContent();
                for (int k = 0; k < this.contentPanel.GetRows().Count; k++)
                {
                    if (this.contentPanel.GetRows()[k].Tag is BindingRelation)
                    {
                        RaiseRelation((BindingRelation)this.contentPanel.GetRows()[k].Tag);
                    }
                }
                this.HasChanges = false;
            }
            catch (Exception e)
            {
                Utils.LogException("Error during reinit PropertySetupScreen: " + e.Message, new object[0]);
            }
        }
    }
}
