/*
 * Defines a trailing stop order type whose single ticket row, Tr. Stop Price, holds a trailing
 * offset rather than a price. GetProperty sizes that row from the instrument's precision and
 * increment and gives active tickets a default of one point or one tick. UpdatePricesFromPosition
 * writes a protective order's trailing offset back into the row, and GetPriceValue converts the
 * row's value into ticks. FormatAdditionalProperty prints either an absolute trailing stop from
 * request or modify messages or a stop offset.
 */
using App.Messages;
using Charting;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System.Collections;
using System.Text;

namespace OrderTypes
{
	public class TrailingStopOrderType : OrderTypeBase
	{
		public override int OrderTypeId
		{
			get
			{
				return 10034;
			}
		}

		public TrailingStopOrderType()
		{
			this.InitProperties();
		}

		protected override void InitProperties()
		{
			base.InitProperties();
			DynProperty property = OrderTypeBase.CreatePriceProperty("Tr. Stop Price");
			property.ControlBinding = ControlBinder.TrailingOffset;
			property.SortIndex = 0;
			base.Properties.Add(property);
		}

		public override DynProperty GetProperty(string key, OrderDetails advancedParams)
		{
			DynProperty property = DynProperty.FindProperty(base.Properties, key);
			DynProperty result = null;
			if (property != null)
			{
				result = property.Clone();
				if (key == "Tr. Stop Price")
				{
					if (advancedParams.Request != null)
					{
						int precision;
						decimal increment;
						// Decimal places, minimum and step all follow the instrument's precision
						// and increment; without a request the clone is returned unchanged.
						Utils.GetPrecisionAndIncrement(advancedParams.Request, out precision, out increment, true, -1.0, -1, -1, -1, -1.0, -1, null);
						bool fractionalTicks = Utils.OffsetMode == OffsetModeView.TicksFractionalForForex && advancedParams.Request.AllowUseFractinalTicksForForex;
						result.DecimalPlaces = precision;
						result.MinValue = (double)increment;
						result.Increment = (double)increment;
						result.LocalizedName = Charting.Localization2.Translate("panel.newOrderEntry.trstopOffset");
						// Only active tickets get a default: one point size in Points mode,
						// otherwise one tick, which is 0.1 when fractional forex ticks apply.
						if (advancedParams.IsActive)
						{
							if (Utils.OffsetMode == OffsetModeView.Points)
							{
								result.Value = advancedParams.Request.PointSize;
							}
							else
							{
								result.Value = (fractionalTicks ? 0.1 : 1.0);
							}
						}
					}
				}
				else
				{
					result = base.GetProperty(key, advancedParams);
				}
			}
			return result;
		}

		public override bool IsAvailable(OrderDetails advancedParams)
		{
			// The trailing-stop rule is checked before the base availability checks run.
			return OrderTypeBase.IsRuleAllowed(advancedParams.TradingAccount, "FUNCTION_TRAILING_STOP") && base.IsAvailable(advancedParams);
		}

		public override ArrayList GetDependentProperties(DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams)
		{
			return new ArrayList();
		}

		/// <summary>
		/// Confirmed tickets give Margin + Fee, e.g. 1.2000 + 0.0050 = 1.2050; unconfirmed ones
		/// give Commission - Fee.
		/// </summary>
		public override decimal GetPrice(OrderDetails advancedParams)
		{
			decimal result;
			if (advancedParams.IsConfirmed)
			{
				result = advancedParams.Margin + advancedParams.Fee;
			}
			else
			{
				result = advancedParams.Commission - advancedParams.Fee;
			}
			return result;
		}

		public override PriceBounds GetSpreads(OrderDetails advancedParams)
		{
			return new PriceBounds
			{
				High = advancedParams.Fee,
				Low = advancedParams.Fee
			};
		}

		/// <summary>
		/// The price is Ratio minus Fee when Quantity is 10001 and Ratio plus Fee otherwise; e.g.
		/// Ratio 1.5 and Fee 0.01 give 1.49 or 1.51.
		/// </summary>
		public override void GetTriggerPrices(OrderDetails advancedParams, out decimal price, out decimal? stopPrice)
		{
			price = advancedParams.Fee;
			double ratio = advancedParams.Ratio;
			if (advancedParams.Quantity == 10001)
			{
				price = (decimal)ratio - price;
			}
			else
			{
				price = (decimal)ratio + price;
			}
			stopPrice = default(decimal?);
		}

		public override void UpdatePricesFromPosition(PositionBase baseOrderPosition)
		{
			base.UpdatePricesFromPosition(baseOrderPosition);
			// Points are used only in Points mode with an instrument whose PointSize is non-zero;
			// otherwise the row holds ticks.
			bool usePoints = Utils.OffsetMode == OffsetModeView.Points && baseOrderPosition.Instrument != null && !(baseOrderPosition.Instrument.PointSize == 0.0);
			ProtectiveOrder protectiveOrder = baseOrderPosition as ProtectiveOrder;
			// Nothing changes unless the position is a ProtectiveOrder with a non-zero trailing
			// offset and the stored row already holds a double.
			if (protectiveOrder != null && protectiveOrder.TrailingOffset != 0.0)
			{
				DynProperty property = DynProperty.FindProperty(base.Properties, "Tr. Stop Price");
				if (property != null && property.Value is double)
				{
					double spread = 0.0;
					Quote1Message lastQuote = baseOrderPosition.Instrument.LastQuote;
					if (lastQuote != null)
					{
						// Operation 10000 takes the ask spread and any other operation the bid
						// spread; with no last quote the spread stays 0.
						if (baseOrderPosition.Operation == 10000)
						{
							spread = lastQuote.AskSpread(baseOrderPosition.Account, baseOrderPosition.Instrument);
						}
						else
						{
							spread = lastQuote.BidSpread(baseOrderPosition.Account, baseOrderPosition.Instrument);
						}
					}
					double ticks = (double)baseOrderPosition.Instrument.CaclulateTicks(spread, (decimal)protectiveOrder.TrailingOffset, false);
					// In Points mode ticks are scaled by PointSize, e.g. 20 ticks at 0.0001 give
					// 0.002.
					property.Value = ((!usePoints) ? ticks : (ticks * baseOrderPosition.Instrument.PointSize));
				}
			}
		}

		public override bool? GetStopFlag()
		{
			return new bool?(true);
		}

		public override string FormatAdditionalProperty(OrderMessageBase baseMessage)
		{
			IInstrument contract = baseMessage.Contract;
			string text = "stopprice";
			int side = 0;
			if (baseMessage.Side != null)
			{
				side = (int)baseMessage.Side.Value;
			}
			double value;
			bool isOffset = true;
			ModifyOrderMessage modifyMessage = baseMessage as ModifyOrderMessage;
			// An absolute trailing stop from a modify message wins over one from a request
			// message, and both win over StopPrice. A missing StopPrice yields NaN, which prints
			// nothing after "stopprice".
			if (modifyMessage != null && modifyMessage.ModifyData != null && modifyMessage.ModifyData.TrailingStop != null)
			{
				value = modifyMessage.ModifyData.TrailingStop.Value;
				isOffset = false;
			}
			else
			{
				OrderRequestMessage requestMessage = baseMessage as OrderRequestMessage;
				if (requestMessage != null && requestMessage.TrailingStop != null)
				{
					value = requestMessage.TrailingStop.Value;
					isOffset = false;
				}
				else
				{
					value = ((baseMessage.StopPrice == null) ? double.NaN : baseMessage.StopPrice.Value);
				}
			}
			if (!double.IsNaN(value))
			{
				// Side 4 or an absolute value prints as a price. Otherwise it prints as an offset,
				// followed by " (offset points)" in Points mode or " (offset)" when a contract is
				// known; e.g. StopPrice 15 without a contract gives "stopprice:15; ".
				if (side == 4 || !isOffset)
				{
					text += string.Format(":{0}; ", (contract != null) ? contract.formatPrice(value, true) : value.ToString());
				}
				else
				{
					bool usePoints = Utils.OffsetMode == OffsetModeView.Points && contract != null;
					string offsetText = (contract != null) ? contract.formatOffset(value, true, false) : value.ToString();
					string suffix = (contract != null) ? (" (offset" + (usePoints ? " points" : "") + ")") : "";
					text += string.Format(":{0}; ", offsetText + suffix);
				}
			}
			return text;
		}

		/// <summary>
		/// Reads the row from Legs and converts it into ticks before rounding; with no Legs or no
		/// double value, an offset of 0 is passed on.
		/// </summary>
		public override double GetPriceValue(OrderDetails advParams)
		{
			double offset = 0.0;
			if (advParams.Legs != null)
			{
				DynProperty property = DynProperty.FindProperty(advParams.Legs, "Tr. Stop Price");
				if (property != null && property.Value is double)
				{
					if (advParams.Request != null && Utils.OffsetMode == OffsetModeView.Points)
					{
						decimal pointSize = (decimal)advParams.Request.PointSize;
						if (pointSize != decimal.Zero)
						{
							// Points mode divides by point size, e.g. 0.0025 / 0.0001 = 25; a zero
							// point size gives 0.
							offset = (double)((decimal)(double)property.Value / pointSize);
						}
						else
						{
							offset = 0.0;
						}
					}
					else if (advParams.Request != null && Utils.OffsetMode == OffsetModeView.TicksFractionalForForex && advParams.Request.AllowUseFractinalTicksForForex)
					{
						// Fractional tick mode counts tenths, e.g. 2.5 becomes 25.
						offset = (double)property.Value * 10.0;
					}
					else
					{
						offset = (double)property.Value;
					}
				}
			}
			return (double)Utils.TicksFromRoundedOffset(advParams.Request, advParams.TradingAccount, advParams.Quantity, (decimal)offset, false, false);
		}

		/// <summary>
		/// Adds one translated line chosen by whether the operation is 10001; AppendTpErrors below
		/// follows the same pattern with tp texts.
		/// </summary>
		public override void AppendSlErrors(StringBuilder allErrorMessages, int Operation, TriggerPrice? SlTriggerPrice)
		{
			if (Operation == 10001)
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.slMoreTrStopPrice"));
			}
			else
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.slLessTrStopPrice"));
			}
		}

		public override void AppendTpErrors(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
		{
			if (Operation == 10001)
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.tpLessTrStopPrice"));
			}
			else
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.tpMoreTrStopPrice"));
			}
		}

		/// <summary>
		/// Reports a floating price kind for this type.
		/// </summary>
		public override AlertLevel2 GetPriceKind()
		{
			return AlertLevel2.Float;
		}

		public override OrderTypeBase CreateNew()
		{
			return new TrailingStopOrderType();
		}
	}
}
