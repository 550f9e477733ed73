using System;
using System.Drawing;
using Charting;

namespace ChartElements
{
    /// <summary>
    /// The time-and-sales indicator of the chart panel: it follows the bars the chart shows and tells its listeners the
    /// time range they span whenever that range changes (the panel then loads the trades of those bars into its
    /// time-and-sales side panel); Reload tells the current range again. It draws nothing itself: the trades are shown
    /// in the side panel.
    /// </summary>
    public class TimeSalesIndicator : ChartIndicatorBase
    {
        private Action<DateTime, DateTime> timeRangeChanged;
        private int shownFirst = -1;
        private int shownLast = -1;
        private ChartWindow lastWindow;

        public TimeSalesIndicator(object settings)
        {
            Settings = settings;
        }

        /// <summary>The side panel's indicator settings the indicator was made with.</summary>
        public object Settings { get; }

        public void SubscribeTimeRangeChanged(Action<DateTime, DateTime> handler)
        {
            timeRangeChanged += handler;
        }

        public void RemoveRangeSelectedHandler(Action<DateTime, DateTime> handler)
        {
            timeRangeChanged -= handler;
        }

        /// <summary>Tells the listeners the shown range again (the trades are loaded anew).</summary>
        public void Reload()
        {
            shownFirst = shownLast = -1;
            if (lastWindow != null)
            {
                Follow(lastWindow);
            }
        }

        private Charting3.ChartHost Bars => (Series as ChartSeries2)?.CashItem;

        private void Follow(ChartWindow window)
        {
            var bars = Bars;
            if (bars == null || bars.Count == 0)
                return;
            int last = Math.Min(window.LastBar, bars.Count - 1);
            int first = Math.Max(0, window.FirstIndex);
            if (first > last || (first == shownFirst && last == shownLast))
                return;
            shownFirst = first;
            shownLast = last;
            timeRangeChanged?.Invoke(new DateTime(bars.GetOpenTime(first), DateTimeKind.Utc), new DateTime(bars.GetCloseTime(last), DateTimeKind.Utc));
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible || window == null)
                return;
            lastWindow = window;
            Follow(window);
        }

        public override void Dispose()
        {
            timeRangeChanged = null;
            lastWindow = null;
            base.Dispose();
        }
    }
}
