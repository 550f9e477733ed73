namespace TradingIdeas
{
    /// <summary>
    /// What the user chose in the idea card's order entry before the signal's order is placed: the trailing-stop
    /// percent and the leverage (null: none chosen).
    /// </summary>
    public partial class TradingSignal
    {
        public double? TrailingPercent { get; set; }

        public short? Leverage { get; private set; }

        public void SetLeverage(short? leverage) => Leverage = leverage;
    }
}
