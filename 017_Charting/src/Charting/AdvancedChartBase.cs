/*
 * Hosts a set of chart window managers in a Windows Forms control and draws them through an
 * off-screen chart engine. The constructor gives the engine DrawBitmap as its draw callback and
 * RequestRefresh as its update callback. The engine draws into its bitmap. OnPaint copies that
 * bitmap to the screen and then draws the price renderers of visible windows straight on top. Each
 * mouse event is first hit-tested, which updates the shared hover fields (hoverWindow,
 * mouseLocation, mouseValueX/Y). It is then offered to the managers in list order until one
 * reports it handled. Most handlers finish by setting the engine's NeedRedraw flag, which asks for
 * a new bitmap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.util;
using Gr = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Bitmap = System.Drawing.Bitmap;

namespace Charting
{
    [AdvancedControls.ComponentName("AdvancedChartBase")] 
    public partial class AdvancedChartBase : Control, ChartStyles.IAdvancedChartBase, IApplicationCompanent, ChartStyles.IBackgroundDrawer, Charting.ILocalizable
    {

        #region === Properties ===

        /// <summary>
        /// Guid of control
        /// </summary>
        public string Guid
        {
            get { return Guid_; }
        }

        /// <summary>
        /// Будет ли отрисовываться рендерер
        /// </summary>
        public virtual bool HasCorrectData
        {
            get { return true; }
        }

        #endregion

        #region === Constructor ===

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvancedChartBase()
        {
            noDataMessage = "No data";
            // A fresh id is generated per instance and is only ever read back through Guid.
            Guid_ = Localization.TradeLanguageManager.generateBaseGuid();

            // Container
            windowsContainers = new List<ChartWindowManager>();

            // The engine calls DrawBitmap to fill its bitmap and RequestRefresh when the screen
            // should be repainted; it is registered with NativeGdi here and removed again in
            // Dispose.
            applicationClient = new Assets.ChartEngine(this);
            applicationClient.DrawHandler = DrawBitmap;
            applicationClient.UpdateHandler = new ChartStyles.UpdateCallback(RequestRefresh);
            Assets.NativeGdi.AddApplicationClient(applicationClient);

            // Painting
            SetStyle(ControlStyles.UserPaint, true);
            // The control paints itself entirely in OnPaint and skips background erasing, since
            // the blitted engine bitmap covers the chartWidth by chartHeight area.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserMouse, true);
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            contextMenu = new In.ContextMenu(this);
            UpdateStyles();
        }

        /// <summary>
        /// Runs once for the type: it loads the shared icon and passes LoadResources to the theme
        /// manager as a base theme handler.
        /// </summary>
        static AdvancedChartBase()
        {
            AdvancedChartBase.LoadResources();
            ThemeManager.Instance.AddBaseThemeHandler(LoadResources, false);
        }

        #endregion

        #region === Dispose ===

        /// <summary>
        /// Two separate try blocks keep a failure while releasing the engine or menu from stopping
        /// the window managers being disposed; errors in the first block are swallowed, errors in
        /// the second are logged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                Assets.NativeGdi.RemoveApplicationClient(applicationClient);
                if (applicationClient != null)
                    applicationClient.Dispose();
                if (contextMenu != null) contextMenu.Dispose();
                 contextMenu = null;
            }
            catch { }

            try
            {
                // Each manager is disposed before the list is emptied, so nothing refers to
                // disposed managers afterwards.
                for (int i = 0; i < windowsContainers.Count; i++)
                    windowsContainers[i].Dispose();
                windowsContainers.Clear();
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        #endregion

        #region === Methods ===

        /// <summary>
        /// Перерасчет размеров окон
        /// </summary>
        public virtual void LayoutWindowsContainers()
        {
            // Changing the layout makes the current bitmap stale, so the engine is flagged to
            // redraw after all managers have re-laid their windows.
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].LayoutWindows();

            applicationClient.NeedRedraw = true;
        }

        /// <summary>
        /// Перерасчет мин и макс значений
        /// </summary>
        public virtual void CalculateMinMax()
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].CalculateMinMax();
        }

        /// <summary>
        /// BeginInvoke needs a window handle, so refresh requests before the control is created are
        /// dropped; when created, Refresh is queued to the UI thread and the caller does not wait
        /// for it.
        /// </summary>
        private void RequestRefresh()
        {
            if (Created)
                BeginInvoke(new ChartStyles.UpdateCallback(Refresh));
        }

        /// <summary>
        /// Отрисовка графика
        /// </summary>
        public virtual void DrawBitmap(Gr gr)
        {
            // With no usable data only the no-data message is drawn and the window managers are
            // not touched.
            if (!HasCorrectData)
            {
                DrawNoData(gr); // Если нет данных, то рисуем только это
                return;
            }


            // While this flag is set the bitmap is left as it is; min/max is not recalculated and
            // nothing is drawn.
            if (m_bCalculateProcessing) return;

            // Min and max are recalculated on every draw, before any container draws, so scales
            // follow the current data.
            CalculateMinMax();

            // One parameter object is built per draw and handed to every container.
            object AdvancedParams = GetAdvancedParamsForRenderer(gr);
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].Draw(gr, AdvancedParams);
        }

        protected virtual void DrawNoData(Gr gr)
        {
            Rectangle rect = ClientRectangle;
            // The icon plus text are centred as a block: with a width of 400 and text 58 px wide,
            // left = (400 - 58 - 42) / 2 = 150, so the icon goes at x 150 and the text at x 192.
            int left = (rect.Width - (int)gr.MeasureString(noDataMessage, Font).Width - 42) / 2;
            if (left > 0)
            {
                gr.DrawImageUnscaled(lgTradeConnected.GetImage(AppHost.ImageState.Normal), left, rect.Height / 2 - 16);
                gr.DrawString(noDataMessage, Font, ThemeManager.Instance.ActiveTheme.Brushes.ContentTextBrush, left + 42, rect.Height / 2 - Font.Height / 2);
                return;
            }
            // When the block does not fit (left of 0 or less), only the text is drawn, centred in
            // the whole client rectangle.
            gr.DrawString(noDataMessage, Font, ThemeManager.Instance.ActiveTheme.Brushes.ContentTextBrush, rect, Localization.TextFormats.CenterCenter);
        }

        /// <summary>
        /// Hook with a null default; whatever it returns is passed unchanged to container Draw
        /// calls and to the price renderers in OnPaint.
        /// </summary>
        protected virtual object GetAdvancedParamsForRenderer(Gr gr)
        {
            return null;
        }

        /// <summary>
        /// The engine bitmap is copied through a temporary memory DC that is created and deleted on
        /// every paint. The HDC must be released before e.Graphics is used again for the renderers
        /// drawn afterwards. Any exception ends the paint silently.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Gr graphics = e.Graphics;
                IntPtr hdc = graphics.GetHdc();
                IntPtr memoryDc = Assets.NativeGdi.CreateCompatibleDC(hdc);
                Assets.NativeGdi.SelectObject(memoryDc, applicationClient.BitmapHandle);
                // chartWidth and chartHeight come from OnResize; before the first resize they are
                // 0 and nothing is copied.
                Assets.NativeGdi.BitBlt(hdc, 0, 0, chartWidth, chartHeight, memoryDc, 0, 0, Assets.NativeGdi.RasterOperation.SrcCopy);
                Assets.NativeGdi.DeleteDC(memoryDc);
                graphics.ReleaseHdc(hdc);

                // Price renderers are skipped when there is no data, leaving only the no-data
                // bitmap on screen.
                if (!HasCorrectData) return;

                // Price renderers of visible windows are drawn on the screen Graphics on each
                // paint, over the copied bitmap, not into the engine bitmap.
                object advancedParams = GetAdvancedParamsForRenderer(e.Graphics);
                for (int i = 0; i < windowsContainers.Count; i++)
                {
                    for (int j = 0; j < windowsContainers[i].Windows.Count; j++)
                    {
                        if (windowsContainers[i].Windows[j].IsVisible)
                        {
                            foreach (ChartIndicatorBase renderer in windowsContainers[i].Windows[j].PriceRenderers)
                                renderer.Draw(e.Graphics, windowsContainers[i].Windows[j], windowsContainers[i], advancedParams);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The size is stored even when zero, but layout and the engine resize only happen for a
        /// positive width and height, for example not while the control is collapsed to 0 by 0.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            chartWidth = Width;
            chartHeight = Height;
            if (chartWidth > 0 && chartHeight > 0)
            {
                LayoutWindowsContainers();
                applicationClient.Resize(chartWidth, chartHeight);
                applicationClient.NeedRedraw = true;
            }
            base.OnResize(e);
        }

        public void MarkChartDirty()
        {
            applicationClient.NeedRedraw = true;
        }

        /// <summary>
        /// Replaces the engine's AfterRefresh callback with one that sets a local flag, asks for a
        /// redraw, then waits through ThreadPoolHost.WaitUntil on that flag.
        /// </summary>
        public void RefreshAndWait()
        {
            bool refreshed = false;
            applicationClient.AfterRefresh = new ChartStyles.UpdateCallback(() => refreshed = true);
            applicationClient.NeedRedraw = true;
            AppHost.ThreadPoolHost.WaitUntil(10, 100, false, new AppHost.Condition(() => refreshed));
        }

        /// <summary>
        /// Stores the pointer position and the window under it, and converts the pixel position to
        /// chart units with that window's ScaleConverter. Outside every window both values become
        /// 0. HoverValueX and HoverValueY read these values.
        /// </summary>
        public ChartHitMouseEventArgs HitTestMouse(MouseEventArgs e)
        {
            mouseLocation = e.Location;
            hoverWindow = GetWindowAtPoint(e.Location);
            if (hoverWindow != null)
            {
                mouseValueX = hoverWindow.ScaleConverter.RelationshipPixelsUnitsX(mouseLocation.X);
                mouseValueY = hoverWindow.ScaleConverter.RelationshipPixelsUnitsY(mouseLocation.Y);
            }
            else
            {
                mouseValueY = 0;
                mouseValueX = 0;
            }
            return new ChartHitMouseEventArgs(hoverWindow, e);
        }

        #region === Mouse and keyboard ===

        /// <summary>
        /// The arguments are wrapped so MouseMove subscribers can set Handled and stop the chart's
        /// own processing. Refresh repaints synchronously on every move, handled or not.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                ChartMouseEventArgs args = new ChartMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                base.OnMouseMove(args);
                if (!args.Handled)
                {
                    ChartHitMouseEventArgs hit = HitTestMouse(e);
                    ProcessMouseMove(hit);
                    // Managers request a redraw of the engine bitmap through NeedRedraw on the hit
                    // arguments.
                    if (hit.NeedRedraw)
                        applicationClient.NeedRedraw = true;
                }
                Refresh();
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                ChartMouseEventArgs args = new ChartMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                // Subscribers to MouseDown run first; the bitmap is flagged for redraw whether or
                // not they handled the event.
                base.OnMouseDown(args);
                if (!args.Handled)
                {
                    ChartHitMouseEventArgs hit = HitTestMouse(e);
                    ProcessMouseDown(hit);
                }
                applicationClient.NeedRedraw = true;
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                ChartMouseEventArgs args = new ChartMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                base.OnMouseUp(args);
                // A right-button release can be vetoed through CancelAction; in that case nothing
                // is processed and no redraw is requested.
                if (e.Button == MouseButtons.Right && CancelAction(ChartAction.RightMouseUp))
                    return;

                if (!args.Handled)
                {
                    ChartHitMouseEventArgs hit = HitTestMouse(e);
                    ProcessMouseUp(hit);
                    applicationClient.NeedRedraw = true;
                }
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        /// <summary>
        /// Hover fields are cleared before the managers are told the mouse left, so they see no
        /// hover window.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                base.OnMouseLeave(e);
                ResetHoverState();
                ProcessMouseLeave(e);
                applicationClient.NeedRedraw = true;
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        /// <summary>
        /// Resets the hover window, the position (to Point.Empty) and the Y value, marks the mouse
        /// as outside, and calls ProcessMouseLeave on every manager with null arguments.
        /// </summary>
        protected void ResetHoverState()
        {
            hoverWindow = null;
            mouseLocation = Point.Empty;
            mouseValueY = 0;
            isMouseInside = false;
            NotifyMouseLeave(null);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            try
            {
                base.OnMouseEnter(e);
                ProcessMouseEnter(e);
                isMouseInside = true;
                applicationClient.NeedRedraw = true;
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            try
            {
                base.OnMouseWheel(e);
                // Mono hands the wheel over as a plain MouseEventArgs, .NET as HandledMouseEventArgs.
                bool handled = ProcessMouseWheel(e);
                // The handled result is only reported back when the framework supplied
                // HandledMouseEventArgs; in every case the bitmap is flagged for redraw.
                if (e is HandledMouseEventArgs wheel)
                    wheel.Handled = handled;
                MarkChartDirty();
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        /// <summary>
        /// A right click that no manager handles opens the context menu from GetContextMenu at the
        /// click point; a null menu shows nothing.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            try
            {
                ChartMouseEventArgs args = new ChartMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                base.OnMouseClick(args);
                if (!args.Handled)
                {
                    ChartHitMouseEventArgs hit = HitTestMouse(e);
                    if (!ProcessMouseClick(hit) && e.Button == MouseButtons.Right)
                    {
                        ContextMenuStrip cm = GetContextMenu(e, this);
                        if (cm != null)
                            cm.Show(this, e.Location);
                    }
                }
                applicationClient.NeedRedraw = true;
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        /// <summary>
        /// Double clicks are not wrapped for subscribers, so the hit test and manager processing
        /// always run.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            try
            {
                base.OnMouseDoubleClick(e);
                ChartHitMouseEventArgs hit = HitTestMouse(e);
                ProcessMouseDoubleClick(hit);
                applicationClient.NeedRedraw = true;
            }
            catch (Exception excp)
            {
                Utils.LogException(excp);
            }
        }

        /// <summary>
        /// Like the other Process methods, this asks the managers in list order and stops at the
        /// first that returns true; it returns false when the list is empty or none handles the
        /// event.
        /// </summary>
        public virtual bool ProcessChartDragging(ChartHitMouseEventArgs e)
        {
            bool result = false;
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                result = windowsContainers[i].ProcessChartDragging(e);
                if (result)
                    return result;
            }
            return result;
        }

        /// <summary>
        /// The finally block updates the cursor and tooltip in every case: handled, unhandled or a
        /// manager throwing.
        /// </summary>
        public virtual bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            try
            {
                bool result = false;
                for (int i = 0; i < windowsContainers.Count; i++)
                {
                    result = windowsContainers[i].ProcessMouseMove(e);
                    if (result)
                        return result;
                }
                return result;
            }
            finally
            {
                UpdateCursor(e);
                UpdateTooltip(e);
            }
        }

        public virtual bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            bool result = false;
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                result = windowsContainers[i].ProcessMouseDown(e);
                if (result)
                    return result;
            }
            return result;
        }

        /// <summary>
        /// Cursor and tooltip are updated here only when a manager handled the release.
        /// </summary>
        public virtual bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                if (windowsContainers[i].ProcessMouseUp(e))
                {
                    UpdateCursor(e);
                    UpdateTooltip(e);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null argument makes UpdateCursor hit-test the last stored mouse position, and makes
        /// UpdateTooltip clear the tooltip.
        /// </summary>
        public virtual void ProcessMouseLeave(EventArgs e)
        {
            NotifyMouseLeave(e);
            UpdateCursor(null);
            UpdateTooltip(null);
        }

        private void NotifyMouseLeave(EventArgs e)
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].ProcessMouseLeave(e);
        }

        public virtual void ProcessMouseEnter(EventArgs e)
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].ProcessMouseEnter(e);
        }

        public virtual bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            bool result = false;
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                result = windowsContainers[i].ProcessMouseDoubleClick(e);
                if (result)
                    return result;
            }
            return result;
        }

        public virtual bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            bool result = false;
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                result = windowsContainers[i].ProcessMouseClick(e);
                if (result)
                    return result;
            }
            return result;
        }

        public virtual bool ProcessMouseWheel(MouseEventArgs e)
        {
            bool result = false;
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                result = windowsContainers[i].ProcessMouseWheel(e);
                if (result)
                    return result;
            }
            return result;
        }

        /// <summary>
        /// Every manager gets the key, with no stop at the first; the cursor is then re-evaluated
        /// at the last mouse position.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].OnKeyDown(e);
            UpdateCursor(null);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].OnKeyUp(e);
            UpdateCursor(null);
        }

        /// <summary>
        /// Hook that returns false by default; OnMouseUp asks it with RightMouseUp and skips
        /// right-button release processing when it returns true.
        /// </summary>
        public virtual bool CancelAction(ChartAction context)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Managers are re-themed first; the context menu may already be null after Dispose.
        /// </summary>
        public virtual void ThemeChanged()
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].ThemeChanged();
            contextMenu?.ApplyTheme();
        }

        /// <summary>
        /// The icon is a static shared by all charts and is replaced each time this runs.
        /// </summary>
        public static void LoadResources()
        {
            lgTradeConnected = new AppHost.ThemedImage("i_messagebox.32x32_icon_info.png");
        }

        /// <summary>
        /// Метод для локализации текстовки
        /// </summary>
        public virtual void Localize()
        {
            for (int i = 0; i < windowsContainers.Count; i++)
                windowsContainers[i].LocalizeWindows();
        }

        /// <summary>
        /// Получает контекст-меню, соответствующее данному контролу
        /// </summary>
        public virtual ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            // Returns the first non-null menu a manager offers, otherwise GenericContextMenu.
            ContextMenuStrip cm = null;
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                cm = windowsContainers[i].GetContextMenu(e, chart);
                if (cm != null)
                    return cm;
            }
            return GenericContextMenu;
        }

        #region === Cursor and tooltip ===

        /// <summary>
        /// Set correct cursor for this control
        /// </summary>
        public virtual void UpdateCursor(ChartHitMouseEventArgs e = null)
        {
            // Without arguments a synthetic event at the stored mouse position is hit-tested; this
            // also refreshes the hover fields.
            if (e == null)
                e = HitTestMouse(new MouseEventArgs(MouseButtons.None, 0, mouseLocation.X, mouseLocation.Y, 0));

            Cursor newForm = null;
            try
            {
                newForm = GetCursor(e);
            }
            finally
            {
                // The cursor is changed, and a redraw requested, when a new non-null cursor
                // differs from the current one, or when no cursor is returned while the current
                // one is not Default. Because this runs in finally, a throwing GetCursor ends up
                // on the null path.
                if ((Cursor != newForm && newForm != null)
                    || (Cursor != Cursors.Default && newForm == null))
                {
                    // refresh
                    applicationClient.NeedRedraw = true;
                    Cursor = newForm;
                }

            }
        }

        /// <summary>
        /// Возвращает иконку курсора
        /// </summary>
        public virtual Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // The first manager returning a cursor wins; null means no manager asked for one.
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                Cursor cursor = windowsContainers[i].GetCursor(e);
                if (cursor != null)
                    return cursor;
            }
            return null;
        }

        /// <summary>
        /// Update tooltip for this control
        /// </summary>
        public virtual void UpdateTooltip(ChartHitMouseEventArgs e = null)
        {
            // Returns at the first non-empty tooltip a manager gives; the finally block then
            // applies the result only if it differs from the one shown.
            ChartTooltip newToolTip = null;
            try
            {
                if (e != null)
                {
                    for (int i = 0; i < windowsContainers.Count; i++)
                    {
                        for (int j = 0; j < windowsContainers[i].Windows.Count; j++)
                        {
                            newToolTip = windowsContainers[i].GetTooltip(e);
                            // AreDifferent against null serves as the "tooltip is present" test.
                            if (ChartTooltip.AreDifferent(newToolTip, null)) return;
                        }
                    }
                }
            }
            finally
            {
                if (ChartTooltip.AreDifferent(tooltip, newToolTip))
                {
                    tooltip = newToolTip;
                    if (ChartTooltip.AreDifferent(tooltip, null))
                    {
                        // The tooltip bounds are mapped to screen coordinates through the parent
                        // when there is one, otherwise through this control.
                        TooltipTypes.ToolTipR.Instance().SetToolTip(this, newToolTip.Text, newToolTip.Image, Parent != null ? Parent.RectangleToScreen(newToolTip.Bounds) : RectangleToScreen(newToolTip.Bounds), false, false);
                    }
                    else
                    {
                        TooltipTypes.ToolTipR.Instance().SetToolTip(this, string.Empty, true, false);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region === Getters ===

        /// <summary>
        /// Returns window object under the point
        /// </summary>
        public ChartWindow GetWindowAtPoint(Point pt)
        {
            // Windows are tested by LocationWindow, containers first, in list order; the first
            // match wins.
            for (int i = 0; i < windowsContainers.Count; i++)
                for (int j = 0; j < windowsContainers[i].Windows.Count; j++)
                    if (windowsContainers[i].Windows[j].LocationWindow.Contains(pt))
                        return windowsContainers[i].Windows[j];

            return null;
        }
        public ChartWindow FindWindowAtPoint2(int x, int y)
        {
            return FindWindowAtPoint3(new Point(x, y));
        }
        /// <summary>
        /// Tests each window's ClientRectangle instead of LocationWindow, and returns null rather
        /// than failing when the container list or a window list is null.
        /// </summary>
        public ChartWindow FindWindowAtPoint3(Point pt)
        {
            if (windowsContainers == null) return null;

            foreach (ChartWindowManager container in windowsContainers)
            {
                if (container.Windows != null)
                {
                    foreach (ChartWindow w in container.Windows)
                    {
                        if (w.ClientRectangle.Contains(pt))
                        {
                            return w;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает список интерактивных элементов
        /// </summary>
        public List<CrosshairRenderer> GetFlaggedRenderers()
        {
            // Collects visible crosshair renderers in the order general renderers, then each
            // window's window renderers and price renderers.
            List<CrosshairRenderer> interactiveRendererList = new List<CrosshairRenderer>();
            for (int i = 0; i < windowsContainers.Count; i++)
            {
                GetInteractiveRendererList(windowsContainers[i].GeneralRenderers, interactiveRendererList);
                for (int j = 0; j < windowsContainers[i].Windows.Count; j++)
                {
                    GetInteractiveRendererList(windowsContainers[i].Windows[j].WindowRenderers, interactiveRendererList);
                    GetInteractiveRendererList(windowsContainers[i].Windows[j].PriceRenderers, interactiveRendererList);
                }
            }
            return interactiveRendererList;
        }


        /// <summary>
        /// Заполняет переданный список элементами, отвечающими за отрисовку интерактивных элементов, найденных в renderers 
        /// </summary>
        private void GetInteractiveRendererList(List<ChartIndicatorBase> renderers, List<CrosshairRenderer> result)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                // Only renderers that are CrosshairRenderer instances with IsVisual set are added.
                if ((object)renderers[i] is CrosshairRenderer && ((object)renderers[i] as CrosshairRenderer).IsVisual)
                {
                    result.Add((object)renderers[i] as CrosshairRenderer);
                }
            }
        }

        /// <summary>
        /// Возвращает информацию о расположении ценовой шкалы на графике 
        /// </summary>
        public virtual LayoutInfo GetAdvancedChartPriceScaleLayoutInfo(Gr gr)
        {
            return null;
        }

        /// <summary>
        /// Temporarily lays every container out over the whole requested size, draws through
        /// DrawBitmap into a new bitmap, then restores the saved locations and lays out again. For
        /// example, a request for 800 by 600 lays each container out at (0, 0, 800, 600). On an
        /// exception the bitmap is disposed and null is returned.
        /// </summary>
        public virtual Bitmap ToBitmap(Size desiredSize)
        {
            Bitmap image = new Bitmap(desiredSize.Width, desiredSize.Height);
            try
            {
                List<Rectangle> rects = new List<Rectangle>();
                foreach (ChartWindowManager container in windowsContainers)
                {
                    rects.Add(container.LocationContainer);
                    container.LocationContainer = new Rectangle(0, 0, desiredSize.Width, desiredSize.Height);

                    container.LayoutWindows();
                }

                using (var graphics = Gr.FromImage(image))
                {
                    DrawBitmap(graphics);
                }

                // Restoring pairs rects[i] with windowsContainers[i], so it depends on the list
                // keeping the order it had when the rectangles were saved.
                for (int i = 0; i < rects.Count; i++)
                {
                    windowsContainers[i].LocationContainer = rects[i];
                    windowsContainers[i].LayoutWindows();
                }
            }
            catch (Exception)
            {
                image.Dispose();
                image = null;
            }

            return image;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The window managers (layouts) of the chart; each lays out and draws its windows.
        /// </summary>
        protected List<ChartWindowManager> windowsContainers;

        /// <summary>
        /// Draws the chart off screen and keeps the picture OnPaint shows.
        /// </summary>
        protected Assets.ChartEngine applicationClient;
        /// <summary>
        /// Gives derived and same-assembly code the engine, for example to set NeedRedraw.
        /// </summary>
        protected internal Assets.ChartEngine RenderTimer => applicationClient;
        protected In.ContextMenu contextMenu;
        /// <summary>
        /// Returned by GetContextMenu when no manager supplies a menu.
        /// </summary>
        protected ContextMenuStrip GenericContextMenu;
        protected string Guid_;
        protected string noDataMessage;
        protected internal string NoDataMessage { get { return noDataMessage; } set { noDataMessage = value; } }
        /// <summary>
        /// Icon drawn beside the no-data message; set by LoadResources.
        /// </summary>
        protected static AppHost.ThemedImage lgTradeConnected;
        /// <summary>
        /// Width and height last seen in OnResize; OnPaint blits exactly this area.
        /// </summary>
        protected int chartWidth;
        protected int chartHeight;
        /// <summary>
        /// Window under the mouse from the last HitTestMouse; null when the pointer is outside
        /// every window or has left the control.
        /// </summary>
        protected ChartWindow hoverWindow;
        protected Point mouseLocation;
        protected double mouseValueX;
        protected double mouseValueY;

        /// <summary>
        /// The time and the value under the mouse in the window it is over (HitTestMouse).
        /// </summary>
        public double HoverValueX => mouseValueX;
        public double HoverValueY => mouseValueY;
        protected bool isMouseInside;
        /// <summary>
        /// While true, DrawBitmap returns without drawing.
        /// </summary>
        protected bool m_bCalculateProcessing;
        /// <summary>
        /// Tooltip currently shown; UpdateTooltip compares new results against it to avoid setting
        /// the same one again.
        /// </summary>
        protected ChartTooltip tooltip;

        #endregion
    }

}
