using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Screens
{
    public partial class Tooltiper
    {
        /// <summary>
        /// Shows the popup window in the given way (4: shown without taking the focus from the main
        /// window). Windows does it for the window handle; elsewhere the form is made visible, which
        /// the popup's WndProc and TopMost keep from taking the focus.
        /// </summary>
        private static bool ShowWindow(IntPtr handle, int showCommand)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return ShowWindowNative(handle, showCommand);
            }
            Control control = Control.FromHandle(handle);
            if (control == null)
            {
                return false;
            }
            control.Visible = showCommand != 0;
            return true;
        }

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindowNative(IntPtr handle, int showCommand);
    }
}
