namespace Charting
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Groups the series renderers drawn in one chart window.
    /// </summary>
    public class WindowSeriesGroup : ChartIndicatorBase
    {
        /// <summary>
        /// Renderers of the group.
        /// </summary>
        internal List<AdvancedChartBaseIndicatorRenderer> renderers;
        /// <summary>The indicator renderers drawn in the window.</summary>
        public List<AdvancedChartBaseIndicatorRenderer> Indicators => renderers;

        /// <summary>
        /// Chart that uses this group.
        /// </summary>
        private AdvancedChartControl chart;

        /// <summary>
        /// Indicates whether the group belongs to the main window.
        /// </summary>
        private bool mainWindow;

        /// <summary>
        /// Window where the group was drawn last.
        /// </summary>
        private ChartWindow currentWindow;

        /// <summary>
        /// Initializes a new instance of the WindowSeriesGroup class.
        /// </summary>
        /// <param name="chart">Chart that uses this group.</param>
        /// <param name="mainWindow">Indicates whether the group belongs to the main window.</param>
        public WindowSeriesGroup(AdvancedChartControl chart, bool mainWindow = false)
        {
            this.renderers = new List<AdvancedChartBaseIndicatorRenderer>();
            this.chart = chart;
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the window is autoscaled.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                // Without a window, which is set only by Draw, autoscale reads false and setting
                // it has no effect.
                if (this.currentWindow == null)
                {
                    return false;
                }

                return this.currentWindow.AutoScale;
            }

            set
            {
                if (this.currentWindow != null)
                {
                    this.currentWindow.AutoScale = value;
                }
            }
        }

        /// <summary>
        /// Draws the renderers of the group.
        /// </summary>
        /// <param name="gr">Graphics object.</param>
        /// <param name="window">Window where it should be drawn.</param>
        /// <param name="windowsContainer">WindowContainer object.</param>
        /// <param name="advParams">Advanced params.</param>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (window != this.currentWindow)
            {
                this.currentWindow = window;
            }

            DrawParams drawParams = (DrawParams)advParams;
            DrawMode mode = DrawMode.Background;
            if (drawParams.Properties.ContainsKey(RenderKey.DrawMode))
            {
                mode = drawParams.Properties[RenderKey.DrawMode];
            }

            for (int i = 0; i < this.renderers.Count; i++)
            {
                AdvancedChartBaseIndicatorRenderer renderer = this.renderers[i];
                // The main window draws foreground renderers only in foreground mode and the rest
                // otherwise; other windows draw every renderer in every mode.
                if (!this.mainWindow || ((renderer.IsForeground || mode != DrawMode.Foreground) && (!renderer.IsForeground || mode != DrawMode.Background)))
                {
                    renderer.Draw(gr, window, windowsContainer, advParams);
                }
            }
        }

        /// <summary>
        /// Finds min and max value of the renderers used in autoscale.
        /// </summary>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        /// <param name="window">ChartWindow where minmax should be calculated.</param>
        /// <returns>Indicates whether minmax values were found.</returns>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            bool found = false;
            // Min and max start at the extremes, so the first renderer that counts sets both; when
            // none counts they stay there and false is returned.
            min = double.MaxValue;
            max = double.MinValue;
            foreach (AdvancedChartBaseIndicatorRenderer renderer in this.renderers)
            {
                double rendererMin, rendererMax;
                if (renderer.UseInAutoscale && !renderer.IsHidden && renderer.FindMinMax(out rendererMin, out rendererMax, window))
                {
                    found = true;
                    if (rendererMin < min)
                    {
                        min = rendererMin;
                    }

                    if (rendererMax > max)
                    {
                        max = rendererMax;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Disposes the group.
        /// </summary>
        public override void Dispose()
        {
            this.chart = null;
            base.Dispose();
        }
    }
}
