/*
 * Shows the selected account's margin figures in a grouped table and lets the user build a
 * portfolio of positions whose impact and after-trade effect appear beside the current values. A
 * MarginInfoCalculator owns all figures and positions. Its MarginInfoUpdated event runs
 * MarginInfoCalculator_MarginInfoUpdated, which rereads every row through GetMarginValue and
 * recolours it; SetMarginInfo then fills the margin labels and resizes the panels through
 * Table_RefreshMarginValues and AdjustBackPanels. Per-row visibility and order travel as
 * RowWrapperClass objects through Properties, callBack and WrapperRows. callBack only stores the
 * saved account, and the next populate selects it once the account list is filled.
 */
namespace Panels
{
    using AccountLookup;
    using AccountsPanel;
    using App.Assets;
    using AppSettings;
    using Calendar;
    using HotKeys;
    using InstrumentSearch;
    using Localization;
    using OrderEntry;
    using QuantityLevels;
    using QuickTables;
    using RssManagement;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.controls.cache;
    using com.TalnoNor.Trading.controls.panels;
    using com.TalnoNor.Trading.util;
    using LorbeVik.Cache;
    using LorbeVik.Cache.Instruments;

    [ControlName("MarginInfoPanel")]
    public class MarginInfoPanel : ApplicationPanel, IVerticalApplicationPanel
    {
        /// <summary>
        /// Selects which of the three figures GetMarginValue reads for a row key. Current maps to
        /// the calculator's plain figure (for most keys a property ending in Value), Impact to the
        /// property ending in Impact, and AfterTrade to the one ending in AfterTrade. This is how
        /// each margin row gets three numbers for one key.
        /// </summary>
        public enum MarginValueKind
        {
            Current,
            Impact,
            AfterTrade
        }

        #region Properties
        /// <summary>
        /// Besides the base flag, the setter shows or hides panel2, the strip holding the account
        /// selector, so hiding the toolbar also hides account switching. populate can later set
        /// panel2's visibility again on its own, from the number of accounts.
        /// </summary>
        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            set => panel2.Visible = base.ShowToolBar = value;
        }
        /// <summary>
        /// Exposes the margin table's row settings keyed by row Id. The getter skips rows whose
        /// localization key is excluded or that are Hidden. For each remaining row it builds a
        /// fresh RowWrapperClass, copies its fields and replays its Properties through callBack. A
        /// repeated Id keeps the last row, and an empty table yields an empty dictionary.
        /// </summary>
        public virtual Dictionary<string, RowPropertyClass> WrapperRows
        {
            get
            {
                Dictionary<string, RowPropertyClass> outputDictionary = new Dictionary<string, RowPropertyClass>();
                List<RowWrapperClass> marginWrapperRows = GetMarginWrapperRows();
                for (int index = 0; index < marginWrapperRows.Count; ++index)
                {
                    if (!Localizer.IsKeyExcluded(marginWrapperRows[index].LocalizationKey) && !marginWrapperRows[index].Hidden)
                    {
                        RowWrapperClass rowWrapperClass = new RowWrapperClass();
                        rowWrapperClass.Group = marginWrapperRows[index].Group;
                        rowWrapperClass.Hidden = marginWrapperRows[index].Hidden;
                        rowWrapperClass.Id = marginWrapperRows[index].Id;
                        rowWrapperClass.localizationKey = marginWrapperRows[index].localizationKey;
                        rowWrapperClass.LocalizationKey = marginWrapperRows[index].LocalizationKey;
                        rowWrapperClass.callBack(marginWrapperRows[index].Properties);
                        rowWrapperClass.SortIndex = marginWrapperRows[index].SortIndex;
                        rowWrapperClass.tooltipKey = marginWrapperRows[index].tooltipKey;
                        rowWrapperClass.visible = marginWrapperRows[index].visible;
                        outputDictionary[rowWrapperClass.Id] = rowWrapperClass;
                    }
                }
                return outputDictionary;
            }
            set
            {
                // A null or empty dictionary is ignored, so the current row settings stay exactly
                // as they are.
                if (value == null || value.Count == 0)
                {
                    return;
                }
                
                List<RowWrapperClass> marginWrapperRows = GetMarginWrapperRows();
                for (int i = 0; i < marginWrapperRows.Count; i++)
                {
                    RowWrapperClass wrapper = marginWrapperRows[i];
                    RowPropertyClass source = null;
                    // Rows are matched on id. Wrappers with no entry in the incoming dictionary
                    // keep their current visibility, sort index and properties, and entries that
                    // match no row are dropped.
                    if (value.TryGetValue(wrapper.id, out source))
                    {
                        ApplyRowProperties(source, wrapper);
                    }
                }

                // Writing the wrappers back triggers a full recompute of the margin rows through
                // SetMarginWrapperRows. The custom sorter is then cleared, and finally the
                // calculator is asked to refresh its figures.
                SetMarginWrapperRows(marginWrapperRows);
                table.SetCustomSorter(null);

                if (marginInfoCalculator != null) marginInfoCalculator.UpdateMarginInfo();
            }
        }
        #endregion

        /// <summary>
        /// Top strip, 26 pixels high, holding the account selector. Its visibility also decides
        /// whether Table_RefreshMarginValues and AdjustBackPanels reserve 26 pixels for it.
        /// </summary>
        private Panel panel2;
        /// <summary>
        /// Hosts the margin table; its height is recomputed from the visible rows in
        /// Table_RefreshMarginValues.
        /// </summary>
        private Panel panelHeader;
        /// <summary>
        /// Strip under the margin table holding the add-position button and the refresh control.
        /// AdjustBackPanels shrinks it and hides its buttons when the panel is too short.
        /// </summary>
        private Panel BackPanel;
        /// <summary>
        /// Fills the remaining space with the grid of user-built portfolio positions.
        /// </summary>
        private Panel BackPanelRow2;
        /// <summary>
        /// Bottom strip with the initial and maintenance margin labels whose values SetMarginInfo
        /// writes.
        /// </summary>
        private Panel BackPanelRow3;
        private AdvancedPanel refreshSubPanel;
        private UserSelector accountSelect;
        private AdvancedButton addPortfolioPositionButton;
        private TimerRefreshControl refreshButton;
        private QuickTable2 portfolioTable;
        private AdvancedLabel initMarginLabel;
        private AdvancedLabel initMarginValue;
        private AdvancedLabel maintMarginLabel;
        private AdvancedLabel maintMarginValue;
        private AdvancedLabel emptyLabel;
        /// <summary>
        /// Source of every margin figure and holder of the portfolio positions. The panel
        /// subscribes to its MarginInfoUpdated and SelectedRiskPlanChanged events and disposes it
        /// in destroy.
        /// </summary>
        private MarginInfoCalculator marginInfoCalculator;
        /// <summary>
        /// Login read by callBack from saved settings. populate selects it once and then sets this
        /// field back to null.
        /// </summary>
        private string selectedAccountBeforeInitialize;
        /// <summary>
        /// Margin rows built by BuildMarginInfoItems. populate loads them into the table when the
        /// table is empty, and callBack applies saved wrappers to them too, so a later load uses
        /// the saved settings.
        /// </summary>
        private List<MarginInfoRow> displayItems;

        /// <summary>
        /// Builds the whole control tree and wires its events. The panel is hidden, not killed,
        /// when its account disconnects, and it can take part in account linking. The margin table
        /// is headerless, non-selectable and has no totals; the portfolio grid has a header and
        /// editable cells. The calculator is created after both grids, and InitMarginRows runs last
        /// because it does nothing unless table and the calculator are both set.
        /// </summary>
        public MarginInfoPanel(
            AppContext2.AppContext panel)
            : base(panel)
        {
            KillOnAccountDisconnect = false;
            HideOnAccountDisconnect = true;
            AllowAccountLinking = true;

            this.parentPanel = panel;
            ResizePanel(410, 450);
            AutoSize = false;
            MinimumSize = new Size(100, 100);

            allowAdjust = false;

            table = new QuickTable2();
            table.SetTableImplementation(new MarginInfoRow(), this);
            table.CanDeleteColumns = false;
            table.FixedLayout = true;
            table.showTableHeader = false;
            table.allowSelectRows = false;
            table.Dock = DockStyle.Fill;
            table.InvertColors = true;
            table.AllowTotal = false;
            table.showToolTipEnabled = false;
            table.showChangePanelButton = false;
            // Restoring default columns on the margin table goes to Table_restoreDefaultColumns,
            // which calls base.ResetToDefaults directly and so bypasses this class's override.
            table.restoreDefaultColumns += new EventHandler<EventArgs>(Table_restoreDefaultColumns);
            table.InvertColors = true;
            table.PanelMenu = toolStrip;
            table.lineOffset = 4;
            table.SortedColumnIndex = 5;
            table.ShowLinesBetweenColumns = true;
            table.showVerticalGridLines = true;
            table.ApplySort(null);
            table.IsLoading = false;
            table.FocusedElementChanged += new EventHandler(this_FocusedElementChanged);
            table.ConfigTable();
            CenterOnOwner();
            table.Dock = DockStyle.Fill;
            table.PanelMenu = toolStrip;
            table.AmountFormatter = new QuickTable2.AmountFormatterHandler(SetAmountText);
            BuildPopupMenu(true);

            panel2 = new Panel();
            panel2.Height = 26;
            panel2.Dock = DockStyle.Top;
            panel2.Visible = true;

            // The account selector replaces whatever the base class had in LookupControls and
            // becomes its only entry. Search and the clear button are turned off, so the selector
            // is used as a plain list of accounts.
            accountSelect = new UserSelector(parentPanel.FunctionAccess);
            accountSelect.AutoSizeWidth = true;
            accountSelect.Location = new Point(0, 0);
            accountSelect.Lookup.ShowClearButton = false;
            accountSelect.LookupControl.AllowSearch = false;
            accountSelect.UserChanged += new EventHandler(accountSelect_UserChanged);
            accountSelect.UpdateTooltip();
            panel2.Controls.Add(accountSelect);
            LookupControls.Clear();
            LookupControls.Add(accountSelect.LookupControl);
            accountSelect.Visible = true;

            BackPanel = new Panel();
            BackPanel.Height = 30;
            BackPanel.Dock = DockStyle.Top;
            BackPanel.Visible = true;

            BackPanelRow2 = new Panel();
            BackPanelRow2.Height = 220;
            BackPanelRow2.Dock = DockStyle.Fill;
            BackPanelRow2.Visible = true;

            BackPanelRow3 = new Panel();
            BackPanelRow3.Height = 20;
            BackPanelRow3.Dock = DockStyle.Bottom;
            BackPanelRow3.Visible = true;

            panelHeader = new Panel();
            panelHeader.Height = 252;
            panelHeader.Dock = DockStyle.Top;
            panelHeader.Visible = true;
            panelHeader.BringToFront();

            // The fill panel is added first so that the docked panels claim their edges before it.
            // With panel2 added last, the stack reads from the top: panel2, panelHeader with the
            // margin table, BackPanel, then the portfolio grid filling the space above
            // BackPanelRow3 at the bottom.
            panelHeader.Controls.Add(table);
            this.Controls.Add(BackPanelRow2);
            this.Controls.Add(BackPanelRow3);
            this.Controls.Add(BackPanel);
            this.Controls.Add(panelHeader);
            this.Controls.Add(panel2);

            portfolioTable = new QuickTable2();
            portfolioTable.SetTableImplementation(new PortfolioPositionRow(), this);
            portfolioTable.showTableHeader = true;
            portfolioTable.InvertColors = true;
            portfolioTable.CanBanColumns = false;
            portfolioTable.CanDeleteColumns = false;
            portfolioTable.Dock = DockStyle.Fill;
            // Cell edits go to this_OnEditByUser and cell buttons to this_OnRemoveClick. A double
            // click on an empty area opens the instrument picker through
            // PortfolioTable_MouseDoubleClick.
            portfolioTable.AfterEdit += new QuickTable2.CellEditedHandler(this_OnEditByUser);
            portfolioTable.AfterButton += new QuickTable2.CellButtonHandler(this_OnRemoveClick);
            portfolioTable.MouseDoubleClick += new MouseEventHandler(PortfolioTable_MouseDoubleClick);
            portfolioTable.restoreDefaultColumns += new EventHandler<EventArgs>(PortfolioTable_restoreDefaultColumns);

            // Column 6 holds the product type. It is shown in display position 3, and only when
            // Utils.ShowProductTypeColumn is set. PortfolioTable_restoreDefaultColumns repeats
            // both lines, and ReInitialize repeats the Hidden rule, so the rule survives a restore
            // and a re-initialization.
            portfolioTable.tableColumns[6].DisplayIndex = 3;
            portfolioTable.tableColumns[6].Hidden = !Utils.ShowProductTypeColumn;
            
            portfolioTable.ConfigTable();
            portfolioTable.UpdateTableHeader();
            BackPanelRow2.Controls.Add(portfolioTable);

            addPortfolioPositionButton = new AdvancedButton();
            addPortfolioPositionButton.AccessibleRole = AccessibleRole.PushButton;
            addPortfolioPositionButton.Checked = false;
            addPortfolioPositionButton.Cursor = Cursors.Default;
            addPortfolioPositionButton.DialogResult = DialogResult.Cancel;
            addPortfolioPositionButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            addPortfolioPositionButton.ImageAlign = ContentAlignment.MiddleCenter;
            addPortfolioPositionButton.Location = new Point(0, 5);
            addPortfolioPositionButton.MinimumDropDownSize = new Size(0, 0);
            addPortfolioPositionButton.Name = "butAddPortfolioPosition";
            addPortfolioPositionButton.Size = new Size(45, 25);
            addPortfolioPositionButton.StandartContextMenuBehaviour = false;
            addPortfolioPositionButton.TabIndex = 111;
            addPortfolioPositionButton.AdvancedButtonStyle = AdvancedButtonStyle.OrderMenu;
            BackPanel.Controls.Add(addPortfolioPositionButton);
            // Clicking the button opens the instrument picker; the chosen instrument is then added
            // on a worker thread by AddPositionToPortfolio.
            addPortfolioPositionButton.Click += new EventHandler(OnAddPositionClick);

            refreshSubPanel = new AdvancedPanel();
            refreshSubPanel.BackColor = Color.Transparent;
            refreshSubPanel.Height = 25;
            refreshSubPanel.Padding = new Padding(0, 3, 0, 3);
            refreshSubPanel.Dock = DockStyle.Bottom;
            BackPanel.Controls.Add(refreshSubPanel);

            // Clicking the refresh control asks the calculator for fresh figures. Its Progress is
            // set from the calculator in MarginInfoCalculator_SelectedRiskPlanChanged.
            refreshButton = new TimerRefreshControl(30f, 1f);
            refreshButton.Size = new Size(18, 18);
            refreshButton.Dock = DockStyle.Right;
            refreshButton.Click += new EventHandler(this_OnRefreshMarginRequirements);
            refreshButton.TabStop = false;
            refreshButton.Visible = true;
            refreshSubPanel.Controls.Add(refreshButton);

            initMarginLabel = new AdvancedLabel();
            initMarginLabel.BorderStyle = BorderStyle.None;
            initMarginLabel.Dock = DockStyle.Left;
            initMarginLabel.Name = "InitMarginLabel: ";
            initMarginLabel.Padding = new Padding(3, 5, 1, 1);
            initMarginLabel.TabIndex = 7;
            initMarginLabel.WordWrap = false;
            initMarginLabel.AutoSize = true;

            initMarginValue = new AdvancedLabel();
            initMarginValue.Text = "10 000 USD";
            initMarginValue.BorderStyle = BorderStyle.None;
            initMarginValue.Dock = DockStyle.Left;
            initMarginValue.Name = "InitMarginValue";
            initMarginValue.Padding = new Padding(3, 5, 1, 1);
            initMarginValue.TabIndex = 8;
            initMarginValue.WordWrap = false;
            initMarginValue.AutoSize = true;

            emptyLabel = new AdvancedLabel();
            emptyLabel.Text = "";
            emptyLabel.BorderStyle = BorderStyle.None;
            emptyLabel.Width = 40;
            emptyLabel.Dock = DockStyle.Left;
            emptyLabel.Name = "EmptyLabel";
            emptyLabel.Padding = new Padding(3, 5, 1, 1);
            emptyLabel.TabIndex = 9;
            emptyLabel.WordWrap = false;
            emptyLabel.AutoSize = false;

            maintMarginLabel = new AdvancedLabel();
            maintMarginLabel.BorderStyle = BorderStyle.None;
            maintMarginLabel.Dock = DockStyle.Left;
            maintMarginLabel.Name = "MaintMarginLabel";
            maintMarginLabel.Padding = new Padding(3, 5, 1, 1);
            maintMarginLabel.TabIndex = 10;
            maintMarginLabel.WordWrap = false;
            maintMarginLabel.AutoSize = true;

            maintMarginValue = new AdvancedLabel();
            maintMarginValue.Text = "10 000 USD";
            maintMarginValue.BorderStyle = BorderStyle.None;
            maintMarginValue.Dock = DockStyle.Left;
            maintMarginValue.Name = "MaintMarginValue";
            maintMarginValue.Padding = new Padding(3, 5, 1, 1);
            maintMarginValue.TabIndex = 11;
            maintMarginValue.WordWrap = false;
            maintMarginValue.AutoSize = true;

            // The left-docked labels are added in reverse, since the last added control takes the
            // leftmost edge. They therefore read: init label, init value, a 40-pixel spacer, maint
            // label, maint value.
            BackPanelRow3.Controls.Add(maintMarginValue);
            BackPanelRow3.Controls.Add(maintMarginLabel);
            BackPanelRow3.Controls.Add(emptyLabel);
            BackPanelRow3.Controls.Add(initMarginValue);
            BackPanelRow3.Controls.Add(initMarginLabel);

            // Both calculator events are routed to this panel. The MarginInfoUpdated handler
            // checks InvokeRequired, so it copes with being raised off the UI thread.
            marginInfoCalculator = new MarginInfoCalculator();
            marginInfoCalculator.MarginInfoUpdated += new MarginInfoCalculator.MarginInfoUpdatedDelegate(MarginInfoCalculator_MarginInfoUpdated);
            marginInfoCalculator.SelectedRiskPlanChanged += new MarginInfoCalculator.SelectedRiskPlanChangedDelegate(MarginInfoCalculator_SelectedRiskPlanChanged);

            // InitMarginRows only builds displayItems; the rows reach the table later, in
            // populate. Localize then sets the label texts and tooltips.
            InitMarginRows();
            Localize();
            HelpTopic = "panel.MarginInfo.helpIndex";
        }

        private void Table_restoreDefaultColumns(object sender, EventArgs e)
        {
            base.ResetToDefaults();
        }

        /// <summary>
        /// Entry point for calculator updates, also called directly by SetMarginWrapperRows. It
        /// first refreshes the portfolio rows and the margin rows' values and colours, then runs
        /// SetMarginInfo on the UI thread. Invoke is synchronous, so a calling worker thread waits
        /// until the labels and sizes have been set.
        /// </summary>
        private void MarginInfoCalculator_MarginInfoUpdated()
        {
            MarginInfoCalculator_MarginInfoUpdated_Internal();
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate ()
                {
                    SetMarginInfo();
                });
                return;
            }
            SetMarginInfo();
        }
        /// <summary>
        /// Rereads all three figures for every margin row from the calculator. It then picks the
        /// foreground colours of column 2 (impact) and column 3 (after-trade), sets Enabled from
        /// the wrapper's visible flag and notifies the row's listeners. After the loop the table
        /// removes hidden rows and redraws. Portfolio rows are only told to refresh themselves.
        /// </summary>
        private void MarginInfoCalculator_MarginInfoUpdated_Internal()
        {
            for (int i = 0; i < portfolioTable.Rows.Count; i++)
            {
                PortfolioPositionRow portfolioRow = portfolioTable.Rows[i].Tag as PortfolioPositionRow;
                if (portfolioRow != null)
                {
                    portfolioRow.fireUpdate();
                }
            }

            //уровень строк MarginTable
            for (int i = 0; i < table.Rows.Count; i++)
            {
                var marginInfoItem = table.Rows[i].Tag as MarginInfoRow;
                if (marginInfoItem != null)
                {
                    marginInfoItem.CurrentValue = GetMarginValue(marginInfoCalculator, marginInfoItem.Key, MarginValueKind.Current);
                    marginInfoItem.ImpactValue = GetMarginValue(marginInfoCalculator, marginInfoItem.Key, MarginValueKind.Impact);
                    marginInfoItem.AfterTradeValue = GetMarginValue(marginInfoCalculator, marginInfoItem.Key, MarginValueKind.AfterTrade);
                    // The row's own impact is kept so that the default branch can leave column 2
                    // uncoloured for rows whose own figure did not change.
                    double imp = marginInfoItem.ImpactValue;

                    switch (marginInfoItem.Key)
                    {
                        case RowKey.StartMargin:
                        case RowKey.CurrentBalance:
                        case RowKey.BalancePlusAllRisks:
                        case RowKey.CreditValue:
                        case RowKey.LockedBalance:
                        case RowKey.CashBalance:
                        case RowKey.InterestRate:
                        case RowKey.EstimateValue:
                        case RowKey.MarginWarning:
                        case RowKey.BlockedForStocksNew:
                            {
                                // Both balance rows are coloured by the sign of the
                                // current-balance impact, not by their own impact. A positive
                                // impact gives the increment colours, a negative one the decrement
                                // colours, and zero clears both columns.
                                if (marginInfoItem.Key == RowKey.CurrentBalance || marginInfoItem.Key == RowKey.BalancePlusAllRisks)
                                {
                                    if (marginInfoCalculator.CurBalanceImpact > 0d)
                                    {
                                        marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = marginInfoItem.RowProperyClass.ImpactIncrementColor;
                                        marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = marginInfoItem.RowProperyClass.AfterTradeIncrementColor;
                                    }
                                    else if (marginInfoCalculator.CurBalanceImpact < 0d)
                                    {
                                        marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = marginInfoItem.RowProperyClass.ImpactDecrementColor;
                                        marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = marginInfoItem.RowProperyClass.AfterTradeDecrementColor;
                                    }
                                    else
                                    {
                                        marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = Color.Empty;
                                        marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = Color.Empty;
                                    }
                                }
                                else if (marginInfoItem.Key == RowKey.BlockedForStocksNew || marginInfoItem.Key == RowKey.StartMargin || marginInfoItem.Key == RowKey.MarginWarning || marginInfoItem.Key == RowKey.CashBalance)
                                {
                                    if (marginInfoCalculator.BlockedForStocksImpact > 0d)
                                    {
                                        marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = marginInfoItem.RowProperyClass.ImpactDecrementColor;
                                        marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = marginInfoItem.RowProperyClass.AfterTradeDecrementColor;
                                    }
                                    else
                                    {
                                        marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = Color.Empty;
                                        marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = Color.Empty;
                                    }
                                }
                                else
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = Color.Empty;
                                }
                                break;
                            }
                        // Every other key follows the sign of the available-margin impact.
                        // Example: an AvailableMarginImpact of -50 on a row whose own impact is 0
                        // leaves column 2 uncoloured but paints column 3 with
                        // AfterTradeDecrementColor. With a non-zero own impact, column 2 also gets
                        // ImpactDecrementColor.
                        default:
                            {
                                if (marginInfoCalculator.AvailableMarginImpact > 0d && imp != 0)
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = marginInfoItem.RowProperyClass.ImpactIncrementColor;
                                }
                                else if (marginInfoCalculator.AvailableMarginImpact < 0d && imp != 0)
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = marginInfoItem.RowProperyClass.ImpactDecrementColor;
                                }
                                else
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[2].ForeColor = Color.Empty;
                                }

                                if (marginInfoCalculator.AvailableMarginImpact > 0d)
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = marginInfoItem.RowProperyClass.AfterTradeIncrementColor;
                                }
                                else if (marginInfoCalculator.AvailableMarginImpact < 0d)
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = marginInfoItem.RowProperyClass.AfterTradeDecrementColor;
                                }
                                else
                                {
                                    marginInfoItem.ShowGridTable.ColumnsProperties[3].ForeColor = Color.Empty;
                                }
                                break;
                            }
                    }
                    // Enabled mirrors the wrapper's visible flag, which the saved settings and the
                    // WrapperRows setter control.
                    if (marginInfoItem.RowProperyClass.visible)
                    {
                        marginInfoItem.Enabled = true;
                    }
                    else
                    {
                        marginInfoItem.Enabled = false;
                    }

                    marginInfoItem.NotifyListeners();
                }
            }
            table.RemoveHiddenRows();
            table.UpdateVisibleRows();
            table.UpdateTable();
        }

        /// <summary>
        /// Изменение или перерасчет значений маржи в окне
        /// </summary>
        private void SetMarginInfo()
        {
            // Does nothing before the window handle exists, because the BeginInvoke below needs
            // one. It also does nothing while no calculator or no account is selected.
            if (!this.IsHandleCreated)
                return;
            if (marginInfoCalculator == null || marginInfoCalculator.selectedAccount == null)
                return;
            // For a multi-currency account with a selected asset balance, the balance of that name
            // formats the two values. Any other account uses its default asset balance.
            AssetBalance assetBalance = marginInfoCalculator.selectedAssetBalance != null &&  marginInfoCalculator.selectedAccount.AccountType == AccountType.MultiCurrency  ?
                marginInfoCalculator.selectedAccount.GetAssetBalanceByName(marginInfoCalculator.selectedAssetBalance.Name):marginInfoCalculator.selectedAccount.assetBalanceDefault;
            initMarginValue.Text = assetBalance.formatTruncatePrice(marginInfoCalculator.InitMargin);
            maintMarginValue.Text = assetBalance.formatTruncatePrice(marginInfoCalculator.MaintMargin);

            // Once the table has recomputed its cell minimum heights, the header resize is posted
            // to the UI queue with BeginInvoke, so it runs after the current call has finished.
            table.UpdateCellMinHeights(delegate(QuickTable2 qt)
            {
                panelHeader.BeginInvoke((MethodInvoker)delegate
                {
                    Table_RefreshMarginValues();
                });
            }, true);

            this.Refresh();
        }
        
        /// <summary>
        /// The override does nothing. The margin table's restore event still reaches the base
        /// reset, because Table_restoreDefaultColumns calls base.ResetToDefaults directly.
        /// </summary>
        public override void ResetToDefaults()
        {
        }

        /// <summary>
        /// After the base re-initialization, each position re-initializes itself and its
        /// product-type cell (column 6) is rebuilt, since the product-type list comes from the
        /// account's risk plan. Column 6 visibility is then reapplied, the grid is re-sorted and
        /// redrawn, and the calculator recomputes its figures.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();

            if (portfolioTable != null)
            {
                foreach (TreeRow gridRow in portfolioTable.Rows)
                {
                    (gridRow.Tag as PortfolioPositionRow)?.MarginInfoPortfolioItem?.ReInitialize();
                    PortfolioTable_RefreshCells(6, gridRow);
                }
                portfolioTable.tableColumns[6].Hidden = !Utils.ShowProductTypeColumn;
                portfolioTable.SetSort();
                portfolioTable.UpdateTable();
            }

            if (marginInfoCalculator != null)
                marginInfoCalculator.UpdateMarginInfo();
        }

        /// <summary>
        /// The null checks let this run after destroy has released the selector and the portfolio
        /// grid, or before a control has been created.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (accountSelect != null)
                accountSelect.UpdateTooltip();
            if (portfolioTable != null)
                portfolioTable.Localize();
            if (addPortfolioPositionButton != null)
                ToolTipHelper.ToolTipService().SetControlTooltip(addPortfolioPositionButton, Localizer.GetString("panel.MarginInfo.AddSymbol.tooltip"), false, false);
            if (initMarginLabel != null)
                initMarginLabel.Text = Localizer.GetString("panel.MarginInfo.InitMargin");
            if (maintMarginLabel != null)
                maintMarginLabel.Text = Localizer.GetString("panel.MarginInfo.MaintMargin");
            if (refreshButton != null)
                ToolTipHelper.ToolTipService().SetControlTooltip(refreshButton, Localizer.GetString("panel.newOrderEntry.RefreshMarginReq"), false, false);
        }

        /// <summary>
        /// A theme change reloads the remove-button icons in column 5 of every position row and the
        /// add button's icon, because both are taken from the current theme palette.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (portfolioTable != null)
            {
                portfolioTable.ThemeChanged();
                foreach (TreeRow gridRow in portfolioTable.Rows)
                {
                    PortfolioTable_RefreshCells(5, gridRow);
                }
            }
            if (addPortfolioPositionButton != null)
            {
                addPortfolioPositionButton.Image = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            }
        }

        /// <summary>
        /// Detaches every handler this panel attached before disposing the objects, so the
        /// selector, grids and calculator no longer call back into the panel during teardown. The
        /// margin table is only detached, and the refresh control is only unsubscribed.
        /// base.destroy comes last.
        /// </summary>
        public override void destroy()
        {
            if (accountSelect != null)
            {
                accountSelect.UserChanged -= new EventHandler(accountSelect_UserChanged);
                accountSelect.Dispose();
                accountSelect = null;
            }
            if (portfolioTable != null)
            {
                portfolioTable.AfterEdit -= new QuickTable2.CellEditedHandler(this_OnEditByUser);
                portfolioTable.AfterButton -= new QuickTable2.CellButtonHandler(this_OnRemoveClick);
                portfolioTable.MouseDoubleClick -= new MouseEventHandler(PortfolioTable_MouseDoubleClick);
                portfolioTable.Dispose();
                portfolioTable = null;
            }
            if (refreshButton != null)
            {
                refreshButton.Click -= new EventHandler(this_OnRefreshMarginRequirements);
            }

            if (marginInfoCalculator != null)
            {
                marginInfoCalculator.MarginInfoUpdated -= new MarginInfoCalculator.MarginInfoUpdatedDelegate(MarginInfoCalculator_MarginInfoUpdated);
                marginInfoCalculator.SelectedRiskPlanChanged -= new MarginInfoCalculator.SelectedRiskPlanChangedDelegate(MarginInfoCalculator_SelectedRiskPlanChanged);
                marginInfoCalculator.Dispose();
                marginInfoCalculator = null;
            }
            if (table != null)
            {
                table.FocusedElementChanged -= new EventHandler(this_FocusedElementChanged);
            }
            
            base.destroy();
        }

        /// <summary>
        /// The returned name, from ToString, is also the key passed to DefaultSettingsProvider in
        /// PortfolioTable_restoreDefaultColumns; the row-limit lookups pass the same text
        /// literally.
        /// </summary>
        public override string PanelHeader => Localizer.GetString("panel.MarginInfo");

        public override string ToString() => "MARGININFOPANEL";

        /// <summary>
        /// Each resize recomputes the margin header height and recalculates the account selector's
        /// width from the panel width.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (table != null)
            {
                Table_RefreshMarginValues();
            }
            if (accountSelect != null)
            {
                LayoutHelper.CalculateAndSetCorrectWidthOfControl(this.Width, accountSelect.Lookup,
                null, 200, 98);
            }
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            if (portfolioTable != null)
                portfolioTable.RefreshTotals();
        }

        /// <summary>
        /// Only the portfolio grid is refreshed here; margin rows are refreshed through the
        /// calculator's update event.
        /// </summary>
        public override void UpdateItemsAsync()
        {
            base.UpdateItemsAsync();

            if (portfolioTable != null)
            {
                portfolioTable.RefreshRows();
            }
        }

        /// <summary>
        /// Runs the row-limit check first, where a limit of -1 means no limit. If the portfolio
        /// holds more rows than the limit, every position row is cleared, an error is shown and
        /// nothing else is populated. Example: with a limit of 10, 11 rows clear the grid and 10
        /// rows pass. OnAddPositionClick uses &gt;= instead, so an eleventh row is refused before
        /// it can be added.
        /// </summary>
        public override void populate()
        {
            base.populate();

            int maxRowsLimit = WorkspaceRegistry.GetRowsLimitForGrid("MARGININFOPANEL", Utils.LimitKind.Rows);
            if (maxRowsLimit != -1 && this.portfolioTable.RowCount > maxRowsLimit)
            {
                portfolioTable.ClearRows();
                
                AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetString("error.Throtling.Rows", new string[] { Utils.GetPanelGroupName("MARGININFOPANEL") }, null), "Info");
                return;
            }

            if (table == null)
                return;

            // The margin rows are loaded only while the table is empty, so populate can run again
            // without duplicating rows.
            if(table.Rows.Count == 0)
            {
                Table_PopulateRows(displayItems);
            }
            
            // The selector is refilled with the calculator's current account as the wanted
            // selection, or with Utils.EmptyString when none is chosen yet.
            string accountStr = marginInfoCalculator != null && marginInfoCalculator.selectedAccount != null ? marginInfoCalculator.selectedAccount.ToString() : Utils.EmptyString;
            accountSelect.PopulateUsers(accountStr, false);
            //Если счет для трейдера только один то аккаунт столбец не выводится
            if (accountSelect.Lookup.Items.Count <= 1 || BrandingSettings.IsRestrictedMode())
            {
                accountSelect.Visible = false;
                panel2.Visible = false;
                IsPanel2Visible = false;
            }
            else
            {
                accountSelect.Visible = true;
                panel2.Visible = true;
                IsPanel2Visible = true;
            }
            // The login saved by callBack is applied once. The matching Account object is
            // preferred, then the raw login string if the list holds it, and otherwise the first
            // listed item. The field is cleared afterwards, so later populates keep the user's
            // current choice.
            if (!string.IsNullOrEmpty(selectedAccountBeforeInitialize))
            {
                if (selectedAccountBeforeInitialize != null && accountSelect != null)
                {
                    Account account = AppContext2.AppContext.CurrentUser().FunctionAccess.GetAccountManager().GetAccountByLogin(selectedAccountBeforeInitialize);
                    if (account != null && accountSelect.Lookup.Items.Contains(account))
                    {
                        accountSelect.SelectedLogins = account.AccountLogin;
                    }
                    else if (accountSelect.Lookup.Items.Contains(selectedAccountBeforeInitialize))
                    {
                        accountSelect.SelectedLogins = selectedAccountBeforeInitialize;
                    }
                    else if (accountSelect.Lookup.Items.Count > 0)
                    {
                        accountSelect.SelectedLogins = accountSelect.Lookup.Items[0].ToString();
                    }
                }
                selectedAccountBeforeInitialize = null;
            }
        }

        /// <summary>
        /// Switching between lots and nominal amounts changes both grids' formatting and every
        /// quantity cell's limits and step. All cells of each position row are therefore rebuilt;
        /// -1 selects all columns in PortfolioTable_RefreshCells.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            if (table != null) table.UpdateLotOrNominal(false);
            if (portfolioTable != null)
            {
                portfolioTable.UpdateLotOrNominal(false);
                foreach (TreeRow gridRow in portfolioTable.Rows)
                {
                    PortfolioTable_RefreshCells(-1, gridRow);
                }
            }

            base.UpdateSettings(showLots);
        }

        /// <summary>
        /// A pending total calculation is consumed: the flag is cleared before the rebuild, so each
        /// request leads to one rebuild.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (portfolioTable != null && portfolioTable.TotalNeedCalculation)
            {
                portfolioTable.TotalNeedCalculation = false;
                portfolioTable.RebuildTable();
            }
        }

        /// <summary>
        /// Returns the account chosen in the selector, which accountSelect_UserChanged stores on
        /// the calculator.
        /// </summary>
        public override Account getAccount()
        {
            return marginInfoCalculator.selectedAccount;
        }

        /// <summary>
        /// An incoming account link only changes the selector's logins; the panel's account is
        /// switched in accountSelect_UserChanged.
        /// </summary>
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            if (accountSelect != null)
                accountSelect.SelectedLogins = account;
        }


        #region Property

        /// <summary>
        /// Adds three hidden entries to the base properties: the selected account item, the
        /// serialized margin-row wrappers and, only when the portfolio has rows, the serialized
        /// positions. callBack reads the same three names back.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                List<RowWrapperClass> marginWrapperRows = GetMarginWrapperRows();
                
                #region MarginInfo DynProperty

                if (accountSelect != null)
                    arrayList.Add(new DynProperty("selectedAccount", accountSelect.Lookup.SelectedItem, 
                                                     3, "property.hidden"));


                if (marginWrapperRows != null)
                    arrayList.Add(new DynProperty("dataItems", 
                                                     Tester.SerializeObject(marginWrapperRows),
                                                         3, "property.hidden"));
                #endregion
                #region MarginInfoPortfolio DynProperty
                if (portfolioTable != null && portfolioTable.Rows.Count != 0)
                {
                    List<RowDataClass> rowDataClasstList = new List<RowDataClass>();
                    
                    for (int i = 0; i < portfolioTable.Rows.Count; i++)
                    {
                        if (portfolioTable.Rows[i].Tag != null && portfolioTable.Rows[i].Tag is PortfolioPositionRow)
                        {
                            PortfolioPositionRow portfolioRow = portfolioTable.Rows[i].Tag as PortfolioPositionRow;
                            if (portfolioRow != null && portfolioRow.MarginInfoPortfolioItem != null)
                            {
                                // Each position is saved as instrument description, quantity,
                                // Analyze flag and BuySell value. Rows whose tag is not a
                                // position, or that have no position item, are skipped.
                                RowDataClass rowDataClass = new RowDataClass(portfolioRow.MarginInfoPortfolioItem.Instrument?.InstrumentDescription,
                                    portfolioRow.MarginInfoPortfolioItem.Qty,
                                    portfolioRow.MarginInfoPortfolioItem.Analyze,
                                    portfolioRow.MarginInfoPortfolioItem.BuySell);
                                rowDataClasstList.Add(rowDataClass);
                            }
                        }
                    }

                    arrayList.Add(new DynProperty("portfolio",
                                                     Tester.SerializeObject(rowDataClasstList),
                                                     3, "property.hidden"));
                }
                #endregion

                return arrayList;

            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Restores what Properties saved. The account is only remembered here and selected later
        /// in populate, which fills the selector's list. Saved wrappers are applied both to the
        /// current table rows and to displayItems, so rows loaded later from displayItems carry
        /// them as well.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            DynProperty dynProperty = DynProperty.FindProperty(properties, "selectedAccount");
            if (dynProperty != null)
            {
                selectedAccountBeforeInitialize = dynProperty.Value.ToString();
            }
            dynProperty = DynProperty.FindProperty(properties, "dataItems");
            if (dynProperty != null)
            {
                List<RowWrapperClass> wrapperRows = (List<RowWrapperClass>)Tester.DeserializeObject(dynProperty.Value.ToString());
                SetMarginWrapperRows(wrapperRows);
                // Matching is by id. If the saved wrappers repeat an id the last one wins, and
                // rows without a saved wrapper keep their defaults.
                for (int i = 0; i < displayItems.Count; i++)
                {
                    for (int k = 0; k < wrapperRows.Count; k++)
                    {
                        if (wrapperRows[k].id == displayItems[i].Id)
                        {
                            displayItems[i].RowProperyClass = wrapperRows[k];
                            displayItems[i].SortIndex = wrapperRows[k].SortIndex;
                        }
                    }

                }
            }

            dynProperty = DynProperty.FindProperty(properties, "portfolio");
            // Positions are restored only into an empty grid, so a second callBack cannot
            // duplicate them. Each saved symbol is looked up again, and symbols that do not
            // resolve are skipped. The rest are added to the calculator and the grid with their
            // saved Analyze and BuySell values, then get their cell formats.
            if (dynProperty != null && portfolioTable.Rows.Count == 0)
            {
                List<RowDataClass> rowDataClass = (List<RowDataClass>)Tester.DeserializeObject(dynProperty.Value.ToString());
                for (int k = 0; k < rowDataClass.Count; k++)
                {
                    Instrument2 instrument = ((InstrumentsManager)AppContext2.AppContext.CurrentUser().FunctionAccess.GetInstrumentsManager()).FindInstrument(rowDataClass[k].Symbol);
                    double qty = rowDataClass[k].Amount;
                    bool analyze = rowDataClass[k].Analize;
                    int buysell = rowDataClass[k].BuySell;
                    if (instrument != null)
                    {
                        // Restored positions are bound to the account the calculator holds at the
                        // moment callBack runs.
                        var marginInfoPortfolioItem = new PortfolioPositionRow(marginInfoCalculator.selectedAccount, instrument, qty, null);
                        marginInfoPortfolioItem.MarginInfoPortfolioItem.Analyze = analyze;
                        marginInfoPortfolioItem.MarginInfoPortfolioItem.BuySell = buysell;

                        marginInfoCalculator.AddPosition(marginInfoPortfolioItem.MarginInfoPortfolioItem);
                        TreeRow row = portfolioTable.AddRow(marginInfoPortfolioItem);
                        PortfolioTable_RefreshCells(-1, row);
                    }
                }
            }
            UpdateAccount();
        }
        /// <summary>
        /// Saves the portfolio grid's layout under a quickTablePortfolioPositions child of the base
        /// element. Any exception is logged, and the getter then returns null rather than a partial
        /// element.
        /// </summary>
        public override XmlElement XmlSettings
        {
            get
            {
                try
                {
                    XmlElement element = base.XmlSettings;
                    if(portfolioTable != null)
                    {
                        XmlElement tableElement = XmlDocumentFactory.Document.CreateElement("quickTablePortfolioPositions");
                        tableElement.AppendChild(portfolioTable.AlertsXml);
                        element.AppendChild(tableElement);
                    }
                    return element;
                }
                catch (Exception ex)
                {
                    Utils.ExceptionInfo(ex);
                    return null;
                }
            }
            // Reads back what the getter wrote: the first child of a non-empty
            // quickTablePortfolioPositions node becomes the grid's layout. Child nodes with no
            // children of their own are passed over.
            set
            {
                base.XmlSettings = value;
                for (int j = 0; j < value.ChildNodes.Count; j++)
                {
                    if (value.ChildNodes[j].ChildNodes.Count != 0)
                    {
                        if (portfolioTable != null && value.ChildNodes[j].Name == "quickTablePortfolioPositions")
                        {
                            portfolioTable.AlertsXml = (XmlElement)value.ChildNodes[j].ChildNodes[0];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Template form of the same layout: the grid's table XML is wrapped in
        /// quickTablePortfolioPositions. Errors are ignored, and the base template is then returned
        /// without the grid part.
        /// </summary>
        public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
        {
            XmlElement el = base.GetXmlSettingsTemplate(isCommon, allowHidden);

            try
            {
                if (portfolioTable != null)
                {
                    XmlElement tableElement = XmlDocumentFactory.Document.CreateElement("quickTablePortfolioPositions");
                    tableElement.AppendChild(portfolioTable.CreateXmlTable(isCommon));
                    el.AppendChild(tableElement);
                }
            }
            catch { }

            return el;
        }

        /// <summary>
        /// Loads every child named table inside quickTablePortfolioPositions into the portfolio
        /// grid. An exception is logged and stops processing of the rest of the element.
        /// </summary>
        public override void SetXmlSettingsTemplate(XmlElement element)
        {
            try
            {
                base.SetXmlSettingsTemplate(element);
                for (int iIndex = 0; iIndex < element.ChildNodes.Count; iIndex++)
                {
                    XmlNode xmlnode = element.ChildNodes[iIndex];
                    if (xmlnode.Name == "quickTablePortfolioPositions" && portfolioTable != null)
                    {
                        var xmlElement = (XmlElement)element.ChildNodes[iIndex];
                        for (int jIndex = 0; jIndex < xmlElement.ChildNodes.Count; jIndex++)
                        {
                            var child = xmlElement.ChildNodes[jIndex];
                            if (child.Name == "table")
                            {
                                portfolioTable.LoadAlertsXml((XmlElement)xmlElement.ChildNodes[jIndex]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.ExceptionInfo(e);
            }
        }        

        #endregion

        #region Logic

        /// <summary>
        /// Возвращает коллекцию ItemsList с параметрами маржи
        /// </summary>
        /// <param name="marginInfoCalculator"></param>
        /// <returns></returns>
        public static List<MarginInfoRow> BuildMarginInfoItems(MarginInfoCalculator marginInfoCalculator)
        {
            // Rows are built with no asset balance; accountSelect_UserChanged assigns the selected
            // account's balance later. Each row's three figures come from GetMarginValue at build
            // time, so with no calculator or no account they all start at 0.
            AssetBalance assetBalance = null;
            // index becomes each row's sort index, so the rows carry sort indices 0 to 21 in the
            // order they are written here.
            int index = 0;
            //Конечное значение определяет порядок групп на выводе панели 
            int group = 0;
            string group_str = "property.panel.accountDetails.Groups.1.General";
            List<MarginInfoRow> marginInfos = new List<MarginInfoRow>
            {
                new MarginInfoRow("panel.accounts.Balance", RowKey.StartMargin, GetMarginValue(marginInfoCalculator, RowKey.StartMargin, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.StartMargin, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.StartMargin, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true)
            };

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.CurBalance", RowKey.CurrentBalance, GetMarginValue(marginInfoCalculator, RowKey.CurrentBalance, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.CurrentBalance, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.CurrentBalance, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.BalancePlusAllRisks", RowKey.BalancePlusAllRisks, GetMarginValue(marginInfoCalculator, RowKey.BalancePlusAllRisks, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.BalancePlusAllRisks, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.BalancePlusAllRisks, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.CreditValue", RowKey.CreditValue, GetMarginValue(marginInfoCalculator, RowKey.CreditValue, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.CreditValue, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.CreditValue, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.AvailableMargin", RowKey.MarginAvailable, GetMarginValue(marginInfoCalculator, RowKey.MarginAvailable, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MarginAvailable, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MarginAvailable, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.LockedBalance", RowKey.LockedBalance, GetMarginValue(marginInfoCalculator, RowKey.LockedBalance, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.LockedBalance, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.LockedBalance, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.CashBalance", RowKey.CashBalance, GetMarginValue(marginInfoCalculator, RowKey.CashBalance, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.CashBalance, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.CashBalance, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.UnsettledCash", RowKey.UnsettledCash, GetMarginValue(marginInfoCalculator, RowKey.UnsettledCash, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.UnsettledCash, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.UnsettledCash, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.WithdrawalAvailable", RowKey.WithdrawalAvailable, GetMarginValue(marginInfoCalculator, RowKey.WithdrawalAvailable, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.WithdrawalAvailable, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.WithdrawalAvailable, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.InterestRate", RowKey.InterestRate, GetMarginValue(marginInfoCalculator, RowKey.InterestRate, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.InterestRate, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.InterestRate, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, false));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.StocksValue", RowKey.StockValue, GetMarginValue(marginInfoCalculator, RowKey.StockValue, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.StockValue, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.StockValue, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.OptionValue", RowKey.OptionValue, GetMarginValue(marginInfoCalculator, RowKey.OptionValue, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.OptionValue, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.OptionValue, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));
            
            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.StocksLiquidity", RowKey.StockLiquidity, GetMarginValue(marginInfoCalculator, RowKey.StockLiquidity, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.StockLiquidity, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.StockLiquidity, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));
            
            // From here on, rows belong to the second group (group 1, with the Margin group key),
            // starting at sort index 13.
            index++;
            group_str = "property.panel.accountDetails.Groups.2.Margin";
            group++;
            // The row keyed panel.accounts.MarginUsedNew uses RowKey.MaintAccountTotal, which
            // GetMarginValue maps to the calculator's MarginUsed figures.
            marginInfos.Add(new MarginInfoRow("panel.accounts.MarginUsedNew", RowKey.MaintAccountTotal, GetMarginValue(marginInfoCalculator, RowKey.MaintAccountTotal, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MaintAccountTotal, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MaintAccountTotal, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.CurMargin", RowKey.CurMargin, GetMarginValue(marginInfoCalculator, RowKey.CurMargin, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.CurMargin, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.CurMargin, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, false));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.MaintMargin", RowKey.MaintMargin, GetMarginValue(marginInfoCalculator, RowKey.MaintMargin, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MaintMargin, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MaintMargin, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, false));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.MarginAvailableReal", RowKey.MarginAvailableReal, GetMarginValue(marginInfoCalculator, RowKey.MarginAvailableReal, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MarginAvailableReal, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MarginAvailableReal, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.marginWarnPercent", RowKey.MarginMinWarningPercent, GetMarginValue(marginInfoCalculator, RowKey.MarginMinWarningPercent, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MarginMinWarningPercent, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MarginMinWarningPercent, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, false));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.MarginWarning", RowKey.MarginWarning, GetMarginValue(marginInfoCalculator, RowKey.MarginWarning, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MarginWarning, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MarginWarning, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.MarginStopOut", RowKey.MarginStopOut, GetMarginValue(marginInfoCalculator, RowKey.MarginStopOut, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.MarginStopOut, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.MarginStopOut, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.BlockedForStocksNew", RowKey.BlockedForStocksNew, GetMarginValue(marginInfoCalculator, RowKey.BlockedForStocksNew, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.BlockedForStocksNew, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.BlockedForStocksNew, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            index++;
            marginInfos.Add(new MarginInfoRow("panel.accounts.StocksOrdersReq", RowKey.StockOrders, GetMarginValue(marginInfoCalculator, RowKey.StockOrders, MarginValueKind.Current), GetMarginValue(marginInfoCalculator, RowKey.StockOrders, MarginValueKind.Impact), GetMarginValue(marginInfoCalculator, RowKey.StockOrders, MarginValueKind.AfterTrade), group_str, index, group, AppContext2.AppContext.CurrentUser().GetSettings(), assetBalance, true));

            // Rows whose localization key is excluded are dropped. Each kept row receives its
            // default wrapper, which also sets its initial visibility.
            List<MarginInfoRow> tempLists = new List<MarginInfoRow>();
            foreach (MarginInfoRow item in marginInfos)
            {
                if (!Localizer.IsKeyExcluded(item.ItemId))
                {
                    item.RowProperyClass = CreateDefaultMarginInfoWrapper(item);
                    tempLists.Add(item);
                }
            }

            return tempLists;
        }
        /// <summary>
        /// Builds displayItems only when both the table and the calculator exist; otherwise
        /// displayItems keeps its previous value.
        /// </summary>
        void InitMarginRows()
        {
            if (table == null || marginInfoCalculator == null)
                return;
            displayItems = BuildMarginInfoItems(marginInfoCalculator);
        }

        /// <summary>
        /// Reloads the margin table from the given rows inside a load block and applies the sort.
        /// It then writes each row's description text into every column cell except the last two.
        /// Example: with four cells, cells 0 and 1 get the text of key Id + ".descr" when that key
        /// exists, and otherwise the text of Id itself.
        /// </summary>
        private void Table_PopulateRows(List<MarginInfoRow> allMarginInfoImtemsList)
        {
            if (table == null)
                return;
            table.BeginLoad();
            table.IsLoading = true;
            table.ClearRows();
            for (int i = 0; i < allMarginInfoImtemsList.Count; i++)
            {
                table.AddRow(allMarginInfoImtemsList[i]);
            }
            table.ApplySort(null);
            table.IsLoading = false;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                TreeRow gridRow = table.Rows[i];
                if (gridRow != null && gridRow.Tag != null && gridRow.Tag is MarginInfoRow)
                {
                    MarginInfoRow marginInfo = gridRow.Tag as MarginInfoRow;
                    if (gridRow.ColumnsProperties.Count > 2)
                    {
                        for (int k = 0; k < gridRow.ColumnsProperties.Count - 2; k++)
                        {
                            if (Localizer.HasKey(marginInfo.Id + ".descr"))
                                gridRow.ColumnsProperties[k].Text = Localizer.GetString(marginInfo.Id + ".descr");
                            else
                                gridRow.ColumnsProperties[k].Text = Localizer.GetString(marginInfo.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A double click that hits no part of the grid opens the instrument picker, just like the
        /// add button; exceptions are logged.
        /// </summary>
        private void PortfolioTable_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (portfolioTable.HitTest(new Point(e.X, e.Y)).Area == HitTestArea.Empty)
                    OnAddPositionClick(sender, e);
            }
            catch (Exception ex)
            {
                Utils.ExceptionInfo(ex);
            }
        }

        /// <summary>
        /// Applies the panel's default settings and then the common defaults, so a layout found in
        /// the common defaults is loaded after the panel-specific one. Column 6's position and
        /// visibility are then reapplied.
        /// </summary>
        private void PortfolioTable_restoreDefaultColumns(object sender, EventArgs e)
        {
            PortfolioTable_InternalRestoreDefaultColumns(DefaultSettingsProvider.Instance.GetDefaultSettings(ToString()));
            PortfolioTable_InternalRestoreDefaultColumns(DefaultSettingsProvider.Instance.GetDefaultCommonSettings(ToString()));
            portfolioTable.tableColumns[6].DisplayIndex = 3;
            portfolioTable.tableColumns[6].Hidden = !Utils.ShowProductTypeColumn;
        }

        private void PortfolioTable_InternalRestoreDefaultColumns(XmlNode node)
        {
            if (node != null)
            {
                for (int iIndex = 0; iIndex < node.ChildNodes.Count; iIndex++)
                {
                    XmlNode xmlnode = node.ChildNodes[iIndex];
                    if (xmlnode.Name == "quickTablePortfolioPositions" && portfolioTable != null)
                    {
                        var xmlElement = (XmlElement)node.ChildNodes[iIndex];
                        for (int jIndex = 0; jIndex < xmlElement.ChildNodes.Count; jIndex++)
                        {
                            var child = xmlElement.ChildNodes[jIndex];
                            if (child.Name == "table")
                            {
                                portfolioTable.LoadAlertsXml((XmlElement)xmlElement.ChildNodes[jIndex]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refuses to add a position when the portfolio already holds the row limit (-1 means no
        /// limit). The picker runs on the calling thread. When at least one instrument is chosen,
        /// the list is handed to a thread-pool worker, where AddPositionToPortfolio uses only its
        /// first entry.
        /// </summary>
        public void OnAddPositionClick(Object sender, EventArgs e)
        {
            int maxRowsLimit = WorkspaceRegistry.GetRowsLimitForGrid("MARGININFOPANEL", Utils.LimitKind.Rows);
            if (maxRowsLimit != -1 && this.portfolioTable.RowCount >= maxRowsLimit)
            {
                AdvancedMessageBox.ShowErrorMarshaled(Localizer.GetString("error.Throtling.Rows", new string[] { Utils.GetPanelGroupName("MARGININFOPANEL") }, null), "Info");
                return;
            }
            List<InstrumentDescription> list = AdvancedSymbolLookupDropDownForm.SelectInstruments(InstrumentProvider.Create(InstrumentKinds.All, (Predicate<Instrument2>)null), this.FindForm(), false, null, false, true, SymbolLookupMode.Default);
            if (list.Count > 0)
            {
                ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(AddPositionToPortfolio), list);
            }
        }

        /// <summary>
        /// Применение комманд в таблице
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <param name="comboIndex"></param>
        private void this_OnEditByUser(Object sender, GridItem item, int index, object value, int comboIndex)
        {
            PortfolioPositionRow marginInfoPortfolioRow = item as PortfolioPositionRow;
            if (marginInfoPortfolioRow == null)
                return;

            try
            {
                PortfolioPosition marginInfoPortfolioItem = marginInfoPortfolioRow.MarginInfoPortfolioItem;
                // index is the edited column: 1 is the quantity, 4 the Analyze flag and 6 the
                // product type. Any other column changes nothing but still refreshes the row.
                switch (index)
                {
                    case 1:
                        {
                            // A non-zero amount smaller in size than the minimum lot is raised to
                            // it, keeping its sign. Example: with a minimum lot of 0.1, an entry
                            // of 0.03 becomes 0.1, -0.05 becomes -0.1, and 0.25 stays.
                            double newSum = (double)value;
                            //защита
                            if (newSum != 0 && marginInfoPortfolioItem.Instrument != null)
                            {
                                double min = ((TradingInstrument)marginInfoPortfolioItem.Instrument).DataCache.GetMinLot(
                                    marginInfoPortfolioItem.Instrument?.InstrumentDescription,
                                    AppContext2.AppContext.CurrentUser().GetSettings(),
                                    ProductType.Default);
                                if (newSum > -min && newSum < min)
                                {
                                    if(newSum > 0)
                                        newSum = min;
                                    else
                                        newSum = -min;
                                }
                            }

                            // Zero removes the position as if its remove button (column 5) had
                            // been pressed. Otherwise a nominal amount is divided by the lot size,
                            // so Qty is held in lots. Example: with a lot size of 1000, an entry
                            // of 2500 in nominal mode stores 2.5.
                            if (newSum == 0)
                                this_OnRemoveClick(item, 5);
                            else if (marginInfoPortfolioItem.Instrument != null)
                                marginInfoPortfolioItem.Qty = !parentPanel.GetSettings().IsAmountInLots() ?
                                    newSum / marginInfoPortfolioItem.Instrument.LotSize : newSum;
                            break;
                        }
                    case 4:
                        {
                            marginInfoPortfolioItem.Analyze = (bool)value;
                            UpdateAccount();
                            break;
                        }
                    case 6:
                        {
                            marginInfoPortfolioItem.ProductType = (ProductType)value;
                            break;
                        }
                }
                // After any edit the row's cell formats are rebuilt, which also normalizes Qty,
                // and the row is told to update. The finally block redraws the row and the grid
                // even when the edit threw.
                PortfolioTable_RefreshCells(-1, marginInfoPortfolioRow.ShowGridTable);
                marginInfoPortfolioRow.fireUpdate();
            }
            catch (Exception ex)
            {
                Utils.ExceptionInfo(ex);
            }
            finally
            {
                if (portfolioTable != null && marginInfoPortfolioRow.ShowGridTable != null)
                {
                    marginInfoPortfolioRow.ShowGridTable.RefreshAllCells(marginInfoPortfolioRow);
                    portfolioTable.UpdateTable();
                }
            }
        }

        /// <summary>
        /// Rebuilds the cell editors for one column of a position row, or for all columns when
        /// indexColumn is out of range, such as -1. Rows without a position tag are ignored. For
        /// column 1 it also normalizes the position's Qty to the allowed range and step, so the
        /// call changes data as well as display.
        /// </summary>
        private void PortfolioTable_RefreshCells(int indexColumn, TreeRow row)
        {
            if (portfolioTable == null || row == null || !(row.Tag is PortfolioPositionRow))
                return;
            PortfolioPosition position = ((PortfolioPositionRow)row.Tag).MarginInfoPortfolioItem;
            if (position == null)
                return;
            int startIndex = 0;
            int endIndex = portfolioTable.tableColumns.Count - 1;
            if (indexColumn >= 0 && indexColumn < portfolioTable.tableColumns.Count)
            {
                startIndex = endIndex = indexColumn;
            }
            for (int i = startIndex; i <= endIndex; i++)
            {
                CellFormat cnp = null;
                bool isEditable = true;
                switch (i)
                {
                    case 1:
                        {
                            cnp = new CellFormat();
                            cnp.CellColumnTypes = 1;
                            // These bounds apply only when the position has no instrument;
                            // otherwise they are replaced below.
                            cnp.Maximum = 1000000000m;
                            cnp.Minimum = 0m;
                            if (position.Instrument != null)
                            {
                                TradingInstrument instrument = (TradingInstrument)position.Instrument;
                                bool amountInLots = AppContext2.AppContext.CurrentUser().GetSettings().IsAmountInLots();
                                cnp.Decimals = instrument.DataCache.GetAmountDecimals(position.Instrument, amountInLots, position.ProductType);
                                cnp.Increment = (decimal)instrument.DataCache.GetLotStep(position.Instrument?.InstrumentDescription);
                                decimal minLimit = (decimal)instrument.DataCache.GetMinLot(position.Instrument?.InstrumentDescription, AppContext2.AppContext.CurrentUser().GetSettings(), ProductType.Default);
                                decimal maxLimit = (decimal)instrument.DataCache.GetMaxLot(position.Instrument, marginInfoCalculator.selectedAccount, position.ProductType);
                                // Limits and the step are given in lots. In nominal mode they are
                                // multiplied by the lot size so they match what the cell shows.
                                if (!amountInLots)
                                {
                                    minLimit *= (decimal)position.Instrument.LotSize;
                                    maxLimit *= (decimal)position.Instrument.LotSize;
                                    cnp.Increment *= (decimal)position.Instrument.LotSize;
                                }
                                cnp.Minimum = -maxLimit;
                                cnp.Maximum = maxLimit;
                                // currentQty is the signed quantity in display units: a BuySell of
                                // 10000 gives a plus sign and any other value a minus sign. All
                                // the checks below compare this value as computed here, not the
                                // updated Qty.
                                double currentQty = (position.BuySell == 10000 ? 1 : -1) * (!amountInLots ? position.Qty * position.Instrument.LotSize : position.Qty);

                                if (currentQty < (double)cnp.Minimum)
                                    position.Qty = !amountInLots ? (double)cnp.Minimum / position.Instrument.LotSize : (double)cnp.Minimum;
                                if (currentQty > (double)cnp.Maximum)
                                    position.Qty = !amountInLots ? (double)cnp.Maximum / position.Instrument.LotSize : (double)cnp.Maximum;
                                // Example in lots mode: minimum lot 0.1, maximum 100, BuySell
                                // 10000 and Qty 0.05 give a currentQty of 0.05, which lies between
                                // 0 and 0.1, so Qty is set to 0.1. A Qty of 250 would be cut to
                                // 100 by the maximum check.
                                if (currentQty > 0 && currentQty < (double)minLimit)
                                    position.Qty = !amountInLots ? (double)minLimit / position.Instrument.LotSize : (double)minLimit;
                                if (currentQty < 0 && currentQty > -1 * (double)minLimit)
                                    position.Qty = !amountInLots ? -1 * (double)minLimit / position.Instrument.LotSize : -1 * (double)minLimit;

                                // In nominal mode the amount is rounded toward zero to a multiple
                                // of the increment, then converted back to lots. Example: lot size
                                // 1000 and lot step 0.01 give an increment of 10; a Qty of 0.0537
                                // is 53.7 nominal, 53.7 - 3.7 = 50, so Qty becomes 0.05. If the
                                // rounding reaches 0, Qty becomes the signed minimum lot instead.
                                if (!amountInLots && currentQty % (double)cnp.Increment != 0)
                                {
                                    currentQty = (-1 * (currentQty % (double)cnp.Increment)) + currentQty;
                                    currentQty /= position.Instrument.LotSize;

                                    if (currentQty != 0)
                                        position.Qty = currentQty;
                                    else
                                        position.Qty = (position.BuySell == 10000 ? 1 : -1) * instrument.DataCache.GetMinLot(position.Instrument?.InstrumentDescription, AppContext2.AppContext.CurrentUser().GetSettings(), ProductType.Default);
                                }
                            }
                            break;
                        }
                    case 4:
                        {
                            cnp = new CellFormat();
                            cnp.CellColumnTypes = 4;
                            break;
                        }
                    // Column 5 is the remove button. Its two theme icons are loaded here, which is
                    // why ThemeChanged refreshes only this column.
                    case 5:
                        {
                            cnp = new CellFormat();
                            cnp.CellColumnTypes = 174;
                            cnp.inactiveImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                            cnp.activeImage = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                            isEditable = true;
                            break;
                        }
                    // Column 6 is a list of the product types the account's risk plan allows for
                    // the instrument, each shown with its display name. Without a risk plan the
                    // list stays empty.
                    case 6:
                        {
                            cnp = new CellFormat();
                            cnp.CellColumnTypes = 27;
                            cnp.ListItemCollection = new List<object>();
                            if (position.Account?.RiskPlan != null)
                            {
                                foreach (ProductType type in RiskPlan.GetAvailableProductTypes(position.Account, position.Instrument))
                                {
                                    cnp.ListItemCollection.Add(new Utils.ComboItem(
                                        NumberFormat.GetProductTypeString(position.Instrument, type),
                                        type
                                        ));
                                }
                            }
                            isEditable = true;
                            break;
                        }
                }
                // isEditable is true for every column formatted here, so each formatted cell is
                // writable. Columns with no case keep their existing cell properties.
                if (cnp != null)
                {
                    row.ColumnsProperties[i].ReadOnly = !isEditable;
                    row.ColumnsProperties[i].CellNavigatorProperty = cnp;
                }
            }
        }

        /// <summary>
        /// Only column 5 removes a position: it leaves the calculator first, then the grid, and the
        /// row object is disposed. If the calculator still has margin requests pending, the refresh
        /// control's progress is updated. For any column, the grid rows are refreshed afterwards.
        /// </summary>
        private void this_OnRemoveClick(GridItem item, int index)
        {
            if (index == 5)
            {
                PortfolioPositionRow marginInfoPortfolioRow = (PortfolioPositionRow)item;
                marginInfoCalculator.RemovePosition(marginInfoPortfolioRow.MarginInfoPortfolioItem);
                UpdateAccount();
                portfolioTable.DeleteRow(marginInfoPortfolioRow.ItemId);
                marginInfoPortfolioRow.Dispose();
                if (marginInfoCalculator.NeedingRequestList != null && marginInfoCalculator.NeedingRequestList.Count > 0)
                {
                    MarginInfoCalculator_SelectedRiskPlanChanged();
                }
            }

            if (table != null)
            {
                portfolioTable.RefreshRows();
            }
        }

        #endregion

        /// <summary>
        /// The refresh control shows the calculator's count of pending margin requests, but only
        /// while the selected risk plan exists and is enabled; otherwise it shows 0.
        /// </summary>
        private void MarginInfoCalculator_SelectedRiskPlanChanged()
        {
            if (marginInfoCalculator != null)
                refreshButton.Progress = marginInfoCalculator.selectedRiskPlan != null && marginInfoCalculator.selectedRiskPlan.Enabled ? marginInfoCalculator.needRequestMarginInfoCount : 0;
        }

        private void UpdateAccount()
        {
        }

        /// <summary>
        /// Resolves the selected login to an account; an unknown login changes nothing. Otherwise
        /// the calculator switches account and the choice is linked out to other panels. Every
        /// margin row then gets the account's asset balance (the named one for a multi-currency
        /// account with a selected balance, else the default) and notifies its listeners.
        /// </summary>
        private void accountSelect_UserChanged(object sender, EventArgs e)
        {
            Account account = AppContext2.AppContext.CurrentUser().FunctionAccess.GetAccountManager().GetAccountByLogin(accountSelect.SelectedLogins);
            if (account != null)
            {
                marginInfoCalculator.selectedAccount = account;
                AccountLinking_Out(accountSelect.SelectedLogins);
                AssetBalance assetBalance = marginInfoCalculator.selectedAssetBalance != null && marginInfoCalculator.selectedAccount.AccountType == AccountType.MultiCurrency ?
                    marginInfoCalculator.selectedAccount.GetAssetBalanceByName(marginInfoCalculator.selectedAssetBalance.Name) : marginInfoCalculator.selectedAccount.assetBalanceDefault;
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    MarginInfoRow marginInfo = table.Rows[i].Tag as MarginInfoRow;
                    if (marginInfo != null)
                    {
                        marginInfo.AssetBalance = assetBalance;
                        marginInfo.NotifyListeners();
                    }
                }
            }
        }

        /// <summary>
        /// Maps a row key and a kind onto one calculator property. It returns 0 when there is no
        /// calculator or no selected account, and for any key not listed. Example: (MaintMargin,
        /// Impact) returns MaintenanceImpact, and (MaintAccountTotal, Current) returns
        /// MarginUsedValue.
        /// </summary>
        public static double GetMarginValue(MarginInfoCalculator marginInfoCalculator, RowKey key, MarginValueKind state)
        {
            if (marginInfoCalculator == null || marginInfoCalculator.selectedAccount == null)
                return 0d;
            switch (key)
            {
                case RowKey.StartMargin:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.BalanceValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.BalanceImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.BalanceAfterTrade;
                    break;
                case RowKey.CurrentBalance:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.CurBalanceValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.CurBalanceImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.CurBalanceAfterTrade;
                    break;
                case RowKey.BalancePlusAllRisks:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.BalancePlusAllRisksValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.BalancePlusAllRisksImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.BalancePlusAllRisksAfterTrade;
                    break;
                case RowKey.CreditValue:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.CreditValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.CreditImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.CreditAfterTrade;
                    break;
                case RowKey.MarginAvailable:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.AvailableMarginValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.AvailableMarginImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.AvailableMarginAfterTrade;
                    break;
                case RowKey.LockedBalance:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.LockedBalanceValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.LockedBalanceImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.LockedBalanceAfterTrade;
                    break;
                case RowKey.CashBalance:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.CashBalanceValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.CashBalanceImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.CashBalanceAfterTrade;
                    break;
                case RowKey.WithdrawalAvailable:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.WithdrawalAvailableValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.WithdrawalAvailableImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.WithdrawalAvailableAfterTrade;
                    break;
                case RowKey.InterestRate:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.InterestRateValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.InterestRateImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.InterestRateAfterTrade;
                    break;
                case RowKey.EstimateValue:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.EstimateValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.EstimateImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.EstimateAfterTrade;
                    break;
                case RowKey.MaintAccountTotal:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.MarginUsedValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.MarginUsedImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.MarginUsedAfterTrade;
                    break;
                case RowKey.CurMargin:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.CurMarginValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.CurMarginImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.CurMarginAfterTrade;
                    break;
                case RowKey.MaintMargin:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.MaintenanceValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.MaintenanceImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.MaintenanceAfterTrade;
                    break;
                case RowKey.MarginAvailableReal:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.MarginAvailableRealValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.MarginAvailableRealImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.MarginAvailableRealAfterTrade;
                    break;
                case RowKey.MarginMinWarningPercent:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.MarginWarnPercentValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.MarginWarnPercentImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.MarginWarnPercentAfterTrade;
                    break;
                case RowKey.MarginWarning:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.MarginWarningValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.MarginWarningImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.MarginWarningAfterTrade;
                    break;
                case RowKey.MarginStopOut:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.MarginStopOutValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.MarginStopOutImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.MarginStopOutAfterTrade;
                    break;
                case RowKey.BlockedForStocksNew:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.BlockedForStocksValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.BlockedForStocksImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.BlockedForStocksAfterTrade;
                    break;
                case RowKey.StockValue:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.StocksValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.StocksImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.StocksAfterTrade;
                    break;
                case RowKey.UnsettledCash:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.UnsettledCashValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.UnsettledCashImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.UnsettledCashAfterTrade;
                    break;
                case RowKey.StockOrders:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.StocksOrdersValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.StocksOrdersImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.StocksOrdersAfterTrade;
                    break;
                case RowKey.OptionValue:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.OptionsValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.OptionsImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.OptionsAfterTrade;
                    break;
                case RowKey.StockLiquidity:
                    if (state == MarginValueKind.Current) return marginInfoCalculator.StocksLiquidityValue;
                    if (state == MarginValueKind.Impact) return marginInfoCalculator.StocksLiquidityImpact;
                    if (state == MarginValueKind.AfterTrade) return marginInfoCalculator.StocksLiquidityAfterTrade;
                    break;
            }
            return 0d;
        }

        /// <summary>
        /// Runs on a thread-pool thread with the picker's list and uses only its first instrument.
        /// The starting quantity is the minimum lot, raised to the smallest active quantity level
        /// when that level is larger. Example: a minimum lot of 1 with active levels 5 and 10 gives
        /// 5; with no active levels it stays 1.
        /// </summary>
        private void AddPositionToPortfolio(object obj)
        {
            List<InstrumentDescription> list = (List<InstrumentDescription>)obj;
            if (list.Count == 0)
                return;
            Instrument2 instrument = ((InstrumentsManager)AppContext2.AppContext.CurrentUser().FunctionAccess.GetInstrumentsManager()).FindInstrument(list[0]);
            if (instrument == null)
                return;
            double qty = ((TradingInstrument)instrument).DataCache.GetMinLot(instrument.InstrumentDescription, AppContext2.AppContext.CurrentUser().GetSettings(), ProductType.Default);
            LevelSource levelSource = AppContext2.AppContext.CurrentUser().GetSettings().GetLevelProvider().GetLevelSource(instrument);
            if (levelSource != null)
            {
                double? minLevel = null;
                for (int i = 0; i < levelSource.GetLevels().Count; i++)
                {
                    Level level = levelSource.GetLevels()[i];
                    if (level.IsActive())
                    {
                        double amount = level.GetAmount();
                        // The first active level always sets minLevel: comparing with a null
                        // minLevel is false, but !HasValue is true. Later levels replace it only
                        // when smaller.
                        if (amount < minLevel || !minLevel.HasValue)
                            minLevel = level.GetAmount();
                    }
                }
                if (minLevel.HasValue && minLevel.Value > qty)
                    qty = minLevel.Value;
            }

            PortfolioPositionRow positionRow = new PortfolioPositionRow(marginInfoCalculator.selectedAccount, instrument, qty, null);
            // The calculator receives the position on the UI thread when a handle exists and the
            // call comes from another thread; otherwise the position is added directly.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => marginInfoCalculator.AddPosition(positionRow.MarginInfoPortfolioItem)));
            }
            else
            {
                marginInfoCalculator.AddPosition(positionRow.MarginInfoPortfolioItem);
            }
            UpdateAccount();
            TreeRow row = portfolioTable.AddRow(positionRow);
            PortfolioTable_RefreshCells(-1, row);
            // After a short pause the quantity cell (column 1) is opened for editing, again on the
            // UI thread when needed, so the user can type the amount at once.
            Thread.Sleep(100);
            var activeCell = row.ColumnsProperties[1];
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => portfolioTable.StartEdit(activeCell.CellNavigatorProperty, activeCell, row)));
                return;
            }
            portfolioTable.StartEdit(activeCell.CellNavigatorProperty, activeCell, row);
        }

        /// <summary>
        /// Copies only visibility, sort index and the stored properties from a settings entry onto
        /// a row wrapper; id, group and keys are left as they are.
        /// </summary>
        public void ApplyRowProperties(RowPropertyClass wr, RowWrapperClass dataItem)
        {
            dataItem.visible = wr.visible;
            dataItem.SortIndex = wr.SortIndex;
            dataItem.callBack(wr.Properties);
        }

        /// <summary>
        /// Возвращает обертку строки, основанную на маржинале. Метод отвечает за выбор видимых и скрытых строк при первоначальном создании панели
        /// </summary>
        /// <param name="MarginInfoItem"></param>
        /// <returns></returns>
        private static RowWrapperClass CreateDefaultMarginInfoWrapper(MarginInfoRow MarginInfoItem)
        {
            if (MarginInfoItem == null)
                return null;
            // Rows whose ItemId is in this list start invisible, and all others start visible. No
            // row is Hidden by default, and impact and after-trade changes are coloured green for
            // increases and red for decreases.
            bool trueOrFalse = true;
            if (MarginInfoItem.ItemId == "panel.accounts.BalancePlusAllRisks" || MarginInfoItem.ItemId == "panel.accounts.CreditValue" || MarginInfoItem.ItemId == "panel.accounts.LockedBalance" || MarginInfoItem.ItemId == "panel.accounts.CashBalance" || MarginInfoItem.ItemId == "panel.accounts.InterestRate" || MarginInfoItem.ItemId == "panel.accounts.Estimate value" || MarginInfoItem.ItemId == "panel.accounts.BlockedForStocksNew" || MarginInfoItem.ItemId == "panel.accounts.StocksValue")
            {
                trueOrFalse = false;
            }
            return new RowWrapperClass()
            {
                id = MarginInfoItem.Id,
                Hidden = false,
                visible = trueOrFalse,
                LocalizationKey = MarginInfoItem.Id,
                tooltipKey = MarginInfoItem.Id,
                Group = MarginInfoItem.Group,
                SortIndex = MarginInfoItem.SortIndex,
                ImpactIncrementColor = Color.Green,
                ImpactDecrementColor = Color.Red,
                AfterTradeIncrementColor = Color.Green,
                AfterTradeDecrementColor = Color.Red
            };
        }
        /// <summary>
        /// Возвращает список строк MarginTable.
        /// </summary>
        /// <returns></returns>
        private List<RowWrapperClass> GetMarginWrapperRows()
        {
            // Collects the wrapper of each margin row in table order, skipping rows without a
            // MarginInfoRow tag or without a wrapper. A missing or empty table yields an empty
            // list.
            List<RowWrapperClass> outputList = new List<RowWrapperClass>();
            if (table == null || table.Rows == null || table.Rows.Count == 0)
                return outputList;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                TreeRow gridRow = table.Rows[i];
                if (gridRow != null && gridRow.Tag != null && gridRow.Tag is MarginInfoRow)
                {
                    MarginInfoRow marginInfo = gridRow.Tag as MarginInfoRow;
                    if (marginInfo != null && marginInfo.RowProperyClass!=null)
                    {
                        outputList.Add(marginInfo.RowProperyClass);
                    }
                }
            }
            return outputList;
        }

        /// <summary>
        /// Устанавление значений оберток строк по их идентификаторам
        /// </summary>
        /// <param name="rowWrapperClassList"></param>
        private void SetMarginWrapperRows(List<RowWrapperClass> rowWrapperClassList)
        {
            if (table == null)
                return;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                MarginInfoRow marginInfo = table.Rows[i].Tag as MarginInfoRow;
                if (marginInfo != null)
                {
                    for (int k = 0; k < rowWrapperClassList.Count; k++)
                    {
                        if (rowWrapperClassList[k].id == marginInfo.Id)
                        {
                            marginInfo.RowProperyClass = rowWrapperClassList[k];
                            marginInfo.SortIndex = rowWrapperClassList[k].SortIndex;
                        }
                    }
                }
            }
            // Applying wrappers always ends with a full refresh of values, colours and sizes, as
            // if the calculator had reported new figures, even when no row matched.
            MarginInfoCalculator_MarginInfoUpdated();
        }

        #region Table

        /// <summary>
        /// Sizes panelHeader to fit the margin table: one RowHeight to start, plus one for each
        /// visible group row and for each visible row under an expanded parent whose wrapper is
        /// visible. The result is capped so that 30 pixels plus the selector strip stay free.
        /// Example: RowHeight 20 with 2 group rows and 10 visible rows gives 260; at a panel height
        /// of 300 with panel2 shown, 260 + 30 + 26 exceeds 300, so the header gets 244.
        /// </summary>
        void Table_RefreshMarginValues()
        {
            int heightRows = table.RowHeight;
            int toolBarHeight;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                TopLevelRow topLevelRow = table.Rows[i] as TopLevelRow;
                if (topLevelRow != null)
                {
                    if (topLevelRow.Visible)
                        heightRows += table.RowHeight;
                }
                else
                {
                    TreeRow gridRow = table.Rows[i];
                    MarginInfoRow marginInfo = gridRow.Tag as MarginInfoRow;
                    if (gridRow != null && gridRow.Visible && gridRow.IsParentExpanded && marginInfo != null && marginInfo.RowProperyClass != null && marginInfo.RowProperyClass.visible)
                        heightRows += table.RowHeight;
                }
            }

            toolBarHeight = panel2.Visible ? 26 : 0;
            if (this.Height < heightRows + 30 + toolBarHeight)
            {
                panelHeader.Height = this.Height - (30 + toolBarHeight);
            }
            else
            {
                panelHeader.Height = heightRows;
            }

            // The back panels are adjusted after the header so that they work from its new height.
            AdjustBackPanels();
        }
        /// <summary>
        /// Each focus change in the margin table recomputes the header height.
        /// </summary>
        void this_FocusedElementChanged(object sender, EventArgs e)
        {
            Table_RefreshMarginValues();
        }

        /// <summary>
        /// Fits the lower panels into the space the header leaves. BackPanelRow3 follows
        /// BackPanelRow2's height when that is under 20, and is 20 otherwise. BackPanel needs 30
        /// pixels plus 30 more; with less room it takes whatever is left, and its buttons and both
        /// lower panels are hidden. Example: height 300, toolbar 26 and header 244 need 330, so
        /// BackPanel gets 0 and the portfolio grid is hidden.
        /// </summary>
        private void AdjustBackPanels()
        {
            int toolBarHeight = panel2.Visible ? 26 : 0;
            if (BackPanelRow3 != null && BackPanelRow2 != null && BackPanelRow2.Height < 20)
            {
                BackPanelRow3.Height = BackPanelRow2.Height;
            }
            else if (BackPanelRow3 != null && BackPanelRow2 != null)
            {
                BackPanelRow3.Height = 20;
            }
            if (BackPanel != null && this.Height < 30 + toolBarHeight + panelHeader.Height + 30)
            {
                BackPanel.Height = this.Height - (30 + toolBarHeight + panelHeader.Height);
                addPortfolioPositionButton.Visible = false;
                refreshButton.Visible = false;
                BackPanelRow2.Visible = BackPanelRow3.Visible = false;
            }
            else if (BackPanel != null)
            {
                BackPanel.Height = 30;
                addPortfolioPositionButton.Visible = true;
                refreshButton.Visible = true;
                UpdateAccount();
                BackPanelRow2.Visible = BackPanelRow3.Visible = true;
            }
            // When even the selector strip does not fit, it is shrunk to the panel height minus 30
            // and the method stops; otherwise it is reset to 26.
            if (panel2 != null && panel2.Visible && this.Height < toolBarHeight + 30)
            {
                panel2.Height = this.Height - 30;
                return;
            }
            if (panel2 != null && panel2.Visible)
            {
                panel2.Height = 26;
            }
        }
        #endregion

        #region BackPanel
        /// <summary>
        /// The refresh button only asks the calculator to recompute; the panel redraws when the
        /// calculator raises MarginInfoUpdated.
        /// </summary>
        private void this_OnRefreshMarginRequirements(Object sender, EventArgs e)
        {
            if (marginInfoCalculator != null)
            {
                marginInfoCalculator.UpdateMarginInfo();
            }
        }
        #endregion
    }
}
