using System;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The analysis entries and the parts laid over the chart that the update piece (.8) names: the price statistic
    /// and time-and-sales entries (marked not allowed where the server or the instrument does not allow them), the
    /// time-and-sales loader (it loads the side panel for the chart's series or a selected range), and parts of the
    /// other chart generation no piece of this rendering makes (the price statistic view, the series legend, the panel
    /// header, the inline quantity editor): null, so the pieces skip them.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        /// <summary>An analysis entry of the panel: whether it may be used.</summary>
        private sealed class AnalysisEntry
        {
            public bool Allowed { get; set; } = true;
        }

        private readonly AnalysisEntry priceStatisticItem = new AnalysisEntry();
        private readonly AnalysisEntry timeAndSalesItem = new AnalysisEntry();

        /// <summary>
        /// Loads the time-and-sales side panel: for a range the chart selected, or for the range the time-and-sales bar
        /// analysis holds when the chart's series changes (only while the entry is allowed).
        /// </summary>
        private sealed class TimeSalesLoader
        {
            private readonly AdvancedChartPanel2 panel;

            public TimeSalesLoader(AdvancedChartPanel2 panel)
            {
                this.panel = panel;
            }

            /// <summary>Whether the instrument's quotes and trades come from separate sources (the legend shows both).</summary>
            public bool IsSeparatedSourceMode { get; set; }

            public void LoadData(global::Trading.Orders.IInstrument instrument, DateTime fromUtc, DateTime toUtc, int? period, bool isHistorical)
            {
                if (panel.timeSalesPanel == null || instrument == null || fromUtc >= toUtc)
                    return;
                panel.timeSalesPanel.LoadInstrumentForPeriod(instrument, fromUtc, toUtc, null, false);
            }

            public void LoadData(global::Trading.Orders.IInstrument instrument, AnalysisEntry entry, int? period, bool isHistorical)
            {
                var analysis = panel.timeSalesAnalysis;
                if (entry == null || !entry.Allowed || analysis == null || !analysis.Range.IsValid)
                    return;
                LoadData(instrument, analysis.Range.Start, analysis.Range.End, period, isHistorical);
            }
        }

        private TimeSalesLoader timeSalesLoader;
        private TimeSalesLoader timeAndSalesController { get { return timeSalesLoader ?? (timeSalesLoader = new TimeSalesLoader(this)); } }

        private interface IPriceStatisticView
        {
            void UpdateData(Charting3.ChartHost series, bool allowed);
        }

        private interface ISeriesLegend
        {
            void RefreshLayout(int index);
        }

        private interface IPanelHeader
        {
            string Title { set; }
        }

        private interface IInlineQuantityEditor
        {
            Control Editor { get; }

            decimal GetEnteredQuantity();
        }

        private IPriceStatisticView priceStatisticView;
        private ISeriesLegend seriesLegend;
        private IPanelHeader panelHeader;
        private IInlineQuantityEditor inlineQuantityEditor;
    }
}
