using System.Windows.Forms;

namespace Screens
{
    /// <summary>
    /// The first control of a settings list (the panel settings screen puts the focus there after it builds
    /// a category's editors); null while the list is empty.
    /// </summary>
    internal static class ScrollablePanelExtensions
    {
        public static Control GetFirstControl(this AdvancedControls.AdvancedScrollablePanel panel)
        {
            Control.ControlCollection controls = panel.GetControls();
            return controls.Count > 0 ? controls[0] : null;
        }
    }
}
