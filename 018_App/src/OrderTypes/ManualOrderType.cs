/*
 * Defines a manual order type. Its ticket shows a price, a cross-rate button, a date, spread and
 * spread-measure pickers, commission, algorithm, on-behalf-of and counterparty choices, and two
 * informational rows. InitProperties builds the stored property set once per instance. GetProperty
 * hands out a copy of one stored property and fills it from the current OrderDetails: the last
 * bid, the dealer-admin flag, the reduce-only, partial and trailing flags, and the instrument's
 * route. Defaults for spread type and spread measure come from localization entries holding
 * integers. Order and trigger prices both come from Fee, and the type is offered only for
 * tradable, non-portfolio instruments when positions-admin is allowed.
 */
using AlertLevel = com.TalnoNor.Trading.cache.AlertLevel;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Core.Platform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TradeHistory;
using LorbeVik.Cache.Instruments;
using NumberFormatter = Trading.Orders.CachedInstrument;

namespace OrderTypes
{
	/// <summary>
	/// Declares no fields of its own: its ticket rows live in the base Properties list, which
	/// InitProperties fills.
	/// </summary>
	public class ManualOrderType : OrderTypeBase, CommentedOrder
	{
		/// <summary>
		/// Each public key's text equals a property name that InitProperties and GetProperty write
		/// out as a literal, so changing only one side makes them disagree.
		/// </summary>
		public const string SpreadValueKey = "controls.SpreadControl.SpreadValue";

		public const string SpreadKey = "controls.SpreadControl.Spread";

		public const string OrderAlgorithmKey = "controls.ExecutionControl.OrderAlgorithm";

		public const string OnBehalfOfKey = "controls.ExecutionControl.OnBehalfOf";

		public const string CommissionKey = "controls.Manual.Commission";

		public const string CounterpartyKey = "panel.newOrderEntry.Counterparty";

		public const string CrossRateKey = "AdditionalProperty.crossrate";

		/// <summary>
		/// These private keys also appear as literals in InitProperties and CreateMeasureItem
		/// rather than through the constants.
		/// </summary>
		private const string TicksMeasureKey = "controls.SpreadControl.SpreadMeasure.Ticks";

		private const string BasisPointsMeasureKey = "controls.SpreadControl.SpreadMeasure.BasisPoints";

		private const string PriceMeasureKey = "controls.SpreadControl.SpreadMeasure.Price";

		private const string ParticularKey = "oe.particular";

		private const string SltpSeparatorKey = "oe.sltpSeparator";

		public override int OrderTypeId
		{
			get
			{
				return 10070;
			}
		}

		/// <summary>
		/// Building the properties here gives every instance its own set, including those made
		/// through CreateNew.
		/// </summary>
		public ManualOrderType()
		{
			this.InitProperties();
		}

		protected override void InitProperties()
		{
			// Base properties come first; the rows added below get SortIndex 1 to 11, while Price
			// keeps whatever CreatePriceProperty assigns.
			base.InitProperties();
			DynProperty priceProperty = OrderTypeBase.CreatePriceProperty("Price");
			priceProperty.ControlBinding = ControlBinder.Numeric;
			// The smallest accepted price is one unit in the last allowed decimal place, e.g. 1e-5
			// if MaxDecimalPlaces were 5.
			priceProperty.MinValue = Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
			priceProperty.DecimalPlaces = NumberFormatter.MaxDecimalPlaces;
			base.Properties.Add(priceProperty);
			ActionButton buttonProp = new ActionButton("AdditionalProperty.crossrate.button.text", "AdditionalProperty.crossrate.button.tooltip");
			// The cross-rate row's value is an ActionButton, not a number; GetProperty later
			// stores the live cross price in that button's Width.
			DynProperty crossRateProperty = new DynProperty("AdditionalProperty.crossrate", buttonProp, 223, "property.Order Entry", "");
			crossRateProperty.SortIndex = 1;
			// This 0 is replaced by minStep a few lines below, so the effective range runs from
			// one step at MaxDecimalPlaces to 9999999999.
			crossRateProperty.MinValue = 0.0;
			crossRateProperty.MaxValue = 9999999999.0;
			crossRateProperty.Increment = 0.00001;
			crossRateProperty.ControlBinding = ControlBinder.Numeric;
			double minStep = Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
			crossRateProperty.MinValue = minStep;
			crossRateProperty.DefaultMinValue = minStep;
			crossRateProperty.DecimalPlaces = NumberFormatter.MaxDecimalPlaces;
			base.Properties.Add(crossRateProperty);
			DynProperty dateProperty = OrderTypeBase.CreateDateProperty("Date");
			dateProperty.SortIndex = 2;
			dateProperty.ControlBinding = ControlBinder.Standard;
			base.Properties.Add(dateProperty);
			// The localized default spread type also decides below whether the spread-value row
			// starts with EnabledWhenFalse set.
			SpreadSettings.SpreadType spreadType = this.GetDefaultSpreadType();
			DynProperty spreadProperty = new DynProperty("controls.SpreadControl.Spread", (int)spreadType, 185, "property.Order Entry");
			// Item values 0, 1 and 2 are the integers the spread property's Value selects between.
			spreadProperty.Items = new object[]
			{
				new Utils.ComboItem(Charting.Localization2.Translate("controls.SpreadControl.SpreadType.NoSpread"), 0),
				new Utils.ComboItem(Charting.Localization2.Translate("controls.SpreadControl.SpreadType.UserSpread"), 1),
				new Utils.ComboItem(Charting.Localization2.Translate("controls.SpreadControl.SpreadValue"), 2)
			};
			spreadProperty.IsSerializable = false;
			spreadProperty.ValueType = 0;
			spreadProperty.SortIndex = 3;
			spreadProperty.ControlBinding = ControlBinder.Standard;
			// Listing the spread value as dependent ties that row to this one; its CompareValue of
			// 2 matches the third spread item.
			spreadProperty.DependentNames.Add("controls.SpreadControl.SpreadValue");
			base.Properties.Add(spreadProperty);
			// The default is a boxed 0 or a measure item array; with no instrument, the tick item
			// here always uses whole ticks.
			DynProperty spreadValueProperty = new DynProperty("controls.SpreadControl.SpreadValue", this.GetDefaultSpreadValue(), 203, "property.Order Entry", "");
			spreadValueProperty.Items = new object[]
			{
				this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.Ticks", null),
				this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.BasisPoints", null),
				this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.Price", null)
			};
			// Set true only when the default type is SpreadMeasure; GetProperty leaves this flag
			// as it is.
			spreadValueProperty.EnabledWhenFalse = (spreadType == SpreadSettings.SpreadType.SpreadMeasure);
			spreadValueProperty.CompareValue = new int[]
			{
				2
			};
			spreadValueProperty.SortIndex = 4;
			spreadValueProperty.ControlBinding = ControlBinder.Standard;
			base.Properties.Add(spreadValueProperty);
			// These commission items are only the stored default; GetProperty rebuilds them on
			// every call.
			IEnumerable<Utils.ComboItem> commissionItems = CommissionOptions.CreateComboItems();
			DynProperty commissionProperty = new DynProperty("controls.Manual.Commission", 0, 185, "property.Order Entry");
			commissionProperty.Items = commissionItems.ToArray<Utils.ComboItem>();
			commissionProperty.ValueType = 0;
			commissionProperty.IsSerializable = false;
			commissionProperty.SortIndex = 5;
			commissionProperty.ControlBinding = ControlBinder.Standard;
			base.Properties.Add(commissionProperty);
			// The row's value is the translated tooltip text itself; GetProperty shows the row
			// only for reduce-only tickets.
			DynProperty particularProperty = new DynProperty("oe.particular", Charting.Localization2.Translate("property.oe.particular.tooltip"), 224, "property.Order Entry");
			particularProperty.SortIndex = 6;
			base.Properties.Add(particularProperty);
			IEnumerable<Utils.ComboItem> algorithmItems = OrderExecutionHelper.GetAlgorithmItems();
			DynProperty algorithmProperty = new DynProperty("controls.ExecutionControl.OrderAlgorithm", 0, 185, "property.Order Entry");
			algorithmProperty.Items = algorithmItems.ToArray<Utils.ComboItem>();
			algorithmProperty.ValueType = 0;
			algorithmProperty.IsSerializable = false;
			algorithmProperty.SortIndex = 7;
			algorithmProperty.ControlBinding = ControlBinder.Standard;
			base.Properties.Add(algorithmProperty);
			// On-behalf-of and counterparty start at -1 with no items; GetProperty loads their
			// items on demand.
			DynProperty onBehalfOfProperty = new DynProperty("controls.ExecutionControl.OnBehalfOf", -1, 185, "property.Order Entry");
			onBehalfOfProperty.Items = new object[0];
			onBehalfOfProperty.ValueType = 0;
			onBehalfOfProperty.IsSerializable = false;
			onBehalfOfProperty.SortIndex = 8;
			onBehalfOfProperty.ControlBinding = ControlBinder.Standard;
			base.Properties.Add(onBehalfOfProperty);
			DynProperty counterpartyProperty = new DynProperty("panel.newOrderEntry.Counterparty", -1, 185, "property.Order Entry");
			counterpartyProperty.Items = new object[0];
			counterpartyProperty.ValueType = 3;
			counterpartyProperty.IsSerializable = false;
			counterpartyProperty.SortIndex = 9;
			counterpartyProperty.ControlBinding = ControlBinder.Standard;
			base.Properties.Add(counterpartyProperty);
			// ReceivedBy is not created here; when the base set holds it, it moves to position 10,
			// between counterparty and the separator.
			DynProperty receivedByProperty = DynProperty.FindProperty(base.Properties, "panel.newOrderEntry.ReceivedBy");
			if (receivedByProperty != null)
			{
				receivedByProperty.SortIndex = 10;
			}
			DynProperty separatorProperty = new DynProperty("oe.sltpSeparator", string.Empty, 224, "property.Order Entry");
			separatorProperty.SortIndex = 11;
			base.Properties.Add(separatorProperty);
		}

		/// <summary>
		/// Returns null for a key missing from Properties; otherwise edits and returns a Clone,
		/// except where the clone is replaced by a base result or a rebuilt property.
		/// </summary>
		public override DynProperty GetProperty(string key, OrderDetails advancedParams)
		{
			DynProperty property = DynProperty.FindProperty(base.Properties, key);
			DynProperty result = null;
			if (property != null)
			{
				result = property.Clone();
				switch (key)
				{
				case "Price":
					// Pre-fills the last bid only when a quote exists; otherwise the clone keeps
					// its stored value.
					if (advancedParams.Request != null && advancedParams.Request.LastQuote != null)
					{
						result.Value = advancedParams.Request.LastQuote.Bid;
					}
					result.DecimalPlaces = NumberFormatter.MaxDecimalPlaces;
					result.DefaultMinValue = Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
					// On the returned copy the minimum drops to 0 while DefaultMinValue stays one
					// step, and the items are cleared.
					result.MinValue = 0.0;
					result.Items = new object[0];
					result.LocalizedName = Charting.Localization2.Translate("panel.newOrderEntry.pricePanel");
					return result;
				case "controls.SpreadControl.SpreadValue":
					// The measure items are rebuilt with the ticket's instrument, so the tick item
					// can switch to 0.1 steps when fractional forex ticks apply.
					result.Items = new object[]
					{
						this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.Ticks", advancedParams.Request),
						this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.BasisPoints", advancedParams.Request),
						this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.Price", advancedParams.Request)
					};
					result.CompareValue = 2;
					result.LocalizedName = Charting.Localization2.Translate("controls.SpreadControl.SpreadValue");
					return result;
				case "controls.SpreadControl.Spread":
					// Uses the base result instead of the clone and only overrides the display
					// name.
					result = base.GetProperty(key, advancedParams);
					result.LocalizedName = Charting.Localization2.Translate("controls.SpreadControl.Spread");
					return result;
				case "Date":
					// A fresh date property replaces the clone, so the SortIndex and
					// ControlBinding set in InitProperties carry over only if CreateDateProperty
					// sets them; its third item is forced to false.
					result = OrderTypeBase.CreateDateProperty("Date");
					result.Items[2] = false;
					result.LocalizedName = Charting.Localization2.Translate("panel.newOrderEntry.manualOrder.Date");
					return result;
				case "controls.ExecutionControl.OrderAlgorithm":
				{
					bool isDealerAdmin = OrderExecutionHelper.IsDealerAdmin;
					if (isDealerAdmin)
					{
						// The Contains check keeps repeated calls from adding OnBehalfOf twice;
						// for non-admins no dependency is added.
						if (!result.DependentNames.Contains("controls.ExecutionControl.OnBehalfOf"))
						{
							result.DependentNames.Add("controls.ExecutionControl.OnBehalfOf");
						}
					}
					return result;
				}
				case "controls.Manual.Commission":
				{
					IEnumerable<Utils.ComboItem> commissionItems = CommissionOptions.CreateComboItems();
					result.Items = commissionItems.ToArray<Utils.ComboItem>();
					result.SearchText = Charting.Localization2.Translate("controls.Manual.Commission.ToolTip");
					return result;
				}
				case "controls.ExecutionControl.OnBehalfOf":
				{
					// Value resets to -1 and the items reload on every call; CompareValue 0 is set
					// only for dealer admins.
					bool isDealerAdmin = OrderExecutionHelper.IsDealerAdmin;
					result.EnabledWhenTrue = isDealerAdmin;
					result.Value = -1;
					IEnumerable<Utils.ComboItem> onBehalfOfItems = OrderExecutionHelper.GetOnBehalfOfItems();
					result.Items = onBehalfOfItems.ToArray<Utils.ComboItem>();
					if (isDealerAdmin)
					{
						result.CompareValue = 0;
					}
					return result;
				}
				case "AdditionalProperty.crossrate":
				{
					ActionButton button = result.Value as ActionButton;
					// Looks up the cross price from the instrument's Exp2 into the account's
					// default asset. Whenever a request with a data cache exists, this reads
					// TradingAccount, so the account must be set then. Without a request or data
					// cache, the width is 0.
					double? crossPrice = (advancedParams.Request == null || advancedParams.Request.DataCache == null) ? null : new double?(advancedParams.Request.DataCache.CrossRates.GetCrossPrice(advancedParams.Request.Exp2, advancedParams.TradingAccount.assetBalanceDefault.Asset.Name, AlertLevel.Default));
					button.Width = ((crossPrice != null) ? crossPrice.GetValueOrDefault() : 0.0);
					return result;
				}
				case "oe.particular":
					result.LocalizedName = Charting.Localization2.Translate("property.oe.particular");
					result.Value = Charting.Localization2.Translate("property.oe.particular.tooltip");
					// Reduce-only tickets show the row in the Order Entry group; all others move
					// it to property.hidden.
					result.EnabledWhenTrue = advancedParams.IsReduceOnly;
					result.Group = (advancedParams.IsReduceOnly ? "property.Order Entry" : "property.hidden");
					return result;
				case "oe.sltpSeparator":
					result.Value = string.Empty;
					result.LocalizedName = string.Empty;
					// Shown only when the ticket is both partial and reduce-only.
					result.EnabledWhenTrue = (advancedParams.IsPartial && advancedParams.IsReduceOnly);
					result.Group = ((advancedParams.IsPartial && advancedParams.IsReduceOnly) ? "property.Order Entry" : "property.hidden");
					return result;
				case "panel.newOrderEntry.Counterparty":
					// Shown for trailing tickets; EnabledWhenFalse is true only when the route
					// lists at least one counterparty.
					result.EnabledWhenTrue = advancedParams.IsTrailing;
					result.Group = (advancedParams.IsTrailing ? "property.Order Entry" : "property.hidden");
					result.Items = this.GetCounterpartyItems(advancedParams.Request);
					result.Value = -1;
					result.EnabledWhenFalse = (result.Items.Length != 0);
					result.SearchText = Charting.Localization2.Translate("panel.newOrderEntry.Counterparty.descr");
					return result;
				}
				// Stored keys not handled above fall through to the base implementation.
				result = base.GetProperty(key, advancedParams);
			}
			return result;
		}

		/// <summary>
		/// Ignores which property changed. It rewrites the Price row's items in place inside
		/// allProperties to true plus the manual-price tooltip. It returns a list holding only that
		/// row, or an empty list when Price is absent.
		/// </summary>
		public override ArrayList GetDependentProperties(DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams)
		{
			ArrayList arrayList = new ArrayList();
			DynProperty property = DynProperty.FindProperty(allProperties, "Price");
			if (property != null)
			{
				property.Items = new object[]
				{
					true,
					Charting.Localization2.Translate("panel.OE.ManualPriceTooltip")
				};
				arrayList.Add(property);
			}
			return arrayList;
		}

		/// <summary>
		/// Checks in order: an instrument exists, it is not a PortfolioInstrument, the ticket is
		/// not take-profit, positions-admin is allowed, and a route named by RouteName exists and
		/// is tradable. The route lookup assumes the instrument has a DataCache.
		/// </summary>
		public override bool IsAvailable(OrderDetails advancedParams)
		{
			IInstrument instrument = advancedParams.Request;
			bool result;
			if (instrument == null)
			{
				result = false;
			}
			else if (instrument is Trading.Orders.PortfolioInstrument)
			{
				result = false;
			}
			else if (advancedParams.IsTakeProfit)
			{
				result = false;
			}
			else if (!TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_POSITIONSADMIN"))
			{
				result = false;
			}
			else
			{
				Route route = instrument.DataCache.RouteCache.FindRouteByName(instrument.RouteName);
				bool notTradable = route == null || !route.IsTradable;
				if (notTradable)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// The order price is Fee as it stands; GetTriggerPrices uses the same value and yields no
		/// stop price.
		/// </summary>
		public override decimal GetPrice(OrderDetails advancedParams)
		{
			return advancedParams.Fee;
		}

		public override void GetTriggerPrices(OrderDetails advancedParams, out decimal price, out decimal? stopPrice)
		{
			price = advancedParams.Fee;
			stopPrice = default(decimal?);
		}

		/// <summary>
		/// Appends the StopPrice only when it has a value. E.g. a StopPrice of 1.2345 gives
		/// "price:1.2345; ", formatted by the contract when known. A null StopPrice leaves just
		/// "price".
		/// </summary>
		public override string FormatAdditionalProperty(OrderMessageBase baseMessage)
		{
			IInstrument contract = baseMessage.Contract;
			double value = (baseMessage.StopPrice != null) ? baseMessage.StopPrice.GetValueOrDefault() : double.NaN;
			string text = "price";
			if (!double.IsNaN(value))
			{
				text += string.Format(":{0}; ", (contract != null) ? contract.formatPricePrecision(value) : value.ToString());
			}
			return text;
		}

		/// <summary>
		/// No spread bounds: the result is an empty PriceBounds.
		/// </summary>
		public override PriceBounds GetSpreads(OrderDetails advancedParams)
		{
			return new PriceBounds();
		}

		public override OrderTypeBase CreateNew()
		{
			return new ManualOrderType();
		}

		/// <summary>
		/// Reads the default from the localization entry for the spread type; any parsed integer is
		/// cast straight to the enum. When the entry is hidden, non-numeric, or its lookup throws,
		/// NoSpread is kept.
		/// </summary>
		private SpreadSettings.SpreadType GetDefaultSpreadType()
		{
			SpreadSettings.SpreadType result = SpreadSettings.SpreadType.NoSpread;
			try
			{
				int value;
				if (!Charting.Localization2.IsHiddenLocale("OrderEntry.ManualOrderParameter.SpreadType") && int.TryParse(Charting.Localization2.Translate("OrderEntry.ManualOrderParameter.SpreadType"), out value))
				{
					result = (SpreadSettings.SpreadType)value;
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Returns a boxed 0 unless the localization entry parses to Ticks, BasisPoints or Price.
		/// In that case it returns the matching measure item built without an instrument; any other
		/// number also leaves 0.
		/// </summary>
		private object GetDefaultSpreadValue()
		{
			object result = 0;
			try
			{
				int value;
				if (!Charting.Localization2.IsHiddenLocale("OrderEntry.ManualOrderParameter.SpreadValueType") && int.TryParse(Charting.Localization2.Translate("OrderEntry.ManualOrderParameter.SpreadValueType"), out value))
				{
					switch ((SpreadSettings.SpreadMeasure)value)
					{
					case SpreadSettings.SpreadMeasure.Ticks:
						result = this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.Ticks", null);
						break;
					case SpreadSettings.SpreadMeasure.BasisPoints:
						result = this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.BasisPoints", null);
						break;
					case SpreadSettings.SpreadMeasure.Price:
						result = this.CreateMeasureItem("controls.SpreadControl.SpreadMeasure.Price", null);
						break;
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Returns a two-element array: the measure key, then the formatter from
		/// Utils.FormatterFunc on Windows or null on other platforms.
		/// </summary>
		private object[] CreateMeasureItem(string measureMode, IInstrument instrument)
		{
			decimal maxValue = 9999999999m;
			string text;
			string text2;
			string text3;
			decimal num;
			int num2;
			decimal num3;
			decimal x;
			int measureType;
			// Basis points and price share the same minimum, increment and step of one unit at
			// MaxDecimalPlaces; they differ only in texts, measure type (2 or 1) and icon name.
			if (measureMode == "controls.SpreadControl.SpreadMeasure.BasisPoints")
			{
				text = "CONTEXT_MENU_SPREAD_MEASURE_BASIS_POINTS";
				text2 = "controls.SpreadControl.SpreadMeasure.BasisPoints";
				num = (decimal)Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
				num2 = NumberFormatter.MaxDecimalPlaces;
				num3 = (decimal)Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
				x = (decimal)Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
				measureType = 2;
				text3 = "basic_points";
			}
			else if (measureMode == "controls.SpreadControl.SpreadMeasure.Price")
			{
				text = "CONTEXT_MENU_SPREAD_MEASURE_PRICE";
				text2 = "controls.SpreadControl.SpreadMeasure.Price";
				num = (decimal)Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
				num2 = NumberFormatter.MaxDecimalPlaces;
				num3 = (decimal)Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
				x = (decimal)Math.Pow(10.0, -NumberFormatter.MaxDecimalPlaces);
				measureType = 1;
				text3 = "price";
			}
			else
			{
				// Fractional ticks need an instrument, the TicksFractionalForForex offset mode and
				// the instrument's permission. With all three, steps and minimum are 0.1 with one
				// decimal place; otherwise they are whole ticks with none.
				bool fractionalTicks = instrument != null && Utils.OffsetMode == OffsetModeView.TicksFractionalForForex && instrument.AllowUseFractinalTicksForForex;
				text = "CONTEXT_MENU_SPREAD_MEASURE_TICS";
				text2 = "controls.SpreadControl.SpreadMeasure.Ticks";
				num = (fractionalTicks ? 0.1m : 1m);
				num2 = (fractionalTicks ? 1 : 0);
				num3 = (fractionalTicks ? 0.1m : 1m);
				x = (fractionalTicks ? 0.1m : 1m);
				measureType = 0;
				text3 = "ticks";
			}
			// E.g. the tick measure gives
			// components.numeric.spread.ticks.1_toolbar_split_button.png.
			string text4 = "components.numeric.spread." + text3 + ".1_toolbar_split_button.png";
			object item;
			if (PlatformInfo.IsWindows)
			{
				item = Utils.FormatterFunc(measureType, text, text2, num, maxValue, num2, num3, x, text4, Charting.Localization2.Translate);
			}
			else
			{
				item = null;
			}
			return new object[]
			{
				text2,
				item
			};
		}

		/// <summary>
		/// Returns an empty array for no instrument, a portfolio instrument, a missing route, or a
		/// route without counterparties. Otherwise it returns one ComboItem per counterparty, using
		/// the same string as text and value. The route is found by RouteId here, while IsAvailable
		/// looks it up by RouteName.
		/// </summary>
		private object[] GetCounterpartyItems(IInstrument instrument)
		{
			bool noInstrument = instrument == null || instrument.InstrType == InstrumentTypeEnum.PORTFOLIO;
			object[] result;
			if (noInstrument)
			{
				result = new object[0];
			}
			else
			{
				// Null-conditional lookups turn a missing data cache or route cache into no route.
				Route route = instrument.DataCache?.RouteCache?.FindRouteById(instrument.RouteId);
				bool noCounterparties = route == null || route.Counterparties.Count == 0;
				if (noCounterparties)
				{
					result = new object[0];
				}
				else
				{
					result = (from c in route.Counterparties
					select new Utils.ComboItem(c, c)).ToArray<Utils.ComboItem>();
				}
			}
			return result;
		}
	}
}
