using System;

namespace Win32
{
    /// <summary>
    /// GDI calls under the chart's name for them (Assets.NativeGdi).
    /// </summary>
    public static class Gdi32
    {
        public static IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject)
        {
            return Assets.NativeGdi.SelectObject(hdc, gdiObject);
        }
    }
}
