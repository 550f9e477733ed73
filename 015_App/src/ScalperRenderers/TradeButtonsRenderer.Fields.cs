namespace ScalperRenderers
{
    /// <summary>The two mouse-trading columns whose action labels this renderer draws.</summary>
    internal partial class TradeButtonsRenderer
    {
        private MouseTradingRenderer buyColumn;
        private MouseTradingRenderer sellColumn;
    }
}
