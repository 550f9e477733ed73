using Assets;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Charting
{
    public partial class ChartWindow : IDisposable, ChartStyles.IThemeable, ChartContracts.IWindowInfo, App.Panels.IChartWindow
    {
        /// <summary>
        /// Установка цвета рамки окна графика
        /// </summary>
        /// <param name="color">Цвет рамки окна графика</param>
        public void SetBorderColor(Color color)
        {
            borderPen = ChartStyles.BrushCache.GetPen(color);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show border].
        /// </summary>
        /// <value><c>true</c> if [show border]; otherwise, <c>false</c>.</value>
        public bool ShowBorder
        {
            get => this.showBorder;
            set => this.showBorder = value;
        }

        /// <summary>
        /// Получение прямоугольника для заголовка окна и прямоугольника для кнопки сворачивания
        /// </summary>
        public void GetHeaderRectangles(out Rectangle WindowHeaderRectangle, out Rectangle collapserRectangle)
        {
            // if window header is supposed to be visible
            if (headerVisible)
            {
                // The header starts one pixel left of the left axis edge so it overlaps the axis
                // border; with no left axis it starts at the window edge.
                int left = windowRect.X + (this.leftOffset > 0 ? this.leftOffset - 1 : 0);
                int top = windowRect.Y;
                Rectangle valueRectangle = ClientRectangle;
                // get window header rectangle
                WindowHeaderRectangle = new Rectangle(left, top, valueRectangle.Width + 1, this.headerHeight);

                // if not the main window of chart
                if (!isMainWindow)
                {
                    // Non-main windows reserve a 20 pixel square-ish zone at the right end of the
                    // header for the collapse button; the main window cannot be collapsed, so it
                    // gets an empty rectangle.
                    collapserRectangle = new Rectangle(WindowHeaderRectangle.Right - 20, WindowHeaderRectangle.Y,
                        20, this.headerHeight);
                }
                else
                {
                    collapserRectangle = Rectangle.Empty;
                }
            }
            else
            {
                // With the header hidden both rectangles are empty, so callers subtracting the
                // collapser width get zero.
                Rectangle empty = collapserRectangle = Rectangle.Empty;
                WindowHeaderRectangle = empty;
            }
        }

        /// <summary>
        /// Gets the number of bars that fit into the window.
        /// </summary>
        /// <value>The number of bars that fit into the window.</value>
        public double VisibleBarCount => this.ClientRectangle.Width / this.xScale;

        /// <summary>
        /// Client area is the window minus axis/header offsets and the space reserved by docked
        /// elements; e.g. width 500, left 0, right 40, no docks gives 460.
        /// </summary>
        public Rectangle ClientRectangle => new Rectangle(
                    this.windowRect.X + this.leftOffset + this.dockLeft,
                    this.windowRect.Y + this.topOffset + dockTop,
                    this.windowRect.Width - this.leftOffset - this.rightOffset - dockLeft - dockRight,
                    this.windowRect.Height - this.topOffset - this.bottomOffset - dockTop - dockBottom);

        /// <summary>
        /// Получение всех отрисовщиков окна
        /// </summary>
        public IEnumerable<ChartIndicatorBase> AllRenderers => primaryRenderers.Union(renderers);

        /// <summary>
        /// Percent of the price range added as padding; the constructor sets 100.
        /// </summary>
        public double PaddingPercent
        {
            get => paddingPercent;
            set => this.paddingPercent = value;
        }

        public bool IsPlotEnabled
        {
            get => this.plotEnabled;
            set => this.plotEnabled = value;
        }

        /// <summary>
        /// Price scales and the tool manager are added to the renderer list in this order, which is
        /// also their draw order; any of them may be null and is then skipped.
        /// </summary>
        public ChartWindow(PriceScaleRenderer2 PriceScaleRenderer, ChartToolManager ToolsRenderer, PriceScaleRenderer2 leftPriceScaleRenderer)
        {
            showBorder = true;
            this.headerHeight = 22;
            this.minIndent = 1;
            this.maxIndent = 1;
            this.paddingPixels = 20d;
            this.renderCache = new RenderCache();
            primaryRenderers = new List<ChartIndicatorBase>();
            this.renderers = new List<ChartIndicatorBase>();
            paddingPercent = 100d;
            this.autoscaleEnabled = true;
            this.allowScroll = true;
            allowSelection = true;
            dockedElements = new List<ChartIndicatorBase>();
            this.intervalZoomSteps = new List<int>(12);
            this.fixedZoomSteps = new List<int>(12);
            // Initial horizontal scale of 6 pixels per bar is not in the common zoom steps, so the
            // first ApplyZoomMode snaps it to the nearest step (6 is present, 4 and 8 neighbour
            // it).
            this.xScale = 6;

            this.priceScale = PriceScaleRenderer;
            if (PriceScaleRenderer != null) { this.renderers.Add(PriceScaleRenderer); }
            this.leftPriceScale = leftPriceScaleRenderer;
            if (leftPriceScale != null) { this.renderers.Add(leftPriceScale); }
            this.toolsRenderer = ToolsRenderer;
            if (ToolsRenderer != null) { ToolsRenderer.window = this; this.renderers.Add(toolsRenderer); }

            leftOffset = 0;
            topOffset = 0;
            // Default right axis width until OnLayout receives a layout with the real axis width.
            rightOffset = 40;
            bottomOffset = 0;

            minValue = 0d;
            maxValue = 0d;

            // Called last so renderers already in the lists receive the current theme and the
            // border pen is set.
            this.ThemeChanged();
        }

        /// <summary>
        /// Scales are computed before layout, so yScale uses the client height from the previous
        /// layout pass.
        /// </summary>
        private void PrepareLayout(object advParams = null)
        {
            this.CalcScales();

            DrawParams layoutInfo = advParams as DrawParams;
            if (layoutInfo != null)
            {
                this.OnLayout(layoutInfo.LayoutInfo);
                // Resets the mode so renderers of this window draw normally regardless of what the
                // previous window used.
                layoutInfo.Properties[RenderKey.Mode] = DrawMode.Normal;
            }
        }

        /// <summary>
        /// Пересчет коэффициентов для перерасчета значений координат в мировые
        /// </summary>
        public virtual void CalcScales()
        {
            // A zero price range would divide by zero, so yScale becomes 0 and coordinate
            // conversion is effectively disabled until a range exists.
            if (maxValue == minValue)
            {
                yScale = 0;
                return;
            }

            // Pixels per price unit; e.g. height 300 and range 100..110 gives 30.
            yScale = this.ClientRectangle.Height / (maxValue - minValue);
        }
        /// <summary>
        /// Автомасштабирование
        /// </summary>
        public void Autoscale()
        {
            try
            {
                // get out if automatic window sizing is turned off
                if (!this.autoscaleEnabled && !this.autoscaleRequested) { return; }
                // after window sizing we should automatically reset the flag
                if (this.autoscaleRequested) { this.autoscaleRequested = false; }

                // Start values are sentinels; if no renderer reports a range they stay unchanged
                // and the current scale is kept.
                double min = double.MaxValue;
                double max = double.MinValue;

                // проходим по всем прорисовщикам графика
                double locMin;
                double locMax;
                foreach (var renderer in this.AllRenderers)
                {
                    // if <subrenderer is automatically sizable
                    if (renderer.UseInAutoscale && renderer.FindMinMax(out locMin, out locMax, this))
                    {
                        if (locMin < min) { min = locMin; }
                        if (locMax > max) { max = locMax; }
                    }
                }

                // calc coefficients
                if (min != double.MaxValue || max != double.MinValue)
                {
                    // A flat range (single price) is widened by the indents so the later padding
                    // and scale division have a non-zero span.
                    if (min == max)
                    {
                        min = min - this.minIndent;
                        max = max + this.maxIndent;
                    }
                    ExpandRangeWithHeader(ref min, ref max);

                    // The automatic range is stored separately so it can be restored after manual
                    // vertical scaling.
                    autoMinValue = minValue = min;
                    autoMaxValue = maxValue = max;
                }
            }
            catch (Exception ex)
            {
                // Any renderer failure leaves the previous range in place instead of breaking the
                // draw loop.
                Utils.LogException(ex);
            }
        }

        public void ExpandRangeByPadding(ref double min, ref double max)
        {
            if (min == max)
            {
                return;
            }

            // Uses the client width, unlike ExpandRangeWithHeader which uses height; gas is
            // paddingPixels converted to price units.
            double hei = this.ClientRectangle.Width / Math.Abs(max - min);
            double gas = this.paddingPixels / hei;
            min = min - gas;
            max = max + gas;
        }

        public void ExpandRangeWithHeader(ref double min, ref double max)
        {
            if (min == max)
            {
                return;
            }
            int tradeZoneHeightInPixels = 0;
            var tradingWindow = this.seriesGroup;
            // Extra 22 pixels are reserved when trade items or orders are shown, or always for a
            // sub-window, so their labels do not cover the data.
            if (tradingWindow != null && this.IsMainWindow
                && this.layout?.Chart?.OrdersRenderer?.Tools?.Count > 0
                || this is SubWindow)
            {
                tradeZoneHeightInPixels = 22;
            }
            // Padding in pixels divided by pixels per price unit; e.g. height 300, range 100,
            // padding 20 + 22 gives 14 price units added to each side.
            var gas = (this.paddingPixels + tradeZoneHeightInPixels) / (this.ClientRectangle.Height / Math.Abs(max - min));
            min = min - gas;
            max = max + gas;
        }

        /// <summary>
        /// Forces rescaling on next redraw
        /// </summary>
        public void RequestAutoscale()
        {
            autoscaleRequested = true;
        }

        /// <summary>
        /// Отрисовка окна графика
        /// </summary>
        public void DrawWindow(Graphics gr, ChartWindowManager windowsContainer, object advParams = null)
        {
            this.PrepareLayout(advParams);

            // draw all sub-renderers
            for (int num = 0; num < this.renderers.Count; num++)
            {
                try
                {
                    // In scales-only mode just the price axes are drawn.
                    if (!this.scalesOnly || this.renderers[num] is PriceScaleRenderer2)
                    {
                        this.renderers[num].Draw(gr, this, windowsContainer, advParams);
                    }
                }
                catch (Exception) { /* ignore all errors */ }
            }

            foreach (ChartIndicatorBase element in this.dockedElements)
                element.Draw(gr, this, windowsContainer, advParams);

            DrawParams layoutInfo = advParams as DrawParams;

            // then, render all collected pointers
            this.DrawAllPointers(gr, layoutInfo);

            // if window border is visible - draw it
            if (ShowBorder)
            {
                var rect = this.windowRect;
                DrawingHelper.DrawRectangle(gr, this.borderPen, rect, 1, 0, -1, 1);
            }
        }

        protected virtual void DrawAllPointers(Graphics gr, DrawParams par)
        {
            if (par == null)
            {
                return;
            }
            // Pointers collected during renderer drawing are drawn after all renderers so they
            // stay on top; they are cleared afterwards so they are not drawn again in the next
            // window.
            par.Pointers.Sort(new PointerComparer());
            foreach (var arrowData in par.Pointers)
            {
                ChartDrawingUtils.DrawPriceLabel(gr, this, arrowData.Converter != null ? arrowData.Converter.ToScale(arrowData.Price) : arrowData.Price, new SolidBrush(arrowData.BackColor), arrowData.Text,
                    null, new Pen(arrowData.BorderColor));
            }
            par.Pointers.Clear();
        }

        /// <summary>
        /// Расчет размеров прямоугольников некоторых отрисовщиков графика
        /// </summary>
        public virtual void OnLayout(LayoutInfo info = null)
        {
            // get the renderer responsible for rendering window header
            var wndhdr = this.FindPrimaryRenderer<PlateToolbar>();

            // if window header is visible
            if ((wndhdr != null && !wndhdr.IsEmpty) || this is SubWindow)
            {
                this.headerVisible = true;
                // calc size of window header
                if (!this.isMainWindow)
                {
                    // Sub-windows draw their header inside the client area, so only ordinary
                    // secondary windows push the content down by the header height.
                    this.topOffset = this is SubWindow ? 0 : this.headerHeight;
                }
            }
            else // else - set window header size to 0
            {
                this.topOffset = 0;
                this.headerVisible = false;
            }

            // set width of right price axis
            this.rightOffset = info == null ? lastPriceAxisWidth : info.PriceScaleWidth;
            if (info != null)
                // and width of left axis
                this.leftOffset = info.LeftAxisWidth;

            var valueRectangle = ClientRectangle;
            // calc size of right window price axis
            if (this.priceScale != null)
            {
                // The axis sits to the right of the client area and is shortened by 16 pixels at
                // the bottom.
                this.priceScale.Rectangle = new Rectangle(valueRectangle.Right, valueRectangle.Y - this.topOffset,
                    this.rightOffset, valueRectangle.Height - 12 - 4);
            }

            // calc size of left window price axis
            if (leftPriceScale != null && info != null)
            {
                // turn off left price axis if needed
                if (this.isMainWindow == true)
                {
                    // On the main window the left axis is shown only in both-axes mode when it is
                    // not limited to sub-windows.
                    if (!info.LeftAxisOnSubWindows && info.BothAxes)
                    {
                        leftPriceScale.Visible = true;
                        leftPriceScale.Rectangle = new Rectangle(0, valueRectangle.Y - this.topOffset, info.LeftAxisWidth, valueRectangle.Height + this.topOffset);
                    }
                    else
                    {
                        leftPriceScale.Visible = false;
                    }
                }
                else
                {
                    if (info.BothAxes || info.LeftAxisOnSubWindows) // both axis or left axis on sub windows
                    {
                        leftPriceScale.Visible = true;
                        leftPriceScale.Rectangle = new Rectangle(0, valueRectangle.Y - this.topOffset, info.LeftAxisWidth, valueRectangle.Height + this.topOffset);
                    }
                    else
                    {
                        leftPriceScale.Visible = false;
                    }
                }
            }

            // if window header is visible
            if (wndhdr != null && wndhdr.IsEmpty == false)
            {
                // get header rectangle and rectangle for collapse button
                Rectangle rcHeader, R;
                this.GetHeaderRectangles(out rcHeader, out R);
                // set actual rectangle for window header
                wndhdr.Bounds = new Rectangle(rcHeader.X - 1, rcHeader.Y, rcHeader.Width - R.Width, this.headerHeight);
            }

            // Docked zones are computed after the offsets are set, because they are reserved from
            // the resulting client area.
            this.LayoutDockedElements();

            // finally, set new status bar width
            if (info != null) lastPriceAxisWidth = info.PriceScaleWidth;
        }

        private void LayoutDockedElements()
        {
            // With no docked elements the previous dock sizes are kept rather than zeroed.
            if (this.dockedElements.Count == 0) return; 

            // Docks are zeroed first so ClientRectangle below gives the full area before
            // reservation.
            this.dockTop = 0;
            this.dockBottom = 0;
            this.dockLeft = 0;
            this.dockRight = 0;

            var innerRect = this.ClientRectangle;

            var area = DockingLayoutManager.ReserveDockedZone(innerRect, this.dockedElements);

            // Each dock size is how far the reserved area edge moved in from the full client edge.
            dockTop += area.Top - innerRect.Top;
            dockBottom += innerRect.Bottom - area.Bottom;
            dockLeft += area.Left - innerRect.Left;
            dockRight += innerRect.Right - area.Right;
        }

        /// <summary>
        /// Выдача общего контекстного меню окна хоста
        /// </summary>
        public virtual ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            ContextMenuStrip menu = null;
            // The first renderer that offers a menu wins; order follows AllRenderers.
            foreach (var renderer in this.AllRenderers)
            {
                menu = renderer.GetContextMenu(e, chart);

                if (menu != null)
                    break;
            }
            return menu;
        }

        #region  Implementation of IDisposable

        /// <summary>
        /// освобождение ресурсов
        /// </summary>
        public virtual void Dispose()
        {
            // Fields are cleared before disposing so renderers disposing themselves cannot reach
            // the scales through this window.
            this.renderCache = null;
            layout = null;
            priceScale = null;
            leftPriceScale = null;

            // clean up all sub-renderers
            foreach (var renderer in this.AllRenderers)
            {
                renderer.Dispose();
            }
            this.renderers.Clear();
            this.primaryRenderers.Clear();

            dockedElements.Clear();
        }

        #endregion

        /// <summary>
        /// Украшение окна графика к новой теме
        /// </summary>
        public virtual void ThemeChanged()
        {
            // update theme on all sub-renderers
            foreach (var renderer in this.AllRenderers)
            {
                renderer.ThemeChanged();
            }

            this.SetBorderColor(ThemeManager.Instance.ActiveTheme.Colors.Chart_WindowBorderColor);
        }

        /// <summary>
        /// Метод для перекладки текста
        /// </summary>
        /// <remarks>Вызывать при смене языка</remarks>
        public void LocalizeRenderers()
        {
            // apply new texts to all sub-renderers
            foreach (var renderer in this.AllRenderers)
            {
                renderer.Localize();
            }
        }

        public List<T> GetRenderers<T>() where T : ChartIndicatorBase
        {
            // Matches the exact type only; subclasses of T are not returned.
            return this.renderers.Where(x => x.GetType() == typeof(T)).Cast<T>().ToList();
        }

        public T FindRendererOfType<T>() where T : ChartIndicatorBase
        {
            return renderers.FirstOrDefault(x => x.GetType() == typeof(T)) as T;
        }

        public T FindPrimaryRenderer<T>() where T : ChartIndicatorBase
        {
            return this.primaryRenderers.FirstOrDefault(x => x.GetType() == typeof(T)) as T;
        }

        #region Zoom implementation
        /// <summary>
        /// текущий тип шкалирования
        /// </summary>
        public ZoomMode ZoomState => this.currentZoomMode;

        public void ApplyZoomMode(Charting3.TimeFrameInfo tfi, Font font)
        {
            ZoomMode zoomMode = ZoomMode.scsUseCommon;
            if (tfi != null && tfi.GetKind() == SelectionKind.Cluster)
            {
                zoomMode = ZoomMode.scsUseTickChart;
            }
            else if (tfi != null && tfi.GetKind() == SelectionKind.Profile)
            {
                zoomMode = ZoomMode.scsUseIntervalMsChart;
            }
            else if (this.currentZoomMode == ZoomMode.AdvancedDiagram)
            {
                zoomMode = this.currentZoomMode;
            }

            if (zoomMode == ZoomMode.scsUseIntervalMsChart)
            {
                List<int> zoomIntervals = new List<int>();
                int margin = 100;
                try
                {
                    if (tfi != null)
                    {
                        // One market-profile row: a letter for each of the profile's periods in a bar
                        // and the marker. For a non-positive bar count with no bars per period the
                        // negated count is used; otherwise bars are rounded up per period, e.g. 10 over
                        // 3 gives 4.
                        Charting3.ProfileAnalysis profile = (Charting3.ProfileAnalysis)tfi.Mode;
                        int barsInInterval = tfi.Period;
                        int barsInTimeFrame = Charting3.TimeFrameInfo.GetFilterSeconds(profile.BuildFromPeriod, profile.BuildFromPeriodValue) / 60;
                        int countOfUnitsInOneTickBar = barsInInterval < 0 && barsInTimeFrame == 0 ? -barsInInterval : (int)Math.Ceiling((double)barsInInterval / barsInTimeFrame);
                        StringBuilder sb = new System.Text.StringBuilder();
                        for (int i = 0; i < countOfUnitsInOneTickBar; i++)
                        {
                            sb.Append(ChartSeries2.GetProfileChar(i));
                        }
                        sb.Append('>');

                        // The step base is the pixel width of the widest profile row of characters
                        // plus the marker, so a bar column fits its text; it stays 100 on failure.
                        using (var bmp = new Bitmap(1, 1))
                        using (Graphics gr = Graphics.FromImage(bmp))
                        {
                            margin = (int)Math.Ceiling((double)gr.MeasureString(sb.ToString(), font).Width);
                        }
                    }
                }
                catch { }

                // Interval steps mirror the count of common steps, growing by 5 pixels each.
                for (int index = 0; index < commonZoomSteps.Count; ++index)
                {
                    zoomIntervals.Add(margin + index * 5);
                }
                this.intervalZoomSteps = zoomIntervals;
            }

            //Устанавливаем новое значение интервалов при смене типа шкалирования
            int newXScaleIndex = this.ZoomSteps.IndexOf((int)this.xScale);
            this.currentZoomMode = zoomMode;
            if (newXScaleIndex == -1) { newXScaleIndex = this.ZoomSteps.IndexOf((int)this.xScale); }
            if (newXScaleIndex == -1) { newXScaleIndex = 0; }

            if (newXScaleIndex < this.ZoomSteps.Count)
            {
                this.SetZoomScale(this.ZoomSteps[newXScaleIndex]);
            }
        }

        public void SetFixedZoomSteps(int startZoom, int step)
        {
            fixedZoomSteps.Clear();
            this.currentZoomMode = ZoomMode.AdvancedDiagram;

            var curDelta = startZoom;
            // Fills exactly the capacity set in the constructor (12) with an arithmetic sequence
            // from startZoom.
            for (int index = 0; index < this.fixedZoomSteps.Capacity; ++index)
            {

                fixedZoomSteps.Add(curDelta);
                curDelta += step;

            }
        }

        public List<int> ZoomSteps
        {
            get
            {
                switch (this.currentZoomMode)
                {
                    case ZoomMode.scsUseIntervalMsChart: return IntervalZoomSteps;
                    case ZoomMode.scsUseTickChart: return tickZoomSteps;
                    case ZoomMode.AdvancedDiagram: return this.fixedZoomSteps;
                    default: return commonZoomSteps;
                }
            }
        }

        public virtual void ZoomIn()
        {
            // If the current scale is not in the list IndexOf is -1, so zooming in goes to the
            // first step and zooming out does nothing.
            int index = this.ZoomSteps.IndexOf((int)this.xScale);
            index += 1;
            if (index < this.ZoomSteps.Count)
            {
                this.SetZoomScale(this.ZoomSteps[index]);
            }
        }

        public virtual void ZoomOut()
        {
            int index = this.ZoomSteps.IndexOf((int)this.xScale);
            index -= 1;
            if (index >= 0)
            {
                this.SetZoomScale(this.ZoomSteps[index]);
            }
        }

        public virtual void ZoomX(double delta)
        {

        }

        public virtual void ZoomY(double delta)
        {

        }

        public virtual void ZoomToCursor(double delta, Point cursor)
        {

        }

        public virtual void ZoomToRectangle(Rectangle rect)
        {

        }

        List<int> IntervalZoomSteps => this.intervalZoomSteps;

        /// <summary>
        /// скорректировать новое масштабирование
        /// </summary>
        public void SetZoomScale(int newXScale)
        {
            //new scale is less then max
            if (newXScale > this.ZoomSteps[ZoomSteps.Count - 1])
            {
                newXScale = this.ZoomSteps[ZoomSteps.Count - 1];
            }

            if (newXScale < this.ZoomSteps[0])
            {
                newXScale = this.ZoomSteps[0];
            }

            if (this.ZoomSteps.IndexOf(newXScale) == -1)
            {
                int index = 0;
                int maxDelta = Math.Abs(this.ZoomSteps[0] - newXScale);
                for (int index1 = 1; index1 < this.ZoomSteps.Count; index1++)
                {
                    int num = Math.Abs(this.ZoomSteps[index1] - newXScale);
                    if (num < maxDelta)
                    {
                        maxDelta = num;

                        index = index1;
                    }
                }

                newXScale = this.ZoomSteps[index];
            }

            this.xScale = newXScale;
        }

        /// <summary>
        /// проверка возможности увелишения
        /// </summary>
        public virtual bool CanZoomIn => this.xScale < this.ZoomSteps[ZoomSteps.Count - 1];

        /// <summary>
        /// проверка возможности уменьшения
        /// </summary>
        public virtual bool CanZoomOut => this.xScale > this.ZoomSteps[0];

        public void ResetZoom()
        {
            this.SetZoomScale(this.ZoomSteps[0]);
        }
        #endregion

        public virtual bool IsContainX(ChartSeries serie, int i)
        {

            // A bar is visible when it lies in the window ending at lastBarIndex; e.g. last 100
            // with 30 visible bars covers 71..100.
            return (this.lastBarIndex - this.VisibleBarCount < i && i <= this.lastBarIndex);
        }

        /// <summary>
        /// Установка вертикального масштаба
        /// </summary>
        public virtual void SetMinMaxScale(double newFmaxFloatY, double newFminFloatY, ValueConverter converter = null, bool forceSet = false)
        {
            // Ranges over 100000000 in price or display units are rejected silently, leaving the
            // previous scale.
            if (Math.Abs(newFmaxFloatY) < 100000000 && Math.Abs(newFminFloatY) < 100000000)
            {
                if (converter != null && (Math.Abs(converter.ToDisplayValue(newFmaxFloatY)) > 100000000 || Math.Abs(converter.ToDisplayValue(newFminFloatY)) > 100000000))
                {
                    return;
                }
                maxValue = newFmaxFloatY;
                minValue = newFminFloatY;
                this.CalcScales();
            }
        }

        public virtual void ResetScales(Scaler scaler)
        {
        }

        public virtual bool MoveX(double delta)
        {
            return false;
        }

        public virtual bool MoveY(double delta)
        {
            return false;
        }

        Rectangle ChartContracts.IWindowInfo.WindowRectangle => ClientRectangle;

        double ChartContracts.IWindowInfo.HighestPrice => this.maxValue;

        double ChartContracts.IWindowInfo.LowestPrice => this.minValue;

        bool ChartContracts.IWindowInfo.IsMainWindow => this.isMainWindow;

        // The same window as the scripts' chart API reads it (Runtime.Script.Charts.Window).
        Rectangle App.Panels.IChartWindow.WindowRectangle => ClientRectangle;

        double App.Panels.IChartWindow.HighestPrice => this.maxValue;

        double App.Panels.IChartWindow.LowestPrice => this.minValue;

        public int WindowNumber => this.layout != null ? this.layout.Windows.IndexOf(this) : -1;

        public void KeepPriceAt(double followPrice, ValueConverter converter)
        {
            //center
            double center = followPrice;
            //coordinates
            double max = maxValue;
            double min = minValue;

            //distowMax
            double distowMax = (max + min) / 2 - center;

            double newMax = max - distowMax;
            double newMin = min - distowMax;

            SetMinMaxScale(newMax, newMin, converter);
        }

        static ChartWindow()
        {
            // Steps are pixels per bar and must be ascending, since zoom limits use the first and
            // last items.
            commonZoomSteps = new List<int>(new[] { 1, 2, 3, 4, 6, 8, 12, 16, 25, 50, 100, 200 });
            tickZoomSteps = new List<int>(new[] { 70, 75, 80, 85, 90, 95, 100, 105, 110, 115, 120, 125 });
        }
            #region Fields

        protected bool showBorder;
        protected Pen borderPen;
        protected bool headerVisible;
        protected int headerHeight;

        protected int leftOffset;
        protected internal int topOffset;
        protected int rightOffset;
        protected int bottomOffset;
        protected int dockLeft;
        protected int dockTop;
        protected int dockRight;
        protected int dockBottom;
        protected internal bool isMainWindow;

        /// <summary>
        /// Pixels per bar.
        /// </summary>
        protected double xScale;

        /// <summary>
        /// Pixels per value unit (CalcScales).
        /// </summary>
        protected double yScale;

        /// <summary>
        /// The value range the window shows, bottom to top.
        /// </summary>
        protected double cMinFloatY;
        protected double cMaxFloatY;
        protected double autoMinValue;
        protected double autoMaxValue;
        protected double minIndent;
        protected double maxIndent;
        protected double paddingPixels;
        protected double paddingPercent;
        protected bool plotEnabled;
        protected RenderCache renderCache;
        protected List<ChartIndicatorBase> primaryRenderers;
        protected List<ChartIndicatorBase> renderers;
        protected internal List<ChartIndicatorBase> dockedElements;
        protected bool autoscaleEnabled;
        protected bool autoscaleRequested;
        protected bool allowScroll;
        protected bool allowSelection;
        protected bool scalesOnly;
        protected List<int> intervalZoomSteps;
        protected List<int> fixedZoomSteps;
        protected static List<int> commonZoomSteps;
        protected static List<int> tickZoomSteps;
        protected PriceScaleRenderer2 priceScale;
        protected PriceScaleRenderer2 leftPriceScale;
        protected ChartToolManager toolsRenderer;
        protected WindowSeriesGroup seriesGroup;

        /// <summary>
        /// The window manager that holds this window.
        /// </summary>
        protected internal ChartWindowManager layout;
        protected internal int lastPriceAxisWidth;
        protected ZoomMode currentZoomMode;

        /// <summary>
        /// Index of the bar at the right edge of the client area.
        /// </summary>
        protected double lastBarIndex;

        protected double minValue
        {
            get { return cMinFloatY; }
            set { cMinFloatY = value; }
        }

        protected double maxValue
        {
            get { return cMaxFloatY; }
            set { cMaxFloatY = value; }
        }

        #endregion

        #region Layout by the window manager

        /// <summary>
        /// The window's place in its manager (the manager stacks the windows in it).
        /// </summary>
        public Rectangle mgrRectangle;
        public bool mgrIsVisible = true;
        public bool mgrShowHeader;
        public int mgrHeaderHeight;
        public bool mgrCollapsed;

        /// <summary>
        /// A fixed window can't be collapsed or resized with the splitter.
        /// </summary>
        public bool mgrIsFixed;

        protected Rectangle windowRect => mgrRectangle;

        /// <summary>
        /// Renderers drawn in this window after its own (zoom buttons, ...).
        /// </summary>
        public List<ChartIndicatorBase> OverlayRenderers => renderers;

        #endregion

        #region The window as the chart's parts see it

        protected ICoordinateMapper converter;
        protected bool inverted;

        /// <summary>
        /// Maps data to screen and back in this window (bars and times along x, values along y).
        /// The chart sets it; the other names below are the same converter.
        /// </summary>
        public ICoordinateMapper Converter
        {
            get { return converter; }
            set { converter = value; }
        }

        public ICoordinateMapper PointsConverter
        {
            get { return converter; }
            set { converter = value; }
        }

        public ICoordinateMapper Scale => converter;
        public ICoordinateMapper Scaler => converter;
        public ICoordinateMapper Axes => converter;
        public ICoordinateMapper Mapper => converter;
        public ICoordinateMapper PriceArea => converter;
        public ICoordinateMapper PriceScaler => converter;
        public ICoordinateMapper ValueAxis => converter;
        public ICoordinateMapper YAxis => converter;
        public ICoordinateMapper YScaler => converter;
        public ICoordinateMapper CoordinateConverter => converter;
        public ICoordinateMapper DrawingInfo => converter;
        public ICoordinateMapper FastReverseTimeScale => converter;
        public ICoordinateMapper PositionToPixels => converter;
        public ICoordinateMapper valueConvert => converter;
        public ICoordinateMapper scaler => converter;
        public ICoordinateMapper fie { get { return converter; } set { converter = value; } }
        public ICoordinateMapper ffb => converter;

        /// <summary>
        /// Index of the bar at the right edge of the plot.
        /// </summary>
        public int LastBar
        {
            get { return (int)lastBarIndex; }
            set { lastBarIndex = value; }
        }

        /// <summary>
        /// A scroll asked for while the chart is busy; the chart applies it on its next paint.
        /// </summary>
        public int? PendingLastBar { get; set; }

        /// <summary>
        /// Index of the bar at the left edge of the plot.
        /// </summary>
        public int FirstIndex => (int)(lastBarIndex - VisibleBarCount + 1);

        /// <summary>
        /// Pixels per bar.
        /// </summary>
        public double BarWidth { get { return xScale; } set { xScale = value; } }
        public double BarSpacing => xScale;
        public double FastBarSpace => xScale;
        public double barWidthPixel => xScale;

        public double ScaleX
        {
            get { return xScale; }
            set { xScale = value; }
        }

        public int XScale => (int)xScale;

        public double CellSizeWidth
        {
            get { return xScale; }
            set { xScale = value; }
        }

        /// <summary>
        /// Pixels per value unit.
        /// </summary>
        public double PixelsPerPrice => yScale;
        public double ScaleY => yScale;
        public double YScale => yScale;

        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public double Maximum { get { return maxValue; } set { maxValue = value; } }
        public double Minimum { get { return minValue; } set { minValue = value; } }
        public double PriceMax { get { return maxValue; } set { maxValue = value; } }
        public double PriceMin { get { return minValue; } set { minValue = value; } }
        public double MaxPrice => maxValue;
        public double MinPrice => minValue;
        public double MaxY => maxValue;
        public double MinY => minValue;
        public double MaxValueForRediwie => maxValue;
        public double MinValueForRediwie => minValue;

        /// <summary>
        /// The current value range, e.g. for a converter that maps it linearly.
        /// </summary>
        public void GetMinMaxPrice(ref double min, ref double max)
        {
            min = minValue;
            max = maxValue;
        }

        public void AddPixelPadding(ref double min, ref double max)
        {
            ExpandRangeByPadding(ref min, ref max);
        }

        public Rectangle Bounds { get { return windowRect; } set { mgrRectangle = value; } }
        public int ClientX => ClientRectangle.X;
        public int fhe => ClientRectangle.X;
        public int fhf => ClientRectangle.Y;

        /// <summary>
        /// Width of the right price scale.
        /// </summary>
        public int PriceAxisWidth => rightOffset;
        public int PriceScaleWidth => rightOffset;
        public int ScaleWidth => rightOffset;
        public int RightMarginWidth => rightOffset;
        public int LeftScaleWidth => leftOffset;

        public int LeftIndent
        {
            get { return leftOffset; }
            set { leftOffset = value; }
        }

        /// <summary>The height of a chart panel header in the window, by which the zoom buttons place
        /// themselves (ZoomButtonsRenderer): the chart's windows have none, so the buttons keep their own
        /// margin at the right edge (the window's header, headerHeight, is not one).</summary>
        public int ChartPanelHeaderHeight { get; }

        public bool IsMain
        {
            get { return isMainWindow; }
            set { isMainWindow = value; }
        }

        public bool IsMainWindow => isMainWindow;
        public bool IsPriceWindow => isMainWindow;

        public bool Auto
        {
            get { return autoscaleEnabled; }
            set { autoscaleEnabled = value; }
        }

        public bool AutoScale
        {
            get { return autoscaleEnabled; }
            set { autoscaleEnabled = value; }
        }

        /// <summary>
        /// Values grow downwards.
        /// </summary>
        public bool Inverted
        {
            get { return inverted; }
            set { inverted = value; }
        }

        public bool IsInverted => inverted;

        /// <summary>
        /// The value range is fixed by the user: neither autoscale nor dragging the scale changes it.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// The window follows new bars: the last bar stays at the right edge.
        /// </summary>
        public bool StickToEnd { get; set; }

        /// <summary>
        /// The user's space to the right of the last bar is kept when bars come in.
        /// </summary>
        public bool KeepRightOffset { get; set; }

        /// <summary>
        /// The next paint centres the value range on the last price.
        /// </summary>
        public bool Recenter { get; set; }

        public bool DrawCrossHair { get; set; } = true;

        public bool Collapsed { get { return mgrCollapsed; } set { mgrCollapsed = value; } }
        public bool IsCollapsed => mgrCollapsed;

        public PriceScaleRenderer2 PriceScale => priceScale;
        public PriceScaleRenderer2 ScaleRenderer => priceScale;
        public PriceScaleRenderer2 LeftPriceScale => leftPriceScale;

        /// <summary>
        /// Renderers of the window in drawing order.
        /// </summary>
        public List<ChartIndicatorBase> Renderers => renderers;

        /// <summary>
        /// The window's header and its information plates (data box, ...).
        /// </summary>
        public List<ChartIndicatorBase> Plates => primaryRenderers;

        public ChartToolManager Tools => toolsRenderer;
        public ChartToolManager ToolManager => toolsRenderer;
        public ChartToolManager ToolsController => toolsRenderer;

        public WindowSeriesGroup SeriesGroup
        {
            get { return seriesGroup; }
            set { seriesGroup = value; }
        }

        public ChartWindowManager Container
        {
            get { return layout; }
            set { layout = value; }
        }

        public ChartWindowManager Layout => layout;

        /// <summary>
        /// The main chart that owns the window (windows of the main chart's layout).
        /// </summary>
        public AdvancedChartControl Host => layout?.Chart;
        public AdvancedChartControl Chart => layout?.Chart;
        public AdvancedChartControl Owner => layout?.Chart;
        public AdvancedChartControl Control => layout?.Chart;
        public AdvancedChartControl fid => layout?.Chart;

        public bool HasMainSeries => Chart?.CurrentSeries != null;

        public PlateToolbar TitleArea => FindPrimaryRenderer<PlateToolbar>();

        public T GetRenderer<T>() where T : ChartIndicatorBase
        {
            return FindRendererOfType<T>();
        }

        #endregion

        #region Seen from the chart control

        public bool IsVisible { get => mgrIsVisible; set => mgrIsVisible = value; }
        public Rectangle LocationWindow => windowRect;
        public List<ChartIndicatorBase> WindowRenderers => renderers;

        /// <summary>
        /// Renderers the control draws straight on the screen over the chart's picture on every
        /// paint, not into the picture: the window's plates (data box, info windows, ruler, the
        /// plate toolbar), which DrawWindow leaves out.
        /// </summary>
        public List<ChartIndicatorBase> PriceRenderers => primaryRenderers;

        /// <summary>
        /// Maps screen pixels to the window's units (x: bar position, y: value).
        /// </summary>
        public ScaleConverter ScaleConverter => new ScaleConverter(this);

        #endregion
    }
}
