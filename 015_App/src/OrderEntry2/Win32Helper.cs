using System;
using System.Runtime.InteropServices;

namespace OrderEntry2
{
    /// <summary>
    /// The window messages, non-client hit-test codes and desktop-composition (DWM) calls the
    /// sticky borderless form uses to move, resize and shadow itself. The DWM calls run only on
    /// Windows Vista and later (IsRunningOnVista), as the form checks before calling them.
    /// </summary>
    public static class Win32Helper
    {
        public enum WM
        {
            MOUSEMOVE = 0x0200,
            LBUTTONDOWN = 0x0201,
            LBUTTONUP = 0x0202,
            NCPAINT = 0x0085,
            NCLBUTTONDOWN = 0x00A1
        }

        public enum HitTestArea
        {
            HTCAPTION = 2,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17
        }

        public enum DWMWINDOWATTRIBUTE
        {
            DWMWA_NCRENDERING_POLICY = 2
        }

        public enum DWM_NCRENDERING_POLICY
        {
            DWMNCRP_USEWINDOWSTYLE = 0,
            DWMNCRP_DISABLED = 1,
            DWMNCRP_ENABLED = 2
        }

        /// <summary>
        /// MARGINS of DwmExtendFrameIntoClientArea.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DwmMargins
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        private const int GCL_STYLE = -26;
        private const int CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Windows Vista or later, where desktop composition exists.
        /// </summary>
        public static bool IsRunningOnVista
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
            }
        }

        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref DwmMargins pMarInset);

        [DllImport("user32.dll", EntryPoint = "GetClassLong")]
        private static extern int GetClassLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetClassLong")]
        private static extern int SetClassLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Gives the window's class the system drop shadow (CS_DROPSHADOW).
        /// </summary>
        public static void EnableDropShadow(IntPtr hWnd)
        {
            SetClassLong(hWnd, GCL_STYLE, GetClassLong(hWnd, GCL_STYLE) | CS_DROPSHADOW);
        }

        public static int LOWORD(int value)
        {
            return value & 0xFFFF;
        }

        public static int HIWORD(int value)
        {
            return (value >> 16) & 0xFFFF;
        }
    }
}
