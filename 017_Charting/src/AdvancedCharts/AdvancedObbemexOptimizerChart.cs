using System;
using System.Collections.Generic;
using System.Drawing;
using App.CumulativeCharts;
using Charting;
using Charts;
using ChartStyles;
using TooltipTypes;
using OptimizerCharts;
using WrapperAttribute = AdvancedControls.ComponentNameAttribute;

namespace AdvancedCharts
{
    [Wrapper("AdvancedObbemexOptimizerChart")]
    public class AdvancedObbemexOptimizerChart : XYAxlesChart
    {
        /// <summary>
        /// Set by SelectChartType: true when the series is non-null and has a point; false until
        /// the first call.
        /// </summary>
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
            // Here the Y scale's owner comes from ScalerFactory; SelectChartType later uses a
            // plain SeriesScaler instead.
            this.yScaleRenderer.Owner = this.ScalerFactory(series);

            this.yScaleRenderer.Docking = System.Windows.Forms.DockStyle.Left;

            this.yScaleRenderer.Size = new Size(25, 0);

            // Points are converted from this series until SelectChartType supplies another one.
            this.mainWindow.PointsConverter = new SeriesPointsConverter(this.mainWindow, series);

            // These panels are removed from the window manager before being disposed, so the
            // manager never holds a disposed element.
            this.windowsManager.SharedRenderers.Remove(this.yInfoLayer);

            this.windowsManager.SharedRenderers.Remove(this.advInfoLayer);

            this.windowsManager.SharedRenderers.Remove(this.legendRenderer);

            this.yInfoLayer.Dispose();

            this.advInfoLayer.Dispose();

            this.legendRenderer.Dispose();


            // The line renderer draws in red, 3 pixels wide.
            this.columnsRenderer = new App.CumulativeCharts.LineSeriesRenderer(series);

            this.columnsRenderer.ColorStyleWidth = new LineStyle(Color.Red, 0, 3);

            this.mainWindow.Renderers.Add(this.columnsRenderer);



            this.avgLineRenderer = new HistogramRenderer();


            this.mainWindow.Renderers.Add(this.avgLineRenderer);


            this.zeroLineRenderer = new SeriesMarkers();

            this.mainWindow.Renderers.Add(this.zeroLineRenderer);
        }
        #endregion


        /// <summary>
        /// method sets current series
        /// </summary>
        /// <param name="series">series data</param>

        public void SelectChartType(ChartSeries series, OptimizationChartType chartType)
        {

            this.isCorrectData = (series != null) && series.Count > 0;

            this.yScaleRenderer.Owner = new SeriesScaler(series);

            this.mainWindow.PointsConverter = new SeriesPointsConverter(this.mainWindow, series);


            this.columnsRenderer.Series = series;
            this.avgLineRenderer.Series = series;
            this.zeroLineRenderer.Series = series;

            // All three are hidden first, so only the matching case below shows one; a chart type
            // not listed leaves all of them hidden.
            this.zeroLineRenderer.Visible =
                this.avgLineRenderer.Visible =
                this.columnsRenderer.Visible = false;

            switch (chartType)
            {
                case OptimizationChartType.Line:

                    this.columnsRenderer.Visible = true;
                    break;

                case OptimizationChartType.Histogram:

                    this.avgLineRenderer.Visible = true;
                    break;

                case OptimizationChartType.Point:

                    this.zeroLineRenderer.Visible = true;
                    break;
            }

            // The series is assigned to all renderers after the visibility switch, and the redraw
            // flag is set last.
            this.AssignSeriesToAll(series);

            this.RenderTimer.NeedRedraw = true;

        }

        protected override HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
        {
            // The horizontal scale is created without a target window.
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
