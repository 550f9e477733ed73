using System.Collections.Generic;

namespace Screens
{
    /// <summary>
    /// The ids of the charts open in the window (the main window hands them over after each change of its chart panels:
    /// docked, in grid panels and in panel groups). Kept here; nothing in the source asks for them yet.
    /// </summary>
    public class ChartRegistry
    {
        private static readonly ChartRegistry current = new ChartRegistry();

        private List<long> openChartIds = new List<long>();

        public static ChartRegistry Current2()
        {
            return current;
        }

        /// <summary>Replaces the open charts' ids with these (a copy is kept).</summary>
        public void SetOpenChartIds(List<long> ids)
        {
            lock (this)
            {
                openChartIds = ids == null ? new List<long>() : new List<long>(ids);
            }
        }
    }
}
