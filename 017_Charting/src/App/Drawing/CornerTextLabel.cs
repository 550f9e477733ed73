/*
 * Draws a text label pinned to a corner of the chart window chosen by CornerNumber: 0 is top-left,
 * 1 top-right, 2 bottom-left and 3 bottom-right, each offset inward by XDistance and YDistance.
 */
using System.Drawing;
using ChartTools;
using ChartTools2;
using Charting;

namespace App.Drawing
{
    public class CornerTextLabel : TextTool
    {
        public CornerTextLabel(DrawingTool dcTool) : base(dcTool)
        {
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            int x = 0;
            int y = 0;            
            int up = 0;
            // Top corners are pushed down by the value GetLowestBottomDocked returns when the
            // canvas is shown; bottom corners are not.
            if (ww.showCanvas)
            {
                up = DataBoxWindow.GetLowestBottomDocked(ww);
            }
            CornerLabelTool drawTool = (CornerLabelTool)Tool;

            SizeF size = MeasureText(gr);
            if (drawTool.CornerNumber == 0)
            {
                x = ww.ClientRectangle.Left + drawTool.XDistance;
                y = ww.ClientRectangle.Top + up + drawTool.YDistance;
            }
            else if (((CornerLabelTool)Tool).CornerNumber == 1)
            {
                // Right corners subtract the measured width so the text's right edge sits
                // XDistance from the edge: Right 800, XDistance 10 and width 50 give x = 740.
                x = ww.ClientRectangle.Right - drawTool.XDistance - (int)size.Width;
                y = ww.ClientRectangle.Top + up + drawTool.YDistance;
            }
            else if (drawTool.CornerNumber == 2)
            {
                x = ww.ClientRectangle.Left + drawTool.XDistance;
                y = ww.ClientRectangle.Bottom - (int)size.Height - drawTool.YDistance;
            }
            else if (drawTool.CornerNumber == 3)
            {
                x = ww.ClientRectangle.Right - drawTool.XDistance - (int)size.Width;
                y = ww.ClientRectangle.Bottom - (int)size.Height - drawTool.YDistance;
            }

            // Any other CornerNumber leaves x and y at 0.
            DrawText(gr, true, x, y);
        }

    }
}
