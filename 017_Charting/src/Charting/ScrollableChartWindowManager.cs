/*
 * Draws and lays out a window stack with a scroll bar and zoom buttons at the bottom and an x axis
 * window above them. Draw keeps the base order but fills and outlines every shown header, fixed
 * ones included, and draws the arrow without a hover state. LayoutWindows places the bar, the
 * buttons and the axis window, then shares the remaining height among the windows from y 0 through
 * the inherited LayoutWindowsWithHeight. GetXScaleHeight reports the space that layout left below
 * the windows.
 */
using System;
using System.Drawing;
namespace Charting
{
    public class ScrollableChartWindowManager : DockedChartWindowManager
    {
        public override void Draw(Graphics gr, object advParams=null)
        {
            for (int i = 0; i < overlays.Count; i++)
            {
                overlays[i].Draw(gr, chart, this, advParams);
            }
            for (int i = 0; i < windows.Count; i++)
            {
                try
                {
                    // only draw visible windows
                    if (!windows[i].mgrIsVisible) { continue; }
                    if (windows[i].mgrShowHeader == true)
                    {
                        Rectangle rc, rcExpBut;
                        windows[i].GetHeaderRectangles(out rc, out rcExpBut);

                        // Draw header rectangle
                        gr.FillRectangle(new SolidBrush(AppHost.AppContext2.GetCurrent().AppTheme.Colors.Chart_WindowContainerHeaderBackColor), rc);
                        gr.DrawRectangle(new Pen(AppHost.AppContext2.GetCurrent().AppTheme.Colors.Chart_WindowBorderColor), rc);

                        // Expand Buttons
                        if (!windows[i].mgrIsFixed)
                        {
                            // DrawImageUnscaled draws the arrow at its natural size from the
                            // button rectangle's top-left corner instead of centring it.
                            gr.DrawImageUnscaled(windows[i].mgrCollapsed ? arrowUpDefaultImage : arrowDownDefaultImage, rcExpBut);
                        }
                    }
                    windows[i].DrawWindow(gr, this, advParams);
                }
                catch (Exception) { }
            }
        }
        public override void LayoutWindows()
        {
            int wXPix = 39;
            scrollBar.mgrRectangle.X = 0;
            scrollBar.mgrRectangle.Width = bounds.Width-wXPix;
            scrollBar.mgrRectangle.Y = bounds.Height - ChartScrollBar.DefaultHeight;
            scrollBar.mgrRectangle.Height = ChartScrollBar.DefaultHeight;

            scaleButton.mgrRectangle.X = bounds.Width - wXPix;

            scaleButton.mgrRectangle.Y = bounds.Height - ChartScrollBar.DefaultHeight*2;
            scaleButton.mgrRectangle.Width = wXPix;
            scaleButton.mgrRectangle.Height = ChartScrollBar.DefaultHeight*2;
            // The zoom buttons, twice the scroll bar height, are shown only while the scroll bar
            // is visible and extended.
            scaleButton.Visible = scrollBar.Visible && scrollBar.mgrIsExtended;

            int tgtY = 0;
            if (scrollBar.Visible && scrollBar.mgrIsExtended)
            {
                // With an extended bar, the axis bottom sits 2 pixels above the bar's middle,
                // overlapping its upper half; otherwise the axis rests on the bottom edge.
                tgtY = bounds.Height - scrollBar.mgrRectangle.Height / 2 - xAxisWindow.Size.Height - 2;
            }
            else
            {
                tgtY = bounds.Height - xAxisWindow.Size.Height;
            }

            // first position the x axis window
            xAxisWindow.Rectangle = new Rectangle(0, tgtY, bounds.Width - wXPix, xAxisWindow.Size.Height);

            // now allocate windows
            int tgtH = bounds.Height - (scrollBar.Visible && scrollBar.mgrIsExtended == true ? 8 : 0) - xAxisWindow.Size.Height;
            LayoutWindowsWithHeight(tgtH);
            
        }


        // Axis related
        public override int GetXScaleHeight()
        {
            // Returns bounds.Height minus the axis top set in LayoutWindows, so both branches must
            // stay in line with tgtY there.
            if (scrollBar.Visible && scrollBar.mgrIsExtended)
            {
                // half the scroll bar plus the height of the axis window
                return scrollBar.mgrRectangle.Height / 2 + xAxisWindow.Rectangle.Height + 2;
            }
            else
            {
                // just the height of the axis window
                return xAxisWindow.Rectangle.Height;
            }
        }
    }
}
