/*
 * Hosts a date-range selector on a top strip and a portfolio growth chart below it. When the
 * selector raises ReloadRequested, the panel builds a portfolio-growth statistics request for the
 * stored account and the chosen range, sends it through the session data cache on a worker thread,
 * and passes a list payload to the chart. The chart's ChartUpdated event and SetAccount both ask
 * the selector to refresh its selection. With no account set, the chart gets an empty list and a
 * Loading state instead of a request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Connection;
using OrderEntry2;
// The growth statistics request and its answer check under the names this panel uses (core's request model).
using PortfolioStatsRequestMessage = Connections.PortfolioStatisticsRequest;
using IBrokerResponseCase = Connections.IBrokerResponseCase;
using PortfolioStatisticsDataMessage = Connections.AmountResult;

namespace PortfolioViews
{
    /// <summary>
    /// Shows the portfolio growth chart of the selected account for the dates chosen in the selector.
    /// </summary>
    partial class PortfolioGrowthPanel : ApplicationPanelBase
    {

        #region properties

        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            // The setter also shows or hides the top strip, so topPanel must exist before the
            // first assignment in the constructor.
            set => topPanel.Visible = base.ShowToolBar = value;
        }
        public override string PanelHeader => Localization2.Translate("panel.PortfolioManagement.GrowthPanel.Header");
        #endregion

        #region Constructor

        public PortfolioGrowthPanel(Charting.AppContext application)
            : base(application)
        {
            topPanel = new Panel();
            chartPanel = new Panel();
            portfolioGrowthCharit = new NewTradeSelector(false, false);
            portfolioGrowthChartInstance = new PortfolioGrowthChartPanel(application); // Create an instance of the chart
            // Each chart update makes the selector re-run its selection refresh.
            portfolioGrowthChartInstance.ChartUpdated += portfolioGrowthCharit.RefreshSelection;
            // All four controls are created above because this call docks them and wires the
            // selector's event.
            assignControlManager();
            //Form properties
            TopLevel = false;
            Dock = DockStyle.Fill;
            isFooterShown = isInfoPanelShown = false;
            isCloseMenuItemVisible = false;
            IsInitialized = false;
            Visible = true;
            showCloseBtn = true;
            showCloseButton = false;
            HasHeader = true;
            FormBorderStyle = FormBorderStyle.None;
            CanBeHidden = true;
            CanBeSelected = false;
            isLinkEnabled = false;
            isGroupEnabled = false;
            IsMdiManaged = false;
            ShowToolBar = true;
            ThemeChanged();
            Localize();
            DateTime fromTime = portfolioGrowthCharit.RangePicker.Value;
            DateTime toTime = portfolioGrowthCharit.RangePicker.ToValue;
            // Widens the start back a week to midnight: a From value of day D at 14:30 becomes day
            // D minus 7 at 00:00:00.
            portfolioGrowthCharit.RangePicker.Value = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day, 0, 0, 0).AddDays(-7);
            // Moves the end to the last second of its day so the whole final day is inside the
            // range.
            portfolioGrowthCharit.RangePicker.ToValue = new DateTime(toTime.Year, toTime.Month, toTime.Day, 23, 59, 59);
            portfolioGrowthCharit.PopulatePeriods(new string[] { "panel.selector.DC.Range" }, false);
        }

        private void assignControlManager()
        {
            // Layout is suspended on every container while children are added and docked, then
            // resumed together at the end.
            SuspendLayout();
            portfolioGrowthChartInstance.SuspendLayout();
            portfolioGrowthCharit.SuspendLayout();
            topPanel.SuspendLayout();
            chartPanel.SuspendLayout();
            //portfolioGrowthChartInstance
            portfolioGrowthChartInstance.Name = "portfolioGrowthChartPanel";
            portfolioGrowthChartInstance.Dock = DockStyle.Fill;
            chartPanel.Controls.Add(portfolioGrowthChartInstance);
            chartPanel.Name = "chartPanel";
            chartPanel.Dock = DockStyle.Fill;
            //portfolioGrowthCharit
            portfolioGrowthCharit.Dock = DockStyle.Fill;
            portfolioGrowthCharit.ReloadRequested += onCurrencyChange;
            portfolioGrowthCharit.AttachToHost(null);
            portfolioGrowthCharit.RangePicker.Format = DateTimePickerFormat.Short;

            topPanel.Controls.Add(portfolioGrowthCharit);
            topPanel.Name = "topPanel";
            topPanel.Dock = DockStyle.Top;
            topPanel.Height = 26;
            //Control
            Controls.Add(chartPanel);
            Controls.Add(topPanel);
            portfolioGrowthChartInstance.ResumeLayout(false);
            portfolioGrowthCharit.ResumeLayout(false);
            chartPanel.ResumeLayout(false);
            topPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion Constructor

        #region OverriddenMethods
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            portfolioGrowthChartInstance?.ThemeChanged();
            portfolioGrowthCharit?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            portfolioGrowthChartInstance?.Localize(); // Added this for translation.
            portfolioGrowthCharit?.RefreshCaptions();
        }
        #endregion OverriddenMethods

        #region method

        private void onCurrencyChange(DateRangeChangedArgs prms)
        {
            // The task is discarded so the selector's handler returns at once while the request
            // runs.
            _ = refreshPortfolioGrowth(prms.StartTime, prms.EndTime);
        }

        /// <summary>
        /// Shows Updating, awaits the cache send, updates the chart only on a good response with a
        /// list payload, then shows Display.
        /// </summary>
        private async Task refreshPortfolioGrowth(DateTime startTime, DateTime endTime)
        {
            if (accountFiltered == null)
            {
                // Here accountFiltered is null, so the chart is cleared with an empty list and a
                // null account.
                SetNoDataState(NoDataStates.Loading);
                portfolioGrowthChartInstance.SetChartData(new List<PortfolioStatisticsDataMessage>(), accountFiltered);
                return;
            }
            SetNoDataState(NoDataStates.Updating);
            var message = new PortfolioStatsRequestMessage(accountFiltered.AccountId, PortfolioStatisticsType.PortfolioGrowth, startTime, endTime);
            // SendToVendor runs on the thread pool so the UI thread is not blocked; when the await
            // began on the UI thread, the code after it resumes there, so the chart calls stay on
            // that thread.
            await System.Threading.Tasks.Task.Run(() => UserSession.Current.DCache.SendToVendor(message));
            // The answer is read back from the same request object after the send.
            if (((IBrokerResponseCase)message).responseOkay())
            {
                if (message.Payload is List<PortfolioStatisticsDataMessage> ps)
                {
                    portfolioGrowthChartInstance.SetChartData(ps, accountFiltered);
                }
            }
            // Reached whether or not the response was good, so a failed request leaves the
            // previous chart data on display.
            SetNoDataState(NoDataStates.Display);
        }

        public void SetNoDataState(NoDataStates noDataState)
        {
            portfolioGrowthChartInstance.SetNoDataState(noDataState);
        }

        public void SetAccount(Account account)
        {
            // The account is stored before the refresh so that any reload the selector starts uses
            // it.
            accountFiltered = account;
            portfolioGrowthCharit.RefreshSelection();
        }

        public override void SaveDeafaultSettings(bool applySettings = true)
        {
            base.SaveDeafaultSettings(applySettings);
            portfolioGrowthChartInstance?.SaveDeafaultSettings(applySettings);
        }

        /// <summary>
        /// Returns a fixed key rather than any account or range details.
        /// </summary>
        public override string ToString() => "NAME_PORTFOLIO_MANAGEMENT_GROWTH_PANEL";

        #endregion method
    }
}
