using System.Drawing;
using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// A panel with a separator line along its top edge (a two-pixel line: the top colour over the
    /// bottom colour), which the report selector shows between its parameters and its buttons.
    /// </summary>
    public class AdvancedMainBorderedPanel : Panel
    {
        public class SeparatorLine
        {
            private readonly Control owner;
            private Color topColor = SystemColors.ControlDark;
            private Color bottomColor = SystemColors.ControlLightLight;
            private bool isVisible = true;

            public SeparatorLine(Control owner)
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

            public bool IsVisible
            {
                get { return isVisible; }
                set { isVisible = value; owner.Invalidate(); }
            }
        }

        public AdvancedMainBorderedPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            Separator = new SeparatorLine(this);
        }

        public SeparatorLine Separator { get; private set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!Separator.IsVisible || Width <= 0)
                return;
            using (Pen top = new Pen(Separator.TopColor))
            using (Pen bottom = new Pen(Separator.BottomColor))
            {
                e.Graphics.DrawLine(top, 0, 0, Width - 1, 0);
                e.Graphics.DrawLine(bottom, 0, 1, Width - 1, 1);
            }
        }
    }
}
