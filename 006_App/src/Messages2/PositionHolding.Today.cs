namespace Messages2
{
    /// <summary>
    /// The day's figures of an asset balance, read and counted up by the simulated trade server,
    /// in the slots the account message carries them in (balance, realized profit, fees, trades,
    /// volume). An unset figure reads as zero.
    /// </summary>
    internal partial class PositionHolding
    {
        public double Balance { get => Metric02 ?? 0; set => Metric02 = value; }

        public double TodayPnl { get => Metric08 ?? 0; set => Metric08 = value; }

        public double TodayFees { get => Metric15 ?? 0; set => Metric15 = value; }

        public int TodayTrades { get => SlotIndex ?? 0; set => SlotIndex = value; }

        public double TodayVolume { get => Metric19 ?? 0; set => Metric19 = value; }
    }
}
