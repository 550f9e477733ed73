using System.Collections.Generic;
using System.Windows.Forms;
using AccountGroup = OrderTypes.AccountGroup;
using BrokerAccount = OrderTypes.GroupOperation;

namespace OrderSupport
{
    /// <summary>
    /// The group (MAM) order confirmation, Screens.MamConfirmForm, under the names the order prompts
    /// use: ShowConfirmationScreen shows it and answers Yes once the allocations are confirmed; the
    /// silent confirmation builds it, and AddOrdersToBasket applies the group's allocations to the
    /// accounts without showing it (ConfirmAllocations).
    /// </summary>
    public class BasketPlacementScreen : Screens.MamConfirmForm
    {
        public BasketPlacementScreen(AccountGroup group, string confirmMessage, List<BrokerAccount> accounts)
            : base(group, confirmMessage, accounts)
        {
        }

        /// <summary>
        /// The group's quantity and allocation are read into the dialog by its constructor, and
        /// AddOrdersToBasket recalculates the margins before it allocates, so there is nothing left to
        /// refresh here.
        /// </summary>
        public void UpdateKeys()
        {
        }
    }
}
