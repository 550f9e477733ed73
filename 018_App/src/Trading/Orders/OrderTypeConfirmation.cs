/*
 * Base class that turns an order's advancedParams and protection settings into a localized
 * confirmation sentence. Create picks a subclass by order type id. That subclass's
 * BuildConfirmationString reads the map from the virtual GetConfirmParameters, which layers plain
 * advancedParams fields, then stop-loss/take-profit entries from BuildConfirmParameters, then
 * extraParameters. GetConfirmationText is the entry point: it appends BuildStopTakeProfitText,
 * adds a localized prefix and collapses extra spaces. Leg and ProtectionSettings are read only
 * when the text is built, so they must be assigned before that call to take effect.
 */
using System;
using System.Collections.Generic;
using LorbeVik;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
	public abstract class OrderTypeConfirmation
	{
		/// <summary>
		/// Create has no case for 0, so this id produces a PlainConfirmation.
		/// </summary>
		public const int DefaultId = 0;

		/// <summary>
		/// This is the source of every displayed field, read by the subclasses and by
		/// GetParamPrefix.
		/// </summary>
		protected readonly AdvancedParams advancedParams;

		/// <summary>
		/// This may stay null. In that case the instrument comes from advancedParams and no "Remove
		/// SL/TP" text is produced.
		/// </summary>
		private OrderPosition leg;

		public OrderPosition Leg
		{
			get
			{
				return this.leg;
			}
			set
			{
				this.leg = value;
			}
		}

		public OrderRequest ProtectionSettings
		{
			get
			{
				return this.protectionSettings;
			}
			set
			{
				this.protectionSettings = value;
			}
		}

		/// <summary>
		/// Defaults to OrderRequest.ayyp. BuildConfirmParameters reads its flags and values to
		/// decide which stop-loss and take-profit entries exist.
		/// </summary>
		private OrderRequest protectionSettings = OrderRequest.ayyp;

		/// <summary>
		/// Filled by AddExtraParameter and merged last with Add. A key already present in the map
		/// therefore throws ArgumentException when the map is built.
		/// </summary>
		protected readonly Dictionary<OrderConfirmationParameter, string> extraParameters = new Dictionary<OrderConfirmationParameter, string>();

		protected abstract string BuildConfirmationString();

		/// <summary>
		/// Chooses the key under which GetConfirmParameters stores Caption. Subclasses reading
		/// parameters[AccountParameter] find the caption either way.
		/// </summary>
		protected OrderConfirmationParameter AccountParameter
		{
			get
			{
				if (!this.advancedParams.IsManual)
				{
					return OrderConfirmationParameter.Account;
				}
				return OrderConfirmationParameter.MAMGroup;
			}
		}

		protected OrderTypeConfirmation(AdvancedParams orderTypeAdvancedParams)
		{
			this.advancedParams = orderTypeAdvancedParams;
		}

		/// <summary>
		/// Produces the stop-loss and take-profit suffix of the confirmation. For each side, it
		/// uses the first matching kind: price, then offset, then trailing for stop-loss; price,
		/// then offset for take-profit.
		/// </summary>
		protected string BuildStopTakeProfitText()
		{
			string stopLossText = string.Empty;
			string takeProfitText = string.Empty;
			// This uses BuildConfirmParameters directly, so subclass overrides and extraParameters
			// never change this suffix.
			SortedDictionary<OrderConfirmationParameter, string> parameters = this.BuildConfirmParameters().ayix;
			if (parameters.ContainsKey(OrderConfirmationParameter.SLPrice))
			{
				stopLossText = parameters[OrderConfirmationParameter.SLPrice];
				if (parameters.ContainsKey(OrderConfirmationParameter.SLLPrice))
				{
					stopLossText = stopLossText + "/" + parameters[OrderConfirmationParameter.SLLPrice];
				}
				stopLossText = Localizer.aaqt("panel.newOrderEntry.stopLossCheckBox") + ": " + stopLossText;
			}
			else if (parameters.ContainsKey(OrderConfirmationParameter.SLOffset))
			{
				stopLossText = parameters[OrderConfirmationParameter.SLOffset];
				if (parameters.ContainsKey(OrderConfirmationParameter.SLLOffset))
				{
					stopLossText = stopLossText + "/" + parameters[OrderConfirmationParameter.SLLOffset];
				}
				stopLossText = Localizer.aaqt("panel.newOrderEntry.stopLossCheckBox.offset") + ": " + stopLossText;
			}
			else if (parameters.ContainsKey(OrderConfirmationParameter.SLTrailing))
			{
				stopLossText = parameters[OrderConfirmationParameter.SLTrailing];
				// The trailing branch reads SLLOffset because BuildConfirmParameters files a
				// trailing stop's limit value under that key.
				if (parameters.ContainsKey(OrderConfirmationParameter.SLLOffset))
				{
					stopLossText = stopLossText + "/" + parameters[OrderConfirmationParameter.SLLOffset];
				}
				stopLossText = Localizer.aaqt("screen.modifyOrder.trailingStop") + ": " + stopLossText;
			}
			else
			{
				// With no stop-loss entry, an OpenPosition leg that still has a StopLoss is
				// described as having it removed. A null Leg or another leg type leaves the text
				// empty.
				OpenPosition openPosition = this.Leg as OpenPosition;
				if (openPosition != null && openPosition.StopLoss != null)
				{
					stopLossText = Localizer.aaqt("screen.modifyOrder.Remove SL");
				}
			}
			if (parameters.ContainsKey(OrderConfirmationParameter.TPPrice))
			{
				takeProfitText = Localizer.aaqt("panel.newOrderEntry.takeProfitCheckBox") + ": " + parameters[OrderConfirmationParameter.TPPrice];
			}
			else if (parameters.ContainsKey(OrderConfirmationParameter.TPOffset))
			{
				takeProfitText = Localizer.aaqt("panel.newOrderEntry.takeProfitCheckBox.offset") + ": " + parameters[OrderConfirmationParameter.TPOffset];
			}
			else
			{
				OpenPosition openPosition2 = this.Leg as OpenPosition;
				if (openPosition2 != null && openPosition2.TakeProfit != null)
				{
					takeProfitText = Localizer.aaqt("screen.modifyOrder.Remove TP");
				}
			}
			// The ";" is added only when both parts are non-empty. For example, SLPrice "1.10",
			// SLLPrice "1.09" and TPPrice "1.20" give "<stop label>: 1.10/1.09;<take-profit
			// label>: 1.20".
			string separator = (string.IsNullOrEmpty(stopLossText) || string.IsNullOrEmpty(takeProfitText)) ? string.Empty : ";";
			return stopLossText + separator + takeProfitText;
		}

		/// <summary>
		/// Builds a fresh map holding only stop-loss and take-profit keys, so its Adds never meet a
		/// duplicate. ayyu and ayyw skip the stop-loss side and the take-profit side respectively.
		/// </summary>
		protected hw.bnj<OrderConfirmationParameter> BuildConfirmParameters()
		{
			SortedDictionary<OrderConfirmationParameter, string> sortedDictionary = new SortedDictionary<OrderConfirmationParameter, string>();
			// A Leg's own baxo wins over the instrument in advancedParams. The chosen value drives
			// offset-mode resolution and value formatting.
			GAIB instrument = this.Leg?.baxo ?? this.advancedParams.Instrument;
			OrderRequest request = this.ProtectionSettings;
			if (!request.ayyu)
			{
				OrderConfirmationParameter stopKey;
				OrderConfirmationParameter stopLimitKey;
				if (request.ayyq)
				{
					stopKey = OrderConfirmationParameter.SLPrice;
					stopLimitKey = OrderConfirmationParameter.SLLPrice;
				}
				else
				{
					// When the stop is not price-based, ayys selects a trailing key over a plain
					// offset key. Both of these file the limit part under SLLOffset.
					stopKey = ((!request.ayys) ? OrderConfirmationParameter.SLOffset : OrderConfirmationParameter.SLTrailing);
					stopLimitKey = OrderConfirmationParameter.SLLOffset;
				}
				// One offset mode, resolved from afpq, is shared by the stop and stop-limit
				// values, so both carry the same unit suffix.
				com.TalnoNor.Trading.util.OffsetModeView? offsetMode = OffsetModeCalculator.aefm(instrument, request.afpq);
				string stopValue = OffsetModeCalculator.aefl(OffsetModeCalculator.aefb(request.afpm, instrument, offsetMode), instrument, offsetMode);
				string unit = OffsetModeCalculator.aefu(offsetMode);
				// The unit is joined with a space only when aefu returns a non-empty string.
				// Otherwise the bare formatted value is stored.
				sortedDictionary.Add(stopKey, (unit != string.Empty) ? (stopValue + " " + unit) : stopValue);
				// The stop-limit value is added only when ayyv is false. BuildStopTakeProfitText
				// then appends it after a "/".
				if (!request.ayyv)
				{
					string stopLimitValue = OffsetModeCalculator.aefl(OffsetModeCalculator.aefb(request.afpn, instrument, offsetMode), instrument, offsetMode);
					sortedDictionary.Add(stopLimitKey, (unit != string.Empty) ? (stopLimitValue + " " + unit) : stopLimitValue);
				}
				// The trigger price is stored as the localized name of its TriggerPrice enum
				// value, not as a number.
				if (request.afpp != null)
				{
					string triggerPrice = Localizer.aaqt(EnumLocalizer.ufo<com.TalnoNor.Trading.commons.TriggerPrice>(request.afpp.Value));
					sortedDictionary.Add(OrderConfirmationParameter.SLTriggerPrice, triggerPrice);
				}
			}
			if (!request.ayyw)
			{
				OrderConfirmationParameter takeProfitKey = (!request.ayyr) ? OrderConfirmationParameter.TPOffset : OrderConfirmationParameter.TPPrice;
				// Take-profit resolves its own offset mode from afps, so its unit can differ from
				// the stop-loss unit.
				com.TalnoNor.Trading.util.OffsetModeView? takeProfitOffsetMode = OffsetModeCalculator.aefm(instrument, request.afps);
				string takeProfitValue = OffsetModeCalculator.aefl(OffsetModeCalculator.aefb(request.afpo, instrument, takeProfitOffsetMode), instrument, takeProfitOffsetMode);
				string takeProfitUnit = OffsetModeCalculator.aefu(takeProfitOffsetMode);
				sortedDictionary.Add(takeProfitKey, (takeProfitUnit != string.Empty) ? (takeProfitValue + " " + takeProfitUnit) : takeProfitValue);
				if (request.afpr != null)
				{
					string takeProfitTriggerPrice = Localizer.aaqt(EnumLocalizer.ufo<com.TalnoNor.Trading.commons.TriggerPrice>(request.afpr.Value));
					sortedDictionary.Add(OrderConfirmationParameter.TPTriggerPrice, takeProfitTriggerPrice);
				}
			}
			return new hw.bnj<OrderConfirmationParameter>
			{
				ayix = sortedDictionary
			};
		}

		/// <summary>
		/// Plain fields are written with the indexer first. Stop-loss/take-profit entries and then
		/// extraParameters follow with Add, which throws ArgumentException if an extra parameter
		/// reuses any key already set.
		/// </summary>
		public virtual hw.bnj<OrderConfirmationParameter> GetConfirmParameters()
		{
			SortedDictionary<OrderConfirmationParameter, string> sortedDictionary = new SortedDictionary<OrderConfirmationParameter, string>();
			sortedDictionary[OrderConfirmationParameter.Operation] = this.advancedParams.Note;
			sortedDictionary[OrderConfirmationParameter.OrderType] = this.advancedParams.Alias;
			sortedDictionary[OrderConfirmationParameter.Tif] = this.advancedParams.Description;
			// Optional fields such as Header, Prefix and Suffix are stored only when non-empty.
			// Their keys are absent otherwise, so readers must not index them unconditionally.
			if (!string.IsNullOrEmpty(this.advancedParams.Header))
			{
				sortedDictionary[OrderConfirmationParameter.IsAllowOTHTrading] = this.advancedParams.Header;
			}
			sortedDictionary[OrderConfirmationParameter.ProductType] = this.advancedParams.Remark;
			sortedDictionary[OrderConfirmationParameter.Leverage] = this.advancedParams.Reference;
			// CashQty and Amount are mutually exclusive: a non-empty ClientOrderId hides Tag. This
			// is why subclasses try CashQty first and fall back to Amount.
			if (!string.IsNullOrEmpty(this.advancedParams.ClientOrderId))
			{
				sortedDictionary[OrderConfirmationParameter.CashQty] = this.advancedParams.ClientOrderId;
			}
			else
			{
				sortedDictionary[OrderConfirmationParameter.Amount] = this.advancedParams.Tag;
			}
			sortedDictionary[OrderConfirmationParameter.Instrument] = this.advancedParams.ExchangeCode;
			sortedDictionary[OrderConfirmationParameter.InstrumentType] = this.advancedParams.Memo;
			sortedDictionary[OrderConfirmationParameter.TradingExchnage] = this.advancedParams.Label;
			sortedDictionary[OrderConfirmationParameter.Route] = this.advancedParams.Hint;
			sortedDictionary[this.AccountParameter] = this.advancedParams.Caption;
			if (!string.IsNullOrEmpty(this.advancedParams.Prefix))
			{
				sortedDictionary[OrderConfirmationParameter.Fee] = this.advancedParams.Prefix;
			}
			if (!string.IsNullOrEmpty(this.advancedParams.Suffix))
			{
				sortedDictionary[OrderConfirmationParameter.AfterTradeCash] = this.advancedParams.Suffix;
			}
			foreach (KeyValuePair<OrderConfirmationParameter, string> keyValuePair in this.BuildConfirmParameters().ayix)
			{
				sortedDictionary.Add(keyValuePair.Key, keyValuePair.Value);
			}
			foreach (KeyValuePair<OrderConfirmationParameter, string> keyValuePair2 in this.extraParameters)
			{
				sortedDictionary.Add(keyValuePair2.Key, keyValuePair2.Value);
			}
			hw.bnj<OrderConfirmationParameter> result = new hw.bnj<OrderConfirmationParameter>
			{
				ayix = sortedDictionary,
				ayiy = this.advancedParams.ConfirmationParametersFactory
			};
			// Footer is attached only when non-empty, leaving ayiz at its default otherwise.
			if (!string.IsNullOrEmpty(this.advancedParams.Footer))
			{
				result.ayiz = this.advancedParams.Footer;
			}
			return result;
		}

		public string GetConfirmationText()
		{
			// BuildConfirmationString is virtual per subclass, while the stop/take-profit suffix
			// always comes from this base class.
			string text = this.BuildConfirmationString() + this.BuildStopTakeProfitText();
			// The replacements collapse runs of spaces left by empty template slots. Five spaces
			// become three after the first Replace, two after the next and one after the last. " ,
			// " then becomes ", ".
			return Localizer.aaqt("general.trading.confirmation.prefix") + text.Replace("   ", " ").Replace("  ", " ").Replace("  ", " ").Replace(" , ", ", ");
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException when the same parameter is added twice.
		/// </summary>
		public void AddExtraParameter(OrderConfirmationParameter orderConfirmationParameter, string value)
		{
			this.extraParameters.Add(orderConfirmationParameter, value);
		}

		/// <summary>
		/// Indexes Tif, ProductType and Leverage, which base GetConfirmParameters always sets. An
		/// empty Tif returns "" even if a leverage is present. Tif "Day", ProductType "Cash" and
		/// Leverage "1:10" give "(Day, Cash) 1:10".
		/// </summary>
		protected static string FormatTifAndLeverage(SortedDictionary<OrderConfirmationParameter, string> confirmParams)
		{
			string tif = confirmParams[OrderConfirmationParameter.Tif];
			string productType = confirmParams[OrderConfirmationParameter.ProductType];
			string leverage = confirmParams[OrderConfirmationParameter.Leverage];
			if (string.IsNullOrEmpty(tif))
			{
				return string.Empty;
			}
			string inner = tif;
			if (!string.IsNullOrEmpty(productType))
			{
				inner = tif + ", " + productType;
			}
			if (!string.IsNullOrEmpty(leverage))
			{
				leverage = " " + leverage;
			}
			return "(" + inner + ")" + leverage;
		}

		/// <summary>
		/// The exchange goes in parentheses, the route is joined by
		/// CachedInstrument.JoinSymbolRoute, and the type is prefixed last. Instrument "ABC",
		/// exchange "X" and type "Stock" with no route give "Stock ABC (X)".
		/// </summary>
		protected static string FormatInstrument(SortedDictionary<OrderConfirmationParameter, string> confirmParams)
		{
			string instrument = confirmParams[OrderConfirmationParameter.Instrument];
			string route = confirmParams[OrderConfirmationParameter.Route];
			string exchange = confirmParams[OrderConfirmationParameter.TradingExchnage];
			string instrumentType = confirmParams[OrderConfirmationParameter.InstrumentType];
			string result = instrument;
			if (!string.IsNullOrEmpty(exchange))
			{
				result = result + " (" + exchange + ")";
			}
			if (!string.IsNullOrEmpty(route))
			{
				result = CachedInstrument.JoinSymbolRoute(result, route);
			}
			if (!string.IsNullOrEmpty(instrumentType))
			{
				result = instrumentType + " " + result;
			}
			return result;
		}

		/// <summary>
		/// Returns the localized connecting word for a parameter. Route and account prefixes vanish
		/// when their source value (Hint or Caption) is empty. Offset always gets "with offset",
		/// and unlisted parameters get "".
		/// </summary>
		protected static string GetParamPrefix(OrderConfirmationParameter orderConfirmParam, AdvancedParams advancedParams)
		{
			if (orderConfirmParam == OrderConfirmationParameter.Route)
			{
				if (string.IsNullOrEmpty(advancedParams.Hint))
				{
					return string.Empty;
				}
				return Localizer.aaqt("general.trading.on");
			}
			else if (orderConfirmParam == OrderConfirmationParameter.Offset)
			{
				return Localizer.aaqt("general.trading.with offset");
			}
			else if (orderConfirmParam == OrderConfirmationParameter.Account || orderConfirmParam == OrderConfirmationParameter.MAMGroup)
			{
				if (string.IsNullOrEmpty(advancedParams.Caption))
				{
					return string.Empty;
				}
				return Localizer.aaqt("general.trading.for") + (advancedParams.IsManual ? (" " + Localizer.aaqt("screen.modifyOrder.MAMgroup")) : "");
			}
			else
			{
				if (orderConfirmParam != OrderConfirmationParameter.Price && orderConfirmParam != OrderConfirmationParameter.StopPrice && orderConfirmParam != OrderConfirmationParameter.LimitPrice)
				{
					return string.Empty;
				}
				// The price-like prefix "at" is dropped only when both QuantityText and PriceText
				// are null. An empty string still counts as present.
				if (advancedParams.QuantityText == null && advancedParams.PriceText == null)
				{
					return string.Empty;
				}
				return Localizer.aaqt("general.trading.at");
			}
		}

		/// <summary>
		/// Maps an order type id to its confirmation subclass. 10030 and 10077 share one class, and
		/// every unlisted id falls back to PlainConfirmation.
		/// </summary>
		public static OrderTypeConfirmation Create(int id, AdvancedParams orderTypeAdvancedParams)
		{
			switch (id)
			{
			case 10030:
			case 10077:
				return new cvz(orderTypeAdvancedParams);
			case 10031:
				return new cvy(orderTypeAdvancedParams);
			case 10033:
				return new StopLimitConfirmation(orderTypeAdvancedParams);
			case 10034:
				return new TrailingStopConfirmation(orderTypeAdvancedParams);
			case 10070:
				return new SpreadPriceConfirmation(orderTypeAdvancedParams);
			case 10073:
				return new cwa(orderTypeAdvancedParams);
			case 10076:
				return new OcoConfirmation(orderTypeAdvancedParams);
			}
			return new PlainConfirmation(orderTypeAdvancedParams);
		}
	}
}
