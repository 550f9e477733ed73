using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A panel with a line of its own colour along its top and its bottom edge (the separators of the dialogs):
    /// Borders holds the two colours; an empty colour draws no line.
    /// </summary>
    public class ColoredPanel : Panel
    {
        /// <summary>
        /// The colours of the panel's top and bottom lines.
        /// </summary>
        public class BorderColors
        {
            private readonly Control owner;
            private Color topColor = Color.Empty;
            private Color bottomColor = Color.Empty;

            internal BorderColors(Control owner)
            {
                this.owner = owner;
            }

            public Color TopColor
            {
                get { return topColor; }
                set { topColor = value; owner.Invalidate(); }
            }

            public Color BottomColor
            {
                get { return bottomColor; }
                set { bottomColor = value; owner.Invalidate(); }
            }
        }

        public ColoredPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
            Borders = new BorderColors(this);
        }

        public BorderColors Borders { get; private set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Borders.TopColor != Color.Empty)
            {
                using (Pen pen = new Pen(Borders.TopColor))
                    e.Graphics.DrawLine(pen, 0, 0, Width - 1, 0);
            }
            if (Borders.BottomColor != Color.Empty)
            {
                using (Pen pen = new Pen(Borders.BottomColor))
                    e.Graphics.DrawLine(pen, 0, Height - 1, Width - 1, Height - 1);
            }
        }
    }
}
