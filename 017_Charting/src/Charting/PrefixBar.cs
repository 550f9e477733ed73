namespace Charting
{
    /// <summary>
    /// The range of the empty bars placed before a series' first bar (ChartSeries2.SetPrefixBars).
    /// </summary>
    public class PrefixBar : ChartBar
    {
        public PrefixBar()
            : base(0, 0L)
        {
        }
    }
}
