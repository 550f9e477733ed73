/*
 * Builds a cumulative chart that draws a zero line, a series line and a CumulativeChartRenderer
 * `apy` inside the main window, fed by two series: one for the chart and one for `apy`. A
 * selection reported by `apy` is raised again as ItemSelected with the item index. While `apx` is
 * set, each bitmap draw first recomputes the circle step of the series in `hee` from its point
 * count and the window width, snapped to the descending table `apw`.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using DrawingEnums;
using Localization;
using AppCore;
using __na3227c51ce527b3e7611fe6f;

namespace AdvancedCharts
{
    [ChartName("AdvancedCumulativePLAgregatedChart")]
    public partial class AdvancedCumulativePLAgregatedChart : ChartBase
    {
        public AdvancedCumulativePLAgregatedChart(PriceSeries chartSeries, PriceSeries circleRendererSeries) : base(chartSeries)
        {
            this.ewh = new __n0e5c2c124d8bf4463966511d(this, new Action(this.ewm));
            // The scroll bar and zoom buttons are hidden rather than removed.
            this.fgg.fwq.Visible = false;
            this.fgg.fwr.Visible = false;
            this.apy = new CumulativeChartRenderer();
            this.apy.Docking = DockStyle.Fill;
            this.apy.gvz += this.RaiseItemSelected;
            this.fgh.fdd = true;
            this.fgh.fdv.Add(new ZeroLineRenderer(2));
            this.fgh.fdv.Add(new SeriesLine(1));
            this.fgg.fvt.Remove(this.arj);
            this.fgg.fvt.Remove(this.arp);
            this.fgg.fvt.Remove(this.arn);
            this.fgh.fdv.Add(this.arp);
            this.fgh.fdv.Add(this.arn);
            this.fgh.fdv.Add(this.apy);
            this.arp.ckb = false;
            this.arp.gwb = ContentAlignment.TopLeft;
            this.arp.cka = false;
            // `arp` moves into the main window with a 25-pixel top padding.
            this.arp.ckc = new Padding(0, 25, 0, 0);
            this.arn.cka = false;
            // `arq.cgn` and `arl.dka` share the string built for 2 digits, and `arq.cgm` gets the
            // one built for 0.
            this.arq.cgn = (this.arl.dka = __n7a98db4001388e63ed8bf371.__n7b60a4cb6757ec556544dbd5(2, ""));
            this.arq.cgm = __n7a98db4001388e63ed8bf371.__n7b60a4cb6757ec556544dbd5(0, "");
            this.arm.Size = new Size(this.arm.Size.Width, 20);
            CrosshairIndicator crosshair = this.arq as CrosshairIndicator;
            // Applied only when `arq` is a CrosshairIndicator, the type CrossHairFactory creates.
            if (crosshair != null)
            {
                crosshair.cei = CrossHairMode.VerticalOnTop;
            }
            this.fgo(chartSeries);
            // The chart series is bound first, then the circle series to `apy`.
            this.fgo(this.apy, circleRendererSeries);
            this.Localize();
        }

        protected override CrossHair CrossHairFactory(ChartHost chart)
        {
            return new CrosshairIndicator(chart);
        }

        private void AdjustCircleStep(PriceSeries series)
        {
            CircleSeries circles = series as CircleSeries;
            // Does nothing for a non-circle series, an empty one, or a window with no width yet.
            if (circles == null || circles.Count == 0 || this.fgh.fds.Width <= 0)
            {
                return;
            }
            // With 200 entries in the first group's `hbh` and a 760-pixel window, 38 * 200 / 760 =
            // 10, which snaps to 10. Clearing `apx` afterwards stops DrawBitmap from recomputing
            // it.
            int step = this.RoundToStep((double)(38 * circles.hbd[0].hbh.Count) / (double)this.fgh.fds.Width);
            circles.een(step);
            this.apx = false;
        }

        /// <summary>
        /// Values above the largest entry return that entry. Otherwise the value is placed between
        /// adjacent table entries and the nearer one is returned, with ties going to the lower one:
        /// 7 lies between 5 and 10 and returns 5, while 8 returns 10. A value that falls in no pair
        /// keeps 10.
        /// </summary>
        private int RoundToStep(double value)
        {
            int result = 10;
            int[] steps = AdvancedCumulativePLAgregatedChart.apw;
            if (value > (double)steps[0])
            {
                result = steps[0];
            }
            else
            {
                for (int i = 1; i < steps.Length; i++)
                {
                    if (value >= (double)steps[i] && value < (double)steps[i - 1])
                    {
                        if (value - (double)steps[i] > (double)steps[i - 1] - value)
                        {
                            result = steps[i - 1];
                        }
                        else
                        {
                            result = steps[i];
                        }
                    }
                }
            }
            return result;
        }

        public override void DrawBitmap(Graphics gr)
        {
            if (this.apx)
            {
                this.AdjustCircleStep(this.hee);
            }
            base.DrawBitmap(gr);
        }

        protected override void DrawNoData(Graphics gr)
        {
            // The base no-data drawing is skipped while `ewh`'s flag is true.
            if (!this.ewh.__n683cac0193dddbdb2e16a1cf)
            {
                base.DrawNoData(gr);
            }
        }

        public event Action<int> ItemSelected;

        protected void RaiseItemSelected(int index)
        {
            if (this.ItemSelected != null)
            {
                this.ItemSelected(index);
            }
        }

        public override void ThemeChanged()
        {
            // The base method runs first so that these theme colors override whatever it set.
            base.ThemeChanged();
            this.ClearColor = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.AccountPerformance_CumulativePlChartBackColor;
            if (this.arl != null)
            {
                this.arl.GridColor = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.AccountPerformance_CumulativePlChartGridColor;
                this.arl.BackgroundColor = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.AccountPerformance_CumulativePlChartScaleBackColor;
                this.arl.TextColor = ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.AccountPerformance_CumulativePlChartScaleTextColor;
            }
        }

        public override void Localize()
        {
            base.Localize();
            this.ewg = Localizer.__n8d65d341c7c2363f50df522e("chart.NoData");
        }

        static AdvancedCumulativePLAgregatedChart()
        {
            // RoundToStep depends on this table running strictly downward to 0.
            AdvancedCumulativePLAgregatedChart.apw = new int[] { 10000000, 5000000, 1000000, 500000, 100000, 50000, 20000, 10000, 5000, 2000, 1000, 500, 200, 100, 50, 20, 10, 5, 1, 0 };
        }
    }
}
