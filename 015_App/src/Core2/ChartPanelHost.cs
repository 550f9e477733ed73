using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Core2
{
    /// <summary>
    /// Keeps a custom-drawn control up to date: the control's code marks what changed
    /// (NeedsRepaint, NeedsRedraw, RowsDirty ...) from any thread, and the host has the control
    /// repainted on its UI thread. The control paints itself with the Graphics of its Paint event
    /// (UseGraphics), so no off-screen bitmap is kept.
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

        public IntPtr BitmapHandle
        {
            get { return IntPtr.Zero; }
        }

        public bool GridLinesVisible { get; set; }

        public bool NeedsRepaint
        {
            get { return dirty; }
            set { Mark(value); }
        }

        public bool NeedsRedraw
        {
            get { return dirty; }
            set { Mark(value); }
        }

        public bool IsInvalidated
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
    }
}
