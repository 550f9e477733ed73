/*
 * Wraps a drawdown chart control in a borderless, docked, non-saveable panel with no header, title
 * or toolbar, so it can be embedded in another panel. The constructor builds the chart and fills
 * the panel with it. SetSeries and SetNoDataState pass data and loading state straight to the
 * chart. Settings, theme and localization calls go to the base panel first and then to the chart,
 * and the chart's settings request opens the panel settings screen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Controls2;
using Core2;
using PortfolioCharts;
using App.Panels;
using Connection;
using Charting;
using Resources;
using Screens;
using System.Collections;
using AccountSelection;
using PortfolioDrawDownsChart = Charting2.PortfolioDrawDownsChart;

namespace App.PortfolioDrawDowns
{
	[ScreenName("PortfolioDrawDownsChartPanel")]
	internal partial class PortfolioDrawDownsChartPanel : ApplicationPanelBase
	{
		#region Private Fields

		private PortfolioDrawDownsChart portfolioDrawDownsChart;

		#endregion

		#region Public Constructors

		public PortfolioDrawDownsChartPanel(global::Charting.AppContext app)
			: base(app)
		{
			TopLevel = false;
			Dock = DockStyle.Fill;
			ShowNewWindow  = false;
			ShowWindowName = false;
			ShowTitle      = false;
			IsInitialized  = false;
			Visible        = true;
			AllowClose     = true;
			ShowLotsInAmounts = true;
			Floating       = false;
			HasHeader      = false;
			CanSnap        = false;

			FormBorderStyle = FormBorderStyle.None;

			SaveAsDefaultVisible = false;
			IsSaveable = false;
			LoadFromCabinet = false;
			IsProductPanel = false;
			ShowToolBar = false;

			SetPanelPadding(Padding.Empty);


			PortfolioDrawDownsChart portfolioDrawDownsChart = new PortfolioDrawDownsChart(app)
			{
				Margin = Padding.Empty,
				Name = "portfolioDrawDownsChart",
				Dock = DockStyle.Fill
			};
			this.portfolioDrawDownsChart = portfolioDrawDownsChart;
			// Clicking settings on the chart opens this panel's settings screen through Action;
			// Dispose removes this handler again.
			this.portfolioDrawDownsChart.ShowSettingsRequested += Action;

			Controls.Add(this.portfolioDrawDownsChart);

			BuildPopupMenu(true);
		}

		#endregion

		#region Public Properties

		public override string PanelHeader
		{
			get => Localization2.Translate("panel.PortfolioManagement.DrawDownsPanel.Header");
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Add and remove go straight to the chart's ReloadDataRequested, so subscribers are
		/// attached to the chart itself and can only be added once the constructor has created it.
		/// </summary>
		public event Action ChartRedrawRequested
		{
			add
			{
				portfolioDrawDownsChart.ReloadDataRequested += value;
			}
			remove
			{
				portfolioDrawDownsChart.ReloadDataRequested -= value;
			}
		}

		public override string ToString()
		{
			return "NAME_PORTFOLIO_DRAWDOWNS_CHART_PANEL";
		}

		public void SetSeries(List<BalanceSeriesResult> lists)
		{
			portfolioDrawDownsChart.SetDrawDownsSeries(lists);
		}

		public void SetNoDataState(PanelNoDataState noDataState)
		{
			portfolioDrawDownsChart.setNoDataState(noDataState);
		}

		#endregion

		#region Private methods

		private void Action()
		{
			PanelSettingsScreen.Show(this, Screens.DefaultPage.Default);
		}

		#endregion

		#region Overridden methods

		public override ArrayList Properties
		{
			get
			{
				// The returned list joins the base panel's properties with the chart's, and
				// callBack hands the edited list to both, so each side picks up its own settings.
				ArrayList properties = base.Properties;
				properties.AddRange(portfolioDrawDownsChart.Properties);
				return properties;
			}
			set
			{
				properties_ = value;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			portfolioDrawDownsChart.callBack(properties);
		}

		public override void Localize()
		{
			base.Localize();
			portfolioDrawDownsChart?.Localize();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			portfolioDrawDownsChart?.ThemeChanged();
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// The settings handler is detached before the chart is disposed, and base disposal
			// runs last.
			if (portfolioDrawDownsChart != null)
			{
				portfolioDrawDownsChart.ShowSettingsRequested -= Action;
				portfolioDrawDownsChart.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
