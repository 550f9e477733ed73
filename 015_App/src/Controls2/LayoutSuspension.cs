using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The layout hold a side panel keeps around its hide animation (the animation resizes the window step by step):
    /// its layout is held before (Suspend) and done once after (Resume).
    /// </summary>
    public static class LayoutSuspension
    {
        public static void Suspend(Control control)
        {
            control?.SuspendLayout();
        }

        public static void Resume(Control control)
        {
            control?.ResumeLayout(true);
        }
    }
}
