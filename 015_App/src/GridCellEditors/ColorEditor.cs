using System;
using System.Drawing;
using System.Windows.Forms;

namespace GridCellEditors
{
    /// <summary>
    /// The in-place editor of a colour cell: a swatch of the colour with its value written beside it
    /// (its HTML name, through DisplayFormat when one is set); a click opens the
    /// colour dialog, whose choice becomes SelectedColor (with its alpha dropped unless ShowAlpha).
    /// </summary>
    public class ColorEditor : Control
    {
        private Color selectedColor = Color.Black;

        public ColorEditor()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
        }

        /// <summary>The colour keeps its alpha (else it is made opaque).</summary>
        public bool ShowAlpha { get; set; }

        public string DisplayFormat { get; set; }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = ShowAlpha ? value : Color.FromArgb(255, value);
                Invalidate();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorDialog dialog = new ColorDialog { Color = selectedColor, FullOpen = true })
            {
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    SelectedColor = dialog.Color;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle swatch = new Rectangle(2, 2, Math.Max(0, Height - 4), Math.Max(0, Height - 4));
            using (Brush brush = new SolidBrush(selectedColor))
                e.Graphics.FillRectangle(brush, swatch);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
            string text = string.IsNullOrEmpty(DisplayFormat) ? ColorTranslator.ToHtml(selectedColor) : string.Format(DisplayFormat, ColorTranslator.ToHtml(selectedColor));
            TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(swatch.Right + 4, 0, Math.Max(0, Width - swatch.Right - 4), Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
