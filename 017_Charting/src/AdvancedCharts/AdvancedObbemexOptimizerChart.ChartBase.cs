/*
 * Builds an optimizer result chart that holds one series in three renderers: a red line, a
 * histogram and a marker overlay. UpdateSeries rebuilds the left-docked scale `aro` and the axis
 * range `fgh.fee` from a one-element list, then shows only the renderer that matches the chart
 * kind. HasCorrectData reports whether the latest series had points.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Charting;
using ChartMarkers;
using Charting;
using DrawingEnums;
using Localization;

namespace AdvancedCharts
{
    [ChartName("AdvancedObbemexOptimizerChart")]
    public partial class AdvancedObbemexOptimizerChart : ChartBase
    {
        public AdvancedObbemexOptimizerChart(PriceSeries series) : base(null)
        {
            List<PriceSeries> seriesList = new List<PriceSeries>
            {
                series
            };
            // The constructor takes its scaler from ScalerFactory, while UpdateSeries later
            // switches to a PercentScaler.
            this.aro.gxu = this.ScalerFactory(series);
            this.aro.Docking = DockStyle.Left;
            this.aro.Size = new Size(25, 0);
            this.fgh.fdd = true;
            // The axis range is built over a one-element list wrapping the single series.
            this.fgh.fee = new ChartAxisRange(seriesList, this.fgh);
            this.fgg.fvt.Remove(this.arp);
            this.fgg.fvt.Remove(this.arn);
            this.fgg.fvt.Remove(this.arj);
            this.arp.Dispose();
            this.arn.Dispose();
            this.arj.Dispose();
            this.ant = new LineSeries(series);
            this.ant.ColorStyleWidth = new LineStyle(Color.Red, 0, 3);
            this.fgh.fdv.Add(this.ant);
            this.anu = new HistogramSeries();
            this.fgh.fdv.Add(this.anu);
            this.anv = new SeriesMarkerOverlay();
            this.fgh.fdv.Add(this.anv);
        }

        public void UpdateSeries(PriceSeries series, ChartKind chartType)
        {
            // A null or empty series leaves HasCorrectData false.
            this.ans = (series != null && series.Count > 0);
            List<PriceSeries> seriesList = new List<PriceSeries>
            {
                series
            };
            this.aro.gxu = new PercentScaler(series);
            this.fgh.fee = new ChartAxisRange(seriesList, this.fgh);
            this.ant.cyh = series;
            this.anu.cyh = series;
            this.anv.cyh = series;
            // All three renderers are hidden first, so a kind other than Line, Histogram or
            // Markers shows none of them.
            this.ant.Visible = (this.anu.Visible = (this.anv.Visible = false));
            switch (chartType)
            {
                case ChartKind.Line:
                    this.ant.Visible = true;
                    break;
                case ChartKind.Histogram:
                    this.anu.Visible = true;
                    break;
                case ChartKind.Markers:
                    this.anv.Visible = true;
                    break;
            }
            this.fgo(series);
            this.evw.ye = true;
        }

        protected override TimeRenderer TimeRendererFactory(ScaleTheme settings)
        {
            // Unlike the analyzer chart, this time renderer does not get `clf` set.
            return new TimeRenderer(settings);
        }

        public override bool HasCorrectData
        {
            get
            {
                return this.ans;
            }
        }
    }
}
