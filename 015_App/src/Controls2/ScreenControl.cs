using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// A control of the dialogs that draws itself (separators and similar): user-painted, double-buffered and
    /// redrawn whole on resize.
    /// </summary>
    public class ScreenControl : Control
    {
        public ScreenControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
