using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.ChartButtons;
using Charting;
using Charts;
using ChartStyles;
using TooltipTypes;

namespace AdvancedCharts
{
    [Wrapper("AdvancedColumnZeroCenterChart")]
    public class AdvancedColumnZeroCenterChart: XYAxlesChart
    {
        private GroupingButtons menu;

        private System.ComponentModel.IContainer components;

        public event Action<ScaleType> HorizontalScaleTypeChanged;

        /// <summary>
        /// Column chart centred on zero. It shows a legend and scale-type grouping buttons, and the
        /// grid and axis labels are drawn inside the chart window but hidden.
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
            this.CrossHair.IsCentered = true;
            this.AdvanceSplitContainer.Renderers.Add(verticalAxisZeroLineRenderer);

            if (ChartToolsPanel != null)
            {
                this.AdvancedChartScroller.Elements.Remove(ChartToolsPanel);
            }
            var legendLayout = new LegendLayout
            {
                Docking = DockStyle.Top,
                Size = new Size(0, 15),
                LegendItemSize = new Size(0, 5),
                Orientation = LegendOrientation.Right
            };
            this.AdvancedChartScroller.Elements.Add(legendLayout);

            this.AdvancedChartScroller.Elements.Remove(this.GridPanelRenderer);
            this.AdvancedChartScroller.Elements.Remove(this.AxisLabelsRenderer);

            // The grid, axis labels and menu move from the scroller into the chart window, so they
            // are laid out over the plot.
            this.AdvanceSplitContainer.Renderers.Add(this.GridPanelRenderer);
            this.AdvanceSplitContainer.Renderers.Add(this.AxisLabelsRenderer);
            this.AdvanceSplitContainer.Renderers.Add(this.menu);

            this.GridPanelRenderer.LineVisible = false;
            this.GridPanelRenderer.TextAlignment = ContentAlignment.TopLeft;
            this.GridPanelRenderer.IsVisible = false;

            this.AxisLabelsRenderer.IsVisible = false;

            this.AdvanceSplitContainer.HasNumericXAxis = true;

            this.YPrecision = 2;
            this.AssignSeriesToAll(series);

            Localize();
        }

        /// <summary>
        /// Passes the scale type from the grouping buttons on to the subscribers of
        /// HorizontalScaleTypeChanged.
        /// </summary>
        private void OnScaleTypeChanged(object sender, ScaleType scaleType)
        {
            if (HorizontalScaleTypeChanged != null)
            {
                HorizontalScaleTypeChanged(scaleType);
            }
        }

        public override void Localize()
        {
            base.Localize();

            this.NoDataText = Localizer.Localized("chart.NoData");
        }

        protected override void Dispose(bool disposing)
        {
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
