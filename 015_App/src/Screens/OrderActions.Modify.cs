using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace Screens
{
    public partial class OrderActions
    {
        /// <summary>
        /// Opens the order's modify screen (ModifyOrderScreen.OpenModifyScreen: one screen per order, brought to
        /// the front when already open), with nothing preselected, the request marked as placed from the
        /// caller's place. The screen is a window of its own; the owner the callers pass is not needed for it.
        /// </summary>
        public static void ModifyOrder(OrderTypes.ProtectiveOrder order, PlacedFrom placedFrom, IWin32Window owner = null)
        {
            ModifyOrderScreen.OpenModifyScreen(order, 0, false, false, false, false, null, placedFrom);
        }
    }
}
