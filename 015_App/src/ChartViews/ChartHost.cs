using System.Windows.Forms;

namespace ChartViews
{
    /// <summary>
    /// A chart view as its host control (the aggressor balance panel's chart): the drawing state
    /// (Renderer) and whether the view's data can be laid out (HasCorrectData: at least one point
    /// along the x axis).
    /// </summary>
    public abstract class ChartHost : UserControl
    {
        private readonly ChartRenderer renderer;

        protected ChartHost()
        {
            renderer = new ChartRenderer(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public ChartRenderer Renderer
        {
            get { return renderer; }
        }

        public abstract bool HasCorrectData { get; }

        /// <summary>The theme changed: the view takes its container's background, the theme's chart text
        /// colour, and is drawn again.</summary>
        public virtual void ThemeChanged()
        {
            if (Parent != null)
            {
                BackColor = Parent.BackColor;
                ForeColor = AppContext2.Instance.ThemeColors.Colors.AccountPerformance_CumulativePlChartScaleTextColor;
            }
            Renderer.NeedsRedraw = true;
        }

        /// <summary>The view's size or layout changed: its geometry is laid out again on the next paint.</summary>
        public virtual void RegisterGeometry()
        {
            Renderer.NeedsRedraw = true;
        }

        /// <summary>The language changed: the captions the control sets are drawn again.</summary>
        public virtual void Localize()
        {
            Renderer.NeedsRedraw = true;
        }
    }
}
