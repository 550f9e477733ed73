/*
 * Supports the chart controls in several ways: it loads and caches cursors, paints combo-box items
 * as colored solid or zigzag lines, builds StringFormats from grid alignments and sets menu-item
 * state from access results. It also runs one background thread that redraws registered
 * RenderSurfaces. A surface is added with Enqueue, and the UI side marks it Dirty or
 * RedrawRequested and may Resize it. About every 10 ms the render thread frees the surface's
 * retired bitmaps, draws into its back or front bitmap through onMyDraw, flips them and publishes
 * the frame as a GDI handle in BitmapHandle. Resize and ReleaseBuffers hand old bitmaps over
 * through RetiredBuffers under a lock, so they are disposed on the render thread; Unregister drops
 * a surface and its callbacks.
 */
namespace App.Rendering
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Threading;
	using TradeGraphics;
	using System.Diagnostics;
	using System.Drawing.Imaging;
	using System.Linq;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.util;
    // The theme the cursors and combo lines are drawn from: the program's context (its CurrentTheme).
    using ThemeProvider = global::AppContext2;
    // The chart log the render thread writes to.
    using Log = global::ChartServices.ChartLogger;
    using LogLevel = global::OrderTypes.QuoteField2;

    /// <summary>
    /// Loads cursors by name, either built from a themed bitmap and cached, or read from an
    /// embedded resource stream without caching.
    /// </summary>
    public static class CursorResources
    {
        /// <summary>
        /// Prefix from TradeGraphics.ResourcesTrade.GetResourceName(); it begins every cache key
        /// and every manifest resource name looked up here.
        /// </summary>
        private static string resourceNamespace;

        /// <summary>
        /// Cache cursor by name
        /// </summary>
        static Dictionary<string, Cursor> cacheCursor;

        static CursorResources()
        {
            resourceNamespace = TradeGraphics.ResourcesTrade.GetResourceName();
            cacheCursor = new Dictionary<string, Cursor>();
        }

        /// <summary>
        /// Returns the cursor made from the theme bitmap called name, with its hot spot at
        /// (xHotSpot, yHotSpot). The first call per name builds and caches it, so hot spots passed
        /// in later calls for that name are ignored. Any exception is logged and gives null.
        /// </summary>
        public static Cursor LoadBitmapCursor(string name, int xHotSpot = 0, int yHotSpot = 0)
        {
            try
            {
                Cursor myCursor = null;

                // A name whose bitmap was missing is cached as null, so TryGetValue succeeds and
                // null comes back without asking the theme again.
                if (cacheCursor.TryGetValue(resourceNamespace + name, out myCursor))
                    return myCursor;

                Bitmap myBitmap = ThemeProvider.Instance.ThemeColors.GetBitmap(name, false);

                if (myBitmap == null)
                {
                    cacheCursor[resourceNamespace + name] = null;
                    return null;
                }

                // The cached cursor object is shared by every later caller asking for this name.
                myCursor = UnmanagedMethods.CreateCursor(myBitmap, xHotSpot, yHotSpot);
                cacheCursor[resourceNamespace + name] = myCursor;

                return myCursor;

            }
            catch (Exception ex)
            {
                Utils.Log("Exception in Resources.getBmp({1}) ex.Message: {0}", ex.Message, name);
            }
            return null;
        }

        /// <summary>
        /// Opens the embedded resource resourceNamespace + name in the executing assembly and
        /// builds a new Cursor from its stream on each call. A missing resource gives null, and an
        /// exception is logged and gives null.
        /// </summary>
        public static Cursor LoadCursorResource(string name)
        {
            try
            {
                var myObject = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNamespace + name);
                if (myObject == null) return null;

                return new Cursor(myObject);

            }
            catch (Exception ex)
            {
                Utils.Log("Exception in Resources.getCursor({1}) ex.Message: {0}", ex.Message, name);
            }
            return null;
        }
    }

    /// <summary>
    /// Holds the gdi32 imports, the combo-item drawing helpers, the StringFormat factory, the
    /// render thread with its list of registered surfaces, and the chart log hook.
    /// </summary>
    public static class GdiRenderer
    {
        /// <summary>
        /// Raw gdi32 entry points. DeleteObject frees the HBITMAP handles the render thread makes
        /// with GetHbitmap, and SetLastError lets failures be read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjSource, int nXSrc, int nYSrc, RasterOperation dwRop);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Created once by StartRenderThread and null until then.
        /// </summary>
        private static Thread graphicThread;

        /// <summary>
        /// Surfaces the render thread visits on each pass; Enqueue, Unregister and the thread's
        /// snapshot all lock on this list.
        /// </summary>
        private static List<RenderSurface> graphicPanels = new List<RenderSurface>();

        /// <summary>
        /// Surface marked Dirty each time LogMessage records text, so it is drawn again on the next
        /// pass.
        /// </summary>
        public static RenderSurface ActiveSurface;
        public static bool LogEnabled = false;
        /// <summary>
        /// Collected log lines; LogMessage appends here only while LogEnabled is true.
        /// </summary>
        public static List<string> LogEntries = null;

        static GdiRenderer()
        {
            // Hands the chart logger this class's LogMessage plus getters, so the logger reads the
            // current LogEnabled and LogEntries at each use, not values copied now.
            Log.Initialize(LogMessage, () => LogEnabled, () => LogEntries);
        }

        /// <summary>
        /// DrawItem handler for AdvancedComboBox lists whose items are boxed ints: after the
        /// selection background it draws a line in the item's color, zigzag for TradingHalt and
        /// solid otherwise. Senders of other types and index -1 (no item) draw nothing, and every
        /// exception is swallowed by the outer catch.
        /// </summary>
        public static void OnDrawComboItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            if (e.Index == -1)
                return;

            if (!(sender is AdvancedComboBox))
                return;

            try
            {
                if (sender is AdvancedComboBox)
                    ((AdvancedComboBox)sender).DrawSelectItemBackground(e);
                else
                    e.DrawFocusRectangle();

                Rectangle rect = e.Bounds;
                // The pen starts in the content color, or the disabled foreground color when the
                // combo is disabled; AdjustPenColor then picks the color for the item's trading
                // mode.
                Pen myPen = new Pen(ThemeProvider.Instance.ThemeColors.Colors.ContentColor);
                if (!((AdvancedComboBox)sender).Enabled)
                    myPen.Color = ThemeProvider.Instance.ThemeColors.Colors.AdvancedCombobox_ForegroundDisabledColor;
                myPen.Width = 2;
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Near;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;

                // Unboxing cast: an item that is not a boxed int throws here, and the outer catch
                // skips the whole item.
                int type = (int)((AdvancedComboBox)sender).Items[e.Index];


                if (((AdvancedComboBox)sender).Items.Contains(type))
                {
                    //adjust color according to trade statuses
                    myPen = myPen.AdjustPenColor(type);

                    // Items wider than 75 px get insets per mode: FullyClosed runs from X+15 to
                    // Right-7 and other solid modes from X+10 to Right-12. Narrower items run from
                    // X+9 to the right edge.
                    if (rect.Width > 75)
                    {
                        try
                        {
                            if (type == (int)global::com.TalnoNor.Trading.cache.TradingMode.FullyClosed)
                            {
                                //straight line
                                e.Graphics.DrawLine(myPen, rect.X + 15, rect.Y + rect.Height / 2, rect.X + rect.Width - 7, rect.Y + rect.Height / 2);
                            }
                            else if (type == (int)global::com.TalnoNor.Trading.cache.TradingMode.TradingHalt)
                            {
                                //dahed line
                                DrawDashedLine(e.Graphics, myPen, rect);
                            }
                            else
                            {
                                //straight line
                                e.Graphics.DrawLine(myPen, rect.X + 10, rect.Y + rect.Height / 2, rect.X + rect.Width - 12, rect.Y + rect.Height / 2);
                            }
                        }
                        catch (OutOfMemoryException ex)
                        {
                            // On OutOfMemoryException the item gets a dotted fallback line from
                            // X+5 to the middle of the item instead.
                            myPen.DashStyle = DashStyle.Dot;
                            e.Graphics.DrawLine(myPen, rect.X + 5, rect.Y + rect.Height / 2, rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                        }
                        rect.X += rect.Width / 3 + 3;
                        rect.Width = (int)(rect.Width * 0.66);
                    }
                    else
                    {
                        try
                        {
                            if (type == (int)global::com.TalnoNor.Trading.cache.TradingMode.TradingHalt)
                            {
                                //dahed line
                                DrawDashedLine(e.Graphics, myPen, rect);
                            }
                            else
                            {
                                //straight line
                                e.Graphics.DrawLine(myPen, rect.X + 9, rect.Y + rect.Height / 2, rect.X + rect.Width, rect.Y + rect.Height / 2);
                            }
                        }
                        catch (OutOfMemoryException ex)
                        {
                            // Narrow-item fallback: a dotted line from X+5 to the right edge.
                            myPen.DashStyle = DashStyle.Dot;
                            e.Graphics.DrawLine(myPen, rect.X + 5, rect.Y + rect.Height / 2, rect.X + rect.Width, rect.Y + rect.Height / 2);
                        }
                    }
                }

                myPen.Dispose();
                stringFormat.Dispose();
                myPen = null;
                stringFormat = null;
            }
            catch { }
        }

        /// <summary>
        /// Draws a square-wave zigzag from X+10 to Right-10: 8 px horizontal steps alternate
        /// between one third and two thirds of the height, joined by vertical strokes. For a 100 px
        /// item at X=0 that is 10 horizontal steps, from 10 to 90, starting on the upper level.
        /// </summary>
        static void DrawDashedLine(Graphics g, Pen pen, Rectangle rect)
        {
            int start = rect.X + 10;
            int end = rect.X + rect.Width - 10;
            int start1 = rect.Y + rect.Height / 3;
            int start2 = rect.Y + 2 * rect.Height / 3;
            ZigzagStep prev = ZigzagStep.Top;
            bool topOrBottom = false;
            // Length of each horizontal step; vertical strokes do not advance x.
            int len = 8;
            while (start < end)
            {
                switch (prev)
                {
                    case ZigzagStep.Top:
                        g.DrawLine(pen, start, start1, start + len, start1);
                        break;
                    case ZigzagStep.Bottom:
                        g.DrawLine(pen, start, start2, start + len, start2);
                        break;
                    case ZigzagStep.Vertical:
                        {
                            if (topOrBottom)
                                g.DrawLine(pen, start, start1, start, start2);
                            else
                                g.DrawLine(pen, start, start2, start, start1);

                            break;
                        }
                    default:
                        break;
                }

                // After a horizontal step, x moves right and a vertical comes next; after a
                // vertical, the walk switches to the level chosen by topOrBottom.
                if (prev == ZigzagStep.Top || prev == ZigzagStep.Bottom)
                {
                    prev = ZigzagStep.Vertical;
                    start += len;
                }
                else if (prev == ZigzagStep.Vertical)
                    prev = topOrBottom ? ZigzagStep.Top : ZigzagStep.Bottom;

                // topOrBottom becomes true once Bottom is chosen, so the vertical after it leads
                // back to Top, and false leads to Bottom; that keeps the levels alternating.
                if (prev == ZigzagStep.Top)
                    topOrBottom = false;
                else if (prev == ZigzagStep.Bottom)
                    topOrBottom = true;
            }
        }

        /// <summary>
        /// States of the zigzag walk in DrawDashedLine.
        /// </summary>
        enum ZigzagStep
        {
            Top,
            Bottom,
            Vertical
        }

        /// <summary>
        /// Maps a grid cell alignment to a new StringFormat that does not wrap and trims with an
        /// ellipsis; the caller gets a new object to dispose. Alignment carries the horizontal part
        /// and LineAlignment the vertical part, so BottomRight gives Far/Far. NotSet returns null.
        /// </summary>
        public static StringFormat CreateStringFormat(DataGridViewContentAlignment align)
        {
            if (align == DataGridViewContentAlignment.NotSet)
                return null;

            StringFormat stringFormat = new StringFormat();
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            switch (align)
            {
                case DataGridViewContentAlignment.BottomCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
                case DataGridViewContentAlignment.BottomLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
                case DataGridViewContentAlignment.BottomRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
                case DataGridViewContentAlignment.MiddleCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case DataGridViewContentAlignment.MiddleLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case DataGridViewContentAlignment.MiddleRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case DataGridViewContentAlignment.NotSet:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case DataGridViewContentAlignment.TopCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
                case DataGridViewContentAlignment.TopLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
                case DataGridViewContentAlignment.TopRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
            }
            return stringFormat;
        }
        /// <summary>
        /// Starts the single render thread on the first call; later calls do nothing. As a
        /// background thread it does not keep the process alive.
        /// </summary>
        public static void StartRenderThread()
        {
            if (graphicThread == null)
            {
                graphicThread = new Thread(drawGraphics);
                graphicThread.Name = "Graphic Processor";
                graphicThread.IsBackground = true;
                graphicThread.Start();
            }
        }

        [DebuggerStepThrough]
        static void drawGraphics()
        {
            while (true)
            {
                try
                {
                    RenderSurface[] panels;
                    lock (graphicPanels)
                        panels = graphicPanels.ToArray();
                    for (int i = 0; i < panels.Length; i++)
                    {
                        RenderSurface panel = panels[i];
                        // Busy stays true until the finally below, so WaitForIdle on another
                        // thread can wait for this surface's draw to finish.
                        panel.Busy = true;

                        try
                        {
                            // Disposes the bitmaps that Resize retired, on this thread and before
                            // any drawing.
                            RenderSurface.ReleaseBuffers(panel);

                            // A disposed surface only gets its completion callback and is skipped.
                            if (panel.Disposed)
                            {
                                panel.onRedrenderCompletedNoLock();
                                continue;
                            }

                            // Draws when the surface is dirty and visible (CanDraw), or whenever
                            // RedrawRequested is set, even while CanDraw is false.
                            if ((panel.Dirty && panel.CanDraw) || panel.RedrawRequested)
                            {
                                NoLockAction onRednerCompleted;

                                Bitmap canvas;
                                IntPtr oldHBitmap;

                                // Repeats the draw while the chosen bitmap has a Tag.
                                // ReleaseBuffers tags each bitmap before disposing it, so the loop
                                // exits only after drawing a bitmap that was unmarked when
                                // checked, and it rereads the current buffer each time.
                                do
                                {
                                    // The one-shot action and both flags are cleared before
                                    // drawing, so a request made during the draw sets them again
                                    // and causes another draw on a later pass.
                                    onRednerCompleted = panel.onRedrenderCompletedNotOnLockAction;
                                    panel.onRedrenderCompletedNotOnLockAction = null;

                                    panel.Dirty = false;
                                    panel.RedrawRequested = false;

                                    // Draws into the bitmap not used for the last frame:
                                    // BackBuffer when UseFrontBuffer is false, otherwise
                                    // FrontBuffer.
                                    canvas = panel.BackBuffer;
                                    if (panel.UseFrontBuffer)
                                        canvas = panel.FrontBuffer;

                                    using (var g = Graphics.FromImage(canvas))
                                        panel.onMyDraw(g);

                                    oldHBitmap = panel.BitmapHandle;
                                } while (canvas.Tag != null);

                                // GetHbitmap makes a new GDI copy of the finished frame, and the
                                // previous handle is deleted only after the new one is stored. The
                                // surface thus keeps one frame handle, which this step replaces
                                // and Dispose deletes.
                                panel.BitmapHandle = canvas.GetHbitmap();
                                if (oldHBitmap != IntPtr.Zero)
                                    DeleteObject(oldHBitmap);

                                // Flips the flag so the next draw uses the other bitmap.
                                panel.UseFrontBuffer = !panel.UseFrontBuffer;
                                if (panel.onRedrenderCompletedNoLock != null)
                                    panel.onRedrenderCompletedNoLock();
                                // The one-shot action runs after the frame is published, and its
                                // exceptions are ignored.
                                if (onRednerCompleted != null)
                                {
                                    try
                                    {
                                        onRednerCompleted();
                                    }
                                    catch { }
                                    onRednerCompleted = null;
                                }
                            }
                        }
                        finally
                        {
                            panel.Busy = false;
                        }
                    }
                    // Pause between passes, so a surface is drawn at most about 100 times a
                    // second.
                    Thread.Sleep(10);
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Registers a surface; it is drawn from the render thread's next pass on.
        /// </summary>
        public static void Enqueue(RenderSurface bg)
        {
            lock (graphicPanels)
                graphicPanels.Add(bg);
        }

        /// <summary>
        /// Sets each surface's CanDraw from whether its Owner window is visible. While any open
        /// form is modal nothing changes, and surfaces keep their last value. Errors are ignored.
        /// </summary>
        public static void RefreshVisibility()
        {
            try
            {
                for (int i = 0; i < Application.OpenForms.Count; i++)
                    if (Application.OpenForms[i].Modal)
                        return;
                for (int i = 0; i < graphicPanels.Count; i++)
                    graphicPanels[i].CanDraw = UnmanagedMethods.IsWindowVisible(graphicPanels[i].Owner);
            }
            catch { }
        }

        /// <summary>
        /// Removes the surface from the render list and clears its callbacks and Owner, so it holds
        /// no references to the control or its drawing code.
        /// </summary>
        public static void Unregister(RenderSurface bg)
        {
            lock (graphicPanels)
                graphicPanels.Remove(bg);
            bg.onRedrenderCompletedNoLock = null;
            bg.onRedrenderCompletedNotOnLockAction=null;
            bg.onMyDraw = null;
            bg.Owner = null;
        }

        /// <summary>
        /// Log sink handed to the chart logger. While LogEnabled it stores the line, marks
        /// ActiveSurface dirty so it is drawn again, and writes the line to Utils.Log at Info
        /// level. While disabled it does nothing.
        /// </summary>
        public static void LogMessage(string text)
        {
            if (LogEnabled)
            {
                LogEntries.Add(text);
                ActiveSurface.Dirty = true;
                Utils.Log("ChartLog", text, LogLevel.Info);
            }
        }

        /// <summary>
        /// Raster operation codes passed as dwRop to BitBlt; the values are gdi32 constants and
        /// must match them exactly.
        /// </summary>
        public enum RasterOperation : uint
        {
            SourceCopy = 0x00CC0020,
            SourcePaint = 0x00EE0086,
            SourceAnd = 0x008800C6,
            SourceInvert = 0x00660046,
            SourceErase = 0x00440328,
            NotSourceCopy = 0x00330008,
            NotSourceErase = 0x001100A6,
            MergeCopy = 0x00C000CA,
            MergePaint = 0x00BB0226,
            PatCopy = 0x00F00021,
            PatPaint = 0x00FB0A09,
            PatInvert = 0x005A0049,
            DestInvert = 0x00550009,
            Blackness = 0x00000042,
            Whiteness = 0x00FF0062,
            NoMirrorBitmap = 0x80000000
        }
    }

    public partial class RenderSurface : IDisposable
    {
        public int Ordinal;
        /// <summary>
        /// 1×1 placeholders until the first Resize with a positive size replaces them with 24-bit
        /// bitmaps.
        /// </summary>
        public Bitmap BackBuffer = new Bitmap(1, 1);
        public Bitmap FrontBuffer = new Bitmap(1, 1);

        /// <summary>
        /// Optional 32-bit ARGB layer; Resize recreates it at the new size only if one already
        /// exists.
        /// </summary>
        public Bitmap OverlayBitmap;
        /// <summary>
        /// GDI handle of the last finished frame, made by the render thread and owned by this
        /// surface; Zero until the first frame.
        /// </summary>
        public IntPtr BitmapHandle = IntPtr.Zero;

        /// <summary>
        /// Forces a draw on the next pass even when CanDraw is false.
        /// </summary>
        public bool RedrawRequested = false;

        /// <summary>
        /// Chooses which of the two bitmaps the next draw uses; the render thread flips it after
        /// each frame.
        /// </summary>
        public bool UseFrontBuffer = false;
        public bool Disposed = false;
        /// <summary>
        /// Set by callers to ask for a draw. The render thread clears it just before drawing and
        /// leaves it set while CanDraw is false.
        /// </summary>
        public bool Dirty = false;
        /// <summary>
        /// True while the render thread is processing this surface.
        /// </summary>
        public bool Busy = false;
        /// <summary>
        /// Bitmaps replaced by Resize that wait to be disposed on the render thread; the list is
        /// also the lock object for that handoff.
        /// </summary>
        public List<System.Drawing.Bitmap> RetiredBuffers = new List<Bitmap>();

        public Control Owner = null;

        /// <summary>
        /// Set by GdiRenderer.RefreshVisibility from the Owner window's visibility.
        /// </summary>
        public bool CanDraw = true;

        public RenderSurface(Control control)
        {
            Owner = control;
        }
        /// <summary>
        /// Replaces both bitmaps, and the overlay if there is one, with new ones of width × height.
        /// The old ones go to RetiredBuffers instead of being disposed here, and the render thread
        /// frees them on its next pass over this surface. Non-positive sizes and a disposed surface
        /// are ignored, and exceptions are swallowed.
        /// </summary>
        public void Resize(int width, int height)
        {
            try
            {
                if (width <= 0 || height <= 0 || Disposed)
                    return;

                //dispose of old bitmaps later on the render thread
                lock (RetiredBuffers)
                {
                    RetiredBuffers.Add(BackBuffer);
                    RetiredBuffers.Add(FrontBuffer);
                }
                bool hasFadeMap = OverlayBitmap != null;
                if (hasFadeMap)
                    lock (RetiredBuffers)
                        RetiredBuffers.Add(OverlayBitmap);

                BackBuffer = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                FrontBuffer = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                if (hasFadeMap)
                    OverlayBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            }
            catch { }
        }

        /// <summary>
        /// Polls Busy every 10 ms for at most 100 tries, about one second, then returns whether or
        /// not the draw has finished.
        /// </summary>
        public void WaitForIdle()
        {
            int tryToWaitMS = 0;

            while (Busy && tryToWaitMS < 100) //wait max 1s
            {
                tryToWaitMS++;
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Takes the retired bitmaps under the lock and clears the list, then disposes them outside
        /// it. Each bitmap first gets a non-null Tag, which the render loop checks so it draws
        /// again if its canvas was retired. Count is read before the lock only to skip locking when
        /// the list is empty.
        /// </summary>
        public static void ReleaseBuffers(RenderSurface bg)
        {
            try
            {
                Bitmap[] tmpBitmaps = null;
                if (bg.RetiredBuffers.Count > 0)
                    lock (bg.RetiredBuffers)
                    {
                        tmpBitmaps = bg.RetiredBuffers.ToArray();
                        bg.RetiredBuffers.Clear();
                    }
                if (tmpBitmaps != null)
                    for (int i = 0; i < tmpBitmaps.Length; i++)
                    {
                        tmpBitmaps[i].Tag = 0;
                        tmpBitmaps[i].Dispose();
                    }
            }
            catch { }
        }

        /// <summary>
        /// Frees the frame handle, the retired bitmaps and the three bitmaps, and drops the
        /// callbacks and Owner. It does not take the surface off the render list; Unregister does
        /// that.
        /// </summary>
        public void Dispose()
        {
            if (BitmapHandle != IntPtr.Zero)
                GdiRenderer.DeleteObject(BitmapHandle);

            ReleaseBuffers(this);

            onRedrenderCompletedNotOnLockAction = null;
            onRedrenderCompletedNoLock = null;
            onMyDraw = null;
            Owner = null;

            if (BackBuffer != null)
            {
                BackBuffer.Dispose();
                BackBuffer = null;
            }
            if (FrontBuffer != null)
            {
                FrontBuffer.Dispose();
                FrontBuffer = null;
            }
            if (OverlayBitmap != null)
            {
                OverlayBitmap.Dispose();
                OverlayBitmap = null;
            }
        }

       
    }

    /// <summary>
    /// Sets a menu item's Enabled and ToolTipText from an access check result; a null menu item is
    /// ignored.
    /// </summary>
    public static class MenuItemExtensions
    {
        public static void ApplyPermission(this System.Windows.Forms.ToolStripMenuItem toolStripItem, TradeHistory.TradeAccessResultSet allowedResponce)
        {
            if (toolStripItem != null)
            {
                toolStripItem.Enabled = allowedResponce != null && allowedResponce.IsBlocked;

                // When the result is not blocked and has reasons, the tooltip becomes the message
                // of the first reason that is not allowed; if every reason is allowed, the tooltip
                // keeps its current text. In all other cases it is cleared.
                if (allowedResponce != null && !allowedResponce.IsBlocked && allowedResponce.Reasons.Count > 0)
                {
                    //foreach_check_isAllowed
                    foreach (var nestedMethodAllowedResponse in allowedResponce.Reasons)
                    {
                        if (nestedMethodAllowedResponse.IsAllowed == false)
                        {
                            toolStripItem.ToolTipText = nestedMethodAllowedResponse.Message;
                            break;
                        }
                    }
                }
                else
                {
                    toolStripItem.ToolTipText = null;
                }
            }
        }

        /// <summary>
        /// Enables the item only for a non-null allowed result. A denied result shows its message
        /// as the tooltip, and an allowed or null result clears it.
        /// </summary>
        public static void ApplyPermission(this System.Windows.Forms.ToolStripMenuItem toolStripItem, TradeHistory.TradeAccessResult allowedResponce)
        {
            if (toolStripItem != null)
            {
                toolStripItem.Enabled = allowedResponce != null && allowedResponce.IsAllowed;
                toolStripItem.ToolTipText = allowedResponce != null && !allowedResponce.IsAllowed ? allowedResponce.Message : null;
            }
        }
    }
}
