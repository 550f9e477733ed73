/*
 * Lays out the bottom strip of a chart widget. A scrollbar runs along the bottom edge, zoom
 * buttons sit in the bottom-right corner, and the time scale goes either above the scrollbar or on
 * the bottom edge. Whatever height is left is handed to the base manager's
 * LayoutWindowsWithHeight. The constructor adds the scrollbar and time scale to the manager's
 * renderer list and adds the zoom buttons as an overlay on the main window. LayoutWindows reads
 * mWidgetRect, so that rectangle must be set before it runs.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Charting
{
    public class ChartWindowLayout: ChartWindowManager
    {
        internal AdvancedChartControl Chart { get; private set; }

        private ChartScrollBar mScrollBar;
        private TimeScaleDrawer mTimeScaleDrawer;
        private ZoomButtonsRenderer mZoomButtons;

        public override ChartScrollBar Navigator => mScrollBar;
        public override TimeScaleDrawer TimeScale => mTimeScaleDrawer;

        #region Constructors
        public ChartWindowLayout(AdvancedChartControl advancedChart)
        {
            Chart = advancedChart;
            // The main window is taken from the chart here, so the zoom buttons below become its
            // overlay rather than one of the manager's own renderers.
            mChart = Chart.MainWindow;

            mScrollBar = new ChartScrollBar(Chart);
            mRenderers.Add(mScrollBar);

            mTimeScaleDrawer = new TimeScaleDrawer(Chart.Host, Chart.TimeScaler);
            mRenderers.Add(mTimeScaleDrawer);

            mZoomButtons = new ZoomButtonsRenderer(Chart.Host);
            mChart.OverlayRenderers.Add(mZoomButtons);
        }
        #endregion
        public override void LayoutWindows()
        {
            // A 39-pixel column on the right is kept clear of the scrollbar and holds the zoom
            // buttons. For example, a widget 800 wide gives a scrollbar 761 wide, and the buttons
            // start at x 763.
            int panesRightOffset = 39;

            mScrollBar.DrawingRegion.X = 0;
            mScrollBar.DrawingRegion.Width = mWidgetRect.Width - panesRightOffset;
            mScrollBar.DrawingRegion.Y = mWidgetRect.Height - ChartScrollBar.DefaultHeight;
            mScrollBar.DrawingRegion.Height = ChartScrollBar.DefaultHeight;


            mZoomButtons.ButtonsRegion.X = mWidgetRect.Width - panesRightOffset + 2;
            // The buttons start 50 pixels above the bottom edge (height 600 gives Y 550) and are
            // twice the scrollbar's default height tall.
            mZoomButtons.ButtonsRegion.Y = mWidgetRect.Height - 48 - 2;
            mZoomButtons.ButtonsRegion.Width = panesRightOffset;
            mZoomButtons.ButtonsRegion.Height = ChartScrollBar.DefaultHeight * 2;
            // The buttons use the same extended-bar condition that lifts the time scale below.
            mZoomButtons.Visible = mScrollBar.Visible && !Chart.ScaleSettings.CompactMode;

            mTimeScaleDrawer.ScaleRegion.X = 0;
            // A visible scrollbar of a chart not in compact mode (the extended bar) lifts the time
            // scale by half its height plus 2 pixels; otherwise the scale sits on the bottom edge.
            if(mScrollBar.Visible && !Chart.ScaleSettings.CompactMode)
                mTimeScaleDrawer.ScaleRegion.Y = mWidgetRect.Height - mScrollBar.DrawingRegion.Height / 2 - mTimeScaleDrawer.GetRowHeight() - 2;
            else
                mTimeScaleDrawer.ScaleRegion.Y = mWidgetRect.Height - mTimeScaleDrawer.GetRowHeight();
            mTimeScaleDrawer.ScaleRegion.Height = mTimeScaleDrawer.GetRowHeight();

            // The height passed on drops 12 pixels for the extended bar and one time-scale row.
            // With height 600 and a row of 20, that is 568 with the extended bar and 580 without
            // it.
            int numLines = mWidgetRect.Height - (mScrollBar.Visible && !Chart.ScaleSettings.CompactMode ? 12 : 0) - mTimeScaleDrawer.ScaleRegion.Height;
            LayoutWindowsWithHeight(numLines);
        }

        #region Disposal
        /// <summary>
        /// Only the zoom buttons are disposed here; the scrollbar reference is just cleared before
        /// the base manager disposes.
        /// </summary>
        public override void Dispose()
        {
            mScrollBar = null;
            if (mZoomButtons != null)
            {
                mZoomButtons.Dispose();
                mZoomButtons = null;
            }
            base.Dispose();
        }

        #endregion
    }
}
