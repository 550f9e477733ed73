namespace Scalper2
{
    /// <summary>The instrument and the account the ladder shows (names as its code calls them).</summary>
    internal partial class ScalperLadder
    {
        private Trading.Orders.IInstrument amhn;
        private com.TalnoNor.Trading.cache.Account amho;
    }
}
