/*
 * Draws the text label of an arrow tool at its first screen point. Arrow codes 5 and 6 outline a
 * box beside that point, on its left for 5 and on its right for 6, and write the text inside it.
 * Any other code draws the text roughly centred on the point. Draw reads Arrow.ArrowCode first, so
 * the tool passed to the constructor is expected to be an ArrowTool.
 */
using System.Drawing;

using App.Drawing;
using ChartTools;
using Charting;
using ChartTools2;

namespace App.Drawing
{
    public partial class ArrowMarker : TextTool
    {
        public ArrowMarker(DrawingTool dcTool) : base(dcTool) 
        {
            // The `as` cast yields null when dcTool is not an ArrowTool.
            Arrow = dcTool as ArrowTool;
        }


        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            int iconType = Arrow.ArrowCode;
            // Only codes 5 and 6 take the boxed path; every other code falls through to the
            // centred text below.
            if (iconType == 5 || iconType == 6)
            {
                Pen pen = new Pen(Tool.Color, 1);
                // Pixel spacing between the anchor point and the box edges.
                int gap = 6;

                SizeF size = MeasureText(gr);

                int x = ScreenPoints[0][0];
                int y = ScreenPoints[0][1];

                if (iconType == 5)
                {
                    // Worked example for code 5 with x = 100, text width 40 and gap 6: the bottom
                    // line runs from 54 to 100, the verticals stand at 54 and 88, and the top
                    // joins 54 to 88. That leaves a 12-pixel tail at the bottom that reaches the
                    // anchor.
                    gr.DrawLine(pen, x - size.Width - gap, y, x, y);
                    gr.DrawLine(pen, x - size.Width - gap, y, x - size.Width - gap, y - size.Height);
                    gr.DrawLine(pen, x - 2 * gap, y, x - 2 * gap, y - size.Height);
                    gr.DrawLine(pen, x - size.Width - gap, y - size.Height, x - 2 * gap, y - size.Height);

                    DrawText(gr, false, x - size.Width - gap, y - size.Height);
                }
                else
                {
                    // Mirror of code 5: the bottom runs from x to x + width, the verticals stand
                    // at x + 12 and x + width, and the text starts at x + gap.
                    gr.DrawLine(pen, x, y, x + size.Width, y);
                    gr.DrawLine(pen, x + 2 * gap, y, x + 2 * gap, y - size.Height);
                    gr.DrawLine(pen, x + size.Width, y, x + size.Width, y - size.Height);
                    gr.DrawLine(pen, x + 2 * gap, y - size.Height, x + size.Width, y - size.Height);


                    DrawText(gr, false, x + gap, y - size.Height);
                }

                // The pen is created on every call, so it is disposed here before the early
                // return.
                pen.Dispose();
                return;
            }

            SizeF modelSize = MeasureText(gr);
            // The text is centred horizontally, but the vertical offset is half the height minus
            // 3, so the text sits 3 pixels below true centre.
            float modelX = modelSize.Width / 2;
            float modelY = modelSize.Height / 2 - 3;

            DrawText(gr, false, ScreenPoints[0][0] - modelX, ScreenPoints[0][1] - modelY);
        }

        #region Fields

        public ArrowTool Arrow { get; set; }

        #endregion
    }
}
