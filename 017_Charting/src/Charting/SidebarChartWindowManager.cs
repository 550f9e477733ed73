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
            // The scale button is 39 pixels wide and sits 5 pixels in from the right edge.
            int wXPix = 39;
            Rectangle tgtRect = bounds;
            // The bottom strip is reserved only when both sidebar controls are visible.
            if (sidebarScrollBar.Visible && sidebarScaleButton.Visible)
            {
                sidebarScrollBar.mgrRectangle.X = 0;
                sidebarScrollBar.mgrRectangle.Y = bounds.Height - ChartScrollBar.DefaultHeight;
                sidebarScrollBar.mgrRectangle.Width = bounds.Width - 48-2;
                sidebarScrollBar.mgrRectangle.Height = ChartScrollBar.DefaultHeight;

                sidebarScaleButton.mgrRectangle.X = bounds.Width - wXPix-5;
                sidebarScaleButton.mgrRectangle.Y = bounds.Height - 48-2;
                sidebarScaleButton.mgrRectangle.Width = wXPix;
                sidebarScaleButton.mgrRectangle.Height = 24;
                
                // Windows lose 24 pixels at the bottom for the scroll bar strip.
                tgtRect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height-24);
            }
            LayoutWindows(tgtRect);
        }

    }
}
