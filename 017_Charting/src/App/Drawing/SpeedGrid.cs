/*
 * Draws a grid of 45-degree lines whose spacing comes from the distance between the two screen
 * points. One family is long lines running down-right, spaced along an up-right diagonal from a
 * base point. The other is perpendicular lines running up-right from points on the base point's
 * down-right diagonal, clipped to the window's top or right edge. Each segment drawn is recorded
 * in hysList, which is cleared at the start of every DrawLines, so IsSelectCheck tests the grid
 * from the latest draw. An exception in DrawLines is swallowed, leaving whatever was recorded
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{
    public partial class SpeedGrid : ChartDrawing
    {
        public SpeedGrid(DrawingTool dcTool) : base(dcTool)
        {
            hysList = new List<int[]>();
        }
        void DrawLines(Graphics gr, ChartWindow ww, bool highlight)
        {
            try
            {
                hysList.Clear();
                var tool = this.DCTool as GannGridTool;
                Pen p = highlight ? tool.HoverPen2 : tool.BorderPen;
                Rectangle visibleRect = ww.ClientRectangle;

                double delY = drawScreenPoints[1][1] - drawScreenPoints[0][1];
                double delX = drawScreenPoints[1][0] - drawScreenPoints[0][0];

                // A delta smaller than 10 in magnitude is raised to 10, which keeps both weights
                // positive for the divisions below. For example, deltas 30 and 40 give a
                // hypotenuse of 50 and both weights 35.
                if (Math.Abs(delY) < 10) delY = 10;
                if (Math.Abs(delX) < 10) delX = 10;

                double angle = Math.Atan(1);

                double hyp = Math.Sqrt(delY * delY + delX * delX);
                int weightX = Math.Abs((int)(hyp * Math.Cos(angle)));
                int weightY = Math.Abs((int)(hyp * Math.Sin(angle)));

                // Stops when the window is smaller than one step both ways; the width is compared
                // with weightY, which equals weightX at 45 degrees. Otherwise the step count is
                // twice the larger ratio, so a 600 by 800 window with weight 35 gives max(17, 22)
                // * 2 = 44.
                if (visibleRect.Height < weightY && visibleRect.Width < weightY)
                    return;

                //количество необходимых отрезков, чтобы продлить всю линию
                int qtyOfHypotenuses = Math.Max(visibleRect.Height / weightY, visibleRect.Width / weightX) * 2;

                int y = drawScreenPoints[0][1]; //точка основания
                int x = drawScreenPoints[0][0]; //точка основания

                // Moves the base point down-right in double steps until it is at most two
                // double-step widths off the left edge, then moves it up in double steps until it
                // is within two steps below the bottom. Whole double steps keep both line families
                // on the same grid.
                while (x < -2 * weightX)
                {
                    x += 2 * weightX;
                    y += 2 * weightY;
                }

                while (y > visibleRect.Height + 2 * weightY) y -= 2 * weightY;

                //задаем начальные значения, будем от них сдвигать экран
                int y0 = y;
                int x0 = x;

                // lineOffset lies just above the top edge and maxX just past the right edge, each
                // by the pen width or 3 px, whichever is larger; minY is the bottom edge.
                double lineOffset = visibleRect.Top - (p.Width > 3 ? p.Width : 3);
                double minY = visibleRect.Bottom;
                double maxX = visibleRect.Right + (p.Width > 3 ? p.Width : 3); //конец экрана

                while (y0 > -weightY * qtyOfHypotenuses || x0 > -weightX * qtyOfHypotenuses)
                {
                    // Walks up-left from the base point. The sign flip in finalX makes each line
                    // go up-right, with x growing by as much as y falls. A line ends at the top
                    // when that crossing lies between 0 and maxX, otherwise at the right edge if
                    // that crossing lies between the top and the bottom, and otherwise it is not
                    // drawn. For example, (100, 300) with lineOffset -3 reaches the top at x 403.
                    double y1 = y0;
                    double y2 = y0 - weightY;
                    double x1 = x0;
                    double x2 = x0 - weightX;

                    double finalY = lineOffset; //следим за крайней точкой
                    double finalX = -(finalY - y1) * (x2 - x1) / (y2 - y1) + x1;
                    if (finalX >= 0d && finalX <= maxX)
                    {
                        hysList.Add(new int[] { (int)x1, (int)y1, (int)finalX, (int)finalY });
                        DrawRayLine(gr, ww, (int)x1, (int)y1, (int)finalX, (int)finalY, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);
                    }
                    else
                    {
                        finalX = maxX;
                        finalY = y1 - (finalX - x1) * (y2 - y1) / (x2 - x1);
                        if (finalY >= lineOffset && finalY <= minY)
                        {
                            hysList.Add(new int[] { (int)x1, (int)y1, (int)finalX, (int)finalY });
                            DrawRayLine(gr, ww, (int)x1, (int)y1, (int)finalX, (int)finalY, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);
                        }
                    }

                    y0 = y0 - weightY;
                    x0 = x0 - weightX;
                }

                // Restarts one step down-right of the base point and walks down-right until both
                // coordinates pass the window's height and width, adding the same clipped up-right
                // lines.
                y0 = y;
                x0 = x;

                y0 = y0 + weightY;
                x0 = x0 + weightX;

                while (y0 < visibleRect.Height || x0 < visibleRect.Width)
                {
                    double y1 = y0;
                    double y2 = y0 + weightY;
                    double x1 = x0;
                    double x2 = x0 + weightX;

                    double finalY = lineOffset;
                    double finalX = -(finalY - y1) * (x2 - x1) / (y2 - y1) + x1;
                    if (finalX >= 0d && finalX <= maxX)
                    {
                        hysList.Add(new int[] { (int)x1, (int)y1, (int)finalX, (int)finalY });
                        DrawRayLine(gr, ww, (int)x1, (int)y1, (int)finalX, (int)finalY, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);
                    }
                    else
                    {
                        finalX = maxX;
                        finalY = y1 - (finalX - x1) * (y2 - y1) / (x2 - x1);
                        if (finalY >= lineOffset && finalY <= minY)
                        {
                            hysList.Add(new int[] { (int)x1, (int)y1, (int)finalX, (int)finalY });
                            DrawRayLine(gr, ww, (int)x1, (int)y1, (int)finalX, (int)finalY, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);
                        }
                    }

                    y0 = y0 + weightY;
                    x0 = x0 + weightX;
                }

                y0 = y;
                x0 = x;

                //начиная с точки основания уводим вправо за пределы экрана
                while (y0 > -visibleRect.Width)
                {
                    hysList.Add(new int[] { x0 - weightX * qtyOfHypotenuses, y0 - weightY * qtyOfHypotenuses, x0 + 2 * weightX * qtyOfHypotenuses, y0 + 2 * weightY * qtyOfHypotenuses });
                    DrawRayLine(gr, ww, x0 - weightX * qtyOfHypotenuses, y0 - weightY * qtyOfHypotenuses, x0 + 2 * weightX * qtyOfHypotenuses, y0 + 2 * weightY * qtyOfHypotenuses, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);
                    y0 = y0 - weightY;
                    x0 = x0 + weightX;
                }

                hysList.Add(new int[] { x0 - weightX * qtyOfHypotenuses, y0 - weightY * qtyOfHypotenuses, x0 + 2 * weightX * qtyOfHypotenuses, y0 + 2 * weightY * qtyOfHypotenuses });
                DrawRayLine(gr, ww, x0 - weightX * qtyOfHypotenuses, y0 - weightY * qtyOfHypotenuses, x0 + 2 * weightX * qtyOfHypotenuses, y0 + 2 * weightY * qtyOfHypotenuses, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);
            }
            catch { }
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {

            // A recorded segment is tested only when one of its ends has y above 0 and one, not
            // necessarily the same end, has x less than the screen width.
            for (int i = 0; i < hysList.Count; i++)
            {
                int[] arr = hysList[i];

                if (arr[1] > 0 || arr[3] > 0)
                {
                    if (arr[0] < screenRect.Width || arr[2] < screenRect.Width)
                    {
                        if (IsPointNearSegment(new Point(arr[0], arr[1]), new Point(arr[2], arr[3]), screenRect, x, y))
                            return true;
                    }
                }
            }

            // Without a grid hit, the pointer must lie in the box spanned by the two points and
            // also pass the base test.
            if (this.drawScreenPoints != null && this.drawScreenPoints.Length == 2)
            {
                int left = Math.Min(drawScreenPoints[0][0], drawScreenPoints[1][0]);
                int right = Math.Max(drawScreenPoints[0][0], drawScreenPoints[1][0]);
                int top = Math.Min(drawScreenPoints[0][1], drawScreenPoints[1][1]);
                int bottom = Math.Max(drawScreenPoints[0][1], drawScreenPoints[1][1]);
                return x >= left && x <= right && y >= top && y <= bottom
                    && base.IsSelectCheck(x, y, screenRect);
            }

            return false;
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            DrawLines(gr, ww, false);
            base.Draw(gr, ww, param);
        }

        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
            // Draws all points directly instead of calling base.DrawSelection.
            if (IsPointerOnDrawing())
                DrawLines(gr, ww, true);

            DrawAllPoints(gr, ww);
        }

        protected override void DrawGeneratixLines(Graphics gr, ChartWindow ww)
        {
            // The line between the two points is drawn only when at least one of them lies in the
            // client rectangle.
            if (ww.ClientRectangle.Contains(drawScreenPoints[0][0], drawScreenPoints[0][1])
                || ww.ClientRectangle.Contains(drawScreenPoints[1][0], drawScreenPoints[1][1]))
            {
                DrawLineWithRay(gr, ww, drawScreenPoints[0][0], drawScreenPoints[0][1], drawScreenPoints[1][0], drawScreenPoints[1][1], RayDirection.None);
            }
        }

        #region Fields

        protected internal List<int[]> hysList;

        #endregion
    }
}
