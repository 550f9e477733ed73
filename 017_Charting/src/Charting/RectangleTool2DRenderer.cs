/*
 * Treats the first two screen points as opposite corners of an axis-aligned rectangle and builds
 * its four corners for filling, outlining and hit tests. Draw also writes the other two corners
 * back into ScreenPoints[2] and ScreenPoints[3], so all four corners are available as points.
 * DrawSelection and IsSelectCheck use the corners cached by the last Draw.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Xml.Serialization;

using TooltipTypes;

namespace Charting
{
    public partial class RectangleTool : ChartDrawing
    {
        public RectangleTool(ChartTools.DrawingTool tool)
            : base(tool)
        {
            // A fixed array of four corners, refilled on each Draw.
            this.screenCorners = new System.Drawing.Point[4];
            this.rectangleTool = tool as ChartTools.IAdditionalPointsTool;
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            try
            {
                // The corners run around the perimeter, so the polygon does not cross itself.
                // Example: points (10,20) and (50,80) give (10,20), (10,80), (50,80) and (50,20).
                this.screenCorners[0] = new Point(this.ScreenPoints[0][0], this.ScreenPoints[0][1]);
                this.screenCorners[1] = new Point(this.ScreenPoints[0][0], this.ScreenPoints[1][1]);
                this.screenCorners[2] = new Point(this.ScreenPoints[1][0], this.ScreenPoints[1][1]);
                this.screenCorners[3] = new Point(this.ScreenPoints[1][0], this.ScreenPoints[0][1]);

                // This requires at least four ScreenPoints entries. Entries 2 and 3 get the
                // corners that the two base points leave out.
                this.ScreenPoints[2][0] = this.ScreenPoints[0][0];
                this.ScreenPoints[2][1] = this.ScreenPoints[1][1];

                this.ScreenPoints[3][0] = this.ScreenPoints[1][0];
                this.ScreenPoints[3][1] = this.ScreenPoints[0][1];

                ChartTools2.ColoredDrawingTool localFQR = this.Tool as ChartTools2.ColoredDrawingTool;

                if (localFQR != null && localFQR.FillEnabled)
                {
                    gr.FillPolygon(localFQR.FillBrush2, this.screenCorners);
                }

                gr.DrawPolygon(this.Tool.BorderPen, this.screenCorners);



                base.Draw(gr, ww, param);
            }
            catch
            {

            }
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            try
            {
                if (this.IsPointerOnDrawing())
                {
                    // Both the hover pen and the handle pen are drawn over the same outline.
                    gr.DrawPolygon(this.Tool.HoverPen2, this.screenCorners);
                    gr.DrawPolygon(this.Tool.HandlePen, this.screenCorners);
                }

                // The points are drawn whether or not the pointer is over the drawing.
                this.DrawAllPoints(gr, ww);
            }
            catch
            {

            }
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            for (int i = 0; i < this.screenCorners.Length; i++)
            {
                // The index wraps to 0, so all four sides are tested, including the side from the
                // last corner back to the first.
                int i2 = i + 1 < this.screenCorners.Length ? i + 1 : 0;

                if (DistanceMath.DistanceToSegment(this.screenCorners[i], this.screenCorners[i2], x, y) <= this.Tool.HandleRadius)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the flag, runs the base finish, and then recomputes additional points for indexes 0
        /// and 1 with no window or series.
        /// </summary>
        public override void OnFinishCreationTool()
        {
            this.creationFinished = true;

            base.OnFinishCreationTool();
            this.UpdateAdditionalPoints(null, 0, null);
            this.UpdateAdditionalPoints(null, 1, null);
        }

        #region Fields

        protected internal bool creationFinished;
        protected internal ChartTools.IAdditionalPointsTool rectangleTool;
        protected internal Point[] screenCorners;

        #endregion
    }
}
