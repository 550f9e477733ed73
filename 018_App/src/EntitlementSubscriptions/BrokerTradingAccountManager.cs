using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using App.Alerts;
using DateCacheExtensions;
using EntitlementStatus = EntitlementSubscriptions.ProductRequestStatus;

namespace EntitlementSubscriptions
{
    /// <summary>
    /// The class to hold a named content item
    /// </summary>
    public class ContentItem
    {
        /// <summary>
        /// The accessor of the item ID
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// The name of the item
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The content of the item
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Create a new ContentItem with the given values.
        /// </summary>
        /// <param name="id">The Id of the item</param>
        /// <param name="name">The Name of the item</param>
        /// <param name="content">The Content of the item</param>
        public ContentItem(int id, String name, String content)
        {
            Id = id;
            Name = name;
            Content = content;
        }
    }


    /// <summary>
    /// The class to hold the information for the Entitlement Request
    /// </summary>
    public partial class EntitlementRequest
    {
        /// <summary>
        /// The accessor for the Entitlement Product ID
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// The accessor for the Entitlement  Product Name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The accessor for the product code from the response
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The accessor for the Request Type.
        /// </summary>
        public EntitlementProductRequestType RequestType { get; private set; }

        /// <summary>
        /// The accessor for the Entitlement Status
        /// </summary>
        public EntitlementStatus Status { get; private set; }

        /// <summary>
        /// Get the effective date
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Create a new EntitlementRequest for the given id and name.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public EntitlementRequest(int id, string name)
        {
            Id = id;
            Name = name;
        }
        /// <summary>
        /// Update the EntitlementRequest information by the response message.
        /// </summary>
        /// <param name="responseMessage"></param>
        public void ApplyResponse(EntitlementResponseMessage responseMessage)
        {
            Description = responseMessage.ProductCode;
            RequestType = responseMessage.RequestType;
            Status = responseMessage.Entitlement;
            Date = responseMessage.EffectiveDate;
        }

    }

    /// <summary>
    /// The class to hold the information for the Product Entitlement
    /// </summary>
    public partial class ProductEntitlement
    {

        #region Product Parameters

        /// <summary>
        /// Get the ID of the product.
        /// </summary>
        public int ProductId { get; private set; }

        /// <summary>
        /// Get the Symbol of the product.
        /// </summary>
        public string Symbol { get; private set; }

        /// <summary>
        /// Get the Exchange of the product.
        /// </summary>
        public string Exchange { get; private set; }

        /// <summary>
        /// Get the Description of the product
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Get the Currency of the product.
        /// </summary>
        public string Currency { get; private set; }

        /// <summary>
        /// Get the Unit of the product.
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        /// Get the Decimals of the product.
        /// </summary>
        public int Decimals { get; private set; }

        /// <summary>
        /// Get the Minimum Price of the product.
        /// </summary>
        public double MinPrice { get; private set; }

        /// <summary>
        /// Get the Maximum Price of the product.
        /// </summary>
        public double MaxPrice { get; private set; }

        /// <summary>
        /// Get the product is tradable or not.
        /// </summary>
        public bool IsTradable { get; private set; }

        /// <summary>
        /// Get the Image of the product.
        /// </summary>
        public byte[] Image { get; private set; }

        /// <summary>
        /// Get the Kind of the product.
        /// </summary>
        public ProductKind Kind { get; private set; }

        /// <summary>
        /// Get the product is enabled or not.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Get the product is visible or not.
        /// </summary>
        public bool IsVisible
        {
            get { return m_onShelf; }
            private set { m_onShelf = value; }
        }

        /// <summary>
        /// Get the product is read only or not.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        #endregion

        #region Request Parameters

        /// <summary>
        /// Get Entitlement Product Request Type
        /// </summary>
        public EntitlementProductRequestType RequestType
        {
            get { return m_request; }
            private set { m_request = value; }
        }

        /// <summary>
        /// Get the entitlement status.
        /// </summary>
        public EntitlementStatus Status
        {
            get { return m_response; }
            private set { m_response = value; }
        }

        /// <summary>
        /// Get the Update Time
        /// </summary>
        public DateTime UpdatedAt
        {
            get { return m_requestTime; }
            private set { m_requestTime = value; }
        }

        /// <summary>
        /// Get the Cached Update Time
        /// </summary>
        public DateTime UpdatedLocal
        {
            get { return DateTimeCacheExtensions.ToCachedTime(UpdatedAt); }
        }

        /// <summary>
        /// Get the Price Levels
        /// </summary>
        public List<InstrumentFilter> PriceLevels
        {
            get { return m_priceLevels; }
            private set { m_priceLevels = value; }
        }

        /// <summary>
        /// Get the Restrictions
        /// </summary>
        public List<FilterOptions> Restrictions
        {
            get { return m_restrictions; }
            private set { m_restrictions = value; }
        }

        #endregion

        /// <summary>
        /// Get the product is subscribed or not.
        /// </summary>
        public bool IsSubscribed
        {
            get
            {
                // Subscribed once a subscribe request is approved, and still subscribed while an
                // unsubscribe request is being processed, or was rejected or cancelled.
                return (m_request == EntitlementProductRequestType.Subscribe &&
                        m_response == EntitlementStatus.Approved) ||
                       (m_request == EntitlementProductRequestType.Unsubscribe &&
                        m_response == EntitlementStatus.Processing) ||
                       (m_request == EntitlementProductRequestType.Unsubscribe &&
                        m_response == EntitlementStatus.Rejected) ||
                       (m_request == EntitlementProductRequestType.Unsubscribe &&
                        m_response == EntitlementStatus.Canceled);

            }
        }

        /// <summary>
        /// Get the product is pending or not
        /// </summary>
        public bool IsPending
        {
            get
            {
                // A new product with None request and None status counts as pending until a
                // response arrives.
                // Otherwise pending while a subscribe or unsubscribe request is being processed.
                return (m_request == EntitlementProductRequestType.None &&
                        m_response == EntitlementStatus.None) ||
                       (m_request == EntitlementProductRequestType.Subscribe &&
                        m_response == EntitlementStatus.Processing) ||
                       (m_request == EntitlementProductRequestType.Unsubscribe &&
                        m_response == EntitlementStatus.Processing);
            }
        }

        /// <summary>
        /// Get the status is confirmed or not
        /// </summary>
        public bool IsConfirmed
        {
            get
            {
                // Confirmed is read from the status alone, whatever the request type, so a product
                // can be both confirmed and subscribed or pending.
                return m_response == EntitlementStatus.Approved;
            }
        }

        /// <summary>
        /// Products are visible until a message says otherwise.
        /// </summary>
        private bool m_onShelf = true;
        private EntitlementProductRequestType m_request = EntitlementProductRequestType.None;
        private EntitlementStatus m_response = EntitlementStatus.None;
        private DateTime m_requestTime;
        private List<InstrumentFilter> m_priceLevels;
        private List<FilterOptions> m_restrictions;

        /// <summary>
        /// Create a new ProductEntitlement by the message.
        /// </summary>
        /// <param name="message"></param>
        public ProductEntitlement(InstrumentDetailsMessage message)

        {
            ApplyMessage(message);
        }

        /// <summary>
        /// Update the product by the message.
        /// </summary>
        /// <param name="message"></param>
        public void ApplyMessage(InstrumentDetailsMessage message)
        {
            ProductId = message.Number;
            Symbol = message.Symbol;
            Exchange = message.Isin;
            // Description is reset here and only filled by ApplyResponse, so a later details
            // message clears the product code.
            Description = "";
            Currency = message.Cusip;
            Unit = message.LongName;
            Decimals = message.Decimals;
            MinPrice = message.TickSize;
            MaxPrice = message.LotSize;
            IsTradable = message.IsActive;
            Image = message.Image;
            PriceLevels = message.Sessions;
            Restrictions = message.Holidays;
            Kind = (ProductKind)message.Kind;
            IsEnabled = message.IsTradable;
            IsVisible = message.IsShortable;
            IsReadOnly = message.IsMarginable;
        }

        /// <summary>
        /// Update the Entitlement information.
        /// </summary>
        /// <param name="message"></param>
        public void ApplyResponse(EntitlementResponseMessage message)
        {
            // Only entitlement fields change; product details from ApplyMessage are kept.
            Description = message.ProductCode;
            RequestType = message.RequestType;
            Status = message.Entitlement;
            UpdatedAt = message.EffectiveDate;
        }
    }
}
