using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Core2
{
    /// <summary>
    /// Keeps a custom-drawn control up to date: the control's code marks what changed
    /// (NeedsRepaint, NeedsRedraw, RowsDirty ...) from any thread, and the host has the control
    /// repainted on its UI thread. The control paints itself with the Graphics of its Paint event
    /// (UseGraphics); one that asks for a back buffer (SetSize) has its content drawn into it
    /// first and copies it in its OnPaint.
    /// </summary>
    public class ChartPanelHost : IDisposable
    {
        private static readonly List<ChartPanelHost> registered = new List<ChartPanelHost>();

        private readonly Control control;
        private bool disposed;

        public ChartPanelHost(Control control)
        {
            this.control = control;
            UseGraphics = true;
        }

        /// <summary>Draws the control's content.</summary>
        public PaintHandler PaintCallback { get; set; }

        /// <summary>Repaints the control at once (the control's own refresh).</summary>
        public AdvancedControls.RefreshHandler RefreshCallback { get; set; }

        /// <summary>Runs once after the next repaint.</summary>
        public AdvancedControls.RefreshHandler AfterRefresh { get; set; }

        /// <summary>The control paints on the Graphics of its Paint event.</summary>
        public bool UseGraphics { get; set; }

        /// <summary>
        /// The GDI handle of the back buffer (after SetSize; its OnPaint selects it into a
        /// memory context and copies it with ChartHostRegistry.BitBlt). Zero without a back
        /// buffer; outside Windows a handle of Assets.NativeGdi's picture table.
        /// </summary>
        public IntPtr BitmapHandle
        {
            get
            {
                lock (bufferLock)
                {
                    if (buffer == null)
                        return IntPtr.Zero;
                    if (bufferHandle == IntPtr.Zero)
                        bufferHandle = Assets.NativeGdi.CreateBitmapHandle(buffer);
                    return bufferHandle;
                }
            }
        }

        private readonly object bufferLock = new object();
        private System.Drawing.Bitmap buffer;
        private IntPtr bufferHandle;

        /// <summary>
        /// Gives the control a back buffer of that size: from now on a repaint first draws the
        /// content into it with PaintCallback, and the control's OnPaint copies it to the screen.
        /// </summary>
        public void SetSize(int width, int height)
        {
            lock (bufferLock)
            {
                ReleaseBuffer();
                if (width > 0 && height > 0)
                    buffer = new System.Drawing.Bitmap(width, height);
            }
            NeedsRedraw = true;
        }

        /// <summary>
        /// The theme changed: the content is drawn again (with the new colours) and shown; nothing
        /// else of the host depends on the theme.
        /// </summary>
        public void ThemeChanged()
        {
            NeedsRedraw = true;
        }

        private void ReleaseBuffer()
        {
            if (bufferHandle != IntPtr.Zero)
            {
                Assets.NativeGdi.DeleteObject(bufferHandle);
                bufferHandle = IntPtr.Zero;
            }
            if (buffer != null)
            {
                buffer.Dispose();
                buffer = null;
            }
        }

        private void RenderBuffer()
        {
            PaintHandler paint = PaintCallback;
            lock (bufferLock)
            {
                if (buffer == null || paint == null)
                    return;
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(buffer))
                {
                    paint(graphics);
                }
                if (bufferHandle != IntPtr.Zero)
                {
                    Assets.NativeGdi.DeleteObject(bufferHandle);
                    bufferHandle = IntPtr.Zero;
                }
            }
        }

        public bool GridLinesVisible { get; set; }

        public bool NeedsRedraw
        {
            get { return dirty; }
            set { Mark(value); }
        }

        public bool HasToUpdateSize
        {
            get { return dirty; }
            set { Mark(value); }
        }

        public bool RowsDirty
        {
            get { return dirty; }
            set { Mark(value); }
        }

        public bool ColumnsDirty
        {
            get { return dirty; }
            set { Mark(value); }
        }

        private volatile bool dirty;

        private void Mark(bool value)
        {
            if (!value)
            {
                dirty = false;
                return;
            }
            if (dirty || disposed)
                return;
            dirty = true;
            if (!control.IsHandleCreated || control.IsDisposed)
            {
                dirty = false;
                return;
            }
            try
            {
                // One repaint is queued however many changes come in before it runs.
                control.BeginInvoke((MethodInvoker)Repaint);
            }
            catch (InvalidOperationException)
            {
                dirty = false;
            }
        }

        private void Repaint()
        {
            dirty = false;
            if (disposed || control.IsDisposed)
                return;
            RenderBuffer();
            control.Invalidate();
            AdvancedControls.RefreshHandler after = AfterRefresh;
            if (after != null)
            {
                control.Update();
                AfterRefresh = null;
                after();
            }
        }

        public void Dispose()
        {
            disposed = true;
            lock (bufferLock)
            {
                ReleaseBuffer();
            }
            Unregister(this);
        }

        /// <summary>Registers a host with the program's repaint of custom-drawn controls.</summary>
        public static void Register(ChartPanelHost host)
        {
            lock (registered)
            {
                if (!registered.Contains(host))
                    registered.Add(host);
            }
        }

        public static void Unregister(ChartPanelHost host)
        {
            lock (registered)
            {
                registered.Remove(host);
            }
        }

        /// <summary>Unregisters every host (the main window does it when it closes).</summary>
        public static void UnregisterAll()
        {
            lock (registered)
            {
                registered.Clear();
            }
        }
    }
}
