namespace Resources
{
    /// <summary>
    /// The program's ready-made texts in the current language that the main window drops when the user picks
    /// another one: the trading words of orders and positions (Buy / Sell, Long / Short) and the reasons a trade is
    /// refused, read again in the new language.
    /// </summary>
    public static class TextCache
    {
        public static void ResetCache()
        {
            OrderTypes.PositionBase.InitializeLabels();
            TradeHistory.TradeAccessResult.LoadReasonMessages();
        }
    }
}
