/*
 * Draws one ray at 45 degrees from the first screen point. It runs down to the window's bottom
 * edge when the tool's extendRightSide is set, and up to the top edge otherwise. DrawLines stores
 * the start and end points in fields, and IsSelectCheck tests against the stored end point, so hit
 * testing follows the most recent draw.
 */
using System;
using System.Drawing;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{
    public partial class DiagonalRay : ChartDrawing
    {
        public DiagonalRay(DrawingTool dcTool) : base(dcTool)
        {
        }
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            return IsPointNearSegment(new Point(this.drawScreenPoints[0][0], this.drawScreenPoints[0][1]), endPoint, screenRect, x, y);
        }

        void DrawLines(Graphics gr, ChartWindow ww, bool highlight)
        {
            var tmp = this.DCTool as GannLineTool;
            bool agg = tmp.extendRightSide;
            Pen p = highlight ? tmp.HoverPen2 : tmp.BorderPen;
            Rectangle r = ww.ClientRectangle;

            startPoint = new Point(drawScreenPoints[0][0], drawScreenPoints[0][1]);
            // Math.Tan(Math.Atan(1)) is 1, so the x offset equals the vertical distance. For
            // example, a start of (100, 300) in a window 500 px tall gives (300, 500) when
            // extending and (400, 0) otherwise.
            if (agg)
                endPoint = new Point(drawScreenPoints[0][0] + (int)((r.Height - drawScreenPoints[0][1]) / Math.Tan(Math.Atan(1))), r.Height);
            else
                endPoint = new Point(drawScreenPoints[0][0] + (int)(drawScreenPoints[0][1] / Math.Tan(Math.Atan(1))), 0);

            DrawRayLine(gr, ww, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y, tmp.Ray, p, tmp.SelectionPen, highlight, tmp.HandlePen);
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            DrawLines(gr, ww, false);
            base.Draw(gr, ww, param);
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            if (IsPointerOnDrawing())
                DrawLines(gr, ww, true);

            base.DrawSelection(gr, ww);
        }

        #region Fields

        /// <summary>
        /// Holds (0, 0) until DrawLines first runs; read by IsSelectCheck.
        /// </summary>
        protected internal Point endPoint;
        protected internal Point startPoint;

        #endregion
    }
}
