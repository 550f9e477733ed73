/*
 * Reserves the same kind of bottom strip as the docked layout, with other sizes. When the sidebar
 * scroll bar and zoom buttons are both visible, the bar ends 50 pixels from the right and the
 * 39-pixel, 24-high buttons end 5 pixels from the right edge. The windows then lose the bottom 24
 * pixels; otherwise they get all of bounds.
 */
using System.Drawing;
namespace Charting
{
    public class SidebarChartWindowManager : DockingLayoutManager
    {
        public SidebarChartWindowManager()
            : base()
        {

        }
        public override void LayoutWindows()
        {
            int wXPix = 39;
            Rectangle tgtRect = bounds;
            if (sidebarScrollBar.Visible && sidebarScaleButton.Visible)
            {
                sidebarScrollBar.bounds.X = 0;
                sidebarScrollBar.bounds.Y = bounds.Height - ChartScrollBar.DefaultHeight;
                sidebarScrollBar.bounds.Width = bounds.Width - 48-2;
                sidebarScrollBar.bounds.Height = ChartScrollBar.DefaultHeight;

                sidebarScaleButton.ButtonsRegion.X = bounds.Width - wXPix-5;
                sidebarScaleButton.ButtonsRegion.Y = bounds.Height - 48-2;
                sidebarScaleButton.ButtonsRegion.Width = wXPix;
                sidebarScaleButton.ButtonsRegion.Height = 24;
                
                tgtRect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height-24);
            }
            LayoutWindows(tgtRect);
        }

        #region Fields the code above uses

        protected internal ChartScrollBar sidebarScrollBar;
        protected internal ZoomButtonsRenderer sidebarScaleButton;

        #endregion
    }
}
