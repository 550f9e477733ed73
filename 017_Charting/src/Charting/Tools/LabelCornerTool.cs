/*
 * Draws the tool's text pinned to one corner of the chart's content area, inset by the tool's X
 * and Y distances, rather than at a chart position.
 */
using System.Drawing;
using App.Charts.Drawings;
using ChartTools;

namespace Charting.Tools
{
    public class LabelCornerTool : LabelToolBase
    {
        public LabelCornerTool(ChartDrawingTool dcTool) : base(dcTool)
        {

        }
        public override void Draw(Graphics gr, ChartWindow2 ww, DrawParams param)
        {
            int startX = 0, startY = 0;
            int offsetTop = 0;
            // In a docked window the top corners start below the offset from
            // InfoWindow.GetDockedBottom, while the bottom corners ignore it.
            if (ww.IsDocked)
                offsetTop = InfoWindow.GetDockedBottom(ww);
            CornerTool vt = (CornerTool)dcTool;
            SizeF DrawingTextSize = GetTextSize(gr);

            // CornerCount 0 to 3 selects top-left, top-right, bottom-left and bottom-right. Right
            // and bottom corners subtract the measured text size so the text ends at the inset.
            // Any other value draws at (0, 0).
            if (vt.CornerCount == 0)
            {
                startX = ww.ContentRectangle.Left + vt.XDistance;
                startY = ww.ContentRectangle.Top + offsetTop + vt.YDistance;
            }
            else if (((CornerTool)dcTool).CornerCount == 1)
            {
                startX = ww.ContentRectangle.Right - vt.XDistance - (int)DrawingTextSize.Width;
                startY = ww.ContentRectangle.Top + offsetTop + vt.YDistance;
            }
            else if (vt.CornerCount == 2)
            {
                startX = ww.ContentRectangle.Left + vt.XDistance;
                startY = ww.ContentRectangle.Bottom - (int)DrawingTextSize.Height - vt.YDistance;
            }
            else if (vt.CornerCount == 3)
            {
                startX = ww.ContentRectangle.Right - vt.XDistance - (int)DrawingTextSize.Width;
                startY = ww.ContentRectangle.Bottom - (int)DrawingTextSize.Height - vt.YDistance;
            }
            DrawText(gr, true, startX, startY);
        }
    }
}
