/*
 * Draws a three-point channel. The middle line runs from point 0 to the midpoint of points 1 and
 * 2. Two parallel lines start at points 1 and 2 and use the same offset (DeltaX, DeltaY).
 * DrawChannel recomputes and stores MidX, MidY, DeltaX and DeltaY on every draw, and IsSelectCheck
 * reads those stored values. Hit-testing therefore matches the last drawn frame, and all four
 * values are zero before the first draw. Selection redraws the channel highlighted when the
 * pointer is over it. The construction lines join point 0 to points 1 and 2.
 */
using System.Windows.Forms;
using System.Drawing;

using App.Drawing;

using ChartTools;
using Charting;

namespace App.Drawing
{
    public partial class ParallelChannel : ChartDrawing
    {
        public ParallelChannel(DrawingTool tool) : base(tool)
        {
            
        }


        /// <summary>
        /// Tests the three channel lines first, then the two construction lines from point 0. The
        /// channel-line ends come from the MidX, MidY, DeltaX and DeltaY stored by the last
        /// DrawChannel.
        /// </summary>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            if (IsPointNearSegment(new Point(ScreenPoints[0][0], ScreenPoints[0][1]), new Point((int)MidX, (int)MidY), screenRect, x, y)
                || IsPointNearSegment(new Point(ScreenPoints[1][0], ScreenPoints[1][1]), new Point(ScreenPoints[1][0] + (int)DeltaX, ScreenPoints[1][1] + (int)DeltaY), screenRect, x, y)
                || IsPointNearSegment(new Point(ScreenPoints[2][0], ScreenPoints[2][1]), new Point(ScreenPoints[2][0] + (int)DeltaX, ScreenPoints[2][1] + (int)DeltaY), screenRect, x, y))
            {
                return true;
            }

            if (IsPointNearSegment(new Point(ScreenPoints[0][0], ScreenPoints[0][1]), new Point(ScreenPoints[1][0], ScreenPoints[1][1]), screenRect, x, y)
            || IsPointNearSegment(new Point(ScreenPoints[0][0], ScreenPoints[0][1]), new Point(ScreenPoints[2][0], ScreenPoints[2][1]), screenRect, x, y))
                return true;


            return false;
        }


        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            // The channel is painted before base.Draw, so whatever the base class draws lands on
            // top of it.
            DrawChannel(gr, ww, false);
            base.Draw(gr, ww, param);
        }

        /// <summary>
        /// When highlight is true, the same three lines are redrawn in selection style; the base
        /// class's DrawRayLine decides how the pens and highlight flag are used.
        /// </summary>
        void DrawChannel(Graphics gr, ChartWindow ww, bool highlight)
        {
            Pen basicPen = Tool.BorderPen;
            Pen borderPen = Tool.SelectionPen;

            RayDirection kind = Tool.Ray;

            // Example: point 0 at (100,130), point 1 at (200,100) and point 2 at (200,160) give a
            // midpoint of (200,130) and a delta of (100,0). The parallels then run from (200,100)
            // to (300,100) and from (200,160) to (300,160). Dividing by 2.0 keeps half-pixel
            // midpoints.
            MidY = (ScreenPoints[2][1] + ScreenPoints[1][1]) / 2.0;
            MidX = (ScreenPoints[2][0] + ScreenPoints[1][0]) / 2.0;
            DeltaX = MidX - ScreenPoints[0][0];
            DeltaY = MidY - ScreenPoints[0][1];

            ChartDrawing.DrawRayLine(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], MidX, MidY, kind, basicPen, borderPen, highlight, Tool.HandlePen);
            ChartDrawing.DrawRayLine(gr, ww, ScreenPoints[1][0], ScreenPoints[1][1], ScreenPoints[1][0] + DeltaX, ScreenPoints[1][1] + DeltaY, kind, basicPen, borderPen, highlight, Tool.HandlePen);
            ChartDrawing.DrawRayLine(gr, ww, ScreenPoints[2][0], ScreenPoints[2][1], ScreenPoints[2][0] + DeltaX, ScreenPoints[2][1] + DeltaY, kind, basicPen, borderPen, highlight, Tool.HandlePen);
        }




        /// <summary>
        /// The highlighted channel is drawn only while the pointer is over the drawing, but the
        /// point handles are drawn every time.
        /// </summary>
        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            if (IsPointerOnDrawing())
            {
                DrawChannel(gr, ww, true);
            }

            DrawAllPoints(gr, ww);

        }

        protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
        {
            // Both construction lines use the tool's Ray setting, like the channel lines.
            DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[1][0], ScreenPoints[1][1], Tool.Ray);
            DrawLineWithRay(gr, ww, ScreenPoints[0][0], ScreenPoints[0][1], ScreenPoints[2][0], ScreenPoints[2][1], Tool.Ray);
        }

        #region Fields

        /// <summary>
        /// Written by DrawChannel on each draw and read by IsSelectCheck.
        /// </summary>
        public double MidX { get; set; }
        public double MidY { get; set; }

        #endregion

        #region Fields

        public double DeltaX { get; set; }
        public double DeltaY { get; set; }

        #endregion
    }
}
