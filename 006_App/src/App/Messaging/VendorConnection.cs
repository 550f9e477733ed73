/*
 * Connects the client to one trading server session, translates client requests into server
 * messages and routes decoded server messages back to listeners. Outgoing requests from
 * SendMessageToVendor, the order methods and the quote subscription methods go to per-type
 * handlers or to the session object, and SendToServer is the single path onto the wire. Incoming
 * bytes pass through ProcessBinary and DispatchMessages into the base queue, then OnProcess hands
 * each message to ProcessMessage, which switches on the numeric message code. That switch hands
 * the message to the ahi router, to listeners through NotifyListeners, or to both. Shared state
 * includes the live and block-transfer flags, the connection Mode bit flags that gate which
 * messages listeners see, and the ahw list of tracked order requests used for latency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.Cache;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using TradeLogicExtension.Misc;
using LorbeVik;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Connection.Data;
using LorbeVik.Connection.Data.Service;
using LorbeVik.Connection.Data.Service.Order;
using LorbeVik.Connection.Data.Service.Vendor;
using LorbeVik.Misc;
using TradeLogicServerConnectionMode = LorbeVik.Connection.ServerConnectionMode;
using Message = com.TalnoNor.Trading.message.Message;
namespace App.Messaging
{
	public partial class VendorConnection : BaseVendorProcessor, IMessageListener, h.ki, IBaseProcessor, IProcessor, IVendor, IDisposable, IOrderVendor, IReportVendor, IProcessorMiddleware
	{
		/// <summary>
		/// Holds the state of one quote subscription request so that the reply, matched through
		/// Request, can be read against the groups that were sent.
		/// </summary>
		private sealed class SubscribeContext
		{
			public VendorConnection Owner;

			public Dictionary<int, s.ep> Groups;

			public int SubscribeType;

			public aq Request;

			/// <summary>
			/// Handles the reply only when it is a QuoteMessage whose native message id is
			/// non-negative and is a key in Groups; any other reply is passed to ahi.agq and then
			/// ignored. The result is always an empty string.
			/// </summary>
			internal string HandleResponse(Message msg)
			{
				Owner.ahi.agq(Request);
				QuoteMessage quoteMessage = msg as QuoteMessage;
				if (quoteMessage != null && quoteMessage.GetNativeMessageId() >= 0 && Groups.ContainsKey(quoteMessage.GetNativeMessageId()))
				{
					s.ep group = Groups[quoteMessage.GetNativeMessageId()];
					bool? flag = null;
					// Bit 1 of the group's subscribe type turns on the flag, which is true when
					// the reply carries no executed price; with the bit clear the flag stays null.
					// For example, bdy = 3 sets the flag and also permits the bit-2 branch below.
					if ((group.bdy & 1) == 1)
					{
						flag = !quoteMessage.GetPriceIsExecuted().HasValue;
					}
					bool? priceExpired = quoteMessage.GetPriceExpired();
					// The event time is reported as the delay only when no executed price is
					// present; otherwise the delay is 0.
					int delay = ((!quoteMessage.GetPriceIsExecuted().HasValue) ? quoteMessage.GetEventTime() : 0);
					VendorExtensionManager.GetInstance().NotifyHandle.OnQuoteResponse(group.bdz(), group.beb(), delay, priceExpired, flag, SubscribeType);
					// With an executed price, ahv.egz builds a follow-up message from the codec,
					// the group and that price, and it is processed at once through ProcessMessage
					// rather than queued; a null result is skipped.
					if (quoteMessage.GetPriceIsExecuted().HasValue)
					{
						Quote2Message quote2Message = Owner.ahv.egz(Owner.aif, group, quoteMessage.GetPriceIsExecuted().Value);
						if (quote2Message != null)
						{
							Owner.ProcessMessage(quote2Message);
						}
					}
					else if ((group.bdy & 2) == 2 && (quoteMessage.GetSubscribeType() & 2) == 2)
					{
						// Reached only when there is no executed price and bit 2 is set both in
						// the group's subscribe type and in the reply's subscribe type.
						Owner.ahv.eha(group);
					}
				}
				return "";
			}
		}

		internal GenericSingletons Router => ahi;

		internal bt Channel => ahf;

		public int SessionId => ahh.fee;

		/// <summary>
		/// The setter also copies the value to ahq.frx when ahq is present, so both stay in step.
		/// </summary>
		public bool IsLive
		{
			get
			{
				return ahm;
			}
			internal set
			{
				ahm = value;
				if (ahq != null)
				{
					ahq.frx = value;
				}
			}
		}

		internal bl SessionCore => ahh;

		internal t.oj ServerInfo => ahh.fec;

		internal e.nj AccountInfo => ahh.fed;

		public bool IsBlockTransfer
		{
			get
			{
				return aho;
			}
			private set
			{
				aho = value;
			}
		}

		public bool IsSuspended
		{
			get
			{
				return ahp;
			}
			set
			{
				ahp = value;
			}
		}

		public List<HistoryBar> GetHistory(HistoryParameters historyParams)
		{
			return ahg.aaz(historyParams);
		}

		/// <summary>
		/// Registers the feature rules this connection supports; each is set to "1" except
		/// FUNCTION_SLTP, which is "0".
		/// </summary>
		public void InitRules(Rules ruleSet)
		{
			ruleSet.AddGlobalRule("FUNCTION_TRADING", "1");
			ruleSet.AddGlobalRule("FUNCTION_SLTP", "0");
			ruleSet.AddGlobalRule("FUNCTION_BINDEDORDERS", "1");
			ruleSet.AddGlobalRule("FUNCTION_NEWS_SEARCH", "1");
			ruleSet.AddGlobalRule("FUNCTION_MODIFY_ORDERTYPE", "1");
			ruleSet.AddGlobalRule("FUNCTION_MODIFY_AMOUNT", "1");
			ruleSet.AddGlobalRule("FUNCTION_MODIFY_PRICE", "1");
			ruleSet.AddGlobalRule("FUNCTION_MODIFY_TIF", "1");
			ruleSet.AddGlobalRule("FUNCTION_ALLOW_RENCO_NON_TICK_HISTORY", "1");
		}

		/// <summary>
		/// Routes each request type to its handler, passing this connection so the handler can send
		/// and reply through it. Types that reach the default label, and the types grouped near the
		/// end, do nothing.
		/// </summary>
		public void SendMessageToVendor(VendorRequestMessage message)
		{
			switch (message.GetMessageType())
			{
			default:
				break;
			case VendorMessageType.Lookup:
			{
				s.ge.bqn(this, (LookupMessage)message);
				break;
			}
			case VendorMessageType.AccountList:
			{
				s.gd.bqi(this, (AccountListMessage)message);
				break;
			}
			case VendorMessageType.AccountDetails:
			{
				s.gd.bqk(this, (AccountDetailsMessage)message);
				break;
			}
			case VendorMessageType.Positions:
			{
				s.gm.btd(this, (PositionsMessage)message);
				break;
			}
			case VendorMessageType.Orders:
			{
				s.gg.bqy(this, (OrdersMessage)message);
				break;
			}
			case VendorMessageType.Trades:
			{
				s.he.cbn(this, (TradesMessage)message);
				break;
			}
			case VendorMessageType.TradesRefresh:
			{
				s.hh.ccd(this);
				break;
			}
			case VendorMessageType.News:
			{
				s.hd.cbf(this, (NewsMessage)message);
				break;
			}
			case VendorMessageType.NewsDetails:
			{
				s.hg.ccc(this, (NewsDetailsMessage)message);
				break;
			}
			case VendorMessageType.NewsSearch:
			{
				s.hi.ccm(this, (NewsSearchMessage)message);
				break;
			}
			case VendorMessageType.Calendar:
			{
				s.hf.cbp(this, (CalendarMessage)message);
				break;
			}
			case VendorMessageType.ChartSettings:
			{
				s.gx.cad(this, (ChartSettingsMessage)message);
				break;
			}
			case VendorMessageType.OrderAction:
			{
				ahk.aez((OrderActionMessage)message);
				break;
			}
			case VendorMessageType.Level2:
			{
				s.gu.bva(this, ((Level2Message)message).GetRequest());
				break;
			}
			case VendorMessageType.History:
			case VendorMessageType.HistoryCancel:
			{
				ahg.abg(message);
				break;
			}
			case VendorMessageType.Session:
			{
				s.fi.biq(this, (SessionMessage)message);
				break;
			}
			case VendorMessageType.Settings:
			{
				s.ha.cah(this, (SettingsMessage)message);
				break;
			}
			case VendorMessageType.Heartbeat:
			{
				ahl.ahb((HeartbeatMessage)message);
				break;
			}
			case VendorMessageType.Instrument:
			{
				s.gj.brh(this, (InstrumentRequestMessage)message);
				break;
			}
			case VendorMessageType.InstrumentList:
			{
				s.gj.bri(this, (InstrumentListMessage)message);
				break;
			}
			case VendorMessageType.InstrumentGroup:
			{
				s.gj.brj(this, (InstrumentGroupMessage)message);
				break;
			}
			case VendorMessageType.SymbolSearch:
			{
				s.gi.brb(this, (SymbolSearchMessage)message);
				break;
			}
			case VendorMessageType.Exchange:
			{
				s.gf.bqq(this, (ExchangeMessage)message);
				break;
			}
			case VendorMessageType.Alert:
			{
				s.ev.bfi(this, (AlertMessage)message);
				break;
			}
			case VendorMessageType.AlertsRefresh:
			{
				s.fg.bhy(this);
				break;
			}
			case VendorMessageType.Chat:
			{
				s.fc.bhe(this, (ChatRequestMessage)message);
				break;
			}
			case VendorMessageType.CryptoKey:
			{
				s.ig.cgn(this, (CryptoKeyMessage)message);
				break;
			}
			case VendorMessageType.PasswordChange:
			{
				s.ib.cfk(this, (PasswordChangeMessage)message);
				break;
			}
			case VendorMessageType.Logout:
			{
				s.ie.cgk(this);
				break;
			}
			case VendorMessageType.Pin:
			{
				s.ic.cgj(this, (PinMessage)message);
				break;
			}
			case VendorMessageType.ReportTemplate:
			{
				m.aj.sb(this, (ReportTemplateMessage)message);
				break;
			}
			case VendorMessageType.Risk:
			{
				s.ga.bpi(this, (RiskMessage)message);
				break;
			}
			case VendorMessageType.MarginInfo:
			{
				s.fz.boz(this, (MarginInfoMessage)message);
				break;
			}
			case VendorMessageType.TradingUnlock:
			{
				s.ik.cgx(this, (TradingUnlockMessage)message);
				break;
			}
			case VendorMessageType.StatusRefresh:
			{
				s.gy.cag(this);
				break;
			}
			case VendorMessageType.Profile:
			{
				s.ih.cgr(this, (ProfileMessage)message);
				break;
			}
			case VendorMessageType.AccountSettings:
			{
				s.ew.bfn(this, (AccountSettingsMessage)message);
				break;
			}
			case VendorMessageType.ReloadHistory:
			{
				ahg.abd((ReloadHistoryMessage)message);
				break;
			}
			case VendorMessageType.ServerAggregations:
			{
				// Answered in place without contacting the server: the aggregations come from the
				// session object and are written straight into the request.
				ServerAggregationsMessage serverAggregations = (ServerAggregationsMessage)message;
				serverAggregations.SetAggregations(ahh.adg());
				break;
			}
			case VendorMessageType.Spread:
			{
				s.fa.bgw(this, (SpreadMessage)message);
				break;
			}
			case VendorMessageType.SpreadList:
			{
				s.fb.bgz(this, (SpreadListMessage)message);
				break;
			}
			case VendorMessageType.SpreadPlan:
			{
				s.ez.bgu(this, (SpreadPlanMessage)message);
				break;
			}
			case VendorMessageType.Subscription:
			{
				s.gq.btq(this, (SubscriptionMessage)message);
				break;
			}
			case VendorMessageType.Notification:
			{
				s.fq.blv(this, (NotificationMessage)message);
				break;
			}
			case VendorMessageType.NotificationList:
			{
				s.ft.bme(this, (NotificationListMessage)message);
				break;
			}
			case VendorMessageType.NotificationSettings:
			{
				s.fr.bly(this, (NotificationSettingsMessage)message);
				break;
			}
			case VendorMessageType.QuoteSnapshot:
			{
				// Builds an instrument request from the snapshot, sends it through the router,
				// then converts the router's response with bc.wu and stores it back as the
				// snapshot's response.
				QuoteSnapshotMessage rq = (QuoteSnapshotMessage)message;
				s.hw instrument = bc.wz(rq, IsLive);
				Router.agr<s.hx>(instrument, message);
				rq.SetResponse(bc.wu(message.GetResponse()));
				break;
			}
			case VendorMessageType.Document:
			{
				s.fw.bmv(this, (DocumentMessage)message);
				break;
			}
			case VendorMessageType.Statement:
			{
				s.fp.bls(this, (StatementMessage)message);
				break;
			}
			case VendorMessageType.Commission:
			{
				s.gk.brp(this, (CommissionMessage)message);
				break;
			}
			case VendorMessageType.ExtendedData:
			{
				s.fk.bkf(this, (ExtendedDataMessage)message);
				break;
			}
			case VendorMessageType.Extension:
			{
				n.ak.sd(this, (ExtensionMessage)message);
				break;
			}
			// These types are handled elsewhere, for example by SubscribeQuote or PlaceOrder, so
			// here they are deliberately no-ops.
			case VendorMessageType.QuoteSubscribe:
			case VendorMessageType.QuoteUnsubscribe:
			case VendorMessageType.OrderSubmit:
			case VendorMessageType.OrderCancel:
			case VendorMessageType.HistoryStatus:
			case VendorMessageType.ServiceInfo:
			case VendorMessageType.ServiceStatus:
			case VendorMessageType.MarginCalculation:
			case VendorMessageType.AggregationsList:
			case VendorMessageType.DocumentList:
			case VendorMessageType.StatementList:
				break;
			}
		}

		/// <summary>
		/// Keeps the connection id for later use by DispatchMessages after disposal; it becomes
		/// null when the parameters are not VendorConnectionParameters.
		/// </summary>
		public ConnectionResult Connect(ConnectionParameters parameters)
		{
			ahr = (parameters as VendorConnectionParameters)?.GetConnectionId();
			return ahh.ado(parameters);
		}

		public void RaiseOnConnect(ConnectionState state)
		{
			ahu?.Invoke(this, state);
		}

		public void Disconnect(DisconnectReason reason)
		{
			ahh?.ads(reason);
		}

		/// <summary>
		/// Setting ahs first makes DispatchMessages forward any message that arrives during
		/// teardown to ClientSend instead of the base queue. Only then are the channel disposed,
		/// the session event detached and the session disconnected.
		/// </summary>
		public override void Dispose()
		{
			ahs = true;
			ahf?.Dispose();
			if (ahh != null)
			{
				ahh.feg -= new Action(HandleSessionEvent);
			}
			Disconnect(DisconnectReason.Normal);
			base.Dispose();
		}

		internal void RaiseOnDisconnect(object state)
		{
			if (aht != null)
			{
				aht(this);
			}
		}

		/// <summary>
		/// The add and remove accessors retry a compare-exchange until no other thread has changed
		/// the delegate in between, so concurrent subscribe and unsubscribe calls do not lose
		/// handlers.
		/// </summary>
		public event DisconnectHandler OnDisconnect
		{
			add
			{
				DisconnectHandler eventHandler = aht;
				DisconnectHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					DisconnectHandler value2 = (DisconnectHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref aht, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				DisconnectHandler eventHandler = aht;
				DisconnectHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					DisconnectHandler value2 = (DisconnectHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref aht, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		public event ConnectHandler OnConnect
		{
			add
			{
				ConnectHandler eventHandler = ahu;
				ConnectHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ConnectHandler value2 = (ConnectHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref ahu, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				ConnectHandler eventHandler = ahu;
				ConnectHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					ConnectHandler value2 = (ConnectHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref ahu, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Subscribes every item without waiting for replies; the result is true only if no item
		/// threw, and an item skipped by FillSubscribeGroup still counts as success.
		/// </summary>
		public bool SubscribeQuote(SubscribedVendorMessage subscribeVendorMessage)
		{
			bool result = true;
			for (int i = 0; i < subscribeVendorMessage.GetCount(); i++)
			{
				SubscribeItem requestForSubscribe = subscribeVendorMessage.GetItem(i);
				result &= SubscribeInstrument(requestForSubscribe, sync: false);
			}
			return result;
		}

		/// <summary>
		/// Builds a subscribe event with exactly one group keyed 0, registers a reply context with
		/// the router, then sends. When FillSubscribeGroup rejects the item nothing is sent, and
		/// the method still returns true. Any exception is logged and gives false.
		/// </summary>
		private bool SubscribeInstrument(SubscribeItem si, bool sync)
		{
			SubscribeContext context = new SubscribeContext();
			context.Owner = this;
			try
			{
				s.ia eventGroup = new s.ia();
				eventGroup.cfh(s.hz.Subscribe);
				context.Groups = new Dictionary<int, s.ep>();
				bool flag = false;
				context.SubscribeType = si.GetSubscribeType();
				s.ep group = new s.ep();
				if (FillSubscribeGroup(group, si, s.hz.Subscribe))
				{
					// The group's subscribe type is set from the item so that HandleResponse can
					// test its bits 1 and 2 later.
					group.bdy = context.SubscribeType;
					int num = 0;
					group.beh(num);
					eventGroup.fob.edh(group, IsLive);
					context.Groups.Add(num, group);
					flag = true;
				}
				if (flag)
				{
					CallOnMsgSndRcv(MessageRetrieveType.OUTGOING);
					// The same request id goes into the event, cast to int, and into the tracked
					// request, which is how the reply is matched to this context.
					long num2 = eventGroup.byz();
					eventGroup.cfi((int)num2);
					context.Request = new aq();
					Func<Message, string> func = context.HandleResponse;
					context.Request.sz = num2;
					context.Request.tm = func;
					// Registration comes before SendToServer, so a reply that arrives at once can
					// still find its context.
					ahi.agp(context.Request);
					SendToServer(eventGroup);
					// Only a synchronous call waits on the request through agl; SubscribeQuote
					// always passes sync false.
					if (sync)
					{
						ahi.agl(context.Request, 2000, 25);
					}
				}
				return true;
			}
			catch (Exception exception)
			{
				Utils.Log(exception);
				return false;
			}
		}

		/// <summary>
		/// Runs after a block transfer finishes. When ahq returns a connection for this one, that
		/// connection is marked suspended and sent a resubscribe event in Subscribe mode.
		/// </summary>
		public void ResumeAfterTransfer()
		{
			VendorConnection connection = ahq?.egs(this);
			if (connection != null)
			{
				connection.IsSuspended = true;
				s.hy resubscribe = new s.hy();
				resubscribe.cfd(s.hz.Subscribe);
				connection.CallOnMsgSndRcv(MessageRetrieveType.OUTGOING);
				connection.SendToServer(resubscribe);
			}
		}

		public Dictionary<string, Dictionary<int, int>> GetAvancedTable()
		{
			return ahv.fry;
		}

		public bool UnSubscribeQuote(SubscribedVendorMessage subscribeVendorMessage)
		{
			bool result = true;
			for (int i = 0; i < subscribeVendorMessage.GetCount(); i++)
			{
				SubscribeItem requestForSubscribe = subscribeVendorMessage.GetItem(i);
				result &= UnsubscribeInstrument(requestForSubscribe);
			}
			return result;
		}

		/// <summary>
		/// Mirrors SubscribeInstrument but registers no reply context and does not set the group's
		/// subscribe type; a rejected item sends nothing and still returns true.
		/// </summary>
		private bool UnsubscribeInstrument(SubscribeItem si)
		{
			try
			{
				s.ia eventGroup = new s.ia();
				eventGroup.cfh(s.hz.Unsubscribe);
				bool flag = false;
				s.ep group = new s.ep();
				if (FillSubscribeGroup(group, si, s.hz.Unsubscribe))
				{
					eventGroup.fob.edh(group, IsLive);
					flag = true;
				}
				if (flag)
				{
					CallOnMsgSndRcv(MessageRetrieveType.OUTGOING);
					SendToServer(eventGroup);
				}
				return true;
			}
			catch (Exception exception)
			{
				Utils.Log(exception);
				return false;
			}
		}

		/// <summary>
		/// Returns false, leaving the group untouched, when the instrument's TradableId is "-1";
		/// otherwise fills the group's ids and route from the instrument for the requested depth.
		/// </summary>
		private bool FillSubscribeGroup(s.ep group, SubscribeItem si, s.hz subscribeType)
		{
			InstrumentDescription instrument = si.GetInstrument();
			DepthType depth = si.GetDepth();
			if (instrument.TradableId == "-1")
			{
				return false;
			}
			group.bea(instrument.GetTradableIdForSubscribe(depth));
			group.bef(si.GetSubscribeType());
			group.beg(false);
			group.bec(instrument.GetQuoteRouteIdForSubscribe(depth));
			group.bek(depth);
			group.bel(instrument.TradableId, depth, subscribeType);
			return true;
		}

		/// <summary>
		/// Starts the stopwatch before the entry is visible in the list, and inserts at index 0 so
		/// GetOrderLatency checks the newest requests first.
		/// </summary>
		internal void TrackRequest(aq wrapper)
		{
			wrapper.ta = new Stopwatch();
			wrapper.ta.Start();
			lock (ahw)
			{
				ahw.Insert(0, wrapper);
			}
		}

		/// <summary>
		/// Takes no lock itself; it is only called from GetOrderLatency while that method holds the
		/// ahw lock.
		/// </summary>
		private void UntrackRequest(aq wrapper)
		{
			wrapper.ta.Stop();
			ahw.Remove(wrapper);
		}

		/// <summary>
		/// Walks the tracked requests under the ahw lock and returns the elapsed stopwatch ticks of
		/// the first one matching the order message, or 0 when nothing matches or an exception is
		/// logged. Some statuses also remove the matched entry, so later messages for that request
		/// no longer match.
		/// </summary>
		internal long GetOrderLatency(OpenOrderMessage msg)
		{
			try
			{
				lock (ahw)
				{
					for (int i = 0; i < ahw.Count; i++)
					{
						aq tracked = ahw[i];
						long elapsedTicks = tracked.ta.ElapsedTicks;
						// Entries older than the tick limit are dropped; i is decremented so the
						// element that shifts into this index is not skipped.
						if (elapsedTicks > 500000000)
						{
							UntrackRequest(tracked);
							i--;
							continue;
						}
						// First match is by client order id, either the tracked single id or
						// membership in its id list. WAITING_CXL removes the entry and reports the
						// ticks only for order type 10031, otherwise 0.
						if (msg.ClientOrderId == tracked.sx || (tracked.sy != null && tracked.sy.Contains(msg.ClientOrderId)))
						{
							if (msg.OrderStatus.HasValue)
							{
								switch (msg.OrderStatus.Value)
								{
								case OrderStatus.WAITING_CXL:
									UntrackRequest(tracked);
									if (msg.OrderType == 10031)
									{
										return elapsedTicks;
									}
									return 0L;
								case OrderStatus.CXL_SENT:
								case OrderStatus.CXLREQ_SENT:
									UntrackRequest(tracked);
									return elapsedTicks;
								}
							}
							return elapsedTicks;
						}
						// Second match is by order number, or by the id the order is bound to,
						// compared with the tracked sv as text; for this match WAITING_CXL removes
						// the entry and always returns 0.
						if (!(msg.OrderNumber == tracked.sv.ToString()) && !(msg.BoundToOrderId == tracked.sv.ToString()))
						{
							continue;
						}
						if (msg.OrderStatus.HasValue)
						{
							switch (msg.OrderStatus.Value)
							{
							case OrderStatus.WAITING_CXL:
								UntrackRequest(tracked);
								return 0L;
							case OrderStatus.CXL_SENT:
							case OrderStatus.CXLREQ_SENT:
								UntrackRequest(tracked);
								return elapsedTicks;
							}
						}
						return elapsedTicks;
					}
				}
			}
			catch (Exception exception)
			{
				Utils.Log(exception);
			}
			return 0L;
		}

		internal void TrackAndSend(s.gw message, aq wrapper)
		{
			TrackRequest(wrapper);
			SendToServer(message);
		}

		public TradingOperationResult PlaceOrder(SendNewOrderMessage placeOrderMessage)
		{
			return ahk.aeu(placeOrderMessage);
		}

		public TradingOperationResult ReplaceOrder(SendOrderReplacementMessage replaceOrderMessage)
		{
			return ahk.aev(replaceOrderMessage);
		}

		public TradingOperationResult CancelOrder(SendOrderCancelMessage cancelOrderMessage)
		{
			return ahk.aew(cancelOrderMessage);
		}

		public TradingOperationResult RollbackPosition(SendCloseRollbackMessage rollbackPositionMessage)
		{
			return ahk.aex(rollbackPositionMessage);
		}

		public TradingOperationResult ClosePosition(SendClosePositionMessage closePositionMessage)
		{
			return ahk.aey(closePositionMessage);
		}

		void IMessageListener.newMessage(object sender, Message message)
		{
			Push(message);
		}

		public ReportResult GetReport(ReportRequestMessage paramsTable)
		{
			return ahj.age(paramsTable);
		}

		/// <summary>
		/// A null message is ignored; a repeated id overwrites the earlier command text.
		/// </summary>
		public void StoreVendorValue(VendorValueMessage message)
		{
			if (message != null)
			{
				aif.frq[message.Id] = message.ServerCmd;
			}
		}

		/// <summary>
		/// Returns null when no value was stored for the id.
		/// </summary>
		public string GetVendorValue(int id)
		{
			if (aif.frq.TryGetValue(id, out var value))
			{
				return value;
			}
			return null;
		}

		public void GetMargin(MarginRequest request)
		{
			s.fz.bpa(this, request);
		}

		/// <summary>
		/// Central dispatcher for decoded server messages, run for queued messages through
		/// OnProcess and directly for codes 64 and 57. Codes that the router consumes through
		/// ahi.ago are not shown to listeners unless a case also calls NotifyListeners. Cases that
		/// test Mode pass messages on only when the matching bit is set.
		/// </summary>
		private void ProcessMessage(Message message)
		{
			if (message == null)
			{
				return;
			}
			// Runs for every non-null message before the switch, whatever its code.
			ahl?.ahe();
			int code = message.Code;
			switch (code)
			{
			case 442:
				NotifyListeners(message);
				break;
			case 439:
			{
				ServerCommandMessage unlockResponse = new ServerCommandMessage();
				unlockResponse.ServerCmd = "TRADING_UNLOCK_RESPONSE";
				unlockResponse.Value = (message as s.ii).cgs().ToString();
				NotifyListeners(unlockResponse);
				break;
			}
			// Code 42 calls ady on the session before adz; code 75 below goes to adz only.
			case 42:
			{
				s.fx login = (s.fx)message;
				ahh.ady();
				ahh.adz(login);
				break;
			}
			case 75:
			{
				s.fu loginH = (s.fu)message;
				ahh.adz(loginH);
				break;
			}
			// A failed login is turned into a DisconnectMessage when a block transfer is in
			// progress or when the session did not handle it.
			case 56:
			{
				s.fy failed = (s.fy)message;
				bool handled = ahh.adz(failed);
				if (IsBlockTransfer || !handled)
				{
					string details = failed.bor();
					short? num = failed.bou();
					DisconnectMessage disconnect = new DisconnectMessage();
					disconnect.Reason = failed.bop();
					disconnect.Details = details;
					// Falls back to "UNKNOWN" as the server name and to a null error code when the
					// message carries none.
					disconnect.ServerName = ServerInfo != null ? ServerInfo.frg : "UNKNOWN";
					disconnect.ErrorCode = num.HasValue ? new DisconnectErrorCode?((DisconnectErrorCode)num.Value) : null;
					Utils.Log("panel.EventLog.eventType.disconnect", disconnect.Reason, EventLog.EventType.Error);
					// The disconnect is marked fatal only when bov returns 1.
					disconnect.IsFatal = failed.bov() == 1;
					NotifyListeners(disconnect);
				}
				break;
			}
			// Ignored unless connected; otherwise listeners get an informational message first and
			// then a disconnect with the same text as its reason.
			case 4002:
				if (Connected)
				{
					_ = (s.ij)message;
					string text = "Incoming message was not authenticated by the crypto system. Disconnect.";
					InformationalMessage info = new InformationalMessage();
					info.Name = "Informational Message";
					info.Data = new string[1][]
					{
						new string[2] { info.Name, text }
					};
					info.SetText(text);
					NotifyListeners(info);
					DisconnectMessage disconnect = new DisconnectMessage();
					disconnect.Reason = text;
					disconnect.Details = (disconnect.ServerName = ServerInfo.frg);
					NotifyListeners(disconnect);
				}
				break;
			// When the router does not consume the message, it is handed to s.fe.bhn; cases 52, 3,
			// 482 and 129 use the same test before notifying listeners.
			case 49:
				if (!ahi.ago(message))
				{
					s.fe.bhn(message as s.fe);
				}
				break;
			case 57:
				ahi.ago(message);
				break;
			case 68:
				ahi.ago(message);
				break;
			case 64:
				ahi.ago(message);
				break;
			case 440:
				ahi.ago(message);
				break;
			case 67:
				ahi.ago(message);
				break;
			case 80:
				ahi.ago(message);
				break;
			case 52:
				if (!ahi.ago(message))
				{
					List<VendorResponseMessage> list = s.gd.bqj(this, (s.gc)message);
					for (int j = 0; j < list.Count; j++)
					{
						NotifyListeners(list[j]);
					}
				}
				break;
			case 3:
				if (!ahi.ago(message))
				{
					NotifyListeners(message);
				}
				break;
			case 301:
				// A bitwise test, so this passes whenever the InformationalData bit is set, even
				// alongside other mode bits.
				if ((Mode & TradeLogicServerConnectionMode.InformationalData) > TradeLogicServerConnectionMode.None)
				{
					NotifyListeners(message);
				}
				break;
			case 17:
			case 18:
			case 26:
			case 27:
				ahi.ago(message);
				if ((Mode & TradeLogicServerConnectionMode.InformationalData) > TradeLogicServerConnectionMode.None)
				{
					NotifyListeners(message);
				}
				break;
			case 435:
				ahi.ago(message);
				NotifyListeners(message);
				break;
			case 471:
				ahi.ago(message);
				break;
			case 55:
			case 81:
				ahi.ago(message);
				break;
			case 314:
			{
				// For "finishblocktransfer" the order matters: the block-transfer flag and the
				// aggressor rule are set before listeners see the message, and the resubscribe in
				// ResumeAfterTransfer runs only after they have.
				bool flag = (message as ServerCommandMessage)?.ServerCmd == "finishblocktransfer";
				if (flag)
				{
					IsBlockTransfer = true;
					SendAggressorBalanceRule();
				}
				NotifyListeners(message);
				if (flag)
				{
					ResumeAfterTransfer();
				}
				break;
			}
			case 404:
				ahi.ago(message);
				break;
			case 78:
				ahi.ago(message);
				NotifyListeners(message);
				break;
			case 408:
				ahi.ago(message);
				break;
			case 84:
				ahi.ago(message);
				break;
			case 85:
				NotifyListeners(message);
				break;
			case 86:
				NotifyListeners(message);
				break;
			case 87:
			case 415:
				NotifyListeners(message);
				break;
			case 105:
				NotifyListeners(message);
				break;
			case 1:
			case 102:
			case 103:
			case 113:
			case 114:
				if ((Mode & TradeLogicServerConnectionMode.FullTrade) > TradeLogicServerConnectionMode.None)
				{
					NotifyListeners(message);
				}
				break;
			case 410:
			case 411:
				ahi.ago(message);
				break;
			case 414:
				// The value is stored before listeners are notified, so a listener can read it
				// back through GetVendorValue.
				StoreVendorValue(message as VendorValueMessage);
				NotifyListeners(message);
				break;
			case 416:
				NotifyListeners(message);
				break;
			case 417:
			case 477:
				NotifyListeners(message);
				break;
			case 419:
			case 421:
			case 425:
				ahi.ago(message);
				break;
			case 423:
				NotifyListeners(message);
				break;
			// The router gets the first chance; only when it does not consume the message does
			// ProcessInstrumentMessage forward it, and then only in InformationalData mode.
			case 2:
			{
				InstrumentMessage instrumentMessage = (InstrumentMessage)message;
				if (!ahi.ago(instrumentMessage))
				{
					ProcessInstrumentMessage(instrumentMessage);
				}
				break;
			}
			case 124:
			case 441:
				if ((Mode & TradeLogicServerConnectionMode.InformationalData) > TradeLogicServerConnectionMode.None)
				{
					NotifyListeners(message);
				}
				break;
			case 427:
				ahi.ago(message);
				break;
			case 91:
			case 119:
			case 430:
			case 431:
				NotifyListeners(message);
				break;
			case 96:
			case 97:
				ahi.ago(message);
				NotifyListeners(message);
				break;
			case 437:
			case 448:
				ahi.ago(message);
				break;
			case 453:
				ahi.ago(message);
				break;
			case 39:
				((DisconnectMessage)message).ServerName = ServerInfo != null ? ServerInfo.frg : "";
				NotifyListeners(message);
				break;
			case 8:
			case 9:
			case 10:
			case 13:
			case 14:
			case 15:
			case 31:
			case 41:
			case 50:
			case 88:
			case 92:
			case 99:
			case 100:
			case 106:
			case 110:
			case 240:
			case 313:
			case 405:
			case 409:
			case 446:
				if ((Mode & TradeLogicServerConnectionMode.InformationalData) > TradeLogicServerConnectionMode.None)
				{
					NotifyListeners(message);
				}
				break;
			case 45:
			case 95:
			case 101:
				NotifyListeners(message);
				break;
			case 463:
			case 464:
			case 468:
			case 481:
				NotifyListeners(message);
				break;
			case 467:
			case 469:
			case 475:
				ahi.ago(message);
				NotifyListeners(message);
				break;
			case 121:
			case 443:
			case 449:
			case 454:
			case 455:
			case 456:
			case 501:
			case 505:
			case 506:
			case 510:
				NotifyListeners(message);
				break;
			case 123:
				NotifyListeners(message);
				break;
			case 473:
				ahi.ago(message);
				break;
			case 482:
				if (!ahi.ago(message))
				{
					NotifyListeners(message);
				}
				break;
			case 483:
				ahi.ago(message);
				NotifyListeners(message);
				break;
			case 490:
				ahi.ago(message);
				break;
			case 125:
				NotifyListeners(message);
				break;
			case 127:
				ahi.ago(message);
				break;
			case 129:
				if (!ahi.ago(message))
				{
					ChatMessage chatMessage = (ChatMessage)message;
					// Chat messages that the user sent are dropped here, so listeners only see
					// chat messages from others.
					if (!chatMessage.IsMyMessage)
					{
						NotifyListeners(message);
					}
				}
				break;
			case 402:
				ahi.ago(message);
				break;
			case 492:
			case 493:
				NotifyListeners(message);
				break;
			case 494:
				NotifyListeners(message);
				break;
			case 496:
			case 498:
				ahi.ago(message);
				break;
			case 509:
				NotifyListeners(message);
				break;
			case 511:
				NotifyListeners(message);
				break;
			case 508:
				ahi.ago(message);
				break;
			case 513:
				NotifyListeners(message);
				break;
			case 515:
				NotifyListeners(message);
				break;
			// Codes 47 and 73 are deliberately dropped; any code not listed is only written to the
			// console.
			case 47:
			case 73:
				break;
			default:
				Console.WriteLine("ZALTALIXMsgProcessor::Process: Unsupported message {0}", message.Code);
				break;
			}
		}

		private void ProcessInstrumentMessage(InstrumentMessage im)
		{
			if ((Mode & TradeLogicServerConnectionMode.InformationalData) > TradeLogicServerConnectionMode.None)
			{
				NotifyListeners(im);
			}
		}

		/// <summary>
		/// Fills the forward base instrument name only when the id has a value, is not -1 and the
		/// name is still empty. A name cached in aif.frp is used at once; otherwise the underlier
		/// is loaded.
		/// </summary>
		private async Task ResolveForwardBaseInstrumentAsync(InstrumentMessage im)
		{
			int underlierId;
			Hashtable availableInstruments;
			if (im.ForwardBaseInstrumentID.HasValue && im.ForwardBaseInstrumentID != -1 && string.IsNullOrEmpty(im.ForwardBaseInstrument))
			{
				underlierId = im.ForwardBaseInstrumentID.Value;
				availableInstruments = aif.frp;
				if (availableInstruments.ContainsKey(underlierId))
				{
					im.ForwardBaseInstrument = (string)availableInstruments[underlierId];
				}
				else
				{
					await LoadUnderlierAsync(underlierId, im);
				}
			}
		}

		/// <summary>
		/// Runs the lookup on a task. It reads the request's response immediately after brh
		/// returns; when the response is an InstrumentMessage, its name is copied and the message
		/// is forwarded, and otherwise the missing id is logged.
		/// </summary>
		private Task LoadUnderlierAsync(int undId, InstrumentMessage im)
		{
			return Task.Factory.StartNew(delegate
			{
				InstrumentRequestMessage request = new InstrumentRequestMessage();
				request.SetInstrumentId(undId.ToString());
				s.gj.brh(this, request);
				InstrumentMessage instrumentMessage = request.GetResponse() as InstrumentMessage;
				if (instrumentMessage != null)
				{
					im.ForwardBaseInstrument = instrumentMessage.Name;
					ProcessInstrumentMessage(instrumentMessage);
				}
				else
				{
					Utils.Log("InstrumentMessage", "Not found underlier id: " + undId.ToString());
				}
			});
		}

		/// <summary>
		/// Decodes a buffer into zero or more messages and dispatches them. When decoding yields
		/// null, the first four bytes are printed, or a short notice for buffers under four bytes.
		/// The return value is always 1.
		/// </summary>
		public int ProcessBinary(byte[] binMsg)
		{
			Message[] array = aif.Decode(binMsg);
			if (array != null)
			{
				DispatchMessages(array);
			}
			else if (binMsg.Length >= 4)
			{
				Console.WriteLine("UNKNOWN MESSAGE " + binMsg[0] + " " + binMsg[1] + " " + binMsg[2] + " " + binMsg[3]);
			}
			else
			{
				Console.WriteLine("UNKNOWN MESSAGE (too small)");
			}
			return 1;
		}

		private void DispatchMessages(Message[] garrivikMsg)
		{
			for (int i = 0; i < garrivikMsg.Length; i++)
			{
				Message message = garrivikMsg[i];
				if (message == null)
				{
					continue;
				}
				// Codes 64 and 57 bypass the queue and are processed at once on the calling
				// thread. After disposal every other message is forwarded to ClientSend with the
				// stored connection id; before it, messages are queued.
				if (message.Code == 64 || message.Code == 57)
				{
					ProcessMessage(message);
				}
				else if (ahs)
				{
					VendorExtensionManager.GetInstance().NotifyHandle.ClientSend(ahr, message);
				}
				else
				{
					base.Push(message);
				}
			}
		}

		/// <summary>
		/// Null messages are rejected with 0 before reaching the base queue.
		/// </summary>
		public override int Push(Message msg)
		{
			if (msg == null)
			{
				return 0;
			}
			return base.Push(msg);
		}

		protected override void OnProcess(Message message)
		{
			ProcessMessage(message);
		}

		private void SendAggressorBalanceRule()
		{
			ServerCommandMessage message = CreateRuleMessage("VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT", "1");
			NotifyListeners(message);
		}

		/// <summary>
		/// Produces a rule command whose value joins name and value with '=', for example name "X"
		/// and value "1" give "X=1".
		/// </summary>
		private ServerCommandMessage CreateRuleMessage(string name, string value)
		{
			return new ServerCommandMessage
			{
				CommandType = ServerCommandType.Rule,
				ServerCmd = "RULE",
				Value = $"{name}={value}"
			};
		}

		/// <summary>
		/// Extends the base list with two order types, looked up by their numeric ids.
		/// </summary>
		protected override List<JVNetOrderType> GetAllowedOrderTypes()
		{
			List<JVNetOrderType> allowedOrderTypes = base.GetAllowedOrderTypes();
			allowedOrderTypes.Add(JVNetOrderType.GetOrderType(10076));
			allowedOrderTypes.Add(JVNetOrderType.GetOrderType(10070));
			return allowedOrderTypes;
		}

		/// <summary>
		/// Every call first reports an incoming message through CallOnMsgSndRcv, then delivers to
		/// the single Listener and to MessageReceived subscribers, in that order.
		/// </summary>
		public override void NotifyListeners(Message msg)
		{
			CallOnMsgSndRcv(MessageRetrieveType.INCOMING);
			// Mode must equal InformationalData exactly here, unlike the bit tests in
			// ProcessMessage. On finishblocktransfer, preferences are reset and defaults and the
			// server time zone id are sent before the message itself.
			if (Mode == TradeLogicServerConnectionMode.InformationalData && msg is ServerCommandMessage { ServerCmd: "finishblocktransfer" })
			{
				ResetPreferenceItems();
				RaiseVendorMessage(UserPreferenceProperty.GetFullDefaults());
				if (ServerInfo != null)
				{
					ServerCommandMessage message2 = new ServerCommandMessage
					{
						ServerCmd = "serverTimeZoneId",
						Value = ServerInfo.fro
					};
					Listener?.newMessage(this, message2);
					RaiseMessageReceived(message2);
				}
			}
			Listener?.newMessage(this, msg);
			RaiseMessageReceived(msg);
		}

		internal event f.pt MessageReceived
		{
			add
			{
				f.pt handler = ahx;
				f.pt previous;
				do
				{
					previous = handler;
					f.pt value2 = (f.pt)Delegate.Combine(previous, value);
					handler = Interlocked.CompareExchange(ref ahx, value2, previous);
				}
				while (handler != previous);
			}
			remove
			{
				f.pt handler = ahx;
				f.pt previous;
				do
				{
					previous = handler;
					f.pt value2 = (f.pt)Delegate.Remove(previous, value);
					handler = Interlocked.CompareExchange(ref ahx, value2, previous);
				}
				while (handler != previous);
			}
		}

		private void RaiseMessageReceived(Message msg)
		{
			ahx?.Invoke(this, msg);
		}

		/// <summary>
		/// Under the ahy lock, each preference item gets the value 100.0 and the rules held in ahz,
		/// aia and aib, then the whole set is raised as one hashtable.
		/// </summary>
		private void ResetPreferenceItems()
		{
			lock (ahy)
			{
				PreferenceItem[] array = ahy.GetItems();
				foreach (PreferenceItem obj in array)
				{
					obj.setValue(100.0);
					obj.setRules(ahz, aia, aib);
				}
				Hashtable hashtable = ahy.ToHashtable();
				RaiseVendorMessage(hashtable);
			}
		}

		protected override void CallOnMsgSndRcv(MessageRetrieveType msgType)
		{
			aic?.Invoke(this, msgType);
		}

		/// <summary>
		/// Unlike the other events, these accessors combine delegates directly, without the
		/// compare-exchange loop.
		/// </summary>
		public event MessageSndRcvHandler OnMessageSndRcv
		{
			add
			{
				aic = (MessageSndRcvHandler)Delegate.Combine(aic, value);
			}
			remove
			{
				if (aic != null)
				{
					aic = (MessageSndRcvHandler)Delegate.Remove(aic, value);
				}
			}
		}

		public TradeLogicServerConnectionMode Mode
		{
			get
			{
				return aid;
			}
			set
			{
				aid = value;
			}
		}

		public virtual string VendorName => "ZALTALIX";

		public void AddListener(IMessageListener listener)
		{
		}

		public void RemoveListener(IMessageListener listener)
		{
		}

		protected void RaiseVendorMessage(Hashtable message)
		{
			if (aie != null)
			{
				aie(this, message);
			}
		}

		public event VendorMessageHandler VendorMessage
		{
			add
			{
				VendorMessageHandler eventHandler = aie;
				VendorMessageHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					VendorMessageHandler value2 = (VendorMessageHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref aie, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				VendorMessageHandler eventHandler = aie;
				VendorMessageHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					VendorMessageHandler value2 = (VendorMessageHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref aie, value2, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		internal t.ok AggregateCodec => aif;

		public bool Connected => ahh.fef;

		public void CloseSession(DisconnectReason reason)
		{
			ahh.adv(reason);
		}

		/// <summary>
		/// Uses ahq when it is present; otherwise the request goes to ahg.abd, the same call used
		/// for ReloadHistory requests.
		/// </summary>
		protected override void GetReloadHistoryRequestID(ReloadHistoryMessage request)
		{
			if (ahq != null)
			{
				ahq.egt(request);
			}
			else
			{
				ahg.abd(request);
			}
		}

		/// <summary>
		/// Gives 0 when no server info is available.
		/// </summary>
		public int ServerNumber => ServerInfo?.frn ?? 0;

		internal void SendToServer(s.gw msg)
		{
			ahh.aef(msg);
		}

		internal void LogTransmission(e.nv fs, short code, bool output, int msgLength)
		{
			ahh.adu(fs, code, output, msgLength);
		}

		/// <summary>
		/// Raised by the session's feg event, which Dispose detaches, and passed on to ahn
		/// subscribers with this connection as the argument.
		/// </summary>
		private void HandleSessionEvent()
		{
			ahn?.Invoke(this);
		}

		public ReloadHistoryIdCache GetReloadHistoryIdCache()
		{
			return ahq?.GetReloadHistoryIdCache();
		}

		internal void UpdateServerAggregations(ServerAggregations serverAggregations)
		{
			ahg.abj(serverAggregations);
		}
	}
}
