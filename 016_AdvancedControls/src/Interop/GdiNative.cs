/*
 * Declares gdi32 calls for off-screen drawing: a memory DC from CreateCompatibleDC takes a bitmap
 * from CreateCompatibleBitmap through SelectObject or SetClientArea, BitBlt copies it to a target
 * DC, and DeleteObject and DeleteDC free both handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop
{
    /// <summary>Методы для рисования</summary>
    public sealed class GdiNative
    {
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool DeleteDC(IntPtr hDC);
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);
        [DllImport("Gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hdobject);
        [DllImport("Gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hdobject);

        /// <summary>Selects a back-buffer bitmap into a memory context (SelectObject).</summary>
        public static IntPtr SetClientArea(IntPtr hdc, IntPtr bitmap) { return SelectObject(hdc, bitmap); }

        /// <summary>
        /// All members are static, so the class is never instantiated.
        /// </summary>
        private GdiNative() { }

        /// <summary>
        /// Passed as BitBlt's RasterOp argument for a plain copy.
        /// </summary>
        public const int SrcCopy = 13369376;
    }
}
