using System.Windows.Forms;

namespace ControlLayout
{
    /// <summary>
    /// Stand-in for the mobile shell window (the program's host window in its mobile build,
    /// FeatureToggles.IsMobile). This terminal is not that build: no shell is made and Instance stays null.
    /// </summary>
    internal static class MobileShell
    {
        public static Form Instance { get; set; }
    }
}
