using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using AccountGroup = OrderTypes.AccountGroup;
using BrokerAccount = OrderTypes.GroupOperation;

namespace OrderSupport
{
    /// <summary>
    /// The order prompts under the names the position import screen (AddAccountGroupValidator / AddOrderValidator)
    /// and the order entry (OrderTypeFilter, which registers and removes its one-order check as CheckOrder) hand
    /// them to their order builder by: the group confirmation and the one-order dialog, as the saved orders and the
    /// orders preview register them.
    /// </summary>
    public static partial class OrderDialogs
    {
        public static bool CheckAccountGroup(List<BrokerAccount> accounts, AccountGroup accGroup, string confirmMessage)
        {
            return ConfirmGroupOrder(accounts, accGroup, confirmMessage);
        }

        /// <summary>
        /// The order entry's other multi-account prompt (AdvancedOrderEntry's ConfirmOrderForAccounts: group orders
        /// take ConfirmGroupOrder, all others this), the class's one other prompt with the same arguments.
        /// </summary>
        public static bool ConfirmOrder(List<BrokerAccount> accounts, AccountGroup accGroup, string confirmMessage)
        {
            return ShowOrderConfirmation(accounts, accGroup, confirmMessage);
        }

        public static bool CheckOrder(List<BrokerAccount> accounts, BrokerAccount account, InstrumentDescription instDescr,
            double amount, double origLotSize, int orderType, int duration, DateTime expireTime, double disclosedQty, ProductType productType)
        {
            return ShowOrderDialog(accounts, account, instDescr, amount, origLotSize, orderType, duration, expireTime, disclosedQty, productType);
        }
    }
}
