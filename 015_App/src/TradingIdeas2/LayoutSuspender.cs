using System.Windows.Forms;

namespace TradingIdeas2
{
    /// <summary>
    /// Holds a control's layout while many of its children are added, moved or removed, and lays it
    /// out and repaints it once when the update ends.
    /// </summary>
    internal static class LayoutSuspender
    {
        public static void BeginUpdateControl(Control control)
        {
            if (control == null || control.IsDisposed)
                return;
            control.SuspendLayout();
        }

        public static void EndUpdateControl(Control control)
        {
            if (control == null || control.IsDisposed)
                return;
            control.ResumeLayout(true);
            control.Invalidate(true);
        }
    }
}
