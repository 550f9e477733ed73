using System;
using System.Drawing;

namespace QuickTableControls
{
    /// <summary>
    /// A clickable icon drawn at the right end of a column's cells (QuickTableColumn.AdditionalAction),
    /// such as the remove button of a list row: shown on the hovered row, or on every row when
    /// IsAlwaysVisible; a click on it raises Clicked with the row and the icon's rectangle.
    /// </summary>
    public class RowActionButton
    {
        private readonly string imageName;
        private readonly string hoverImageName;

        public event Action<TableRow, Rectangle> Clicked;

        public bool IsAlwaysVisible { get; set; }

        /// <summary>The icon's background while the mouse is over it.</summary>
        public Color HoverBackColor { get; set; }

        public RowActionButton(string imageName, string hoverImageName)
        {
            this.imageName = imageName;
            this.hoverImageName = hoverImageName;
        }

        /// <summary>The icon's place in a cell: a square as high as the cell, at its right end.</summary>
        public Rectangle GetBounds(Rectangle cellBounds)
        {
            return new Rectangle(cellBounds.Right - cellBounds.Height, cellBounds.Top, cellBounds.Height, cellBounds.Height);
        }

        public void Paint(Graphics g, Rectangle cellBounds, bool rowHovered, bool iconHovered)
        {
            if (!IsAlwaysVisible && !rowHovered)
                return;

            Rectangle bounds = GetBounds(cellBounds);
            if (iconHovered && !HoverBackColor.IsEmpty)
            {
                using (var brush = new SolidBrush(HoverBackColor))
                    g.FillRectangle(brush, bounds);
            }
            Bitmap image = AppContext2.Instance.ThemeColors.GetBitmap(iconHovered ? hoverImageName : imageName, false);
            if (image != null)
                g.DrawImage(image, bounds.X + (bounds.Width - image.Width) / 2, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
        }

        /// <summary>Raises Clicked when the point lies on the icon of the row's cell; true when it did.</summary>
        public bool HandleClick(TableRow row, Rectangle cellBounds, Point location)
        {
            Rectangle bounds = GetBounds(cellBounds);
            if (!bounds.Contains(location))
                return false;
            Clicked?.Invoke(row, bounds);
            return true;
        }
    }
}
