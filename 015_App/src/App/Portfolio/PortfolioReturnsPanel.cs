/*
 * Shows a portfolio's returns for the selected account as a chart plus an optional table of dated
 * percent rows, driven by a range selector and a drop-down button with two check items. Changing
 * the account or the range calls RefreshStatistics, which sends returns statistics requests to the
 * vendor and passes their payloads to ProcessStatisticsMessage. That method fills the table rows
 * and hands the results to the chart panel. The chart panel reports back through its ChartUpdated
 * and ChartStateChanged events, and the check items switch the table's visibility and the chart's
 * log scale. Chart settings are nested inside this panel's XML settings and property list.
 */
namespace App.Portfolio {
    using App.Panels;
    using Bindings2;
    using Charting;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.message;
    using static com.TalnoNor.Trading.util.Utils;
    using Connection;
    using Controls2;
    using Core2;
    using EnumHelper;
    using PortfolioCharting;
    using ChartDataState = PortfolioCharts.NoDataState;
    using QuickTableControls;
    using Resources;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml;
    // The returns statistics requests and their answers (the server's dated percent results: daily returns,
    // the assets' per-instrument returns, the best / worst months).
    using PortfolioStatisticsType = App.Portfolio.ReturnsStatisticsKind;
    using PortfolioStatisticsMessage = App.Portfolio.ReturnsStatisticsRequest;
    using DailyReturn = global::Connections.PercentResult;
    using AdditionalReturn = global::Connections.PercentResult;
    using AssetReturn = global::Connections.TradableRouteResult;
    using StatisticDetailsRange = global::Connections.BestWorstResult;

    [ScreenName("PortfolioReturnsPanel")]
    internal partial class PortfolioReturnsPanel : ApplicationPanelBase {
        public override bool ShowToolBar {
            get => base.ShowToolBar;
            set {
                // The top strip holding the range selector and details button is shown or hidden
                // together with the base toolbar flag.
                topPanel.Visible = base.ShowToolBar = value;
            }
        }

        public com.TalnoNor.Trading.cache.Account SelectedAccount {
            get => selectedAccount;
            set {
                selectedAccount = value;
                // Every assignment starts a refresh, even when the same account is set again; the
                // refresh runs on a worker task and the setter returns before it finishes.
                RefreshStatistics();
            }
        }

        public override string PanelHeader => global::Charting.Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.Header");
        public PortfolioReturnsPanel(global::Charting.AppContext app) : base(app) {
            topPanel = new Panel();
            contentPanel = new Panel();
            chartPanel = new Panel();
            splitter = new AdvancedSplitter();
            tablePanel = new Panel();
            rangeSelector = new AdvancedComboBox();
            returnDetailsButton = new AdvancedButton();
            portfolioReturnsStatistics = new ChartActionMenuItem(string.Empty);
            assetReturnsStatistics = new ChartActionMenuItem(string.Empty);
            // The chart panel is created before InitializeComponent, because that method docks it
            // and reads its layout.
            portfolioReturnsChartPanel = new PortfolioReturnsChartPanel(app);
            portfolioReturnsChartPanel.ChartUpdated += OnChartUpdated;
            portfolioReturnsChartPanel.ChartStateChanged += OnChartStateChanged;
            InitializeComponent();
            TopLevel = false;
            Dock = DockStyle.Fill;
            AllowFloat = AllowMaximize = false;
            manageableParameters = false;
            IsInitialized = false;
            Visible = true;
            isLinkable = true;
            showInWindowList = false;
            HasHeader = false;
            isResizable = true;
            FormBorderStyle = FormBorderStyle.None;
            isThemeable = true;
            harmonizeSettings = false;
            storeSettingsInTextBlock = false;
            isModified = false;
            canBeTemplate = false;
            ShowToolBar = true;
            BuildPopupMenu(true);
            // Each time the drop-down opens, the asset item's check is synced with the chart's log
            // scale. A warning icon and tooltip are shown only when log scale is on and the chart
            // cannot zoom out; otherwise they are cleared.
            returnDetailsButton.PopupOpening += (sender, e) => {
                returnDetailsButton.Checked = true;
                assetReturnsStatistics.Checked = portfolioReturnsChartPanel.IsLogScale;
                if (portfolioReturnsChartPanel.IsLogScale && !portfolioReturnsChartPanel.CanZoomOut) {
                    assetReturnsStatistics.Image = assetsWarningImage;
                    assetReturnsStatistics.ImageCorrectionNecessary = true;
                    assetReturnsStatistics.ToolTipText = assetsWarningText;
                }
                else {
                    assetReturnsStatistics.Image = null;
                    assetReturnsStatistics.ImageCorrectionNecessary = false;
                    assetReturnsStatistics.ToolTipText = null;
                }
            };
            returnDetailsButton.PopupClose += (sender, e) => {
                returnDetailsButton.Checked = false;
            };
            // Theme and localization are applied again here because the base constructor ran them
            // before these controls existed.
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Builds the control tree. The range selector is filled with one item per ChartRange
        /// value, each labelled with the translation of that value's description. The first item is
        /// selected before the change handler is attached, so building the panel does not start a
        /// refresh. The table panel and splitter start hidden until the portfolio statistics item
        /// is checked. WinForms docks children from the last added to the first. That places the
        /// table at the left edge, the splitter beside it, and the chart in the remaining space,
        /// with the top strip docked above the content.
        /// </summary>
        private void InitializeComponent() {
            SuspendLayout();
            splitter.SuspendLayout();
            returnDetailsButton.SuspendLayout();
            rangeSelector.SuspendLayout();
            portfolioReturnsChartPanel.SuspendLayout();
            contentPanel.SuspendLayout();
            topPanel.SuspendLayout();
            tablePanel.SuspendLayout();
            chartPanel.SuspendLayout();
            // initializing chart
            portfolioReturnsChartPanel.Name = "portfolioReturnsChartPanel";
            portfolioReturnsChartPanel.Dock = DockStyle.Fill;
            // 
            // rangeSelector
            // 
            rangeSelector.Name = "rangeSelector";
            rangeSelector.Size = new Size(86, 25);
            rangeSelector.Location = new Point(0, 0);
            foreach (ChartRange value in Enum.GetValues(typeof(ChartRange))) {
                var text = global::Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription<ChartRange>(value));
                rangeSelector.Items.Add(new ComboItem(text, value));
            }

            rangeSelector.SelectedIndex = 0;
            rangeSelector.SelectedIndexChanged += OnRangeSelectorSelectedIndexChanged;
            // 
            // returnDetailsButton
            // 
            returnDetailsButton.Name = "returnDetailsButton";
            returnDetailsButton.Visible = true;
            returnDetailsButton.Size = new Size(25, 25);
            returnDetailsButton.Location = new Point(rangeSelector.Bounds.Right + 4, rangeSelector.Location.Y);
            returnDetailsButton.Style = AdvancedButtonStyle.ToolBar;
            returnDetailsButton.AutoExpandOnClick = true;
            returnDetailsButton.ShowSubItems = true;
            returnDetailsButton.DontDrawAutoExpandArrow = true;
            returnDetailsButton.ImageAlign = ContentAlignment.MiddleCenter;
            returnDetailsButton.DropDownItems = new List<ToolStripItem>() {
                portfolioReturnsStatistics,
                assetReturnsStatistics
            };
            //
            // portfolioReturnsStatistics
            //
            portfolioReturnsStatistics.Name = "portfolioReturnsStatistics";
            portfolioReturnsStatistics.Checked = false;
            portfolioReturnsStatistics.CheckOnClick = true;
            portfolioReturnsStatistics.CheckedChanged += OnStatisticsItemCheckedChanged;
            //
            // assetReturnsStatistics
            //
            assetReturnsStatistics.Name = "assetReturnsStatistics";
            assetReturnsStatistics.Checked = false;
            assetReturnsStatistics.CheckOnClick = true;
            assetReturnsStatistics.CheckedChanged += OnStatisticsItemCheckedChanged;
            // 
            // statisticsTable
            // 
            this.PositionStore = new QuickTable();
            this.PositionStore.Name = "statisticsTable";
            this.PositionStore.Dock = DockStyle.Fill;
            this.PositionStore.BindTable(new PortfolioReturnsItem(), this);
            this.PositionStore.LinkedToolBar = this.PopupMenu;
            this.PositionStore.SelectionChanged += this.OnStatisticsTableSelectionChanged;
            // 
            // splitter
            // 
            splitter.Name = "splitter";
            splitter.Dock = DockStyle.Left;
            splitter.Width = 5;
            splitter.Visible = false;
            // 
            // chartPanel
            // 
            chartPanel.Controls.Add(this.portfolioReturnsChartPanel);
            chartPanel.Name = "chartPanel";
            chartPanel.Dock = DockStyle.Fill;
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.rangeSelector);
            this.topPanel.Controls.Add(this.returnDetailsButton);
            topPanel.Name = "topPanel";
            topPanel.Dock = DockStyle.Top;
            topPanel.Height = 26;
            // 
            // tablePanel
            // 
            tablePanel.Controls.Add(this.PositionStore);
            tablePanel.Name = "tablePanel";
            tablePanel.Dock = DockStyle.Left;
            tablePanel.Width = 289;
            tablePanel.Margin = new Padding(0, 0, 5, 0);
            tablePanel.Visible = false;
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.chartPanel);
            this.contentPanel.Controls.Add(this.splitter);
            this.contentPanel.Controls.Add(this.tablePanel);
            contentPanel.Name = "contentPanel";
            contentPanel.Dock = DockStyle.Fill;
            // 
            // PortfolioReturnsPanel
            // 
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.topPanel);
            portfolioReturnsChartPanel.ResumeLayout(false);
            returnDetailsButton.ResumeLayout(false);
            rangeSelector.ResumeLayout(false);
            splitter.ResumeLayout(false);
            tablePanel.ResumeLayout(false);
            chartPanel.ResumeLayout(false);
            topPanel.ResumeLayout(false);
            contentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The null checks let this run from the base constructor before the controls exist. The
        /// warning bitmap is reloaded for each theme and used by the drop-down opening handler.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();
            portfolioReturnsChartPanel?.ThemeChanged();
            rangeSelector?.ThemeChanged();
            splitter?.ThemeChanged();
            if (returnDetailsButton != null) {
                returnDetailsButton.ThemeImage = AppContext2.Instance.ThemeColors.GetBitmap("portfolio_management.returns.return_details_button_default.png", false);
                returnDetailsButton.ThemeImageCheked = AppContext2.Instance.ThemeColors.GetBitmap("portfolio_management.returns.return_details_button_clicked.png", false);
            }

            assetsWarningImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.12x12_error_yellow.png", false);
        }

        public override void Localize() {
            base.Localize();
            portfolioReturnsChartPanel?.Localize();
            // The base constructor localizes the panel before this one has created its controls.
            if (rangeSelector == null)
                return;
            portfolioReturnsStatistics.Text = global::Charting.Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.MenuItem.Returns");
            assetReturnsStatistics.Text = global::Charting.Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets");
            // Re-translates the existing combo items in place, so the selection and the enum
            // values they carry are kept.
            foreach (ComboItem item in rangeSelector.Items.OfType<ComboItem>()) {
                var textId = global::Core.Enums.EnumDescriptionExtensions.GetDescription<ChartRange>((ChartRange)item.value);
                item.Text = global::Charting.Localization2.Translate(textId);
            }

            assetsWarningText = global::Charting.Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.MenuItem.Assets.Error");
        }

        /// <summary>
        /// Selecting a value that is already selected raises no SelectedIndexChanged, so in that
        /// case the handler is called directly. Either way, the chart mode is set and the
        /// statistics are refetched.
        /// </summary>
        private void OnChartStateChanged(ChartRange type) {
            if (ComboBoxHelper.GetSelectedValue<ChartRange>(rangeSelector) == type) {
                OnRangeSelectorSelectedIndexChanged(rangeSelector, EventArgs.Empty);
            }
            else {
                ComboBoxHelper.SelectValue(rangeSelector, type);
            }
        }

        /// <summary>
        /// Flipping the check raises CheckedChanged, which shows or hides the table and turns chart
        /// autoscale on or off.
        /// </summary>
        private void OnChartUpdated() {
            portfolioReturnsStatistics.Checked = !portfolioReturnsStatistics.Checked;
        }

        /// <summary>
        /// Shared by both check items. The portfolio item shows or hides the table and splitter and
        /// sets chart autoscale to the same value. The asset item sets the chart's log scale.
        /// </summary>
        private void OnStatisticsItemCheckedChanged(object sender, EventArgs e) {
            if (sender == portfolioReturnsStatistics) {
                var item = portfolioReturnsChartPanel;
                bool visible;
                tablePanel.Visible = visible = splitter.Visible = portfolioReturnsStatistics.Checked;
                item.IsAutoScaled = visible;
            }
            else if (sender == assetReturnsStatistics) {
                portfolioReturnsChartPanel.IsLogScale = assetReturnsStatistics.Checked;
            }
        }

        private void OnRangeSelectorSelectedIndexChanged(object sender, EventArgs e) {
            // The chart mode is set before the refresh, because RefreshStatistics reads the same
            // selected range to choose its requests.
            portfolioReturnsChartPanel.ChartMode = ComboBoxHelper.GetSelectedValue<ChartRange>(rangeSelector);
            RefreshStatistics();
        }

        /// <summary>
        /// The return values of the selected rows become horizontal levels on the chart. With no
        /// selection an empty list is passed, which clears them, and the chart date is left
        /// unchanged. Otherwise the chart moves to the date of the last selected row.
        /// </summary>
        private void OnStatisticsTableSelectionChanged(object sender, EventArgs e) {
            var pfReturns = PositionStore.SelectedRows.OfType<PortfolioReturnsItem>();
            var portReturns = pfReturns.Select(item => item.ReturnValue).ToList();
            portfolioReturnsChartPanel.SetLevels(portReturns);
            if (pfReturns.Count() > 0) {
                portfolioReturnsChartPanel.SelectDate(pfReturns.Last().Date);
            }
        }

        public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate) {
            var element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
            // The chart's settings are wrapped in a PortfolioReturnsChartSettings element.
            // SetXmlSettings looks for that element by name and reads its first child.
            var returns = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("PortfolioReturnsChartSettings");
            returns.AppendChild(portfolioReturnsChartPanel.GetXmlSettings(isCommon, allowHidden, isTemplate));
            element.AppendChild(returns);
            return element;
        }

        public override void SetXmlSettings(XmlElement element) {
            // A null element is ignored entirely, including the base settings.
            if (element != null) {
                base.SetXmlSettings(element);
                for (int i = 0; i < element.ChildNodes.Count; i++) {
                    if (element.ChildNodes[i].Name == "PortfolioReturnsChartSettings") {
                        portfolioReturnsChartPanel.SetXmlSettings(element.ChildNodes[i].FirstChild as XmlElement);
                        // The asset check item mirrors the restored log scale. Its CheckedChanged
                        // handler writes the same value back to the chart.
                        assetReturnsStatistics.Checked = portfolioReturnsChartPanel.IsLogScale;
                    }
                }
            }
        }

        public override ArrayList Properties {
            get {
                var returnList = base.Properties;
                returnList.AddRange(portfolioReturnsChartPanel.Properties);
                // Two hidden boolean properties carry the check states of the statistics items, so
                // callBack can restore them.
                var assetPropertyVisible = new PropertyItem("assetReturnsStatisticsVisible", assetReturnsStatistics.Checked, 4, "property.hidden");
                returnList.Add(assetPropertyVisible);
                assetPropertyVisible = new PropertyItem("portfolioReturnsStatisticsVisible", portfolioReturnsStatistics.Checked, 4, "property.hidden");
                returnList.Add(assetPropertyVisible);
                return returnList;
            }
            set => base.Properties = value;
        }

        /// <summary>
        /// The chart properties are applied first. The two check states are applied afterwards, and
        /// each raises CheckedChanged, which reapplies log scale and table visibility to the
        /// updated chart. A missing or non-boolean entry leaves its item unchanged.
        /// </summary>
        public override void callBack(ArrayList properties) {
            base.callBack(properties);
            portfolioReturnsChartPanel.callBack(properties);
            var assetVisiblePoperty = PropertyItem.Find(properties, "assetReturnsStatisticsVisible");
            if (assetVisiblePoperty != null && assetVisiblePoperty.Value is bool assetVisible) {
                assetReturnsStatistics.Checked = assetVisible;
            }

            var pfVisiblePoperty = PropertyItem.Find(properties, "portfolioReturnsStatisticsVisible");
            if (pfVisiblePoperty != null && pfVisiblePoperty.Value is bool pfVisible) {
                portfolioReturnsStatistics.Checked = pfVisible;
            }
        }

        private async Task RefreshStatistics() {
            await Task.Run(() => {
                // Old rows and chart content are cleared before any request is sent, so a missing
                // account leaves an empty chart in the NoData state.
                PositionStore.ResetRows();
                portfolioReturnsChartPanel.Refresh2();
                if (SelectedAccount != null) {
                    SetNoDataState(ChartDataState.Loading);
                    var accountId = SelectedAccount.AccountId;
                    var type = ComboBoxHelper.GetSelectedValue<ChartRange>(rangeSelector);
                    var statisticsType = PortfolioStatisticsType.ReturnsWithStat;
                    PortfolioStatisticsType? portfolioInfoDetails = null;
                    var infoDetails = PortfolioStatisticsType.ReturnsStatisticsDetails;
                    // The defaults match the portfolio case but send no separate Returns request.
                    // With those defaults, ProcessStatisticsMessage skips the ReturnsWithStat
                    // payload because it is not a two-element array. The Assets range asks for
                    // per-instrument returns and their details instead.
                    switch (type) {
                        case ChartRange.Assets:
                            statisticsType = PortfolioStatisticsType.AssetsReturnsWithStat;
                            infoDetails = PortfolioStatisticsType.AssetsReturnReturnStatisticsDetails;
                            break;
                        case ChartRange.Portfolio:
                            statisticsType = PortfolioStatisticsType.ReturnsWithStat;
                            portfolioInfoDetails = PortfolioStatisticsType.Returns;
                            infoDetails = PortfolioStatisticsType.ReturnsStatisticsDetails;
                            break;
                    }

                    var message = new PortfolioStatisticsMessage(accountId, statisticsType);
                    var infoMessage = new PortfolioStatisticsMessage(accountId, infoDetails);
                    global::Charting.UserSession.Current.DCache.SendToVendor(message);
                    // For the portfolio range, the two payloads are combined into an array holding
                    // the portfolio returns and the extra returns, in that order. The
                    // ReturnsWithStat case of ProcessStatisticsMessage reads this array. Payloads
                    // are read right after SendToVendor returns, so the results are expected on
                    // the messages by then.
                    if (portfolioInfoDetails.HasValue) {
                        var portfolioInfoMessage = new PortfolioStatisticsMessage(accountId, portfolioInfoDetails.Value);
                        global::Charting.UserSession.Current.DCache.SendToVendor(portfolioInfoMessage);
                        object[] value = { message.Payload, portfolioInfoMessage.Payload };
                        message.Payload = value;
                    }

                    global::Charting.UserSession.Current.DCache.SendToVendor(infoMessage);
                    ProcessStatisticsMessage(message);
                    ProcessStatisticsMessage(infoMessage);
                    // Ready is set once both messages are processed, even when they added no rows.
                    SetNoDataState(ChartDataState.Ready);
                }
                else {
                    SetNoDataState(ChartDataState.NoData);
                }

                PositionStore.RequestRepaint();
                portfolioReturnsChartPanel.Invalidate();
            });
        }

        public void SetNoDataState(ChartDataState noDataState) {
            portfolioReturnsChartPanel.SetNoDataState(noDataState);
        }

        /// <summary>
        /// Messages that are null, unsuccessful or without payload are ignored. So is a payload of
        /// an unexpected shape, with no error state shown.
        /// </summary>
        private void ProcessStatisticsMessage(PortfolioStatisticsMessage message) {
            if (message != null
                && message.IsSuccess()
                && message.Payload != null) {
                var account = global::Charting.UserSession.Current.GetAccounts().GetAccount(message.GetAccountId());
                // Adds one row per daily return. Its benchmark value is the first extra return on
                // the same calendar day, with the time of day ignored, or NaN when there is none.
                // Every daily return scans the whole benchmark list: 250 days against 250
                // benchmark entries is 62,500 date comparisons.
                void addChartData(List<DailyReturn> portfolioReturns, List<AdditionalReturn> benchmarkReturns) {
                    foreach (var dailyResult in portfolioReturns) {
                        var benchmarkItem = benchmarkReturns.FirstOrDefault(additonal => additonal.Date.Date == dailyResult.Date.Date);
                        PositionStore.GetOrCreateRow(new PortfolioReturnsItem(account, dailyResult.Date, dailyResult.Percent, benchmarkItem == null ? double.NaN : benchmarkItem.Percent, 1440));
                    }

                    portfolioReturnsChartPanel.SetDailyResults(portfolioReturns);
                }

                // Rows here use the currently selected account rather than the message's account,
                // and each asset's percent fills both the return and benchmark slots.
                void addStatAssetData(List<AssetReturn> assetsStatisticsData) {
                    foreach (AssetReturn dailyResult in assetsStatisticsData) {
                        PositionStore.GetOrCreateRow(new PortfolioReturnsItem(SelectedAccount, dailyResult.Date, dailyResult.Percent, dailyResult.Percent, 43200));
                    }

                    portfolioReturnsChartPanel.SetDailyResults(assetsStatisticsData);
                }

                // Both details kinds carry best and worst ranges, which go straight to the chart
                // without adding table rows.
                switch (message.GetStatisticsType()) {
                    case PortfolioStatisticsType.ReturnsWithStat:
                        var getResults = message.Payload as object[];
                        if (getResults == null || getResults.Length != 2) {
                            return;
                        }

                        var portfolioReturns = getResults[0] as List<DailyReturn>;
                        var benchmarkReturns = getResults[1] as List<AdditionalReturn>;
                        if (portfolioReturns == null || benchmarkReturns == null) {
                            return;
                        }

                        addChartData(portfolioReturns, benchmarkReturns);
                        break;
                    case PortfolioStatisticsType.AssetsReturnsWithStat:
                        var statistics = message.Payload as List<AssetReturn>;
                        if (statistics == null) {
                            return;
                        }

                        addStatAssetData(statistics);
                        break;
                    case PortfolioStatisticsType.ReturnsStatisticsDetails:
                    case PortfolioStatisticsType.AssetsReturnReturnStatisticsDetails:
                        var portfolioInfoDetails = message.Payload as List<StatisticDetailsRange>;
                        if (portfolioInfoDetails == null) {
                            return;
                        }

                        portfolioReturnsChartPanel.SetDailyResults(portfolioInfoDetails);
                        break;
                }
            }
        }

        /// <summary>
        /// Goes through the SelectedAccount setter, so it also triggers a refresh.
        /// </summary>
        public void SetAccount(com.TalnoNor.Trading.cache.Account account) {
            SelectedAccount = account;
        }

        public override void SaveDeafaultSettings(bool applySettings = true) {
            base.SaveDeafaultSettings(applySettings);
            portfolioReturnsChartPanel?.SaveDeafaultSettings(applySettings);
        }

        public override string ToString() => "NAME_PORTFOLIO_MANAGEMENT_RETURNS_PANEL";
        /// <summary>
        /// Unsubscribes the chart and table handlers so that no callbacks reach this panel during
        /// or after disposal. The chart panel is then disposed here, before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (portfolioReturnsChartPanel != null) {
                portfolioReturnsChartPanel.ChartUpdated -= OnChartUpdated;
                portfolioReturnsChartPanel.ChartStateChanged -= OnChartStateChanged;
                portfolioReturnsChartPanel.Dispose();
            }

            if (PositionStore != null) {
                PositionStore.SelectionChanged -= OnStatisticsTableSelectionChanged;
            }

            base.Dispose(disposing);
        }
    }
}
