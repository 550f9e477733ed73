using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A group of settings under a caption: the panel's Text is drawn across its top and the controls of the group
    /// sit below it.
    /// </summary>
    public class GenericGroupPanel : Panel
    {
        private const int CaptionHeight = 22;

        public GenericGroupPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
            Padding = new Padding(0, CaptionHeight, 0, 0);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (string.IsNullOrEmpty(Text))
                return;
            Rectangle caption = new Rectangle(4, 0, Width - 8, CaptionHeight);
            TextRenderer.DrawText(e.Graphics, Text, Font, caption, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
