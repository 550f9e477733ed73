/*
 * Positions an overlay across the pane's frame and header, showing it only while this pane's chart
 * is the container's active chart and is shown. Theme changes are also passed on to the chart.
 */
using System.Drawing;

namespace Charting
{
    public class ChartOverlayPane : ChartWindow
    {
        public ChartOverlayPane(ChartPanel PriceScaleRenderer, DrawingAutoscale ToolsRenderer, ChartPanel leftPriceScaleRenderer) : base(PriceScaleRenderer, ToolsRenderer, leftPriceScaleRenderer)
        {

        }


        public override void Dispose()
        {
            Chart = null;
            base.Dispose();
        }

        public override void OnLayout(ViewState info = null)
        {
            base.OnLayout(info);

            if (Overlay != null)
            {
                // A layout call with no view state leaves the overlay's visibility and bounds as
                // they were.
                if (info != null)
                {
                    // The object casts force a reference comparison, bypassing any overloaded
                    // equality operator.
                    if ((object)Chart.Container.ActiveChart == (object)Chart && Chart.IsShown)
                    {
                        Rectangle frame = Frame;
                        Overlay.Visible = true;
                        // With frame Y 100, height 300 and HeaderHeight 20, the overlay gets Y 80
                        // and height 304.
                        Overlay.Rectangle = new Rectangle(0, frame.Y - HeaderHeight, frame.Width, frame.Height + HeaderHeight - 12 - 4);
                    }
                    else
                    {
                        Overlay.Visible = false;
                    }
                }
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Skipped when Chart is null, as it is after Dispose.
            Chart?.ApplyTheme();
        }

        #region Fields

        public Rectangle Frame { get; set; }

        #endregion
    }
}
