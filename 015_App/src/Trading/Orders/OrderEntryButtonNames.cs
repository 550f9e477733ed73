/*
 * String constants naming the advanced buy, sell and cancel-all buttons used in order entry.
 */
namespace Trading.Orders
{
    public class OrderEntryButtonNames
    {
        public const string AdvancedBuyButtonName = "MD_OE_AVDVANCED_BUY_BUTTON_NAME";
        public const string AdvancedSellButtonName = "MD_OE_AVDVANCED_SELL_BUTTON_NAME";
        public const string AdvancedCancelAllButtonName = "MD_OE_AVDVANCED_CANCELL_ALL_BUTTON_NAME";
    }
}
