/*
 * Records whether an order operation succeeded, with a message, the related order message and a
 * client order id. A new result counts as successful unless the three-argument constructor is
 * given false; SetSuccess and SetFailure replace the message and the flag together.
 */
using App.Messages;

namespace Connections
{
    public class OrderResult
    {
        public string Message;
        public OrderMessageBase BaseOrderMessage;

        public bool Success;

        public OrderResult()
        {
            Success = true;
        }

        public OrderResult(OrderMessageBase baseOrderMessage) : this()
        {
            BaseOrderMessage = baseOrderMessage;
        }

        /// <summary>
        /// Sets Success from its argument instead of chaining to the default constructor, so
        /// passing false yields a failed result.
        /// </summary>
        public OrderResult(string msg, OrderMessageBase baseOrderMessage = null, bool success = true)
        {
            Message = msg;
            BaseOrderMessage = baseOrderMessage;
            Success = success;
        }


        public string ClientOrderId;

        public void SetSuccess(string msg)
        {
            Message = msg;
            Success = true;
        }

        public void SetFailure(string msg)
        {
            Message = msg;
            Success = false;
        }

        public void SetClientOrderId(string clientOrderID)
        {
            ClientOrderId = clientOrderID;
        }
    }
}
