using System.Drawing;
using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A plain panel of the themed forms; the forms set its colours from the theme themselves. Four colour
    /// layers can be set on it (empty: not drawn) - a card highlights itself by setting them and clears them
    /// with Color.Empty: the background fills the whole panel, the fill the area inside its padding, the
    /// border is a one-pixel frame at its edge and the shadow a one-pixel line along its bottom and right.
    /// </summary>
    public class ThemedPanel : Panel
    {
        public ThemedPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
            Background = new ColorLayer(this);
            Fill = new ColorLayer(this);
            Border = new ColorLayer(this);
            Shadow = new ColorLayer(this);
        }

        public ColorLayer Background { get; private set; }

        public ColorLayer Fill { get; private set; }

        public ColorLayer Border { get; private set; }

        public ColorLayer Shadow { get; private set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle bounds = ClientRectangle;
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            if (!Background.Color.IsEmpty)
            {
                using (SolidBrush brush = new SolidBrush(Background.Color))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }
            if (!Fill.Color.IsEmpty)
            {
                Rectangle inner = new Rectangle(bounds.Left + Padding.Left, bounds.Top + Padding.Top,
                    bounds.Width - Padding.Horizontal, bounds.Height - Padding.Vertical);
                if (inner.Width > 0 && inner.Height > 0)
                {
                    using (SolidBrush brush = new SolidBrush(Fill.Color))
                    {
                        e.Graphics.FillRectangle(brush, inner);
                    }
                }
            }
            if (!Shadow.Color.IsEmpty)
            {
                using (Pen pen = new Pen(Shadow.Color))
                {
                    e.Graphics.DrawLine(pen, bounds.Left + 1, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
                    e.Graphics.DrawLine(pen, bounds.Right - 1, bounds.Top + 1, bounds.Right - 1, bounds.Bottom - 1);
                }
            }
            if (!Border.Color.IsEmpty)
            {
                using (Pen pen = new Pen(Border.Color))
                {
                    e.Graphics.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                }
            }
        }

        /// <summary>One colour layer of the panel; setting it repaints the panel.</summary>
        public class ColorLayer
        {
            private readonly Control owner;

            public ColorLayer(Control owner)
            {
                this.owner = owner;
            }

            public Color Color { get; private set; }

            public void Set(Color color)
            {
                if (Color == color)
                {
                    return;
                }
                Color = color;
                owner.Invalidate();
            }
        }
    }
}
