using System.Drawing;
using System.Windows.Forms;

namespace InfoLabels
{
    /// <summary>
    /// A caption and its value on one line: the caption on the left, the value on the right.
    /// </summary>
    public class ValueLabel : Control
    {
        private string caption = string.Empty;
        private string value = string.Empty;
        private Color captionColor = SystemColors.ControlText;
        private Color valueColor = SystemColors.ControlText;

        public ValueLabel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public void SetCaption(string text)
        {
            caption = text ?? string.Empty;
            Invalidate();
        }

        public string GetValue()
        {
            return value;
        }

        public void SetValue(string text)
        {
            value = text ?? string.Empty;
            Invalidate();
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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = ClientRectangle;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            TextRenderer.DrawText(e.Graphics, caption, Font, area, captionColor, flags | TextFormatFlags.Left);
            TextRenderer.DrawText(e.Graphics, value, Font, area, valueColor, flags | TextFormatFlags.Right);
        }
    }
}
