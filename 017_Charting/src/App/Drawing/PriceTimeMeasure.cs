/*
 * Draws a measuring segment between two chart points with tick marks every 10 px. While it is
 * highlighted, it also draws a rounded panel at the segment's middle giving the time span and
 * price change between the points. The span and change come from the tool's fields, with the first
 * coordinate read as TimeSpan ticks and the second as a price, while the segment and panel
 * position use drawScreenPoints. Localize fills the unit words and row prefixes the panel shows.
 * The two SizeF fields and the StringBuilder are reset and reused on every panel draw.
 */
using System;
using System.Drawing;
using System.Text;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{
    public partial class PriceTimeMeasure : ChartDrawing
    {
        public PriceTimeMeasure(DrawingTool dcTool) : base(dcTool)
        {
           // Panel rows are drawn vertically centred and left-aligned inside their measured
           // rectangles.
           labelFormat = new System.Drawing.StringFormat();
           labelFormat.LineAlignment = System.Drawing.StringAlignment.Center;
           labelFormat.Alignment = System.Drawing.StringAlignment.Near;
            columnsTimeString = new StringBuilder();
            prefixSize = default(SizeF);
            valueSize = default(SizeF);
        }

        void DrawLines(System.Drawing.Graphics gr, ChartWindow ww, bool highlight)
        {
            if (this.DCTool == null)
                return;

            System.Drawing.Pen p = highlight ? this.DCTool.HoverPen2 : this.DCTool.BorderPen;

            double[] p0 = { this.drawScreenPoints[0][0], this.drawScreenPoints[0][1] };
            double[] p1 = { this.drawScreenPoints[1][0], this.drawScreenPoints[1][1] };
            // P1 is the tool's second stored point and supplies the panel values, while p0 and p1
            // are screen positions.
            double[] P1 = this.DCTool.fields[1];

            int x1 = (int)Math.Round(p0[0]);
            int x2 = (int)Math.Round(p1[0]);
            int y1 = (int)Math.Round(p0[1]);
            int y2 = (int)Math.Round(p1[1]);

            DrawRayLine(gr, ww, x1, y1, x2, y2, RayDirection.None, p, null, highlight, this.DCTool.HandlePen);

            DrawLineArrows(gr, p0, p1, p);

            if (highlight)
            {
                // No panel is drawn when both screen points coincide.
                if ((this.drawScreenPoints[0][0] != this.drawScreenPoints[1][0] || this.drawScreenPoints[0][1] != this.drawScreenPoints[1][1]))
                    DrawInfoRect(gr, p0, p1, P1);
            }
        }

        //Рисует прямоугольник с информацией о линии по выделению, если инструмент выделен/захвачен
        void DrawInfoRect(System.Drawing.Graphics gr, double[] p0, double[] p1, double[] P1)
        {
            // The point with the smaller first coordinate becomes the start, so the span and the
            // absolute price difference do not depend on which point was placed first. On a tie,
            // P1 is the start.
            double[] startpt, endpt;

            if (this.DCTool.fields[0][0] < P1[0])
            {
                startpt = this.DCTool.fields[0];
                endpt = P1;
            }
            else
            {
                startpt = P1;
                endpt = this.DCTool.fields[0];
            }

            // The difference is taken as ticks. For example, 1 day 1 hour 1 minute 1 second yields
            // 1, 01, 01 and 01, each followed by its localized unit word. A zero component is left
            // out, so an all-zero span gives an empty string.
            TimeSpan span = new TimeSpan((long)(endpt[0] - startpt[0]));

            columnsTimeString.Length = 0;
            if (span.Days > 0)
            {
                columnsTimeString.AppendFormat("{0:d} " + DateDays, span.Days).Append(" ");
            }
            if (span.Hours > 0)
            {
                columnsTimeString.AppendFormat("{0:d2} " + DateHours, span.Hours).Append(" ");
            }
            if (span.Minutes > 0)
            {
                columnsTimeString.AppendFormat("{0:d2} " + DateMinutes, span.Minutes).Append(" ");
            }
            if (span.Seconds > 0)
            {
                columnsTimeString.AppendFormat("{0:d2} " + DateSeconds, span.Seconds).Append(" ");
            }

            // Removes the single trailing space left by the last appended part.
            if (columnsTimeString.Length > 0)
                columnsTimeString.Replace(" ", "", columnsTimeString.Length - 1, 1);

            string timeString = columnsTimeString.ToString();
            string percentString = UserSession.Current.formatPrice(this.DCTool.Instrument, Math.Abs(endpt[1] - startpt[1]));
            // Uses the stored order rather than the sorted one, so the sign of the percent follows
            // the direction from the first point to the second.
            string changeStringRate = FormatPercentChange(this.DCTool.fields[0][1], P1[1]);
            string percentString2 = percentString + " " + changeStringRate;

            // Only the widths are reset. Any string measured with an added "0" is wider than 0, so
            // the first string always replaces the size and the heights are refreshed too.
            prefixSize.Width = valueSize.Width = 0;
            calculateLenghtTextToSz(gr, ref prefixSize, new[] { timePrefix, percentPrefix }, "");
            calculateLenghtTextToSz(gr, ref valueSize, new[] { timeString, percentString2 }, "00");

            // The panel is as wide as the widest prefix plus the widest value, and as high as two
            // prefix rows plus 2.
            var ractTr = new System.Drawing.Rectangle(0, 0, (int)prefixSize.Width + (int)valueSize.Width, (int)prefixSize.Height * 2 + 2);
            double[] centerPoint = CalculateCenterPoint(p0, p1, ractTr.Width, ractTr.Height);

            ractTr.X += (int)centerPoint[0];
            ractTr.Y += (int)centerPoint[1];
            Runtime.ThemeManager.DrawRoundedPanelCorners(gr, ractTr, 5, "", (this.DCTool as InfoLineTool).BackgroundBrush, this.DCTool.ForeColor, new Pen(Color.Empty), false, null, null, false, false);

            RectangleF prefixRect = new RectangleF(ractTr.X + 1, ractTr.Y + 1, prefixSize.Width, prefixSize.Height);
            RectangleF valueRect = new RectangleF(ractTr.X + prefixSize.Width, ractTr.Y + 1, valueSize.Width, valueSize.Height);

            gr.DrawString(timePrefix, this.DCTool.defaultDrawFont, this.DCTool.BackBrush, prefixRect, labelFormat);
            gr.DrawString(timeString, this.DCTool.defaultDrawFont, this.DCTool.BackBrush, valueRect, labelFormat);

            // The second row sits one measured height below the first in each column.
            prefixRect.Y += prefixSize.Height;
            valueRect.Y += valueSize.Height;

            gr.DrawString(percentPrefix, this.DCTool.defaultDrawFont, this.DCTool.BackBrush, prefixRect, labelFormat);
            gr.DrawString(percentString2, this.DCTool.defaultDrawFont, this.DCTool.BackBrush, valueRect, labelFormat);

        }

        void calculateLenghtTextToSz(System.Drawing.Graphics gr, ref SizeF sz, string[] arstrings, string adds)
        {
            foreach (var s in arstrings)
            {
                calculateLenghtTextToSz(gr, ref sz, s, adds);
            }
        }

        /// <summary>
        /// Replaces the size when s with a trailing "0" measures wider than the stored width, which
        /// was measured from the previous winner plus adds. Returns whether the replacement
        /// happened.
        /// </summary>
        bool calculateLenghtTextToSz(System.Drawing.Graphics gr, ref SizeF rsz, string s, string adds)
        {
            if ((gr.MeasureString(s + "0", this.DCTool.defaultDrawFont).Width) > rsz.Width)
            {
                rsz = gr.MeasureString(s + adds, this.DCTool.defaultDrawFont);
                rsz.Height += 3; //добавляем 3 пикселя ниже из-за того что цифры первая строка может и 123 а вторая не выделяет снизу линию даже рисунка цифры
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the top-left corner that centres a panel of the given size on the middle of the
        /// box spanned by the two points. For example, (100, 50) and (300, 150) with a 120 by 40
        /// panel give (140, 80).
        /// </summary>
        double[] CalculateCenterPoint(double[] p0, double[] p1, double infWidth, double infHeight)
        {
            double[] res = new double[2];

            double leftX = Math.Min(p0[0], p1[0]);
            double topY = Math.Min(p0[1], p1[1]);

            double width = Math.Abs(p1[0] - p0[0]);
            double height = Math.Abs(p1[1] - p0[1]);

            res[0] = leftX + width / 2 - infWidth / 2;
            res[1] = topY + height / 2 - infHeight / 2;

            return res;
        }

        void DrawLineArrows(System.Drawing.Graphics gr, double[] p0, double[] p1, System.Drawing.Pen pen)
        {
            double dx = p1[0] - p0[0];
            double dy = p1[1] - p0[1];
            double angle_rad, hypotenuse_abs;
            // The graphics are rotated so the x axis runs along the segment. Atan keeps the angle
            // between -90 and 90 degrees, so dx divided by its cosine is negative when p1 is left
            // of p0, and the ticks then step by -10. For example, dx 30 and dy 40 give 53.13
            // degrees and a length of 50, with small ticks at 10, 20, 30 and 40 and end ticks at 0
            // and 50.
            if (dx != 0)
            {
                angle_rad = (double)Math.Atan(dy / dx);
                hypotenuse_abs = (double)dx / Math.Cos(angle_rad);
                angle_rad = angle_rad * 180 / Math.PI;
            }
            else
            {
                // A vertical segment uses 90 degrees and the signed dy. For example, dy -25 puts
                // ticks at -10 and -20 and the end tick at -25, which the rotation maps upward.
                hypotenuse_abs = dy;
                angle_rad = 90;
            }

            var step = (hypotenuse_abs) > 0 ? 10d : -10d;
            gr.TranslateTransform((float)p0[0], (float)p0[1]);
            gr.RotateTransform((float)angle_rad);
            gr.DrawLine(pen, 0, -3, 0, 3);
            double j = step;
            while (Math.Abs(j) < Math.Abs(hypotenuse_abs))
            {
                gr.DrawLine(pen, (int)j, -2, (int)j, 2);
                j += step;
            }
            gr.DrawLine(pen, (int)hypotenuse_abs, -3, (int)hypotenuse_abs, 3);
            // Clears the whole transform, including any set on gr before this call.
            gr.ResetTransform();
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

            // Draws all points directly instead of calling base.DrawSelection.
            DrawAllPoints(gr, ww);
        }

        /// <summary>
        /// Until this runs, the unit words and prefixes are null, and the concatenations in
        /// DrawInfoRect treat them as empty.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            DateDays = Localization2.Translate("chart.Infoline.days");
            DateHours = Localization2.Translate("chart.Infoline.hours");
            DateMinutes = Localization2.Translate("chart.Infoline.min");
            DateSeconds = Localization2.Translate("chart.Infoline.sec");
            percentPrefix = "Δ " + Localization2.Translate("chart.Infoline.price");
            timePrefix = "Δ " + Localization2.Translate("chart.Infoline.time");
        }

        public static string FormatPercentChange(double startPrice, double endPrice)
        {
            // Takes the percent from ChangeCalculator.neededPercentForPriceDiffCash, passes it
            // through InstrumentComparer.ToScreen with 2, and wraps it in parentheses with a
            // percent sign.
            return "(" + InstrumentComparer.ToScreen(ChangeCalculator.neededPercentForPriceDiffCash(startPrice, endPrice), 2) + "%)";
        }

        #region Fields

        protected internal StringBuilder columnsTimeString;
        public string DateDays { get; set; }
        public string DateHours { get; set; }
        public string DateMinutes { get; set; }
        public string DateSeconds { get; set; }
        protected internal StringFormat labelFormat;
        protected internal string percentPrefix;
        protected internal SizeF prefixSize;
        protected internal string timePrefix;
        protected internal SizeF valueSize;

        #endregion
    }
}
