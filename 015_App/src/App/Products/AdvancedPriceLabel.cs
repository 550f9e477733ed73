using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Products
{
    /// <summary>
    /// A product card's price line: the label's text built from price parts, the main figures (Primary) drawn in
    /// the label's font and the smaller decimals, currency and separators (Secondary) at four fifths of its size,
    /// one after the other and centred vertically. Without parts it is a plain label.
    /// </summary>
    public class AdvancedPriceLabel : AdvancedLabel
    {
        private readonly List<PriceTextPart> parts = new List<PriceTextPart>();

        /// <summary>Drops the parts (and the text).</summary>
        public void Clear()
        {
            parts.Clear();
            Text = string.Empty;
            Invalidate();
        }

        /// <summary>Appends a part to the line.</summary>
        public void AddText(PriceTextPart part)
        {
            if (part == null)
            {
                return;
            }
            parts.Add(part);
            Text += part.Text;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (parts.Count == 0)
            {
                base.OnPaint(e);
                return;
            }
            e.Graphics.Clear(BackColor);
            Color color = CustomForeColor.IsEmpty ? ForeColor : CustomForeColor;
            using (Font secondary = new Font(Font.FontFamily, Font.Size * 0.8f, Font.Style, Font.Unit))
            using (Brush brush = new SolidBrush(color))
            using (StringFormat format = new StringFormat(StringFormat.GenericTypographic) { LineAlignment = StringAlignment.Center })
            {
                float x = Padding.Left;
                foreach (PriceTextPart part in parts)
                {
                    Font font = part.Style == PriceTextStyle.Primary ? Font : secondary;
                    string text = part.Text ?? string.Empty;
                    e.Graphics.DrawString(text, font, brush, new RectangleF(x, 0, Width - x, Height), format);
                    x += e.Graphics.MeasureString(text, font, PointF.Empty, format).Width;
                }
            }
        }
    }
}
