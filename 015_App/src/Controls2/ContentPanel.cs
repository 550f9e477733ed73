using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A panel that holds the content part of a control; drawn double-buffered.
    /// </summary>
    public class ContentPanel : Panel
    {
        private Color customBorderColor = Color.Empty;

        public ContentPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The colour of a one-pixel border drawn round the panel; Color.Empty draws none.
        /// </summary>
        public Color CustomBorderColor
        {
            get { return customBorderColor; }
            set
            {
                customBorderColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!customBorderColor.IsEmpty)
            {
                using (Pen pen = new Pen(customBorderColor))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
        }
    }
}
