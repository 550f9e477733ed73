using System;
using System.Collections.Generic;
using System.Linq;
using Charting;

namespace AdvancedCharts
{
    /// <summary>
    /// The returns chart under the names its panel (App.Portfolio.PortfolioReturnsChartPanel) calls it by: made with
    /// the panel and the session's context (the chart takes the program's one context; the panel is its context when
    /// it is a chart panel context); the returns menu item's request (ChartUpdated) and the aggregation the chart's
    /// selector asks for (ChartStateChanged, as the panel's range); the returns table's switch (IsAutoScaled: the
    /// chart's returns flag, and the value scale follows the visible values while the table is shown); the assets'
    /// breakdown (IsLogScale: the chart's assets item); the returns as the server gives them (daily percents,
    /// per-asset percents with their tradable and route ids, best / worst months); a redraw; the settings request;
    /// its release.
    /// </summary>
    public partial class PortfolioReturnsChart
    {
        private Action<App.Portfolio.ChartRange> chartStateChanged;
        private bool reloadHooked;

        public PortfolioReturnsChart(object context, Charting.AppContext app)
            : this(context as ChartStyles.ChartPanelContext, Charting.AppContext.Instance)
        {
        }

        /// <summary>The aggregation the chart's selector asks for, as the panel's range (by position: daily first, monthly second).</summary>
        public event Action<App.Portfolio.ChartRange> ChartStateChanged
        {
            add
            {
                chartStateChanged += value;
                if (!reloadHooked)
                {
                    reloadHooked = true;
                    ReloadData += OnReloadDataRequested;
                }
            }
            remove { chartStateChanged -= value; }
        }

        private void OnReloadDataRequested(AggregationType aggregation)
        {
            chartStateChanged?.Invoke((App.Portfolio.ChartRange)(int)aggregation);
        }

        public bool IsAutoScaled
        {
            get { return ReturnsVisible; }
            set
            {
                ReturnsVisible = value;
                if (MainWindow != null)
                    MainWindow.AutoScale = value;
                MarkChartDirty();
            }
        }

        public bool CanZoomOut => MainWindow != null && MainWindow.CanZoomOut;

        public App.Portfolio.ChartRange ChartMode
        {
            get { return (App.Portfolio.ChartRange)(int)SelectedAggregationType; }
            set { SelectedAggregationType = (AggregationType)(int)value; }
        }

        public void SetData(List<Connections.PercentResult> results)
        {
            SetDailyBalances((results ?? new List<Connections.PercentResult>())
                .Select(r => new ReturnNonFixedAggregatedLineSeries.DayReturn { day = r.Date, totalReturn = r.Percent }).ToList());
        }

        public void SetData(List<Connections.TradableRouteResult> results)
        {
            SetDailyBalances((results ?? new List<Connections.TradableRouteResult>())
                .Select(r => new ReturnNonFixedAggregatedLineSeries.InstrumentClassReturn { day = r.Date, totalReturn = r.Percent, iid = r.TradableId, rid = r.RouteId }).ToList());
        }

        public void SetData(List<Connections.BestWorstResult> results)
        {
            SetDailyBalances((results ?? new List<Connections.BestWorstResult>())
                .Select(r => new ReturnNonFixedAggregatedLineSeries.MonthReturn { day = r.Date, totalReturn = r.Percent }).ToList());
        }

        public void Redraw()
        {
            MarkChartDirty();
            RequestRedraw();
        }
    }
}

namespace Charting
{
    /// <summary>A series' bars under the returns panel's names: the series' bars store and a bar's time.</summary>
    public static class SeriesBarsNames
    {
        public static Charting3.ChartHost GetCache(this ChartSeries2 series) => series?.CashItem;
    }
}
