using System.Collections.Generic;

namespace HotKeys
{
    /// <summary>
    /// The pie diagram's order of its sectors (colours, drawing, legend rows): the larger value first; equal values by
    /// name.
    /// </summary>
    public class ChartItemComparer : IComparer<ChartItem>
    {
        public int Compare(ChartItem x, ChartItem y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            int byValue = y.Value.CompareTo(x.Value);
            return byValue != 0 ? byValue : string.CompareOrdinal(x.Name, y.Name);
        }
    }
}
