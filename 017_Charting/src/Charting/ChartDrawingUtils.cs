/*
 * Static helpers for chart painting and quantity math. DrawPriceLabel paints a label box on a
 * window's price scale at a price's pixel row. When that row falls outside the scale, the box
 * becomes arrow-tipped and is pinned at the bottom or just below the caption band.
 * AdjustToolPoints shifts a drawing tool's points by a fixed vertical offset or by one bar width
 * sideways and writes the results back into the tool. The remaining helpers stand alone: rectangle
 * normalizing, scaling a colour's alpha by a value's place in a range, lot conversion, and reading
 * quantity precision and increment.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Presentation;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using __n3008c09e64ffbb286ccb09ac;
using __nace610bb5dc23c8bbc321a66;
using qt = ChartTools.DrawingTool;
using LotLimits = Trading.Orders.LotLimits;
using MarketContext = TradeHistory.TradeApplication;

namespace Charting
{
    /// <summary>
    /// Utilities for visual
    /// </summary>
    public static class ChartDrawingUtils
    {
        #region constants 
        /// <summary>
        /// Default panel height
        /// </summary>
        public const int DefaultPanelHeight = 51;
        #endregion


        #region static methods
        /// <summary>
        /// Draws text value "attached" to the axe elemenet (for example, last price of the axe)
        /// </summary>
        /// <param name="gr"></param>
        /// <param name="window"></param>
        /// <param name="yScaleValue"></param>
        /// <param name="br"></param>
        /// <param name="sf"></param>
        /// <param name="text"></param>
        public static void DrawPriceLabel(Graphics gr, ChartWindow window, double yScaleValue, SolidBrush br, string text, Font f = null, Pen borderPen = null, StringFormat sf = null, int yLocation = -1)
        {
            // Falls back to LeftPriceScale when the window has no PriceScale; a missing font then
            // comes from that scale's settings.
            PriceScaleRenderer2 wd = window.PriceScale;

            if (wd == null)
                wd = window.LeftPriceScale;

            if (f == null)
                f = wd.Settings.Font;

            // The top limit sits below the caption band, so a label at or above that line is
            // pinned under the band instead.
            int headerPanelHeight = wd.CaptionBand.Height;

            int lineHeight = f.Height;

            // Label height is the font height raised to at least 16 and rounded up to even, so it
            // splits evenly around the row. A 13-pixel font gives 16 with half 8, and a 17-pixel
            // font gives 18 with half 9.
            if (lineHeight < 16)
                lineHeight = 16;

            if (lineHeight % 2 != 0)
                lineHeight++;

            int HLineHeight = lineHeight / 2;

            // An explicit yLocation overrides the price, and -1 means convert yScaleValue to a
            // row. A row of 100 with height 16 gives a box from 92 to 108.
            int LocationY = yLocation != -1 ? yLocation : (int)window.Converter.PriceToValue(yScaleValue);

            Rectangle wr = wd.Rectangle;

            // The box starts one pixel right of the scale's left edge and is one pixel narrower,
            // so its right edge still meets the scale's right edge.
            int begX = wr.Left + 1;
            int wW = wr.Width - 1;

            Rectangle rect = new Rectangle(begX, LocationY - HLineHeight, wW, lineHeight);

            GraphicsPath gp = new GraphicsPath();

            //its normal behavior
            if (LocationY < wr.Bottom && LocationY > wr.Top + headerPanelHeight)
                gp.AddRectangle(rect);

            //there is top or bottom clipping processing
            else if (LocationY >= wr.Bottom)
            {
                // For a row below the scale, the box is pinned 5 pixels above the bottom with a
                // 10-pixel-wide notch pointing down. The notch tip lands exactly on wr.Bottom.
                int down = 5;
                int step = 5;

                rect = new Rectangle(begX, wr.Bottom - lineHeight - down, wW, lineHeight);

                gp.AddPolygon(new Point[]
                {
                    new Point(rect.X, rect.Y),
                    new Point(rect.Right, rect.Y),
                    new Point(rect.Right, rect.Bottom),
                    new Point(rect.X + rect.Width / 2 + step, rect.Bottom),
                    new Point(rect.X + rect.Width / 2, rect.Bottom + down),
                    new Point(rect.X + rect.Width / 2 - step, rect.Bottom),
                    new Point(rect.X, rect.Bottom)
                });
            }

            else if (LocationY <= wr.Top + headerPanelHeight)
            {
                // Mirror case above the scale: the box sits 5 pixels below the caption band, and
                // its tip lands exactly on wr.Top + headerPanelHeight.
                int up = 5;
                int step = 5;

                rect = new Rectangle(begX, wr.Top + up + headerPanelHeight, wW, lineHeight);

                gp.AddPolygon(new Point[]
                {
                    new Point(rect.X, rect.Y),
                    new Point(rect.X + rect.Width / 2 - step, rect.Top),
                    new Point(rect.X + rect.Width / 2, rect.Top - up),
                    new Point(rect.X + rect.Width / 2 + step, rect.Top),
                    new Point(rect.Right, rect.Top),
                    new Point(rect.Right, rect.Bottom),
                    new Point(rect.X, rect.Bottom)
                });
            }

            // Every LocationY falls into one of the three branches, so one figure is always
            // added before it is filled or outlined.
            gp.CloseFigure();

            if (br != null)
                gr.FillPath(br, gp);

            if (borderPen != null)
                gr.DrawPath(borderPen, gp);

            // The path is released right after drawing; the text goes into rect, which the
            // clipping branches have already moved to the pinned position.
            gp.Dispose();

            if (br != null && !String.IsNullOrEmpty(text))
            {
                // The text colour is derived from the fill colour with Utils.ToGrayscale, so text
                // is drawn only when a fill brush is given.
                Brush textBrush = new SolidBrush(Utils.ToGrayscale(br.Color, true));

                if (sf == null)
                    sf = Rendering.StringFormats.Centered;

                // Rectangle is a struct, so moving rect up one pixel for a non-default language
                // affects only the text, not the shape already drawn.
                if (!Localization.Localizer.IsDefaultLanguage())
                    rect.Y -= 1;

                gr.DrawString(
                    text,
                    f,
                    textBrush,
                    rect, sf);

                textBrush.Dispose();
            }


        }

        /// <summary>
        /// Normalized rect
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static Rectangle NormalizeRect(Rectangle rect)
        {
            // Accepts rectangles with negative width or height: X=10, Width=-4 gives X=6, Width=4.
            return new Rectangle(
                Math.Min(rect.Left, rect.Right),
                Math.Min(rect.Top, rect.Bottom),
                Math.Abs(rect.Left - rect.Right),
                Math.Abs(rect.Top - rect.Bottom));
        }

        /// <summary>
        /// Shifts the points of the tool relative to the window
        /// </summary>
        /// <param name="out_DataCacheTool"></param>
        /// <param name="ww"></param>
        public static void AdjustToolPoints(qt out_DataCacheTool, ChartWindow ww)
        {
            // The listed shape types get a vertical shift of offset, and the two time-based types
            // get a sideways shift instead. Any other type gets neither, but its points still pass
            // through the vertical conversion below.
            int offset = 10;
            int correctionForY = 0;
            bool? moveLeft = null;

            switch (out_DataCacheTool.ToolType)
            {
                case DataCacheToolToolType.Rectangle:
                case DataCacheToolToolType.Triangle:
                case DataCacheToolToolType.Symbol:
                case DataCacheToolToolType.Polygon:
                case DataCacheToolToolType.Circle:
                case DataCacheToolToolType.Ellipse:
                case DataCacheToolToolType.Arrow:
                case DataCacheToolToolType.HorizontalLine:
                case DataCacheToolToolType.Line:
                case DataCacheToolToolType.AndrewsPitchFork:
                case DataCacheToolToolType.PriceChannel:
                case DataCacheToolToolType.FibonacciRetracement:
                case DataCacheToolToolType.FibonacciExpansion:
                case DataCacheToolToolType.FibonacciArc:
                case DataCacheToolToolType.FibonacciSpiral:
                case DataCacheToolToolType.FibonacciEllipse:
                case DataCacheToolToolType.FibonacciFans:
                case DataCacheToolToolType.FibonacciPhiChannel:
                case DataCacheToolToolType.FibonacciTimeGoal:
                case DataCacheToolToolType.GannLine:
                case DataCacheToolToolType.GannFan:
                case DataCacheToolToolType.GannGrid:
                case DataCacheToolToolType.InfoLine:
                case DataCacheToolToolType.Text:
                case DataCacheToolToolType.RegressionChanel:
                case DataCacheToolToolType.ABCPatern:
                case DataCacheToolToolType.PPZ:
                case DataCacheToolToolType.TopBottomPattern:
                case DataCacheToolToolType.ButterflyGartley:
                case DataCacheToolToolType.PriceLabel:
                case DataCacheToolToolType.ElliottImpulse:
                case DataCacheToolToolType.ElliottCorrection:
                case DataCacheToolToolType.ElliottTriangle:
                case DataCacheToolToolType.ElliottTripleCombo:
                case DataCacheToolToolType.ElliottDoubleCombo:
                    correctionForY = offset;
                    break;
                case DataCacheToolToolType.VerticalLine:
                case DataCacheToolToolType.FibonacciTimeZone:
                    // Points[i][0] holds a time and is converted to a bar index here; only the
                    // first point decides the direction for all points.
                    int x = (int)Math.Round(ww.Converter.TimeToBar((decimal)out_DataCacheTool.Points[0][0]));

                    // The bar of the first point picks the direction: right while it is left of
                    // the window's last bar, otherwise left if it is past bar 0. If neither holds,
                    // no horizontal move is made.
                    if (x + 1 < ww.LastBar)
                        moveLeft = true;
                    else if (x > 0)
                        moveLeft = false;
                    break;
            }

            for (int i = 0; i < out_DataCacheTool.Points.Length; i++)
            {
                if (moveLeft != null)
                {
                    // Each point moves by one BarWidth in pixels and is converted back to time, so
                    // all points keep their spacing.
                    double x_curd = ww.Converter.TimeToPixel((decimal)out_DataCacheTool.Points[i][0], null);
                    x_curd += (moveLeft.Value) ? ww.BarWidth : -ww.BarWidth;

                    out_DataCacheTool.Points[i][0] = (double)ww.Converter.PixelToTime(x_curd);
                }

                // The price is converted with PriceToValue, which DrawPriceLabel also uses for the
                // pixel row, then offset by correctionForY and converted back with PriceToPixel.
                // With zero correction, the value is still rewritten through the converter.
                double y_crd = ww.Converter.PriceToValue(out_DataCacheTool.Points[i][1]);
                double y_calc = ww.Converter.PriceToPixel(y_crd + correctionForY);

                out_DataCacheTool.Points[i][1] = y_calc;
            }
        }

        /// <summary>
        /// Gets the color for the overlapping histogram boxes and the relative cost of the 'min' and 'max' boxes
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="value"></param>
        /// <param name="srcColor"></param>
        /// <param name="minAlpha"></param>
        /// <returns></returns>
        public static Color ColorWithScaledAlpha(double min, double max, double value, Color srcColor, int minAlpha)
        {
            // ostn is the range width; a zero-width range counts as full strength and avoids
            // dividing by zero.
            double ostn = max - min;

            double my = ostn == 0 ? 1.0 : (value - min) / ostn;

            // With min 0, max 10, value 5 and source alpha 200, the alpha is 100. A value of 0
            // gives 0, which is raised to minAlpha. A value of 20 gives 400, which is capped at
            // 255.
            int alpha = (int)(srcColor.A * my);

            if (alpha > 255)
                alpha = 255;

            else if (alpha < minAlpha)
                alpha = minAlpha;

            return Color.FromArgb(alpha, srcColor.R, srcColor.G, srcColor.B);
        }

        /// <summary>
        /// Converts a value between absolute quantity and lots
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="value"></param>
        /// <param name="fromAbsoluteToLots"></param>
        /// <returns></returns>
        public static double ConvertLotsValue(IInstrument inst, double value, bool fromAbsoluteToLots)
        {
            // Without an instrument the value passes through unchanged. With LotSize 100, 500
            // absolute is 5 lots and 5 lots is 500 absolute.
            if (inst == null)
                return value;

            if (!fromAbsoluteToLots)
                return value * inst.LotSize;

            return value / inst.LotSize;
        }

        /// <summary>
        /// Gets the quantity precision and increment of the instrument
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="prec"></param>
        /// <param name="inc"></param>
        /// <param name="productType"></param>
        public static void GetPrecisionAndIncrement(IInstrument inst, out int prec, out double inc, ProductType productType)
        {
            if (inst == null)
            {
                // The fallback without an instrument is two decimals with a step of 0.01.
                prec = 2;
                inc = 0.01;
                return;
            }

            prec = LotLimits.GetRoundedLotAmount(inst, true, productType);

            // Whether the session's AlertSettings holds settings for this instrument decides which
            // increment formula applies.
            var lotSettings = MarketContext.Instance.Session.AlertSettings.GetInstrumentSettings(inst);

            // Without instrument settings, the increment is the lot step times the instrument
            // type's QtyInc, or times 1 when type settings are missing. With them, it is
            // UserQuantityCoef times LotStep, computed in decimal. A lot step of 0.5 with QtyInc 2
            // gives 1.0.
            inc = lotSettings == null
                ? LotLimits.GetLotStepDouble(inst, productType) * (double)(inst.getInstrumentTypeSettings() != null ? inst.getInstrumentTypeSettings().QtyInc : decimal.One)
                : (double)((decimal)lotSettings.UserQuantityCoef * inst.LotStep);
        }
        #endregion
    }
}
