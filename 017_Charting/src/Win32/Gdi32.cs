using System;

namespace Win32
{
    /// <summary>
    /// GDI calls under the chart's name for them (Interop.GdiNative).
    /// </summary>
    public static class Gdi32
    {
        public static IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject)
        {
            return Interop.GdiNative.SelectObject(hdc, gdiObject);
        }
    }
}
