using System;

namespace TradingServices
{
    /// <summary>
    /// The terminal's trading entry points. Buttons marked as trading buttons (AdvancedButton
    /// IsTradingButton) report every click here, so the time of the last trading click is known.
    /// </summary>
    public static class TradeActions
    {
        public static DateTime LastTradingButtonClick { get; private set; }

        public static void RegisterTradingButtonClick()
        {
            LastTradingButtonClick = DateTime.Now;
        }
    }
}
