using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using NoDataState = PortfolioCharts.NoDataState;

namespace AdvancedCharts
{
    /// <summary>
    /// The growth chart under the names its panel (PortfolioViews.PortfolioGrowthChartPanel) calls it by: made with
    /// the session's context (the chart takes the program's one context), the reload and settings requests as handler
    /// pairs, the server's growth amounts (day, balance) as the balance series, and the panel's display states (an
    /// update in progress shows the loading note, as a load does).
    /// </summary>
    public partial class GrowthChart
    {
        public void SetData(List<Connections.AmountResult> amounts, Account account)
        {
            LoadBalanceSeries((amounts ?? new List<Connections.AmountResult>())
                .Select(amount => new BalancePoint(amount.Date, amount.Amount)).ToList(), account);
        }

        public void SetNoDataState(PortfolioViews.NoDataStates state)
        {
            SetNoDataState(state == PortfolioViews.NoDataStates.Display ? NoDataState.Ready : NoDataState.Loading);
        }
    }
}
