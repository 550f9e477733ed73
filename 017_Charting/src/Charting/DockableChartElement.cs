namespace Charting
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Provides functionality for drawings that are drawn on overlay.
    /// </summary>
    public class DockableChartElement : ChartIndicatorBase, IChartElement
    {
        private DockStyle docking;
        private Size size;
        private Rectangle rectangle;

        /// <summary>
        /// Initializes a new instance of the DockableChartElement class.
        /// </summary>
        public DockableChartElement()
        {
            // Elements start undocked; subclasses that override Docking see this call during
            // construction.
            this.Docking = DockStyle.None;
        }

        /// <summary>
        /// Gets or sets a value indicating how drawing is aligned on chart.
        /// </summary>
        public virtual DockStyle Docking
        {
            get
            {
                return this.docking;
            }

            set
            {
                this.docking = value;
            }
        }

        /// <summary>
        /// Gets or sets drawing size.
        /// </summary>
        public virtual Size Size
        {
            get
            {
                return this.size;
            }

            set
            {
                this.size = value;
            }
        }

        /// <summary>
        /// Gets or sets rectangle that shows bounds of drawing. In most cases, drawing is re-drawn every time when user moves mouse cursor,
        /// and only drawings areas can be re-drawn. Therefore, before this drawing is drawn, old rectangle on  overlay should overdrawn
        /// to prevent bugs.
        /// </summary>
        public virtual Rectangle Rectangle
        {
            get
            {
                return this.rectangle;
            }

            // Callers rely on this value to erase the previous area on the overlay before drawing
            // again, so it should match what was last drawn.
            set
            {
                this.rectangle = value;
            }
        }
    }
}
