using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The state of the mouse as the pop-up panels ask for it before they hide.
    /// </summary>
    public static class MouseState
    {
        /// <summary>A mouse button is held down (a press that may begin a drag).</summary>
        public static bool IsButtonPressed()
        {
            return Control.MouseButtons != MouseButtons.None;
        }
    }
}
