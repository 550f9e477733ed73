/*
 * Order message that can nest further grouped order messages under one group.
 */
using System.Collections.Generic;

namespace App.Messages
{
    public class GroupedOrderMessage : OrderMessageBase
    {
        public bool IsGrouped;

        public List<GroupedOrderMessage> GroupedOrders;
    }
}
