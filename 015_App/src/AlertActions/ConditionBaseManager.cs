/*
 * A WinForms control that edits an alert's condition groups as rows of one grouped QuickTable.
 * Each row is a ConditionRow that holds one condition and the ConditionGroup it belongs to. The
 * And menu adds a condition to an existing group, the Or menu starts a new group, and group
 * captions read "IF" for the alert's first group and "OR" for the rest. LoadAlert stores the alert
 * that the add, remove and check-all handlers then change in place, so it has to run first. The
 * host's ComboItemTexts, ComboItemFlags and ComparingTypes setters rerun SetupRowCells on item
 * rows for cell columns 2, 3 and 4, and edits raise ChangeRequestedEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AccountSelection;
using App.Panels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using QuickTableControls;
using Resources;
using TableAlerts;
using TableRow = QuickTableControls.TableRow;
using ConditionOperator = OrderTypes.ComparisonOperator;
using Condition2 = OrderTypes.Condition;
using ConditionGroup = OrderTypes.ConditionGroup;
using Alert = OrderTypes.Alert;
// The group caption is the program's themed label.
using ThemedLabel = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel;

namespace AlertActions
{
    /// <summary>
    /// Implements IThemeable and ILocalizable through ThemeChanged and Localize, and the
    /// constructor calls both once itself after building its controls.
    /// </summary>
    public class ConditionBaseManager : UserControl, IThemeable, ILocalizable
    {
        /// <summary>
        /// Cell style kinds assigned to CellStyle.Kind in SetupRowCells: the button kind for remove
        /// column 5, the text or number kind for value column 4, and the combo kind for property
        /// column 2 and operator column 3.
        /// </summary>
        private const int ButtonCellDataType = 174;
        private const int TextCellDataType = 3;
        private const int NumberCellDataType = 5;
        private const int ComboCellDataType = 27;

        /// <summary>
        /// Built in the constructor rather than in InitializeComponent, and docked to fill
        /// panelFiltersContentPanel.
        /// </summary>
        private QuickTable conditionsTable;
        /// <summary>
        /// These four fields keep the untranslated caption keys, so Localize can translate them
        /// again when the language changes.
        /// </summary>
        private string _filtersCheckBoxString;
        private string _contentHeader;
        private string _addButtonTooltip;
        private string _gridTableFilterText;
        /// <summary>
        /// The alert being edited. Condition, group, action and Enabled2 edits are written straight
        /// into this object.
        /// </summary>
        private Alert gridActiveMenu;
        private ToolStripMenuItem orMenuItem;
        private ToolStripMenuItem andMenuItem;
        /// <summary>
        /// Column captions whose list position is the column index stored in each ComboItem of
        /// propertyComboItems.
        /// </summary>
        private List<string> comboItemTexts;
        /// <summary>
        /// Indexed by column index. A true entry gives that column the text operator list in
        /// SetupRowCells, and an index outside the list falls back to the numeric list.
        /// </summary>
        private List<bool> comboItemFlags;
        /// <summary>
        /// Keyed by column index. A value is either a QuickTableComparingType, where Numeric
        /// switches the value cell to the number kind, or a Hashtable whose keys become the value
        /// cell's sorted choices.
        /// </summary>
        private Hashtable comparingTypes;
        /// <summary>
        /// Built from comboItemTexts without hidden entries, and null when no texts are set.
        /// </summary>
        private List<object> propertyComboItems;
        private ApplicationPanelBase currentPanel;
        /// <summary>
        /// Operator combo lists built once in the constructor. The text list adds Contains, Start,
        /// End and In, and the numeric list adds Greater and Less, beside Equal and NotEqual.
        /// </summary>
        private List<object> textOperatorItems;
        private List<object> numericOperatorItems;
        private List<object> shortOperatorItems;

        private IContainer components = null;
        private AdvancedButton butAddOrder;
        private AdvancedLabel conditionsLabel;
        private AdvancedCheckBox advancedCheckBox1;
        private Panel panelFiltersPanel;
        private Panel panelFiltersTopPanel;
        private Panel panelFiltersContentPanel;
        private Panel quickFiltersPanel;
        private ThemedLabel advancedGroupPanel1;

        #region Constructor

        /// <summary>
        /// Order matters here: InitializeComponent creates the controls, the menu items and the
        /// table must exist before Localize sets their text, and ThemeChanged calls
        /// conditionsTable.ThemeChanged.
        /// </summary>
        public ConditionBaseManager()
        {
            InitializeComponent();

            // Stays hidden until LoadAlert finds system condition groups to show.
            quickFiltersPanel.Visible = false;

            //ADD BUTTON
            butAddOrder.ShowSubItems = true;
            butAddOrder.AutoExpandOnClick = true;
            // The add button offers its actions only as drop-down items. AndMenuItemClick and
            // OrMenuItemClick do the actual adding.
            andMenuItem = new ToolStripMenuItem("And");
            andMenuItem.Click += AndMenuItemClick;
            butAddOrder.DropDownItems.Add(andMenuItem);
            orMenuItem = new ToolStripMenuItem("Or");
            orMenuItem.Click += OrMenuItemClick;
            butAddOrder.DropDownItems.Add(orMenuItem);
            
            //TABLE
            conditionsTable = new QuickTable();
            conditionsTable.Dock = DockStyle.Fill;
            conditionsTable.BindTable(new ConditionRow(), null);
            conditionsTable.HorizontalScrollBar = false;
            conditionsTable.VerticalScrollBar = false;
            conditionsTable.HeaderVisible = false;
            conditionsTable.IsSelectable = true;
            conditionsTable.ApplyColorProfileToCells = true;
            // Columns 0 and 6 are hidden. Column 6 still orders the rows through SortColumnIndex
            // here and SortColumnIndex2 in LoadAlert.
            conditionsTable.tableColumns[0].Visible = false;
            conditionsTable.tableColumns[6].Visible = false;
            conditionsTable.AllowGrouping = true;
            // The table passes each group's value as a string, which GetGroupCaption parses as a
            // condition group index.
            conditionsTable.GroupTextProvider = GetGroupCaption;
            conditionsTable.DisplayMode = TableSelectionMode.Grouped;
            conditionsTable.SortColumnIndex = 6;
            conditionsTable.SelectionChanged += EventHandler;
            // Button cells report through AfterButtonItem, which ContentCellClick handles for the
            // remove column. Cell edits report through AfterEditItem to ComboChanged.
            conditionsTable.AfterButtonItem += ContentCellClick;
            conditionsTable.AfterEditItem += ComboChanged;
            panelFiltersContentPanel.Controls.Add(conditionsTable);


            //Constants
            textOperatorItems = new List<object>();
            // Each ComboItem pairs display text with the ComparisonOperator value, which
            // ComboChanged casts back when the user picks an operator.
            textOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Equal, false), ConditionOperator.Equal));
            textOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.NotEqual, false), ConditionOperator.NotEqual));
            textOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Contains, false), ConditionOperator.Contains));
            textOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Start, false), ConditionOperator.Start));
            textOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.End, false), ConditionOperator.End));
            textOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.In, false), ConditionOperator.In));
            numericOperatorItems = new List<object>();
            numericOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Equal, false), ConditionOperator.Equal));
            numericOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.NotEqual, false), ConditionOperator.NotEqual));
            numericOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Greater, false), ConditionOperator.Greater));
            numericOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Less, false), ConditionOperator.Less));
            shortOperatorItems = new List<object>();
            shortOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Equal, true), ConditionOperator.Equal));
            shortOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.Contains, true), ConditionOperator.Contains));
            shortOperatorItems.Add(new Utils.ComboItem(Condition2.OperatorToText(ConditionOperator.End, true), ConditionOperator.End));
            
            Localize();
            
            ThemeChanged();
        }        

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads theme colors and bitmaps. The remove icons on existing item rows are set again
        /// here because SetupRowCells assigns them only when a row is set up.
        /// </summary>
        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            quickFiltersPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            conditionsTable.ThemeChanged();
            butAddOrder.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);

            // Rows without an item are skipped, as the property setters also do before calling
            // SetupRowCells.
            foreach (TableRow tableRow in conditionsTable.Rows)
            {
                if (tableRow.Item != null)
                {
                    tableRow.Cells[5, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    tableRow.Cells[5, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                }
            }
        }

        /// <summary>
        /// The tooltip and the conditions label fall back to default keys when no caption is set.
        /// The quick filters text and the check box keep their current text when their caption is
        /// empty.
        /// </summary>
        public void Localize()
        {
            advancedGroupPanel1.Text = Charting.Localization2.Translate("propertyScreen.alerts.QuickFilters");

            if (!String.IsNullOrEmpty(QuickFiltersCaption))
            {
                conditionsTable.FilterText = Charting.Localization2.Translate(QuickFiltersCaption);
            }
            if (!string.IsNullOrEmpty(CheckAllCaption))
            {
                advancedCheckBox1.Text = Charting.Localization2.Translate(CheckAllCaption);
            }

            if (!String.IsNullOrEmpty(AddConditionsTooltip))
            {
                butAddOrder.Tooltip = Charting.Localization2.Translate(AddConditionsTooltip);
            }
            else
            {
                butAddOrder.Tooltip = Charting.Localization2.Translate("propertyScreen.alerts.AddConditions.tooltip");
            }

            if (!String.IsNullOrEmpty(ConditionsCaption))
            {
                conditionsLabel.Text = Charting.Localization2.Translate(ConditionsCaption);
            }
            else
            {
                conditionsLabel.Text = Charting.Localization2.Translate("propertyScreen.alerts.Conditions");
            }
            andMenuItem.Text = Charting.Localization2.Translate("propertyScreen.alerts.menuAnd");
            orMenuItem.Text = Charting.Localization2.Translate("propertyScreen.alerts.menuOr");
        }

        /// <summary>
        /// Clears and refills the table from the alert's condition groups, restores the check box
        /// state, then rebuilds and expands the groups and redraws the system-filter summary.
        /// </summary>
        public void LoadAlert(Alert alert, ApplicationPanelBase panel)
        {
            gridActiveMenu = alert;
            currentPanel = panel;

            // Rows are added with live updating on and the secondary sort off (-1). Both are
            // restored before RebuildGroups so grouping runs once over the full set.
            conditionsTable.IsLiveUpdating = true;
            conditionsTable.ResetRows();
            conditionsTable.SortColumnIndex2 = -1;
            var st = Charting.AppContext.Instance.GetSettings();

            // A null alert or a TextFilterAlert leaves the table empty after ResetRows and does
            // not touch the check box.
            if (alert != null && !(alert is TextFilterAlert))
            {
                // Detaching CheckAllChanged while Checked is set keeps loading from writing
                // Enabled2 back and raising ChangeRequestedEvent.
                advancedCheckBox1.CheckedChanged -= CheckAllChanged;
                advancedCheckBox1.Checked = alert.Enabled2;
                advancedCheckBox1.CheckedChanged += CheckAllChanged;

                // One row per condition, each remembering its group. For example, groups [[a, b],
                // [c]] give three rows, with a and b under "IF" and c under "OR".
                for (var index = 0; index < alert.ConditionGroups.Count; index++)
                {
                    var orFilter = alert.ConditionGroups[index];

                    for (int i = 0; i < orFilter.Conditions.Count; i++)
                    {
                        var item = new ConditionRow(orFilter.Conditions[i], st, orFilter);
                        var row = conditionsTable.GetOrCreateRow(item);
                        if (row != null)
                        {
                            SetupRowCells(row, -1);
                        }
                    }
                }

                // Selecting the first row means a later And adds to that row's group.
                if (conditionsTable.Rows.Count > 0)
                {
                    conditionsTable.SelectItem(conditionsTable.Rows[0]);
                }
            }

            conditionsTable.IsLiveUpdating = false;
            conditionsTable.SortColumnIndex2 = 6;
            conditionsTable.RebuildGroups(null);
            conditionsTable.ExpandAllGroups();

            //Alert summary
            // The preset (system) condition groups a table alert carries beside the user's, e.g.
            // a scanner preset's quick filters; they are shown as labels, not edited as rows.
            quickFiltersPanel.Visible = false;
            // Walks backwards because Remove shifts later indexes. It keeps the caption label
            // advancedGroupPanel1 and disposes every other label.
            for (int k = quickFiltersPanel.Controls.Count - 1; k >= 0; k--)
            {
                Control oldLabel = quickFiltersPanel.Controls[k];
                if (oldLabel != advancedGroupPanel1)
                {
                    quickFiltersPanel.Controls.Remove(oldLabel);
                    oldLabel.Dispose();
                }
            }
            // Only a TableAlert with system groups shows the summary, and only the conditions of
            // its first system group are listed.
            if (alert is TableAlert && alert.SystemConditionGroups.Count > 0)
            {
                try
                {
                    quickFiltersPanel.Visible = true;
                    // Rows start at 28, below the 21-pixel caption, and step by 31. With two
                    // conditions the rows sit at 28 and 59, and the height becomes 90 + 20 = 110.
                    var posY = 28;
                    var presetScanner = ((TableAlert)alert).SystemConditionGroups;
                    for (int i = 0; i < presetScanner[0].Conditions.Count; i++)
                    {
                        var label = new AdvancedLabel();
                        label.Text = Charting.Localization2.Translate(presetScanner[0].Conditions[i].Label);
                        label.Location = new Point(0, posY);
                        label.Size = new Size(200, 21);
                        label.Name = "name" + i;
                        quickFiltersPanel.Controls.Add(label);


                        var value = new AdvancedLabel();
                        value.DrawThemedBorder = true;
                        var propertyname = "<unknown>";
                        // Finds the column caption whose ComboItem value equals the condition's
                        // ColumnIndex, keeping "<unknown>" when none matches.
                        foreach (var item in propertyComboItems)
                        {
                            var comboItem = item as Utils.ComboItem;
                            if (comboItem != null && comboItem.value != null && (int)comboItem.value == ((ColumnCondition)presetScanner[0].Conditions[i]).ColumnIndex)
                            {
                                propertyname = comboItem.Text;
                                break;
                            }
                        }

                        var comparingtype = Condition2.OperatorToText(presetScanner[0].Conditions[i].Operator, false);
                        var propertyvalue = presetScanner[0].Conditions[i].GetValue().ToString();
                        value.Text = propertyname + " " + comparingtype + " " + propertyvalue;
                        value.Location = new Point(210, posY);
                        value.Size = new Size(200, 21);
                        value.Name = "value" + i;
                        quickFiltersPanel.Controls.Add(value);


                        posY = posY + 31;
                    }
                    posY = posY + 20;
                    quickFiltersPanel.Height = posY;
                }
                catch (Exception ex)
                {
                    // Any exception in this block is logged and hides the panel. This includes a
                    // system condition that is not a ColumnCondition, or propertyComboItems still
                    // being null. Labels already added stay until the next LoadAlert clears them.
                    Utils.LogException(ex, "Warning: wrong system filter conditions.");
                    quickFiltersPanel.Visible = false;
                }
            }
            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns "IF" only when the index resolves to the alert's first group. Any other group,
        /// or an index that FindConditionGroup cannot resolve, reads "OR".
        /// </summary>
        private string GetGroupCaption(string groupValue)
        {
            int index = int.Parse(groupValue);
            var group = gridActiveMenu.FindConditionGroup(index);
            if (group != null && gridActiveMenu.ConditionGroups.Count > 0 && gridActiveMenu.ConditionGroups[0] == group)
            {
                return "IF";
            }

            return "OR";
        }

        /// <summary>
        /// index is the edited column. Column 4 sets the value text, column 2 the condition's
        /// column and column 3 the operator. ChangeRequestedEvent is raised for every edit,
        /// including columns not handled here.
        /// </summary>
        private void ComboChanged(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            if (index == 4)
            {
                var fil = (ConditionRow)item;
                // The edited value is written as text and then parsed by the condition's value
                // object, and a null edit becomes an empty string.
                fil.Condition.GetValue().Text = value != null ? value.ToString() : String.Empty;
                fil.Condition.GetValue().Parse();
                fil.Row.RefreshColumns(fil);
                conditionsTable.RequestRepaint();
            }

            if (index == 2 && value != null)
            {
                var fil = (ConditionRow)item;
                ((ColumnCondition)fil.Condition).ColumnIndex = (int)value;
                fil.Row.RefreshColumns(fil);
                conditionsTable.RequestRepaint();

                // The operator list and the value cell kind depend on the column. For example,
                // switching a Greater condition to a column flagged true in ComboItemFlags resets
                // its operator to Equal.
                SetupRowCells(fil.Row, 3);
                SetupRowCells(fil.Row, 4);
            }

            if (index == 3 && value != null)
            {
                var fil = (ConditionRow)item;
                fil.Condition.Operator = (ConditionOperator)value;

                fil.Row.RefreshColumns(fil);
                conditionsTable.RequestRepaint();
            }

            NotifyChanges();
        }

        /// <summary>
        /// Only a click in column 5 removes a condition: it leaves its group, and the group itself
        /// is dropped from the alert once empty. Clicks in other button columns still raise
        /// ChangeRequestedEvent.
        /// </summary>
        private void ContentCellClick(ITableItem item, int index)
        {
            if (index == 5)
            {
                var removedCondition = (ConditionRow)item;
                var parentGroup = removedCondition.Group;
                parentGroup.Conditions.Remove(removedCondition.Condition);

                if (parentGroup.Conditions.Count == 0)
                {
                    gridActiveMenu.ConditionGroups.Remove(parentGroup);
                }

                conditionsTable.RemoveRow(item.ItemId);
            }

            NotifyChanges();
        }

        /// <summary>
        /// Forwards the table's selection change to SelectionChangedEvent with this control as
        /// sender.
        /// </summary>
        private void EventHandler(object sender, System.EventArgs e)
        {
            if (SelectionChangedEvent != null)
            {
                SelectionChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Appends a new group to the alert and fills it with one new condition, so it shows as a
        /// new "OR" group.
        /// </summary>
        private void OrMenuItemClick(object sender, System.EventArgs e)
        {
            var group = new ConditionGroup();
            gridActiveMenu.ConditionGroups.Add(group);
            AddCondition(group);
        }

        /// <summary>
        /// Picks the target group in order: the first selected row's group, then the alert's last
        /// group, then a newly added group when the alert has none.
        /// </summary>
        private void AndMenuItemClick(object sender, System.EventArgs e)
        {
            ConditionGroup currentItemMenu = null;
            if (conditionsTable.SelectedRows.Count > 0)
            {
                currentItemMenu = ((ConditionRow)conditionsTable.SelectedRows[0]).Group;
            }

            if (currentItemMenu == null && gridActiveMenu.ConditionGroups.Count > 0)
            {
                currentItemMenu = gridActiveMenu.ConditionGroups[gridActiveMenu.ConditionGroups.Count - 1];
            }

            if (currentItemMenu == null)
            {
                currentItemMenu = new ConditionGroup();
                gridActiveMenu.ConditionGroups.Add(currentItemMenu);
            }

            AddCondition(currentItemMenu);
        }

        /// <summary>
        /// The clicked menu item's Tag carries the action code. A created action is appended to the
        /// alert's Actions, shown as an ActionRow in the same table and selected.
        /// </summary>
        private void ActionMenuItemClick(object sender, EventArgs e)
        {
            if (gridActiveMenu == null)
            {
                return;
            }

            var property = AlertAction2.CreateActionByCode2((int)((ToolStripMenuItem)sender).Tag, gridActiveMenu);
            if (property != null)
            {
                gridActiveMenu.Actions.Add(property);

                var fil = new ActionRow(property, Charting.AppContext.Instance.GetSettings());
                var row = conditionsTable.GetOrCreateRow(fil);
                if (row != null)
                {
                    SetupRowCells(row, -1);
                    conditionsTable.ClearSelectedItems();
                    conditionsTable.SelectItem(row);

                    conditionsTable.RefreshOnUiThread();
                }
            }
        }

        /// <summary>
        /// Writes the check box state straight into the alert's Enabled2 and reports the change.
        /// </summary>
        private void CheckAllChanged(object sender, EventArgs e)
        {
            gridActiveMenu.Enabled2 = advancedCheckBox1.Checked;
            NotifyChanges();
        }

        /// <summary>
        /// The alert creates the condition instance, which joins the group before its row is built,
        /// so the row and the group refer to the same condition.
        /// </summary>
        private void AddCondition(ConditionGroup group)
        {
            Condition2 menuItem = gridActiveMenu.CreateConditionInstance();

            group.Conditions.Add(menuItem);
            var fil = new ConditionRow(menuItem, Charting.AppContext.Instance.GetSettings(), group);

            var row = conditionsTable.GetOrCreateRow(fil);
            if (row != null)
            {
                SetupRowCells(row, -1);
                conditionsTable.ClearSelectedItems();
                conditionsTable.SelectItem(row);

                conditionsTable.RefreshOnUiThread();
                // Sorting places the new row among its group's rows. ChangeRequestedEvent is
                // raised only when the table returned a row.
                conditionsTable.SortRowsAsync(null);
                NotifyChanges();
            }

        }
        
        /// <summary>
        /// An index of -1 sets up cells 5, 4, 2 and 3. Any other index sets up only that cell. Each
        /// cell gets a fresh CellStyle, so earlier kinds and choice lists are dropped.
        /// </summary>
        void SetupRowCells(TableRow row, int index)
        {
            if (index == 5 || index == -1)
            {
                row.Cells[5, true].Style = new CellStyle();
                row.Cells[5, true].Style.Kind = ButtonCellDataType;
                row.Cells[5, true].IsEnabled = false;
                row.Cells[5, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                row.Cells[5, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            }

            if (index == 4 || index == -1)
            {
                row.Cells[4, true].Style = new CellStyle();
                row.Cells[4, true].Style.Kind = TextCellDataType;
                row.Cells[4, true].IsEnabled = false;
                // The value cell stays the text kind unless comparingTypes has an entry for the
                // column. A Numeric type switches it to the number kind, and other comparing types
                // leave it as text.
                if (comparingTypes != null)
                {
                    var vPro = (ColumnCondition)((ConditionRow)row.Item).Condition;
                    if (comparingTypes.ContainsKey(vPro.ColumnIndex))
                    {
                        if (comparingTypes[vPro.ColumnIndex] is QuickTableComparingType)
                        {
                            if ((QuickTableComparingType)comparingTypes[vPro.ColumnIndex] == QuickTableComparingType.Numeric)
                            {
                                row.Cells[4, true].Style.Kind = NumberCellDataType;
                            }
                        }
                        else
                        {
                            var items = new List<string>();
                            var e = ((Hashtable)comparingTypes[vPro.ColumnIndex]).Keys.GetEnumerator();
                            while (e.MoveNext())
                            {
                                items.Add(e.Current.ToString());
                            }

                            // Sorted choices come from the Hashtable's keys as strings. For
                            // example, keys "Sell" and "Buy" become ["Buy", "Sell"].
                            items.Sort();

                            row.Cells[4, true].Style.Items = items;
                        }
                    }
                }
            }

            if (index == 2 || index == -1)
            {
                row.Cells[2, true].Style = new CellStyle();
                row.Cells[2, true].Style.Kind = ComboCellDataType;
                row.Cells[2, true].IsEnabled = false;
                row.Cells[2, true].Style.ItemObjects = propertyComboItems;
                row.RefreshColumns(row.Item);
                conditionsTable.RequestRepaint();
            }

            if (index == 3 || index == -1)
            {
                row.Cells[3, true].Style = new CellStyle();
                row.Cells[3, true].Style.Kind = ComboCellDataType;
                row.Cells[3, true].IsEnabled = false;

                // Numeric operators are the default. For example, with flags [false, true] and
                // ColumnIndex 1, the text list is used instead. Conditions that are not a
                // ColumnCondition get no operator list.
                var tp = numericOperatorItems;
                var isIgnoredProperty = false;

                var item = ((ConditionRow)row.Item).Condition;
                var stringItem = item as ColumnCondition;
                if (stringItem != null)
                {
                    if (comboItemFlags != null && stringItem.ColumnIndex >= 0 && stringItem.ColumnIndex < comboItemFlags.Count && comboItemFlags[stringItem.ColumnIndex])
                    {
                        tp = textOperatorItems;
                        isIgnoredProperty = true;
                    }

                    row.Cells[3, true].Style.ItemObjects = tp;

                    //Wrong comparsion type check
                    if (isIgnoredProperty)
                    {
                        if (stringItem.Operator == ConditionOperator.Greater || stringItem.Operator == ConditionOperator.Less)
                        {
                            stringItem.Operator = ConditionOperator.Equal;
                        }                        
                    }
                    else
                    {
                        if (stringItem.Operator == ConditionOperator.Contains || stringItem.Operator == ConditionOperator.Start || stringItem.Operator == ConditionOperator.End || stringItem.Operator == ConditionOperator.In)
                        {
                            stringItem.Operator = ConditionOperator.Equal;
                        }
                    }
                }

                row.RefreshColumns(row.Item);
                conditionsTable.RequestRepaint();
            }
        }

        /// <summary>
        /// Raises ChangeRequestedEvent only when a handler is attached.
        /// </summary>
        private void NotifyChanges()
        {
            if (ChangeRequestedEvent != null)
            {
                ChangeRequestedEvent();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this caption swaps the header: the check box is shown and the conditions label
        /// is hidden.
        /// </summary>
        public string CheckAllCaption
        {
            get { return _filtersCheckBoxString; }
            set
            {
                _filtersCheckBoxString = value;
                advancedCheckBox1.Text = Charting.Localization2.Translate(_filtersCheckBoxString);
                advancedCheckBox1.Visible = true;
                conditionsLabel.Visible = false;
            }
        }

        /// <summary>
        /// This setter and the next two translate right away, and Localize translates the stored
        /// keys again later.
        /// </summary>
        public string ConditionsCaption
        {
            get { return _contentHeader; }
            set
            {
                _contentHeader = value;
                conditionsLabel.Text = Charting.Localization2.Translate(_contentHeader);
            }
        }

        public string AddConditionsTooltip
        {
            get { return _addButtonTooltip; }
            set
            {
                _addButtonTooltip = value;
                butAddOrder.Tooltip = Charting.Localization2.Translate(_addButtonTooltip);
            }
        }

        public string QuickFiltersCaption
        {
            get { return _gridTableFilterText; }
            set
            {
                _gridTableFilterText = value;
                conditionsTable.FilterText = Charting.Localization2.Translate(_gridTableFilterText);
            }
        }

        /// <summary>
        /// Hidden entries are skipped, but each kept item holds its original position as its value,
        /// so values still match ColumnIndex. For example, ["A", hidden "B", "C"] gives A→0 and
        /// C→2. Property cells on item rows are then rebuilt.
        /// </summary>
        public List<string> ComboItemTexts
        {
            get { return comboItemTexts; }
            set
            {
                comboItemTexts = value;
                if (value == null)
                {
                    propertyComboItems = null;
                }
                else
                {
                    propertyComboItems = new List<object>();
                    for (int i = 0; i < comboItemTexts.Count; i++)
                    {
                        if (!Localizer.IsHidden(comboItemTexts[i]))
                        {
                            propertyComboItems.Add(new Utils.ComboItem(comboItemTexts[i], i));
                        }
                    }
                }

                for (int index = 0; index < conditionsTable.Rows.Count; index++)
                {
                    if (conditionsTable.Rows[index].Item != null)
                    {
                        SetupRowCells(conditionsTable.Rows[index], 2);
                    }
                }
            }
        }
        
        /// <summary>
        /// Rebuilding the operator cells can rewrite stored operators to Equal where they no longer
        /// fit the list.
        /// </summary>
        public List<bool> ComboItemFlags
        {
            get { return comboItemFlags; }
            set
            {
                comboItemFlags = value;
                
                for(int index =0; index < conditionsTable.Rows.Count; index++)
                {
                    if (conditionsTable.Rows[index].Item != null)
                    {
                        SetupRowCells(conditionsTable.Rows[index], 3);
                    }
                }
            }
        }
        
        /// <summary>
        /// Rebuilds only the value cells (column 4) of item rows.
        /// </summary>
        public Hashtable ComparingTypes
        {
            get { return comparingTypes; }
            set
            {
                comparingTypes = value;
                
                for (int index = 0; index < conditionsTable.Rows.Count; index++)
                {
                    if (conditionsTable.Rows[index].Item != null)
                    {
                        SetupRowCells(conditionsTable.Rows[index], 4);    
                    }
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised from the table's SelectionChanged with this control as sender.
        /// </summary>
        public event EventHandler SelectionChangedEvent;
        /// <summary>
        /// Raised with no arguments after each edit, added condition or check box change.
        /// </summary>
        public event RefreshHandler ChangeRequestedEvent;
        #endregion

        #region Designer

        /// <summary>
        /// Disposes the components container only when it is non-null, then lets the base control
        /// dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 25-pixel top strip holding the add button, the conditions label and the
        /// hidden check box. quickFiltersPanel is added after the fill panel, so it docks first and
        /// sits above it.
        /// </summary>
        private void InitializeComponent()
        {
            butAddOrder = new AdvancedButton();
            conditionsLabel = new AdvancedLabel();
            advancedCheckBox1 = new AdvancedCheckBox();
            panelFiltersPanel = new Panel();
            panelFiltersTopPanel = new Panel();
            panelFiltersContentPanel = new Panel();
            quickFiltersPanel = new Panel();
            advancedGroupPanel1 = new ThemedLabel();
            panelFiltersPanel.SuspendLayout();
            panelFiltersTopPanel.SuspendLayout();
            panelFiltersContentPanel.SuspendLayout();
            quickFiltersPanel.SuspendLayout();
            SuspendLayout();
            // 
            // butAddOrder
            // 
            butAddOrder.AccessibleRole = AccessibleRole.PushButton;
            butAddOrder.ImageAlign = ContentAlignment.MiddleLeft;
            butAddOrder.Location = new Point(0, 0);
            butAddOrder.MinimumDropDownSize = new Size(0, 0);
            butAddOrder.Name = "butAddOrder";
            butAddOrder.Size = new Size(45, 25);
            butAddOrder.TabIndex = 114;
            butAddOrder.Style = AdvancedButtonStyle.Standard;
            // 
            // conditionsLabel
            // 
            conditionsLabel.Location = new Point(48, 0);
            conditionsLabel.Name = "conditionsLabel";
            conditionsLabel.ShowToolTip = false;
            conditionsLabel.Size = new Size(385, 21);
            conditionsLabel.TabIndex = 115;
            conditionsLabel.TextAlign = ContentAlignment.MiddleCenter;
            conditionsLabel.TextAlignment = StringAlignment.Center;
            conditionsLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // advancedCheckBox1
            // 
            advancedCheckBox1.AutoSize = true;
            advancedCheckBox1.Location = new Point(362, 2);
            advancedCheckBox1.Name = "advancedCheckBox1";
            advancedCheckBox1.Size = new Size(67, 17);
            advancedCheckBox1.TabIndex = 116;
            advancedCheckBox1.Text = "checkAll";
            advancedCheckBox1.UseVisualStyleBackColor = true;
            advancedCheckBox1.Visible = false;
            advancedCheckBox1.CheckedChanged += CheckAllChanged;
            // 
            // panelFiltersPanel
            // 
            panelFiltersPanel.Controls.Add(panelFiltersTopPanel);
            panelFiltersPanel.Controls.Add(panelFiltersContentPanel);
            panelFiltersPanel.Dock = DockStyle.Fill;
            panelFiltersPanel.Name = "panelFiltersPanel";
            panelFiltersPanel.TabIndex = 117;
            // 
            // panelFiltersContentPanel
            // 
            panelFiltersContentPanel.Dock = DockStyle.Fill;
            panelFiltersContentPanel.Name = "panelFiltersContentPanel";
            // 
            // panelFiltersTopPanel
            // 
            panelFiltersTopPanel.Controls.Add(butAddOrder);
            panelFiltersTopPanel.Controls.Add(conditionsLabel);
            panelFiltersTopPanel.Controls.Add(advancedCheckBox1);
            panelFiltersTopPanel.Name = "panelFiltersTopPanel";
            panelFiltersTopPanel.Dock = DockStyle.Top;
            panelFiltersTopPanel.Height = 25;
            // 
            // quickFiltersPanel
            // 
            quickFiltersPanel.Controls.Add(advancedGroupPanel1);
            quickFiltersPanel.Dock = DockStyle.Top;
            quickFiltersPanel.Height = 25;
            quickFiltersPanel.Name = "quickFiltersPanel";
            quickFiltersPanel.TabIndex = 118;
            // 
            // advancedGroupPanel1
            // 
            advancedGroupPanel1.Dock = DockStyle.Top;
            advancedGroupPanel1.Location = new Point(0, 0);
            advancedGroupPanel1.Name = "advancedGroupPanel1";
            advancedGroupPanel1.Size = new Size(433, 21);
            advancedGroupPanel1.TabIndex = 0;
            // 
            // ConditionBaseManager
            // 
            Controls.Add(panelFiltersPanel);
            Controls.Add(quickFiltersPanel);
            Name = "ConditionBaseManager";
            Size = new Size(433, 296);
            panelFiltersPanel.ResumeLayout(true);
            panelFiltersTopPanel.ResumeLayout(true);
            panelFiltersContentPanel.ResumeLayout(true);
            quickFiltersPanel.ResumeLayout(true);
            ResumeLayout(true);
        }

        #endregion
    }
}
