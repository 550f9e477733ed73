/*
 * Draws a line between two points and, if one is chosen, a label giving its slope in degrees,
 * placed so it stays inside the chart area. Draw works out the angle from the two points in fqo
 * and picks the end the label hangs from based on fps.ghp. It stores both ends in fpt and fpu with
 * Y measured from the top of the client rectangle. In modes 7 and 8 it passes the anchor to
 * ComputeBilletPosition, which moves it to where the line crosses the area's edges. The label
 * rectangle returned on one pass is kept in fqp[0] and sets the label size for the next pass's
 * adjustment, and fpv carries the last adjusted anchor between passes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Charting {
    /// <summary>
    /// Линия
    /// </summary>
    public class AngleLabel : ChartDrawing {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="tool">пара - "инструмент" - координаты точки</param>
        public AngleLabel(ChartTools.DrawingTool tool): base(tool) {
            // Draw reads and writes only slot fqp[0].
            BilletCount = 1;
        }
        /// <summary>
        /// Процедура рисования
        /// </summary>
        /// <param name="gr">контекст</param>
        /// <param name="ww">временной интервал</param>
        /// <param name="param">параметры</param>
        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param) {
            // Any exception ends this draw without a message, so the line and base drawing after
            // it are skipped.
            try {
                fps = fqr as ChartTools.LineTool;
                if (fps == null) return;
                // When both points are the same, the angle is undefined, so no label is drawn, but
                // the line below is still drawn.
                if((fqo[0][0] != fqo[1][0]) || (fqo[0][1] != fqo[1][1])) {
                    // Screen Y grows downward, so the negated ratio makes a line rising to the
                    // right positive: (0,100) to (100,0) gives -(100)/(-100)=1, atan 45°. A
                    // vertical line divides by zero in double, giving ±Infinity and so ±90.
                    int zn = (int) Math.Round(Math.Atan(-(fqo[0][1] - fqo[1][1]) / (double) (fqo[0][0] - fqo[1][0])) * 180 / Math.PI);
                    // The angle text is used only in Angle format; otherwise an empty string is
                    // measured and drawn.
                    var angle = fps.ghq == ChartTools.LineTool.LineDataFormat.Angle ? (zn.ToString() + "°") : String.Empty;
                    Point billetCoords;
                    int k1x1, k1y2, k2x1, k2y2;
                    // In modes 6 and 8, k1 is the left end and k2 the right end, and the label
                    // sits to the right of the right end, shifted by the measured text width.
                    if(fps.ghp == ChartTools.LabelLocation.ROTATE_MODE_6 || fps.ghp == ChartTools.LabelLocation.ROTATE_MODE_8) {
                        k1x1 = fqo[0][0] < fqo[1][0] ? fqo[0][0] : fqo[1][0];
                        k1y2 = fqo[0][0] < fqo[1][0] ? fqo[0][1] : fqo[1][1];
                        k2x1 = fqo[0][0] > fqo[1][0] ? fqo[0][0] : fqo[1][0];
                        k2y2 = fqo[0][0] > fqo[1][0] ? fqo[0][1] : fqo[1][1];
                        //размещение точек привязки в левой и правой части экрана
                        billetCoords = new Point(k2x1 - (int)(fqr.HandlePen.Width / 2) - 2 + (int)gr.MeasureString(angle, fps.gcs).Width - 10, k2y2 + (int)(fqr.HandlePen.Width / 2));
                    } else {
                        // In the other modes the roles swap: k2 is the left end and the label is
                        // pushed left of it by the text width.
                        k1x1 = fqo[0][0] > fqo[1][0] ? fqo[0][0] : fqo[1][0];
                        k1y2 = fqo[0][0] > fqo[1][0] ? fqo[0][1] : fqo[1][1];
                        k2x1 = fqo[0][0]  < fqo[1][0] ? fqo[0][0] : fqo[1][0];
                        k2y2 = fqo[0][0]  < fqo[1][0] ? fqo[0][1] : fqo[1][1];
                        //размещение точек привязки в левой и правой части экрана
                        billetCoords = new Point(k2x1 - (int)(fqr.HandlePen.Width / 2) - 2 - (int)gr.MeasureString(angle, fps.gcs).Width - 10, k2y2 - (int)(fqr.HandlePen.Width / 2));
                    }
                    fpt = new Point(k1x1, k1y2 - ww.ClientRectangle.Y);
                    fpu = new Point(k2x1, k2y2 - ww.ClientRectangle.Y);
                    
                    // Only modes 7 and 8 are clamped to the area edges; modes 6 and others keep
                    // the anchor computed above.
                    if(fps.ghp == ChartTools.LabelLocation.ROTATE_MODE_7 || fps.ghp == ChartTools.LabelLocation.ROTATE_MODE_8)
                        billetCoords = ComputeBilletPosition(billetCoords, fqp[0], ww.ClientRectangle, zn, fps.ghp);
                    // The label is drawn only when at least one end lies in the client rectangle.
                    // Its returned rectangle replaces fqp[0] for the next pass.
                    if(ww.ClientRectangle.Contains(new Point(fqo[0][0], fqo[0][1])) || ww.ClientRectangle.Contains(fqo[1][0], fqo[1][1]))
                        fqp[0] = DrawRotatedText(gr, angle, fqr.gcs, billetCoords);
                }
                DrawRayLine(gr, ww, fqo[0][0], fqo[0][1], fqo[1][0], fqo[1][1], fqr.gcm, fqr.BorderPen, fqr.SelectionPen, false, null);
                base.Draw(gr, ww, param);
            } catch { }
        }
        /// <summary>
        /// Рассчитывает вхождение точек линии в чертежное поле
        /// </summary>
        /// <param name="billetCoords">координаты привязки текста</param>
        /// <param name="billetrect">прямоугольник вокруг точки привязки текста</param>
        /// <param name="clientRect">рассчетный прямоугольник чертежного поля</param>
        /// <param name="angle">угол наклона прямой</param>
        /// <param name="billetLocation">тип точек привязки</param>
        /// <returns>скорректированные координаты привязки текста</returns>
        protected Point ComputeBilletPosition(Point billetCoords, Rectangle billetrect, Rectangle clientRect, int angle, ChartTools.LabelLocation billetLocation)
        {
            // The left boundary sits one label width inside the left edge, so a label placed left
            // of a crossing there still fits.
            var lt = new PointF(clientRect.Left + billetrect.Width, 0); //верхний левый угол интервала
            var lb = new PointF(clientRect.Left + billetrect.Width, clientRect.Height); //нижний левый угол
            var rt = new PointF(0, 0); //верхний левый угол поля
            var rb = new PointF(clientRect.Width, 0); //верхний правый угол поля
            var lb2 = new PointF(0, clientRect.Height); //нижний левый
            var rb2 = new PointF(clientRect.Width, clientRect.Height); //нижний правый
            var lt2 = new PointF(clientRect.Width - billetrect.Width - 8, 0); //верхняя точка правой границы
            var lb3 = new PointF(clientRect.Width - billetrect.Width - 8, clientRect.Height); //нижняя точка правой границы
            PointF intersection;
            var result = false;
            // Checks run in order top, bottom, left, right, and each later hit overwrites the
            // anchor. The top check also needs the anchor at or above the area's top.
            if (DistanceMath.TryGetIntersection(rt, rb, fpt, fpu, out intersection) && billetCoords.Y <= clientRect.Top)
            {
                if(angle < 0 && billetLocation == ChartTools.LabelLocation.ROTATE_MODE_7) {
                    billetCoords.X = (int)intersection.X - billetrect.Width; 
                    billetCoords.Y = (int) intersection.Y;
                }
                else if(billetLocation == ChartTools.LabelLocation.ROTATE_MODE_8){
                    if(angle > 0) {
                        billetCoords.X = (int) intersection.X;
                    } else {
                        billetCoords.X = (int) intersection.X - billetrect.Width;
                    }
                    billetCoords.Y = (int) intersection.Y;
                }
                fpv = billetCoords;
                result = true;
            }
            // The anchor is first clamped to the bottom even without a crossing. result is set
            // only when the line meets the bottom edge: with label height 20 and a crossing at
            // (300,400), Y becomes 380, and in mode 7 with a positive angle X becomes 300 minus
            // the label width.
            if (billetCoords.Y + billetrect.Height >= clientRect.Bottom)  //проверка вхождения в интвервал по высоте
            {
                billetCoords.Y = clientRect.Bottom - billetrect.Height;
                if (DistanceMath.TryGetIntersection(lb2, rb2, fpt, fpu, out intersection))
                {
                    billetCoords.Y = (int)intersection.Y - billetrect.Height;
                    if(billetLocation == ChartTools.LabelLocation.ROTATE_MODE_7 && angle > 0) {
                        billetCoords.X = (int) intersection.X - billetrect.Width;
                    } else if(billetLocation == ChartTools.LabelLocation.ROTATE_MODE_8 && angle < 0) {
                        billetCoords.X = (int) intersection.X;
                    }
                    fpv = billetCoords;
                    result = true;
                }
            }
            if (DistanceMath.TryGetIntersection(lt, lb, fpt, fpu, out intersection) && billetLocation == ChartTools.LabelLocation.ROTATE_MODE_7)
            {
                billetCoords.X = (int)intersection.X - billetrect.Width;
                if(angle > 0) {
                    billetCoords.Y = (int) intersection.Y - billetrect.Height;
                } else {
                    billetCoords.Y = (int) intersection.Y;
                }
                fpv = billetCoords;
                result = true;
            }
            else if (fpt.X < billetrect.Width && billetLocation == ChartTools.LabelLocation.ROTATE_MODE_7)
            {
                billetCoords = fpv;
                result = true;
            }
            // The right boundary is the label width plus 8 inside the right edge. Adding 7 puts
            // the label just past it: width 800 and label 60 give boundary 732 and X 739, ending
            // at 799.
            if (DistanceMath.TryGetIntersection(lt2, lb3, fpt, fpu, out intersection) && billetLocation == ChartTools.LabelLocation.ROTATE_MODE_8) {
                if(angle > 0) {
                    billetCoords.X = (int) intersection.X + 7;
                    billetCoords.Y = (int) intersection.Y;
                } else {
                    billetCoords.X = (int) intersection.X + 7;
                    billetCoords.Y = (int) intersection.Y - billetrect.Height;
                }
                fpv = billetCoords;
                result = true;
            } else if (clientRect.Width - fpu.X < billetrect.Width && billetLocation == ChartTools.LabelLocation.ROTATE_MODE_8) {
                billetCoords = fpv;
                result = true;
            }
            // Adjusted anchors are in area-relative Y, so the area's top offset is added back.
            // Unchanged anchors are already absolute and are left as they are.
            if(result)
                billetCoords.Y += clientRect.Y;
            return billetCoords;
        }

        #region Fields

        /// <summary>
        /// Set from fqr at the start of each Draw; Draw returns early when fqr is not a LineTool.
        /// </summary>
        protected internal ChartTools.LineTool fps;
        /// <summary>
        /// Last anchor set by ComputeBilletPosition, in area-relative Y, reused as the fallback
        /// near the left or right edge.
        /// </summary>
        protected internal Point fpv;
        /// <summary>The line's ends with Y relative to the chart area (set by Draw for ComputeBilletPosition).</summary>
        protected internal Point fpt;
        /// <summary>
        /// Paired with fpt as the second end.
        /// </summary>
        protected internal Point fpu;

        #endregion
    }
}
