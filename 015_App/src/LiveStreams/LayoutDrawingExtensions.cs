using System.Windows.Forms;

namespace LiveStreams
{
    /// <summary>
    /// Holds a control's layout while its content is rebuilt (the stream lists' cards, a trading-idea
    /// card collapsing or expanding), and lays it out and repaints it once afterwards.
    /// </summary>
    internal static class LayoutDrawingExtensions
    {
        public static void SuspendLayoutAndDrawing(this Control control)
        {
            if (control == null || control.IsDisposed)
                return;
            control.SuspendLayout();
        }

        public static void ResumeLayoutAndDrawing(this Control control)
        {
            if (control == null || control.IsDisposed)
                return;
            control.ResumeLayout(true);
            control.Invalidate(true);
        }
    }
}
