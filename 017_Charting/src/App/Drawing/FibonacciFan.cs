/*
 * Draws a fan of seven rays from the first screen point, each labelled with a ratio from 1/4 to
 * 4/1. The rays aim at points derived from the rectangle spanned by the two screen points. Three
 * targets lie on the horizontal through the second point, at three, two and one widths beyond it,
 * and one target is the second point itself. The other three lie on the vertical through the
 * second point, one, two and three heights beyond it. DrawLines and IsSelectCheck build the same
 * seven targets, but only DrawLines turns them into rays and records label positions in
 * stepPoints.
 */
using System.Drawing;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{
    //gann
    public partial class FibonacciFan : ChartDrawing
    {
        public FibonacciFan(DrawingTool dcTool) : base(dcTool)
        {
           labelFormat = new StringFormat();
           // Seven matches the seven stepPoints entries that DrawLines fills, one per ray label.
           BilletCount = 7;
           labelFormat.LineAlignment = StringAlignment.Far;
           labelFormat.Alignment = StringAlignment.Far;
           labelFormat.FormatFlags = StringFormatFlags.NoWrap;

        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // Width and height are signed differences, so a second point left of or above the
            // first flips the offsets. For example, points (100, 200) and (150, 260) give targets
            // (300, 260), (250, 260), (200, 260), (150, 260), (150, 320), (150, 380) and (150,
            // 440).
            Rectangle r = new Rectangle(this.drawScreenPoints[0][0], this.drawScreenPoints[0][1], this.drawScreenPoints[1][0] - this.drawScreenPoints[0][0], this.drawScreenPoints[1][1] - this.drawScreenPoints[0][1]);
            Point p1 = new Point(this.drawScreenPoints[0][0], this.drawScreenPoints[0][1]);

            System.Collections.Generic.List<LineSegment> pairs = new System.Collections.Generic.List<LineSegment>();
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0] + r.Width*3, this.drawScreenPoints[1][1])));
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0] + r.Width*2, this.drawScreenPoints[1][1])));
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0] + r.Width, this.drawScreenPoints[1][1])));
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1])));
            // The vertical-side lines use the multipliers 1, 2 and 3, matching the horizontal side.
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] + r.Height)));
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] + r.Height*2)));
            pairs.Add(new LineSegment(p1, new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] + r.Height*3)));

            // Tests the finite segment from the first point to each target, with no ray direction,
            // and returns on the first one near the pointer.
            foreach (var np in pairs)
            {
                if (IsPointNearSegment(np.StartPoint, np.EndPoint, screenRect, x, y))
                    return true;
            }
            return false;
        }

        void DrawLines(Graphics gr, ChartWindow ww, bool highlight)
        {
            var tool = this.DCTool as GannFanTool;
            System.Drawing.Font f = tool.defaultDrawFont;
            Color rulesColor = tool.ForeColor;
            Pen p = highlight ? tool.HoverPen2 : tool.BorderPen;

            Rectangle r = new Rectangle(drawScreenPoints[0][0], drawScreenPoints[0][1], drawScreenPoints[1][0] - drawScreenPoints[0][0], drawScreenPoints[1][1] - drawScreenPoints[0][1]);

            // Direction is Backward when the first point is left of the second, and Forward
            // otherwise, including when both share an x. The same direction is passed to every
            // label and ray call.
            RayDirection step;
            if (drawScreenPoints[0][0] < drawScreenPoints[1][0])
                step = RayDirection.Backward;
            else
                step = RayDirection.Forward;
            Point p1 = new Point(this.drawScreenPoints[0][0], this.drawScreenPoints[0][1]);
            Point p2 = new Point(this.drawScreenPoints[1][0] + r.Width * 3, this.drawScreenPoints[1][1]);
            Point p3 = new Point(this.drawScreenPoints[1][0] + r.Width * 2, this.drawScreenPoints[1][1]);
            Point p4 = new Point(this.drawScreenPoints[1][0] + r.Width, this.drawScreenPoints[1][1]);
            Point p5 = new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1]);
            Point p6 = new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] + r.Height);
            Point p7 = new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] + r.Height * 2);
            Point p8 = new Point(this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] + r.Height * 3);

            // The size of "1/4" stands in for all seven labels. The client rectangle is shrunk by
            // it: the top moves down by one label height, the width is cut by the label width plus
            // 5, and the height by the label height plus 3. Label anchors are then taken as ray
            // endpoints inside this smaller area.
            SizeF sz = gr.MeasureString("1/4", f);
            var size = sz.ToSize();

            Rectangle targetRect = ww.ClientRectangle;
            int tx = targetRect.X;
            int ty = targetRect.Y + size.Height;
            int tw = targetRect.Width - (size.Width + 5);
            int th = targetRect.Height - (size.Height + 3);
            Rectangle visibleRect = new Rectangle(tx, ty, tw, th);

            Point tmp = default(Point);

            Point ps1, ps2, ps3, ps4, ps5, ps6, ps7;

            // Only the first endpoint from each call anchors a label; the second goes into tmp and
            // is overwritten by the next call. Labels are drawn before the rays, so the rays paint
            // over them.
            ComputeRayEndpoints(visibleRect, p1, p2, step, out ps1, out tmp);
            stepPoints[0] = DrawLabel(gr, ww, ps1.X, ps1.Y, "1/4", f, rulesColor);
            ComputeRayEndpoints(visibleRect, p1, p3, step, out ps2, out tmp);
            stepPoints[1] = DrawLabel(gr, ww, ps2.X, ps2.Y, "1/3", f, rulesColor);
            ComputeRayEndpoints(visibleRect, p1, p4, step, out ps3, out tmp);
            stepPoints[2] = DrawLabel(gr, ww, ps3.X, ps3.Y, "1/2", f, rulesColor);
            ComputeRayEndpoints(visibleRect, p1, p5, step, out ps4, out tmp);
            stepPoints[3] = DrawLabel(gr, ww, ps4.X, ps4.Y, "1/1", f, rulesColor);
            ComputeRayEndpoints(visibleRect, p1, p6, step, out ps5, out tmp);
            stepPoints[4] = DrawLabel(gr, ww, ps5.X, ps5.Y, "2/1", f, rulesColor);
            ComputeRayEndpoints(visibleRect, p1, p7, step, out ps6, out tmp);
            stepPoints[5] = DrawLabel(gr, ww, ps6.X, ps6.Y, "3/1", f, rulesColor);
            ComputeRayEndpoints(visibleRect, p1, p8, step, out ps7, out tmp);
            stepPoints[6] = DrawLabel(gr, ww, ps7.X, ps7.Y, "4/1", f, rulesColor);

            DrawRayLine(gr, ww, p1.X, p1.Y, p2.X, p2.Y, step, p, null, highlight, this.DCTool.HandlePen);
            DrawRayLine(gr, ww, p1.X, p1.Y, p3.X, p3.Y, step, p, null, highlight, this.DCTool.HandlePen);
            DrawRayLine(gr, ww, p1.X, p1.Y, p4.X, p4.Y, step, p, null, highlight, this.DCTool.HandlePen);
            DrawRayLine(gr, ww, p1.X, p1.Y, p5.X, p5.Y, step, p, null, highlight, this.DCTool.HandlePen);
            DrawRayLine(gr, ww, p1.X, p1.Y, p6.X, p6.Y, step, p, null, highlight, this.DCTool.HandlePen);
            DrawRayLine(gr, ww, p1.X, p1.Y, p7.X, p7.Y, step, p, null, highlight, this.DCTool.HandlePen);
            DrawRayLine(gr, ww, p1.X, p1.Y, p8.X, p8.Y, step, p, null, highlight, this.DCTool.HandlePen);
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

        protected internal StringFormat labelFormat;

        #endregion
    }
}
