namespace Core2
{
    /// <summary>
    /// An order's margin as the MAM manager shows it per member account: the margin placing it
    /// takes and the margin it frees (MarginResult.GetMarginItem).
    /// </summary>
    public sealed class MarginItem
    {
        public MarginItem(double costForEnabling, double costForDisabling)
        {
            CostForEnabling = costForEnabling;
            CostForDisabling = costForDisabling;
        }

        public double CostForEnabling { get; }

        public double CostForDisabling { get; }
    }
}
