using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// A line of the Trading Central info panel: its title on the left (in the hollow colour, the
    /// accent colour when no hollow colour is set), its value on the right (in the value colour),
    /// a strip in the asset class colour at the left edge and a separator line at the bottom. The
    /// line is as high as its font plus its padding.
    /// </summary>
    public class InfoLabel2 : Control
    {
        private string title = string.Empty;
        private string value = string.Empty;
        private Color accentColor = Color.Empty;
        private Brush separatorBrush;

        public InfoLabel2()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Height = Font.Height + 12;
        }

        public Color AssetClassColor { get; set; } = Color.White;
        public Color HollowForeColor { get; set; } = SystemColors.GrayText;
        public Color ValueForeColor { get; set; } = SystemColors.ControlText;

        /// <summary>Sets the title (the line's caption).</summary>
        public void Update(string text)
        {
            title = text ?? string.Empty;
            Invalidate();
        }

        public void SetValue(string text)
        {
            value = text ?? string.Empty;
            Invalidate();
        }

        public void SetAccentColor(Color color)
        {
            accentColor = color;
            Invalidate();
        }

        public void SetSeparatorBrush(Brush brush)
        {
            separatorBrush = brush;
            Invalidate();
        }

        protected override void OnPaddingChanged(System.EventArgs e)
        {
            base.OnPaddingChanged(e);
            Height = Font.Height + Padding.Vertical;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            using (var strip = new SolidBrush(AssetClassColor))
                e.Graphics.FillRectangle(strip, r.X, r.Y + Padding.Top, 3, r.Height - Padding.Vertical);
            var textRect = new Rectangle(r.X + Padding.Left + 3, r.Y, r.Width - Padding.Horizontal - 3, r.Height);
            Color titleColor = HollowForeColor.IsEmpty ? accentColor : HollowForeColor;
            TextRenderer.DrawText(e.Graphics, title, Font, textRect, titleColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            TextRenderer.DrawText(e.Graphics, value, Font, textRect, ValueForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            if (separatorBrush != null)
                e.Graphics.FillRectangle(separatorBrush, r.X, r.Bottom - 1, r.Width, 1);
        }
    }
}
