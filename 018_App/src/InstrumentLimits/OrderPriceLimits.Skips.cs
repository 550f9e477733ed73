namespace InstrumentLimits {
  /// <summary>
  /// The instrument details panel's rows on the limits: orders may leave out their stop loss and take profit,
  /// and their entry rate; no limits message of this server grants either (false).
  /// </summary>
  public partial class OrderPriceLimits {
    public bool IsAllowSkipStopAndProfit() => false;

    public bool IsAllowSkipEntryRate() => false;
  }
}
