namespace App.Rendering
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// The window and cursor calls of the render surfaces: a cursor made from a bitmap with its hot
    /// spot, and whether a control's window is shown.
    /// </summary>
    public static class UnmanagedMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct IconInfo
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")]
        private static extern bool GetIconInfo(IntPtr hIcon, ref IconInfo pIconInfo);

        [DllImport("user32.dll")]
        private static extern IntPtr CreateIconIndirect(ref IconInfo icon);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// A cursor showing the bitmap, pointing at (xHotSpot, yHotSpot). Where the system calls
        /// that set the hot spot are not there, the cursor is made from the bitmap's icon.
        /// </summary>
        public static Cursor CreateCursor(Bitmap bitmap, int xHotSpot, int yHotSpot)
        {
            IntPtr hIcon = bitmap.GetHicon();
            try
            {
                IconInfo info = new IconInfo();
                if (GetIconInfo(hIcon, ref info))
                {
                    info.fIcon = false;
                    info.xHotspot = xHotSpot;
                    info.yHotspot = yHotSpot;
                    IntPtr cursorHandle = CreateIconIndirect(ref info);
                    DeleteObject(info.hbmMask);
                    DeleteObject(info.hbmColor);
                    if (cursorHandle != IntPtr.Zero)
                        return new Cursor(cursorHandle);
                }
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            return new Cursor(hIcon);
        }

        /// <summary>
        /// True when the control's window exists and is shown with all its parents.
        /// </summary>
        public static bool IsWindowVisible(Control owner)
        {
            return owner != null && !owner.IsDisposed && owner.IsHandleCreated && owner.Visible;
        }
    }
}
