/*
 * Builds the confirmation parameters and text for OCO orders, plus a simple-order variant whose
 * text is empty. OcoOrderConfirmation.BuildConfirmationText first calls CollectParameters, which
 * takes the base table, blanks the route and sets type, time in force, side and price for both
 * legs. It then passes those values in a fixed order to the "general.trading.confirmationString"
 * template. SimpleOrderConfirmation builds its table from CollectStopParameters plus extraParams.
 */
using System.Collections.Generic;
using Charting;
using LorbeVik.Cache.Orders;

namespace OrderTypes
{
    public class OcoOrderConfirmation : OrderConfirmation
    {
        public OcoOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }

        protected override string BuildConfirmationText()
        {
            // Every key read below must be in this table, because the SortedDictionary indexer
            // throws KeyNotFoundException for a missing key; Account, Operation and Amount come
            // only from the base table.
            SortedDictionary<OrderConfirmationParameter, string> parameters =
                CollectParameters();

            // The array items are the template's positional arguments, so their order must match
            // its placeholders; Amount and the instrument are written once for each leg.
            return Localization2.TranslateWithParams("general.trading.confirmationString", new string[]
            {
                $"OCO orders {GetParameterPrefix(AccountParameter, advancedParams)} {parameters[AccountParameter]}:\n",
                $"\n{parameters[OrderConfirmationParameter.Operation]}",
                $"{parameters[OrderConfirmationParameter.OrderType]}{FormatTimeInForce(parameters)}",
                $"{parameters[OrderConfirmationParameter.Amount]}, ",
                $"{FormatInstrument(parameters)}",
                $"{GetParameterPrefix(OrderConfirmationParameter.Price, advancedParams)}",
                $"{parameters[OrderConfirmationParameter.Price]},",
                $"\n{parameters[OrderConfirmationParameter.SecondOrderOperation]}",
                $"{parameters[OrderConfirmationParameter.SecondOrderType]}{parameters[OrderConfirmationParameter.SecondOrderTif]}",
                $"{parameters[OrderConfirmationParameter.Amount]}, ",
                $"{GetParameterPrefix(OrderConfirmationParameter.Price, advancedParams)}",
                $"{parameters[OrderConfirmationParameter.SecondOrderPrice]}",
                $"{FormatInstrument(parameters)}",
                string.Empty
            }, null) + "\n" + string.Empty;
        }

        public override SortedDictionary<OrderConfirmationParameter, string> CollectParameters()
        {
            // The defaults are fixed codes and advancedParams fields: the first leg uses type
            // 10030 and takes its price from Symbol; the second leg uses type 10073, with its time
            // in force from ClientId, side from Comment and price from TradableId.
            string orderType = OrderTypeMapper.GetOrderTypeName(10030);
            string price = advancedParams.Symbol;

            string secondOrderType = OrderTypeMapper.GetOrderTypeName(10073);
            string secondOrderTif = advancedParams.ClientId;
            string secondOrderOperation = advancedParams.Comment;
            string secondOrderPrice = advancedParams.TradableId;
            // Each TimeInForce index replaces one default only when it is not -1: FourthIndex sets
            // the first type, SecondIndex the second side (translated under "general.trading."),
            // FirstIndex the second time in force in parentheses, and ThirdIndex the second type.
            if (advancedParams.TimeInForce != null)
            {
                orderType = advancedParams.TimeInForce.FourthIndex == -1 ? OrderTypeMapper.GetOrderTypeName(10030) : OrderTypeMapper.GetOrderTypeName(advancedParams.TimeInForce.FourthIndex);
                secondOrderOperation = advancedParams.TimeInForce.SecondIndex == -1 ? advancedParams.Comment : Localization2.Translate("general.trading." + ActiveTradeManager.GetOrderSideName(advancedParams.TimeInForce.SecondIndex));
                secondOrderTif = advancedParams.TimeInForce.FirstIndex == -1 ? advancedParams.ClientId : $"({ActiveTradeManager.GetTifName(advancedParams.TimeInForce.FirstIndex)})";
                secondOrderType = advancedParams.TimeInForce.ThirdIndex == -1 ? OrderTypeMapper.GetOrderTypeName(10073) : OrderTypeMapper.GetOrderTypeName(advancedParams.TimeInForce.ThirdIndex);
            }

            // The assignments below overwrite any base entries with the same keys.
            SortedDictionary<OrderConfirmationParameter, string> parameters =
                base.CollectParameters();
            parameters[OrderConfirmationParameter.Route] = string.Empty;
            //OCO orders
            parameters[OrderConfirmationParameter.OrderType] = orderType;
            parameters[OrderConfirmationParameter.Price] = price;
            parameters[OrderConfirmationParameter.SecondOrderType] = secondOrderType;
            parameters[OrderConfirmationParameter.SecondOrderTif] = secondOrderTif;
            parameters[OrderConfirmationParameter.SecondOrderOperation] = secondOrderOperation;
            parameters[OrderConfirmationParameter.SecondOrderPrice] = secondOrderPrice;
            return parameters;
        }
    }

    public class SimpleOrderConfirmation : MarketOrderConfirmation
    {
        public SimpleOrderConfirmation(OrderDetails orderTypeAdvancedParams)
            : base(orderTypeAdvancedParams)
        {
        }

        public override SortedDictionary<OrderConfirmationParameter, string> CollectParameters()
        {
            SortedDictionary<OrderConfirmationParameter, string> parameters = CollectStopParameters();

            foreach (var kvp in extraParams)
            {
                // Add throws ArgumentException if extraParams repeats a key already in the stop
                // parameters.
                parameters.Add(kvp.Key, kvp.Value);
            }

            return parameters;
        }

        protected override string BuildConfirmationText()
        {
            return string.Empty;
        }
    }
}
