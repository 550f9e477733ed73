using System;
using System.Collections.Generic;
using System.Linq;
using NoDataState = PortfolioCharts.NoDataState;

namespace Charting2
{
    /// <summary>
    /// The drawdowns chart under the names its panel (App.PortfolioDrawDowns.PortfolioDrawDownsChartPanel) calls it
    /// by: made with the session's context (the chart takes the program's one context), the settings request (the
    /// panel opens its settings screen on it), the reload request, the series as the server's balance results (day,
    /// drawdown in percent), the panel's no-data states (no selected account shows the "no data" note) and its
    /// disposal.
    /// </summary>
    public partial class PortfolioDrawDownsChart
    {
        public void SetDrawDownsSeries(List<App.PortfolioDrawDowns.BalanceSeriesResult> series)
        {
            SetBalanceSeries((series ?? new List<App.PortfolioDrawDowns.BalanceSeriesResult>())
                .Select(point => new DrawdownPoint(point.Date, point.Value)).ToList());
        }

        public void setNoDataState(App.PortfolioDrawDowns.PanelNoDataState state)
        {
            switch (state)
            {
                case App.PortfolioDrawDowns.PanelNoDataState.NORMAL:
                    SetNoDataState(NoDataState.Ready);
                    break;
                case App.PortfolioDrawDowns.PanelNoDataState.LOADING:
                    SetNoDataState(NoDataState.Loading);
                    break;
                default:
                    SetNoDataState(NoDataState.NoData);
                    break;
            }
        }
    }
}
