using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>A two-pixel separator: its upper line in the border colour, its lower line in the bottom colour.</summary>
    public class ConfirmationAreaSeparator : Control
    {
        private Color borderColor = SystemColors.ControlDark;
        private Color borderBottomColor = SystemColors.ControlLightLight;

        public ConfirmationAreaSeparator()
        {
            Height = 2;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public void SetBorder(Color color)
        {
            borderColor = color;
            Invalidate();
        }

        public Color BorderBottomColor
        {
            get { return borderBottomColor; }
            set { borderBottomColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var top = new Pen(borderColor))
            using (var bottom = new Pen(borderBottomColor))
            {
                e.Graphics.DrawLine(top, 0, 0, Width, 0);
                e.Graphics.DrawLine(bottom, 0, 1, Width, 1);
            }
        }
    }
}
