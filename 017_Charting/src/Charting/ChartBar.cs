namespace Charting
{
    /// <summary>
    /// A run of consecutive bars of a series: the screen index of its first bar (ToIndex) and
    /// that bar's open time in ticks (FromInterval). A gap range marks a break in time and has no
    /// width. ChartSeries2 keeps them sorted by time to map times to bar indices.
    /// </summary>
    public class ChartBar
    {
        public ChartBar(int toIndex, long fromInterval)
        {
            ToIndex = toIndex;
            FromInterval = fromInterval;
        }

        public int ToIndex { get; set; }
        public long FromInterval { get; set; }
        public bool IsGap { get; set; }
    }
}
