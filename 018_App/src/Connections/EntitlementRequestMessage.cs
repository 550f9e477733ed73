/*
 * EntitlementRequest message fixing a product id, an EntitlementProductRequestType and a list of
 * ContentItem documents at construction; all three setters are private.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using EntitlementSubscriptions;

namespace Connections
{
	public class EntitlementRequestMessage : TerminalMessage
	{
		private int productId;

		private List<ContentItem> documents;

		private EntitlementProductRequestType requestType;

		public override MessageType2 Code => MessageType2.EntitlementRequest;

		public int ProductId
		{
			get
			{
				return productId;
			}
			private set
			{
				productId = value;
			}
		}

		public List<ContentItem> Documents
		{
			get
			{
				return documents;
			}
			private set
			{
				documents = value;
			}
		}

		public EntitlementProductRequestType RequestType
		{
			get
			{
				return requestType;
			}
			private set
			{
				requestType = value;
			}
		}

		public EntitlementRequestMessage(int productId, EntitlementProductRequestType reqType, List<ContentItem> documents)
		{
			ProductId = productId;
			RequestType = reqType;
			// A null list becomes a new empty one, so Documents is never null; a non-null list is
			// kept as the same reference, so later changes the caller makes to it show through
			// here.
			Documents = documents ?? new List<ContentItem>();
		}
	}
}
