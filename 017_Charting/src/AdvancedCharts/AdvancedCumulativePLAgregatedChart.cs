using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppHost;
using Charting;
using ChartStyles;
using TooltipTypes;

namespace AdvancedCharts
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

    [Wrapper("AdvancedCumulativePLAgregatedChart")]
    public class AdvancedCumulativePLAgregatedChart : XYAxlesChart
    {
        /// <summary>
        /// The table runs in descending order and ends in 0. FindMostSuitableBarWidth depends on
        /// that order.
        /// </summary>
        private static readonly int[] ascendingSeriesValues = {10000000, 5000000, 1000000, 500000, 100000, 50000, 20000, 10000, 5000,
            2000, 1000, 500, 200, 100, 50, 20, 10, 5, 1, 0};

        private bool autoZoom;

        private PieSeriesRenderer circleRenderer;


        public event Action<int> ItemIndexSelected;

        public AdvancedCumulativePLAgregatedChart(ChartSeries chartSeries , ChartSeries circleRendererSeries) 
            : base(chartSeries)
        {
            // The zoom helper marks the chart dirty when it zooms. While it waits for the server,
            // the no-data text is not drawn.
            this.ZoomController = new ZoomHelper(this, this.MarkChartDirty);

            this.AdvancedChartScroller.ScrollBar.Visible = false;
            this.AdvancedChartScroller.ZoomButtons.Visible = false;

            this.circleRenderer = new PieSeriesRenderer() { Docking = DockStyle.Fill };
            this.circleRenderer.SliceSelected += RaiseItemSelected;

            this.AdvanceSplitContainer.HasNumericXAxis = true;

            this.AdvanceSplitContainer.Renderers.Add(new BarLineRenderer(2));
            this.AdvanceSplitContainer.Renderers.Add(new LineSeries(1));


            this.AdvancedChartScroller.Elements.Remove(this.ChartToolsPanel);
            this.AdvancedChartScroller.Elements.Remove(this.GridPanelRenderer);
            this.AdvancedChartScroller.Elements.Remove(this.AxisLabelsRenderer);

            this.AdvanceSplitContainer.Renderers.Add(this.GridPanelRenderer);
            this.AdvanceSplitContainer.Renderers.Add(this.AxisLabelsRenderer);           
            this.AdvanceSplitContainer.Renderers.Add(this.circleRenderer);            

            this.GridPanelRenderer.LineVisible = false;
            this.GridPanelRenderer.TextAlignment = ContentAlignment.TopLeft;
            this.GridPanelRenderer.IsVisible = false;
            this.GridPanelRenderer.Padding = new Padding(0, 25, 0, 0);

            this.AxisLabelsRenderer.IsVisible = false;

            this.CrossHair.ValueFormat = this.ScaleSettings.ValueFormat = ColumnFormatter.Format(2, "");
            this.CrossHair.TimeFormat = ColumnFormatter.Format(0, "");

            this.TimeAxisRenderer.Size = new Size(this.TimeAxisRenderer.Size.Width, 20);

            // The bar crosshair mode applies only when the factory produced a
            // PerformanceCrosshair.
            PerformanceCrosshair crossHair = this.CrossHair as PerformanceCrosshair;
            if (crossHair != null)
            {
                crossHair.Mode = CrosshairMode.Bars;
            }

            this.AssignSeriesToAll(chartSeries);
            this.AssignSeriesToRenderer(this.circleRenderer, circleRendererSeries);

            Localize();
        }

        protected override PriceScaleMarker CrossHairFactory(Charting.ChartControl chart)
        {
            return new PerformanceCrosshair(chart);
        }

        /// <summary>
        /// Sets the bar width from the number of entries in the first marker collection per pixel.
        /// Example: 1000 entries across 760 px gives about 50.
        /// </summary>
        private void FitToView(ChartSeries series)
        {
            MarkersSerie serie = series as MarkersSerie;

            if (serie == null || serie.Count == 0 || this.AdvanceSplitContainer.ChartRectangle.Width <= 0)
                return;

            // The count comes from the first marker collection only.
            int desiredBarWidth = FindMostSuitableBarWidth(38 * serie.arrMarkersEntriesCollection[0].arrMarkerEntries.Count / (double)this.AdvanceSplitContainer.ChartRectangle.Width);

            serie.ChangeBarWidth(desiredBarWidth);

            autoZoom = false;
        }

        /// <summary>
        /// Returns whichever of the two bracketing table values is nearer, choosing the smaller on
        /// a tie. Example: 7 lies between 5 and 10 and returns 5. A value below 0 matches no
        /// interval and returns the default of 10, and a value above the largest entry returns that
        /// entry.
        /// </summary>
        private int FindMostSuitableBarWidth(double value)
        {
            int mostSuitableValue = 10;

            if (value > ascendingSeriesValues[0])
            {
                mostSuitableValue = ascendingSeriesValues[0];
                return mostSuitableValue;
            }

            for (int i = 1; i < ascendingSeriesValues.Length; i++)
            {
                if (value >= ascendingSeriesValues[i] && value < ascendingSeriesValues[i - 1])
                {
                    mostSuitableValue = value - ascendingSeriesValues[i] > ascendingSeriesValues[i - 1] - value ? ascendingSeriesValues[i - 1] : ascendingSeriesValues[i];
                    break;
                }
            }

            return mostSuitableValue;
        }

        public override void DrawBitmap(Graphics gr)
        {
            // FitToView runs during drawing, so the chart rectangle already has its size. It
            // clears autoZoom after a successful fit.
            if (autoZoom)
            {
                FitToView(this.SelectedSeries);
            }

            base.DrawBitmap(gr);
        }

        protected override void DrawNoData(Graphics gr)
        {
            if (!this.ZoomController.IsWaitingForServerResponse)
                base.DrawNoData(gr);            
        }   

        protected void RaiseItemSelected(int index)
        {
            if (this.ItemIndexSelected != null)
            {
                this.ItemIndexSelected(index);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            ClearColor = AppContext2.Instance().AppTheme.Colors.AccountPerformance_CumulativePlChartBackColor;

            if (this.ScaleSettings != null)
            {
                this.ScaleSettings.GridColor = AppContext2.Instance().AppTheme.Colors.AccountPerformance_CumulativePlChartGridColor;
                this.ScaleSettings.PriceScaleBackColor = AppContext2.Instance().AppTheme.Colors.AccountPerformance_CumulativePlChartScaleBackColor;
                this.ScaleSettings.PriceScaleTextColor = AppContext2.Instance().AppTheme.Colors.AccountPerformance_CumulativePlChartScaleTextColor;
            }
        }

        public override void Localize()
        {
            base.Localize();

            this.NoDataText = Localizer.Localized("chart.NoData");
        }

        #region Fields

        public string NoDataText { get; set; }

        #endregion
    }
}
