using System;
using System.Windows.Forms;

namespace ControlLayout
{
    /// <summary>
    /// Counts the user's idle time for the session timeout: while enabled, every key press, mouse
    /// click or wheel turn in the program restarts the count (SessionInactivityMonitor.LastCheckTime).
    /// </summary>
    internal static class InactivityTimer
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MOUSEWHEEL = 0x020A;

        private static readonly ActivityFilter filter = new ActivityFilter();
        private static bool enabled;

        public static void SetEnabled(bool value)
        {
            if (value == enabled)
            {
                return;
            }
            enabled = value;
            if (enabled)
            {
                Application.AddMessageFilter(filter);
            }
            else
            {
                Application.RemoveMessageFilter(filter);
            }
        }

        private class ActivityFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                switch (m.Msg)
                {
                    case WM_KEYDOWN:
                    case WM_SYSKEYDOWN:
                    case WM_LBUTTONDOWN:
                    case WM_RBUTTONDOWN:
                    case WM_MBUTTONDOWN:
                    case WM_MOUSEWHEEL:
                        SessionInactivityMonitor.LastCheckTime = DateTime.UtcNow;
                        break;
                }
                return false;
            }
        }
    }
}
