using System;
using BrokerMessageInfo = OrderTypes.IpoEntry;
using Product = EntitlementSubscriptions.ProductEntitlement;

namespace ExchangeControls
{
    /// <summary>
    /// One notification as the notifications list shows it: the user's message (id, read state, title,
    /// text, time) and the product it is about (null for a general message: it is listed under the
    /// general group).
    /// </summary>
    public class NotificationInfo
    {
        public NotificationInfo(BrokerMessageInfo message, Product product)
        {
            Message = message;
            Product = product;
            IsRead = message != null && !message.IsUnread;
        }

        public BrokerMessageInfo Message { get; }

        public Product Product { get; }

        public string MessageId => Message?.MessageId;

        /// <summary>The group the list files the message under: the product's id, or "" for a general message.</summary>
        public string GroupKey => Product == null ? string.Empty : Product.ProductId.ToString();

        /// <summary>The group's title: the product's name, or null for the general group (the list names it).</summary>
        public string GroupTitle => Product?.Symbol;

        public string Title => Message?.Title;

        public string Body => Message?.Body;

        public DateTime Time => Message?.Time ?? DateTime.MinValue;

        /// <summary>Read here or reported read by the server since the message came.</summary>
        public bool IsRead { get; set; }
    }
}
