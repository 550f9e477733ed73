/*
 * Defines a stop-limit order type whose stop price row sits before its limit price row, both set
 * up per ticket by OrderTypeBase.ConfigurePrice. It is offered only when its name is not hidden,
 * and the ticket is not take-profit. It also needs some allowed time-in-force, a stop type and
 * type 10030 both available, and the bound-orders rule allowed, with triggers other than
 * OnlyWithSLOption4. Notification and price texts reuse the stop-limit and limit formatters.
 */
using App.Messages;
using Charting;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using System.Collections;
using System.Text;

namespace OrderTypes
{
	public class StopLimitOrderType2 : OrderTypeBase
	{
		public override int OrderTypeId
		{
			get
			{
				return 10076;
			}
		}

		public StopLimitOrderType2()
		{
			this.InitProperties();
		}

		protected override void InitProperties()
		{
			base.InitProperties();
			// Price gets SortIndex 1 and StopPrice 0, so the stop row is listed first.
			DynProperty property = OrderTypeBase.CreatePriceProperty("Price");
			property.ControlBinding = ControlBinder.Numeric;
			property.SortIndex = 1;
			base.Properties.Add(property);
			property = OrderTypeBase.CreatePriceProperty("StopPrice");
			property.ControlBinding = ControlBinder.Numeric;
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
				// Price and StopPrice get their own names and ConfigurePrice on the clone; other
				// stored keys go to the base, and unknown keys return null.
				if (!(key == "Price"))
				{
					if (!(key == "StopPrice"))
					{
						result = base.GetProperty(key, advancedParams);
					}
					else
					{
						result.LocalizedName = Charting.Localization2.Translate("panel.newOrderEntry.stopPricePanel");
						OrderTypeBase.ConfigurePrice(result, advancedParams);
					}
				}
				else
				{
					result.LocalizedName = Charting.Localization2.Translate("panel.newOrderEntry.limitPricePanel");
					OrderTypeBase.ConfigurePrice(result, advancedParams);
				}
			}
			return result;
		}

		public override ArrayList GetDependentProperties(DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams)
		{
			return new ArrayList();
		}

		/// <summary>
		/// Returns false without a request or account. Otherwise it returns true at the first entry
		/// of ActiveTradeManager.TifValues that OrderTicket.IsTifAllowed accepts for this id.
		/// </summary>
		private bool IsAnyTifAllowed(OrderDetails advancedParams, int id)
		{
			bool result;
			if (advancedParams.Request == null)
			{
				result = false;
			}
			else if (advancedParams.TradingAccount == null)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < ActiveTradeManager.TifValues.Length; i++)
				{
					if (OrderTicket.IsTifAllowed(advancedParams.Request, ActiveTradeManager.TifValues[i], id))
					{
						return true;
					}
				}
				result = false;
			}
			return result;
		}

		public override bool IsAvailable(OrderDetails advancedParams)
		{
			string orderTypeName = this.OrderTypeName;
			bool result;
			if (Charting.Localization2.IsHiddenLocale(orderTypeName))
			{
				result = false;
			}
			else if (advancedParams.IsTakeProfit)
			{
				result = false;
			}
			else
			{
				// Which stop type id must be available depends on Utils.IsHeartbeatOk: 10033 when
				// it holds, 10073 otherwise.
				int stopTypeId = Utils.IsHeartbeatOk ? 10033 : 10073;
				bool tifAllowed = this.IsAnyTifAllowed(advancedParams, this.OrderTypeId);
				bool stopAvailable = base.IsAvailable(stopTypeId, advancedParams.Request, true);
				bool limitAvailable = base.IsAvailable(10030, advancedParams.Request, true);
				bool bothAvailable = stopAvailable && limitAvailable;
				bool allowed = tifAllowed && bothAvailable;
				result = (allowed && OrderTypeBase.IsRuleAllowed(advancedParams.TradingAccount, "FUNCTION_BINDEDORDERS") && advancedParams.Triggers != AlertKind.OnlyWithSLOption4);
			}
			return result;
		}

		public override decimal GetPrice(OrderDetails advancedParams)
		{
			decimal result;
			// Confirmed tickets are priced from the stop price (Adjustment), and unconfirmed ones from Fee.
			if (advancedParams.IsConfirmed)
			{
				result = advancedParams.Adjustment;
			}
			else
			{
				result = advancedParams.Fee;
			}
			return result;
		}

		public override PriceBounds GetSpreads(OrderDetails advancedParams)
		{
			// High and Low both equal Fee, so the bounds have zero width.
			return new PriceBounds
			{
				High = advancedParams.Fee,
				Low = advancedParams.Fee
			};
		}

		public override string GetOpenNotificationText(OrderMessageBase baseMessage)
		{
			return StopLimitOrderType.FormatStopText(baseMessage);
		}

		public override string FormatAdditionalProperty(OrderMessageBase pTable)
		{
			return LimitOrderType.FormatPriceText(pTable);
		}

		public override void AppendSlErrors(StringBuilder allErrorMessages, int Operation, TriggerPrice? SlTriggerPrice)
		{
			// Adds one translated line: operation 10001 gets the slMoreLimitPrice text, any other
			// operation the slLessLimitPrice text; AppendTpErrors mirrors this with tp texts.
			if (Operation == 10001)
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.slMoreLimitPrice"));
			}
			else
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.slLessLimitPrice"));
			}
		}

		public override void AppendTpErrors(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
		{
			if (Operation == 10001)
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.tpLessLimitPrice"));
			}
			else
			{
				allErrorMessages.AppendLine(Charting.Localization2.Translate("general.trading.tpMoreLimitPrice"));
			}
		}

		public override OrderTypeBase CreateNew()
		{
			return new StopLimitOrderType2();
		}
	}
}
