using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Assets
{
    /// <summary>
    /// The chart engines' host: it redraws the dirty engines on the UI thread (every 30 ms), and
    /// copies a picture to the screen with GDI (Interop.GdiNative), or with GDI+ where GDI is absent.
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

        /// <summary>
        /// Windows has GDI. Elsewhere (Mono) gdi32 has no device contexts or GDI bitmaps: there a
        /// memory context and a picture handle are entries of the tables below, and BitBlt draws
        /// the picture with GDI+ on the Graphics the target context stands for (Graphics.FromHdc).
        /// </summary>
        public static readonly bool HasGdi = Environment.OSVersion.Platform == PlatformID.Win32NT;

        private static readonly Dictionary<IntPtr, IntPtr> memoryContexts = new Dictionary<IntPtr, IntPtr>();
        private static readonly Dictionary<IntPtr, Bitmap> pictures = new Dictionary<IntPtr, Bitmap>();
        private static long lastHandle;

        private static IntPtr NewHandle()
        {
            return new IntPtr(System.Threading.Interlocked.Increment(ref lastHandle));
        }

        public static IntPtr CreateCompatibleDC(IntPtr hdc)
        {
            if (HasGdi)
                return Interop.GdiNative.CreateCompatibleDC(hdc);
            IntPtr context = NewHandle();
            lock (memoryContexts)
                memoryContexts[context] = IntPtr.Zero;
            return context;
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            if (HasGdi)
                return Interop.GdiNative.DeleteDC(hdc);
            lock (memoryContexts)
                return memoryContexts.Remove(hdc);
        }

        /// <summary>
        /// Selects a picture into a memory context; returns the one selected before.
        /// </summary>
        public static IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject)
        {
            if (HasGdi)
                return Interop.GdiNative.SelectObject(hdc, gdiObject);
            lock (memoryContexts)
            {
                IntPtr previous;
                if (!memoryContexts.TryGetValue(hdc, out previous))
                    return IntPtr.Zero;
                memoryContexts[hdc] = gdiObject;
                return previous;
            }
        }

        /// <summary>
        /// A handle of the picture for a memory context (a GDI bitmap on Windows); DeleteObject
        /// frees it.
        /// </summary>
        public static IntPtr CreateBitmapHandle(Bitmap picture)
        {
            if (HasGdi)
                return picture.GetHbitmap();
            IntPtr handle = NewHandle();
            lock (pictures)
                pictures[handle] = picture;
            return handle;
        }

        public static bool DeleteObject(IntPtr gdiObject)
        {
            if (HasGdi)
                return Interop.GdiNative.DeleteObject(gdiObject);
            lock (pictures)
                return pictures.Remove(gdiObject);
        }

        public static bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSource, int xSrc, int ySrc, RasterOperation operation)
        {
            if (HasGdi)
                return Interop.GdiNative.BitBlt(hdcDest, xDest, yDest, width, height, hdcSource, xSrc, ySrc, (int)operation);
            Bitmap picture;
            lock (memoryContexts)
            lock (pictures)
            {
                IntPtr selected;
                if (!memoryContexts.TryGetValue(hdcSource, out selected) || !pictures.TryGetValue(selected, out picture))
                    return false;
            }
            using (Graphics target = Graphics.FromHdc(hdcDest))
            {
                target.DrawImage(picture, new Rectangle(xDest, yDest, width, height), new Rectangle(xSrc, ySrc, width, height), GraphicsUnit.Pixel);
            }
            return true;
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
