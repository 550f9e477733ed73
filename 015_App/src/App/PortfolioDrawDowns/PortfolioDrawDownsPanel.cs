/*
 * Shows an account's drawdowns for a chosen date range as a table on the left and a chart on the
 * right, with a range picker above them. A period change on the picker arrives as ReloadRequested
 * and starts drawDownsSeries, which sends a drawdown statistics request off the UI thread and
 * feeds the resulting list to both the chart and the table. A chart reload request and SetAccount
 * both call the selector's RefreshSelection instead of loading directly. The chart's no-data state
 * follows the load, and theme, localization and default-settings calls are passed on to the child
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using AccountSelection;
using Connection;
using Core2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Controls2;
using Charting;
using Resources;
using OrderEntry2;
using QuickTableControls;
// The last statistics of an account (here its drawdowns) are asked with the portfolio statistics request (core's name for it).
using GetLastStatisticsMessage = Connections.PortfolioStatisticsRequest;

namespace App.PortfolioDrawDowns
{
	[ScreenName("PortfolioDrawDownsPanel")]
	internal class PortfolioDrawDownsPanel : ApplicationPanelBase
	{
		/// <summary>The panel follows the theme's colours (= isThemeable, as the returns panel sets it in the same place).</summary>
		private bool ColorScheme
		{
			get { return isThemeable; }
			set { isThemeable = value; }
		}

		#region Private Fields

		private Panel topPanel;
		private Panel contentPanel;
		private Panel chartPanel;
		private AdvancedSplitter splitter;
		private Panel panelLeft;
		private PortfolioDrawDownsChartPanel chartPanelDrawDowns;
		private NewTradeSelector datePeriodSelector;
		private Account account;


		#endregion

		#region Public Constructors

		public override bool ShowToolBar
		{
			get { return base.ShowToolBar; }
			// Assignments are ignored, so callers cannot switch the toolbar off; the constructor
			// sets base.ShowToolBar directly to turn it on.
			set { }
		}

		public override string PanelHeader
		{
			get => Localization2.Translate("panel.PortfolioManagement.DrawDownsPanel.Header");
		}

		public PortfolioDrawDownsPanel(global::Charting.AppContext app)
			: base(app)
		{
			topPanel = new Panel();
			contentPanel = new Panel();
			chartPanel = new Panel();
			splitter = new AdvancedSplitter();
			panelLeft = new Panel();
			datePeriodSelector = new NewTradeSelector(false, false);
			chartPanelDrawDowns = new PortfolioDrawDownsChartPanel(app);
			chartPanelDrawDowns.ChartRedrawRequested += datePeriodSelector.RefreshSelection;

			initializeComponent();

			TopLevel = false;
			Dock = DockStyle.Fill;
			ShowNewWindow  = false;
			ShowWindowName = false;
			ShowTitle      = false;
			IsInitialized  = false;
			Visible        = true;
			AllowClose     = true;
			Floating       = false;
			HasHeader      = false;

			FormBorderStyle = FormBorderStyle.None;

			ColorScheme = true;

			SaveAsDefaultVisible = false;
			IsSaveable = false;
			LoadFromCabinet = false;
			IsProductPanel = false;

			topPanel.Visible = base.ShowToolBar = true;
			BuildPopupMenu(true);

			ThemeChanged();
			Localize();

			var fromValue = datePeriodSelector.RangePicker.Value;
			var toValue = datePeriodSelector.RangePicker.ToValue;
			
			// The starting range is widened to whole days: From moves to midnight and then back
			// seven days, and To moves to 23:59:59 of its own day; for example, a From of the 10th
			// at 14:30 becomes the 3rd at 00:00:00.
			datePeriodSelector.RangePicker.Value = new DateTime(fromValue.Year, fromValue.Month, fromValue.Day, 0, 0, 0).AddDays(-7);
			datePeriodSelector.RangePicker.ToValue = new DateTime(toValue.Year, toValue.Month, toValue.Day, 23, 59, 59);
			
			datePeriodSelector.PopulatePeriods(new[] {"panel.selector.DC.Range"}, false);
		}

		private void initializeComponent()
		{
			// Layout is suspended on the panel and on every child while they are set up, and
			// ResumeLayout(false) then resumes it without forcing a layout pass for each child.
			SuspendLayout();
			splitter.SuspendLayout();
			datePeriodSelector.SuspendLayout();
			chartPanelDrawDowns.SuspendLayout();
			panelLeft.SuspendLayout();
			topPanel.SuspendLayout();
			chartPanel.SuspendLayout();
			contentPanel.SuspendLayout();

			chartPanelDrawDowns.Name    = "portfolioDrawDownsChartPanel";
			chartPanelDrawDowns.Dock    = DockStyle.Fill;

			PositionStore            = new QuickTable();
			PositionStore.Name       = "drawdownsTable";
			PositionStore.Dock       = DockStyle.Fill;
			// The table is bound using an empty PortfolioDrawDownsItem; setDrawDownsSeries adds
			// the real rows later.
			PositionStore.BindTable(new PortfolioDrawDownsItem(), this);
			PositionStore.ShowFilterRow = false;
			PositionStore.PopupMenu    = PopupMenu;

			datePeriodSelector.Dock                             = DockStyle.Fill;
			datePeriodSelector.ReloadRequested                 += datePeriodSelector_PeriodChanged;
			datePeriodSelector.AttachToHost(null);
			datePeriodSelector.RangePicker.Format               = DateTimePickerFormat.Short;
			splitter.Name                                       = "splitter";
			splitter.Dock                                       = DockStyle.Left;
			splitter.Width                                      = 5;

			chartPanel.Controls.Add(chartPanelDrawDowns);
			chartPanel.Name = "chartPanel";
			chartPanel.Dock = DockStyle.Fill;

			topPanel.Controls.Add(datePeriodSelector);
			topPanel.Name = "topPanel";
			topPanel.Dock = DockStyle.Top;
			topPanel.Height = 26;

			panelLeft.Controls.Add(PositionStore);
			panelLeft.Name = "tablePanel";
			panelLeft.Dock = DockStyle.Left;
			panelLeft.Width = 289;
			panelLeft.Margin = new Padding(0, 0, 5, 0);

			// In WinForms docking the control added last is docked first, so panelLeft takes the
			// left edge, the splitter sits beside it and chartPanel fills the rest; the same rule
			// puts topPanel above contentPanel.
			contentPanel.Controls.Add(chartPanel);
			contentPanel.Controls.Add(splitter);
			contentPanel.Controls.Add(panelLeft);
			contentPanel.Name = "contentPanel";
			contentPanel.Dock = DockStyle.Fill;

			Controls.Add(contentPanel);
			Controls.Add(topPanel);

			chartPanelDrawDowns.ResumeLayout(false);
			datePeriodSelector.ResumeLayout(false);
			splitter.ResumeLayout(false);
			panelLeft.ResumeLayout(false);
			chartPanel.ResumeLayout(false);
			topPanel.ResumeLayout(false);
			contentPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		#region Public methods

		public override string ToString()
		{
			return "NAME_PORTFOLIO_MANAGEMENT_DRAWDOWNS_PANEL";
		}
		#endregion

		#region Overridden methods

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			chartPanelDrawDowns?.ThemeChanged();
			datePeriodSelector?.ThemeChanged();
			splitter?.ThemeChanged();
		}
		public override void Localize()
		{
			base.Localize();
			chartPanelDrawDowns?.Localize();
			datePeriodSelector?.RefreshCaptions();
		}
		#endregion

		#region Public methods
		private void datePeriodSelector_PeriodChanged(DateRangeChangedArgs prms)
		{
			drawDownsSeries(prms.StartTime, prms.EndTime);
		}

		private async Task drawDownsSeries(DateTime startTime, DateTime endTime)
		{
			// With no account, the chart shows NO_SELECTED_ACCOUNT and gets an empty series, and
			// the table keeps its current rows.
			if (account is null)
			{
				SetChartNoDataState(PanelNoDataState.NO_SELECTED_ACCOUNT);
				chartPanelDrawDowns.SetSeries(new List<BalanceSeriesResult>());
				
				return;
			}
			
			SetChartNoDataState(PanelNoDataState.LOADING);
			var message = new GetLastStatisticsMessage(account.AccountId, PortfolioStatisticsType.Drawdowns, startTime, endTime);
			
			// SendToVendor runs on a thread-pool thread so the UI thread stays free, and the code
			// after the await reads the answer from the same message object.
			await Task.Run(() => UserSession.Current.DCache.SendToVendor(message));
			
			// The answer is used only when the message is marked last and its payload is a list of
			// balance series results; the chart and the table then get that same list.
			if (message.IsLast && message.Payload is List<BalanceSeriesResult> drawDownResult)
			{
				chartPanelDrawDowns.SetSeries(drawDownResult);
				setDrawDownsSeries(drawDownResult);
			}
				
			SetChartNoDataState(PanelNoDataState.NORMAL);
		}

		public void SetChartNoDataState(PanelNoDataState noDataState)
		{
			chartPanelDrawDowns.SetNoDataState(noDataState);
		}
		public void SetAccount(Account account)
		{
			// Only stores the account and refreshes the selector; nothing is loaded here directly.
			this.account = account;
			
			datePeriodSelector.RefreshSelection();
		}

		void setDrawDownsSeries(List<BalanceSeriesResult> balanceSeries)
		{
			// The table is emptied and then gets one row per result, so an empty list leaves it
			// empty; IsLiveUpdating is set during the loop and cleared after it.
			PositionStore.ResetRows();
			PositionStore.IsLiveUpdating = true;
			foreach (BalanceSeriesResult drawDownResult in balanceSeries)
			{
				// The data cache and session settings are passed only when Core exists, and
				// without them a row shows its stored date with no local-time conversion.
				PositionStore.GetOrCreateRow(new PortfolioDrawDownsItem(drawDownResult, (Core == null ? null : global::Charting.UserSession.Current.DCache), Core?.GetSettings()));
			}
			PositionStore.IsLiveUpdating = false;
		}
		#endregion

		#region Overridden methods

		public override void SaveDeafaultSettings(bool applySettings = true)
		{
			base.SaveDeafaultSettings(applySettings);
			// Default settings are also saved for the embedded chart panel, and the table is then
			// made interactive.
			chartPanelDrawDowns?.SaveDeafaultSettings(applySettings);
			PositionStore.IsInteractive = true;
		}
		#endregion
	}
}
