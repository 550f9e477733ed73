/*
 * Builds a user drawing tool from mouse input on a chart. Reset picks the tool type and gets a
 * tool from the injected builder. ProcessPosition moves the not-yet-placed points with the cursor,
 * and AddPoint fixes one point per click; both convert the screen position, after optional
 * snapping, into a time and a price. When the clicks reach the tool's MaxPointsCount, the tool
 * receives its window number and goes to ToolManager, then a new tool of the same type starts or
 * the chart's action is cancelled. Cancel keeps a drawing that has enough points and drops one
 * that does not.
 */
using com.TalnoNor.Trading.cache.Tools;
using Presentation;
using System;
using System.Collections.Generic;
using System.Drawing;
using ChartMouseEvent = Charting.ChartHitMouseEventArgs;
using DrawingTool = ChartTools.DrawingTool;
using ToolStorage = ChartTools.ToolManager;
using ToolControl = App.Drawing.TextTool;

namespace Charting
{
    /// <summary>
    /// Построитель пользовательских инструментов
    /// </summary>
    internal partial class ChartToolController : IToolCacheController, IDisposable, ISnapHandler
    {
        private List<Point> points;
        private SnapBehavior snapBehavior;
        private bool waitingForToolLoad;
        private DataCacheToolToolType toolType;

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="toolBuilder">Конструктор тула</param>
        /// <param name="chart">График</param>
        public ChartToolController(Func<DataCacheToolToolType, DrawingTool> toolBuilder, ChartControl chart)
        {
            this.toolBuilder = toolBuilder;
            // Snapping starts off; ApplyNewSnapMode swaps in a new behavior later.
            ApplyNewSnapMode(false);
            // Screen positions of the clicks fixed so far; their count is the offset of the first
            // point that still follows the cursor.
            points = new List<Point>(3);
            this.chart = chart;
        }
        #endregion

        #region Cвойства
        public bool IsComplete
        {
            // Needs a tool to be set. Example: two clicks on a tool with MaxPointsCount 2 is
            // complete.
            get { return points.Count == tool.MaxPointsCount; }
        }

        #endregion

        #region Очистка
        /// <summary>
        /// Очистка
        /// </summary>
        private void Clear()
        {
            points.Clear();
            ToolWindow = null;
            tool = null;
        }
        #endregion

        #region Обработка действия
        private bool TryFinish()
        {
            // TryLoadTool returns false on each of its paths, so this always goes on to Complete
            // and returns true.
            if (TryLoadTool())
                return false;

            Complete();
            return true;
        }
        #endregion

        #region Окончание действия
        private void Complete()
        {
            if (tool == null)
                return;
            // Window number 0 when no window was recorded.
            tool.WindowNumber = ToolWindow?.WindowNumber ?? 0;
            ToolStorage.Instance.AddTool(tool);
            // After this the tool is null until CreateTool or Reset builds the next one.
            Clear();
        }
        #endregion

        #region Отрисовка инструмента
        /// <summary>
        /// When the drawing being placed is a text label, its edit box opens on the chart.
        /// OnDrawToolLoaded (the box's commit) then builds a fresh tool, and only once, since it
        /// is guarded by waitingForToolLoad.
        /// </summary>
        private bool TryLoadTool()
        {
            // Only a window with a ToolPlacementHandler whose current drawing is a text tool takes
            // the edit-box path.
            var toolContent = ToolWindow?.FindRendererOfType<ToolPlacementHandler>();
            if (toolContent == null)
                return false;
            var toolControl = toolContent.CurrentDrawing;
            if (toolControl is ToolControl toolCtrl)
            {
                var mainChart = ToolWindow.Host;
                if (mainChart != null)
                    toolControl.UpdateScreenPoints(ToolWindow, mainChart.CurrentSeries);
                waitingForToolLoad = true;
                toolCtrl.InitControl(mainChart, OnDrawToolLoaded);
            }
            return false;
        }

        private void OnDrawToolLoaded()
        {
            // A callback that arrives when no load is pending, for example after Cancel, creates
            // nothing.
            if (!waitingForToolLoad)
                return;
            waitingForToolLoad = false;
            CreateTool();
        }

        #endregion

        #region Редактирование инструмента
        /// <summary>
        /// Обработка точки
        /// </summary>
        /// <param name="window">Окно графика</param>
        /// <param name="clickPoint">Точка</param>
        /// <param name="offset">Смещение</param>
        private void UpdatePoints(ChartWindow window, Point clickPoint, int offset)
        {
            EnsurePointCapacity(offset);
            // Only the main window uses the chart's scale type; other windows take plain prices.
            var scaleType = window == chart.MainWindow
                ? chart.SeriesSettings.ScaleType
                : DataMode.Normal;

            // Every point from offset onward gets the same location, so all unplaced points move
            // together with the cursor.
            for (int i = offset; i < tool.PointsCount; i++)
            {
                var point = tool.Points[i];
                var x = clickPoint.X;
                var y = clickPoint.Y;
                // Snapping may move x and y before they are converted.
                snapBehavior.TrySnap(window, ref x, ref y);
                var priceScreen = window.Converter.PriceToPixel(y);

                // In Percentage and Logarithmic modes the converted value lies on the scaled axis
                // and FromScale turns it back into a price; Normal keeps it unchanged.
                switch (scaleType)
                {
                    case DataMode.Percentage:
                        priceScreen = chart.SeriesSettings.RelativeScale.FromScale(priceScreen);
                        break;
                    case DataMode.Logarithmic:
                        priceScreen = chart.SeriesSettings.LogScale.FromScale(priceScreen);
                        break;
                }

                // point[0] holds the time as a double and point[1] the price.
                point[0] = (double)window.Converter.PixelToTime(x);
                point[1] = priceScreen;
            }
        }
        /// <summary>
        /// Обработка точки
        /// </summary>
        /// <param name="offset">Смещение</param>
        private void EnsurePointCapacity(int offset)
        {
            // A point is added only when every existing point is already fixed, and never beyond
            // the allowed count. Example: MaxPointsCount 3, offset 3 gives no new point.
            if (offset != tool.PointsCount || offset >= tool.MaxPointsCount)
                return;
            tool.AddPoints(1);
        }
        #endregion

        #region Реализация интерфейсов
        /// <summary>
        /// Данные о текущем тулзе
        /// </summary>
        public DrawingTool CurrentTool
        {
            get { return tool; }
        }

        /// <summary>
        /// Окно графика в котором производится действие
        /// </summary>
        public ChartWindow ToolWindow
        {
            get { return toolWindow; }
            private set
            {
                toolWindow = value;
            }
        }
        /// <summary>
        /// Добавление точки
        /// </summary>
        /// <param name="e">Дополнительные параметры</param>
        /// <param name="stayInDrawingMode">Остаться в режиме редактирования</param>
        /// <returns></returns>
        public bool AddPoint(ChartMouseEvent e, bool stayInDrawingMode = true)
        {
            var window = e.CursorInObject;
            // A click with no window or outside its client area changes nothing and reports false.
            if (window == null || !window.ClientRectangle.Contains(e.Location))
                return false;

            var clickPoint = e.Location;
            // The offset equals the clicks already fixed, so those points keep their values.
            // Example: one click done on a three-point tool; the second click updates points 1 and
            // 2, adding point 1 first if the tool holds only one.
            UpdatePoints(window, clickPoint, points.Count);

            tool.ClickCount++;
            ToolWindow = window;

            // Added after UpdatePoints, so the next update starts one point later.
            points.Add(clickPoint);

            // Returns true while more clicks are needed.
            if (!IsComplete || !TryFinish())
                return true;

            // Complete has cleared the tool, so staying in drawing mode builds a fresh one of the
            // same type; otherwise the chart leaves the action with normal snapping.
            if (stayInDrawingMode)
            {
                CreateTool();
                return true;
            }

            chart.CancelAction(SnapMode.Normal);
            return true;
        }

        private void CreateTool()
        {
            tool = toolBuilder(toolType);
        }

        /// <summary>
        /// Обработка положения точки
        /// </summary>
        /// <param name="e">Дополнительные параметры</param>
        /// <returns>Есть ли изменения</returns>
        public bool ProcessPosition(ChartMouseEvent e)
        {
            var window = e.CursorInObject;
            if (window == null)
                return false;

            var clickPoint = e.Location;
            // Same update as AddPoint, but without the client-area check and without fixing a
            // point.
            UpdatePoints(window, clickPoint, points.Count);
            return true;
        }

        public bool Cancel()
        {
            // A pending text label is finished at once; Complete returns early if no tool is left.
            if (waitingForToolLoad)
            {
                waitingForToolLoad = false;
                Complete();
                return true;
            }
            if (tool == null)
                return false;

            // Enough points: trailing points that only followed the cursor are removed and the
            // drawing is stored. Example: 2 clicks on a tool holding 3 points removes 1. Fewer
            // than MinPointsCount discards the drawing.
            if (points.Count >= tool.MinPointsCount)
            {
                tool.RemovePoints(tool.PointsCount - points.Count);
                TryFinish();
            }
            else
                Clear();

            return true;
        }

        public void Reset(DataCacheToolToolType type)
        {
            // The type is kept so CreateTool can rebuild the same kind of tool after each
            // completion.
            toolType = type;
            tool = toolBuilder(type);
        }
        #endregion

        public void Dispose()
        {
            // Clear runs after chart is nulled; it only resets the point list, window and tool.
            chart = null;
            Clear();
            toolBuilder = null;
        }

        public void ApplyNewSnapMode(bool useSnap)
        {
            // Each call replaces the behavior used by UpdatePoints for the next positions.
            snapBehavior = SnapBehaviorFactory.Create(useSnap);
        }

        #region Fields

        protected internal ChartControl chart;
        protected internal Func<DataCacheToolToolType, DrawingTool> toolBuilder;
        /// <summary>The drawing being built (null between drawings).</summary>
        protected internal DrawingTool tool;
        protected internal ChartWindow toolWindow;

        #endregion
    }
}
