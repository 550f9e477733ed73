/*
 * Previews and places a drawing tool by forwarding mouse input to the tool controller, Strategy,
 * and drawing the drawing being built. A mouse move records the window under the cursor, which
 * sets where the tool is active when the controller has no ToolWindow of its own. A left press
 * adds the first point, a left release adds the next once the mouse has moved, and a right release
 * cancels. Draw and ProcessMouseMove both lock the controller while updating the preview's points.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ChartTools;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using ToolsRenderer = global::Charting.ChartToolController;
// whether the tool stays armed after a drawing is placed (passed to ChartToolController.AddPoint as stayInDrawingMode)
using PointDrawMode = System.Boolean;

namespace Charting
{
    public partial class ToolPlacementHandler : ChartIndicatorBase, ISnapHandler
    {
        #region Constructor
        internal ToolPlacementHandler(ToolsRenderer strategy)
        {
            Strategy = strategy;
        }
        #endregion

        #region Properties
        public ChartDrawing CurrentDrawing => m_PointDrawerToolProperties;
        #endregion

        #region Events
        /// <summary>
        /// Shows the drawing cursor only over the tool's window and inside its client area.
        /// </summary>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if (IsActiveForWindow(e.CursorInObject, e.Location))
                return DrawingTool.DrawingCursor;
            return null;
        }
        #endregion

        #region Methods

        #region Internal
        /// <summary>
        /// Active only while the controller has a current tool and the window is the tool's window:
        /// the controller's own, or else the one last under the mouse. A location of Point.Empty,
        /// as Draw passes, skips the client-area check. Casting to object makes the comparison by
        /// reference even if ChartWindow defines ==.
        /// </summary>
        internal bool IsActiveForWindow(ChartWindow window, Point mouseLocation)
        {
            if (Strategy.CurrentTool == null || window == null)
                return false;

            ChartWindow mWindow = Strategy.ToolWindow ?? m_ToolWindow;

            if ((object)mWindow != (object)window)
                return false;

            if (mouseLocation != Point.Empty && !window.ClientRectangle.Contains(mouseLocation))
                return false;

            return true;
        }
        #endregion

        #region Drawing

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!IsActiveForWindow(window, Point.Empty))
                return;

            DrawParams lParam = (DrawParams) advParams;
            ChartSeries2 currentCashItemSeries = lParam.SeriesRenderer.Series as ChartSeries2;

            if (currentCashItemSeries == null)
                return;

            // When we draws a copy of strategy tool, we need to update toolProperties field.
            if (m_PointDrawerToolProperties == null || m_PointDrawerToolProperties.Tool != Strategy.CurrentTool || m_PointDrawerToolProperties.Points.Length < m_PointDrawerToolProperties.Tool.BasePointsCount)
            {
                m_PointDrawerToolProperties = ChartDrawing.CreateTool(Strategy.CurrentTool, -1, null);
                // The preview drawing is in the placement (window) mode of its selection state.
                m_PointDrawerToolProperties.Selection.Mode = ChartMode.Window;
            }

            gr.SmoothingMode = SmoothingMode.AntiAlias;
            gr.SetClip(window.ClientRectangle);
            try
            {
                lock (Strategy)
                {
                    // The main series belongs to the chart's main window; other windows get none.
                    m_PointDrawerToolProperties.UpdateScreenPoints(window, (lParam.Chart?.WindowsContainer?.CurrentWindow == window) ? currentCashItemSeries : null);

                    // The preview is drawn only when both coordinates of its first point lie
                    // strictly between -999999999.9999999 and 999999999.9999999 and the tool's
                    // first point has a positive first coordinate.
                    if (m_PointDrawerToolProperties.Points[0][0] < 999999999.9999999 && m_PointDrawerToolProperties.Points[0][1] < 999999999.9999999 &&
                        m_PointDrawerToolProperties.Points[0][0] > -999999999.9999999 && m_PointDrawerToolProperties.Points[0][1] > -999999999.9999999 &&
                        m_PointDrawerToolProperties.Tool.Points[0][0] > 0.0D)
                    {
                        m_PointDrawerToolProperties.Draw(gr, window, lParam);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            // Clip and smoothing are reset after the try, so a logged exception still leaves them
            // reset. Smoothing goes to None, not to its earlier value.
            gr.ResetClip();
            gr.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// A left release adds a point only if it is more than 2 pixels (|dx| + |dy|) from the
        /// press, or for a single-point tool, and is consumed either way. Press (100, 100) and
        /// release (101, 102) gives 3 and adds a point; release (101, 101) gives 2 and adds none. A
        /// right release cancels the tool.
        /// </summary>
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            if (!IsActiveForWindow(e.CursorInObject, e.Location))
                return false;

            if (e.Button == MouseButtons.Left)
            {
                Point mouseLocation = e.Location;
                DrawingTool tool = Strategy.CurrentTool;

                if ((Math.Abs(mouseLocation.X - m_FirstPoint.X) + Math.Abs(mouseLocation.Y - m_FirstPoint.Y) > 2) ||
                    (tool != null && tool.MaxPointsCount == 1))
                {
                    // Adding point to the tool.
                    Strategy.AddPoint(e, m_PointDrawMode);
                }
                return true;
            }
            if (e.Button == MouseButtons.Right)
            {
                Strategy.Cancel();
                return true;
            }
            return false;
        }

        /// <summary>
        /// For a single-point tool, AddPoint is not called here; the point comes from the release.
        /// Other tools add a point now, and only on success is the press position kept for the
        /// release's distance test and the drawing's extra points updated from the window's chart
        /// series. A right press is consumed while a tool is armed.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!IsActiveForWindow(e.CursorInObject, e.Location))
                return false;

            if (e.Button == MouseButtons.Left)
            {
                DrawingTool tool = Strategy.CurrentTool;
                if ((tool != null && tool.MaxPointsCount == 1) || Strategy.AddPoint(e, m_PointDrawMode))
                {
                    m_FirstPoint = e.Location;
                    if (CurrentDrawing != null && e.CursorInObject != null)
                    {
                        AdvancedChartRenderer renderer = e.CursorInObject.FindRendererOfType<AdvancedChartRenderer>();
                        CurrentDrawing.UpdateAdditionalPoints(e.CursorInObject, -1, renderer?.Series as ChartSeries2);
                    }
                    return true;
                }

                return false;
            }

            if (e.Button == MouseButtons.Right && Strategy.CurrentTool != null)
                return true;
            
            return false;
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            // The window is stored before any check, so IsActiveForWindow uses it even when this
            // move is rejected.
            m_ToolWindow = e.CursorInObject;

            if (!IsActiveForWindow(m_ToolWindow, e.Location))
                return false;

            Point p = e.Location;
            if (!ChartToolManager.IsPointInWindow(m_ToolWindow, p.X, p.Y))
                return false;

            // Returns true and flags e.IsToolActivityUpdated only when the controller accepts the
            // position.
            lock (Strategy)
            {
                if (!Strategy.ProcessPosition(e))
                    return false;

                if (m_ToolWindow != null && CurrentDrawing != null)
                {
                    AdvancedChartRenderer renderer = m_ToolWindow.FindRendererOfType<AdvancedChartRenderer>();
                    CurrentDrawing.UpdateAdditionalPoints(m_ToolWindow, -1, renderer?.Series as ChartSeries2);
                }
            }
            e.IsToolActivityUpdated = true;
            return true;
        }

        #endregion

        #region Settings ans snap
        /// <summary>
        /// Forwards the snap setting only when the controller implements ISnapHandler; otherwise
        /// nothing happens.
        /// </summary>
        public void ApplyNewSnapMode(bool useSnap)
        {
            ISnapHandler renderer = Strategy as ISnapHandler;
            renderer?.ApplyNewSnapMode(useSnap);
        }

        #endregion
        #endregion

        #region Fields
        private ChartDrawing m_PointDrawerToolProperties;
        private ToolsRenderer Strategy;
        /// <summary>
        /// Passed to every AddPoint call; false until KeepToolMode sets it.
        /// </summary>
        private PointDrawMode m_PointDrawMode;
        private Point m_FirstPoint;
        private ChartWindow m_ToolWindow;
        #endregion

        #region Fields the code above uses

        /// <summary>The tool stays armed after a drawing is placed (m_PointDrawMode, read by the tool manager).</summary>
        public bool KeepToolMode { get { return m_PointDrawMode; } set { m_PointDrawMode = value; } }

        #endregion
    }
}
