/*
 * Draws a drawing tool as a closed polygon through all of its screen points, fills it when a
 * colored tool has fill turned on, and detects a hit by distance to each edge, including the
 * closing edge. Draw copies ScreenPoints into a reused Point array, and DrawSelection outlines
 * that same array, so it shows the points from the last Draw.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Xml.Serialization;

using TooltipTypes;

namespace Charting
{
    public partial class PolygonTool : ChartDrawing
    {
        public PolygonTool(ChartTools.DrawingTool tool)
            : base(tool)
        {
            // The starting length is the tool's base point count; Draw resizes the array when
            // ScreenPoints has a different length.
            this.screenPoints = new System.Drawing.Point[tool.BasePointsCount];
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            try
            {
                // The array is reallocated only when the point count changes, so most frames reuse
                // it.
                if (this.screenPoints.Length != this.ScreenPoints.Length)
                {
                    this.screenPoints = new Point[this.ScreenPoints.Length];
                }

                for (int i = 0; i < this.ScreenPoints.Length; i++)
                {
                    // Each ScreenPoints entry is read as [x, y].
                    this.screenPoints[i] = new Point(this.ScreenPoints[i][0], this.ScreenPoints[i][1]);
                }

                ChartTools2.ColoredDrawingTool localFQR = this.Tool as ChartTools2.ColoredDrawingTool;

                if (localFQR != null && localFQR.FillEnabled)
                {
                    gr.FillPolygon(localFQR.FillBrush2, this.screenPoints);    
                }

                // The border is drawn after the fill, so it stays on top.
                gr.DrawPolygon(this.Tool.BorderPen, this.screenPoints);

                base.Draw(gr, ww, param);
            }
            catch (Exception ex)
            {
            }
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            try
            {
                if (this.IsPointerOnDrawing())
                {
                    // The hover outline uses the corners cached by the last Draw.
                    gr.DrawPolygon(this.Tool.HoverPen2, this.screenPoints);
                }

                base.DrawSelection(gr, ww);
            }
            catch
            {

            }
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            for (int i = 0; i < this.ScreenPoints.Length; i++)
            {
                // The index wraps to 0, so the closing edge is tested as well; with 4 points the
                // edges are 0-1, 1-2, 2-3 and 3-0.
                int i2 = i + 1 < this.ScreenPoints.Length ? i + 1 : 0;

                // A hit is any point within HandleRadius of an edge.
                if (DistanceMath.DistanceToSegment(this.ScreenPoints[i], ScreenPoints[i2], x, y) <= this.Tool.HandleRadius)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>The polygon's corners on screen, reused between frames.</summary>
        private new Point[] screenPoints;
    }
}
