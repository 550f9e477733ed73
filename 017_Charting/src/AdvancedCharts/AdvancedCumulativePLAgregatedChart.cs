/*
 * Builds a cumulative P&L chart that draws a bar line, a line series and a pie in the main window.
 * It hides the scroll bar, the scale button and the axis titles, and removes the legend. A slice
 * selected on the pie is raised again as ItemIndexSelected with the slice index. Redraws go
 * through a DelayedInvoker, and the no-data message is drawn only while no redraw is pending.
 * ThemeChanged applies the account-performance colors after the base theme.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AppHost;
using Charting;
using ChartStyles;
using TooltipTypes;
using WrapperAttribute = AdvancedControls.ComponentNameAttribute;

namespace AdvancedCharts
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

    [Wrapper("AdvancedCumulativePLAgregatedChart")]
    public class AdvancedCumulativePLAgregatedChart : XYAxlesChart
    {
        private PieSeriesRenderer circleRenderer;


        /// <summary>
        /// Raised with the index of the selected pie slice, only when a handler is attached.
        /// </summary>
        public event Action<int> ItemIndexSelected;

        public AdvancedCumulativePLAgregatedChart(ChartSeries chartSeries , ChartSeries circleRendererSeries) 
            : base(chartSeries)
        {
            // Redraw requests go through this invoker. While one is pending, the no-data text is
            // not drawn.
            this.ZoomController = new UiHelpers.DelayedInvoker(this, this.MarkChartDirty);

            // Scroll bar and scale button are hidden.
            this.windowsManager.scrollBar.Visible = false;
            this.windowsManager.scaleButton.Visible = false;

            // The pie fills the main window and reports selections through RaiseItemSelected.
            this.circleRenderer = new PieSeriesRenderer() { Docking = DockStyle.Fill };
            this.circleRenderer.SliceSelected += RaiseItemSelected;

            this.mainWindow.Renderers.Add(new BarLineRenderer(2));
            this.mainWindow.Renderers.Add(new LineSeries(1));


            // The legend is removed and not added back. The two title layers are moved into the
            // main window and hidden, with the Y title padded 25 pixels from the top.
            this.windowsManager.SharedRenderers.Remove(this.legendRenderer);
            this.windowsManager.SharedRenderers.Remove(this.yInfoLayer);
            this.windowsManager.SharedRenderers.Remove(this.advInfoLayer);

            this.mainWindow.Renderers.Add(this.yInfoLayer);
            this.mainWindow.Renderers.Add(this.advInfoLayer);           
            this.mainWindow.Renderers.Add(this.circleRenderer);            

            this.yInfoLayer._fillBackground = false;
            this.yInfoLayer.LabelAlignment = ContentAlignment.TopLeft;
            this.yInfoLayer.Visible = false;
            this.yInfoLayer.Padding = new Padding(0, 25, 0, 0);

            this.advInfoLayer.Visible = false;

            // Y values show two decimals on both the crosshair and the Y labels; X values show
            // none.
            this.crosshair.YFormat = this.advSettings.YLabelFormat = NumberFormats.GetFormat(2, "");
            this.crosshair.XFormat = NumberFormats.GetFormat(0, "");

            // Only the time axis height changes, to 20 pixels.
            this.advTimeRenderer.Size = new Size(this.advTimeRenderer.Size.Width, 20);

            // Bar mode is set only when the crosshair is a PerformanceCrosshair, the type that
            // CrossHairFactory creates.
            PerformanceCrosshair crossHair = this.crosshair as PerformanceCrosshair;
            if (crossHair != null)
            {
                crossHair.Mode = CrosshairMode.Bars;
            }

            this.AssignSeriesToAll(chartSeries);
            // The pie gets its own series, separate from the one given to the other renderers.
            this.AssignSeriesToRenderer(this.circleRenderer, circleRendererSeries);

            Localize();
        }

        protected override PriceScaleMarker CrossHairFactory(ChartControl chart)
        {
            return new PerformanceCrosshair(chart);
        }

        protected override void DrawNoData(Graphics gr)
        {
            if (!this.ZoomController.IsPending)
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
            // The base theme is applied first, so the background, grid and price scale colors set
            // below are the values left in place.
            base.ThemeChanged();

            ClearColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartBackColor;

            // When the settings are null, only the background color changes.
            if (this.advSettings != null)
            {
                this.advSettings.GridColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartGridColor;
                this.advSettings.PriceScaleBackColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartScaleBackColor;
                this.advSettings.PriceScaleTextColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartScaleTextColor;
            }
        }

        public override void Localize()
        {
            base.Localize();

            this.NoDataMessage = Localization2.Translate("chart.NoData");
        }

        #region Fields

        /// <summary>
        /// Created in the constructor around MarkChartDirty; its IsPending state decides whether
        /// DrawNoData draws.
        /// </summary>
        protected internal UiHelpers.DelayedInvoker ZoomController;

        #endregion
    }
}
