/*
 * Embedded panel that holds one growth chart filling its area, and passes data, the no-data state,
 * theme, localisation and saved properties on to that chart. The constructor turns off floating,
 * docking, closing, maximising, minimising, the header, toolbar, status bar and selectors, so the
 * panel works only as a host inside another view. When the chart asks for settings, the panel
 * settings screen opens for this panel. ChartUpdated subscriptions go straight to the chart's
 * ReloadRequested event.
 */
using App.Panels;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using PortfolioCharts;
using Connection;
using Charting;
using Core2;
using com.TalnoNor.Trading.cache;
using Controls2;
using Resources;
using Screens;
using PortfolioGrowthChart = AdvancedCharts.GrowthChart;
using Snapshot = Connections.AmountResult;
using ImageState = PortfolioViews.NoDataStates;
using ChartHost = Charting.AdvancedChartControl;

namespace PortfolioViews
{
    [ScreenName("PortfolioGrowthChartPanel")]
    internal partial class PortfolioGrowthChartPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Add and remove go directly to the chart, so this panel keeps no handler list of its own
        /// and relies on growthChart, which the constructor sets.
        /// </summary>
        public event Action ChartUpdated
        {
            add
            {
                growthChart.ReloadRequested += value;
            }
            remove
            {
                growthChart.ReloadRequested -= value;
            }
        }
        public override string PanelHeader => Localization2.Translate("panel.PortfolioManagement.GrowthPanel.Header");
        public PortfolioGrowthChartPanel(Charting.AppContext app)
            : base(app)
        {
            TopLevel = false;
            base.Dock = DockStyle.Fill;
            AllowFloat = (AllowDock = false);
            AllowClose = false;
            IsInitialized = false;
            base.Visible = true;
            IsEmbedded = true;
            ShowLotsInAmounts = true;
            ShowStatusBar = false;
            HasHeader = false;
            AllowMaximize = false;
            FormBorderStyle = FormBorderStyle.None;
            AllowMinimize = false;
            ShowSymbolSelector = (ShowAccountSelector = false);
            AllowLinking = false;
            ShowToolBar = false;
            SetPanelPadding(Padding.Empty);
            PortfolioGrowthChart margin = new PortfolioGrowthChart(app);
            margin.Margin = Padding.Empty;
            margin.Name = "ProtfolioGrowthChart";
            margin.Dock = DockStyle.Fill;
            growthChart = margin;
            growthChart.ShowSettingsRequested += new Action(OnSettingsRequested);
            Controls.Add(growthChart);
            BuildPopupMenu(true);
        }
        public override string ToString()
        {
            return "NAME_PORTFOLIO_MANAGEMENT_GROWTH_CHART_PANEL";
        }
        public void SetChartData(List<Snapshot> lists, Account selectedAccount)
        {
            growthChart.SetData(lists, selectedAccount);
        }
        public void SetNoDataState(ImageState noDataState)
        {
            growthChart.SetNoDataState(noDataState);
        }
        public override void ThemeChanged()
        {
            // Updates the base panel first, then the chart; the null-conditional skips the chart
            // while the field is still unset.
            base.ThemeChanged();
            ((ChartHost)growthChart)?.ThemeChanged();
        }
        public override void Localize()
        {
            base.Localize();
            ((ChartHost)growthChart)?.Localize();
        }
        public override ArrayList Properties
        {
            get
            {
                // Returns a single list with the base panel's properties first and the chart's
                // after them. The setter only stores the value in PanelProperties, and callBack
                // passes the same list to both the base panel and the chart.
                ArrayList properties = base.Properties;
                properties.AddRange(growthChart.Properties);
                return properties;
            }
            set
            {
                PanelProperties = value;
            }
        }
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            growthChart.callBack(properties);
        }
        protected override void Dispose(bool disposing)
        {
            if (growthChart != null)
            {
                // A new delegate for the same method and target compares equal to the one added in
                // the constructor, so this removes the subscription.
                growthChart.ShowSettingsRequested -= new Action(OnSettingsRequested);
                growthChart.Dispose();
            }
            base.Dispose(disposing);
        }
        private void OnSettingsRequested()
        {
            // Opens the settings screen on its default page, with this panel as the target.
            PanelSettingsScreen.Show(this, Screens.DefaultPage.Default);
        }
    }
}
