/*
 * Enums and a service contract for product entitlement requests: the request status with its own
 * aliases, rejection codes, option and phase numbering, and a filter on/off byte. The service
 * syncs definitions, reports rejections, sends an entitlement request with documents, and fetches
 * requests in a UTC time range or a product's documents.
 */
using System;
using System.Collections.Generic;

namespace EntitlementSubscriptions {
    /// <summary>
    /// None is -1, so default(ProductRequestStatus), 0, reads as Processing; each Description holds
    /// a key string.
    /// </summary>
    public enum ProductRequestStatus {
        [System.ComponentModel.Description("panel.Products.Request.Status.None")]
        None = -1,
        [System.ComponentModel.Description("panel.Products.Request.Status.Processing")]
        Processing = 0,
        [System.ComponentModel.Description("panel.Products.Request.Status.Approved")]
        Approved = 1,
        [System.ComponentModel.Description("panel.Products.Request.Status.Rejected")]
        Rejected = 2,
        [System.ComponentModel.Description("panel.Products.Request.Status.Canceled")]
        Canceled = 3,
        // The requests panel's names for the same two states (same keys, whichever name a value reads as).
        [System.ComponentModel.Description("panel.Products.Request.Status.Processing")]
        Pending = Processing,
        [System.ComponentModel.Description("panel.Products.Request.Status.Canceled")]
        Cancelled = Canceled
    }

    public enum RejectionCode {
        /// <summary>No rejection (the reply carries no reject code).</summary>
        None = 0,
        [System.ComponentModel.Description("panel.Products.Request.RejectionCode.NoActiveAccounts.Message")]
        NoActiveAccounts = 436,
        [System.ComponentModel.Description("panel.Products.Request.RejectionCode.NotEnoughBalance.Message")]
        NotEnoughBalance = 437,
        /// <summary>
        /// Values are not in numeric order (CantProcess 432, then 436 and 437) and carry explicit
        /// numbers, so they match reject codes by number, not by position.
        /// </summary>
        [System.ComponentModel.Description("panel.Products.Request.RejectionCode.CantProcess.Message")]
        CantProcess = 432
    }

    public enum RequestOption {
        Option0 = 0,
        Option1 = 1,
        Option2 = 2,
        Option3 = 3
    }

    public enum ProductPhase {
        Stage0 = 0,
        Stage1 = 1,
        Stage2 = 2
    }

    public interface IProductRequestService {
        void SyncEntitlementDefinitions(List<InstrumentFilter> entitlmentProductDefinitions);

        void NotifyRejection(ProductEntitlement product, RejectionCode rejectionCode);

        Connections.EntitlementRequestMessage RequestEntitlement(int productId, com.TalnoNor.Trading.commons.cache.EntitlementSystem.EntitlementProductRequestType reqType, List<ContentItem> documents);

        Connections.DateRangeMessage GetRequestsInRange(DateTime fromTimeUtc, DateTime toTimeUtc);

        List<ContentItem> GetDocuments(int productId);
    }

    /// <summary>
    /// Backed by a byte, 0 for Disabled and 1 for Enabled.
    /// </summary>
    public enum FilterRule : byte {
        Disabled = 0,
        Enabled = 1
    }
}
