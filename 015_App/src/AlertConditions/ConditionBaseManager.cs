/*
 * Edits an alert's condition groups in a grid. LoadAlert stores the alert and adds one
 * ConditionRow per condition. The rows are grouped on hidden column 6, and FormatGroupCaption
 * labels each group "IF" or "OR". The add button's And and Or items add a condition to an existing
 * or new group. Grid edits write back into the condition, and the remove button deletes it.
 * ValueOptions, ExtendedFlags and ComparisonRules supply combo items, operator lists and value
 * editors, and setting any of them reconfigures the existing rows. The menu and grid handlers use
 * the stored alert, so LoadAlert must run with an alert before they fire.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using System.Collections;
using QuickTables;

namespace AlertConditions {
    public partial class ConditionBaseManager : UserControl, ILocalizable, Localization.IThemeChangedListener {
        /// <summary>
        /// Setting this stores the localization key and shows its translation on the check box. The
        /// check box becomes visible and the conditions label is hidden, so the check box takes the
        /// label's place. Localize re-translates the stored key later.
        /// </summary>
        public string CheckAllText {
            get {
                return conditionsTitle;
            }
            set {
                this.conditionsTitle = value;
                ((Control)this.checkAllBox).Text = Localization.Localizer.GetString(this.conditionsTitle);
                ((Control)this.checkAllBox).Visible = true;
                ((Control)this.conditionsLabel).Visible = false;
            }
        }

        /// <summary>
        /// Stores the key for the conditions label. When no key has been set, Localize falls back
        /// to a default key instead.
        /// </summary>
        public string ConditionsText {
            get {
                return conditionsLabelText;
            }
            set {
                this.conditionsLabelText = value;
                ((Control)this.conditionsLabel).Text = Localization.Localizer.GetString(this.conditionsLabelText);
            }
        }

        /// <summary>
        /// Stores the tooltip key. When it is empty, Localize uses a default tooltip key.
        /// </summary>
        public string AddButtonTooltip {
            get {
                return addTooltipText;
            }
            set {
                this.addTooltipText = value;
                addButton.Tooltip = Localization.Localizer.GetString(this.addTooltipText);
            }
        }

        /// <summary>
        /// Stores the caption key. Localize reapplies the caption only when the key is non-empty.
        /// </summary>
        public string GridCaption {
            get {
                return gridCaptionText;
            }
            set {
                this.gridCaptionText = value;
                this.conditionTable.Caption = Localization.Localizer.GetString(this.gridCaptionText);
            }
        }

        /// <summary>
        /// Each option becomes a combo item whose value is its position in the full list, not in
        /// the visible list. Hidden options are skipped but still keep their positions. For
        /// example, ["A","B","C"] with "B" hidden yields A→0 and C→2. Column 2 edits store that
        /// value as the condition's ColumnIndex. A null list clears the combo items.
        /// </summary>
        public List<string> ValueOptions {
            get {
                return valueOptionList;
            }
            set {
                this.valueOptionList = value;
                if (value == null) {
                    valueComboItems = null;
                }
                else {
                    this.valueComboItems = new List<object>();
                    for (int i = 0; i < this.valueOptionList.Count; i++) {
                        if (!Localization.Localizer.IsHidden(this.valueOptionList[i])) {
                            this.valueComboItems.Add(new ComboItem(this.valueOptionList[i], i));
                        }
                    }
                }
                // Only rows that carry an item get their column 2 cell rebuilt with the new items.
                for (int j = 0; j < this.conditionTable.Rows.Count; j++) {
                    if (this.conditionTable.Rows[j].Item != null) {
                        this.SetupRowCells(this.conditionTable.Rows[j], 2);
                    }
                }
            }
        }

        /// <summary>
        /// Indexed by a condition's ColumnIndex. A true entry gives that condition the extended
        /// operator list in column 3. Rebuilding column 3 may also reset the operator, as described
        /// in SetupRowCells.
        /// </summary>
        public List<bool> ExtendedFlags {
            get {
                return extendedFlagList;
            }
            set {
                this.extendedFlagList = value;
                for (int i = 0; i < this.conditionTable.Rows.Count; i++) {
                    if (this.conditionTable.Rows[i].Item != null) {
                        this.SetupRowCells(this.conditionTable.Rows[i], 3);
                    }
                }
            }
        }

        /// <summary>
        /// Keys are ColumnIndex values. Each value is either a QuickTableComparingType, where Date
        /// changes the value editor, or a nested Hashtable whose keys become a dropdown list in
        /// column 4.
        /// </summary>
        public Hashtable ComparisonRules {
            get {
                return comparisonRuleTable;
            }
            set {
                this.comparisonRuleTable = value;
                for (int i = 0; i < this.conditionTable.Rows.Count; i++) {
                    if (this.conditionTable.Rows[i].Item != null) {
                        this.SetupRowCells(this.conditionTable.Rows[i], 4);
                    }
                }
            }
        }

        /// <summary>
        /// Re-raised from the grid's own selection event, with this control as the sender.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised after every grid edit, every button click, a MatchAll change, and a successful
        /// add.
        /// </summary>
        public event Localization.ActionCallback ConditionsChanged;

        /// <summary>
        /// The And and Or menu texts set here are placeholders until Localize replaces them at the
        /// end of the constructor.
        /// </summary>
        public ConditionBaseManager() {
            InitializeComponent();
            quickFiltersPanel.Visible = false;
            addButton.ShowSubItems = true;
            addButton.AutoExpandOnClick = true;
            andMenuItem = new ToolStripMenuItem();
            andMenuItem.Text = "And";
            andMenuItem.Click += OnAndMenuClick;
            addButton.DropDownItems.Add(andMenuItem);
            orMenuItem = new ToolStripMenuItem();
            orMenuItem.Text = "Or";
            orMenuItem.Click += OnOrMenuClick;
            addButton.DropDownItems.Add(orMenuItem);
            conditionTable = new QuickTable2();
            // Every row the table creates follows the ConditionRow template, so handlers cast grid
            // items to ConditionRow.
            conditionTable.SetItemTemplate(new ConditionRow(), null);
            conditionTable.AllowSorting = false;
            conditionTable.AllowColumnReorder = false;
            conditionTable.HeaderVisible = false;
            conditionTable.Grouping = true;
            conditionTable.FullRowSelect = true;
            // Columns 0 and 6 are hidden. Column 6 still drives sorting and, after LoadAlert,
            // grouping.
            conditionTable.tableColumns[0].Visible = false;
            conditionTable.tableColumns[6].Visible = false;
            conditionTable.AutoSizeRows = true;
            conditionTable.GroupFormatting += FormatGroupCaption;
            conditionTable.RowSelectionMode = QuickTables.SelectionMode.MultiRow;
            conditionTable.SortedColumnIndex = 6;
            conditionTable.SelectionChanged += OnTableSelectionChanged;
            conditionTable.AfterButton += OnAfterButton;
            conditionTable.AfterEdit += OnAfterEdit;
            // The top 25 pixels stay clear for the 21-pixel add button row. Anchoring on all sides
            // lets the grid resize with the panel.
            conditionTable.Bounds = new Rectangle(0, 25, 433, 271);
            conditionTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            filtersPanel.Controls.Add(conditionTable);
            extendedOperatorItems = new List<object>();
            // The extended operator set offers equality and ordering but no Contains.
            // SetupRowCells uses it for columns flagged in ExtendedFlags.
            extendedOperatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Equal, false), Calendar.ComparisonOperator.Equal));
            extendedOperatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.NotEqual, false), Calendar.ComparisonOperator.NotEqual));
            extendedOperatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Greater, false), Calendar.ComparisonOperator.Greater));
            extendedOperatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.GreaterOrEqual, false), Calendar.ComparisonOperator.GreaterOrEqual));
            extendedOperatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Less, false), Calendar.ComparisonOperator.Less));
            extendedOperatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.LessOrEqual, false), Calendar.ComparisonOperator.LessOrEqual));
            operatorItems = new List<object>();
            // The default operator set offers equality and Contains/NotContains but no ordering.
            operatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Equal, false), Calendar.ComparisonOperator.Equal));
            operatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.NotEqual, false), Calendar.ComparisonOperator.NotEqual));
            operatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Contains, false), Calendar.ComparisonOperator.Contains));
            operatorItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.NotContains, false), Calendar.ComparisonOperator.NotContains));
            booleanItems = new List<object>();
            booleanItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Equal, true), Calendar.ComparisonOperator.Equal));
            booleanItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Greater, true), Calendar.ComparisonOperator.Greater));
            booleanItems.Add(new ComboItem(Calendar.Condition.GetOperatorName(Calendar.ComparisonOperator.Less, true), Calendar.ComparisonOperator.Less));
            // Localize and ThemeChanged are called last, after every control they touch exists.
            Localize();
            this.ThemeChanged();
        }

        /// <summary>
        /// Reapplies palette colors and reloads icons. Remove-button images on existing rows are
        /// reloaded too, because SetupRowCells sets them only when a row is configured.
        /// </summary>
        public void ThemeChanged() {
            this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            this.quickFiltersPanel.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            this.conditionTable.ThemeChanged();
            addButton.Image = (Image)AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            // Rows without an item get no button images.
            foreach (TreeRow row in this.conditionTable.Rows) {
                if (row.Item != null) {
                    row.Cells[5].Format.ButtonImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    row.Cells[5].Format.ButtonHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                }
            }
        }

        /// <summary>
        /// Translates the fixed captions and every stored key again, so a language switch updates
        /// the whole control.
        /// </summary>
        public void Localize() {
            quickGroupPanel1.SetCaption(Localization.Localizer.GetString("propertyScreen.alerts.QuickFilters"));
            if (!string.IsNullOrEmpty(this.gridCaptionText)) {
                this.conditionTable.Caption = Localization.Localizer.GetString(this.gridCaptionText);
            }
            if (!string.IsNullOrEmpty(this.conditionsTitle)) {
                ((Control)this.checkAllBox).Text = Localization.Localizer.GetString(this.conditionsTitle);
            }
            if (!string.IsNullOrEmpty(this.addTooltipText)) {
                this.addButton.Tooltip = Localization.Localizer.GetString(this.addTooltipText);
            }
            else {
                this.addButton.Tooltip = Localization.Localizer.GetString("propertyScreen.alerts.AddConditions.tooltip");
            }
            if (!string.IsNullOrEmpty(this.conditionsLabelText)) {
                ((Control)this.conditionsLabel).Text = Localization.Localizer.GetString(this.conditionsLabelText);
            }
            else {
                ((Control)this.conditionsLabel).Text = Localization.Localizer.GetString("propertyScreen.alerts.Conditions");
            }
            this.andMenuItem.Text = Localization.Localizer.GetString("propertyScreen.alerts.menuAnd");
            this.orMenuItem.Text = Localization.Localizer.GetString("propertyScreen.alerts.menuOr");
        }

        /// <summary>
        /// The group value arrives as text and is parsed as an integer. int.Parse throws on
        /// non-numeric text. The caption is "IF" only when the group returned for that index is, by
        /// reference, the first entry of ConditionGroups. For example, with groups [g0, g1], g0
        /// shows "IF" and g1 shows "OR". A null group also shows "OR".
        /// </summary>
        private string FormatGroupCaption(string groupValue) {
            int index = int.Parse(groupValue);
            Calendar.ConditionGroup group = this.alert.GetConditionGroup(index);
            if (group != null && alert.ConditionGroups.Count > 0 && ReferenceEquals(alert.ConditionGroups[0], group)) {
                return "IF";
            }
            return "OR";
        }

        /// <summary>
        /// The index parameter is the edited column. Column 4 holds the value text, column 2 the
        /// chosen option index, and column 3 the operator. Null values are ignored for columns 2
        /// and 3, while column 4 treats null as empty text.
        /// </summary>
        private void OnAfterEdit(object sender, GridItem item, int index, object value, int comboIndex) {
            if (index == 4) {
                ConditionRow obj = (ConditionRow)item;
                obj.Condition.GetValue().Text = ((value == null) ? string.Empty : value.ToString());
                // Parse runs right after the text is set, so the condition's parsed value follows
                // the edit.
                obj.Condition.GetValue().Parse();
                obj.Row.RefreshAllCells(obj);
                this.conditionTable.RefreshView();
            }
            if (index == 2 && value != null) {
                ConditionRow obj2 = (ConditionRow)item;
                ((Alerts.ColumnCondition)(object)obj2.Condition).ColumnIndex = (int)value;
                obj2.Row.RefreshAllCells(obj2);
                this.conditionTable.RefreshView();
                // Columns 3 and 4 are rebuilt after ColumnIndex changes, because the operator list
                // and the value editor both depend on the column. Rebuilding column 3 can reset an
                // operator that the new column does not allow.
                this.SetupRowCells(obj2.Row, 3);
                this.SetupRowCells(obj2.Row, 4);
            }
            if (index == 3 && value != null) {
                ConditionRow obj3 = (ConditionRow)item;
                obj3.Condition.Operator = (Calendar.ComparisonOperator)value;
                obj3.Row.RefreshAllCells(obj3);
                this.conditionTable.RefreshView();
            }
            // This runs for edits in any column, even ones not handled above.
            this.RaiseConditionsChanged();
        }

        /// <summary>
        /// Column 5 is the remove button. The condition leaves its group. A group left empty is
        /// also removed from the alert, so no empty "OR" branch remains. The row leaves the grid
        /// last. The change event fires for a button in any column.
        /// </summary>
        private void OnAfterButton(GridItem item, int index) {
            if (index == 5) {
                ConditionRow obj = (ConditionRow)item;
                Calendar.ConditionGroup group = obj.Group;
                group.Conditions.Remove(obj.Condition);
                if (group.Conditions.Count == 0) {
                    this.alert.ConditionGroups.Remove(group);
                }
                this.conditionTable.RemoveItem(item.ItemId);
            }
            this.RaiseConditionsChanged();
        }

        private void OnTableSelectionChanged(object sender, EventArgs e) {
            if (this.SelectionChanged != null) {
                this.SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// Adds a new group to the end of the alert. After the first group, it appears as a new
        /// "OR" branch.
        /// </summary>
        private void OnOrMenuClick(object sender, EventArgs e) {
            Calendar.ConditionGroup group = new Calendar.ConditionGroup();
            this.alert.ConditionGroups.Add(group);
            this.AddCondition(group);
        }

        /// <summary>
        /// Chooses the target group in order: the group of the first selected row, then the last
        /// existing group, then a new group added to the alert.
        /// </summary>
        private void OnAndMenuClick(object sender, EventArgs e) {
            Calendar.ConditionGroup group = null;
            if (this.conditionTable.SelectedItems.Count > 0) {
                group = ((ConditionRow)this.conditionTable.SelectedItems[0]).Group;
            }
            if (group == null && this.alert.ConditionGroups.Count > 0) {
                group = this.alert.ConditionGroups[this.alert.ConditionGroups.Count - 1];
            }
            if (group == null) {
                group = new Calendar.ConditionGroup();
                this.alert.ConditionGroups.Add(group);
            }
            this.AddCondition(group);
        }

        /// <summary>
        /// The clicked item's Tag must hold an int that identifies the action to create. A null
        /// action adds nothing. The ActionRow goes into the same grid as the conditions.
        /// </summary>
        private void AddActionFromMenu(object sender, EventArgs e) {
            if (this.alert == null) {
                return;
            }
            Calendar.ActionBase action = Alerts.AlertAction2.CreateAction((int)((ToolStripMenuItem)sender).Tag, this.alert);
            if (action != null) {
                this.alert.Actions.Add(action);
                ActionRow row = new ActionRow(action, AppContext2.AppContext.CurrentUser().GetSessionSettings());
                TreeRow row2 = this.conditionTable.AddItem(row);
                if (row2 != null) {
                    this.SetupRowCells(row2, -1);
                    this.conditionTable.ClearSelection();
                    this.conditionTable.SelectRow(row2);
                    this.conditionTable.ScrollToSelection();
                }
            }
        }

        /// <summary>
        /// Copies the check box state straight into the alert's MatchAll.
        /// </summary>
        private void OnCheckAllChanged(object sender, EventArgs e) {
            this.alert.MatchAll = ((CheckBox)this.checkAllBox).Checked;
            this.RaiseConditionsChanged();
        }

        /// <summary>
        /// The condition is added to its group before its row is created. If the grid returns no
        /// row, nothing further happens and the event is not raised. Otherwise all cells are
        /// configured, the new row alone is selected, and editing starts on it.
        /// </summary>
        private void AddCondition(Calendar.ConditionGroup group) {
            Calendar.Condition condition = this.alert.CreateConditionInstance();
            group.Conditions.Add(condition);
            ConditionRow row = new ConditionRow(condition, AppContext2.AppContext.CurrentUser().GetSessionSettings(), group);
            TreeRow row2 = this.conditionTable.AddItem(row);
            if (row2 != null) {
                this.SetupRowCells(row2, -1);
                this.conditionTable.ClearSelection();
                this.conditionTable.SelectRow(row2);
                this.conditionTable.ScrollToSelection();
                this.conditionTable.BeginEdit(null);
                this.RaiseConditionsChanged();
            }
        }

        /// <summary>
        /// IsLoading is on and grouping is off while rows are added. Grouping on column 6 and the
        /// sort are then applied once at the end. A null alert or a FilterAlert leaves the grid
        /// empty.
        /// </summary>
        public void LoadAlert(Calendar.Alert alert, Panels.ApplicationPanel panel) {
            this.alert = alert;
            this.panel = panel;
            this.conditionTable.IsLoading = true;
            this.conditionTable.Clear();
            this.conditionTable.GroupColumnIndex = -1;
            AppContext2.SessionSettings session = AppContext2.AppContext.CurrentUser().GetSessionSettings();
            // The check box handler is detached while the box is set from the alert. Loading
            // therefore neither writes MatchAll back nor raises ConditionsChanged.
            if (alert != null && !(alert is Alerts.FilterAlert)) {
                ((CheckBox)this.checkAllBox).CheckedChanged -= this.OnCheckAllChanged;
                ((CheckBox)this.checkAllBox).Checked = alert.MatchAll;
                ((CheckBox)this.checkAllBox).CheckedChanged += this.OnCheckAllChanged;
                for (int i = 0; i < alert.ConditionGroups.Count; i++) {
                    Calendar.ConditionGroup group = alert.ConditionGroups[i];
                    for (int j = 0; j < group.Conditions.Count; j++) {
                        ConditionRow row = new ConditionRow(group.Conditions[j], session, group);
                        TreeRow row2 = this.conditionTable.AddItem(row);
                        if (row2 != null) {
                            this.SetupRowCells(row2, -1);
                        }
                    }
                }
                // Selects the first row, when there is one, so the selection starts on a
                // condition.
                if (this.conditionTable.Rows.Count > 0) {
                    this.conditionTable.SelectRow(this.conditionTable.Rows[0]);
                }
            }
            this.conditionTable.IsLoading = false;
            this.conditionTable.GroupColumnIndex = 6;
            this.conditionTable.ApplySort(null);
            this.conditionTable.UpdateLayout();
            this.quickFiltersPanel.Visible = false;
            // Removes the labels built by an earlier load. The loop runs backwards so that
            // removing an entry does not shift indices not yet visited. Only AdvancedLabel
            // controls are removed, so the group panels stay.
            for (int k = this.quickFiltersPanel.Controls.Count - 1; k >= 0; k--) {
                Control oldLabel = this.quickFiltersPanel.Controls[k];
                if (oldLabel is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel) {
                    this.quickFiltersPanel.Controls.Remove(oldLabel);
                    oldLabel.Dispose();
                }
            }
            // Only the first system filter group is shown. Each condition gets a title label at x
            // 0 and a description label at x 210, on rows 31 pixels apart starting at y 28. For
            // example, two conditions sit at y 28 and 59, and val ends at 90 plus 20, giving a
            // height of 110.
            if (alert is Alerts.ConditionalAlert && alert.SystemFilterGroups.Count > 0) {
                try {
                    this.quickFiltersPanel.Visible = true;
                    int val = 28;
                    List<Calendar.ConditionGroup> list = ((Alerts.ConditionalAlert)alert).SystemFilterGroups;
                    for (int i = 0; i < list[0].Conditions.Count; i++) {
                        com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel uk = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
                        uk.Text = Localization.Localizer.GetString(list[0].Conditions[i].Title);
                        uk.Location = new Point(0, val);
                        uk.Size = new Size(200, 21);
                        uk.Name = "name" + i.ToString();
                        this.quickFiltersPanel.Controls.Add(uk);
                        com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel uk2 = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
                        uk2.DrawThemedBorder = true;
                        string text = "<unknown>";
                        // Finds the option whose index equals the condition's ColumnIndex. Hidden
                        // options are not in the combo items, so their columns show "<unknown>".
                        foreach (object obj in this.valueComboItems) {
                            ComboItem tn = obj as ComboItem;
                            if (tn != null && tn.value != null && (int)tn.value == ((Alerts.ColumnCondition)(object)(list[0].Conditions[i])).ColumnIndex) {
                                text = tn.Text;
                                break;
                            }
                        }
                        string text2 = Calendar.Condition.GetOperatorName(list[0].Conditions[i].Operator, false);
                        string text3 = ((object)list[0].Conditions[i].GetValue()).ToString();
                        uk2.Text = text + " " + text2 + " " + text3;
                        uk2.Location = new Point(210, val);
                        uk2.Size = new Size(200, 21);
                        uk2.Name = "value" + i.ToString();
                        this.quickFiltersPanel.Controls.Add(uk2);
                        val += 31;
                    }
                    val += 20;
                    this.quickFiltersPanel.Height = val;
                }
                catch (Exception ex) {
                    com.TalnoNor.Trading.util.Utils.LogException(ex, "Warning: wrong system filter conditions.");
                    this.quickFiltersPanel.Visible = false;
                }
            }
        }

        /// <summary>
        /// The index names the one column whose cell is rebuilt, and -1 rebuilds them all. Each
        /// rebuilt cell gets a fresh CellFormat and becomes editable, which drops any earlier
        /// format settings on it.
        /// </summary>
        private void SetupRowCells(TreeRow row, int index) {
            if (index == 5 || index == -1) {
                row.Cells[5].Format = new CellFormat();
                row.Cells[5].Format.EditorType = 174;
                row.Cells[5].ReadOnly = false;
                row.Cells[5].Format.ButtonImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                row.Cells[5].Format.ButtonHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            }
            if (index == 4 || index == -1) {
                row.Cells[4].Format = new CellFormat();
                row.Cells[4].Format.EditorType = 3;
                row.Cells[4].ReadOnly = false;
                // With no rules, or no rule for this ColumnIndex, the default value editor set
                // above stays.
                if (this.comparisonRuleTable != null) {
                    // This cast requires the row's item to be a ConditionRow holding a
                    // ColumnCondition.
                    Alerts.ColumnCondition dq = (Alerts.ColumnCondition)(object)((ConditionRow)row.Item).Condition;
                    if (this.comparisonRuleTable.ContainsKey(dq.ColumnIndex)) {
                        if (this.comparisonRuleTable[dq.ColumnIndex] is com.TalnoNor.Trading.util.QuickTableComparingType) {
                            // A comparing type other than Date keeps the default editor.
                            if ((com.TalnoNor.Trading.util.QuickTableComparingType)this.comparisonRuleTable[dq.ColumnIndex] == com.TalnoNor.Trading.util.QuickTableComparingType.Date) {
                                row.Cells[4].Format.EditorType = 5;
                            }
                        }
                        else {
                            List<string> list = new List<string>();
                            IEnumerator enumerator = ((Hashtable)this.comparisonRuleTable[dq.ColumnIndex]).Keys.GetEnumerator();
                            while (enumerator.MoveNext()) {
                                list.Add(enumerator.Current.ToString());
                            }
                            // Sorting makes the dropdown order independent of the hashtable's key
                            // order.
                            list.Sort();
                            row.Cells[4].Format.ValueList = list;
                        }
                    }
                }
            }
            if (index == 2 || index == -1) {
                row.Cells[2].Format = new CellFormat();
                row.Cells[2].Format.EditorType = 27;
                row.Cells[2].ReadOnly = false;
                row.Cells[2].Format.ComboItems = this.valueComboItems;
                // The cell is refreshed right after its combo items change, so the displayed text
                // matches the new items.
                row.RefreshAllCells(row.Item);
                this.conditionTable.RefreshView();
            }
            if (index == 3 || index == -1) {
                row.Cells[3].Format = new CellFormat();
                row.Cells[3].Format.EditorType = 27;
                row.Cells[3].ReadOnly = false;
                List<object> list2 = this.operatorItems;
                bool flag = false;
                Alerts.ColumnCondition dq2 = ((ConditionRow)row.Item).Condition as Alerts.ColumnCondition;
                if (dq2 != null) {
                    // A negative ColumnIndex, an index past the end of the flags, or a null flag
                    // list falls back to the default operators.
                    if (this.extendedFlagList != null && dq2.ColumnIndex >= 0 && dq2.ColumnIndex < this.extendedFlagList.Count && this.extendedFlagList[dq2.ColumnIndex]) {
                        list2 = this.extendedOperatorItems;
                        flag = true;
                    }
                    row.Cells[3].Format.ComboItems = list2;
                    // The operator is coerced to fit the chosen list. The extended list has no
                    // Contains or NotContains, and the default list has no ordering operators. In
                    // either case the operator becomes Equal. For example, a Contains condition
                    // moved to a flagged column becomes Equal.
                    if (flag) {
                        if (dq2.Operator == Calendar.ComparisonOperator.Contains || dq2.Operator == Calendar.ComparisonOperator.NotContains) {
                            dq2.Operator = Calendar.ComparisonOperator.Equal;
                        }
                    }
                    else if (dq2.Operator == Calendar.ComparisonOperator.Greater || dq2.Operator == Calendar.ComparisonOperator.GreaterOrEqual || dq2.Operator == Calendar.ComparisonOperator.Less || dq2.Operator == Calendar.ComparisonOperator.LessOrEqual) {
                        dq2.Operator = Calendar.ComparisonOperator.Equal;
                    }
                }
                row.RefreshAllCells(row.Item);
                this.conditionTable.RefreshView();
            }
        }

        /// <summary>
        /// Raises nothing when there are no subscribers.
        /// </summary>
        private void RaiseConditionsChanged() {
            if (this.ConditionsChanged != null) {
                this.ConditionsChanged();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout. quickFiltersPanel is docked at the top, and filtersPanel fills
        /// the rest. The check box starts hidden until CheckAllText is set, and its handler is
        /// attached here, which LoadAlert detaches and reattaches.
        /// </summary>
        private void InitializeComponent() {
            this.addButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.conditionsLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.checkAllBox = new AppSettings.AdvancedCheckBox();
            this.filtersPanel = new AppSettings.AdvancedPanel();
            this.quickFiltersPanel = new AppSettings.AdvancedPanel();
            this.quickGroupPanel1 = new AppSettings.AdvancedGroupPanel();
            this.quickGroupPanel2 = new AppSettings.AdvancedGroupPanel();
            ((ISupportInitialize)this.addButton).BeginInit();
            this.filtersPanel.SuspendLayout();
            this.quickFiltersPanel.SuspendLayout();
            base.SuspendLayout();
            this.addButton.AccessibleRole = AccessibleRole.PushButton;
            this.addButton.Checked = false;
            this.addButton.Cursor = Cursors.Default;
            this.addButton.DialogResult = DialogResult.Cancel;
            this.addButton.Image = null;
            this.addButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.addButton.Location = new Point(0, 0);
            this.addButton.MinimumDropDownSize = new Size(0, 0);
            this.addButton.Name = "butAddOrder";
            this.addButton.Size = new Size(45, 21);
            this.addButton.TabIndex = 114;
            this.addButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Default;
            this.addButton.Tooltip = null;
            this.addButton.TooltipSubButton = null;
            this.conditionsLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.conditionsLabel.CustomBackColor = Color.Empty;
            this.conditionsLabel.CustomForeColor = Color.Empty;
            this.conditionsLabel.CustomShadowColor = Color.Empty;
            this.conditionsLabel.Location = new Point(48, 0);
            this.conditionsLabel.Name = "conditionsLabel";
            this.conditionsLabel.ShowToolTip = false;
            this.conditionsLabel.Size = new Size(385, 21);
            this.conditionsLabel.TabIndex = 115;
            this.conditionsLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.conditionsLabel.TextAlignment = StringAlignment.Center;
            this.conditionsLabel.TextLineAlignment = StringAlignment.Center;
            this.checkAllBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.checkAllBox.AutoSize = true;
            this.checkAllBox.Location = new Point(362, 2);
            this.checkAllBox.Name = "advancedCheckBox1";
            this.checkAllBox.Size = new Size(67, 17);
            this.checkAllBox.TabIndex = 116;
            this.checkAllBox.Text = "checkAll";
            this.checkAllBox.UseVisualStyleBackColor = true;
            this.checkAllBox.Visible = false;
            this.checkAllBox.CheckedChanged += this.OnCheckAllChanged;
            this.filtersPanel.Controls.Add(this.addButton);
            this.filtersPanel.Controls.Add(this.checkAllBox);
            this.filtersPanel.Controls.Add(this.conditionsLabel);
            this.filtersPanel.Dock = DockStyle.Fill;
            this.filtersPanel.Location = new Point(0, 70);
            this.filtersPanel.Name = "panelFiltersPanel";
            this.filtersPanel.Size = new Size(433, 226);
            this.filtersPanel.TabIndex = 117;
            this.quickFiltersPanel.BackColor = SystemColors.ControlLight;
            this.quickFiltersPanel.Controls.Add(this.quickGroupPanel2);
            this.quickFiltersPanel.Controls.Add(this.quickGroupPanel1);
            this.quickFiltersPanel.Dock = DockStyle.Top;
            this.quickFiltersPanel.Location = new Point(0, 0);
            this.quickFiltersPanel.Name = "quickFiltersPanel";
            this.quickFiltersPanel.Size = new Size(433, 70);
            this.quickFiltersPanel.TabIndex = 118;
            this.quickGroupPanel1.Dock = DockStyle.Top;
            this.quickGroupPanel1.Location = new Point(0, 0);
            this.quickGroupPanel1.Name = "advancedGroupPanel1";
            this.quickGroupPanel1.Size = new Size(433, 21);
            this.quickGroupPanel1.TabIndex = 0;
            this.quickGroupPanel2.Dock = DockStyle.Bottom;
            this.quickGroupPanel2.Location = new Point(0, 49);
            this.quickGroupPanel2.Name = "advancedGroupPanel2";
            this.quickGroupPanel2.Size = new Size(433, 21);
            this.quickGroupPanel2.TabIndex = 1;
            base.AutoScaleMode = AutoScaleMode.None;
            base.Controls.Add(this.filtersPanel);
            base.Controls.Add(this.quickFiltersPanel);
            base.Name = "ConditionBaseManager";
            base.Size = new Size(433, 296);
            ((ISupportInitialize)this.addButton).EndInit();
            this.filtersPanel.ResumeLayout(false);
            this.filtersPanel.PerformLayout();
            this.quickFiltersPanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
