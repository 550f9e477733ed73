/*
 * Builds a zero-centred column chart. A zero line renderer fills the main window, and a top-docked
 * legend strip replaces the default legend. The axis title layers and the grouping buttons are
 * moved into the main window, with the titles hidden. Scale-type changes from the grouping buttons
 * are raised again as HorizontalScaleTypeChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.ChartButtons;
using Charting;
using Charts;
using ChartStyles;
using TooltipTypes;
using WrapperAttribute = AdvancedControls.ComponentNameAttribute;

namespace AdvancedCharts
{
    [Wrapper("AdvancedColumnZeroCenterChart")]
    public class AdvancedColumnZeroCenterChart: XYAxlesChart
    {
        /// <summary>
        /// Grouping buttons drawn in the main window; OnScaleTypeChanged passes on each
        /// ScaleTypeChanged.
        /// </summary>
        private GroupingButtons menu;

        private System.ComponentModel.IContainer components;

        public event Action<ScaleType> HorizontalScaleTypeChanged;

        /// <summary>
        /// Column chart centred on zero. It shows a legend and scale-type grouping buttons, and the
        /// axis titles are drawn inside the chart window but hidden.
        /// </summary>
        public AdvancedColumnZeroCenterChart(ChartSeries series)
            : base(series)
        {
            menu = new GroupingButtons(false);
            menu.ScaleTypeChanged += this.OnScaleTypeChanged;

            var verticalAxisZeroLineRenderer = new ZeroLineSeries(series)
            {
                Docking = DockStyle.Fill
            };
            // Crosshair values are rounded.
            this.crosshair.roundValues = true;
            this.mainWindow.Renderers.Add(verticalAxisZeroLineRenderer);

            // The default legend is removed only when it exists; the LegendLayout below takes its
            // place as a 15 pixel strip along the top.
            if (legendRenderer != null)
            {
                this.windowsManager.SharedRenderers.Remove(legendRenderer);
            }
            var legendLayout = new LegendLayout
            {
                Docking = DockStyle.Top,
                Size = new Size(0, 15),
                LegendItemSize = new Size(0, 5),
                Orientation = LegendOrientation.Right
            };
            this.windowsManager.SharedRenderers.Add(legendLayout);

            this.windowsManager.SharedRenderers.Remove(this.yInfoLayer);
            this.windowsManager.SharedRenderers.Remove(this.advInfoLayer);

            // The axis titles and menu move from the window manager into the chart window, so they
            // are laid out over the plot.
            this.mainWindow.Renderers.Add(this.yInfoLayer);
            this.mainWindow.Renderers.Add(this.advInfoLayer);
            this.mainWindow.Renderers.Add(this.menu);

            this.yInfoLayer._fillBackground = false;
            this.yInfoLayer.LabelAlignment = ContentAlignment.TopLeft;
            this.yInfoLayer.Visible = false;

            this.advInfoLayer.Visible = false;

            // Two decimals on the Y axis, set before the series is assigned to all renderers.
            this.YPrecision = 2;
            this.AssignSeriesToAll(series);

            Localize();
        }

        private void OnScaleTypeChanged(object sender, ScaleType scaleType)
        {
            // Raised only when a handler is attached, and the sender is dropped.
            if (HorizontalScaleTypeChanged != null)
            {
                HorizontalScaleTypeChanged(scaleType);
            }
        }

        public override void Localize()
        {
            base.Localize();

            // NoDataText is read again on each Localize, so a language change updates it.
            this.NoDataText = Localization2.Translate("chart.NoData");
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit dispose and only when it was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region Fields

        public string NoDataText { get; set; }

        #endregion
    }
}
