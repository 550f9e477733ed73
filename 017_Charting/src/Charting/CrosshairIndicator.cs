/*
 * Draws an extended crosshair for a series chart: a haloed dot on the data point nearest the mouse
 * and a rounded callout with the date, a labelled value, and either the volume or up to five extra
 * text lines. Draw maps the mouse position to a candle index and reads values 1 to 4 of
 * DataProvider for that index, formatting them through FormatSeriesValue. It then sizes the
 * callout, fits it inside the content rectangle, and paints the shape and the text rows.
 * ProcessMouseDown cycles the mode with the middle button. Simple mode draws the base crosshair
 * instead, and Off draws nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AppCore;
using Localization;

namespace Charting
{
    public partial class CrosshairIndicator : CrossHair
    {
        /// <summary>
        /// Starts in Extended mode. The three string formats share near horizontal alignment and
        /// differ only in vertical alignment (top, middle, bottom); Draw uses the top and middle
        /// formats to place rows inside one rectangle.
        /// </summary>
        public CrosshairIndicator(ChartHost chart) : base(chart)
        {
            UseColor = true;
            _mode = CrossHairMode.Extended;

            _sfAbsoluteValue = new StringFormat();
            _sfAbsoluteValue.Alignment = StringAlignment.Near;
            _sfAbsoluteValue.LineAlignment = StringAlignment.Near;

            _sfCenterValue = new StringFormat();
            _sfCenterValue.Alignment = StringAlignment.Near;
            _sfCenterValue.LineAlignment = StringAlignment.Center;

            _sfRelativeValue = new StringFormat();
            _sfRelativeValue.Alignment = StringAlignment.Near;
            _sfRelativeValue.LineAlignment = StringAlignment.Far;

            TextBrush = new SolidBrush(Color.White);
            TextBrushPositive = new SolidBrush(Color.White);
            TextBrushNegative = new SolidBrush(Color.Red);
            TextBrushAdditional = new SolidBrush(Color.White);
            FillBrush = new SolidBrush(Color.DarkGray);

            LinePen = new Pen(Color.White);
            LinePen.DashStyle = DashStyle.Dash;
            ChartPointBrush = new SolidBrush(Color.Red);
            ChartHaloPenBrush = new SolidBrush(Color.FromArgb(60, Color.White));

            valueMaximalLable = Localizer.GetString("panel.PerformanceInfoCtrl.chartPnL.Return");
        }

        /// <summary>
        /// Indices 0, 3 and 4 go through the data's formatter when DataProvider supplies one. Every
        /// other case, including index 1, falls back to ToString with format1 for index 0 and
        /// format2 otherwise.
        /// </summary>
        protected string FormatSeriesValue(int index, double value)
        {
            var data = DataProvider as ISeriesFormatter;
            if (data != null && data.Formatter != null)
            {
                if (index == 0 || index == 3 || index == 4)
                    return data.Formatter.FormatValue(index, value);
            }

            return value.ToString(index == 0 ? format1 : format2);
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (_mode == CrossHairMode.Off) return;
            if (_mode == CrossHairMode.Simple)
            {
                base.Draw(gr, window, windowsContainer, advParams);
                return;
            }

            if (window == null || !Visible) return;

            var source = DataProvider as SeriesCollection2;
            if (source == null || source.Count == 0 || window.ScaleX == 0 || window.ScaleY == 0) return;

            var rect = window.ContentRectangle;
            CheckText(rect);

            double x = 0;
            // On a linear scale the mouse X is shifted right by (BarWidth - ShiftX) * ScaleX,
            // clamped at zero, before a candle is looked up. For example, BarWidth 2, ShiftX 1 and
            // ScaleX 5 shift it by 5 px.
            if (window.Scale is LinearScale)
            {
                x = (window.BarWidth - window.ShiftX) * window.ScaleX;
                if (x < 0) x = 0;
            }

            int scx = (mousePos.X) + (int)x;
            int scy = mousePos.Y;

            if (!rect.Contains(scx, scy)) return;

            var rt = rect;
            // The clip extends 12 px past the right edge of the content area.
            rt.Width += 12;
            gr.SetClip(rt);

            window.Scale.XToValue(scx);

            // The shifted X is converted to a value, snapped to the nearest candle and rounded to
            // an index. A negative index means there is no candle and ends the draw.
            int i = (int)Math.Round(window.Scale.FindNearestCandle(window.Scale.XToValue(scx)));

            if (i < 0) { gr.ResetClip(); return; }

            // Value 1 is the plotted value (income) and value 2 is the volume. mainValueY is the
            // screen Y of zero.
            var income = DataProvider.GetValue(i, 1);
            var volume = DataProvider.GetValue(i, 2);
            var valueY = (int)window.Scale.ValueToY(income);
            var valueX = (int)window.Scale.IndexToX(i);
            var mainValueY = (int)window.Scale.ValueToY(0);

            // The callout appears only while the mouse is between the point and the zero line. If
            // the mouse is above both, the callout is hidden; if UseColor is set, it is also
            // hidden when the mouse is below both.
            if (scy < valueY && scy < mainValueY)
            { gr.ResetClip(); return; }
            else if (UseColor && (scy > valueY && scy > mainValueY))
            { gr.ResetClip(); return; }
            string date = FormatSeriesValue(3, DataProvider.GetValue(i, 3));
            string valueAbsolute = FormatSeriesValue(1, income);
            // The volume gets a " lots" suffix when the app settings report forex.
            string valueRelative = volume.ToString() + (ServiceLocator.GetInstance().GetAppSettings().IsForex() ? " lots" : string.Empty);

            var maxWidth = gr.MeasureString(valueMaximalLable, TextRegular12).Width;
            string[] additionalInfoLines = new string[] { };

            // When the series has more than four values, value 4 is a ';'-separated list of extra
            // lines. An empty string gives no lines.
            if (DataProvider.Length > 4)
            {
                string additionalInfo = FormatSeriesValue(4, DataProvider.GetValue(i, 4));
                if (!string.IsNullOrEmpty(additionalInfo))
                {
                    additionalInfoLines = additionalInfo.Split(';');
                }
            }

            // Width is the widest of three measurements, plus 11: label plus value plus 15, label
            // plus volume plus 15 (only when volume is positive), and the bold date. Each of the
            // first five extra lines then needs its own width plus 26.
            var crosshairW = (int)Math.Max(Math.Max(gr.MeasureString(valueAbsolute, TextRegular12).Width + maxWidth + 15, volume > 0 ? gr.MeasureString(valueRelative, TextRegular12).Width + maxWidth + 15 : 0), gr.MeasureString(date, TextBold12).Width) + 11;
            for (int k = 0; k < additionalInfoLines.Length && k < 5; k++)
            {
                crosshairW = (int)Math.Max(crosshairW, gr.MeasureString(additionalInfoLines[k], TextRegular12).Width + 15 + 11);
            }
            // Height is 52 when the volume row is shown (positive volume and no extra lines) and
            // 40 otherwise. When extra lines exist, it adds 12 for the separator, 13 per line up
            // to five, and 13 more for a "..." row. Three extra lines give 40 + 12 + 39 = 91.
            int crosshairH = volume > 0 && additionalInfoLines.Length == 0 ? 26 + 14 + 12 : 14 + 14 + 12;
            crosshairH += additionalInfoLines.Length == 0 ? 0 : 12;
            for (int k = 0; k < additionalInfoLines.Length && k < 5; k++)
            {
                crosshairH += 13; // padding
            }

            if (additionalInfoLines.Length > 5)
            {
                crosshairH += 13; // padding
            }

            // The callout is centered horizontally on the point, with its bottom 9 px above the
            // point to leave room for the 4 px arrow.
            var crosshair = new Rectangle(valueX - crosshairW / 2, valueY - crosshairH - 9, crosshairW, crosshairH);
            // Unless boundToCandle is set, nothing is drawn for index 0.
            if (!boundToCandle && i == 0) { gr.ResetClip(); return; }

            var oldSmoothingMode = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.HighQuality;
            // A 20 px translucent halo and a 6 px dot mark the point.
            var ellipse = new RectangleF(valueX - 10, valueY - 10, 20, 20);
            gr.FillEllipse(ChartHaloPenBrush, ellipse); //Circle
            ellipse = new RectangleF(valueX - 3, valueY - 3, 6, 6);
            gr.FillEllipse(ChartPointBrush, ellipse); // CirclePoint
            int padding = 4;
            var path = new GraphicsPath();
            LabelPlacement position = LabelPlacement.None;
            // A callout that leaves the content area is moved back inside, first horizontally and
            // then vertically. One that would stick out at the top is placed 8 px below the point
            // instead. The last adjustment made decides the recorded position.
            if (!rect.Contains(crosshair))
            {
                if (crosshair.Right > rect.Right)
                {
                    crosshair.X = rect.Right - crosshair.Width;
                    position = LabelPlacement.Right;
                }
                else if (crosshair.Left < rect.Left)
                {
                    crosshair.X = rect.Left;
                    position = LabelPlacement.Left;
                }

                if (crosshair.Bottom > rect.Bottom)
                {
                    crosshair.Y = rect.Bottom - crosshair.Height;
                    position = LabelPlacement.Bottom;
                }
                else if (crosshair.Y < rect.Top)
                {
                    crosshair.Y = valueY + 2 * padding;
                    position = LabelPlacement.Top;
                }
            }
            // The arrow tip is at the point's X (the dot's left edge plus its 3 px radius), and
            // its 8 px base is clamped to the callout's edges. The arrow hangs from the bottom
            // edge unless the callout was moved below the point.
            int arrowX = (int)ellipse.Left + 3;
            if (position != LabelPlacement.Top)
            {
                var arrLeft = arrowX - 4 > crosshair.Left ? arrowX - 4 : crosshair.Left;
                var arrRight = arrowX + 4 < crosshair.Right ? arrowX + 4 : crosshair.Right;
                path.AddLine(arrRight, crosshair.Bottom, arrowX, crosshair.Bottom + padding);
                path.AddLine(arrowX, crosshair.Bottom + padding, arrLeft, crosshair.Bottom);
            }

            // Each corner is a 4 px arc. A corner arc is left out only when the callout took one
            // particular placement and the arrow's 4 px half-width reaches that edge.
            if (arrowX - 4 > rect.Left || position != LabelPlacement.Left)
                path.AddArc(crosshair.X, crosshair.Bottom - padding, padding, padding, 90, 100);

            if (arrowX - 4 > crosshair.Left || position != LabelPlacement.Top)
                path.AddArc(crosshair.X, crosshair.Y, padding, padding, 180, 100);

            // For a callout below the point, the arrow is drawn on the top edge pointing up, with
            // its base clamped to the content area.
            if (position == LabelPlacement.Top)
            {
                var arrRight = arrowX + 4 > rect.Right ? rect.Right : arrowX + 4;
                var arrLeft = arrowX - 4 > rect.Left ? arrowX - 4 : rect.Left;
                path.AddLine(arrLeft, crosshair.Top, arrowX, crosshair.Top - padding);
                path.AddLine(arrowX, crosshair.Top - padding, arrRight, crosshair.Top);
            }

            if (arrowX + 4 < rect.Right || position != LabelPlacement.Top)
                path.AddArc(crosshair.Right - padding, crosshair.Y, padding, padding, 270, 100);

            if (arrowX + 4 < rect.Right || position != LabelPlacement.Right)
                path.AddArc(crosshair.Right - padding, crosshair.Bottom - padding, padding, padding, 0, 100);

            path.CloseFigure();

            gr.FillPath(FillBrush, path);
            path.Dispose();

            // Text is laid out inside the callout less 4 px of padding on each side, and indented
            // a further 10 px.
            crosshair.X += padding;
            crosshair.Y += padding;
            crosshair.Width -= padding * 2;
            crosshair.Height -= padding * 2;

            crosshair.X += 10;
            gr.DrawString(date, TextBold12, TextBrushAdditional, crosshair, _sfAbsoluteValue); // Date
            // The label row starts 15 px below the date.
            crosshair.Y += 15;

            gr.DrawString(valueMaximalLable, TextRegular12, TextBrush, crosshair, _sfAbsoluteValue); // First row label

            // Values are drawn maxWidth + 5 px to the right of their labels so that they line up
            // in one column. The value's brush follows its sign, with zero counted as positive.
            crosshair.X += (int)maxWidth + 5;
            gr.DrawString(valueAbsolute, TextRegular12, income >= 0 ? TextBrushPositive : TextBrushNegative, crosshair, _sfAbsoluteValue); // First value
            crosshair.X -= (int)maxWidth + 5;
            // The volume row uses the middle-aligned format, so it is centered vertically in the
            // remaining rectangle rather than following the label row.
            if (volume > 0 && additionalInfoLines.Length == 0)
            {
                gr.DrawString(Localizer.GetString("panel.PerformanceInfoCtrl.chartPnL.Volume"), TextRegular12, TextBrush, crosshair, _sfCenterValue);
            }

            crosshair.X += (int)maxWidth + 5;
            if (volume > 0 && additionalInfoLines.Length == 0)
            {
                gr.DrawString(valueRelative, TextRegular12, TextBrushAdditional, crosshair, _sfCenterValue);
            }

            crosshair.X -= (int)maxWidth + 5;

            crosshair.Y += 5;
            if (additionalInfoLines.Length > 0)
            {
                // When extra lines exist, a dashed separator in the value's sign color is drawn
                // one text height below the current row top.
                LinePen.Color = income >= 0 ? TextBrushPositive.Color : TextBrushNegative.Color;
                gr.DrawLine(LinePen, crosshair.Left - 10, crosshair.Top + TextRegular12.Height, crosshair.Right - 10, crosshair.Top + TextRegular12.Height);
            }
            crosshair.Y += 5;
            // At most five extra lines are drawn, each 10 px lower than the last. When there are
            // more than five, a "..." row follows them.
            for (int k = 0; k < additionalInfoLines.Length; ++k)
            {
                if (k >= 5) // limit 5 rows
                {
                    break;
                }

                crosshair.Y += 10;
                gr.DrawString(additionalInfoLines[k], TextRegular12, TextBrush, crosshair);
            }

            if (additionalInfoLines.Length > 5)
            {
                crosshair.Y += 10;
                gr.DrawString("...", TextRegular12, TextBrush, crosshair);
            }


            gr.SmoothingMode = oldSmoothingMode;
            gr.ResetClip();
        }

        public override void ThemeChanged()
        {
            // The fonts set here from the theme are the ones Draw measures and draws with. Each
            // brush is recolored only if it exists.
            base.ThemeChanged();
            TextRegular12 = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_regular;
            TextBold12 = ThemeProvider.ThemeManager().ApplicationColors.Font_12px_bold;


            if (FillBrush != null)
            {
                FillBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_AdvancedCroshHairBackColor;
            }

            if (TextBrush != null)
            {
                TextBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_AdvancedCroshHairLabelsColor;
            }

            if (TextBrushPositive != null)
            {
                TextBrushPositive.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_AdvancedCroshHairDataPositiveColor;
            }

            if (TextBrushNegative != null)
            {
                TextBrushNegative.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_AdvancedCroshHairDataNegativeColor;
            }

            if (TextBrushAdditional != null)
            {
                TextBrushAdditional.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_AdvancedCroshHairAdditionalDataColor;
            }

            if (ChartPointBrush != null)
            {
                ChartPointBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_ChartPointColor;
            }

            if (ChartHaloPenBrush != null)
            {
                ChartHaloPenBrush.Color = ThemeProvider.ThemeManager().ApplicationColors.AccountPerformance_ChartHaloPenColor;
            }
        }

        /// <summary>
        /// The middle button cycles Extended to Off to Simple and back to Extended, and reports the
        /// click as handled; other buttons return false.
        /// </summary>
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                if (_mode == CrossHairMode.Extended)
                {
                    _mode = CrossHairMode.Off;
                }
                else if (_mode == CrossHairMode.Simple)
                {
                    _mode = CrossHairMode.Extended;
                }
                else
                {
                    _mode = CrossHairMode.Simple;
                }
                return true;
            }
            return false;
        }
    }
}
