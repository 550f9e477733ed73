/*
 * Reserves a bottom strip before laying out the windows. When both the scroll bar and the zoom
 * buttons are visible, the bar spans the bottom left and the buttons take the last 51 pixels. The
 * windows then get the area above the strip; otherwise they get all of bounds.
 */
using System.Drawing;
namespace Charting
{
    public class DockedChartWindowManager : DockingLayoutManager
    {

        public DockedChartWindowManager()
            : base()
        {

        }
        public override void LayoutWindows()
        {
            int wXPix = 51;
            Rectangle tgtRect = bounds;
            if (scrollBar.Visible && scaleButton.Visible)
            {
                scrollBar.bounds.X = 0;
                scrollBar.bounds.Y = bounds.Height - ChartScrollBar.DefaultHeight;
                scrollBar.bounds.Width = bounds.Width - wXPix - 3;
                scrollBar.bounds.Height = ChartScrollBar.DefaultHeight;
                scaleButton.ButtonsRegion.X = bounds.Width - wXPix;
                scaleButton.ButtonsRegion.Y = bounds.Height - 51;
                scaleButton.ButtonsRegion.Width = wXPix;
                scaleButton.ButtonsRegion.Height = ChartScrollBar.DefaultHeight;

                // For an 800-wide area the scroll bar is 746 wide and the buttons start at x 749.
                tgtRect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height - ChartScrollBar.DefaultHeight - 6);
            }
            LayoutWindows(tgtRect);
        }

        #region Fields the code above uses

        protected internal ChartScrollBar scrollBar;
        protected internal ZoomButtonsRenderer scaleButton;

        #endregion
    }
}
