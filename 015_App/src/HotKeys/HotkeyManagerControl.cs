/*
 * Shows every hotkey-bindable action in a grouped, sorted tree table and lets the user assign or
 * clear hotkeys, edit or remove user actions, and add new ones. The constructor builds the table,
 * loads theme images and localized text, then fills rows from the resolver's grouped actions and,
 * only with the trading privilege, its user actions. Cell edits and cell buttons call back into
 * the resolver; edits and additions also raise SettingsChanged for the host. ApplyChanges saves
 * the current resolver, while CancelChanges restores the state backed up at construction.
 * HotkeyRowItem gives the table each row's column values, comparison types and column parameters,
 * and column 6 acts as a hidden integer sort key.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuickTables;

namespace HotKeys
{
    [ControlName("HotkeyManager")]
    public partial class HotkeyManagerControl : UserControl, Ui3.IVisibleControl, ILocalizable, Ui3.IConfigurable, IContentControl
    {
        /// <summary>
        /// Identifier generated once per instance in the constructor; it is read-only afterwards.
        /// </summary>
        public string
         Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// Raised with null sender and null args after a hotkey cell edit and after a user action
        /// is added; clearing or removing through the cell buttons does not raise it.
        /// </summary>
        public event System.EventHandler SettingsChanged;

        /// <summary>
        /// Step order matters: ThemeChanged must load the bitmaps before LoadActions, because
        /// SetupRowFormats copies those images into each row. ApplyLocalization must set
        /// userActionGroupName before rows are grouped, because FormatGroupHeader reads that name.
        /// </summary>
        public HotkeyManagerControl(HotKeyResolver hotKey)
        {
            guid = Theming.IdGenerator.NewId();

            InitializeComponent();
            hotKeyResolver = hotKey;
            // Both fields reference the same resolver object, and BackupState snapshots it so
            // CancelChanges can roll back. ResetToDefault later replaces only hotKeyResolver, so
            // the snapshot stays tied to the original object.
            initialHotKeyResolver = hotKey;
            initialHotKeyResolver.BackupState();

            addUserActionButton.DropDownItems.Add(placeOrderMenuItem);
            addUserActionButton.DropDownItems.Add(addIndicatorMenuItem);
            addUserActionButton.DropDownItems.Add(quickAddIndicatorMenuItem);

            InitializeTable();
            ThemeChanged();

            ApplyLocalization();
            LoadActions();

            // Without the trading privilege the order item is made unavailable. LoadActions makes
            // the same check and skips user actions in that case.
            if (!AppContext2.AppContext.CurrentUser().AccountingModule.HasPrivilege("FUNCTION_TRADING", null))
                placeOrderMenuItem.Available = false;
            if (com.TalnoNor.Trading.util.Utils.isDisabledAutomation)
                addIndicatorMenuItem.Available = quickAddIndicatorMenuItem.Available = false;

            // The add button is shown only if at least one drop-down entry is still available
            // after the privilege and automation checks.
            addUserActionButton.Visible = addUserActionButton.DropDownItems.Cast<ToolStripItem>().Any(item => item.Available);

            placeOrderMenuItem.Visible = addIndicatorMenuItem.Visible = quickAddIndicatorMenuItem.Visible = addUserActionButton.Visible = false;
            pictureBox.Visible = false;

            if (Localization.Localizer.isPropertyValue("property.hotkeyManager.placeOrder"))
                placeOrderMenuItem.Visible = false;
        }

        /// <summary>
        /// The user-action group name is only stored here; it is shown later through
        /// FormatGroupHeader for rows grouped under the "#useraction#" key.
        /// </summary>
        private void ApplyLocalization()
        {
            userActionGroupName = Localization.Localizer.getProperty("property.hotkeyManager.userAction");
            addIndicatorMenuItem.Text = Localization.Localizer.getProperty("property.hotkeyManager.addInd");
            quickAddIndicatorMenuItem.Text = Localization.Localizer.getProperty("property.hotkeyManager.quickAddInd");
            placeOrderMenuItem.Text = Localization.Localizer.getProperty("property.hotkeyManager.placeOrder");
            resetToDefaultButton.Text = Localization.Localizer.getProperty("property.hotkeyManager.butSetToDefault");
            AppSettings.ToolTipHelper.ToolTipService().addComponent(resetToDefaultButton, Localization.Localizer.getProperty("property.hotkeyManager.butSetToDefault.ToolTip"), false, false);

            resetToDefaultButton.Visible = false;
        }

        /// <summary>
        /// Reloads every icon from the current palette and reapplies the clear, edit and remove
        /// images to rows already in the table. The null check covers the case where the table does
        /// not exist yet.
        /// </summary>
        public void ThemeChanged()
        {
            BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            addUserActionButton.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            removeImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            clearImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_clear_default.png", false);
            clearHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_clear_hover.png", false);
            editImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_edit_default.png", false);
            editHoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_edit_hover.png", false);
            if (table != null)
            {
                table.ThemeChanged();

                // Group header rows have no Item, so only real action rows get button images;
                // cells 3, 4 and 5 are the clear, edit and remove columns.
                foreach (TreeRow masterRow in table.Rows)
                {
                    if (masterRow.Item != null)
                    {
                        masterRow.Cells[3].Format.Image = clearImage;
                        masterRow.Cells[3].Format.HoverImage = clearHoverImage;

                        masterRow.Cells[4].Format.Image = editImage;
                        masterRow.Cells[4].Format.HoverImage = editHoverImage;

                        masterRow.Cells[5].Format.Image = removeImage;
                        masterRow.Cells[5].Format.HoverImage = removeHoverImage;
                    }
                }

                table.Redraw(false);
            }
        }

        /// <summary>
        /// A new delegate over the same method and instance compares equal to another one built the
        /// same way, so this finds the ThemeChanged handler to unregister.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            AppContext2.ThemeManager.Current2().UnregisterThemeChanged(new AppContext2.ThemeChangedHandler(ThemeChanged));

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are grouped by column 0 (group name) and auto-sorted ascending by column 6, the
        /// action's SortIndex, which is hidden. Single selection and the two event hooks send edits
        /// to OnCellEdited and button clicks to OnCellButton.
        /// </summary>
        private void InitializeTable()
        {
            table = new QuickTable2();
            table.Initialize(new HotkeyRowItem(), null);
            table.TreeMode = true;
            table.ShowGroupHeaders = true;
            tablePanel.Controls.Add(table);
            table.Dock = DockStyle.Fill;
            table.GroupColumn = 0;
            table.ResizableColumns = false;
            table.SortColumn = 6;
            table.SortAscending = true;
            table.AutoSort = true;
            table.GroupFormatting += FormatGroupHeader;
            table.FullRowSelect = true;
            table.ClickHandler = new Grid.AccountToolStrip();
            table.MultiSelect = false;
            table.HiddenColumns.Add(6);
            table.tableColumns[2].Alignment = DataGridViewContentAlignment.MiddleCenter;
            table.AfterButton += OnCellButton;
            table.AfterEdit += OnCellEdited;
        }

        /// <summary>
        /// "#useraction#" is an internal group key; it is swapped for the localized heading, and
        /// every other group value is shown unchanged.
        /// </summary>
        private string FormatGroupHeader(string groupValue)
        {
            if (groupValue == "#useraction#")
            {
                return userActionGroupName;
            }
            else
            {
                return groupValue;
            }
        }

        /// <summary>
        /// A null value, or the localized "none" text that getValue shows for an unassigned hotkey,
        /// clears the binding. Any other value is stored only if the resolver's TryAssign accepts
        /// it, and then the clear button is enabled. If TryAssign refuses, the code is left as it
        /// was, and the row refresh below shows the previous hotkey again. SettingsChanged fires in
        /// every case, even when nothing changed.
        /// </summary>
        private void OnCellEdited(object sender, GridItem item, int index, object value, int comboIndex)
        {
            HotkeyRowItem item2 = item as HotkeyRowItem;
            if (item2 == null)
                return;
            if (value != null && value.ToString() != Localization.Localizer.getProperty("property.hotkeyManager.noneHotkey"))
            {
                if (hotKeyResolver.TryAssign(item2.Source.Action, value.ToString(), null))
                {
                    item2.Source.Action.HotKeyCode = value.ToString();
                    item2.Row.Cells[3].Disabled = false;
                }
            }
            else
                item2.Source.Action.HotKeyCode = null;
            item2.Row.RefreshAllCells(item2);
            table.RefreshView();
            if (SettingsChanged != null)
                SettingsChanged(null, null);
        }

        /// <summary>
        /// The index is the table column of the clicked button: 3 clears the hotkey, 4 edits the
        /// action's properties and 5 removes the action.
        /// </summary>
        private void OnCellButton(GridItem item, int index)
        {

            HotkeyRowItem item2 = item as HotkeyRowItem;

            switch (index)
            {
                // Clearing disables the clear button itself, since the row no longer has a hotkey.
                case 3: // set to default.
                    item2.Source.Action.HotKeyCode = null;
                    item2.Row.Cells[3].Disabled = true;
                    item2.Row.RefreshAllCells(item2);
                    break;
                case 4: // edit hotkey properties.
                    // Only IQuoteListener actions can be edited or removed; other actions ignore
                    // these buttons.
                    if (item2 != null && (item2.Source.Action is IQuoteListener))
                    {
                        ((IQuoteListener)item2.Source.Action).EditProperties();
                        item2.Row.RefreshAllCells((GridItem)item2);
                    }

                    break;
                case 5: // remove hotkey action.
                    if (item2 != null && (item2.Source.Action is IQuoteListener))
                    {
                        // The action is removed from the resolver first and then its row from the
                        // table, so both stay in step.
                        hotKeyResolver.RemoveUserAction((IQuoteListener)item2.Source.Action);
                        table.RemoveItem(item2.ItemId);
                    }

                    break;
            }

        }

        /// <summary>
        /// Gives each button cell its own CellFormat, so changing one cell's format does not touch
        /// the others. The hotkey cell's AllowSpecialKeys comes from the action when an item with a
        /// source and action is present, and is otherwise left at its default.
        /// </summary>
        private void SetupRowFormats(TreeRow row)
        {
            CellFormat sadg = new CellFormat();
            sadg.Image = clearImage;
            sadg.HoverImage = clearHoverImage;
            sadg.Style = 174;

            row.Cells[3].Format = sadg;

            sadg = new CellFormat();
            if (row.Item != null && ((HotkeyRowItem)row.Item).Source != null && ((HotkeyRowItem)row.Item).Source.Action != null)
                sadg.AllowSpecialKeys = ((HotkeyRowItem)row.Item).Source.Action.AllowSpecialHotkeys;
            row.Cells[2].Format = sadg;
            row.Cells[2].Disabled = false;
            sadg.Style = 29;

            sadg = new CellFormat();
            row.Cells[4].Format = sadg;
            sadg.Style = 174;
            sadg.Image = editImage;
            sadg.HoverImage = editHoverImage;

            sadg = new CellFormat();
            row.Cells[5].Format = sadg;
            sadg.Style = 174;
            sadg.Image = removeImage;
            sadg.HoverImage = removeHoverImage;
        }

        /// <summary>
        /// Rebuilds all rows. The resolver's group table is flattened into (group, action) pairs,
        /// with each group key's ToString used as the group name. User actions are then appended
        /// under the "#useraction#" key only when the trading privilege is held.
        /// </summary>
        private void LoadActions()
        {
            table.ClearItems();
            List<HotkeyRowSource> list = new List<HotkeyRowSource>();
            com.TalnoNor.Trading.IndexedHashtable userActionList = hotKeyResolver.GetActionsByGroup();
            for (int i = 0; i < userActionList.Count; i++)
            {
                object userActionType = userActionList.KeyOfIndex(i);
                List<PanelAction> array = userActionList.GeByIndex(i) as List<PanelAction>;
                // Entries whose value is not a List<PanelAction> are skipped, as are empty lists.
                if (array != null)
                {
                    if (array.Count > 0)
                    {
                        for (int j = 0; j < array.Count; j++)
                            list.Add(new HotkeyRowSource(userActionType.ToString(), array[j]));
                    }
                }
            }

            if (AppContext2.AppContext.CurrentUser().AccountingModule.HasPrivilege("FUNCTION_TRADING", null))
            {

                // Each user action is cast to PanelAction; this assumes every IQuoteListener the
                // resolver returns is also a PanelAction.
                List<IQuoteListener> userActionList2 = hotKeyResolver.GetUserActions();
                for (int k = 0; k < userActionList2.Count; k++)
                    list.Add(new HotkeyRowSource("#useraction#", (PanelAction)userActionList2[k]));

            }

            foreach (HotkeyRowSource itemInfo in list)
            {
                HotkeyRowItem item = new HotkeyRowItem(itemInfo);
                table.AddItem(item);
                SetupRowFormats(item.Row);

                // The clear button is enabled only when a hotkey is set. For example, an empty or
                // null HotKeyCode leaves cell 3 disabled.
                if (string.IsNullOrEmpty(item.Source.Action.HotKeyCode))
                    item.Row.Cells[3].Disabled = true;
                else
                    item.Row.Cells[3].Disabled = false;

                // Only user-action rows get active edit and remove buttons; edit further depends
                // on IsEditable.
                if (item.Source.Group == "#useraction#")
                {
                    item.Row.Cells[4].Disabled = !item.Source.Action.IsEditable;
                    item.Row.Cells[5].Disabled = false;
                }
            }
            // Sorts by the hidden SortIndex column and expands every group so all actions are
            // visible at once.
            table.Sort();
            table.ExpandAll(true);
        }

        /// <summary>
        /// Restores the snapshot taken in the constructor. Because initialHotKeyResolver still
        /// points to the original object, this also undoes edits made before a ResetToDefault.
        /// </summary>
        public void CancelChanges()
        {
            if (initialHotKeyResolver != null)
            {
                initialHotKeyResolver.RestoreState();
            }
        }

        /// <summary>
        /// Saves whichever resolver is current, which is the fresh default one after
        /// ResetToDefault.
        /// </summary>
        public void ApplyChanges()
        {
            HotKeyResolver.Save(hotKeyResolver);
        }

        /// <summary>
        /// Swaps in a new default resolver and rebuilds the table from it. SettingsChanged is not
        /// raised here.
        /// </summary>
        public void ResetToDefault(object sender, EventArgs e)
        {
            hotKeyResolver = new HotKeyResolver();
            LoadActions();
        }

        /// <summary>
        /// Picks an indicator and adds it as an AddIndicatorUserAction with no preset properties.
        /// The picker returns the class name plus display parts through out parameters, and the
        /// method stops when both parts are empty. For example, name "MA" and type "Trend" give the
        /// display name "MA (Trend)", while an empty type gives just "MA".
        /// </summary>
        private void OnAddIndicator(object sender, EventArgs e)
        {
            string userActionTypeName;
            string userActionName;
            string userActionClassName = Panels.IndicatorPicker.SelectIndicator(Localization.ComponentNames.wp_expanded, true, true, out userActionTypeName, out userActionName);

            if (string.IsNullOrEmpty(userActionName) && string.IsNullOrEmpty(userActionTypeName))
                return;

            string readerUserActionName = userActionName + (!string.IsNullOrEmpty(userActionTypeName) ? " (" + userActionTypeName + ")" : string.Empty);

            ArrayList properties = null;

            AddIndicatorUserAction newUserAction = new AddIndicatorUserAction(null);
            newUserAction.ClassName = userActionClassName;
            newUserAction.DisplayName = readerUserActionName;
            newUserAction.Properties = properties;

            hotKeyResolver.AddAction(newUserAction);
            AddUserAction(newUserAction);
        }

        /// <summary>
        /// Like OnAddIndicator, but first loads the indicator module so its input variables can be
        /// edited and stored on the action. If that dialog is declined, the module is disposed and
        /// nothing is added.
        /// </summary>
        private void OnQuickAddIndicator(object sender, EventArgs e)
        {
            string userActionTypeName;
            string userActionName;
            string userActionClassName = Panels.IndicatorPicker.SelectIndicator(Localization.ComponentNames.wp_expanded, true, true, out userActionTypeName, out userActionName);

            if (string.IsNullOrEmpty(userActionName) && string.IsNullOrEmpty(userActionTypeName))
                return;

            string readerUserActionName = userActionName + (!string.IsNullOrEmpty(userActionTypeName) ? " (" + userActionTypeName + ")" : string.Empty);


            ArrayList properties = null;
            Indicators.UserIndicatorModule indicatorModule = AppContext2.AppContext.CurrentUser().AccountingModule.GetIndicatorModule(userActionClassName);
            if (indicatorModule is Orders2.InputVariableHelper)
            {
                if (!Ui3.ActionDispatcher.ShowDialog(new Ui2.ColumnsDialogRequest(((Orders2.InputVariableHelper)indicatorModule).Properties, (Orders2.InputVariableHelper)indicatorModule, Ui2.ColumnsDialogKind.Edit)))
                {
                    indicatorModule.Dispose();
                    return;
                }

                // Properties are read from the module before it is disposed. The module is
                // disposed on every path where it is non-null.
                properties = ((Orders2.InputVariableHelper)indicatorModule).Properties;
                indicatorModule.Dispose();
            }
            else if (indicatorModule != null)
                indicatorModule.Dispose();

            QuickAddIndicatorUserAction newUserAction = new QuickAddIndicatorUserAction(null);
            newUserAction.ClassName = userActionClassName;
            newUserAction.DisplayName = readerUserActionName;
            newUserAction.Properties = properties;

            hotKeyResolver.AddAction(newUserAction);
            AddUserAction(newUserAction);
        }

        /// <summary>
        /// Adds one user-action row without rebuilding the table. The row's cells are refreshed
        /// from the item before the formats are applied. Edit is enabled only for IsEditable
        /// actions, remove always.
        /// </summary>
        private void AddUserAction(PanelAction newUserAction)
        {
            HotkeyRowItem item = new HotkeyRowItem(new HotkeyRowSource("#useraction#", newUserAction));
            table.AddItem(item);

            item.Row.RefreshAllCells(item);

            SetupRowFormats(item.Row);

            item.Row.Cells[2].Disabled = false;
            item.Row.Cells[4].Disabled = !newUserAction.IsEditable;
            item.Row.Cells[5].Disabled = false;

            // Expands the row's group, updates the layout and then scrolls, so the new row can be
            // seen.
            table.ExpandRow(item.Row);
            table.UpdateLayout();
            table.ScrollToRow(item.Row);

            if (SettingsChanged != null)
                SettingsChanged(null, null);
        }

        /// <summary>
        /// The order action is registered with the resolver before its properties are edited, and
        /// its row is added afterwards.
        /// </summary>
        private void OnPlaceOrder(object sender, EventArgs e)
        {
            CreateOrderAction newOrderAction = new CreateOrderAction();
            hotKeyResolver.AddAction(newOrderAction);
            newOrderAction.EditProperties();

            AddUserAction(newOrderAction);
        }

        /// <summary>
        /// Creates the menu items, the add and reset buttons, the picture box and the panel that
        /// holds the table. It also wires the menu Click handlers and the reset button to
        /// ResetToDefault.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotkeyManagerControl));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.placeOrderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addIndicatorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quickAddIndicatorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addUserActionButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.resetToDefaultButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.tablePanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.addUserActionButton)).BeginInit();
            this.SuspendLayout();
            // 
            // tablePanel
            // 
            this.tablePanel.Location = new System.Drawing.Point(0, 0);
            this.tablePanel.Size = new System.Drawing.Size(435, 400);
            // 
            // pictureBox1
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox.Location = new System.Drawing.Point(8, 316);
            this.pictureBox.Name = "pictureBox1";
            this.pictureBox.Size = new System.Drawing.Size(19, 18);
            this.pictureBox.TabIndex = 20;
            this.pictureBox.TabStop = false;
            // 
            // placeOrderToolStripMenuItem
            // 
            this.placeOrderMenuItem.Name = "placeOrderToolStripMenuItem";
            this.placeOrderMenuItem.Size = new System.Drawing.Size(207, 22);
            this.placeOrderMenuItem.Text = "Place order";
            this.placeOrderMenuItem.Click += OnPlaceOrder;
            // 
            // addIndicatorItem
            // 
            this.addIndicatorMenuItem.Name = "addIndicatorItem";
            this.addIndicatorMenuItem.Size = new System.Drawing.Size(207, 22);
            this.addIndicatorMenuItem.Text = "Add Indicator";
            this.addIndicatorMenuItem.Click += OnAddIndicator;
            // 
            // quickAddIndicatorItem
            // 
            this.quickAddIndicatorMenuItem.Name = "quickAddIndicatorItem";
            this.quickAddIndicatorMenuItem.Size = new System.Drawing.Size(207, 22);
            this.quickAddIndicatorMenuItem.Text = "Quick add Indicator";
            this.quickAddIndicatorMenuItem.Click += OnQuickAddIndicator;
            // 
            // addUserActionButton
            // 
            this.addUserActionButton.Checked = false;
            this.addUserActionButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.addUserActionButton.Font = new System.Drawing.Font("Arial", 11.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.addUserActionButton.Image = null;
            this.addUserActionButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.addUserActionButton.Location = new System.Drawing.Point(0, 0);
            this.addUserActionButton.MinimumDropDownSize = new System.Drawing.Size(0, 5);
            this.addUserActionButton.StandartContextMenuBehaviour = true;
            this.addUserActionButton.TabIndex = 21;
            this.addUserActionButton.TabStop = true;
            this.addUserActionButton.Tooltip = null;
            this.addUserActionButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.addUserActionButton.ShowSubItems = true;
            this.addUserActionButton.AutoExpandOnClick = true;
            this.addUserActionButton.AutoSize = false;
            this.addUserActionButton.Size = new System.Drawing.Size(48, 21);
            this.addUserActionButton.Text = "";
            // 
            // butSetToDefault
            // 
            this.resetToDefaultButton.Location = new System.Drawing.Point(324, 0);
            this.resetToDefaultButton.TabIndex = 21;
            this.resetToDefaultButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.resetToDefaultButton.AutoSize = false;
            this.resetToDefaultButton.Size = new System.Drawing.Size(98, 21);
            this.resetToDefaultButton.Text = "Reset to default";
            this.resetToDefaultButton.Name = "butSetToDefault";
            this.resetToDefaultButton.Click += new System.EventHandler(this.ResetToDefault);
            // 
            // HotkeyManager
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.resetToDefaultButton);
            this.Controls.Add(addUserActionButton);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.tablePanel);
            this.Name = "HotkeyManager";
            this.Size = new System.Drawing.Size(435, 342);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.addUserActionButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the control's own Visible property.
        /// </summary>
        bool Ui3.IVisibleControl.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }
    }

    public partial class HotkeyRowItem : AccountsPanel.ItemBase, Contracts.IQuickTableItem, System.IDisposable
    {
        private static int itemCounter;
        /// <summary>
        /// Comparison type per column index: six string columns, then INT for column 6, which holds
        /// the numeric SortIndex.
        /// </summary>
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] columnTypes;

        /// <summary>
        /// Valid for column indexes 0 to 6; any other index goes past the array's bounds.
        /// </summary>
        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnTypes[columnIndex];
        }

        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// The label is the ToString of getValue, and the raw value is also handed back through the
        /// out parameter.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return value.ToString();
        }

        /// <summary>
        /// Column map: 0 group key, 1 action text (ToString for IQuoteListener actions, otherwise
        /// the description), 2 hotkey or the localized "none" text, 3 to 5 empty because those
        /// cells show button images only, and 6 the SortIndex. Any other index returns an empty
        /// string.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return Source.Group;

                case 1:
                    if (Source.Action is IQuoteListener)
                    {
                        return Source.Action.ToString();
                    }
                    return Source.Action.GetDescription();

                case 2:
                    if (string.IsNullOrEmpty(Source.Action.HotKeyCode))
                    {
                        return Localization.Localizer.getProperty("property.hotkeyManager.noneHotkey");
                    }
                    return Source.Action.HotKeyCode;

                case 3:
                    return "";

                case 4:
                    return "";

                case 5:
                    return "";

                case 6:
                    return Source.Action.SortIndex;
            }
            return "";
        }

        /// <summary>
        /// Returns the static definition for column i, with Fixed set for the three button columns
        /// and the hidden sort column.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams columnParams = columns[i];
            if ((i == 3) || (i == 4) || (i == 5) || (i == 6))
                columnParams.Fixed = true;
            return columnParams;
        }

        public void Dispose()
        {
        }

        private static ColumnParams[] columns;
        /// <summary>
        /// Sets up seven columns to match the seven comparison types. Column 0 has width 0 because
        /// group names appear in the group headers, and the three 30-wide columns hold the button
        /// icons.
        /// </summary>
        static HotkeyRowItem()
        {
            HotkeyRowItem.itemCounter = 0;
            HotkeyRowItem.columnTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[] { com.TalnoNor.Trading.util.QuickTableComparingType.STRING, com.TalnoNor.Trading.util.QuickTableComparingType.STRING, com.TalnoNor.Trading.util.QuickTableComparingType.STRING, com.TalnoNor.Trading.util.QuickTableComparingType.STRING, com.TalnoNor.Trading.util.QuickTableComparingType.STRING, com.TalnoNor.Trading.util.QuickTableComparingType.STRING, com.TalnoNor.Trading.util.QuickTableComparingType.INT };
            HotkeyRowItem.columns = new ColumnParams[] { new ColumnParams("Properties.HotKeyManager.Group", 0, ColumnAlignment.None, false, false, true, false, false, 0, 30, ColumnFormat.SORTABLE, true), new ColumnParams("Properties.HotKeyManager.Action", 200, ColumnAlignment.None, false, true, false, false, false, 0, 30, ColumnFormat.SORTABLE, true), new ColumnParams("Properties.HotKeyManager.HotKey", 100, ColumnAlignment.None, false, true, false, false, false, 0, 30, ColumnFormat.SORTABLE, true), new ColumnParams("", 30, ColumnAlignment.None, false, true, false, false, false, 0, 30, ColumnFormat.SORTABLE, true), new ColumnParams("", 30, ColumnAlignment.None, false, true, false, false, false, 0, 30, ColumnFormat.SORTABLE, true), new ColumnParams("", 30, ColumnAlignment.None, false, true, false, false, false, 0, 30, ColumnFormat.SORTABLE, true), new ColumnParams("", 30, ColumnAlignment.None, false, false, false, false, false, 0, 30, ColumnFormat.SORTABLE, true) };
        }
    }
}
