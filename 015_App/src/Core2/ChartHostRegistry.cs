using System;
using System.Runtime.InteropServices;

namespace Core2
{
    /// <summary>
    /// The program's custom-drawn controls (ChartPanelHost) and the device-context calls their
    /// OnPaint makes to copy a prepared back buffer onto the screen (CreateCompatibleDC, BitBlt,
    /// DeleteDC). The copy is the Win32 GDI's; outside Windows there is no GDI device context, so
    /// there the calls take Assets.NativeGdi's GDI+ copy.
    /// </summary>
    public static class ChartHostRegistry
    {
        /// <summary>The raster operation of a copy (BitBlt's last argument).</summary>
        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020
        }

        /// <summary>
        /// The chart's history requests and answers are written to the log (the console form's
        /// "chart history logs" switch).
        /// </summary>
        public static bool HistoryLogsEnabled;

        private static readonly bool isWin32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static IntPtr CreateCompatibleDC(IntPtr hdc)
        {
            return isWin32 ? NativeCreateCompatibleDC(hdc) : Assets.NativeGdi.CreateCompatibleDC(hdc);
        }

        public static bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSource, int xSource, int ySource, TernaryRasterOperations operation)
        {
            if (!isWin32)
                return Assets.NativeGdi.BitBlt(hdcDest, xDest, yDest, width, height, hdcSource, xSource, ySource, (Assets.NativeGdi.RasterOperation)operation);
            if (hdcSource == IntPtr.Zero)
                return false;
            return NativeBitBlt(hdcDest, xDest, yDest, width, height, hdcSource, xSource, ySource, (uint)operation);
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            if (!isWin32)
                return Assets.NativeGdi.DeleteDC(hdc);
            if (hdc == IntPtr.Zero)
                return true;
            return NativeDeleteDC(hdc);
        }

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        private static extern IntPtr NativeCreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        private static extern bool NativeBitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSource, int xSource, int ySource, uint operation);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        private static extern bool NativeDeleteDC(IntPtr hdc);
    }
}
