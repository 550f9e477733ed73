/*
 * Performs dock-style layout: each docked element cuts its strip from an edge of a rectangle, and
 * the rest goes to the main chart window. LayoutWindows starts from the widget rectangle and first
 * removes the strips of the manager's own IChartElement renderers, in list order. It then gives
 * the remainder to the chart window, docks that window's own renderers inside it, and raises the
 * resize notification. Draw first fits each vertical scale to its widest label, running the layout
 * again when a width changes. It then recalculates the chart scales and draws through the base
 * manager.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Charting
{
    public class DockingLayoutManager: ChartWindowManager
    {
        #region Constructor and Disposal.
        public DockingLayoutManager()
        {
        }

        #endregion

        #region Layout.

        /// <summary>
        /// Layout the "dockable" windows of the widget.
        /// </summary>
        public override void LayoutWindows()
        {
            Rectangle layoutZone = mWidgetRect;
            LayoutWindows(layoutZone);
        }

        /// <summary>
        /// This virtual overload lets a derived manager lay out into a zone smaller than the whole
        /// widget.
        /// </summary>
        protected virtual void LayoutWindows(Rectangle layoutZone)
        {
            layoutZone = ReserveDockedZone(layoutZone, mRenderers);
            LayoutSingular(mChart, layoutZone);

            OnWindowsResized();
        }

        /// <summary>
        /// Renderers are processed in list order, so earlier ones take the outermost strips.
        /// Entries that are not IChartElement are skipped, and an empty list returns the zone
        /// unchanged.
        /// </summary>
        public static Rectangle ReserveDockedZone(Rectangle layoutZone, List<ChartIndicatorBase> renderers)
        {
            foreach(ChartIndicatorBase renderer in renderers)
            {
                if(renderer is IChartElement dockableRenderer)
                    layoutZone = LayoutDockedRenderer(layoutZone, dockableRenderer);
            }
            return layoutZone;
        }

        /// <summary>
        /// Этот способ позволяет компоновать Dockable windows.
        /// </summary>
        public static Rectangle LayoutDockedRenderer(Rectangle layoutZone, IChartElement dockableRenderer)
        {
            // Example with zone (0,0,800,600): a Bottom element 30 high gets (0,570,800,30) and
            // leaves (0,0,800,570), while a Right element 50 wide gets (750,0,50,600) and leaves
            // (0,0,750,600). Nothing is clamped, so a size larger than the zone yields a negative
            // width or height.
            Size size = dockableRenderer.Size;
            switch(dockableRenderer.Docking)
            {
                case DockStyle.Fill:
                    // Fill covers the whole zone without shrinking it, so any element docked after
                    // it overlaps the same area.
                    dockableRenderer.Rectangle = layoutZone;
                    return layoutZone; // do not substract anything and return the zone as is.

                case DockStyle.Top:
                    dockableRenderer.Rectangle = new Rectangle(layoutZone.X, layoutZone.Y, layoutZone.Width, size.Height);
                    return new Rectangle(layoutZone.X, layoutZone.Y + size.Height, layoutZone.Width, layoutZone.Height - size.Height);

                case DockStyle.Bottom:
                    dockableRenderer.Rectangle = new Rectangle(layoutZone.X, layoutZone.Y + (layoutZone.Height - size.Height), layoutZone.Width, size.Height);
                    return new Rectangle(layoutZone.X, layoutZone.Y, layoutZone.Width, layoutZone.Height - size.Height);

                case DockStyle.Right:
                    dockableRenderer.Rectangle = new Rectangle(layoutZone.X + (layoutZone.Width - size.Width), layoutZone.Y, size.Width, layoutZone.Height);
                    return new Rectangle(layoutZone.X, layoutZone.Y, layoutZone.Width - size.Width, layoutZone.Height);

                case DockStyle.Left:
                    dockableRenderer.Rectangle = new Rectangle(layoutZone.X, layoutZone.Y, size.Width, layoutZone.Height);
                    return new Rectangle(layoutZone.X + size.Width, layoutZone.Y, layoutZone.Width - size.Width, layoutZone.Height);
                case DockStyle.None:
                default:
                    // None and unknown styles leave the element's rectangle as it was and take no
                    // space.
                    return layoutZone;
            }
        }

        /// <summary>
        /// The window gets the full zone as its bounds, and OnLayout runs before its own renderers
        /// are docked. Those renderers are placed inside the window's bounds, and the shrunken
        /// remainder is discarded.
        /// </summary>
        private void LayoutSingular(ChartWindow window, Rectangle layoutZone)
        {
            window.Bounds = layoutZone;
            window.OnLayout();
            foreach(ChartIndicatorBase renderer in window.Renderers)
            {
                if(renderer is IChartElement dockableRenderer)
                    layoutZone = LayoutDockedRenderer(layoutZone, dockableRenderer);
            }
        }

        #endregion

        #region Rendering.

        /// <summary>
        /// Layout the static dockable windows of the widget.
        /// </summary>
        public override void Draw(Graphics gr, object advParams = null)
        {
            // Each vertical scale's width is set to the widest label, measured against its owner
            // window or else the main chart. The layout reruns inside the loop only when a width
            // actually changes, so steady widths cost no relayout.
            foreach(VerticalScaleRenderer syncableWidthWindow in mRenderers.OfType<VerticalScaleRenderer>())
            {
                int goodWidth = syncableWidthWindow.GetMaxLabelWidth(gr, syncableWidthWindow.OwnerWindow ?? mChart);
                Size size = syncableWidthWindow.Size;
                if(size.Width != goodWidth)
                {
                    syncableWidthWindow.Size = new Size(goodWidth, size.Height);
                    LayoutWindows();
                }
            }

            // Scales are recalculated after any relayout above so they use the final bounds.
            if(mChart != null)
                mChart.CalcScales();

            base.Draw(gr, advParams);
        }

        #endregion
    }
}
