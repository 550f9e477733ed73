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
            // The scale button is 51 pixels wide and the scroll bar leaves a 3 pixel gap before
            // it.
            int wXPix = 51;
            Rectangle tgtRect = bounds;
            // The bottom strip is reserved only when both the scroll bar and the scale button are
            // visible; otherwise windows use the full bounds.
            if (scrollBar.Visible && scaleButton.Visible)
            {
                scrollBar.mgrRectangle.X = 0;
                scrollBar.mgrRectangle.Y = bounds.Height - ChartScrollBar.DefaultHeight;
                scrollBar.mgrRectangle.Width = bounds.Width - wXPix - 3;
                scrollBar.mgrRectangle.Height = ChartScrollBar.DefaultHeight;
                scaleButton.mgrRectangle.X = bounds.Width - wXPix;
                scaleButton.mgrRectangle.Y = bounds.Height - 51;
                scaleButton.mgrRectangle.Width = wXPix;
                scaleButton.mgrRectangle.Height = ChartScrollBar.DefaultHeight;

                // Windows get the height above the scroll bar minus a 6 pixel gap.
                tgtRect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height - ChartScrollBar.DefaultHeight - 6);
            }
            LayoutWindows(tgtRect);
        }
    }
}
