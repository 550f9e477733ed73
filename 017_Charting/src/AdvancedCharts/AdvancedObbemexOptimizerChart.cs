using System;
using System.Collections.Generic;
using System.Drawing;
using App.CumulativeCharts;
using Charting;
using Charts;
using ChartStyles;
using TooltipTypes;

namespace AdvancedCharts
{
    /// <summary>
    /// Chart that shows one series in one of three views chosen by SelectChartType: columns, mean
    /// line or zero line.
    /// </summary>
    [Wrapper("AdvancedObbemexOptimizerChart")]
    public class AdvancedObbemexOptimizerChart : XYAxlesChart
    {
        private bool isCorrectData;

        private App.CumulativeCharts.LineSeriesRenderer columnsRenderer;

        private HistogramRenderer avgLineRenderer;

        private SeriesMarkers zeroLineRenderer;

        #region Constructor 

        /// <summary>
        /// constructor intializes instance of AdvancedObbemexOptimizerChart class
        /// </summary>
        /// <param name="series">initial series</param>
        public AdvancedObbemexOptimizerChart(ChartSeries series)
           : base(null)
        {
            // The base chart takes no series, so the series is bound here through a one-item list.
            List<ChartSeries> bindSeries = new List<ChartSeries>()
            {
                series
            };

            this.PriceScale.Owner = this.ScalerFactory(series);

            this.PriceScale.Docking = System.Windows.Forms.DockStyle.Left;

            this.PriceScale.Size = new Size(25, 0);

            this.AdvanceSplitContainer.HasNumericXAxis = true;

            this.AdvanceSplitContainer.Converter = new ChartSeriesSet(bindSeries, this.AdvanceSplitContainer);

            // These panels are removed from the scroller before being disposed, so the scroller
            // never holds a disposed element.
            this.AdvancedChartScroller.Elements.Remove(this.GridPanelRenderer);

            this.AdvancedChartScroller.Elements.Remove(this.AxisLabelsRenderer);

            this.AdvancedChartScroller.Elements.Remove(this.ChartToolsPanel);

            this.GridPanelRenderer.Dispose();

            this.AxisLabelsRenderer.Dispose();

            this.ChartToolsPanel.Dispose();


            this.columnsRenderer = new App.CumulativeCharts.LineSeriesRenderer(series);

            this.columnsRenderer.ColorStyleWidth = new LineStyle(Color.Red, ColorUsing.Fillbrush, 3);

            this.AdvanceSplitContainer.Renderers.Add(this.columnsRenderer);



            this.avgLineRenderer = new HistogramRenderer();


            this.AdvanceSplitContainer.Renderers.Add(this.avgLineRenderer);


            this.zeroLineRenderer = new SeriesMarkers();

            this.AdvanceSplitContainer.Renderers.Add(this.zeroLineRenderer);
        }
        #endregion


        /// <summary>
        /// method sets current series
        /// </summary>
        /// <param name="series">series data</param>

        public void SelectChartType(ChartSeries series, ChartType chartType)
        {

            // A null or empty series is still bound below; only HasCorrectData reports it as not
            // valid.
            this.isCorrectData = (series != null) && series.Count > 0;

            List<ChartSeries> bindSeries = new List<ChartSeries>()
            {
                series
            };

            this.PriceScale.Owner = new SeriesSource(series);

            this.AdvanceSplitContainer.Converter = new ChartSeriesSet(bindSeries, this.AdvanceSplitContainer);


            this.columnsRenderer.Series = series;
            this.avgLineRenderer.Series = series;
            this.zeroLineRenderer.Series = series;

            // All three renderers are hidden first, so at most one is visible afterwards. A chart
            // type not matched by the switch leaves all of them hidden.
            this.zeroLineRenderer.Visible =
                this.avgLineRenderer.Visible =
                this.columnsRenderer.Visible = false;

            switch (chartType)
            {
                case ChartType.NADs:

                    this.columnsRenderer.Visible = true;
                    break;

                case ChartType.MeanNADs:

                    this.avgLineRenderer.Visible = true;
                    break;

                case ChartType.ZeroLine:

                    this.zeroLineRenderer.Visible = true;
                    break;
            }

            // The series is given to every renderer again after the visibility switch, and then a
            // repaint is requested so the new view is drawn.
            this.AssignSeriesToAll(series);

            this.PaintScheduler.NeedsRepaint = true;

        }

        protected override HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
        {
            return new HorizontalScaleRenderer(settings);
        }

        public override bool HasCorrectData
        {
            get
            {
                return isCorrectData;
            }
        }

    }
}
