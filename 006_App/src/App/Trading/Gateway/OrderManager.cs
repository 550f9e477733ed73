using System;
using App.Messages;
using TalnoNor.Messages;
using OrderTracker = App.Messaging.MessageCaches;

namespace App.Trading.Gateway
{
    /// <summary>
    /// Sends the terminal's order requests (new order, modify, cancel, close and roll back a
    /// position) to the server and returns its answer.
    /// </summary>
    internal class OrderManager
    {
        private readonly ZaltalixGateway gateway;

        private readonly OrderTracker orderCache;

        public OrderManager(ZaltalixGateway gateway, OrderTracker orderCache)
        {
            this.gateway = gateway;
            this.orderCache = orderCache;
        }

        public OrderResult PlaceOrder(OrderRequestMessage message)
        {
            throw new NotImplementedException();
        }

        public OrderResult ReplaceOrder(ModifyOrderMessage message)
        {
            throw new NotImplementedException();
        }

        public OrderResult CancelOrder(GroupedOrderMessage message)
        {
            throw new NotImplementedException();
        }

        public OrderResult ClosePosition(OrderDetailsMessage message)
        {
            throw new NotImplementedException();
        }

        public OrderResult RollbackPosition(DefaultSideOrderMessage message)
        {
            throw new NotImplementedException();
        }
    }
}
