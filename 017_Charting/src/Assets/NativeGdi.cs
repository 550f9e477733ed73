using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Assets
{
    /// <summary>
    /// The chart engines' host: it redraws the dirty engines on the UI thread (every 30 ms), and
    /// copies a picture to the screen with GDI (Interop.GdiNative).
    /// </summary>
    public static class NativeGdi
    {
        public enum RasterOperation
        {
            SrcCopy = 0x00CC0020,
        }

        private static readonly List<ChartEngine> clients = new List<ChartEngine>();
        private static Timer timer;

        public static void AddApplicationClient(ChartEngine client)
        {
            if (client == null)
                return;
            lock (clients)
            {
                clients.Add(client);
                if (timer == null)
                {
                    timer = new Timer { Interval = 30 };
                    timer.Tick += (sender, e) => RedrawAll();
                    timer.Start();
                }
            }
        }

        public static void RemoveApplicationClient(ChartEngine client)
        {
            lock (clients)
            {
                clients.Remove(client);
            }
        }

        /// <summary>
        /// Redraws every engine whose picture is dirty.
        /// </summary>
        public static void RedrawAll()
        {
            ChartEngine[] current;
            lock (clients)
            {
                current = clients.ToArray();
            }
            foreach (ChartEngine client in current)
            {
                try
                {
                    client.RedrawIfNeeded();
                }
                catch (Exception ex)
                {
                    com.TalnoNor.Trading.util.Utils.LogException(ex);
                }
            }
        }

        public static IntPtr CreateCompatibleDC(IntPtr hdc) { return Interop.GdiNative.CreateCompatibleDC(hdc); }
        public static bool DeleteDC(IntPtr hdc) { return Interop.GdiNative.DeleteDC(hdc); }

        public static bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSource, int xSrc, int ySrc, RasterOperation operation)
        {
            return Interop.GdiNative.BitBlt(hdcDest, xDest, yDest, width, height, hdcSource, xSrc, ySrc, (int)operation);
        }

        [Conditional("DEBUG")]
        public static void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        /// <summary>
        /// The string format that places text in its rectangle as a grid cell alignment says.
        /// </summary>
        public static StringFormat GetStringFormat(DataGridViewContentAlignment alignment)
        {
            StringFormat format = new StringFormat();
            int value = (int)alignment;
            // The alignment values are bits: 1, 2, 4 top; 16, 32, 64 middle; 256, 512, 1024 bottom.
            format.LineAlignment = value >= 256 ? StringAlignment.Far : value >= 16 ? StringAlignment.Center : StringAlignment.Near;
            int column = value >= 256 ? value / 256 : value >= 16 ? value / 16 : value;
            format.Alignment = column == 4 ? StringAlignment.Far : column == 2 ? StringAlignment.Center : StringAlignment.Near;
            return format;
        }

        #region Fields

        public static List<string> DebugMessages { get; set; }
        public static bool DebugMode { get; set; }
        public static ChartEngine DebugTimer { get; set; }

        #endregion
    }
}
