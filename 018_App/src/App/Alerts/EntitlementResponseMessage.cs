/*
 * Entitlement response message, written as a partial class, carrying a product id and code,
 * request type, request status, reject code, effective date and two flags. EntitlementInfo and
 * EntitlementRejectCode are local aliases for ProductRequestStatus and RejectionCode. The two
 * static helpers turn a reject code into text by reading the enum value's description and passing
 * it through Localization2.
 */
using System;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using com.TalnoNor.Trading.message;
using Charting;
using Core.Enums;
using EntitlementSubscriptions;
using EntitlementInfo = EntitlementSubscriptions.ProductRequestStatus;
using EntitlementRejectCode = EntitlementSubscriptions.RejectionCode;


namespace App.Alerts
{
	public partial class EntitlementResponseMessage : Message, IEntitlementRequest
	{
		/// <summary>
		/// Plain backing fields; each property below only stores and returns one of them, with no
		/// checks.
		/// </summary>
		private int productId;
		private string productCode;
		private EntitlementProductRequestType requestType;
		private EntitlementInfo entitlement;
		private EntitlementRejectCode rejectCode;
		/// <summary>
		/// A DateTime value, so it reads DateTime.MinValue until set.
		/// </summary>
		private DateTime effectiveDate;
		private bool responseEnd;
		private bool isMyMessage;

		    public int ProductId
        {
            get
            {
                return this.productId;
            }
            set
            {
                this.productId = value;
            }
        }
        public string ProductCode
        {
            get
            {
                return this.productCode;
            }
            set
            {
                this.productCode = value;
            }
        }
        public EntitlementProductRequestType RequestType
        {
            get
            {
                return this.requestType;
            }
            set
            {
                this.requestType = value;
            }
        }
        public EntitlementInfo Entitlement
        {
            get
            {
                return this.entitlement;
            }
            set
            {
                this.entitlement = value;
            }
        }
        public EntitlementRejectCode RejectCode
        {
            get
            {
                return this.rejectCode;
            }
            set
            {
                this.rejectCode = value;
            }
        }
        public DateTime EffectiveDate
        {
            get
            {
                return this.effectiveDate;
            }
            set
            {
                this.effectiveDate = value;
            }
        }

        /// <summary>
        /// Fetches the reject code's description through GetDescription and hands it to
        /// Localization2.Translate; being static, it needs no message instance.
        /// </summary>
        public static string GetRejectText(EntitlementRejectCode rejCode)
        {
            return Localization2.Translate(EnumDescriptionExtensions.GetDescription<EntitlementRejectCode>(rejCode));
        }

        /// <summary>
        /// Same lookup as GetRejectText, but asks Localization2.TranslateIn for the "en" language
        /// code, so the text is requested in English.
        /// </summary>
        public static string GetRejectTextEnglish(EntitlementRejectCode rejCode)
        {
            return Localization2.TranslateIn(EnumDescriptionExtensions.GetDescription<EntitlementRejectCode>(rejCode), "en");
        }

        public EntitlementResponseMessage()
        {
            Code = 129;
        }

        public bool ResponseEnd
        {
            get
            {
                return responseEnd;
            }
            set
            {
                responseEnd = value;
            }
        }

        public bool IsMyMessage
        {
            get => this.isMyMessage;
            set => this.isMyMessage = value;
        }
	}
}
