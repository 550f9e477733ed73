namespace com.TalnoNor.Trading.cash
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum VolumeMode
    {
        /// <summary>
        /// Numbered by order from zero; new modes go at the end to keep stored values.
        /// </summary>
        Delta,
        DeltaPercent,
        TotalVolume,
        BuyVolume,
        SellVolume,
        AverageTotalSize,
        AverageBuySize,
        AverageSellSize,
        CustomTotalVolumePercent,
        CustomBuyVolumePercent,
        CustomSellVolumePercent,
        Trades,
        OpenInterest,
        BuyVolumePercent,
        SellVolumePercent,
        MaxTickVolume,
        LevelVolumePercent,
        LevelDeltaPercent,
        CustomPair,
        BuySell,
        VolumeImbalance
    }
}
