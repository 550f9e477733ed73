/*
 * Sets up a column chart with a zero-line indicator filling the main window, a legend strip docked
 * at the top, and scale-type buttons drawn inside the main window. Scale-type changes from those
 * buttons are raised again as HorizontalScaleTypeChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChartMarkers;
using Charting;
using DrawingEnums;
using Localization;
using PlChartControls;

namespace AdvancedCharts
{
    [ChartName("AdvancedColumnZeroCenterChart")]
    public partial class AdvancedColumnZeroCenterChart : ChartBase
    {
        public event Action<ScaleType> HorizontalScaleTypeChanged;

        public AdvancedColumnZeroCenterChart(PriceSeries series) : base(series)
        {
            this.apq = new PlChartScaleButtons(false);
            this.apq.ScaleTypeChanged += this.OnScaleTypeChanged;
            ZeroLineIndicator zeroLine = new ZeroLineIndicator(series);
            zeroLine.Docking = DockStyle.Fill;
            this.arq.cgp = true;
            this.fgh.fdv.Add(zeroLine);
            // `arj` is removed from the outer layout only when it exists.
            if (this.arj != null)
            {
                this.fgg.fvt.Remove(this.arj);
            }
            LegendPlacement legend = new LegendPlacement();
            legend.Docking = DockStyle.Top;
            // The legend strip is 15 pixels high, with 5 set in `gvn`.
            legend.Size = new Size(0, 15);
            legend.gvn = new Size(0, 5);
            legend.gvm = LabelPosition.Left;
            this.fgg.fvt.Add(legend);
            // `arp` and `arn` move from the outer layout `fgg.fvt` into the main window's list
            // `fgh.fdv`, alongside the buttons `apq`.
            this.fgg.fvt.Remove(this.arp);
            this.fgg.fvt.Remove(this.arn);
            this.fgh.fdv.Add(this.arp);
            this.fgh.fdv.Add(this.arn);
            this.fgh.fdv.Add(this.apq);
            this.arp.ckb = false;
            this.arp.gwb = ContentAlignment.TopLeft;
            this.arp.cka = false;
            this.arn.cka = false;
            this.fgh.fdd = true;
            this.YPrecision = 2;
            this.fgo(series);
            this.Localize();
        }

        private void OnScaleTypeChanged(object sender, ScaleType scaleType)
        {
            // The event is raised only when something has subscribed to it.
            if (this.HorizontalScaleTypeChanged != null)
            {
                this.HorizontalScaleTypeChanged(scaleType);
            }
        }

        public override void Localize()
        {
            base.Localize();
            this.ewg = Localizer.__n8d65d341c7c2363f50df522e("chart.NoData");
        }

        protected override void Dispose(bool disposing)
        {
            // `apr` is disposed only on the disposing path, not when disposing is false.
            if (disposing && this.apr != null)
            {
                this.apr.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.apr = new Container();
        }
    }
}
