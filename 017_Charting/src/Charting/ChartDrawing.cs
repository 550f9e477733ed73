/*
 * Draws a chart drawing's handles, outline, rays and labels, and turns mouse input into selection
 * changes and point moves on its model. UpdateScreenPoints converts the model's time and price
 * points into pixel pairs in screenPoints, which Draw and the hit tests then read.
 * MoveScreenPoints runs the other way: it writes mouse pixels back into the model and notifies the
 * tool manager. ProcessActivate chooses what the mouse grabbed, each ProcessNewPosition call then
 * moves it, and ProcessDeactivate clears that choice. Selection lives in the nested ToolState,
 * whose State setter reports each real mode change, and static helpers clip segments and extend
 * rays to the window's client rectangle for both drawing and hit testing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache.Tools;
using Runtime.Script.Charts.Drawings;
using Vector = System.Windows.Vector;
using DrawingState = ChartTools.DrawingState;
using DataProcessor = global::Charting.ChartActionProcessor;

namespace Charting
{
    public partial class ChartDrawing : ChartToolContracts.IToolProperties, ChartToolContracts.ILocalizable,
        ChartToolContracts.ISchemeStorage, ChartToolContracts.ITemplateMode,
        ChartToolContracts.IToolOwner, IDisposable
    {
        /// <summary>
        /// Screen coordinates at or beyond this magnitude on either axis are not drawn. Draw checks
        /// the first screen point against it, and the marker helpers check each handle.
        /// </summary>
        private const double MaxDrawCoordinate = 9.999999999999999e+08;

        /// <summary>
        /// Number of label hit rectangles. Setting it replaces billetRects with a new array of
        /// empty rectangles, so every old bound is lost and no new one contains any point until a
        /// subclass fills it. callBack resizes it to a Fibonacci tool's level count.
        /// </summary>
        protected int BilletCount
        {
            get { return billetRects.Count(); }
            set { billetRects = new Rectangle[value]; }
        }

        /// <summary>
        /// Gets value indicating whether the <see cref="ChartDrawing"/> is creating (in process of drawing by user) or not.
        /// </summary>
        public bool IsDrawingInProgress
        {
            // False once disposed, because Dispose clears drawingTool.
            get { return drawingTool != null && drawingTool.State == DrawingState.Creating; }
        }

        /// <summary>
        /// The model must be non-null, because it is read for point counts and by Localize. It is
        /// stored first because the ToolState built next reaches it through its owner.
        /// CreateSetection and CreateMovement are virtual, so a subclass override runs before that
        /// subclass's own constructor body.
        /// </summary>
        protected ChartDrawing(ChartTools.DrawingTool dataCacheTool)
        {
            drawingTool = dataCacheTool;
            selection = CreateSetection();
            movement = CreateMovement();

            // Points
            AllocatePointArray(dataCacheTool.BasePointsCount + dataCacheTool.AdditionalPointsCount);

            // Handles may move on both axes by default; a subclass may narrow this, and
            // MoveScreenPoints honours it.
            pointDirection = PointDirection.Both;

            // Stays -1 until CreateTool assigns the chart id. SelectionChanged and
            // MoveScreenPoints pass this value to the tool manager.
            chartId = -1;

            Localize();
            // Starts with no label hit rectangles, so BilletIsSelectCheck is false until a
            // subclass sizes and fills them.
            BilletCount = 0;
        }

        static ChartDrawing()
        {
            // Caches the tool-manager singleton once for all drawings; it receives the move and
            // selection notices.
            toolManager = ChartTools.ToolManager.Instance;
        }

        protected virtual ToolState CreateSetection()
        {
            // Virtual so a subclass can supply its own ToolState. The instance is bound to this
            // drawing so that its State setter can report changes through SelectionChanged.
            return new ToolState(this);
        }

        protected virtual MovementController CreateMovement()
        {
            return new MovementController();
        }

        protected void AllocatePointArray(int level)
        {
            // Holds one {x, y} pair per model point, base points first and additional points after
            // them, and every pair starts at (0, 0). UpdateScreenPointsALL indexes this array by
            // the model's Points, so it must be at least that long.
            screenPoints = new int[level][];

            for (var a = 0; a < screenPoints.Length; a++)
                screenPoints[a] = new int[2];
        }

        /// <summary>Convert x,y coordinates from DataCacheInstrument to screen x,y and put it to screen point array</summary>
        public virtual void UpdateScreenPoints(ChartWindow window, ChartSeries2 cashItemSeries = null)
        {
            // The first pass converts only the base points.
            UpdateScreenPointsALL(window, cashItemSeries, true);

            // Additional points are recomputed only after callBack has marked the model as
            // changed. The flag is cleared before recomputing, so each change is handled once.
            if (!drawingTool.NeedsRecalculation) return;

            drawingTool.NeedsRecalculation = false;

            // -1 tells the subclass that no single handle moved. The full pass that follows then
            // converts every model point, additional ones included.
            UpdateAdditionalPoints(window, -1, cashItemSeries);

            UpdateScreenPointsALL(window, cashItemSeries, false);
        }

        /// <summary>Convert x,y coordinates from DataCacheInstrument to screen x,y and put it to screen point array</summary>
        public virtual void UpdateScreenPointsALL(ChartWindow ww, ChartSeries2 cashItemSeries = null, bool onlyPointLevel = false)
        {
            // Leaves screenPoints untouched after Dispose.
            if (drawingTool == null) return;

            // The series scale mode is used only in the price window (the series' own) when the
            // series has scale info; otherwise prices map straight to the first value.
            var chartType = ww.IsPriceWindow && cashItemSeries?.Settings != null ? cashItemSeries.Settings.ScaleType : DataMode.strgBarPriceTypeFirstValue;

            // With onlyPointLevel set, only the first BasePointsCount pairs are refreshed, and the
            // rest keep their previous screen values.
            var numberOfPoints = onlyPointLevel ? drawingTool.BasePointsCount : drawingTool.Points.Length;
            // Works on a deep copy and swaps it in at the end, so screenPoints is only ever
            // replaced by a fully converted array.
            var points = CopyScreenPoints();
            for (var i = 0; i < numberOfPoints; i++)
            {
                // Time goes through a decimal conversion to a pixel column and is rounded to the
                // nearest integer.
                points[i][0] = (int)Math.Round(ww.Axes.TimeToPixel((decimal)drawingTool.Points[i][0], null));
                switch (chartType)
                {
                    case DataMode.strgBarPriceTypeFirstValue:
                        points[i][1] = (int)Math.Round(ww.Axes.PriceToValue(drawingTool.Points[i][1]));
                        break;
                    case DataMode.strgBarPriceTypeSecondValue:
                        // Reached only when settings are present, since chartType is taken from
                        // them. If the guard does fire, it skips the y update for this point and
                        // keeps the x just computed.
                        if (cashItemSeries?.Settings == null) continue;
                        // The price is first passed through the series' LogScale.ToScale, then
                        // through the axis conversion.
                        points[i][1] = (int)Math.Round(ww.Axes.PriceToValue(cashItemSeries.Settings.LogScale.ToScale(drawingTool.Points[i][1])));
                        break;
                    case DataMode.strgBarPriceTypeThirdValue:
                        if (cashItemSeries?.Settings == null) continue;
                        points[i][1] = (int)Math.Round(ww.Axes.PriceToValue(cashItemSeries.Settings.RelativeScale.ToScale(drawingTool.Points[i][1])));
                        break;
                }
            }

            // Replaces the whole array, so a caller that kept the old array reference keeps stale
            // values.
            screenPoints = points;
        }

        private int[][] CopyScreenPoints()
        {
            // Each pair is cloned, so edits to the copy never reach the current screenPoints.
            var result = new int[screenPoints.Length][];

            for (var i = 0; i < screenPoints.Length; i++)
            {
                result[i] = (int[])screenPoints[i].Clone();
            }

            return result;
        }

        /// <summary>
        /// Works from pixel input but writes into the model. newX and newY are converted back to
        /// time and price and stored in drawingTool.Points[pointNo], and out-of-range indexes are
        /// ignored. callFireUpdate and callUpdateAdditionalPoints let ProcessNewPosition move many
        /// points and send one notice.
        /// </summary>
        protected virtual void MoveScreenPoints(ChartWindow ww, int pointNo, double newX, double newY, ChartSeries2 cashItemSeries = null, bool callFireUpdate = true, bool callUpdateAdditionalPoints = true)
        {
            if (pointNo < 0 || pointNo >= drawingTool.Points.Length) return;

            // Same rule as UpdateScreenPointsALL: the series scale applies only in the price
            // window and only when settings are present.
            var chartType = ww.IsPriceWindow && cashItemSeries?.Settings != null ? cashItemSeries.Settings.ScaleType : DataMode.strgBarPriceTypeFirstValue;

            var x = ww.Axes.PixelToTime(newX);
            var y = ww.Axes.PriceToPixel(newY);

            // For the second and third modes the axis value goes through FromScale, where
            // UpdateScreenPointsALL uses ToScale.
            if (cashItemSeries?.Settings != null)
                switch (chartType)
                {
                    case DataMode.strgBarPriceTypeSecondValue:
                        y = cashItemSeries.Settings.LogScale.FromScale(ww.Axes.PriceToPixel(newY));
                        break;
                    case DataMode.strgBarPriceTypeThirdValue:
                        y = cashItemSeries.Settings.RelativeScale.FromScale(ww.Axes.PriceToPixel(newY));
                        break;
                }

            // This is the model's own row, not a copy, so the assignments below change the stored
            // point.
            var newPoint = drawingTool.Points[pointNo];

            //* choose mode for moving
            //* 1 - horizontal only
            //* 2 - vertical only
            switch (pointDirection)
            {
                case PointDirection.Horizontal:
                    newPoint[0] = (double)x;
                    break;

                case PointDirection.Vertical:
                    newPoint[1] = y;
                    break;

                default:
                    // Both directions
                    newPoint[0] = (double)x;
                    newPoint[1] = y;
                    break;
            }

            // The subclass hook gets the moved index so that it can update dependent points.
            // Whole-drawing moves skip it.
            if (callUpdateAdditionalPoints) UpdateAdditionalPoints(ww, pointNo, cashItemSeries);
            if (callFireUpdate) NotifyChartUpdate();

            // Sent on every call, even when callFireUpdate is false, so a whole-drawing move
            // reports each point to the tool manager.
            toolManager.NotifyToolMoved(drawingTool, chartId);
        }

        /// <summary>
        /// Hook for subclasses with derived points. pointNo is the moved handle, or -1 when
        /// UpdateScreenPoints asks for a full recompute. Does nothing here.
        /// </summary>
        internal virtual void UpdateAdditionalPoints(ChartWindow ww, int pointNo, ChartSeries2 cashItemSeries = null)
        {
        }

        /// <summary>Call Drawing changed event</summary>
        protected void NotifyChartUpdate()
        {
            // Reports a content change, separate from the move and selection notices sent through
            // toolManager.
            ChartTools.ToolManager.Instance.NotifyToolChanged(drawingTool);
        }

        /// <summary>
        /// Do Draw property
        /// </summary>
        public virtual void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            // Nothing is drawn after Dispose, or without a graphics surface and a window.
            if (isDisposed || gr == null || ww == null) return;

            // The subclass paints its shape first, so the handles and outline drawn below appear
            // over it.
            DrawGeneratixLines(gr, ww);

            // Only the first screen point is range-checked. The shape hook above has already run,
            // so a far point only suppresses handles and outline.
            var l0X = screenPoints[0][0];
            var l0Y = screenPoints[0][1];

            // do not draw too far
            if (l0X >= MaxDrawCoordinate || l0Y >= MaxDrawCoordinate || l0X <= -MaxDrawCoordinate || l0Y <= -MaxDrawCoordinate)
            {
                return;
            }

            // Handles for every point appear only in the Selected state with ShowAllPoints on.
            // CreatedAndActivated draws the outline and the base handles, and other states draw no
            // handles.
            if (movement.ShowAllPoints && selection.State == ChartMode.Selected)
            {
                DrawAllPoints(gr, ww);
            }
            else if (selection.State == ChartMode.CreatedAndActivated)
            {
                DrawSelection(gr, ww);
            }
        }


        protected virtual void DrawAllPoints(Graphics gr, ChartWindow ww)
        {
            // Nothing is drawn while the user is still placing points.
            if (IsDrawingInProgress || isDisposed || screenPoints == null || drawingTool == null) return;

            // With ShowAllPoints on, every model point, additional ones included, gets a plain
            // marker. Otherwise only base points are drawn, skipping the handle being dragged and
            // highlighting the one under the mouse.
            if (movement.ShowAllPoints)
            {
                for (var a = 0; a < drawingTool.PointsCount; a++)
                    DrawPointMarker(gr, ww, screenPoints[a][0], screenPoints[a][1], false);
            }
            else
            {
                for (var a = 0; a < drawingTool.BasePointsCount; a++)
                {
                    if (a == movement.MovingPointIndex) continue;

                    if (a == selection.SelectedPoint) DrawPointMarker(gr, ww, screenPoints[a][0], screenPoints[a][1], true);
                    else DrawPointMarker(gr, ww, screenPoints[a][0], screenPoints[a][1], false);
                }
            }
        }

        /// <summary>
        /// Overridable single-marker drawing; the base version never highlights.
        /// </summary>
        protected virtual void DrawPoint(Graphics gr, ChartWindow ww, int x, int y)
        {
            DrawPointMarker(gr, ww, x, y, false);
        }

        protected void DrawPointMarker(Graphics gr, ChartWindow ww, int x, int y, bool highlight)
        {
            // do not draw too far
            if (x >= MaxDrawCoordinate || y >= MaxDrawCoordinate || x <= -MaxDrawCoordinate || y <= -MaxDrawCoordinate ||
                    isDisposed) return;

            // Marker geometry: a 10-pixel filled disc at (x-5, y-5) under a 12-pixel outline at
            // (x-6, y-6), both centred on (x, y). For x = 100 the fill spans 95 to 105 and the
            // outline spans 94 to 106.
            var outerEllipseWidth = 12;
            var innerEllipseHeight = outerEllipseWidth - 2;

            gr.FillEllipse(drawingTool.WhiteBrush, new Rectangle(x - 5, y - 5, innerEllipseHeight, innerEllipseHeight));

            // The highlighted handle uses the shared selected-point pen; the others use the
            // drawing's own line pen.
            if (highlight)
            {
                gr.DrawEllipse(ChartTools.DrawingTool.SelectedPointPen,
                        new Rectangle(x - 6, y - 6, outerEllipseWidth, outerEllipseWidth));
            }
            else
            {
                gr.DrawEllipse(drawingTool.LinePen,
                        new Rectangle(x - 6, y - 6, outerEllipseWidth, outerEllipseWidth));
            }
        }

        protected void DrawPointSquare(Graphics gr, ChartWindow ww, int x, int y, bool highlight)
        {
            // do not draw too far
            if (x >= MaxDrawCoordinate || y >= MaxDrawCoordinate || x <= -MaxDrawCoordinate || y <= -MaxDrawCoordinate ||
                isDisposed) return;

            // Same geometry as DrawPointMarker, with squares instead of circles.
            var outerRectWidth = 12;
            var innerRectHeight = outerRectWidth - 2;

            gr.FillRectangle(drawingTool.WhiteBrush, new Rectangle(x - 5, y - 5, innerRectHeight, innerRectHeight));

            if (highlight)
            {
                gr.DrawRectangle(ChartTools.DrawingTool.SelectedPointPen,
                        new Rectangle(x - 6, y - 6, outerRectWidth, outerRectWidth));
            }
            else
            {
                gr.DrawRectangle(drawingTool.LinePen,
                        new Rectangle(x - 6, y - 6, outerRectWidth, outerRectWidth));
            }
        }

        protected virtual void DrawSelectedPoint(Graphics gr, ChartWindow ww)
        {
            // -1 means no handle is under the mouse. The index is used without a bounds check, so
            // it must lie within screenPoints.
            if (selection.SelectedPoint <= -1) return;
            DrawPointMarker(gr, ww, screenPoints[selection.SelectedPoint][0], screenPoints[selection.SelectedPoint][1], true);
        }

        protected virtual void DrawSelectedLine(Graphics gr, ChartWindow ww, int x1, int y1, int x2, int y2)
        {
            // Extends the segment by the drawing's ray setting before stroking it with the handle
            // pen.
            DrawHighlightLine(gr, ww, x1, y1, x2, y2, drawingTool.RayType, drawingTool.HandlePen);
        }

        private void DrawSelectionOutline(Graphics gr, ChartWindow ww)
        {
            // Closes the outline: each base point joins the next, and the last wraps to index 0.
            // With three points this draws 0-1, 1-2 and 2-0; with two it draws the same segment
            // twice.
            for (var a = 0; a < drawingTool.BasePointsCount; a++)
            {
                var i2 = a + 1 < drawingTool.BasePointsCount ? a + 1 : 0;

                DrawSelectedLine(gr, ww, screenPoints[a][0], screenPoints[a][1], screenPoints[i2][0], screenPoints[i2][1]);
            }
        }

        protected virtual void DrawSelection(Graphics gr, ChartWindow ww)
        {
            // The outline is hidden while a handle is dragged or the drawing is moving, but the
            // handles are still drawn.
            if (movement.MovingPointIndex == -1 && !movement.IsMoving) DrawSelectionOutline(gr, ww);
            DrawAllPoints(gr, ww);
        }

        protected bool IsPointerOnDrawing()
        {
            // && binds tighter than ||. The result is true when no handle is held and nothing is
            // moving, or when the last recorded mouse position lies in a label rectangle.
            return movement.MovingPointIndex == -1 && !movement.IsMoving || BilletIsSelectCheck(movement.LastMouseLocation.X, movement.LastMouseLocation.Y);
        }

        /// <summary>
        /// Maps a model's tool type to the drawing class that renders it. Several types share one
        /// class: Polygon and Triangle, PPZ and TopBottomPattern, the Elliott types, and Long and
        /// Short positions. Only the volume-profile and position drawings receive the chart
        /// control. A null model or an unlisted type returns null, and TradingTool throws
        /// NotSupportedException.
        /// </summary>
        public static ChartDrawing CreateTool(ChartTools.DrawingTool dataCacheTool, long chartID, AdvancedChartControl chart = null)
        {
            if (dataCacheTool == null) return null;

            ChartDrawing tool = null;

            switch (dataCacheTool.ToolType)
            {
                case DataCacheToolToolType.Text:
                    tool = new App.Drawing.TextTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.Arrow:
                    tool = new App.Drawing.ArrowMarker(dataCacheTool);
                    break;

                case DataCacheToolToolType.Symbol:
                    tool = new App.Drawing.ImageTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.InfoLine:
                    tool = new App.Drawing.PriceTimeMeasure(dataCacheTool);
                    break;

                case DataCacheToolToolType.GannGrid:
                    tool = new App.Drawing.SpeedGrid(dataCacheTool);
                    break;

                case DataCacheToolToolType.GannFan:
                    tool = new App.Drawing.FibonacciFan(dataCacheTool);
                    break;

                case DataCacheToolToolType.GannLine:
                    tool = new App.Drawing.DiagonalRay(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciTimeZone:
                    tool = new App.Drawing.TimeZonesTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciTimeGoal:
                    tool = new App.Drawing.DivisionLinesTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciPhiChannel:
                    tool = new App.Drawing.AngleTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciFans:
                    tool = new App.Drawing.ExtendedLevelsDrawing(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciEllipse:
                    tool = new App.Drawing.EllipseLevelsDrawing(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciSpiral:
                    tool = new App.Drawing.FibonacciSpiralTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciArc:
                    tool = new App.Drawing.FibonacciArcTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciExpansion:
                    tool = new App.Drawing.HorizontalLevelsDrawing(dataCacheTool);
                    break;

                case DataCacheToolToolType.FibonacciRetracement:
                    tool = new App.Drawing.LevelsTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.PriceChannel:
                    tool = new App.Drawing.ArcTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.AndrewsPitchFork:
                    tool = new App.Drawing.ParallelChannel(dataCacheTool);
                    break;

                case DataCacheToolToolType.Ellipse:
                    tool = new App.Drawing.CircleTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.Circle:
                    tool = new App.Drawing.CircleDrawing(dataCacheTool);
                    break;

                case DataCacheToolToolType.VerticalLine:
                    tool = new App.Drawing.VerticalLineTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.HorizontalLine:
                    tool = new App.Drawing.HorizontalLabelRay(dataCacheTool);
                    break;

                case DataCacheToolToolType.Line:
                    tool = new AngleLabel(dataCacheTool);
                    break;

                case DataCacheToolToolType.LineArrow:
                    tool = new App.Drawing.AngleLine(dataCacheTool);
                    break;

                case DataCacheToolToolType.Rectangle:
                    tool = new RectangleTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.Polygon:
                    tool = new PolygonTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.Triangle:
                    tool = new PolygonTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.LineByAngle:
                    tool = new App.Drawing.AngleRay(dataCacheTool);
                    break;

                case DataCacheToolToolType.Label:
                    tool = new App.Drawing.CornerTextLabel(dataCacheTool);
                    break;

                case DataCacheToolToolType.PriceLabel:
                    tool = new App.Drawing.CalloutTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.RegressionChanel:
                    tool = new App.Drawing.RegressionChannelTool(dataCacheTool);
                    break;
                case DataCacheToolToolType.ABCPatern:
                    tool = new App.Drawing.PriceRangeMeasure(dataCacheTool);
                    break;

                case DataCacheToolToolType.PPZ:
                    tool = new App.Drawing.PpzTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.TopBottomPattern:
                    tool = new App.Drawing.PpzTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.ButterflyGartley:
                    tool = new App.Drawing.ButterflyGartleyPattern(dataCacheTool);
                    break;

                case DataCacheToolToolType.CustomVolumeProfile:
                    tool = new App.Drawing.ChartToolHandler(dataCacheTool, chart);
                    break;
                case DataCacheToolToolType.ElliottImpulse:
                case DataCacheToolToolType.ElliottCorrection:
                case DataCacheToolToolType.ElliottTriangle:
                case DataCacheToolToolType.ElliottTripleCombo:
                case DataCacheToolToolType.ElliottDoubleCombo:
                    tool = new App.Drawing.ElliottLabelTool(dataCacheTool);
                    break;

                case DataCacheToolToolType.LongPosition:
                case DataCacheToolToolType.ShortPosition:
                    tool = new App.Drawing.LongShortPositionTool(dataCacheTool, chart);
                    break;

                case DataCacheToolToolType.TradingTool:
                    throw new NotSupportedException("Attempt to create trading tool in wrong way.");
            }

            // The chart id is set only here, after construction, so constructors still see -1.
            if (tool != null) tool.chartId = chartID;

            return tool;
        }

        /// <summary>Async tick action doing here</summary>
        public virtual void TickAsync()
        {
        }

        public void ActivateSelection()
        {
            // Setting State notifies the tool manager through ToolState only when the mode
            // actually changes.
            selection.State = ChartMode.CreatedAndActivated;
        }

        public void DeactivateSelection()
        {
            selection.State = ChartMode.NotCreatedNotSelected;
        }

        internal virtual bool IsSelect(int x, int y, Rectangle screenRect, bool isMouseOnDrawing = true)
        {
            // Kept for later hit tests: DrawRotatedText and IsPointerOnDrawing read this position.
            movement.LastMouseLocation = new Point(x, y);

            var preSelect = PreSelectAction(x, y);
            // A non-null pre-check answer skips the geometric test. The non-short-circuit & then
            // lets the caller veto: with isMouseOnDrawing false the result is false even when a
            // handle matched.
            var isSelect = (preSelect ?? IsSelectCheck(x, y, screenRect)) & isMouseOnDrawing;

            // Runs on every call, hit or not, so state transitions and the ShowAllPoints reset
            // always happen.
            PostSelectAction(x, y, isSelect);

            return isSelect;
        }

        protected virtual bool? PreSelectAction(int x, int y)
        {
            // Refreshed on each call; outside CreatedAndActivated it becomes -1.
            selection.SelectedPoint = FindSelectedPoint(x, y);

            // An active drawing, a moving one, or one with a handle under the mouse counts as hit
            // without geometry. A null result leaves the decision to IsSelectCheck.
            if (selection.State == ChartMode.CreatedAndActivated) return true;
            if (movement.IsMoving) return true;
            if (selection.SelectedPoint >= 0) return true;

            return null;
        }

        public virtual bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // False after Dispose or before screen points exist.
            if (drawingTool == null || screenPoints == null) return false;

            // Tests the open polyline through the base points, with no closing segment, unlike the
            // selection outline. Fewer than two base points never hit.
            for (var a = 1; a < drawingTool.BasePointsCount; a++)
            {
                var startPoint = new Point(screenPoints[a - 1][0], screenPoints[a - 1][1]);
                var endPoint = new Point(screenPoints[a][0], screenPoints[a][1]);

                if (IsPointNearSegment(startPoint, endPoint, screenRect, x, y)) return true;
            }

            return false;
        }

        protected bool IsPointNearSegment(Point startPoint, Point endPoint, Rectangle screenRect, int x, int y)
        {
            return IsPointNearSegment(startPoint, endPoint, drawingTool.RayType, screenRect, x, y);
        }

        protected bool IsPointNearSegment(Point startPoint, Point endPoint, ChartTools.RayDirection rayType, Rectangle screenRect, int x, int y)
        {
            // The segment is first extended by the ray setting, so the tolerance also applies
            // along ray extensions inside screenRect.
            ComputeRayEndpoints(screenRect, startPoint, endPoint, rayType, out var start, out var end);

            // A hit is any distance up to and including HandleRadius.
            return DistanceMath.DistanceToSegment(new[] { start.X, start.Y }, new[] { end.X, end.Y }, x, y) <= drawingTool.HandleRadius;
        }

        protected virtual void PostSelectAction(int x, int y, bool isSelect)
        {
            // Only the idle and Selected states toggle here; CreatedAndActivated and all other
            // states are kept as they are.
            switch (selection.State)
            {
                case ChartMode.NotCreatedNotSelected:
                    if (isSelect)
                    {
                        selection.State = ChartMode.Selected;
                        NotifyChartUpdate();
                    }
                    break;

                case ChartMode.Selected:
                    if (!isSelect)
                    {
                        selection.State = ChartMode.NotCreatedNotSelected;
                        NotifyChartUpdate();
                    }
                    break;
            }

            // Full-handle display is switched off on every hit test.
            movement.ShowAllPoints = false;
        }

        protected virtual int FindSelectedPoint(int x, int y)
        {
            // Handles can be grabbed only while the drawing is CreatedAndActivated.
            if (selection.State != ChartMode.CreatedAndActivated) return -1;

            for (var a = 0; a < drawingTool.BasePointsCount; a++)
            {
                var point = screenPoints[a];
                var dx = point[0] - x;
                var dy = point[1] - y;

                // A handle matches when the mouse is within 8 pixels on both axes, a 17 by 17
                // square. With a handle at (100, 100), (108, 92) matches and (109, 100) does not.
                // The lowest matching index wins.
                if (dx < 9 && dx > -9 && dy < 9 && dy > -9) return a;
            }

            return -1;
        }

        internal virtual void SelectionChanged(ChartMode state)
        {
            // ToolState.State calls this only when the mode changes.
            toolManager.NotifySelectionStateChanged(drawingTool, chartId, ToSelectionState(state));
        }

        /// <summary>
        /// The tool store knows three selection states: none, hovered and selected (a tool being
        /// created, edited or moved counts as selected).
        /// </summary>
        private static Runtime.Script.Charts.Drawings.DrawingSelectionState ToSelectionState(ChartMode state)
        {
            switch (state)
            {
                case ChartMode.Hover:
                    return Runtime.Script.Charts.Drawings.DrawingSelectionState.Hovered;
                case ChartMode.Selected:
                case ChartMode.CreatedAndActivated:
                case ChartMode.Editing:
                case ChartMode.MovingDrawing:
                    return Runtime.Script.Charts.Drawings.DrawingSelectionState.Selected;
                default:
                    return Runtime.Script.Charts.Drawings.DrawingSelectionState.None;
            }
        }

        protected virtual int MinDistanceForStartMoving
        {
            get { return 1; }
        }

        public virtual bool CheckMinDistanceForStartMoving(int x, int y)
        {
            // Manhattan distance from the press point. From (10, 10), the point (10, 11) gives 1
            // and starts a move, while the press point itself gives 0 and does not. Subclasses
            // raise the threshold through MinDistanceForStartMoving.
            return Math.Abs(movement.StartX - x) + Math.Abs(movement.StartY - y) >= MinDistanceForStartMoving;
        }

        public virtual bool ProcessActivate(int x, int y, Rectangle screenRect)
        {
            // Priority order: a handle first, then the drawing's segments, then a label rectangle.
            var pointIndex = FindSelectedPoint(x, y);
            if (pointIndex > -1)
            {
                // From now on ProcessNewPosition moves only this point.
                movement.MovingPointIndex = pointIndex;
                return true;
            }

            if (IsSelectCheck(x, y, screenRect))
            {
                movement.StartX = x;
                movement.StartY = y;
                // Cleared so that the next ProcessNewPosition takes a fresh snapshot of the point
                // positions.
                movement.InitialPoints = null;
                movement.IsMovingWhole = true;
                return true;
            }

            if (BilletIsSelectCheck(x, y))
            {
                movement.StartX = x;
                movement.StartY = y;
                movement.InitialPoints = null;
                // A label hit activates the drawing but does not set IsMovingWhole, so
                // ProcessNewPosition moves nothing for it.
                selection.State = ChartMode.CreatedAndActivated;
                return true;
            }

            return false;
        }

        public virtual bool BilletIsSelectCheck(int x, int y)
        {
            if (billetRects != null)
            {
                // Rectangle.Contains excludes the right and bottom edges, and the empty rectangles
                // made by BilletCount contain no point.
                foreach (var rect in billetRects)
                {
                    if (rect.Contains(x, y)) return true;
                }
            }

            return false;
        }

        public virtual void ProcessMoveStart(int x, int y)
        {
            // Marks a move in progress; while it is set, the selection outline is hidden and
            // PreSelectAction reports a hit.
            movement.IsMoving = true;
        }

        public virtual void ProcessNewPosition(ChartWindow window, int x, int y, ChartSeries2 cashItemSeries = null)
        {
            if (window == null || drawingTool == null) return;

            // A held handle takes priority over a whole-drawing move.
            var pointIndex = movement.MovingPointIndex;
            if (pointIndex > -1)
            {
                // The handle goes straight to the mouse pixel, with the additional-point update
                // and a change notice.
                MoveScreenPoints(window, pointIndex, x, y, cashItemSeries, true, true);
            }
            else if (movement.IsMovingWhole)
            {
                // On the first move after activation, every model point is snapshotted as an
                // unrounded pixel position. Later calls offset from this snapshot and the start
                // point, so rounding error does not build up.
                if (movement.InitialPoints == null)
                {
                    // Unlike UpdateScreenPointsALL, this ignores ww.IsPriceWindow and uses the
                    // series scale whenever scale info is present.
                    var scaleMode = cashItemSeries?.Settings != null ? cashItemSeries.Settings.ScaleType : DataMode.strgBarPriceTypeFirstValue;
                    // ClonePoints only supplies arrays of the right shape; every value is
                    // overwritten below.
                    var points = drawingTool.ClonePoints();

                    for (var i = 0; i < points.Length; i++)
                    {
                        points[i][0] = window.Axes.TimeToPixel((decimal)drawingTool.Points[i][0], null);
                        switch (scaleMode)
                        {
                            case DataMode.strgBarPriceTypeFirstValue:
                                points[i][1] = window.Axes.PriceToValue(drawingTool.Points[i][1]);
                                break;
                            case DataMode.strgBarPriceTypeSecondValue:
                                points[i][1] = window.Axes.PriceToValue(cashItemSeries.Settings.LogScale.ToScale(drawingTool.Points[i][1]));
                                break;
                            case DataMode.strgBarPriceTypeThirdValue:
                                points[i][1] = window.Axes.PriceToValue(cashItemSeries.Settings.RelativeScale.ToScale(drawingTool.Points[i][1]));
                                break;
                        }
                    }

                    movement.InitialPoints = points;
                    movement.IsMovingWhole = true;
                }

                // Offset from the press point. Pressed at (100, 50) and now at (110, 45), dx = 10
                // and dy = -5, so a point snapshotted at pixel (200, 80) is written back as (210,
                // 75).
                var dx = x - movement.StartX;
                var dy = y - movement.StartY;
                var initialPoints = movement.InitialPoints;

                for (var i = 0; i < initialPoints.Length; i++)
                {
                    var point = initialPoints[i];
                    // Per-point notices and additional-point updates are suppressed here; the
                    // single NotifyChartUpdate below covers the whole move.
                    MoveScreenPoints(window, i, point[0] + dx, point[1] + dy, cashItemSeries, false, false);
                }
            }

            // Sent even when neither a handle nor a whole move is active.
            NotifyChartUpdate();
        }

        public virtual void ProcessMoveFinish()
        {
            // Only clears the move flag; the grabbed handle and the snapshot stay until
            // ProcessDeactivate.
            movement.IsMoving = false;
        }

        public virtual void ProcessDeactivate()
        {
            // Resets everything ProcessActivate set, so the next press starts clean.
            movement.MovingPointIndex = -1;
            movement.IsMovingWhole = false;
            movement.InitialPoints = null;
        }

        public virtual void ProcessClick()
        {
        }

        /// <summary>Do something when mouse pointer into chart</summary>
        internal virtual void OnMouseEnter(ChartHitMouseEventArgs e)
        {
        }

        /// <summary>Do something when mouse move over chart</summary>
        internal virtual void OnMouseMove(ChartHitMouseEventArgs e)
        {
        }

        /// <summary>Do something when key down in chart</summary>
        internal virtual void OnMouseDown(ChartHitMouseEventArgs e)
        {
            // Only the left button changes the cursor, and not over a label or while all handles
            // are shown.
            if (e.Button != MouseButtons.Left) return;
            if (BilletIsSelectCheck(e.Location.X, e.Location.Y) || movement.ShowAllPoints) return;

            // With no handle under the mouse the grab cursor is shown, and over a handle of an
            // active drawing the move cursor. While the drawing is being created, the creating
            // cursor wins in both cases.
            if (selection.SelectedPoint == -1)
            {
                System.Windows.Forms.Cursor.Current = IsDrawingInProgress ? ChartTools.DrawingTool.CreatingCursor : drawingTool.GrabCursor;
            }
            else if (selection.State == ChartMode.CreatedAndActivated)
            {
                System.Windows.Forms.Cursor.Current = IsDrawingInProgress ? ChartTools.DrawingTool.CreatingCursor : ChartTools.DrawingTool.MovingCursor;
            }
        }

        /// <summary>Do something when mouse pointer move out of chart</summary>
        internal virtual void OnMouseLeave(ChartHitMouseEventArgs e)
        {
        }

        /// <summary>
        /// Converts {x, y} pairs to Points in order; every pair needs at least two elements.
        /// </summary>
        protected static IList<Point> ToPointList(int[][] pointsToConvert)
        {
            IList<Point> points = new List<Point>();

            foreach (var point in pointsToConvert)
                points.Add(new Point(point[0], point[1]));

            return points;
        }

        /// <summary>
        /// Draws the segment between the two points, clipped to the window, then its ray
        /// extensions. Coordinates are truncated to int before clipping.
        /// </summary>
        public static void DrawRayLine(Graphics gr, ChartWindow ww, double xx0, double yy0, double xx1, double yy1,
                ChartTools.RayDirection ray, Pen linePen, Pen rayPen = null, bool highlight = false, Pen highlightPen = null)
        {
            var p1 = new Point((int)xx0, (int)yy0);
            var p2 = new Point((int)xx1, (int)yy1);
            ClipSegmentToRectangle(ww.ClientRectangle, ref p1, ref p2);

            // Skips drawing when, after clipping, neither end is inside the window or on its
            // border and either there is no ray or the segment does not cross the window.
            if (!ww.ClientRectangle.Contains(p1) && !ww.ClientRectangle.Contains(p2) && !IsPointOnRectangleBorder(p1, ww.ClientRectangle) &&
                    !IsPointOnRectangleBorder(p2, ww.ClientRectangle) &&
                    (ray == ChartTools.RayDirection.NotShown || !DistanceMath.SegmentCrossesRectangle(p1, p2, ww.ClientRectangle)))
                return;

            Point startPoint;
            Point endPoint;

            // The segment itself is always drawn with linePen; the rays use rayPen when one is
            // given.
            gr.DrawLine(linePen, p1, p2);

            if (ray != ChartTools.RayDirection.NotShown)
            {
                if (ray == ChartTools.RayDirection.BothDirections)
                {
                    // Both directions are drawn as two separate rays, left and right, from the
                    // clipped segment.
                    ClipLineToRectangle(ww.ClientRectangle, ChartTools.RayDirection.ToLeft, p1.X, p1.Y, p2.X, p2.Y,
                            out startPoint, out endPoint);
                    gr.DrawLine(rayPen ?? linePen, startPoint, endPoint);
                    ClipLineToRectangle(ww.ClientRectangle, ChartTools.RayDirection.ToRight, p1.X, p1.Y, p2.X, p2.Y,
                            out startPoint, out endPoint);
                    gr.DrawLine(rayPen ?? linePen, startPoint, endPoint);
                }
                else
                {
                    ClipLineToRectangle(ww.ClientRectangle, ray, p1.X, p1.Y, p2.X, p2.Y,
                            out startPoint, out endPoint);
                    gr.DrawLine(rayPen ?? linePen, startPoint, endPoint);
                }
            }

            // The highlight is drawn on top only when a pen is given.
            if (highlight && highlightPen != null)
            {
                DrawHighlightLine(gr, ww, p1.X, p1.Y, p2.X, p2.Y, ray, highlightPen);
            }
        }

        public void DrawLineWithRay(Graphics gr, ChartWindow ww, double xx0, double yy0, double xx1, double yy1, ChartTools.RayDirection ray)
        {
            // Line and rays both use the tool pen, with no highlight.
            DrawRayLine(gr, ww, xx0, yy0, xx1, yy1, ray, drawingTool.ToolPen, drawingTool.ToolPen, false, null);
        }

        /// <summary>
        /// Hook where subclasses paint their shape; Draw calls it before the handles.
        /// </summary>
        protected virtual void DrawGeneratixLines(Graphics gr, ChartWindow ww)
        {
        }

        /// <summary>
        /// Draw the shifted text with the background in chart drawing point.
        /// </summary>
        /// <param name="gr">Window Graphics object.</param>
        /// <param name="ww">Window object.</param>
        /// <param name="x">X coordinate of drawing point.</param>
        /// <param name="y">Y coordinate of drawing point.</param>
        /// <param name="text">Text to draw.</param>
        /// <param name="font">A font for drawing.</param>
        /// <param name="color">Color.</param>
        /// <returns>Bounds rectangle.</returns>
        public Rectangle DrawLabel(Graphics gr, ChartWindow ww, int x, int y,
                string text, Font font, Color color)
        {
            // Moves the label up by the font height plus one pixel so that it sits above the
            // point. For example, y = 100 with a 15-pixel font gives 84.
            y = y - font.Height - 1;
            using (new SolidBrush(color))
            {
                return DrawRotatedText(gr, text, font, new Point(x, y));
            }
        }

        public static string FormatFibonacciLevel(double fibLevel, double[][] points, InstrumentDescription instrDescr)
        {
            // The level as text; any "%$" in it is replaced by the formatted price.
            var m2 = fibLevel.ToString();
            // Price at this level between the two model points, measured from points[1]. With
            // points[1] at 100, points[0] at 200 and level 61.8, the price is 100 + 0.618 * 100 =
            // 161.8.
            var price = points[1][1] + fibLevel / 100 * (points[0][1] - points[1][1]);
            var s = UserSession.Current.formatPrice(instrDescr, price);
            return m2.Replace("%$", s);
        }

        protected Rectangle DrawRotatedText(Graphics gr, string Text,
                Font font, Point coords)
        {
            // No rotation: angle 0 about the origin.
            return DrawRotatedText(gr, Text, font, coords, 0, new Point());
        }

        protected Rectangle DrawRotatedText(Graphics gr, string Text,
                Font font, Point coords, int angle, Point rotationPoint)
        {
            // Null or empty text, or a disposed drawing, draws nothing and returns an empty
            // rectangle.
            if (string.IsNullOrEmpty(Text) || drawingTool == null) return Rectangle.Empty;

            // The graphics state is saved before the transform is replaced and restored at the
            // end, so the caller's transform and settings are kept.
            var state = gr.Save();
            var matrix = new System.Drawing.Drawing2D.Matrix();
            // The rotation replaces the current transform; it is not combined with it.
            matrix.RotateAt(angle, rotationPoint, System.Drawing.Drawing2D.MatrixOrder.Append);
            gr.Transform = matrix;
            matrix.Dispose();
            const int paddingTB = 3;
            var m = gr.MeasureString(Text, font);
            var x = coords.X;
            var y = coords.Y;
            // Bounds are in unrotated coordinates: the text width plus 3 pixels of padding on each
            // side, and the text height plus 3 pixels.
            var bounds = new Rectangle(x, y, (int)m.Width + paddingTB * 2, (int)m.Height + 3);
            Brush brush;
            var isToolSelected = false;

            // Because of short-circuiting, the rotated hit test, and so isToolSelected, runs only
            // when the drawing is not CreatedAndActivated. Both cases paint the highlight brush,
            // but only a hover hit also sends a change notice.
            if (selection.State == ChartMode.CreatedAndActivated ||
                (isToolSelected = IsRotatedRectangleHit(bounds, angle, movement.LastMouseLocation, rotationPoint)))
            {
                brush = drawingTool.HighlightBrush;

                if (isToolSelected)
                {
                    NotifyChartUpdate();
                }
            }
            else
            {
                brush = drawingTool.FillBrush;
            }

            // Text is drawn inside the same bounds, with its origin 3 pixels right of and 2 pixels
            // below the top-left corner.
            using (var format = new StringFormat())
                AppHost.AppContext2.GradientRectWithText(gr, bounds, 5, Text, brush, drawingTool.ForeColor, null, false,
                        format, font, AppHost.TextAnchor.BackgroundIsColor | AppHost.TextAnchor.TextVCenter |
                        AppHost.TextAnchor.TextHCenter | AppHost.TextAnchor.ApplyDrawingAngle, new Point(bounds.X + 3, bounds.Y + 2),
                        TextRenderingHint.SingleBitPerPixelGridFit, 0);

            gr.Restore(state);

            // Returned unrotated; IsRotatedRectangleHit applies the same angle and rotation point
            // for hit tests.
            return bounds;
        }

        public static bool IsRotatedRectangleHit(Rectangle bounds, float angle, Point location, Point rotationPoint)
        {
            // At angle 0 the plain rectangle test is used, which excludes the right and bottom
            // edges.
            if (angle == 0)
                return bounds.Contains(location);

            using (var m = new System.Drawing.Drawing2D.Matrix())
            {
                // Otherwise the rectangle is rotated as a path about the same point used for
                // drawing, and the path is tested for containment.
                m.RotateAt(angle, rotationPoint);
                using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    path.AddRectangle(bounds);
                    path.Transform(m);
                    return path.IsVisible(location.X, location.Y);
                }
            }
        }

        public virtual ArrayList Properties
        {
            get
            {
                // Builds a new list on each call, filled with the model's properties.
                var vector = new ArrayList();
                vector.AddRange(drawingTool.Properties);
                return vector;
            }
        }

        public virtual void callBack(ArrayList v)
        {
            // Sync handling applies only when the incoming list has the flag and the model
            // currently has sync on.
            var property = ChartStyles.PropertyItem.Find(v, "property.IsSyncActive");
            if (property != null && property.Value is bool synhValue && drawingTool.IsSyncActive)
            {
                //in case if tool is not creating right now - it has chartID property - we do not have to change it
                //in case if sync of tool is ON - chartid does not change
                if (!drawingTool.ChartId.HasValue && !synhValue)
                {
                    var chartProp = ChartStyles.PropertyItem.Find(v, "chartID");
                    chartProp?.Value = chartId;
                }
            }

            // The model applies the edited properties after the chart id adjustment above.
            drawingTool.callBack(v);
            drawingTool.NeedsRecalculation = true; //this parameter will be taken into account later - in UpdateScreenPoints()
            // Fibonacci tools get one label rectangle per level, and the resize clears all
            // previous bounds.
            if (drawingTool is ChartTools2.FibonacciToolBase rectangle) BilletCount = rectangle.Levels.Length;
        }

        public static void DrawHighlightLine(Graphics gr, ChartWindow ww, int xx0, int yy0, int xx1, int yy1, ChartTools.RayDirection ray, Pen highlightPen)
        {
            var p1 = new Point(xx0, yy0);
            var p2 = new Point(xx1, yy1);
            // Extends the segment according to the ray type before drawing it; the input points
            // are reused as the outputs.
            ComputeRayEndpoints(ww.ClientRectangle, p1, p2, ray, out p1, out p2);
            gr.DrawLine(highlightPen, p1, p2);
        }

        /// <summary>Find starting and ending points to draw ray from point, based on rectangle of visible part of your container</summary>
        public static void ClipLineToRectangle(Rectangle rect, ChartTools.RayDirection ray, double xx0, double yy0, double xx1, double yy1,
                out Point startPoint, out Point endPoint)
        {
            // When there are not two crossings, or there is no ray, the result is just the input
            // segment, clipped at the end.
            startPoint = new Point((int)xx0, (int)yy0);
            endPoint = new Point((int)xx1, (int)yy1);

            var points = new List<Point>();

            //* Y axis pos of left point
            var y = (rect.X - xx0) * (yy1 - yy0) / (xx1 - xx0) + yy0;
            // Each of the four tests keeps a crossing only strictly inside the edge's span, so a
            // line through a corner yields fewer than two points. A vertical line divides by zero
            // in the two y tests, giving an infinite or NaN y that fails both comparisons.
            if (y > rect.Y && y < rect.Y + rect.Height)
                points.Add(new Point(rect.X, (int)y));

            //* Y axis pos of right point
            y = (rect.Width - xx0) * (yy1 - yy0) / (xx1 - xx0) + yy0;
            if (y > rect.Y && y < rect.Y + rect.Height)
                points.Add(new Point(rect.Width, (int)y));

            //* X axis pos of top point
            var x = (rect.Y - yy0) * (xx1 - xx0) / (yy1 - yy0) + xx0;
            if (x > rect.X && x < rect.Width)
                points.Add(new Point((int)x, rect.Y));

            //* X axis pos of bottom point
            x = (rect.Y + rect.Height - yy0) * (xx1 - xx0) / (yy1 - yy0) + xx0;
            if (x > rect.X && x < rect.Width)
                points.Add(new Point((int)x, rect.Y + rect.Height));

            // Example with rect (0, 0, 400, 300) and points (100, 100) and (200, 150). The
            // crossings are (0, 50) and (400, 250), so ToRight gives (200, 150) to (400, 250) and
            // ToLeft gives (100, 100) to (0, 50).
            if (points.Count == 2 && ray != ChartTools.RayDirection.NotShown) //* and there must be 2 intersecting points
            {
                int xx = 0, yyy = 0;
                int endX = 0, endY = 0;

                // Rightward rays start at the input point with the larger x and end at the
                // crossing with the larger x. Forward takes this branch when the line runs left to
                // right.
                if (ray == ChartTools.RayDirection.ToRight || (ray == ChartTools.RayDirection.Forward && xx0 < xx1)) //* ray to the right
                {
                    xx = (int)(xx0 > xx1 ? xx0 : xx1);
                    yyy = (int)(xx0 > xx1 ? yy0 : yy1);
                    endX = points[0].X > points[1].X ? points[0].X : points[1].X;
                    endY = points[0].X > points[1].X ? points[0].Y : points[1].Y;
                }
                else if (ray == ChartTools.RayDirection.ToLeft || (ray == ChartTools.RayDirection.Forward && xx0 > xx1)) //* ray to the left
                {
                    // Leftward rays run from the input point with the smaller x to the crossing
                    // with the smaller x.
                    xx = (int)(xx0 < xx1 ? xx0 : xx1);
                    yyy = (int)(xx0 < xx1 ? yy0 : yy1);
                    endX = points[0].X < points[1].X ? points[0].X : points[1].X;
                    endY = points[0].X < points[1].X ? points[0].Y : points[1].Y;
                }
                else if (ray == ChartTools.RayDirection.Forward && xx0 == xx1) //* vertical line processing
                {
                    // Vertical Forward line: only the top and bottom tests add points, top first.
                    // The ray starts at the smaller y and ends on the top crossing when the first
                    // point is lower on screen, otherwise on the bottom one. DrawRayLine and
                    // ComputeRayEndpoints pass only ToLeft, ToRight or Forward; any other value
                    // with two crossings leaves both ends at (0, 0).
                    xx = (int)xx0;
                    yyy = (int)(yy0 > yy1 ? yy1 : yy0);
                    endX = points[0].X;
                    endY = yy0 > yy1 ? points[0].Y : points[1].Y;
                }

                startPoint = new Point(xx, yyy);
                endPoint = new Point(endX, endY);
            }

            // The chosen ends are clipped to the rectangle in every case.
            ClipSegmentToRectangle(rect, ref startPoint, ref endPoint);
        }

        /// <summary>Set new start/end points from input start/end points by ray type</summary>
        public static void ComputeRayEndpoints(Rectangle rect, Point startPoint, Point endPoint, ChartTools.RayDirection rayType,
                out Point outStartPoint, out Point outEndPoint)
        {
            // Receives the end that each clip call does not need.
            Point unusedPoint;

            var frayStartPoint = startPoint;
            var frayEndPoint = endPoint;

            // When the line crosses two edges, BothDirections spans from the left crossing to the
            // right crossing. ToLeft runs from the left crossing to the input point with the
            // larger x, and ToRight from the right crossing to the one with the smaller x. Forward
            // keeps the start point and takes the forward ray's end, and NotShown leaves both
            // points as given.
            switch (rayType)
            {
                //both
                case ChartTools.RayDirection.BothDirections:
                    ClipLineToRectangle(rect, ChartTools.RayDirection.ToLeft, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out unusedPoint, out frayStartPoint);
                    ClipLineToRectangle(rect, ChartTools.RayDirection.ToRight, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out unusedPoint, out frayEndPoint);
                    break;

                //left
                case ChartTools.RayDirection.ToLeft:
                    ClipLineToRectangle(rect, ChartTools.RayDirection.ToLeft, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out unusedPoint, out frayStartPoint);
                    ClipLineToRectangle(rect, ChartTools.RayDirection.ToRight, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out frayEndPoint, out unusedPoint);
                    break;

                //right
                case ChartTools.RayDirection.ToRight:
                    ClipLineToRectangle(rect, ChartTools.RayDirection.ToRight, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out unusedPoint, out frayStartPoint);
                    ClipLineToRectangle(rect, ChartTools.RayDirection.ToLeft, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out frayEndPoint, out unusedPoint);
                    break;

                case ChartTools.RayDirection.Forward:
                    ClipLineToRectangle(rect, ChartTools.RayDirection.Forward, startPoint.X, startPoint.Y, endPoint.X, endPoint.Y,
                            out unusedPoint, out frayEndPoint);
                    break;
            }

            outStartPoint = frayStartPoint;
            outEndPoint = frayEndPoint;
        }

        /// <summary>Set new start/end points from input start/end points, if they lie outside the chart rectangle</summary>
        public static void ClipSegmentToRectangle(Rectangle rect, ref Point point1, ref Point point2)
        {
            // Both ends inside means nothing to clip. Contains excludes the right and bottom
            // edges, so a point on them counts as outside.
            if (rect.Contains(point1) && rect.Contains(point2))
                return;

            // Corner points by coordinate: (X, Bottom), (X, Y), (Right, Y) and (Right, Bottom).
            // The four segments below are the left, top, right and bottom edges.
            var lt = new Point(rect.X, rect.Bottom);
            var lb = rect.Location;
            var rt = new Point(rect.Right, rect.Y);
            var rb = new Point(rect.Right, rect.Bottom);

            var borders = new List<LineSegment>
                {
                    new LineSegment(lt, lb),
                    new LineSegment(lb, rt),
                    new LineSegment(rt, rb),
                    new LineSegment(lt, rb)
                };

            // With one end inside, the outside end moves to the first edge the segment crosses, in
            // list order.
            if (rect.Contains(point1) && !rect.Contains(point2))
            {
                var segment = new LineSegment(point1, point2);
                FindCrossPoint(borders, segment, ref point2);
            }
            else if (rect.Contains(point2) && !rect.Contains(point1))
            {
                var segment = new LineSegment(point2, point1);
                FindCrossPoint(borders, segment, ref point1);
            }
            else
            {
                // With both ends outside, the segment is replaced by its two edge crossings. Any
                // other count, a miss included, leaves the points unchanged.
                var segment = new LineSegment(point1, point2);
                var crossPoints = new List<Point>();

                foreach (var border in borders)
                {
                    var crossPoint = FindCrossPoint(segment, border);
                    if (crossPoint.HasValue)
                        crossPoints.Add(crossPoint.Value);
                }

                if (crossPoints.Count != 2) return;

                point1 = crossPoints[0];
                point2 = crossPoints[1];
            }
        }

        /// <summary>
        /// Leaves point unchanged when no edge is crossed.
        /// </summary>
        private static void FindCrossPoint(List<LineSegment> segmentsList, LineSegment segment, ref Point point)
        {
            Point? crossPoint = null;

            foreach (var l in segmentsList)
            {
                crossPoint = FindCrossPoint(segment, l);
                if (!crossPoint.HasValue) continue;

                point = crossPoint.Value;
                return;
            }
        }

        /// <summary>
        /// Segment intersection by cross products: C and D must lie on opposite sides of line AB,
        /// and A and B on opposite sides of line CD. k is the fraction along CD where it meets AB.
        /// For A(0, 0), B(10, 0), C(5, -5) and D(5, 5): v1 = -50, v2 = 50, v3 = 50, v4 = -50 and k
        /// = 0.5, giving (5, 0). The result is truncated to int.
        /// </summary>
        private static Point? FindCrossPoint(LineSegment segmentAB, LineSegment segmentCD)
        {
            var a = segmentAB.StartPoint;
            var b = segmentAB.EndPoint;
            var c = segmentCD.StartPoint;
            var d = segmentCD.EndPoint;

            var ac = new Vector(c.X - a.X, c.Y - a.Y);
            var ab = new Vector(b.X - a.X, b.Y - a.Y);
            var ad = new Vector(d.X - a.X, d.Y - a.Y);
            var cd = new Vector(d.X - c.X, d.Y - c.Y);
            var ca = new Vector(a.X - c.X, a.Y - c.Y);
            var cb = new Vector(b.X - c.X, b.Y - c.Y);

            var v1 = Vector.CrossProduct(ab, ac);
            var v2 = Vector.CrossProduct(ab, ad);
            // Collinear segments, with both cross products zero, return null.
            if (v1 == 0 && v2 == 0 || ValuesIsSameSign(v1, v2)) return null;

            var v3 = Vector.CrossProduct(cd, ca);
            var v4 = Vector.CrossProduct(cd, cb);
            if (ValuesIsSameSign(v3, v4)) return null;

            var k = Math.Abs(v1) / Math.Abs(v2 - v1);

            return new Point
                {
                    X = (int)(segmentCD.StartPoint.X + (segmentCD.EndPoint.X - segmentCD.StartPoint.X) * k),
                    Y = (int)(segmentCD.StartPoint.Y + (segmentCD.EndPoint.Y - segmentCD.StartPoint.Y) * k)
                };
        }

        private static bool ValuesIsSameSign(double value1, double value2)
        {
            // For example, 2 and 3 give true, 2 and -3 give false, and 0 and 3 give true.
            return (value1 >= 0) ^ (value2 <= 0);
        }

        #region IToolOwner

        public virtual void Localize()
        {
            // Forwards to the model, as do the scheme and template members below. They all need
            // the model, so they must not be called after Dispose.
            drawingTool.Localize();
        }

        public void SaveSchemeDefault()
        {
            drawingTool.SaveSchemeDefault();
        }

        public void LoadSchemeMyProperties()
        {
            drawingTool.LoadSchemeMyProperties();
        }

        public ArrayList LoadSchemeDefaultProperties()
        {
            return drawingTool.LoadSchemeDefaultProperties();
        }

        public bool TemplateMode
        {
            get { return drawingTool.TemplateMode; }
            set { drawingTool.TemplateMode = value; }
        }

        public string Name
        {
            // The display name comes from the action processor's lookup by tool type.
            get { return DataProcessor.GetToolName(drawingTool.ToolType); }
        }
        #endregion IToolOwner

        /// <summary>
        /// Gets value indicating whether to draw the <see cref="ChartDrawing"/> or not.
        /// </summary>
        public bool IsCallerExist
        {
            // False after Dispose.
            get { return !isDisposed; }
        }

        private static bool IsPointOnRectangleBorder(Point point, Rectangle rectangle)
        {
            // Inclusive test: a point exactly on any edge, Right and Bottom included, counts.
            // DrawRayLine uses it for edge points that Contains rejects.
            if (point.X == rectangle.X || point.X == rectangle.Right)
            {
                if (point.Y >= rectangle.Top && point.Y <= rectangle.Bottom)
                {
                    return true;
                }
            }

            if (point.Y == rectangle.Y || point.Y == rectangle.Bottom)
            {
                if (point.X >= rectangle.X && point.X <= rectangle.Right)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Disunite <see cref="ChartDrawing"/> from its caller.
        /// Call it when tool and its caller have no object references each other.
        /// </summary>
        public virtual void Dispose()
        {
            drawingTool = null; // let GC destroy all other tool and drawing objects
            isDisposed = true; // has not to draw
        }

        public virtual void OnFinishCreationTool()
        {
        }

        #region Fields

        /// <summary>
        /// The drawing's model: its points, type and settings.
        /// </summary>
        protected ChartTools.DrawingTool drawingTool;

        /// <summary>
        /// The model's points on the screen, {x, y} each.
        /// </summary>
        protected int[][] screenPoints;
        /// <summary>
        /// Bounds of text labels and similar hit areas, in screen pixels. BilletIsSelectCheck tests
        /// them, and the BilletCount setter resets them.
        /// </summary>
        protected Rectangle[] billetRects = new Rectangle[0];
        /// <summary>
        /// Selection state; its State setter notifies the tool manager.
        /// </summary>
        protected ToolState selection;
        /// <summary>
        /// Drag state: the grabbed handle, the whole-move flag, the press point, the snapshot and
        /// the last mouse position.
        /// </summary>
        protected MovementController movement;
        /// <summary>
        /// Which axes a handle move may change; Both unless a subclass sets it.
        /// </summary>
        protected PointDirection pointDirection;
        protected long chartId;
        protected bool isDisposed;
        /// <summary>
        /// Shared by all drawings and set by the static constructor.
        /// </summary>
        protected static ChartTools.ToolManager toolManager;

        #endregion

        #region The same members under the names the drawings use

        /// <summary>
        /// Each member in this region is another name for one of the fields above. Setters assign
        /// the field itself, so a change made through any name is seen by all the others and by
        /// Draw and the hit tests.
        /// </summary>
        public ChartTools.DrawingTool Tool => drawingTool;
        public ChartTools.DrawingTool TradeLogicTool => drawingTool;
        public int[][] ScreenPoints => screenPoints;
        protected int[][] drawScreenPoints { get { return screenPoints; } set { screenPoints = value; } }
        protected Rectangle[] BilletRects { get { return billetRects; } set { billetRects = value; } }
        public ChartTools.DrawingTool DCTool => drawingTool;
        public ToolState State => selection;
        public ToolState Selection => selection;
        public MovementController Movement => movement;
        public MovementController MouseState => movement;
        public long ChartId => chartId;
        protected int[][] fqo { get { return screenPoints; } set { screenPoints = value; } }
        protected Rectangle[] fqp { get { return billetRects; } set { billetRects = value; } }
        protected PointDirection fqq { get { return pointDirection; } set { pointDirection = value; } }
        protected internal ChartTools.DrawingTool fqr { get { return drawingTool; } set { drawingTool = value; } }
        protected internal ChartTools.DrawingTool dc => drawingTool;
        protected Rectangle[] TextBounds => billetRects;
        protected Rectangle[] stepPoints => billetRects;
        protected MovementController moveState => movement;
        protected MovementController MoveInfo => movement;
        protected MovementController Interaction => movement;
        /// <summary>The drawing's selection state (its Mode), under the name the Elliott and vertical-lines drawings use.</summary>
        protected ToolState Chart => selection;
        /// <summary>The drawing's points on screen.</summary>
        public int[][] Points => screenPoints;
        protected ToolState fqv { get { return selection; } set { selection = value; } }
        protected MovementController fqw { get { return movement; } set { movement = value; } }

        #endregion

        /// <summary>The drawing's data (the action processor's name).</summary>
        public ChartTools.DrawingTool Model => drawingTool;
        /// <summary>The drawing cannot be moved (its state is LockedLocation).</summary>
        public bool IsLocked => drawingTool != null && drawingTool.DrawingState == ChartTools.DrawingState.LockedLocation;

        #region Selection and movement state

        /// <summary>
        /// The selection state of a drawing: whether it is hovered, selected or being edited, which
        /// handle is selected or dragged, and which of its areas the mouse is over or pressed.
        /// </summary>
        public class ToolState
        {
            /// <summary>
            /// The drawing whose SelectionChanged receives mode changes. It may be null, and then
            /// changes are not reported.
            /// </summary>
            private readonly ChartDrawing owner;

            public ToolState(ChartDrawing owner)
            {
                this.owner = owner;
                // -1 means no handle.
                SelectedPoint = -1;
                DraggedPoint = -1;
            }

            /// <summary>
            /// Hovered (Selected), being edited (CreatedAndActivated) or neither.
            /// </summary>
            public ChartMode State
            {
                get { return Mode; }
                set
                {
                    // Setting the same mode again sends nothing.
                    if (Mode == value)
                        return;
                    Mode = value;
                    owner?.SelectionChanged(value);
                }
            }

            /// <summary>
            /// Backing mode; writing Mode directly bypasses the notice sent by State.
            /// </summary>
            public ChartMode Mode { get; set; } = ChartMode.NotCreatedNotSelected;

            /// <summary>
            /// The handle under the mouse, or -1.
            /// </summary>
            public int SelectedPoint { get; set; }

            /// <summary>
            /// The handle being dragged, or -1.
            /// </summary>
            public int DraggedPoint { get; set; }

            /// <summary>
            /// True while a handle is dragged or while the owner's movement reports a move.
            /// </summary>
            public bool IsDragging => DraggedPoint != -1 || owner != null && owner.movement != null && owner.movement.IsMoving;

            /// <summary>The drawing is being created (its tool's state); clearing it ends the creation (normal state).</summary>
            public bool IsCreating
            {
                get { return owner?.drawingTool != null && owner.drawingTool.State == ChartTools.DrawingState.Creating; }
                set
                {
                    if (owner?.drawingTool == null)
                        return;
                    // Clearing only ends creation; a drawing in another state, such as
                    // LockedLocation, keeps that state.
                    if (value)
                        owner.drawingTool.State = ChartTools.DrawingState.Creating;
                    else if (owner.drawingTool.State == ChartTools.DrawingState.Creating)
                        owner.drawingTool.State = ChartTools.DrawingState.UnlockedLocation;
                }
            }

            public int HoverArea { get; set; }
            public int PressedArea { get; set; }

            public void Deselect()
            {
                // Goes through State, so deselecting an idle drawing sends no notice, while the
                // handle indexes are always reset.
                State = ChartMode.NotCreatedNotSelected;
                SelectedPoint = -1;
                DraggedPoint = -1;
            }

        #region Fields

        public bool IsMoving { get; set; }
        public int SelectedPointIndex { get; set; }

        #endregion
    }

        #endregion
    }
}
