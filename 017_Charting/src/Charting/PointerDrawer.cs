using System;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// Small drawing and number helpers of the chart: the price pointers drawn on a window's
    /// price scale, the colour of a cluster cell by its volume, the precision of an instrument's
    /// quantities and the conversion of an amount in lots.
    /// </summary>
    public static class PointerDrawer
    {
        #region drawing

        /// <summary>
        /// Draws a price pointer: a label holding text at the price's height, on the left or the
        /// right edge of the window, with an arrow tip towards the chart.
        /// </summary>
        public static void Draw(Graphics gr, ChartWindow window, double price, string text, Color backColor, Color textColor, Color borderColor, bool isLeftSide, ValueConverter converter)
        {
            if (gr == null || window == null || double.IsNaN(price))
                return;
            double value = converter != null ? converter.ToScale(price) : price;
            float y = (float)window.Converter.PriceToValue(value);
            Rectangle area = window.ClientRectangle;
            if (y < area.Top || y > area.Bottom)
                return;
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f))
            using (SolidBrush back = new SolidBrush(backColor))
            using (SolidBrush fore = new SolidBrush(textColor))
            using (Pen border = new Pen(borderColor))
            {
                SizeF size = gr.MeasureString(text ?? string.Empty, font);
                float h = size.Height + 2;
                float w = size.Width + 4;
                float tip = h / 2;
                float x = isLeftSide ? area.Left : area.Right - w - tip;
                PointF[] shape = isLeftSide
                    ? new[] { new PointF(x, y - h / 2), new PointF(x + w, y - h / 2), new PointF(x + w + tip, y), new PointF(x + w, y + h / 2), new PointF(x, y + h / 2) }
                    : new[] { new PointF(x, y), new PointF(x + tip, y - h / 2), new PointF(x + tip + w, y - h / 2), new PointF(x + tip + w, y + h / 2), new PointF(x + tip, y + h / 2) };
                gr.FillPolygon(back, shape);
                gr.DrawPolygon(border, shape);
                gr.DrawString(text ?? string.Empty, font, fore, isLeftSide ? x + 2 : x + tip + 2, y - size.Height / 2);
            }
        }

        /// <summary>
        /// The same rectangle with a positive width and height.
        /// </summary>
        public static Rectangle Normalize(Rectangle r)
        {
            return Rectangle.FromLTRB(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Max(r.Left, r.Right), Math.Max(r.Top, r.Bottom));
        }

        /// <summary>
        /// A cluster cell's colour: green where buyers dominate, red where sellers do, its
        /// opacity growing with the cell's share of the largest volume from minAlpha to opaque;
        /// an empty cell keeps the back colour.
        /// </summary>
        public static Color GetClusterColorByPower(double maxVolume, double volume, double delta, Color backColor, int minAlpha)
        {
            if (maxVolume <= 0 || volume <= 0)
                return backColor;
            int alpha = minAlpha + (int)((255 - minAlpha) * Math.Min(1.0, volume / maxVolume));
            return Color.FromArgb(alpha, delta >= 0 ? Color.Green : Color.Red);
        }

        #endregion

        #region quantities

        /// <summary>
        /// The decimals and the step of the instrument's quantities (its lot step; 2 and 0.01
        /// without an instrument).
        /// </summary>
        public static void GetVolumePrecision(Account account, IInstrument instrument, out int decimals, out double step, ProductType productType)
        {
            step = instrument != null && instrument.LotStep > 0 ? (double)instrument.LotStep : 0.01;
            decimals = AccountMetrics.Decimals(step);
        }

        /// <summary>The volume precision the bar statistics show amounts with: that of the instrument, else of the series' instrument.</summary>
        public static void GetPrecision(IInstrument seriesInstrument, IInstrument instrument, out int decimals, out double step, ProductType productType) { GetVolumePrecision(null, instrument ?? seriesInstrument, out decimals, out step, productType); }

        /// <summary>
        /// An amount given in lots as a number of units (the amount itself without an instrument
        /// or when it is already in units).
        /// </summary>
        public static double ConvertAmount(IInstrument instrument, double amount, bool inUnits)
        {
            if (instrument == null || inUnits || instrument.LotSize <= 0)
                return amount;
            return amount * instrument.LotSize;
        }

        #endregion
    }
}
