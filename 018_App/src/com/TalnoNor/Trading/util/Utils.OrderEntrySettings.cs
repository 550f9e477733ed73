namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Order-entry switches the order forms read: the expiry-time confirmation's "show again", the name of the standard
    /// parameter layout, and the buy/sell button order (the sell button where the buy button is). The general settings
    /// keep no button-order choice here, so the buttons stay buy first until something sets the switch.
    /// </summary>
    public partial class Utils
    {
        /// <summary>The confirmation of an order's expiry time is shown (its "don't show again" clears it).</summary>
        public static bool ExpiryTimeConfirmationShow = true;

        /// <summary>The name the order entry gives its standard parameter layout (a saved layout of another name is custom).</summary>
        public const string StandardLayoutLabel = "Standard";

        /// <summary>The sell button stands where the buy button is (false: buy first).</summary>
        public static bool IsReversedButtonsOrder;
    }
}
