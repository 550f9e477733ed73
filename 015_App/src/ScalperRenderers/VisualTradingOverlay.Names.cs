using System.Drawing;

namespace ScalperRenderers
{
    /// <summary>
    /// What the mouse-trading column tells the overlay during a drag: where the pointer is (the overlay draws its
    /// "invalid price" note beside it) and whether the price under it is valid.
    /// </summary>
    internal partial class VisualTradingOverlay
    {
        public Point DraggingPosition
        {
            get { return mouseLocation; }
            set { mouseLocation = value; }
        }

        public bool DraggingIsValid
        {
            get { return isPriceValid; }
            set { isPriceValid = value; }
        }

        /// <summary>
        /// True while the overlay lists a group's tools (isActive): the column then neither resizes nor takes
        /// the mouse, as the other rendering's "resize temporarily disabled while the menu is shown".
        /// </summary>
        public bool IsTextBlockResizing => isActive;
    }
}
