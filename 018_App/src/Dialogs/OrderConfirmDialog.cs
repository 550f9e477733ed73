using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Charting;
using LorbeVik.Cache.Orders;
using OrderTypes;

namespace Dialogs
{
    /// <summary>
    /// The confirmation a one-click order asks before it is sent: at once while the user's confirmation of new
    /// orders (property.oe.confirmOrderCreate, the one the order ticket reads) is off; else "side type instrument @ price account?" with a "show next time" box that switches them.
    /// </summary>
    public static class OrderConfirmDialog
    {
        public static bool Confirm(global::Trading.Orders.IInstrument instrument, Account account, int orderType, int side, double price)
        {
            if (!Utils.SilentConfirmation)
                return true;
            string text = Localization2.Translate("general.trading." + ActiveTradeManager.GetOrderSideName(side))
                + " " + OrderTypeMapper.GetOrderTypeName(orderType, null)
                + " " + instrument?.ShortName
                + " @ " + (instrument != null ? instrument.formatPrice(price, true) : price.ToString())
                + " " + account?.AccountLogin + "?";
            bool showNext = Utils.SilentConfirmation;
            PromptResult result = MessageBoxes.ShowMessage(text, ActiveTradeManager.GetProductName(), PromptButtons.YesNo, ref showNext, instrument, account);
            Utils.SilentConfirmation = showNext;
            return result == PromptResult.Yes;
        }
    }
}
