using System;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using EntitlementStatus = EntitlementSubscriptions.ProductRequestStatus;

namespace EntitlementSubscriptions
{
    /// <summary>The names the product requests tab reads a request's history row by.</summary>
    public partial class EntitlementRequest
    {
        /// <summary>The product's id (the rows are matched by it).</summary>
        public int GetNumber() => Id;

        public string GetName() => Name;

        public EntitlementStatus GetStatus() => Status;

        public EntitlementProductRequestType GetRequestType() => RequestType;

        /// <summary>The date the request takes effect.</summary>
        public DateTime GetCreationDate() => Date;

        /// <summary>The response's text for the product (its code), the one other text the request keeps.</summary>
        public string GetComment() => Description;
    }
}
