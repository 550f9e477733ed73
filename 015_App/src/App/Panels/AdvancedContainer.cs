using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// A container panel with a separator line along its right edge, drawn in its right padding (the high / low
    /// list docks its low table's panel left with one pixel of right padding and gives the line the theme's
    /// separator colour).
    /// </summary>
    public class AdvancedContainer : Panel
    {
        private readonly ContainerSeparator separator;

        public AdvancedContainer()
        {
            separator = new ContainerSeparator(this);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>The separator line along the right edge.</summary>
        public ContainerSeparator Separator
        {
            get { return separator; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Padding.Right > 0 && !separator.Color.IsEmpty)
            {
                using (var brush = new SolidBrush(separator.Color))
                {
                    e.Graphics.FillRectangle(brush, ClientSize.Width - Padding.Right, 0, Padding.Right, ClientSize.Height);
                }
            }
        }
    }

    /// <summary>The separator line of an AdvancedContainer: its colour (empty: not drawn).</summary>
    public class ContainerSeparator
    {
        private readonly Control owner;

        public ContainerSeparator(Control owner)
        {
            this.owner = owner;
        }

        public Color Color { get; private set; }

        public void SetBackColor(Color color)
        {
            Color = color;
            owner?.Invalidate();
        }
    }
}
