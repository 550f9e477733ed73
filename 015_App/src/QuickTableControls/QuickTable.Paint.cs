using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>
    /// The table's own drawing of a colour cell, a button cell and the search matches of a cell,
    /// and the lookup editor test and the group link of a grouped table.
    /// </summary>
    public partial class QuickTable
    {
        /// <summary>Raised when the link of a group row is clicked, with the group's product id.</summary>
        public event EventHandler<GroupLinkEventArgs> GroupLinkClicked;

        protected virtual void OnGroupLinkClicked(string productId)
        {
            EventHandler<GroupLinkEventArgs> handler = GroupLinkClicked;
            if (handler != null)
                handler(this, new GroupLinkEventArgs(productId));
        }

        /// <summary>A symbol or account lookup (AccountLookup.AdvancedLookup of any item type).</summary>
        internal static bool IsLookupEditor(Control control)
        {
            if (control == null)
                return false;
            for (Type t = control.GetType(); t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("AdvancedLookup", StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        /// <summary>A colour cell: the colour in a rounded box, with the button text on it.</summary>
        private static void DrawColorButton(Graphics gr, Rectangle rect, Color color, string text, Font font)
        {
            Rectangle box = Rectangle.Inflate(rect, -2, -2);
            if (box.Width <= 0 || box.Height <= 0)
                return;
            SmoothingMode old = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath path = RoundRect(box, Math.Min(box.Height / 2, 7)))
            using (SolidBrush brush = new SolidBrush(color))
            using (Pen pen = new Pen(ControlPaint.Dark(color.A == 0 ? SystemColors.Control : color)))
            {
                gr.FillPath(brush, path);
                gr.DrawPath(pen, path);
            }
            gr.SmoothingMode = old;
            if (!string.IsNullOrEmpty(text) && font != null)
            {
                Color textColor = color.GetBrightness() > 0.5f ? Color.Black : Color.White;
                TextRenderer.DrawText(gr, text, font, box, textColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        /// <summary>A button cell: a rounded box with the cell's text.</summary>
        private void DrawTextButton(Graphics gr, Rectangle rect, int radius, string text, Brush background, Color borderColor, StringFormat format, Font font)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            SmoothingMode old = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath path = RoundRect(rect, Math.Min(radius, rect.Height / 2)))
            {
                if (background != null)
                    gr.FillPath(background, path);
                using (Pen pen = new Pen(borderColor))
                    gr.DrawPath(pen, path);
            }
            gr.SmoothingMode = old;
            if (!string.IsNullOrEmpty(text))
            {
                using (SolidBrush brush = new SolidBrush(ForeColor))
                    gr.DrawString(text, font ?? Font, brush, rect, format ?? StringFormat.GenericDefault);
            }
        }

        private static GraphicsPath RoundRect(Rectangle r, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            int d = Math.Max(1, radius * 2);
            if (radius <= 0 || d > r.Width || d > r.Height)
            {
                path.AddRectangle(r);
                return path;
            }
            path.AddArc(r.Left, r.Top, d, d, 180, 90);
            path.AddArc(r.Right - d, r.Top, d, d, 270, 90);
            path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            path.AddArc(r.Left, r.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Marks each occurrence of search in a cell's text (drawn with format in rect): the
        /// match gets the back brush and its text is drawn over it with the fore brush.
        /// </summary>
        internal static void HighlightMatches(Graphics gr, Brush back, Brush fore, string text, string search,
            Font font, Rectangle rect, StringFormat format, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(search) || font == null || rect.Width <= 0)
                return;
            StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            using (StringFormat sf = format != null ? (StringFormat)format.Clone() : new StringFormat(StringFormat.GenericDefault))
            {
                int start = 0;
                while (start < text.Length)
                {
                    int pos = text.IndexOf(search, start, cmp);
                    if (pos < 0)
                        break;
                    sf.SetMeasurableCharacterRanges(new[] { new CharacterRange(pos, search.Length) });
                    Region[] regions = gr.MeasureCharacterRanges(text, font, rect, sf);
                    foreach (Region region in regions)
                    {
                        RectangleF bounds = region.GetBounds(gr);
                        region.Dispose();
                        if (bounds.Width <= 0)
                            continue;
                        if (back != null)
                            gr.FillRectangle(back, bounds);
                        if (fore != null)
                        {
                            using (StringFormat one = new StringFormat(StringFormatFlags.NoWrap))
                                gr.DrawString(text.Substring(pos, search.Length), font, fore, bounds, one);
                        }
                    }
                    start = pos + search.Length;
                }
            }
        }
    }

    public class GroupLinkEventArgs : EventArgs
    {
        public GroupLinkEventArgs(string productId)
        {
            ProductId = productId;
        }

        public string ProductId { get; private set; }
    }
}
