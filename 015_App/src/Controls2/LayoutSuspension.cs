using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The layout hold a side panel keeps around its hide animation (the animation resizes the window step by step):
    /// its layout is held before (__n95039d4c63b3fcb765dfb7c5) and done once after (__n0aeeb2f7e87684d59d9e3d7b).
    /// Declared once, spelled as called.
    /// </summary>
    public static class LayoutSuspension
    {
        public static void __n95039d4c63b3fcb765dfb7c5(Control control)
        {
            control?.SuspendLayout();
        }

        public static void __n0aeeb2f7e87684d59d9e3d7b(Control control)
        {
            control?.ResumeLayout(true);
        }
    }
}
