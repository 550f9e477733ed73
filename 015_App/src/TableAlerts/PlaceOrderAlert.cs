using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;
using Alert = OrderTypes.Alert;
using AppContext = Core2.AppContext;
using InstrumentCache = Resources.InstrumentCache;
using OrderParameters = Instruments2.OrderParameters;
using PlacedFrom = com.TalnoNor.Trading.util.PlacedFrom;
using ProductType = com.TalnoNor.Trading.cache.ProductType;
namespace TableAlerts;

public partial class PlaceOrderAlert : AlertAction2, IQuoteListener
{
	public PlaceOrderAlert(Alert alert)
		: base(alert)
	{
		cya = Localizer.GetString("screen.tableAlerts.action.placeOrder");
		// Each action owns an OrderBuilder and registers for account-data changes; Dispose removes
		// both registrations.
		OrderPlacer = new OrderBuilder(AppContext.AppSession().AccountData);
		OrderPlacer.nwgB(OrderEntry.auz.abpk);
		OrderPlacer.nAgB(OrderEntry.auz.abpj);
		OrderPlacer.jggB(false);
		AppContext.AppSession().AccountData.__n213d024a6a191cef7e70e27b(OnAccountDataChanged);
	}

	public override void Run(object obj)
	{
		// The message is shown before the null check, so gd.czl receives OrderParams even when it
		// is null.
		ShowAlertMessage("Place order " + gd.czl(OrderParams));
		if (OrderParams == null)
		{
			ShowAlertMessage("Theren't order params. Order placing canceled!");
			return;
		}
		try
		{
			AppContext session = AppContext.AppSession();
			// Several fields are read with .Value, so missing values throw and are reported by the
			// catch below instead of placing a partial order.
			OrderPlacer.__nc48a0959d796bc8f62933157(OrderParams.__n02d17ee507ca301f3b7244d9().Value);
			OrderPlacer.__naaa77e672da3a0088aa69710(((InstrumentCache)session.AccountData.__nd46f66c1183f27a705a3e7aa()).GetByDescription(OrderParams.__nea6f4dc31c6d1a920c1336f5()));
			OrderPlacer.__n221f2c154021e8ca767a1df4(OrderParams.__nb38883ae72b76fad18e0034c().Value);
			OrderPlacer.YggB(OrderParams.YQgB().Value);
			OrderPlacer.__necbbbf5ca352ca99681162e2(OrderParams.__n6f52a8b3e53f75240b006b37().Value);
			// A missing stop price is passed as 0.0 rather than leaving the builder's previous
			// value.
			if (OrderParams.__n318823b9d8453f3acb8288b9().HasValue)
			{
				OrderPlacer.__nbb8346c2da6175820a2743d8(OrderParams.__n318823b9d8453f3acb8288b9().Value);
			}
			else
			{
				OrderPlacer.__nbb8346c2da6175820a2743d8(0.0);
			}
			OrderPlacer.__n3eb066afe9d5d71eb3ed1667(OrderParams.__n658a64658c17640dc4d8facf()?.AccountLogin);
			OrderPlacer.ZQgB(OrderParams.ZAgB());
			OrderPlacer.__n485dc24b4104377be1267676(OrderParams.__n2f8dacb0ce92d9fac07219d6().Value);
			if (OrderParams.__n867c9f4f202553861135ad0a().HasValue)
			{
				OrderPlacer.__na00e0a675e2a453a6c985608(OrderParams.__n867c9f4f202553861135ad0a().Value);
			}
			// The order is sent only when this check passes; it is then marked as placed from an
			// alert.
			if (OrderPlacer.rAgB(session.__nd5c86dd62025526d7412c49e(), true))
			{
				OrderPlacer.iAgB(PlacedFrom.TABLE_ALERT);
				OrderPlacer.__naea551a864b0cb0f66d3b42f(null, false, null);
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

	/// <summary>
	/// Placing an order is not reversed, so undo does nothing.
	/// </summary>
	public override void AntiRun(object obj)
	{
	}

	public override object Clone(Alert newAlert)
	{
		PlaceOrderAlert clone = new PlaceOrderAlert(newAlert);
		clone.Enabled = Enabled;
		// The clone starts without order parameters; it drops any subscription, takes a copy of
		// the parameters and subscribes for their instrument.
		if (OrderParams != null)
		{
			OrderParameters parameters = OrderParams.Clone() as OrderParameters;
			clone.Unsubscribe();
			clone.OrderParams = parameters;
			// The returned task is not awaited, so subscribing completes after Clone returns.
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
			if (OrderParams != null)
			{
				xmlSettings.SetAttribute("Account", OrderParams.__n658a64658c17640dc4d8facf().ToString());
				xmlSettings.SetAttribute("Symbol", OrderParams.__nea6f4dc31c6d1a920c1336f5().Serialize());
				xmlSettings.SetAttribute("Operation", OrderParams.__n02d17ee507ca301f3b7244d9().Value.ToString());
				xmlSettings.SetAttribute("Duration", OrderParams.YQgB().ToString());
				xmlSettings.SetAttribute("OrderType", OrderParams.__nb38883ae72b76fad18e0034c().Value.ToString());
				xmlSettings.SetAttribute("Amount", OrderParams.__n2f8dacb0ce92d9fac07219d6().ToString());
				xmlSettings.SetAttribute("Price", OrderParams.__n6f52a8b3e53f75240b006b37().ToString());
				xmlSettings.SetAttribute("BoundOrder", OrderParams.ZAgB());
				if (OrderParams.__n318823b9d8453f3acb8288b9().HasValue)
				{
					xmlSettings.SetAttribute("StopPrice", OrderParams.__n318823b9d8453f3acb8288b9().Value.ToString());
				}
				if (!string.IsNullOrEmpty(OrderParams.cAgB()))
				{
					xmlSettings.SetAttribute("ConfirmMessage", OrderParams.cAgB());
				}
				if (OrderParams.__n867c9f4f202553861135ad0a().HasValue)
				{
					xmlSettings.SetAttribute("productType", OrderParams.__n867c9f4f202553861135ad0a().Value.ToString());
				}
			}
			return xmlSettings;
		}
		set
		{
			// The old instrument is unsubscribed first; otherwise replacing OrderParams would
			// leave that listener registered.
			Unsubscribe();
			base.XmlSettings = value;
			// Without a Symbol attribute OrderParams is kept as before and no new subscription is
			// made.
			if (!value.HasAttribute("Symbol"))
			{
				return;
			}
			OrderParams = new OrderParameters();
			OrderParams.__n3eb066afe9d5d71eb3ed1667(AppContext.AppSession().AccountData.__n0b99000dc1daeae97c2eac74().lQwB(value.Attributes["Account"].Value));
			OrderParams.__n102e61449da7aaa84f9515f4(InstrumentFormatter.__n238dd3e5997a3a145657895e(value.Attributes["Symbol"].Value));
			// Operation, Duration, OrderType, Amount and Price are parsed without fallback, so a
			// missing or malformed value throws out of the setter.
			OrderParams.__nc48a0959d796bc8f62933157(int.Parse(value.Attributes["Operation"].Value));
			OrderParams.YggB(int.Parse(value.Attributes["Duration"].Value));
			OrderParams.__n221f2c154021e8ca767a1df4(int.Parse(value.Attributes["OrderType"].Value));
			OrderParams.__n485dc24b4104377be1267676(double.Parse(value.Attributes["Amount"].Value));
			OrderParams.__necbbbf5ca352ca99681162e2(double.Parse(value.Attributes["Price"].Value));
			OrderParams.ZQgB(value.Attributes["BoundOrder"].Value);
			if (value.HasAttribute("StopPrice"))
			{
				OrderParams.__nbb8346c2da6175820a2743d8(double.Parse(value.Attributes["StopPrice"].Value));
			}
			if (value.HasAttribute("ConfirmMessage"))
			{
				OrderParams.cQgB(value.Attributes["ConfirmMessage"].Value);
			}
			if (value.HasAttribute("productType"))
			{
				OrderParams.__na00e0a675e2a453a6c985608((ProductType)Enum.Parse(typeof(ProductType), value.Attributes["productType"].Value));
			}
			// Subscribing keeps quotes flowing for the loaded instrument.
			SetSubscriptionAsync();
		}
	}

	public override ArrayList Properties
	{
		get
		{
			ArrayList properties = base.Properties;
			PropertyItem obj = new PropertyItem("orderProps", OrderParams, 172, "property.appearance");
			obj.__n65c267927cd92d4decd92b62(Localizer.GetString("screen.tableAlerts.action.properties"));
			properties.Add(obj);
			return properties;
		}
	}

	public override void callBack(ArrayList v)
	{
		base.callBack(v);
		PropertyItem obj = PropertyItem.__n15cc978ea4aca51199574e49(v, "orderProps");
		if (obj != null)
		{
			// A grid value that is not an OrderParameters sets OrderParams to null, which makes
			// Run cancel.
			OrderParams = obj.__n52a838dbc41e7db394fb808d() as OrderParameters;
		}
	}

	/// <summary>
	/// The listener is only needed to keep the instrument's quotes subscribed; incoming quotes are
	/// ignored.
	/// </summary>
	public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
	{
	}

	private void OnAccountDataChanged(object sender, EventArgs e)
	{
		// Account data can change instrument lookups, so the subscription is requested again.
		SetSubscriptionAsync();
	}

	public async Task SetSubscriptionAsync(bool subscribe = true)
	{
		if (OrderParams != null)
		{
			InstrumentCache descriptionController = (InstrumentCache)AppContext.AppSession().AccountData.__nd46f66c1183f27a705a3e7aa();
			GAIB instrument = await descriptionController.GetForLookupByDescriptionAsync(OrderParams.__nea6f4dc31c6d1a920c1336f5());
			// Nothing happens when the instrument is not found or has no DataCache, for subscribe
			// and unsubscribe alike.
			if (instrument != null && ((CachedInstrument)instrument).DataCache != null)
			{
				if (subscribe)
				{
					instrument.SubscribeListener(this, ChartPane.newQuote, 0L, true);
				}
				else
				{
					instrument.UnsubscribeListener(this, ChartPane.newQuote, 0L);
				}
			}
		}
	}

	public void Unsubscribe()
	{
		// Fire-and-forget: the lookup is asynchronous, so the listener may still be registered
		// when this returns.
		SetSubscriptionAsync(subscribe: false);
	}

	public override void Dispose()
	{
		Unsubscribe();
		if (OrderPlacer != null)
		{
			OrderPlacer.oAgB(OrderEntry.auz.abpk);
			OrderPlacer.nQgB(OrderEntry.auz.abpj);
		}
		AppContext.AppSession().AccountData.__n172477c23aa004b41e9b5925(OnAccountDataChanged);
	}
}
