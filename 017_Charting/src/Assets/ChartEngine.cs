using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assets
{
    /// <summary>
    /// Draws a chart off screen: the chart's picture is kept in a bitmap of the control's size and
    /// is redrawn (DrawHandler) when NeedRedraw was set; the control is then asked to show it
    /// (UpdateHandler) and AfterRefresh runs once. NativeGdi redraws the dirty engines.
    /// </summary>
    public class ChartEngine : IDisposable
    {
        private readonly Control owner;
        private readonly object sync = new object();
        private Bitmap buffer;
        private IntPtr bitmapHandle;
        private bool needRedraw;

        public ChartEngine(Control owner)
        {
            this.owner = owner;
        }

        public Action<Graphics> DrawHandler { get; set; }
        public ChartStyles.UpdateCallback UpdateHandler { get; set; }
        public ChartStyles.UpdateCallback AfterRefresh { get; set; }

        public bool NeedRedraw
        {
            get { return needRedraw; }
            set { needRedraw = value; }
        }

        /// <summary>
        /// The picture is out of date (NeedRedraw); marking it so ends a Pause.
        /// </summary>
        public bool Invalidated
        {
            get { return needRedraw; }
            set
            {
                needRedraw = value;
                if (value)
                    paused = false;
            }
        }

        private bool paused;

        /// <summary>
        /// Stops redrawing until Resume or the next Invalidated (while the chart swaps its state).
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }

        /// <summary>
        /// The picture as a GDI bitmap handle (for the control's OnPaint).
        /// </summary>
        public IntPtr BitmapHandle
        {
            get { return bitmapHandle; }
        }

        public Bitmap Picture
        {
            get { return buffer; }
        }

        public void Resize(int width, int height)
        {
            lock (sync)
            {
                ReleaseBuffer();
                if (width > 0 && height > 0)
                    buffer = new Bitmap(width, height);
                needRedraw = true;
            }
        }

        /// <summary>
        /// Draws the picture again if it is dirty and tells the control; false when there was
        /// nothing to do.
        /// </summary>
        public bool RedrawIfNeeded()
        {
            if (paused || !needRedraw || buffer == null || DrawHandler == null)
                return false;
            needRedraw = false;
            lock (sync)
            {
                using (Graphics g = Graphics.FromImage(buffer))
                {
                    DrawHandler(g);
                }
                if (bitmapHandle != IntPtr.Zero)
                    NativeGdi.DeleteObject(bitmapHandle);
                bitmapHandle = NativeGdi.CreateBitmapHandle(buffer);
            }
            UpdateHandler?.Invoke();
            ChartStyles.UpdateCallback after = AfterRefresh;
            AfterRefresh = null;
            after?.Invoke();
            return true;
        }

        private void ReleaseBuffer()
        {
            if (bitmapHandle != IntPtr.Zero)
            {
                NativeGdi.DeleteObject(bitmapHandle);
                bitmapHandle = IntPtr.Zero;
            }
            buffer?.Dispose();
            buffer = null;
        }

        public void Dispose()
        {
            lock (sync)
            {
                ReleaseBuffer();
            }
        }

        #region Fields

        public bool RepaintRequested { get; set; }

        #endregion
    }
}
