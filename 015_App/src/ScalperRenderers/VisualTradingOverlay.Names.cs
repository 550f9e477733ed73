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
    }
}
