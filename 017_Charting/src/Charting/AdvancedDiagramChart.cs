/*
 * Builds a chart control with one docked window manager that holds a single main window. That
 * window gets no price scale or tool manager, and its points converter is an
 * IdentityCoordinateConverter. The constructor runs InitWindows before ThemeChanged, so the layout
 * exists before the background brush is created. AssignSeriesToAll stores the current series,
 * which HasCorrectData and CheckAndSeti1 then read. Scrolling through CheckAndSeti1 moves the main
 * window's last-bar index only while the visible span still fits inside the series. Each paint
 * fills the manager's layout rectangle with the background before base drawing runs.
 */
using Assets;
using com.TalnoNor.Trading.util;
using System;
using System.Drawing;
using System.Windows.Forms;
using PriceConverter = Charting.IdentityCoordinateConverter;

namespace Charting
{
    [AdvancedControls.ComponentName("AdvancedDiagramChart")]
    public partial class AdvancedDiagramChart : AdvancedChartBase, ChartControl
    {
        /// <summary>
        /// Цвет очистки фона
        /// </summary>
        public virtual Color ClearColor
        {
            // Only the colour of the existing brush changes. Any exception is swallowed, for
            // example when ThemeChanged could not create the brush.
            set
            {
                try
                {
                    this.backgroundBrush.Color = value;
                }
                catch
                {

                }
            }
        }

        public ChartInputHandler ActionProcessor => actionProcessor;

        protected ChartSeries SelectedSeries => currentSeries;

        /// <summary>
        /// Stores the series first, so HasCorrectData and CheckAndSeti1 see it. Then shared
        /// renderers, main-window renderers and plates get it, in that order.
        /// </summary>
        public void AssignSeriesToAll(ChartSeries serie)
        {
            this.currentSeries = serie;

            foreach (var item in this.windowsManager.SharedRenderers)
            {
                this.AssignSeriesToRenderer(item, serie);
            }

            foreach (var item in this.mainWindow.Renderers)
            {
                this.AssignSeriesToRenderer(item, serie);
            }

            foreach (var item in this.mainWindow.PriceRenderers)
            {
                this.AssignSeriesToRenderer(item, serie);
            }
        }

        /// <summary>
        /// A group takes the series itself before its elements do. Recursion reaches nested groups
        /// at any depth.
        /// </summary>
        public void AssignSeriesToRenderer(ChartIndicatorBase renderer, ChartSeries serie)
        {
            renderer.Series = serie;
            ChartElementGroup groupRender = renderer as ChartElementGroup;
            if (groupRender != null)
            {
                foreach (var subRender in groupRender.Elements)
                {
                    this.AssignSeriesToRenderer(subRender, serie);
                }
            }
        }

        public AdvancedDiagramChart()
        {
            this.InitWindows();

            this.ThemeChanged();
        }

        /// <summary>
        /// The input handler must exist before the zoom-button renderer, which takes it. The zoom
        /// buttons and scroll bar are created hidden.
        /// </summary>
        protected virtual void InitWindows()
        {
            windowsManager = new DockedChartWindowManager();
            // This 100x100 size is only a start; LayoutWindowsContainers replaces it with the
            // control size.
            windowsManager.LayoutRect = new Rectangle(0, 0, 100, 100);

            windowsContainers.Add(windowsManager);

            // init 1st window in array
            mainWindow = this.AdvancedChartWindowFactory(null, null);
            // When OnLayout runs without LayoutInfo, it uses lastPriceAxisWidth as the right
            // offset, so zero leaves no price-axis strip.
            this.mainWindow.lastPriceAxisWidth = 0;
            this.mainWindow.PointsConverter = new PriceConverter();

            // add 1st window to containers main window 
            windowsManager.MainWindow = mainWindow;
            windowsManager.Windows.Add(mainWindow);

            actionProcessor = new ChartInputHandler(this);
            windowsManager.scaleButton = new ZoomButtonsRenderer(this.actionProcessor);
            windowsManager.scaleButton.Visible = false;

            windowsManager.scrollBar = this.AdvancedChartScrollerRendererFactory(this);
            windowsManager.scrollBar.Visible = false;
        }

        /// <summary>
        /// Override point for the window type; the base version passes no left price scale.
        /// </summary>
        protected virtual ChartWindow AdvancedChartWindowFactory(PriceScaleRenderer2 priceScaleRenderer, ChartToolManager toolsRenderer)
        {
            return new ChartWindow(priceScaleRenderer, toolsRenderer, null);
        }

        protected virtual ChartScrollBar AdvancedChartScrollerRendererFactory(ChartControl chart)
        {
            return new ChartScrollBar(chart);
        }

        public override void LayoutWindowsContainers()
        {
            // Resized before the base layout runs, so the base lays windows out in the current
            // control size.
            windowsManager.LayoutRect.Width = chartWidth - 0;
            windowsManager.LayoutRect.Height = chartHeight - 0;

            base.LayoutWindowsContainers();
        }

        public override void DrawBitmap(Graphics gr)
        {
            // The background must go first, or it would cover what base drawing paints.
            this.DrawBackground(gr);

            base.DrawBitmap(gr);
        }

        protected virtual void DrawBackground(Graphics gr)
        {
            gr.FillRectangle(this.backgroundBrush, windowsManager.LayoutRect);
        }

        public override void ThemeChanged()
        {
            try
            {
                // A new brush is made on every theme change. If reading the theme throws, the
                // previous brush stays.
                this.backgroundBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_BackgroundColor);
            }
            catch
            {

            }

            base.ThemeChanged();
        }

        protected override void Dispose(bool disposing)
        {
            currentSeries = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Needs a series with both Count and Length positive; otherwise the chart treats its data
        /// as unusable.
        /// </summary>
        public override bool HasCorrectData => currentSeries != null && currentSeries.Count > 0 && currentSeries.Length > 0;

        /// <summary>
        /// проверка, что новое значение i1  допустимо 
        /// и его коррекция при необходимости
        /// </summary>
        /// <param name="newI1">новое значение of i1</param>
        /// <returns>true - если смещение допустимо, иначе false </returns>
        /// <remarks>Проверяется ТОЛЬКО основное графисческое окно</remarks>
        public virtual bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight = false, ChartWindow window = null, ChartSeries series = null, bool allowAddNewBars = false, bool isScrolling = false)
        {
            // Only the main window is checked. The other optional parameters are not read here.
            if (newI1 < 0)
            {
                return false;
            }

            if (this.currentSeries == null)
            {
                return false;
            }

            // The fractional visible count is used. For example, with Count 100 and 40.5 visible
            // bars, 60 fails (100.5 > 100) and 59 passes.
            if ((newI1 + mainWindow.VisibleBarCount) > this.currentSeries.Count)
            {
                return false;
            }
            // While scrolling, the index is parked in PendingLastBar for the next paint instead of
            // being set at once. The int cast truncates, so 59.7 becomes 59.
            if (isScrolling)
            {
                this.mainWindow.PendingLastBar = (int)newI1;
            }
            else
            {
                this.mainWindow.LastBar = (int)newI1;
            }
            return true;
        }

        ChartWindow ChartControl.MainWindow => mainWindow;

        int ChartControl.BarsToRight => 0;

        public virtual void ZoomIn()
        {
            mainWindow?.ZoomIn();
        }

        public virtual void ZoomOut()
        {
            mainWindow?.ZoomOut();
        }

        public virtual void ZoomToRectangle(Rectangle rect, Point startPoint)
        {
        }

        ChartWindowManager ChartControl.WindowsContainer => windowsManager;

        ChartScaleSettings ChartControl.priceScaleRendererSettings => null;

        GridSettings ChartControl.timeScaleRendererSettings => null;

        Rectangle ChartControl.TimeScaleRect => Rectangle.Empty;

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {

            // Recorded before the base call, so the press point is kept even when the base
            // consumes the event.
            mouseDownPoint = e.Location;

            bool res = base.ProcessMouseDown(e);

            if (!res)
            {
                // A press over no window falls back to the main window. A left press inside that
                // window's client area starts moving mode.
                ChartWindow window = e.CursorInObject ?? this.mainWindow;

                if (e.Button == MouseButtons.Left)
                {
                    if (window.ClientRectangle.Contains(e.Location))
                        mouseMode = MouseMode.seMoving;
                }
            }


            return res;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            bool processUp = base.ProcessMouseUp(e);

            // Mode resets on every release, whether or not the base handled it.
            mouseMode = MouseMode.seNothing;
            return processUp;
        }

        #region Fields the code above uses

        protected internal ChartInputHandler actionProcessor;
        protected internal ChartSeries currentSeries;
        protected internal ChartWindow mainWindow;
        protected internal Point mouseDownPoint;
        protected internal MouseMode mouseMode;
        protected internal DockedChartWindowManager windowsManager;

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush backgroundBrush;

        #endregion
    }
}
