using System.Drawing;
using System.Windows.Forms;

namespace InfoLabels
{
    /// <summary>
    /// A caption and its value on one line: the caption on the left, the value on the right, each in
    /// its own colour and font. With auto-fit on, the label's width follows its texts.
    /// </summary>
    public class ValueLabel : Control
    {
        private const int Gap = 4;

        private string caption = string.Empty;
        private string value = string.Empty;
        private Color captionColor = SystemColors.ControlText;
        private Color valueColor = SystemColors.ControlText;
        private Font captionFont;
        private Font valueFont;
        private bool autoFit;
        private ToolTip captionToolTip;

        public ValueLabel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public void SetCaption(string text)
        {
            caption = text ?? string.Empty;
            Changed();
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string text)
        {
            value = text ?? string.Empty;
            Changed();
        }

        public void SetCaptionColor(Color color)
        {
            captionColor = color;
            Invalidate();
        }

        public void SetValueColor(Color color)
        {
            valueColor = color;
            Invalidate();
        }

        /// <summary>The caption's font (null: the control's font).</summary>
        public void SetCaptionFont(Font font)
        {
            captionFont = font;
            Changed();
        }

        public Font GetValueFont()
        {
            return valueFont ?? Font;
        }

        /// <summary>The value's font (null: the control's font).</summary>
        public void SetValueFont(Font font)
        {
            valueFont = font;
            Changed();
        }

        /// <summary>The text shown when the mouse rests on the label (e.g. the caption in full).</summary>
        public void SetCaptionToolTip(string text)
        {
            if (captionToolTip == null)
                captionToolTip = new ToolTip();
            captionToolTip.SetToolTip(this, text ?? string.Empty);
        }

        /// <summary>With auto-fit on, the width is set to fit the caption and the value.</summary>
        public void SetAutoFit(bool fit)
        {
            autoFit = fit;
            Changed();
        }

        private void Changed()
        {
            if (autoFit)
            {
                int width = TextRenderer.MeasureText(caption, captionFont ?? Font).Width + Gap
                    + TextRenderer.MeasureText(value, valueFont ?? Font).Width;
                if (Width != width)
                    Width = width;
            }
            Invalidate();
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            Changed();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = ClientRectangle;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            TextRenderer.DrawText(e.Graphics, caption, captionFont ?? Font, area, captionColor, flags | TextFormatFlags.Left);
            TextRenderer.DrawText(e.Graphics, value, valueFont ?? Font, area, valueColor, flags | TextFormatFlags.Right);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && captionToolTip != null)
            {
                captionToolTip.Dispose();
                captionToolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}
