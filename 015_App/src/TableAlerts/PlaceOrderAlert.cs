/*
 * Table alert action, code 6, that submits an order from its OrderParameters through one
 * OrderBuilder created in the constructor and reused on every Run. AntiRun does nothing, so a
 * placed order is not withdrawn when the alert clears. The parameters are saved as XML attributes
 * and edited as a single property item. Loading them from XML or cloning registers the action as a
 * quote listener on the order's instrument, and the registration is repeated when the session's
 * account callback fires. Dispose removes the quote subscription, the builder handlers and the
 * session callback that the constructor and loading set up.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using Alert = OrderTypes.Alert;
using PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
namespace TableAlerts;

// Inside the namespace: the bare names are also 018's namespaces InstrumentCache and OrderParameters. The
// instrument cache is the session's (UserSession.GetInstrumentCache(), the hashed __nd46f... the file casts).
using InstrumentCache = App.DataSource.InstrumentCache;
using OrderParameters = Instruments2.OrderParameters;

public partial class PlaceOrderAlert : AlertAction2, IQuoteListener
{
	/// <summary>
	/// The group confirm and order dialog handlers are attached here, and Dispose detaches the same
	/// two.
	/// </summary>
	public PlaceOrderAlert(Alert alert)
		: base(alert)
	{
		cya = Charting.Localization2.Translate("screen.tableAlerts.action.placeOrder");
		OrderPlacer = new OrderBuilder(global::Charting.UserSession.Current);
		OrderPlacer.GroupConfirmHandler += OrderSupport.OrderDialogs.ConfirmGroupOrder;
		OrderPlacer.GroupOrderHandler += OrderSupport.OrderDialogs.ShowOrderDialog;
		OrderPlacer.SilentGroupOrder = false;
		// The session's one EventHandler-shaped account callback (the account list changed).
		global::Charting.UserSession.Current.AddAccountTypeChangedHandler(OnAccountDataChanged);
	}

	public override void Run(object obj)
	{
		// The message is shown before the null check, so OrderParametersText.czl receives OrderParams even when it
		// is null.
		ShowAlertMessage("Place order " + OrderParametersText.czl(OrderParams));
		// Without parameters nothing is built, and a second message reports the cancel.
		if (OrderParams == null)
		{
			ShowAlertMessage("Theren't order params. Order placing canceled!");
			return;
		}
		// Any exception while filling or submitting is caught and reported as a message. This
		// includes .Value on an unset side, order type, time in force, price or quantity, which
		// throws InvalidOperationException.
		try
		{
			AppContext session = AppContext.Instance;
			OrderPlacer.Side = OrderParams.GetSide().Value;
			OrderPlacer.Instrument = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(OrderParams.GetInstrument());
			OrderPlacer.OrderType = OrderParams.GetOrderType().Value;
			OrderPlacer.TimeInForce = OrderParams.GetTif().Value;
			OrderPlacer.Price = OrderParams.GetPrice().Value;
			// The stop price is zeroed when absent, because the same builder would otherwise keep
			// a stop set by an earlier Run.
			if (OrderParams.GetStopPrice().HasValue)
			{
				OrderPlacer.StopPrice = OrderParams.GetStopPrice().Value;
			}
			else
			{
				OrderPlacer.StopPrice = 0.0;
			}
			// With no account the name becomes null instead of throwing.
			OrderPlacer.AccountName = OrderParams.GetAccount()?.AccountLogin;
			OrderPlacer.ExternalId = OrderParams.GetBoundOrder();
			OrderPlacer.Quantity = OrderParams.GetQuantity().Value;
			if (OrderParams.GetProductType().HasValue)
			{
				OrderPlacer.ProductType = OrderParams.GetProductType().Value;
			}
			// The order is tagged as placed from a table alert and submitted only when
			// PrepareRequest accepts the request.
			if (OrderPlacer.PrepareRequest(session.GetSettings(), true))
			{
				OrderPlacer.SetPlacedFrom(PlacedFrom.TABLE_ALERT);
				OrderPlacer.Submit(null, false, null);
			}
		}
		catch (Exception)
		{
			ShowAlertMessage("Error occured during placing order. Order is not placed!");
		}
	}

	public override int GetActionCode()
	{
		return 6;
	}

	public override void AntiRun(object obj)
	{
	}

	public override object Clone(Alert newAlert)
	{
		PlaceOrderAlert clone = new PlaceOrderAlert(newAlert);
		clone.Enabled = Enabled;
		if (OrderParams != null)
		{
			// The parameters are cloned, so the two alerts never share one OrderParameters object.
			OrderParameters parameters = OrderParams.Clone() as OrderParameters;
			clone.Unsubscribe();
			clone.OrderParams = parameters;
			clone.SetSubscriptionAsync();
		}
		return clone;
	}

	[Browsable(false)]
	public override XmlElement XmlSettings
	{
		get
		{
			XmlElement xmlSettings = base.XmlSettings;
			xmlSettings.SetAttribute("ActionCode", GetActionCode().ToString());
			// With no parameters, only the base settings and the action code are written.
			if (OrderParams != null)
			{
				xmlSettings.SetAttribute("Account", OrderParams.GetAccount()?.ToString() ?? string.Empty);
				xmlSettings.SetAttribute("Symbol", OrderParams.GetInstrument().Serialize());
				xmlSettings.SetAttribute("Operation", OrderParams.GetSide().Value.ToString());
				xmlSettings.SetAttribute("Duration", OrderParams.GetTif().ToString());
				xmlSettings.SetAttribute("OrderType", OrderParams.GetOrderType().Value.ToString());
				xmlSettings.SetAttribute("Amount", OrderParams.GetQuantity().ToString());
				xmlSettings.SetAttribute("Price", OrderParams.GetPrice().ToString());
				xmlSettings.SetAttribute("BoundOrder", OrderParams.GetBoundOrder());
				// StopPrice, ConfirmMessage and productType are written only when set. The setter
				// reads them only when present.
				if (OrderParams.GetStopPrice().HasValue)
				{
					xmlSettings.SetAttribute("StopPrice", OrderParams.GetStopPrice().Value.ToString());
				}
				if (!string.IsNullOrEmpty(OrderParams.GetConfirmMessage()))
				{
					xmlSettings.SetAttribute("ConfirmMessage", OrderParams.GetConfirmMessage());
				}
				if (OrderParams.GetProductType().HasValue)
				{
					xmlSettings.SetAttribute("productType", OrderParams.GetProductType().Value.ToString());
				}
			}
			return xmlSettings;
		}
		set
		{
			// The old instrument's listener is dropped before the parameters are replaced, so the
			// alert does not stay subscribed to a symbol it no longer trades.
			Unsubscribe();
			base.XmlSettings = value;
			// A missing Symbol means no order was saved. In that case no parameters are read and
			// no subscription is made.
			if (!value.HasAttribute("Symbol"))
			{
				return;
			}
			OrderParams = new OrderParameters();
			// Account, Operation, Duration, OrderType, Amount, Price and BoundOrder are read
			// unconditionally. The numeric ones go through Parse, which throws on text it cannot
			// read.
			OrderParams.SetAccount(global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(value.Attributes["Account"].Value));
			OrderParams.SetInstrument(CachedInstrument.DeserializeInstrument(value.Attributes["Symbol"].Value));
			OrderParams.SetSide(int.Parse(value.Attributes["Operation"].Value));
			OrderParams.SetTimeInForce(int.Parse(value.Attributes["Duration"].Value));
			OrderParams.SetOrderType(int.Parse(value.Attributes["OrderType"].Value));
			OrderParams.SetQuantity(double.Parse(value.Attributes["Amount"].Value));
			OrderParams.SetPrice(double.Parse(value.Attributes["Price"].Value));
			OrderParams.SetBoundOrder(value.Attributes["BoundOrder"].Value);
			if (value.HasAttribute("StopPrice"))
			{
				OrderParams.SetStopPrice(double.Parse(value.Attributes["StopPrice"].Value));
			}
			if (value.HasAttribute("ConfirmMessage"))
			{
				OrderParams.SetConfirmMessage(value.Attributes["ConfirmMessage"].Value);
			}
			if (value.HasAttribute("productType"))
			{
				OrderParams.SetProductType((ProductType)Enum.Parse(typeof(ProductType), value.Attributes["productType"].Value));
			}
			SetSubscriptionAsync();
		}
	}

	public override ArrayList Properties
	{
		get
		{
			ArrayList properties = base.Properties;
			// The whole OrderParameters object is one editable item, and callBack takes it back.
			PropertyItem obj = new PropertyItem("orderProps", OrderParams, 172, "property.appearance");
			obj.Caption = Charting.Localization2.Translate("screen.tableAlerts.action.properties");
			properties.Add(obj);
			return properties;
		}
	}

	public override void callBack(ArrayList v)
	{
		base.callBack(v);
		PropertyItem obj = PropertyItem.Find(v, "orderProps");
		if (obj != null)
		{
			// A value that is not OrderParameters yields null, which makes Run cancel.
			OrderParams = obj.Value as OrderParameters;
		}
	}

	/// <summary>
	/// Quotes from the subscription are received but ignored.
	/// </summary>
	public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
	{
	}

	private void OnAccountDataChanged(object sender, EventArgs e)
	{
		SetSubscriptionAsync();
	}

	/// <summary>
	/// The instrument is resolved asynchronously, and nothing is done unless it is found and its
	/// DataCache is set. Subscribing and unsubscribing use the same newQuote flag and 0L argument.
	/// The callers here do not await this method, so the change may finish after they return.
	/// </summary>
	public async Task SetSubscriptionAsync(bool subscribe = true)
	{
		if (OrderParams != null)
		{
			InstrumentCache descriptionController = global::Charting.UserSession.Current.GetInstrumentCache();
			Trading.Orders.IInstrument instrument = await descriptionController.GetInstrumentAsync(OrderParams.GetInstrument());
			if (instrument != null && ((CachedInstrument)instrument).DataCache != null)
			{
				if (subscribe)
				{
					instrument.SubscribeListener(this, TradeHistory.SubscriptionFlags.newQuote, 0L, true);
				}
				else
				{
					instrument.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.newQuote, 0L);
				}
			}
		}
	}

	public void Unsubscribe()
	{
		// This is not awaited, so the unsubscription runs on after this method returns.
		SetSubscriptionAsync(subscribe: false);
	}

	/// <summary>
	/// This undoes the quote subscription, then the builder handlers, then the session callback
	/// registered in the constructor.
	/// </summary>
	public override void Dispose()
	{
		Unsubscribe();
		if (OrderPlacer != null)
		{
			OrderPlacer.GroupConfirmHandler -= OrderSupport.OrderDialogs.ConfirmGroupOrder;
			OrderPlacer.GroupOrderHandler -= OrderSupport.OrderDialogs.ShowOrderDialog;
		}
		global::Charting.UserSession.Current.RemoveAccountTypeChangedHandler(OnAccountDataChanged);
	}
}
