namespace Charting
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Used for grouping several chart elements.
    /// </summary>
    public class ChartElementGroup : DockableChartElement
    {
        /// <summary>
        /// Elements of the group.
        /// </summary>
        private List<ChartIndicatorBase> items = new List<ChartIndicatorBase>();

        /// <summary>
        /// Gets element list.
        /// </summary>
        public List<ChartIndicatorBase> Elements
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// Draws the group using Graphics object.
        /// </summary>
        /// <param name="gr">Graphics object.</param>
        /// <param name="window">Window where it should be drawn.</param>
        /// <param name="windowsContainer">WindowContainer object.</param>
        /// <param name="advParams">Advanced params (MouseEventArgs e for some drawings).</param>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }

            // Each element draws in list order, so later elements paint over earlier ones; the
            // group's own Visible flag hides all of them at once.
            foreach (ChartIndicatorBase item in this.items)
            {
                item.Draw(gr, window, windowsContainer, advParams);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether object should be used in
        /// autoscale calculations.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                // Autoscale follows the first element only; the group's own flag is used only
                // while the list is empty.
                if (this.items.Count > 0)
                {
                    return this.items[0].UseInAutoscale;
                }

                return base.UseInAutoscale;
            }

            set
            {
                base.UseInAutoscale = value;
            }
        }

        /// <summary>
        /// Finds min and max value that can be displayed with current object.
        /// </summary>
        /// <param name="min">Current minimum value, that will be changed if  this item has less minimum value.</param>
        /// <param name="max">Current maximum value, that will be changed if  this item has greater maximum value.</param>
        /// <param name="window">ChartWindow where minmax should be calculated.</param>
        /// <returns>Indicates whether this item has minmax values that should be used in autoscale.</returns>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            // Min and max come from the first element alone, so the others never widen the
            // autoscale range.
            if (this.items.Count > 0)
            {
                return this.items[0].FindMinMax(out min, out max, window);
            }

            return base.FindMinMax(out min, out max, window);
        }
    }
}
