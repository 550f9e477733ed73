/*
 * Keeps a per-window list of drawing views in step with the shared ToolManager cache, paints them
 * onto the chart and routes mouse input to them. Cache add and remove events create or dispose
 * views, filtered by instrument, window number and chart id or sync state, while RepopulateTools
 * rebuilds the whole list. A left press selects a tool and grabs it into toolsToMove, later moves
 * drag it or update the hover, and the release finishes the move or counts it as a click. Every
 * Remove method goes back through the cache, whose removal event then updates the list. The list
 * is shared with Draw under locker, and selection changes are announced through
 * SelectedToolsChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Runtime.Script.Charts.Drawings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;
using App.Drawing;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using CreationMode = ChartTools.CreationMode;
using DrawingState = ChartTools.DrawingState;
using SnapModeFactory = Charting.SnapBehaviorFactory;
using DataProcessor = Charting.ChartActionProcessor;
// The drawing that edits its text in a control laid over the chart (a double click opens it).
using ToolControl = App.Drawing.TextTool;

namespace Charting
{
    /// <summary>
    /// Extension of Chart control with ability to draw trends.
    /// </summary>
    public partial class ChartToolManager : ChartIndicatorBase, IAutoscaleSource, ISnapHandler
    {
        #region ToolAdded

        /// <summary>
        /// Subscribers receive the new view and the index of this manager's window within its
        /// container, found with IndexOf on window.Container.Windows, so the window field has to be
        /// set before a tool arrives.
        /// </summary>
        public event Action<ChartDrawing, int> ToolAdded;

        protected void RaiseToolAdded(ChartDrawing ToolView)
        {
            ToolAdded?.Invoke(ToolView, window.Container.Windows.IndexOf(window));
        }

        #endregion

        #region ToolRemoved

        /// <summary>
        /// Deleted tool event
        /// </summary>
        public event Action<ChartDrawing> ToolRemoved;
        protected void RaiseToolRemoved(ChartDrawing ToolView)
        {
            ToolRemoved?.Invoke(ToolView);
        }

        #endregion

        #region Repopulated

        /// <summary>
        /// Update tools event
        /// </summary>
        public event Action Repopulated;

        #endregion

        /// <summary>
        /// Returns the live list rather than a copy; RepopulateTools swaps in a new list, so a
        /// reference kept by a caller stops tracking the manager after a repopulate.
        /// </summary>
        public List<ChartDrawing> Tools => tools;
        protected List<ChartDrawing> m_Tools => tools;

        /// <summary>
        /// Setting the instrument rebuilds the whole tool list for it, even when the same
        /// instrument is assigned again.
        /// </summary>
        public virtual Trading.Orders.IInstrument Instrument
        {
            get { return instrument; }
            set
            {
                instrument = value;
                RepopulateTools();
            }
        }

        public AdvancedChartControl Chart => chart;

        public override bool UseInAutoscale
        {
            get { return useInAutoscale; }
            set { useInAutoscale = value; }
        }

        /// <summary>
        /// The setter raises HoveredToolChanged only when the value actually changes, so repeated
        /// hovers over the same tool fire nothing.
        /// </summary>
        public ChartDrawing HoveredTool
        {
            get { return hoveredTool; }
            set
            {
                if (hoveredTool != value)
                {
                    hoveredTool = value;
                    RaiseToolHovered();
                }
            }
        }

        #region HoveredToolChanged

        /// <summary>
        /// Fires when user hovers other tool
        /// </summary>
        public event Action<ChartDrawing> HoveredToolChanged;

        protected void RaiseToolHovered()
        {
            if (HoveredToolChanged != null)
                HoveredToolChanged(hoveredTool);
        }

        #endregion

        #region Method - GetActiveTools
        /// <summary>
        /// Method for getting visible tools.
        /// </summary>
        public List<ChartDrawing> GetActiveTools()
        {
            // Visible here means any mode other than Invisible; null entries are dropped, and
            // unlike GetSelectedTools no ownership or timeframe check through SkipTool is made.
            List<ChartDrawing> visibleTools = new List<ChartDrawing>();

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                if (tool != null && tool.State.Mode != ChartMode.Invisible)
                    visibleTools.Add(tool);
            }

            return visibleTools;
        }
        #endregion

        #region Method - GetSelectedTools
        /// <summary>
        /// A method for getting tools that are being edited.
        /// </summary>
        public List<ChartDrawing> GetSelectedTools()
        {
            List<ChartDrawing> tools = new List<ChartDrawing>();

            for (int i = 0; i < this.tools.Count; i++)
            {
                ChartDrawing tool = this.tools[i];

                // A tool counts as selected only when it is in Editing mode and SkipTool keeps it,
                // so a selected tool of another chart, or one hidden on the current timeframe, is
                // left out.
                if (tool != null && tool.State.Mode == ChartMode.Editing
                    && !SkipTool(tool))
                    tools.Add(tool);
            }

            return tools;
        }
        #endregion

        #region Method - SelectAllTools
        /// <summary>
        /// Selects all tools of this chart.
        /// </summary>
        public void SelectAllTools()
        {
            for (int i = 0; i < tools.Count; i++)
            {
                // Same ownership test as SkipTool (sync active, or chart id equal to this
                // chart's), but without the timeframe check, so tools hidden on the current
                // timeframe are selected too.
                if (tools[i].TradeLogicTool.IsSyncActive ||
                     tools[i].TradeLogicTool.ChartId.HasValue && tools[i].TradeLogicTool.ChartId.Value == chartId)
                {
                    tools[i].State.Mode
                        = ChartMode.Editing;
                }
            }

            RaiseSelectedToolsChanged();
        }
        #endregion

        #region SelectedToolsChanged

        public event Action<List<ChartDrawing>> SelectedToolsChanged;

        protected void RaiseSelectedToolsChanged()
        {
            // Handlers receive the visible tools from GetActiveTools, not only the ones in Editing
            // mode.
            if (SelectedToolsChanged != null)
                SelectedToolsChanged(GetActiveTools());
        }

        #endregion

        public ChartToolManager(long chartID,
                                int windowNumber,
                                AdvancedChartControl chart,
                                Charting.AppContext fApp,
                                ToolPlacementHandler newToolRenderer)

        {
            // The list starts empty; it is filled by RepopulateTools through the Instrument
            // setter, or one view at a time by cache add events.
            tools = new List<ChartDrawing>();
            toolsToMove = new List<ChartDrawing>();
            useSmoothingMode = true;
            locker = new object();
            useSnapMode = true;
            chartId = chartID;
            chartWindow = windowNumber;
            this.chart = chart;
            this.fApp = fApp;
            toolRenderer = newToolRenderer;

            // Snapping starts off while useSnapMode starts on; the two are independent, one
            // choosing the snap behaviour and the other whether drags receive the series.
            ApplyNewSnapMode(false);
            // Subscribing to the shared ToolManager means this manager hears every tool added or
            // removed anywhere; the handlers filter by instrument and window.
            Subscribe();
        }

        public bool TakeCreationRequest()
        {
            // Consumes the armed new-tool flag: the first call after it is set returns true and
            // clears it, later calls return false until it is set again.
            if (newToolMode)
            {
                newToolMode = false;
                return true;
            }

            return false;
        }

        protected virtual void Subscribe()
        {
            ToolManager.Instance.ToolAdded += new ToolEventHandler(ToolsCache_OnAddTool);
            ToolManager.Instance.ToolRemoved += new ToolEventHandler(ToolsCache_OnRemoveTool);
        }

        protected virtual void Unsubscribe()
        {
            // Detaches only when fApp is set; removing a freshly built delegate works because
            // delegates with the same target and method compare equal.
            if (fApp != null)
            {
                ToolManager.Instance.ToolAdded -= new ToolEventHandler(ToolsCache_OnAddTool);
                ToolManager.Instance.ToolRemoved -= new ToolEventHandler(ToolsCache_OnRemoveTool);
            }
        }

        public void SetApplication(Charting.AppContext application)
        {
            // Detaches from the cache events before the context changes and reattaches afterwards.
            Unsubscribe();
            fApp = application;
            Subscribe();
        }

        protected virtual void ToolsCache_OnRemoveTool(DrawingTool tool)
        {
            // A manager without an instrument takes no views from the cache, so there is nothing
            // to remove.
            if (instrument == null)
            {
                return;
            }

            var item = FindToolView(tool);
            if (item != null)
            {
                // Removal takes locker, the lock Draw holds while iterating tools, so a view
                // doesn't vanish in the middle of a paint pass.
                lock (locker)
                {
                    tools.Remove(item);
                }

                RaiseToolRemoved(item);

                // Clearing through the property raises HoveredToolChanged with null.
                if (item == hoveredTool)
                    HoveredTool = null;

                if (item.State.Mode == ChartMode.Editing)
                {
                    RaiseSelectedToolsChanged();
                }

                // Disposed last, after every handler above has seen the view.
                item.Dispose();
            }
        }

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // A hovered tool decides the cursor: hand over its billet, size while it is not in the
            // middle of being drawn, lock otherwise; without one, armed new-tool mode shows a
            // cross and everything else falls back to the base layer.
            if (hoveredTool != null)
            {
                if (HoveredTool.BilletIsSelectCheck(e.Location.X, e.Location.Y))
                {
                    return DrawingTool.hand;
                }
                else if (!hoveredTool.IsDrawingInProgress)
                {
                    return DrawingTool.size;
                }
                else
                {
                    return DrawingTool.lockC;
                }
            }

            if (newToolMode)
            {
                return DrawingTool.cross;
            }
            else
            {
                return base.GetCursor(e);
            }
        }

        internal ChartDrawing FindToolView(DrawingTool tool)
        {
            // Linear search by reference to the cache object; null when no view wraps it.
            for (int c = 0; c < tools.Count; c++)
            {
                if (tools[c].TradeLogicTool == tool)
                {
                    return tools[c];
                }
            }
            return null;
        }

        protected virtual void ToolsCache_OnAddTool(DrawingTool tool)
        {
            // Tools of another window number belong to another manager, and nothing is built
            // before an instrument is set.
            if (instrument == null || chartWindow != tool.window_number)
            {
                return;
            }

            if (ToolManager.Instance.IsToolForInstrument(tool, instrument, chart.SyncDrawingsMode))
            {
                ChartDrawing item = ChartDrawing.CreateTool(tool, chartId, chart);

                // A tool in ModeCreationFix arrives already selected and SelectTool deselects
                // every other editing tool; with raiseEvent false, SelectedToolsChanged fires only
                // if some tool was actually deselected.
                if (tool.CreationMode == CreationMode.ModeCreationFix)
                {
                    item.State.Mode = ChartMode.Editing;
                    SelectTool(item, false, true);
                }

                // Appended at the end, so it is drawn last, on top, and hit first by the reverse
                // loops in HandleHover and ProcessMouseDown.
                tools.Add(item);

                RaiseToolAdded(item);

                item.OnFinishCreationTool();
            }
        }

        public virtual void RepopulateTools()
        {
            // Views are built into a fresh list before the old ones are disposed, so the field
            // never points at a list of disposed views.
            List<DrawingTool> all_tools = ToolManager.Instance.GetToolsForInstrument(instrument, chart.SyncDrawingsMode);

            List<ChartDrawing> newTools = new List<ChartDrawing>();

            for (int i = 0; i < all_tools.Count; i++)
            {
                if (chartWindow == all_tools[i].window_number)
                {
                    all_tools[i].LoadInstrumentPrecisionAsync();

                    ChartDrawing item = ChartDrawing.CreateTool(all_tools[i], chartId, chart);

                    newTools.Add(item);
                }
            }

            // Old views are disposed even when the same cache tools are wrapped again in the new
            // list.
            tools.ForEach(tool => tool.Dispose());

            tools = newTools;

            if (Repopulated != null)
                Repopulated();

            // Listeners hear about the new list first and about selection after.
            RaiseSelectedToolsChanged();
        }

        public override void Draw(Graphics gr,
                                  ChartWindow window,
                                  ChartWindowManager windowsContainer,
                                  object advParams = null)
        {
            // advParams has to be a DrawParams; the cast throws otherwise.
            DrawParams param = (DrawParams)advParams;

            var Series = param.SeriesRenderer.Series;

            if (useSmoothingMode)
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Clipping to the window keeps tools from painting over neighbouring windows; clip and
            // smoothing are reset after the try, so an exception from one tool ends this pass but
            // still restores both.
            gr.SetClip(window.ClientRectangle);
            try
            {
                // Holding locker keeps ToolsCache_OnRemoveTool from removing views during the
                // loop.
                lock (locker)
                    DrawAllTools(gr, window, param);
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
            gr.ResetClip();

            if (useSmoothingMode)
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        }

        protected virtual void DrawAllTools(Graphics gr, ChartWindow window, DrawParams param)
        {
            // With no ToolsVisible key the mode counts as Invisible. Invisible draws only
            // HideOnTimeFrame tools, InSelected draws only the others, and any other value draws
            // both.
            DrawMode toolsVisibility = DrawMode.Invisible;

            if (param.Properties.ContainsKey(RenderKey.ToolsVisible))
            {
                toolsVisibility = param.Properties[RenderKey.ToolsVisible];
            }

            ChartSeries2 series = param.Chart.CurrentSeries;

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing view = tools[i];

                if (SkipTool(view))
                {
                    continue;
                }

                if (view.TradeLogicTool.HideOnTimeFrame && toolsVisibility == DrawMode.InSelected)
                {
                    continue;
                }

                if (!view.TradeLogicTool.HideOnTimeFrame && toolsVisibility == DrawMode.Invisible)
                {
                    continue;
                }

                // A null or empty APPS list means every period; otherwise the current series
                // period, converted with ToDrawingToolsAPP, has to be in it.
                if ((view.TradeLogicTool.APPS == null || view.TradeLogicTool.APPS.Count == 0 ||
                    view.TradeLogicTool.APPS.Contains(series.CashItem.Period.ToDrawingToolsAPP())))
                {
                    // Screen points are recomputed just before drawing, so they follow the
                    // window's current scale.
                    view.UpdateScreenPoints(window, series);
                    view.Draw(gr, window, param);
                }
            }
        }

        /// <summary>
        /// Returns true (skip) for a view with no cache tool, for one whose Timeframe excludes the
        /// chart's current timeframe unless ignoreTimeFrameCheck is set, and for one that is
        /// neither sync active nor tagged with this chart's id. Example: chartId 7 and a tool with
        /// ChartId 9, not synced, is skipped; the same tool with IsSyncActive is kept.
        /// </summary>
        public virtual bool SkipTool(ChartDrawing tool, bool ignoreTimeFrameCheck = false)
        {
            var t = tool?.TradeLogicTool;
            if (t == null)
                return true;

            if (!ignoreTimeFrameCheck)
            {
                if (t.Timeframe != null)
                {
                    if (!t.Timeframe.InRange(Chart?.CurrentTimeFrame))
                    {
                        return true;
                    }
                }
            }

            if (t.IsSyncActive || t.ChartId.HasValue && t.ChartId.Value == chartId)
            {
                return false;
            }

            return true;
        }

        public override void Dispose()
        {
            // Detaching first, when fApp is set, keeps the removals below from coming back through
            // ToolsCache_OnRemoveTool, which would change tools while it is being enumerated.
            Unsubscribe();
            // Only tools tagged with this chart's id leave the shared cache; synced tools with
            // another or no chart id stay.
            foreach (var tool in tools.Where(x => x.TradeLogicTool.ChartId != null && x.TradeLogicTool.ChartId.Value == chartId))
            {
                ToolManager.Instance.RemoveTool(tool.TradeLogicTool);
            }

            chart = null;
            fApp = null;
            instrument = null;
            base.Dispose();
        }

        protected virtual void RemoveNotSyncTools()
        {
            // Picks this chart's own tools that are not synced; synced ones and those of other
            // charts are kept.
            var toolsToRemove = tools.Select(t => t.TradeLogicTool).Where(t => !t.IsSyncActive && t.ChartId != null && t.ChartId.Value == chartId);
            foreach (var tool in toolsToRemove)
            {
                ToolManager.Instance.RemoveTool(tool);
            }
        }

        #region Mouse Handle

        /// <summary>
        /// When the placement handler is active at the point, the mouse handlers step aside and
        /// return false.
        /// </summary>
        private bool IsInToolMode(ChartWindow window, System.Drawing.Point location)
            => toolRenderer != null && toolRenderer.IsActiveForWindow(window, location);

        private bool IsInToolMode(ChartHitMouseEventArgs e)
            => IsInToolMode(e.eventWindow, e.Location);

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            try
            {
                if (IsInToolMode(e))
                    return false;

                int x = e.Location.X;
                int y = e.Location.Y;

                // A nonempty toolsToMove means a press grabbed a tool; moves outside the event
                // window are ignored rather than dragging the tool off it.
                if (toolsToMove.Count > 0)
                {
                    if (IsPointInWindow(e, x, y))
                        ProcessMouseMoveOnDrawingMode(e, x, y);
                }
                else
                {
                    HandleHover(e, x, y);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            // Always false, so other layers still receive the move.
            return false;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            try
            {
                if (IsInToolMode(e))
                    return false;

                // Only the left button ends a drag; a right click during a drag is cancelled in
                // ProcessMouseDown instead.
                if (e.Button == MouseButtons.Left)
                    ProcessMouseUpOnDrawingMode(e);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            return false;
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (IsInToolMode(e) || e.eventWindow == null)
                return false;

            bool handled = false;

            // The main layer first forwards the mouse-down to the tool layers of every expanded
            // indicator window. Their results only set the value that is returned at the end; they
            // never stop this layer's own handling. An indicator drawn in the main window has this
            // layer as its window's one and is skipped.
            if (!(this is ToolsLayer) && Chart.IndicatorRenderers.Count > 0)
            {
                for (int i = 0; i < Chart.IndicatorRenderers.Count; i++)
                {
                    ChartWindow indicatorWindow = Chart.WindowsContainer.Windows[Chart.IndicatorRenderers[i].WindowIndex];
                    // A collapsed window's layer doesn't get the event.
                    if (indicatorWindow.ToolsController != this && !indicatorWindow.IsCollapsed && indicatorWindow.ToolsController.ProcessMouseDown(e))
                        handled = true;
                }
            }

            if (e.Button == MouseButtons.Left)
            {
                try
                {
                    int x = e.Location.X;
                    int y = e.Location.Y;

                    // While the track cursor is being interacted with, the layer returns false at
                    // once, even if an indicator layer above reported the event handled.
                    if (chart.TrackCursorRenderer != null && chart.TrackCursorRenderer.IsInteracting(e.Location))
                        return false;

                    // In new-tool mode a left click copies the first selected tool so its first
                    // anchor lands on the click; with no selection nothing is copied, yet the
                    // click is still consumed. The mode stays armed only when the placement
                    // handler asks to keep it.
                    if (newToolMode)
                    {
                        List<ChartDrawing> selectedTools = GetSelectedTools();
                        if (selectedTools.Count > 0)
                            CloneTool(selectedTools[0], window, e.Location.X, e.Location.Y);

                        if (toolRenderer == null || !toolRenderer.KeepToolMode)
                            newToolMode = false;

                        return true;
                    }

                    // Selection is updated first, so the tool grabbed below is already in Editing
                    // mode.
                    ProcessSelectionList(x, y, e.eventWindow.ClientRectangle);

                    // Reverse order gives the last tool in the list, drawn on top, the first
                    // chance at the press; only one tool is grabbed per press, and a press on a
                    // tool's billet doesn't start a drag.
                    for (int i = tools.Count - 1; i >= 0; i--)
                    {
                        ChartDrawing tool = tools[i];

                        if (!SkipTool(tool) && tool.ProcessActivate(x, y, e.eventWindow.ClientRectangle))
                        {
                            if (!tool.BilletIsSelectCheck(e.Location.X, e.Location.Y))
                            {
                                tool.OnMouseDown(e);
                                toolsToMove.Add(tool);
                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
            else if (e.Button == MouseButtons.Right && toolsToMove.Count > 0)
            {
                // A right click while dragging hands the grabbed tools to CancelMoving and
                // consumes the click.
                CancelMoving();
                return true;
            }

            return handled;
        }

        public override void ProcessMouseLeave(EventArgs e)
        {
        }

        /// <summary>
        /// The range is half-open: with X 10 and Width 100, x from 10 to 109 is inside and 110 is
        /// not; y works the same way.
        /// </summary>
        internal static bool IsPointInWindow(ChartWindow window, int x, int y)
        {
            if (window == null) return false;

            Rectangle bounds = window.ClientRectangle;
            return (x >= bounds.X && x < bounds.X + bounds.Width)
                && (y >= bounds.Y && y < bounds.Y + bounds.Height);
        }

        internal static bool IsPointInWindow(ChartWindow window, Point point)
        {
            if (window == null) return false;

            Rectangle bounds = window.ClientRectangle;
            int x = point.X;
            int y = point.Y;

            return (x >= bounds.X && x < bounds.X + bounds.Width)
                && (y >= bounds.Y && y < bounds.Y + bounds.Height);
        }

        /// <summary>
        /// Also rejects events from a window other than this manager's own, when one is set.
        /// </summary>
        protected bool IsPointInWindow(ChartHitMouseEventArgs e, int x, int y)
        {
            if (e == null) return false;

            ChartWindow ew = e.eventWindow;
            if (ew == null) return false;
            if (window != null && ew != window) return false;

            return IsPointInWindow(ew, x, y);
        }

        protected virtual void ProcessSelectionList(int x, int y, Rectangle screenRect)
        {
            // ModifierKeys equal to Keys.Control means Control held alone; Control with Shift does
            // not toggle.
            bool isControlPressed = Control.ModifierKeys == Keys.Control;
            ChartDrawing selectedTool = null;

            // Forward order here, unlike the reverse loops in ProcessMouseDown and HandleHover; a
            // tool with a dragged point counts as hit even away from the cursor.
            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                if (tool.IsSelectCheck(x, y, screenRect)
                    || tool.State.DraggedPoint != -1)
                {
                    selectedTool = tool;

                    // Control-clicking a tool that is already selected deselects it and ends its
                    // move; selectedTool stays set, so SelectTool keeps the other selections.
                    if (tool.State.Mode == ChartMode.Editing
                        && isControlPressed)
                    {
                        tool.State.Deselect();
                        tool.ProcessMoveFinish();

                        break;
                    }

                    tool.State.Mode = ChartMode.Editing;
                    break;
                }
            }

            // With Control held and a tool hit the other selections stay; otherwise every other
            // editing tool is deselected. raiseEvent is true, so the event fires after every
            // click.
            SelectTool(selectedTool, isControlPressed, true);
        }

        /// <summary>
        /// raiseEvent is forced on whenever some tool is deselected, so a caller passing false
        /// still gets the event when the selection shrinks.
        /// </summary>
        private void SelectTool(ChartDrawing selectedTool, bool isControlPressed, bool raiseEvent)
        {
            if (selectedTool == null || !isControlPressed)
            {
                for (int i = 0; i < tools.Count; i++)
                {
                    ChartDrawing tool = tools[i];
                    if (tool != selectedTool && tool.State.Mode == ChartMode.Editing)
                    {
                        tool.State.Deselect();

                        tool.ProcessMoveFinish();
                        raiseEvent = true;
                    }
                }
            }

            if (raiseEvent)
                RaiseSelectedToolsChanged();
        }

        private bool ProcessMouseUpOnDrawingMode(MouseEventArgs e)
        {
            int x = e.Location.X;
            int y = e.Location.Y;

            if (toolsToMove.Count > 0)
            {
                return FinishMoving();
            }

            return false;
        }

        /// <summary>
        /// Each grabbed tool either completes its move or, if it never started moving, gets a
        /// click; it is then deactivated and dropped, with RemoveAt(i--) keeping the index on the
        /// next item. Returns true when at least one tool moved, e.g. two grabbed tools with one
        /// moved gives true.
        /// </summary>
        protected bool FinishMoving()
        {
            bool finish = false;

            for (int i = 0; i < toolsToMove.Count; i++)
            {
                ChartDrawing tool = toolsToMove[i];

                if (tool.Movement.IsMoving)
                {
                    tool.ProcessMoveFinish();
                    finish = true;
                }
                else
                {
                    tool.ProcessClick();
                }

                tool.ProcessDeactivate();
                toolsToMove.RemoveAt(i--);
            }

            return finish;
        }

        private void ProcessMouseMoveOnDrawingMode(ChartHitMouseEventArgs e, int x, int y)
        {
            for (int i = 0; i < toolsToMove.Count; i++)
            {
                ChartDrawing tool = toolsToMove[i];

                // Tools still being drawn are not dragged.
                if (!tool.IsDrawingInProgress)
                {
                    MovementController d = tool.Movement;

                    int sx = x;
                    int sy = y;

                    // Snapping works on copies of the coordinates; the minimum-distance check
                    // below uses the raw cursor position, while the move starts and proceeds at
                    // the snapped one.
                    snapMode.TrySnap(e.eventWindow, ref sx, ref sy);

                    if (!d.IsMoving && tool.CheckMinDistanceForStartMoving(x, y))
                    {
                        tool.ProcessMoveStart(sx, sy);
                    }

                    if (d.IsMoving)
                    {
                        // The series is passed only when useSnapMode is on and a chart exists;
                        // otherwise null.
                        tool.ProcessNewPosition(e.eventWindow, sx, sy, useSnapMode && chart != null ? chart.CurrentSeries : null);
                        e.eventValid = true;
                    }
                }
            }
        }

        protected bool HandleHover(ChartHitMouseEventArgs e, int x, int y)
        {
            bool find = false;

            // Reverse order so the topmost tool wins; the first match ends the search.
            for (int i = tools.Count - 1; i >= 0; i--)
            {
                ChartDrawing tool = tools[i];

                if (SkipTool(tool))
                {
                    continue;
                }

                // A tool is hovered when both IsSelect and IsSelectCheck hit, with IsSelect told
                // whether the track cursor is unlocked; a tool being dragged by a point or hit on
                // its billet is hovered regardless.
                var select = e.eventWindow != null &&
                             tool.IsSelect(x, y, e.eventWindow.ClientRectangle, !Chart.TrackCursorRenderer.locked) &&
                             tool.IsSelectCheck(x, y, e.eventWindow.ClientRectangle);

                if ((e.eventWindow != null && select) || tool.State.DraggedPoint != -1 || tool.BilletIsSelectCheck(x, y))
                {
                    find = true;
                    // The previously hovered tool gets IsSelect with true as its last argument
                    // before the hover moves on.
                    if (HoveredTool != null && e.eventWindow != null)
                        HoveredTool.IsSelect(x, y, e.eventWindow.ClientRectangle, true);
                    // SetHover runs before HoveredTool is assigned, because it compares with the
                    // previous hoveredTool to tell enter, leave and move apart.
                    SetHover(e, tool, x, y);
                    HoveredTool = tool;
                    break;
                }
            }

            if (!find)
            {
                SetHover(e, null, x, y);
                HoveredTool = null;
            }

            return find;
        }

        /// <summary>
        /// Nothing to nothing does nothing; nothing to a tool enters it; a tool to nothing leaves
        /// it; the same tool gets a move; a different tool leaves the old and enters the new. Every
        /// case but the plain move marks the event valid.
        /// </summary>
        private void SetHover(ChartHitMouseEventArgs e, ChartDrawing tool, int x, int y)
        {
            if (hoveredTool == null && tool == null)
            {
                return;
            }

            if (hoveredTool == null && tool != null)
            {
                tool.OnMouseEnter(e);
                e.eventValid = true;
                return;
            }

            if (hoveredTool != null && tool == null)
            {
                hoveredTool.OnMouseLeave(e);
                e.eventValid = true;
                return;
            }

            if (hoveredTool == tool)
            {
                tool.OnMouseMove(e);
            }
            else
            {
                hoveredTool.OnMouseLeave(e);
                tool.OnMouseEnter(e);
                e.eventValid = true;
            }
        }

        public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            if (IsInToolMode(e))
                return false;

            bool handled = false;

            if (hoveredTool != null && chart != null && e.eventWindow != null)
            {
                // A ToolControl tool opens its control with chart redraws requested through
                // MarkChartDirty; other tools except TradingChartTool open the properties action;
                // a TradingChartTool gets neither, yet the double click still counts as handled.
                if (hoveredTool is ToolControl)
                {
                    ((ToolControl)hoveredTool).InitControl(chart, new ChartStyles.UpdateCallback(chart.MarkChartDirty));
                }
                else if (!(hoveredTool is TradingChartTool))
                {
                    chart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.ToolProperties, hoveredTool, true), false);
                }

                handled = true;
            }

            return handled;
        }

        #endregion

        /// <summary>
        /// Every tool is deselected first, then selected if any screen point falls in the rectangle
        /// by anchor mode: TimeAndPrice uses Rectangle.Contains (right and bottom edges excluded),
        /// Time checks only x and Price only y, both strictly between the edges. The event fires
        /// only if some tool ends up selected, not when tools were merely deselected.
        /// </summary>
        public void SelectToolsInRect(Rectangle rect)
        {
            if (tools == null) return;

            bool changed = false;

            foreach (ChartDrawing tool in tools)
            {
                tool.State.Deselect();

                foreach (int[] point in tool.ScreenPoints)
                {
                    bool inside = false;

                    switch (tool.TradeLogicTool.AnchorMode)
                    {
                        case AnchorMode.TimeAndPrice:
                            inside = rect.Contains(point[0], point[1]);
                            break;
                        case AnchorMode.Time:
                            inside = rect.Left < point[0] && rect.Right > point[0];
                            break;
                        case AnchorMode.Price:
                            inside = rect.Top < point[1] && rect.Bottom > point[1];
                            break;
                    }

                    if (inside)
                    {
                        tool.State.Mode = ChartMode.Editing;
                        changed = true;
                        break;
                    }
                }
            }

            if (changed)
                RaiseSelectedToolsChanged();
        }

        /// <summary>
        /// Removal goes through the shared cache; this list changes only when the cache raises its
        /// removal event and ToolsCache_OnRemoveTool handles it.
        /// </summary>
        public virtual void RemoveTool(ChartDrawing toolView)
        {
            if (toolView != null && toolView.TradeLogicTool != null)
                ToolManager.Instance.RemoveTool(toolView.TradeLogicTool);
        }

        public virtual void RemoveAllTools()
        {
            // Views are collected first and removed afterwards because each removal can shrink
            // tools through the cache handler.
            List<ChartDrawing> toolsToRemove = new List<ChartDrawing>();

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                // ignoreTimeFrameCheck is true, so this chart's tools go even when hidden on the
                // current timeframe; other charts' unsynced tools stay.
                if (tool != null && !SkipTool(tool, true))
                    toolsToRemove.Add(tool);
            }

            for (int i = 0; i < toolsToRemove.Count; i++)
                RemoveTool(toolsToRemove[i]);
        }

        public void RemoveActiveTools()
        {
            List<ChartDrawing> toolsToRemove = new List<ChartDrawing>();

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                // No ownership check: every view not in Invisible mode goes, including other
                // charts' tools held in this list.
                if (tool != null && tool.State.Mode != ChartMode.Invisible)
                    toolsToRemove.Add(tool);
            }

            for (int i = 0; i < toolsToRemove.Count; i++)
                RemoveTool(toolsToRemove[i]);
        }

        public void RemoveSelectedTools()
        {
            List<ChartDrawing> toolsToRemove = new List<ChartDrawing>();

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                if (tool != null && tool.State.Mode == ChartMode.Editing)
                    toolsToRemove.Add(tool);
            }

            for (int i = 0; i < toolsToRemove.Count; i++)
                RemoveTool(toolsToRemove[i]);
        }

        public void RemoveToolsOfType(DataCacheToolToolType type)
        {
            List<ChartDrawing> toolsToRemove = new List<ChartDrawing>();

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                if (tool != null && tool.TradeLogicTool.ToolType == type)
                    toolsToRemove.Add(tool);
            }

            for (int i = 0; i < toolsToRemove.Count; i++)
                RemoveTool(toolsToRemove[i]);
        }

        /// <summary>
        /// Scans the price of every anchor of tools that are synced or belong to this chart,
        /// converted by the active scale converter when there is one; anchors with time and price
        /// both 0 are skipped. Example: prices 10 and 25 give min 10 and max 25. With nothing
        /// scanned, min stays double.MaxValue and max double.MinValue, yet true is returned.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = double.MaxValue;
            max = double.MinValue;

            foreach (ChartDrawing tool in tools)
            {
                if (tool == null || tool.TradeLogicTool == null)
                    continue;

                if (!tool.TradeLogicTool.IsSyncActive && !DoChartIdMatch(tool))
                    continue;

                ValueConverter converter = Chart.ScaleSettings.ActiveConverter;
                double[][] points = tool.TradeLogicTool.Points;

                for (int i = 0; i < points.Length; i++)
                {
                    if (points[i][0] == 0d && points[i][1] == 0d)
                        continue;

                    double value = points[i][1];
                    if (converter != null)
                        value = converter.ToScale(value);

                    if (value > max)
                        max = value;
                    if (value < min)
                        min = value;
                }
            }

            return true;
        }

        public bool ContainsTool(ChartDrawing tool)
        {
            return tools.Contains(tool);
        }

        /// <summary>
        /// The copy is shifted so its first anchor lands on (x, y): the offset between the click
        /// and that anchor's pixel position is added to every anchor's pixels, which are then
        /// turned back into time and price. Example: first anchor at pixel 100 and click at 130
        /// give offsetX 30, so an anchor at 160 moves to 190.
        /// </summary>
        public virtual void CloneTool(ChartDrawing tool, ChartWindow ww, int x, int y)
        {
            DrawingTool clone = tool.TradeLogicTool.Clone() as DrawingTool;
            if (clone == null)
                return;

            CashItemSettings settings = chart.ScaleSettings;
            double offsetX = x - ww.Scaler.TimeToPixel((decimal)clone.Points[0][0], null);
            double offsetY = y - ww.Scaler.PriceToValue(clone.Points[0][1]);

            foreach (double[] point in clone.Points)
            {
                double time = (double)ww.Scaler.PixelToTime(ww.Scaler.TimeToPixel((decimal)point[0], null) + offsetX);
                double price = (double)ww.Scaler.PriceToPixel(ww.Scaler.PriceToValue(point[1]) + offsetY);
                double value = 0d;

                // The price is put into the chart's scale: kept for Linear, converted by LogScale
                // for Logarithmic and RelativeScale for Percent.
                switch (settings.ScaleType)
                {
                    case DataMode.Linear:
                        value = price;
                        break;
                    case DataMode.Logarithmic:
                        value = settings.LogScale.ToScale(price);
                        break;
                    case DataMode.Percent:
                        value = settings.RelativeScale.ToScale(price);
                        break;
                }

                point[0] = time;
                point[1] = value;
            }

            // Adding to the cache raises its add event, through which ToolsCache_OnAddTool can
            // build this manager's view of the copy.
            ToolManager.Instance.AddTool(clone);
        }

        public void TickAllTools()
        {
            foreach (ChartDrawing tool in tools)
                tool.TickAsync();
        }

        /// <summary>
        /// If any selected tool has finished drawing, every selected tool becomes Locked; only when
        /// all of them are still being drawn are they set to Normal. Example: two selected, one
        /// finished, gives both Locked. Unselected tools are untouched.
        /// </summary>
        public void UpdateDrawingStates()
        {
            List<ChartDrawing> selectedTools = new List<ChartDrawing>();
            bool lockTools = false;

            for (int i = 0; i < tools.Count; i++)
            {
                ChartDrawing tool = tools[i];

                if (tool != null && tool.State.Mode == ChartMode.Editing)
                {
                    selectedTools.Add(tool);

                    if (!tool.IsDrawingInProgress)
                        lockTools = true;
                }
            }

            for (int i = 0; i < selectedTools.Count; i++)
                selectedTools[i].TradeLogicTool.DrawingState = lockTools ? DrawingState.Locked : DrawingState.Normal;
        }

        /// <summary>
        /// Iterates a copy of toolsToMove so items can be removed inside the loop; each grabbed
        /// tool is cast to TradingChartTool, its move cancelled and the tool deactivated. An
        /// exception ends the loop silently, leaving later tools in toolsToMove, and the result
        /// tells whether any tool was cancelled before that.
        /// </summary>
        public bool CancelMoving()
        {
            bool find = false;

            try
            {
                foreach (TradingChartTool tool in toolsToMove.ToArray())
                {
                    tool.CancelMoving();
                    tool.Updated();
                    tool.ProcessDeactivate();
                    toolsToMove.Remove(tool);
                    find |= true;
                }
            }
            catch
            {
            }

            return find;
        }

        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            if (hoveredTool != null)
            {
                // An unfinished drag is completed before the menu opens.
                FinishMoving();

                List<Menus.MenuItem> actions = new List<Menus.MenuItem>();

                // The properties entry appears only with exactly one selected tool and targets the
                // hovered tool; the sync, delete and default settings entries are always added.
                if (GetSelectedTools().Count == 1)
                {
                    Menus.MenuItem contextMenuAction = new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.ToolProperties, hoveredTool, true));
                    actions.Add(contextMenuAction);
                }

                Menus.MenuItem action = new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.SyncTools, null, true));
                actions.Add(action);

                Menus.MenuItem action4 = new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.DeleteTools, null, true));
                actions.Add(action4);

                Menus.MenuItem action3 = new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.DefaultSettings, null, true));
                actions.Add(action3);
                ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                DataProcessor.BuildContextMenu(contextMenuStrip, actions, (AdvancedChartControl)chart);
                return contextMenuStrip;
            }

            // With no hovered tool the base layer builds the menu.
            return base.GetContextMenu(e, chart);
        }

        public override void Localize()
        {
            base.Localize();

            if (tools == null) return;
            foreach (ChartDrawing tool in tools)
            {
                tool.Localize();
            }
        }

        /// <summary>
        /// Replaces the snap behaviour used while dragging; independent of useSnapMode.
        /// </summary>
        public void ApplyNewSnapMode(bool useSnap)
            => snapMode = SnapModeFactory.Create(useSnap);

        /// <summary>
        /// Same test as the chart-id half of SkipTool's ownership check.
        /// </summary>
        private bool DoChartIdMatch(ChartDrawing tool)
            => tool.TradeLogicTool.ChartId != null && tool.TradeLogicTool.ChartId.Value == chartId;

        #region Fields the code above uses

        protected internal AdvancedChartControl chart;
        /// <summary>
        /// Ownership key: a tool whose ChartId equals this is kept here and removed with the chart
        /// unless it is synced.
        /// </summary>
        protected internal long chartId;
        /// <summary>
        /// Compared with each cache tool's window_number; tools of other windows are ignored.
        /// </summary>
        protected internal int chartWindow;
        protected internal Charting.AppContext fApp;
        protected internal ChartDrawing hoveredTool;
        protected internal Trading.Orders.IInstrument instrument;
        /// <summary>
        /// Guards tools between Draw and ToolsCache_OnRemoveTool.
        /// </summary>
        protected internal object locker;
        /// <summary>
        /// Armed new-tool flag, read by GetCursor and ProcessMouseDown, cleared by
        /// TakeCreationRequest or by a left click unless the placement handler keeps it.
        /// </summary>
        protected internal bool newToolMode;
        protected internal ToolPlacementHandler toolRenderer;
        protected internal List<ChartDrawing> tools;
        /// <summary>The tools cannot be edited (clone mode of the action processor toggles it).</summary>
        public bool IsFrozen { get; set; }
        /// <summary>
        /// Tools grabbed by the current press; nonempty means a drag is running, and FinishMoving
        /// or CancelMoving empties it.
        /// </summary>
        protected internal List<ChartDrawing> toolsToMove;
        protected internal bool useInAutoscale;
        protected internal bool useSmoothingMode;
        /// <summary>
        /// Decides whether drags pass the current series to ProcessNewPosition.
        /// </summary>
        protected internal bool useSnapMode;
        /// <summary>
        /// Used by RaiseToolAdded, CloneTool and IsPointInWindow; when null, IsPointInWindow
        /// accepts events from any window.
        /// </summary>
        protected internal ChartWindow window;

        #endregion
    }
}
