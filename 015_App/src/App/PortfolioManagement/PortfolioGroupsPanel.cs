using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountSelection;
using App.Panels;
using App.PortfolioManagement.Orders;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using com.TalnoNor.Trading.util;
using OrderEntry2;
using PortfolioGroups;
using PortfolioModels;
using QuickTableControls;
using TableRow = QuickTableControls.TableRow;
using TooltipController = TooltipTypes.ToolTipR;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;
using PmGroup = PortfolioGroups.AccountGroup;
using GroupAccount = global::App.Portfolio.PortfolioSnapshot;

namespace App.PortfolioManagement
{
    /// <summary>
    /// Side panel listing portfolio groups in a QuickTable. Column 0 is the auto-rebalance toggle,
    /// 1 the name, 2 the assigned model, 3 the remove button; the handlers below switch on these
    /// indexes, so the column order must stay in step with them.
    /// </summary>
    class PortfolioGroupsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Raised on every selection change. The account argument is non-null only for the first
        /// selection after populate, and both arguments are null when nothing is selected.
        /// </summary>
        public event Action<PmGroup, PmAccount> GroupChanged;

        public event Func<PmAccount> SelectedAccountProvider;

        private Panel mainHeaderPanel;
        private AdvancedButton AddButton;
        private AdvancedButton GenerateOrdersButton;
        private AdvancedButton RebalanceButton;
        private AdvancedButton ReportButton;
        private PmAccount _saveAccount;

        public PortfolioGroupsPanel(global::Charting.AppContext app) : base(app)
        {
            isGroupButtonsEnabled = true;
            TopLevel = false;
            this.Dock = DockStyle.Fill;
            showTable = showTotals = false;
            hasToolBar = false;
            IsInitialized = false;
            this.Visible = true;
            isPositionsCurrentDecimal = true;
            hasWatchButtons = false;
            HasHeader = true;
            FormBorderStyle = FormBorderStyle.None;
            AllowDock = true;
            hasPosTable = false;
            hasMenuButtons = false;
            hasAddButtons = false;
            hasClearButton = false;
            this.Width = 300;
            this.SuspendLayout();
            PositionStore = new QuickTable();
            PositionStore.BindTable(new GroupTableItem(), this);
            PositionStore.linger = true;
            PositionStore.AllowTotal = false;
            PositionStore.AfterButtonItem += SearchControlOnOnItemChanged;
            PositionStore.haveheader = true;
            PositionStore.headertxt = PopupMenu;
            PositionStore.Dock = DockStyle.Fill;
            PositionStore.AmountText = SetAmountText;
            PositionStore.AfterEditItem += SearchControlOnOnTotalChanged;
            PositionStore.SelectionChanged += SearchControlOnSelectionChanged;
            PositionStore.KeyDown += SearchControlOnKeyDown;
            this.Controls.Add(PositionStore);

            mainHeaderPanel = new Panel();
            mainHeaderPanel.Dock = DockStyle.Top;
            mainHeaderPanel.Size = new Size(300, 26);
            this.Controls.Add(mainHeaderPanel);

            InitializeSearchControl(null, mainHeaderPanel);
            ShowToolBar = true;

            AddButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(AddButton)).BeginInit();
            AddButton.ImageAlign = ContentAlignment.MiddleCenter;
            AddButton.Location = new Point(1, 0);
            AddButton.Size = new Size(25, 25);
            AddButton.Style = AdvancedButtonStyle.ToolBar;
            AddButton.Click += AddGroupButtonOnClick;
            ((System.ComponentModel.ISupportInitialize)(AddButton)).EndInit();
            mainHeaderPanel.Controls.Add(AddButton);

            GenerateOrdersButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(GenerateOrdersButton)).BeginInit();
            GenerateOrdersButton.ImageAlign = ContentAlignment.MiddleCenter;
            GenerateOrdersButton.Location = new Point(40, 0);
            GenerateOrdersButton.Size = new Size(25, 25);
            GenerateOrdersButton.Style = AdvancedButtonStyle.ToolBar;
            GenerateOrdersButton.Click += GenerateOrdersButtonOnClick;
            ((System.ComponentModel.ISupportInitialize)(GenerateOrdersButton)).EndInit();
            mainHeaderPanel.Controls.Add(GenerateOrdersButton);

            RebalanceButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(RebalanceButton)).BeginInit();
            RebalanceButton.ImageAlign = ContentAlignment.MiddleCenter;
            RebalanceButton.Location = new Point(64, 0);
            RebalanceButton.Size = new Size(25, 25);
            RebalanceButton.Style = AdvancedButtonStyle.ToolBar;
            RebalanceButton.Click += RebalanceButtonOnClick;
            ((System.ComponentModel.ISupportInitialize)(RebalanceButton)).EndInit();
            mainHeaderPanel.Controls.Add(RebalanceButton);

            ReportButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(ReportButton)).BeginInit();
            ReportButton.ImageAlign = ContentAlignment.MiddleCenter;
            ReportButton.Location = new Point(89, 0);
            ReportButton.Size = new Size(25, 25);
            ReportButton.Style = AdvancedButtonStyle.ToolBar;
            ReportButton.Visible = false;
            ReportButton.Click += ReportButtonOnClick;
            ((System.ComponentModel.ISupportInitialize)(ReportButton)).EndInit();
            mainHeaderPanel.Controls.Add(ReportButton);

            this.ResumeLayout(false);

            PositionStore.tableColumns[3].draggable = true;

            ThemeChanged();
            Localize();

            if (FeatureToggles != null)
            {
                global::Charting.UserSession.Current.getMainCP().ModelSnapshot += OnModelChanged;
                global::Charting.UserSession.Current.getMainCP().ModelUpdated += OnModelUpdated;
                global::Charting.UserSession.Current.getMainCP().AccountsChanged += OnGroupSelected;
            }
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();

            ChangeGroupButtonsVisibility(!Utils.IsModelConnected());
        }

        private bool isGroupButtonsEnabled;

        private void ChangeGroupButtonsVisibility(bool enable)
        {
            if (isGroupButtonsEnabled == enable) return;

            isGroupButtonsEnabled = enable;

            GenerateOrdersButton.Enabled = enable;
            RebalanceButton.Enabled = enable;
        }

        private void SearchControlOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete) return;
            
            // The selection is copied with ToList because each delete removes a row from the table
            // while the loop is still running.
            foreach (var item in PositionStore.SelectedRows.Cast<GroupTableItem>().Where((x) => x != null).ToList())
            {
                // Index 3 sends each selected group through the same confirm-and-delete path as
                // the remove button.
                SearchControlOnOnItemChanged(item, 3);
            }
        }

        private GroupManager GroupManager => global::Charting.UserSession.Current?.DCache?.DepthCache?.CurrentGroup?.EventSource;
        
        public override void populate()
        {
            base.populate();
            
            var selectedRow = PositionStore.SelectedTableRows.FirstOrDefault();
            // Captured before the rows are reset, so the account can be handed to the next
            // GroupChanged and then cleared. SelectedAccountProvider is invoked without a null
            // check, so a handler must be attached before populate runs.
            _saveAccount = SelectedAccountProvider.Invoke();
            
            PositionStore.ResetRows();

            var manager = GroupManager;
            if (manager == null) return;
            
            // Expansion is saved after ResetRows and before the rows are rebuilt, so RebuildGroups
            // below can restore it.
            PositionStore.SaveGroupExpansion();
            
            // Live-updating is held on for the whole batch of row creation and switched off only
            // after UpdateAllItems and RebuildGroups have run.
            PositionStore.IsLiveUpdating = true;
            foreach (var model in manager.GetGroups())
            {
                var temp = new GroupTableItem(model, global::Charting.AppContext.Instance.GetSettings());
                var row = PositionStore.GetOrCreateRow(new GroupTableItem(model, global::Charting.AppContext.Instance.GetSettings()));
                InitTableRow(row);
                row.RefreshColumns(temp);
            }

            PositionStore.UpdateAllItems(false);
            PositionStore.RebuildGroups(null);
            PositionStore.IsLiveUpdating = false;
            PositionStore.RequestRepaint();

            // Reselects the row that was selected before the reset, or else the first row, so
            // GroupChanged fires with a group after every reload when any rows exist.
            if (selectedRow != null) PositionStore.SelectItem(selectedRow);
            else
            {
                if (PositionStore.Rows.Count > 0) PositionStore.SelectItem(PositionStore.Rows[0]);
            }
        }

        private void SearchControlOnSelectionChanged(object sender, EventArgs e)
        {
            if (PositionStore.SelectedRows.Count > 0)
            {
                // The saved account goes out with the first group selected after populate only.
                // Later selections send a null account.
                GroupChanged?.Invoke(((GroupTableItem)PositionStore.SelectedRows[0]).Model, _saveAccount);
                _saveAccount = null;
                return;
            }

            GroupChanged?.Invoke(null, null);
        }
        
        private void SearchControlOnOnItemChanged(ITableItem item, int index)
        {
            if (!(item is GroupTableItem row)) return;
            
            if (row.Model == null) return;

            switch (index)
            {
                // Pressing the rebalance cell never changes the group. It shows a warning, worded
                // by whether a model is assigned (-1 means none), and then resets the cell's style
                // and row colour.
                case 0:
                    if (row.Model.ModelId == -1) AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.Confiramtion.Rebalancing.NoModelAssignment"), null, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    else AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.Confiramtion.Rebalancing.RequiredChangeModel"), null, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                    
                    RevertGroupData();
                    return;
                case 3:
                    if (AdvancedMessageBox.ShowWithFocus($"{(global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.Confiramtion.DeleteGroup.Text"))} ({row.Model.Name})", global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.Confiramtion.DeleteGroup.Header"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Question, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None) ==
                        DialogResult.OK)
                    {
                        var manager = GroupManager;
                        if (manager != null)
                        {
                            // The group is closed before it is removed from the manager. The row
                            // is removed by the group's id, so it must match the key
                            // GetOrCreateRow used.
                            row.Model.RemoveAllAccounts();
                            manager.RemoveGroup(row.Model);
                            
                            PositionStore.RemoveRow(row.Model.Id.ToString());
                            return;
                        }
                        // Shown only when the user confirmed the delete but no manager could be
                        // reached; the row stays in the table.
                        AdvancedMessageBox.ShowErrorDialog("Can't find group manager. Try to connect.", null);
                    }
                    return;
            }
        }

        private void SearchControlOnOnTotalChanged(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            var row = item as GroupTableItem;
            var model = row?.Model;
            if (model == null) return;

            switch (index)
            {
                case 0:
                    // Values come from the cell editors: a bool for column 0, a string for column
                    // 1 and an int model id for column 2. Any other type throws here, except in
                    // column 2.
                    model.setAutoRebalance((bool)value);
                    break;
                case 1: 
                    model.Rename((string)value);
                    break;
                case 2:
                    if (value is int modelId)
                    {
                        // Choosing the model that is already assigned returns early, so the
                        // attention marker and the repaint are skipped.
                        if (modelId == model.ModelId) return;
                        
                        model.SetModel(modelId);
                        // ModelHasBeenChanged styles the edited row and then clears the selection.
                        ModelHasBeenChanged(row.Row);
                    }
                    break;
            }
            row.Row.RefreshColumns(row);
            PositionStore.RequestRepaint();
        }
        
        private void ReportButtonOnClick(object sender, EventArgs e)
        {
            AdvancedMessageBox.ShowErrorDialog("Not Implemented", null);
        }

        private void RebalanceButtonOnClick(object sender, EventArgs e)
        {
            RunAction();
        }

        private void GenerateOrdersButtonOnClick(object sender, EventArgs e)
        {
            RunAction();
        }

        private void AddGroupButtonOnClick(object sender, EventArgs e)
        {
            var groupManager = GroupManager;
            if (groupManager == null)
            {
                AdvancedMessageBox.ShowErrorDialog("Can't find group manager. Try to connect.", null);
                return;
            }
            
            // addGroup creates the group in the manager first, and the new row is then styled like
            // the rows that populate builds.
            InitTableRow(PositionStore.GetOrCreateRow(new GroupTableItem(groupManager.AddNumberedGroup(), global::Charting.AppContext.Instance.GetSettings())));
        }

        /// <summary>
        /// Sets the editor for each column from its index: 4 for the toggle, 3 for the name, 27 for
        /// the model combo, and 174 for the icon button. Rows with no model are left unstyled.
        /// </summary>
        private void InitTableRow(TableRow row)
        {
            if ((row?.Item as GroupTableItem)?.Model == null) return;
            
            for (var i = 0; i < PositionStore.tableColumns.Count; i++)
            {
                CellStyle col = null;

                switch (i)
                {
                    case 0:
                        col = new CellStyle
                        {
                            Kind = 4
                        };
                        break;
                    case 1:
                        col = new CellStyle
                        {
                            Kind = 3
                        };
                        break;
                    case 2:
                        col = new CellStyle
                        {
                            Kind = 27,
                            ItemObjects = new List<object>()
                        };
                        // The first combo entry, "None", carries id -1, the same value the code
                        // treats as "no model assigned".
                        col.ItemObjects.Add(new ComboItem(global::Charting.Localization2.Translate("AdditionalProperty.None"), -1));
                        // The model list is read again on every call, so restyling rows after a
                        // model event picks up new or renamed models.
                        foreach (var model in PmGroup.GetAllModels())
                        {
                            col.ItemObjects.Add(new ComboItem(model.Name, model.PortfolioId));
                        }
                        break;
                    case 3:
                        col = new CellStyle
                        {
                            Kind = 174,
                            Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false),
                            HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false)
                        };
                        break;
                }

                // The cell's style and editability come from the last call to this method, so
                // later calls overwrite earlier styling.
                row.Cells[i, true].IsEnabled = false;
				row.Cells[i, true].Style = col;
            }
        }

        private void RevertGroupData()
        {
            var row = PositionStore.SelectedTableRows.FirstOrDefault();
            if (row == null) return;

            var col = new CellStyle
            {
                Kind = 4
            };

            // Puts column 0 back to a plain toggle and clears the warning colour that
            // ModelHasBeenChanged sets.
            row.Cells[0, true].IsEnabled = false;
            row.Cells[0, true].Style = col;
            row.BackColor = Color.Empty;
        }

        private void ModelHasBeenChanged(TableRow row)
        {
            if (row == null) return;

            var col = new CellStyle
            {
                Kind = 174,
                Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_attention_default.png", false),
                HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_attention_hover.png", false)
            };

            row.Cells[0, true].IsEnabled = false;
            row.Cells[0, true].Style = col;
            // The orange background and attention icon mark that the group's model changed and a
            // rebalance is needed. The cell's button press then leads to the warning in
            // SearchControlOnOnItemChanged.
            row.BackColor = Color.FromArgb(255, 179, 0);

            PositionStore.ClearSelectedItems();
        }
        
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                base.ShowToolBar = value;

                if (mainHeaderPanel != null)
                {
                    mainHeaderPanel.Visible = value;
                }

                // The search control is placed into the header panel only while the toolbar is
                // shown. This setter runs in the constructor, when mainHeaderPanel may not exist
                // yet, which is why it checks for null.
                SetUpSearchControl(null, ShowToolBar ? mainHeaderPanel : null, false);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            
            // The null checks matter because the base constructor may call ThemeChanged before
            // these buttons are created.
            if (AddButton != null) AddButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
            if (GenerateOrdersButton != null) GenerateOrdersButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("portfolio_management.groups.16x16_generate_orders.png", false);
            if (RebalanceButton != null) RebalanceButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("portfolio_management.groups.16x16_rebalance.png", false);
            if (ReportButton != null) ReportButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("portfolio_management.groups.16x16_reports.png", false);

            if (PositionStore != null)
            {
                foreach (var row in PositionStore.Rows)
                {
                    // This assumes every row already has a column 3 style from InitTableRow,
                    // otherwise QuickCol is null here.
                    row.Cells[3, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    row.Cells[3, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                }
            }
        }

        public override void Localize()
        {
            base.Localize();
            
            TooltipController.Instance().SetToolTip(AddButton, global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.AddButton.Tooltip"), false, false);
            TooltipController.Instance().SetToolTip(GenerateOrdersButton, global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.GenerateOrdersButton.Tooltip"), false, false);
            TooltipController.Instance().SetToolTip(RebalanceButton, global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.RebalanceButton.Tooltip"), false, false);
            TooltipController.Instance().SetToolTip(ReportButton, global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.ReportsButton.Tooltip"), false, false);

            if (PositionStore != null)
            {
                PositionStore.emptyText = global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.QuickTable.EmptyTableText");
            }
        }

        public override string PanelHeader => global::Charting.Localization2.Translate("panel.PortfolioManagement.GroupsPanel.Header");

        public override string ToString()
        {
            return "PortfolioGroupsPanel";
        }

        public override void destroy()
        {
            if (FeatureToggles != null)
            {
                // The same three listeners that were added in the constructor must be removed
                // here, or the shared provider keeps this panel alive.
                global::Charting.UserSession.Current.getMainCP().ModelSnapshot -= OnModelChanged;
                global::Charting.UserSession.Current.getMainCP().ModelUpdated -= OnModelUpdated;
                global::Charting.UserSession.Current.getMainCP().AccountsChanged -= OnGroupSelected;
            }

            if (PositionStore != null)
            {
                PositionStore.AfterEditItem -= SearchControlOnOnTotalChanged;
                PositionStore.SelectionChanged -= SearchControlOnSelectionChanged;
                PositionStore.AfterButtonItem -= SearchControlOnOnItemChanged;
            }
            
            base.destroy();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList lst = base.Properties;
                    
                // The width is saved as a hidden property and read back in callBack. An empty
                // table gives nothing to restore the width from, so the width is kept this way.
                lst.Add(new PropertyItem("GroupsPanelWidth", this.Width, 0, "property.hidden"));

                return lst;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            Object val = PropertyItem.Find(properties, "GroupsPanelWidth")?.Value;

            // A missing value, or one that is not a boxed int, keeps the current width.
            if (val is int)
            {
                int v = (int)val;
                    
                this.Width = v;
            }
        }

        private void RunAction()
        {
            GroupEditor.OpenEditor(FeatureToggles);
        }
        
        #region GroupsEvents
        
        private void OnModelChanged(GroupAccount model)
        {
            foreach (var row in PositionStore.Rows)
            {
                if ((row?.Item as GroupTableItem)?.Model == null) continue;
                InitTableRow(row);
                // A group whose model changed has its selection reset to -1 ("None"). The -1
                // differs from any real id, so the early return for "same model" does not apply.
                if ((row.Item as GroupTableItem).Model.ModelId == model.PortfolioId) SearchControlOnOnTotalChanged(null, row.Item, 2, -1, -1);
            }
        }

        private void OnModelUpdated(GroupAccount model)
        {
            bool needRefresh = false;
            foreach (var row in PositionStore.Rows)
            {
                // Every row is restyled, so the model combo lists stay in step with the current
                // models. Only rows that use the updated model are refreshed.
                InitTableRow(row);
                if ((row.Item as GroupTableItem)?.Model != null && (row.Item as GroupTableItem).Model.ModelId == model.PortfolioId)
                {
                    row.RefreshColumns(row.Item);
                    needRefresh = true;
                }
            }

            if (needRefresh)
            {
                PositionStore.RequestRepaint();
            }
        }
        
        /// <summary>
        /// The groups-reloaded callback can arrive off the UI thread, so it is marshalled with
        /// BeginInvoke before populate touches the controls.
        /// </summary>
        private void OnGroupSelected()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    OnGroupSelected();
                }));
            }
            else populate();
        }
        
        #endregion
    }
}
