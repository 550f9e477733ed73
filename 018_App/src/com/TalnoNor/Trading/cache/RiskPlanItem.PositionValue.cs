namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The account details panel's position-value limits of a plan item (per super group and per symbol group)
    /// and their currency; no risk plan message of this server carries them, so they are unset (null).
    /// </summary>
    public partial class RiskPlanItem
    {
        public double? MaxPositionValuePerSuperGroup { get; set; }

        public double? MaxPositionValuePerSymbolGroup { get; set; }

        public int? PositionValueCurrencyId { get; set; }
    }
}
