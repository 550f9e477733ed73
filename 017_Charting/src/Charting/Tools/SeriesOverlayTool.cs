/*
 * Overlays a volume-profile panel on the bar range between the tool's two anchors. The constructor
 * creates a VolumeProfileIndicator2 and registers it in the CustomVolumeProfileTool's Indicators
 * and Drawables lists, and Dispose removes it again. Calculate turns the anchors into the panel's
 * bar span on every draw. When a drag changes the anchors, ProcessMoveFinish sets isPointMoved,
 * and TickAsync refreshes the panel's series on a later tick. A vertical line at the anchor on the
 * docked side marks the panel edge and serves as the hit target for selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Charts.Drawings;
using ChartTools;

namespace Charting.Tools
{
    public partial class SeriesOverlayTool : ChartToolBase
    {
        public SeriesOverlayTool(ChartDrawingTool tool, AdvancedChart2 chart) : base(tool)
        {
            // profileTool is used in InitAdditionalPanel and Dispose, so the tool must be a
            // CustomVolumeProfileTool.
            profileTool = tool as CustomVolumeProfileTool;
            tickCount = 0;
            moveLineX = 0;
            InitAdditionalPanel(chart);
        }

        private void InitAdditionalPanel(AdvancedChart2 chart)
        {
            // Without a chart no panel is created, and Draw falls back to the base drawing.
            if (chart != null)
            {
                additionalPanel = new VolumeProfileIndicator2(chart);
                // InitialProperties keeps the first panel's default settings. Loaded settings are
                // applied next, and then the settings of an indicator registered earlier, which
                // win because they come last; Indicators is checked before this panel is added.
                if (profileTool.InitialProperties == null)
                    profileTool.InitialProperties = additionalPanel.Properties;
                if (profileTool.LoadedProperties != null)
                    additionalPanel.callBack(profileTool.LoadedProperties);

                if (profileTool.Indicators.Count > 0)
                    additionalPanel.callBack(profileTool.Indicators[0].Properties);

                profileTool.Indicators.Add(additionalPanel);
                profileTool.Drawables.Add(additionalPanel);
                UpdateScreenPoints(chart.MainWindow, chart.DataSeries);
                RefreshSeries();
            }
        }
        public override void Draw(Graphics gr, ChartWindow2 ww, DrawParams param)
        {
            if (additionalPanel != null)
            {
                Calculate();
                additionalPanel.Draw(gr, ww, null, param);

                // The line sits on the left-most anchor when the panel docks left, and on the
                // right-most one otherwise.
                moveLineX = additionalPanel.Docking == DockStyle.Left ? Math.Min(screenPoints[0][0], screenPoints[1][0]) : Math.Max(screenPoints[0][0], screenPoints[1][0]);
                // While panelStart is float.MaxValue or panelEnd is float.MinValue the line is not
                // drawn.
                if (additionalPanel.panelStart != float.MaxValue && additionalPanel.panelEnd != float.MinValue)
                {
                    gr.DrawLine(dcTool.RayPen, moveLineX, additionalPanel.panelStart, moveLineX, additionalPanel.panelEnd);
                    if (tool.Status == DrawMode.Selected)
                    {
                        DrawSelectedLine(gr, ww, moveLineX, (int)additionalPanel.panelStart, moveLineX, (int)additionalPanel.panelEnd);
                    }
                }

                // The base handles are drawn only during a move or while the panel has no data.
                if (tool.Status == DrawMode.Movement || !additionalPanel.HasData)
                    base.Draw(gr, ww, param);
            }
            else
                base.Draw(gr, ww, param);
        }
        public override void UpdateScreenPoints(ChartWindow2 ww, CashSeries cashItemSeries = null)
        {
            int x1 = screenPoints[0][0];
            int elbow = screenPoints[1][0];
            base.UpdateScreenPoints(ww, cashItemSeries);
        }


        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // With data shown and no move in progress, a click selects the tool only within 9
            // pixels either side of the line and between the panel's ends.
            if (additionalPanel != null && additionalPanel.HasData && tool.Status != DrawMode.Movement)
            {
                return (moveLineX - 9 < x && moveLineX + 9 > x && y > additionalPanel.panelStart && y < additionalPanel.panelEnd);
            }
            return base.IsSelectCheck(x, y, screenRect);
        }
        protected override int FindSelectedPoint(int x, int y)
        {
            if (additionalPanel != null && tool.Status != DrawMode.Movement)
            {
                if (moveLineX - 9 < x && moveLineX + 9 > x && y > additionalPanel.panelStart && y < additionalPanel.panelEnd)
                {
                    // The grabbed point is whichever anchor the line sits on.
                    return (moveLineX == screenPoints[0][0] ? 0 : 1);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return base.FindSelectedPoint(x, y);
            }
        }
        public override void ProcessMoveFinish()
        {
            base.ProcessMoveFinish();
            // Comparing the snapshot from ProcessMoveStart with the current points flags a real
            // change for TickAsync. The snapshot is then taken again.
            if (movePoints != null && movePoints.Length == 2)
            {
                if (movePoints[0][0] != dcTool.dcShapePoints[0][0] ||
                    movePoints[0][1] != dcTool.dcShapePoints[0][1] ||
                    movePoints[1][0] != dcTool.dcShapePoints[1][0] ||
                    movePoints[1][1] != dcTool.dcShapePoints[1][1])
                {
                    isPointMoved = true;
                }
            }
            movePoints = dcTool.ClonePoints();
        }

        public override void ProcessMoveStart(int x, int y)
        {
            movePoints = dcTool.ClonePoints();
            base.ProcessMoveStart(x, y);
        }

        public override void TickAsync()
        {
            // tickCount alternates between 0 and 1, so a pending refresh runs at most every second
            // tick, while the loading animation advances on every tick.
            if (tickCount > 0)
            {
                if (isPointMoved)
                {
                    RefreshSeries();
                }
                tickCount = 0;
            }
            else
                tickCount++;
            if (additionalPanel != null)
            {
                additionalPanel.AdvanceLoadingFrame();
            }
        }
        // Remove from array
        public override void Dispose()
        {
            // The panel is unregistered from both lists before it is disposed.
            profileTool.Indicators.Remove(additionalPanel);
            profileTool.Drawables.Remove(additionalPanel);
            profileTool = null;
            if (additionalPanel != null)
            {
                additionalPanel.Dispose();
                additionalPanel = null;
            }
            base.Dispose();
        }
        public void RefreshSeries()
        {
            if (additionalPanel != null)
            {
                Calculate();
                additionalPanel.UpdateTimeRange();
            }
            // isPointMoved is cleared even when there is no panel.
            isPointMoved = false;
        }

        void Calculate()
        {
            if (additionalPanel == null)
                return;

            double[][] points = dcTool.ClonePoints();

            int startIndx = (int)additionalPanel.Window.Scale.GetBarPosFromCashValue((decimal)points[0][0], null);
            int endIndx = (int)additionalPanel.Window.Scale.GetBarPosFromCashValue((decimal)points[1][0], null);

            int lowIndex = Math.Min(startIndx, endIndx);
            int highIndex = Math.Max(startIndx, endIndx);

            // The span is narrowed by two bars on the docked side. For example, anchors at bars
            // 150 and 100 give 102 to 150 when docked left and 100 to 148 otherwise.
            if (additionalPanel.Docking == DockStyle.Left)
                lowIndex += 2;
            else
                highIndex -= 2;

            additionalPanel.SetHorizontalSpan(lowIndex, highIndex);
        }
    }
}
