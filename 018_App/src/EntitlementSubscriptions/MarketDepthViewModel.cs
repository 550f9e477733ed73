/*
 * Tracks product entitlements and turns entitlement changes into quote resubscriptions.
 * ProductManager keeps the known products in a concurrent dictionary keyed by product number,
 * filled from incoming instrument-detail messages and updated from entitlement responses. Those
 * responses can be pushed through Dispatch or read back from requests sent by SubscribeAsync,
 * UnsubscribeAsync and CancelAsync. ProductDataProvider is the request service it depends on: it
 * sends vendor messages through the trade manager's data cache. After an approved subscribe or
 * unsubscribe, it resolves the product's price-level filters to instruments and renews their quote
 * subscriptions on a worker thread.
 */
using App.Alerts;
using App.DataSource;
using Charting;
using com.TalnoNor.Trading.commons.cache.EntitlementSystem;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Connections;
using OrderTypes;
using SymbolOptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using InstrumentCache2 = App.DataSource.InstrumentCache;
using QuoteField = Trading.Orders.QuoteField;
using EntitlementStatus = EntitlementSubscriptions.ProductRequestStatus;

namespace EntitlementSubscriptions
{
    /// <summary>
    /// Vendor-facing request service: each request method builds a message, sends it synchronously
    /// and returns that same message so the caller can read the reply attached to it.
    /// </summary>
    internal class ProductDataProvider : IProductRequestService
    {
		public ProductDataProvider(InstrumentCache2 instruments, IResubscribable quoteResubscriber)
		{
			this.quoteResubscriber = quoteResubscriber;
			this.instruments = instruments;
		}

		/// <summary>
		/// Does nothing until the trade manager is ready. Filter resolution and resubscription run
		/// on the thread pool, so the caller returns before quotes are renewed.
		/// </summary>
		public void SyncEntitlementDefinitions(List<InstrumentFilter> entitlmentProductDefinitions)
		{
			if (!TradeApplication.Instance.TradeManager.IsReady)
			{
				return;
			}
			Task.Run(delegate()
			{
				List<InstrumentDescription> list = new List<InstrumentDescription>();
				foreach (InstrumentFilter definition in entitlmentProductDefinitions)
				{
					list.AddRange(this.GetInstrumentDescriptions(definition));
				}
				// Overlapping filters can yield the same instrument more than once. Distinct keeps
				// one of each, by InstrumentDescription's equality, so no instrument is
				// resubscribed twice.
				list = list.Distinct<InstrumentDescription>().ToList<InstrumentDescription>();
				if (this.quoteResubscriber != null)
				{
					// The subscriptions of the listed instruments are renewed (dropped, then asked
					// again), so the server applies the new entitlements. Listeners are told only
					// when a resubscriber exists.
					this.quoteResubscriber.Resubscribe(QuoteCache.SubscribeKind.Unsubscribe, list);
					this.quoteResubscriber.Resubscribe(QuoteCache.SubscribeKind.Subscribe, list);
					Action<List<InstrumentDescription>> handler = Utils.InstrumentsUpdatedHandler;
					if (handler == null)
					{
						return;
					}
					handler(list);
				}
			});
		}

		/// <summary>
		/// The reject text is formatted with the product symbol twice: once for the trade manager's
		/// log, once as the alert body under a translated title.
		/// </summary>
		public void NotifyRejection(ProductEntitlement product, RejectionCode rejectionCode)
		{
			TradeApplication.Instance.TradeManager.LogMessage(string.Format(EntitlementResponseMessage.GetRejectText(rejectionCode), product.Symbol));
			string text = Localization2.Translate("AdditionalProperty.Product subscription rejected");
			string messageBody = string.Format(EntitlementResponseMessage.GetRejectText(rejectionCode), product.Symbol);
			Utils.Log(text, messageBody, QuoteField2.Error, QuoteField.Error, false);
		}

		/// <summary>
		/// Turns one filter into instrument descriptions. Instrument filters look up each id, group
		/// and exchange filters scan all instruments of type Other, and any other kind yields an
		/// empty list.
		/// </summary>
		private List<InstrumentDescription> GetInstrumentDescriptions(InstrumentFilter entitlmentProductDefinition)
		{
			List<InstrumentDescription> list = new List<InstrumentDescription>();
			switch (entitlmentProductDefinition.Kind)
			{
			case InstrumentFilter.FilterKind.Instrument:
				// Ids are numeric in the filter but the cache looks them up by string, so 42 is
				// queried as "42".
				foreach (int instrumentId in entitlmentProductDefinition.InstrumentIds)
				{
					IEnumerable<InstrumentDescription> descriptions = from instrument in this.instruments.GetInstrumentsById(instrumentId.ToString())
					select instrument.InstrumentDescription;
					if (descriptions != null)
					{
						list.AddRange(descriptions);
					}
				}
				break;
			case InstrumentFilter.FilterKind.Group:
				if (entitlmentProductDefinition.GroupIds.Any<int>())
				{
					IEnumerable<InstrumentDescription> groupDescriptions = from instrument in this.instruments.GetInstrumentsByType(SymbolOptions2.Other)
					where entitlmentProductDefinition.GroupIds.Contains(instrument.GroupId)
					select instrument.InstrumentDescription;
					if (groupDescriptions.Any<InstrumentDescription>())
					{
						list.AddRange(groupDescriptions);
					}
				}
				break;
			case InstrumentFilter.FilterKind.Exchange:
				if (entitlmentProductDefinition.Exchanges.Any<string>())
				{
					IEnumerable<InstrumentDescription> exchangeDescriptions = from instrument in this.instruments.GetInstrumentsByType(SymbolOptions2.Other)
					where entitlmentProductDefinition.Exchanges.Contains(instrument.TradingExchange)
					select instrument.InstrumentDescription;
					if (exchangeDescriptions.Any<InstrumentDescription>())
					{
						list.AddRange(exchangeDescriptions);
					}
				}
				break;
			}
			return list;
		}

		public DateRangeMessage GetRequestsInRange(DateTime fromTimeUtc, DateTime toTimeUtc)
		{
			DateRangeMessage message = new DateRangeMessage(fromTimeUtc, toTimeUtc);
			// If the data cache or its vendor stream is null, nothing is sent and the unsent
			// message is returned as is.
			TradeApplication.Instance.TradeManager.DCache?.VendorStream?.SendMessageToVendor(message);
			return message;
		}

		public List<ContentItem> GetDocuments(int productId)
		{
			ProductSubscribeMessage message = new ProductSubscribeMessage(productId);
			TradeApplication.Instance.TradeManager.DCache?.VendorStream?.SendMessageToVendor(message);
			// The reply is read from SourceMessage once the send returns. When it is not a
			// DocumentsMessage, an empty list is returned rather than null.
			return (message.SourceMessage as DocumentsMessage)?.GetDocuments() ?? new List<ContentItem>();
		}

		public EntitlementRequestMessage RequestEntitlement(int productId, EntitlementProductRequestType reqType, List<ContentItem> documents)
		{
			EntitlementRequestMessage message = new EntitlementRequestMessage(productId, reqType, documents);
			TradeApplication.Instance.TradeManager.DCache?.VendorStream?.SendMessageToVendor(message);
			return message;
		}

		private readonly IResubscribable quoteResubscriber;

		private readonly InstrumentCache2 instruments;
	}
}

namespace EntitlementSubscriptions
{
	public partial class ProductManager
	{
		/// <summary>
		/// All events are raised on the thread that handled the message, which can be a worker
		/// thread from the async request methods.
		/// </summary>
		public event Action<ProductEntitlement> ProductAdded;

		public event Action<ProductEntitlement> ProductUpdated;

		public event Action<ProductEntitlement, EntitlementResponseMessage> ProductMessageReceived;

		public event Action<ProductEntitlement> ProductSubscribed;

		public event Action<ProductEntitlement> ProductUnsubscribed;

		public event Action<ProductEntitlement> DerivativeSubscribed;

		public event Action<ProductEntitlement> DerivativeUnsubscribed;

		public event Action Cleared;

		/// <summary>
		/// Returns a fresh list copied from the dictionary's values, so callers can enumerate it
		/// while products are added or cleared.
		/// </summary>
		public List<ProductEntitlement> Products
		{
			get
			{
				return this.products.Values.ToList<ProductEntitlement>();
			}
		}

		/// <summary>
		/// Only packages flagged read-only count as active.
		/// </summary>
		public List<ProductEntitlement> GetActiveProducts()
		{
			return this.Products.Where((ProductEntitlement p) => p.Kind == ProductKind.Package && p.IsReadOnly).ToList<ProductEntitlement>();
		}

		public ProductManager(IProductRequestService productDataProvider)
		{
			this.productDataProvider = productDataProvider;
		}

		/// <summary>
		/// Routes by message code: 125 is handled as instrument details and 129 as an entitlement
		/// response; every other code is ignored.
		/// </summary>
		public void Dispatch(Message message)
		{
			if (message.Code == 125)
			{
				this.HandleInstrumentDetails((InstrumentDetailsMessage)message);
				return;
			}
			if (message.Code != 129)
			{
				return;
			}
			this.HandleEntitlementResponse((EntitlementResponseMessage)message);
		}

		/// <summary>
		/// The first details message for a product number creates the entry and raises
		/// ProductAdded. Later ones update it in place and raise ProductUpdated. If another thread
		/// adds the same number first, TryAdd fails and no event is raised.
		/// </summary>
		private void HandleInstrumentDetails(InstrumentDetailsMessage message)
		{
			ProductEntitlement item;
			if (!this.products.TryGetValue(message.Number, out item))
			{
				item = new ProductEntitlement(message);
				if (this.products.TryAdd(message.Number, item))
				{
					Action<ProductEntitlement> action = this.ProductAdded;
					if (action == null)
					{
						return;
					}
					action(item);
				}
				return;
			}
			item.ApplyMessage(message);
			Action<ProductEntitlement> action2 = this.ProductUpdated;
			if (action2 == null)
			{
				return;
			}
			action2(item);
		}

		/// <summary>
		/// Iterates a copy of the values so concurrent changes to the dictionary cannot disturb the
		/// scan. True as soon as any price-level filter of any subscribed product matches.
		/// </summary>
		public bool IsInstrumentEntitled(IInstrument instrument)
		{
			foreach (ProductEntitlement item in new List<ProductEntitlement>(this.products.Values))
			{
				if (item.IsSubscribed)
				{
					foreach (InstrumentFilter productDefinition in item.PriceLevels)
					{
						if (productDefinition.MatchesInstrument(instrument))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A filter matching the identity grants access only in two cases: a dirty filter allows
		/// real-time data, or a non-dirty inverted filter allows delayed data. For example,
		/// isDelayed=true against a dirty filter gives false, and the scan goes on to the next
		/// filter or product.
		/// </summary>
		public bool IsInstrumentAllowed(bool isDelayed, string instrumentId, int instrumentGroupId, string tradingExchange)
		{
			foreach (ProductEntitlement item in new List<ProductEntitlement>(this.products.Values))
			{
				if (item.IsSubscribed)
				{
					foreach (InstrumentFilter productDefinition in item.PriceLevels)
					{
						if (productDefinition.MatchesIdentity(instrumentId, instrumentGroupId, tradingExchange))
						{
							bool allowed = false;
							if (productDefinition.IsDirty)
							{
								allowed |= !isDelayed;
							}
							else if (productDefinition.Inverted)
							{
								allowed |= isDelayed;
							}
							if (allowed)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Collects restrictions of the given data type from products of kind Product only. When
		/// onlySubscribed is false, unsubscribed products contribute too.
		/// </summary>
		public List<FilterOptions> GetDefinitions(bool onlySubscribed, FilterRule dataType)
		{
			List<FilterOptions> list = new List<FilterOptions>();
			foreach (ProductEntitlement product in this.Products)
			{
				if (product.Kind == ProductKind.Product && (!onlySubscribed || product.IsSubscribed))
				{
					IEnumerable<FilterOptions> collection = from definition in product.Restrictions
					where definition.Filter == dataType
					select definition;
					list.AddRange(collection);
				}
			}
			return list;
		}

		/// <summary>
		/// Responses for unknown product ids are dropped. The response is applied before any event
		/// fires, so listeners see the updated product.
		/// </summary>
		private void HandleEntitlementResponse(EntitlementResponseMessage message)
		{
			ProductEntitlement product;
			if (!this.products.TryGetValue(message.ProductId, out product))
			{
				return;
			}
			if (message.Entitlement == EntitlementStatus.Rejected && message.RejectCode != RejectionCode.None)
			{
				this.productDataProvider.NotifyRejection(product, message.RejectCode);
			}
			product.ApplyResponse(message);
			this.ProductStatusChanged?.Invoke(product);
			Action<ProductEntitlement, EntitlementResponseMessage> action = this.ProductMessageReceived;
			if (action != null)
			{
				action(product, message);
			}
			// Quotes are resynced only for approved subscribe or unsubscribe replies with at least
			// one price level. A cancel or a pending or rejected reply changes no subscriptions
			// and raises no subscription event.
			if (message.RequestType == EntitlementProductRequestType.Subscribe || message.RequestType == EntitlementProductRequestType.Unsubscribe)
			{
				if (message.Entitlement == EntitlementStatus.Approved)
				{
					if (product.PriceLevels != null && product.PriceLevels.Count > 0)
					{
						this.productDataProvider.SyncEntitlementDefinitions(product.PriceLevels);
					}
					this.RaiseSubscriptionEvent(product, message.RequestType == EntitlementProductRequestType.Subscribe);
				}
			}
		}

		/// <summary>
		/// Deprecated products raise ProductSubscribed or ProductUnsubscribed, and products of kind
		/// Product raise the derivative events. Any other kind, such as Package, raises nothing.
		/// </summary>
		private void RaiseSubscriptionEvent(ProductEntitlement product, bool isSubscribe)
		{
			ProductKind kind = product.Kind;
			if (kind != ProductKind.Deprecated)
			{
				if (kind != ProductKind.Product)
				{
					return;
				}
				if (isSubscribe)
				{
					Action<ProductEntitlement> action = this.DerivativeSubscribed;
					if (action == null)
					{
						return;
					}
					action(product);
				}
				else
				{
					Action<ProductEntitlement> action2 = this.DerivativeUnsubscribed;
					if (action2 == null)
					{
						return;
					}
					action2(product);
				}
			}
			else if (isSubscribe)
			{
				Action<ProductEntitlement> action3 = this.ProductSubscribed;
				if (action3 == null)
				{
					return;
				}
				action3(product);
				return;
			}
			else
			{
				Action<ProductEntitlement> action4 = this.ProductUnsubscribed;
				if (action4 == null)
				{
					return;
				}
				action4(product);
				return;
			}
		}

		/// <summary>
		/// Returns null when the id is unknown.
		/// </summary>
		public ProductEntitlement GetProduct(int id)
		{
			ProductEntitlement result;
			this.products.TryGetValue(id, out result);
			return result;
		}

		/// <summary>
		/// Unknown or non-tradable products get an empty list straight away, without a request to
		/// the vendor.
		/// </summary>
		public Task<List<ContentItem>> GetDocumentsAsync(int productId)
		{
			ProductEntitlement product = this.GetProduct(productId);
			if (product == null || !product.IsTradable)
			{
				return Task.FromResult<List<ContentItem>>(new List<ContentItem>());
			}
			return Task<List<ContentItem>>.Factory.StartNew(() => this.productDataProvider.GetDocuments(productId));
		}

		public async Task<bool> SubscribeAsync(int productId, List<ContentItem> documents)
		{
			return await this.SendRequestAsync(productId, EntitlementProductRequestType.Subscribe, documents);
		}

		public async Task<bool> UnsubscribeAsync(int productId)
		{
			return await this.SendRequestAsync(productId, EntitlementProductRequestType.Unsubscribe, null);
		}

		public async Task<bool> CancelAsync(int productId)
		{
			return await this.SendRequestAsync(productId, EntitlementProductRequestType.Cancel, null);
		}

		/// <summary>
		/// An unknown product id returns false without sending anything. Otherwise the reply
		/// carried on the request goes through the same handling as a pushed response, and the
		/// task's result is the request's IsLast flag, not whether the entitlement was approved.
		/// </summary>
		private Task<bool> SendRequestAsync(int productId, EntitlementProductRequestType reqType, List<ContentItem> documents)
		{
			if (this.GetProduct(productId) == null)
			{
				return Task.FromResult<bool>(false);
			}
			return Task<bool>.Factory.StartNew(delegate()
			{
				EntitlementRequestMessage request = this.productDataProvider.RequestEntitlement(productId, reqType, documents);
				EntitlementResponseMessage response = request.SourceMessage as EntitlementResponseMessage;
				if (response != null)
				{
					this.HandleEntitlementResponse(response);
				}
				return request.IsLast;
			});
		}

		public Task<List<EntitlementRequest>> GetTradeHistoryAsync(DateTime fromTimeUtc, DateTime toTimeUtc)
		{
			return Task<List<EntitlementRequest>>.Factory.StartNew(delegate()
			{
				DateRangeMessage request = this.productDataProvider.GetRequestsInRange(fromTimeUtc, toTimeUtc);
				List<EntitlementRequest> list = new List<EntitlementRequest>();
				// Child replies are read only when the request is marked last. Replies for
				// products not in the dictionary are skipped, so the history lists known products
				// only.
				if (request.IsLast)
				{
					foreach (EntitlementResponseMessage message in request.ChildMessages.Cast<EntitlementResponseMessage>().ToList<EntitlementResponseMessage>())
					{
						ProductEntitlement product = this.GetProduct(message.ProductId);
						if (product != null)
						{
							EntitlementRequest entry = new EntitlementRequest(product.ProductId, product.Symbol);
							entry.ApplyResponse(message);
							list.Add(entry);
						}
					}
				}
				return list;
			});
		}

		/// <summary>
		/// Products are removed before Cleared fires, so listeners find the list already empty.
		/// </summary>
		public void Reset()
		{
			this.products.Clear();
			Action action = this.Cleared;
			if (action == null)
			{
				return;
			}
			action();
		}

		private readonly IProductRequestService productDataProvider;

		/// <summary>
		/// Keyed by the product number from instrument-detail messages, which entitlement responses
		/// refer to as ProductId.
		/// </summary>
		private readonly ConcurrentDictionary<int, ProductEntitlement> products = new ConcurrentDictionary<int, ProductEntitlement>();
	}
}
