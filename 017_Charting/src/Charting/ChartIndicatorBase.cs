/*
 * Base class for chart overlays. It holds the data series, the owning scaler and the visible,
 * enabled and autoscale flags. Every drawing, mouse, keyboard, menu, cursor and tooltip hook has
 * an empty default that subclasses override as needed, and the mouse hooks and FindMinMax report
 * false. GetPoints turns the whole series into pixel points through the overridable GetPoint.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.AdvancedChartNamespace;

namespace Charting
{
    public class ChartIndicatorBase : ChartStyles.MyRenderer, IDisposable, ChartStyles.ChildTool, ChartStyles.ITooltip, Scaler
    {
        #region Build-in
        public virtual ChartSeries Series
        {
            get => m_Series;
            set => m_Series = value; 
        }
        #endregion

        public virtual bool UseInAutoscale
        {
            get => m_UseInAutoscale;
            set => m_UseInAutoscale = value;
        }

        /// <summary>
        /// Starts from the inverted range, min at double.MaxValue and max at double.MinValue, so
        /// any real value narrows it. Returning false means this overlay adds no range.
        /// </summary>
        public virtual bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = double.MaxValue;
            max = double.MinValue;
            return false;
        }

        public Scaler Owner
        {
            get => m_Owner;
            set => m_Owner = value;
        }

        public virtual bool Visible
        {
            get => m_Visible;
            set => m_Visible = value;
        }

        /// <summary>
        /// Whether the overlay takes part (an interactive tool acts on the mouse only while on).
        /// </summary>
        public virtual bool Enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        #region IWindowChartRenderer

        public virtual void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
        }

        /// <summary>
        /// Input hooks return false by default. The tool placement handler's overrides return true
        /// only when they act on the event.
        /// </summary>
        public virtual bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            return false;
        }

        public virtual void ProcessMouseEnter(EventArgs e)
        {
        }

        public virtual bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            return false;
        }

        public virtual void ProcessMouseLeave(EventArgs e)
        {
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
        }

        public virtual bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        public virtual bool ProcessChartDragging(ChartHitMouseEventArgs e)
        {
            return false;
        }

        public virtual ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
        {
            return null;
        }

        public virtual void Localize()
        {
        }

        /// <summary>
        /// Drops only the series and owner references; the Visible, Enabled and autoscale flags
        /// keep their values. The seasonality renderer calls this after its own cleanup.
        /// </summary>
        public virtual void Dispose()
        {
            Series = null;
            m_Owner = null;
        }

        /// <summary>
        /// The value comes from Series.GetValue(index, 1), x from TimeToPixel of the index itself
        /// and y from PriceToValue. A null Series throws here, which is why GetPoints checks it
        /// first.
        /// </summary>
        protected virtual PointF GetPoint(int index, ChartWindow window)
        {
            double value = Series.GetValue(index, 1);
            double x = window.Scale.TimeToPixel(index);
            double y = window.Scale.PriceToValue(value);
            return new PointF((float)x, (float)y);
        }

        /// <summary>
        /// Returns one point per series element in index order, e.g. indices 0, 1 and 2 for three
        /// values, or an empty array when no series is attached.
        /// </summary>
        protected virtual PointF[] GetPoints(ChartWindow window)
        {
            if (Series == null)
                return new PointF[0];
            PointF[] p = new PointF[Series.Count];
            for (int n = 0; n < Series.Count; n++)
                p[n] = GetPoint(n, window);
            return p;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new empty list on every read, so items added to the returned list are not kept.
        /// </summary>
        public virtual ArrayList Properties => new ArrayList();

        #endregion

        #region Localize
        public virtual void callBack(ArrayList v)
        {
        }
        #endregion

        public virtual void ThemeChanged()
        {
        }

        #region Cursors
        internal virtual Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            return null;
        }
        #endregion

        #region Tooltip
        internal virtual ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            return null;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// New overlays start visible and enabled. UseInAutoscale stays false until set.
        /// </summary>
        public ChartIndicatorBase()
        {
            m_Visible = true;
            m_Enabled = true;
        }
        #endregion

        #region Fields
        private ChartSeries m_Series;
        private bool m_UseInAutoscale;
        private Scaler m_Owner;
        private bool m_Visible;
        private bool m_Enabled;
        #endregion
    }
}
