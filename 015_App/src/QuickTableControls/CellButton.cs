using System.Drawing;

namespace QuickTableControls
{
    /// <summary>
    /// A cell's button pictures (the positions table's remove buttons): the table's image-cell painter draws
    /// Image, and HoverImage while the mouse is over the cell, in place of the cell style's pictures.
    /// </summary>
    public class CellButton
    {
        /// <summary>The button's picture.</summary>
        public Image Image { get; set; }

        /// <summary>The button's picture while the mouse is over the cell (null: Image).</summary>
        public Image HoverImage { get; set; }

        /// <summary>The button's offset in its cell (held).</summary>
        public int Offset { get; set; }
    }
}
