/*
 * Carries BarRanges, a list of int arrays, plus MinPrice and MaxPrice, with no logic.
 */
using System.Collections.Generic;

namespace Charting.Models
{
    public class ChartLayoutData
    {
        public List<int[]> BarRanges { get; set; }

        public double MinPrice { get; set; }

        public double MaxPrice { get; set; }
    }
}
