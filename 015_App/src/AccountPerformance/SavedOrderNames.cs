using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using OrderTypes;
using TradeHistory;

namespace AccountPerformance
{
    /// <summary>
    /// The saved orders' names for the parts of the terminal they run on (SavedOrderController):
    /// - the basket order's values by getter and setter. The saved order's "price type" is the order's type
    ///   (10034 a trailing stop whose price is an offset), its "order type" and "validity" are what the order
    ///   ticket confirms in those places (the time in force, -1 for none, and the OCO second leg), its "trigger
    ///   price" is what the ticket takes for a good-till-date time in force (11003 / 11005): the expiry date, and
    ///   its "target price" is the second (stop) price. Its advanced parameters are its order type's parameters
    ///   (the basket's properties, which the ticket sends as the order's legs) with its SL/TP settings;
    /// - the order parameters' counterparts (the custom price type is the order type the advanced parameters
    ///   belong to; the legs are those parameters' list, and a leg set on them is their advanced parameters);
    /// - the order ticket as the basket-order manager: it loads a basket order, checks it against the session
    ///   (Prepare), asks its confirmations and places it (Submit); its busy and status events are the manager's
    ///   connection-state and error handlers, its group / one-order prompts the confirmations set on it;
    /// - the confirmation built for a basket order (Utils.CreateOrderRequest = CreateConfirmation, its SL/TP
    ///   applied with the offset mode, ParamOptions), the trailing stop's price from its offset (ConvertPrice =
    ///   OffsetPriceByTicks), and the order a confirmation is for (ToOrder);
    /// - the context's data manager (its baskets' trading data manager), whose instrument cache, trading session
    ///   (its selected account) and account list the saved orders read.
    /// </summary>
    public static class SavedOrderNames
    {
        public static void SetPriceType(this BasketOrder order, int type) { order.OrderType = type; }
        public static int GetOrderType(this BasketOrder order) { return order.TimeInForce; }
        public static void SetOrderType(this BasketOrder order, int type) { order.TimeInForce = type; }
        public static ConditionSet GetValidity(this BasketOrder order) { return order.StopSettings; }
        public static void SetSide(this BasketOrder order, int side) { order.Operation = side; }
        public static void SetDisclosedQuantity(this BasketOrder order, double quantity) { order.DisclosedQty = quantity; }
        public static void SetPrice(this BasketOrder order, double price) { order.Price = price; }
        public static void SetTargetPrice(this BasketOrder order, double price) { order.StopPrice = price; }
        public static DateTime GetTriggerPrice(this BasketOrder order) { return order.ExpiryDate; }
        public static void SetTriggerPrice(this BasketOrder order, DateTime expiry) { order.ExpiryDate = expiry; }
        public static void SetAccount(this BasketOrder order, string account) { order.Account = account; }

        extension(BasketOrder order)
        {
            /// <summary>The order type's parameters the basket order carries, with its SL/TP settings.</summary>
            public OrderEntry.OrderValidationContext AdvancedParams
            {
                get
                {
                    if (order.advancedOrdersParameters == null && order.SlTpHolder == null)
                    {
                        return null;
                    }
                    return new SavedOrderParameters(order.SlTpHolder)
                    {
                        Legs = order.advancedOrdersParameters,
                        Request = order.Instrument,
                        OrderTypeId = order.OrderType
                    };
                }
                set
                {
                    order.advancedOrdersParameters = value?.Legs;
                    if (value is SavedOrderParameters saved)
                    {
                        order.SlTpHolder = saved.Brackets;
                    }
                }
            }

            /// <summary>The order's legs: its order type's parameters (the basket's properties).</summary>
            public ArrayList Legs
            {
                get { return order.advancedOrdersParameters; }
                set { order.advancedOrdersParameters = value; }
            }
        }

        public static void SetPriceType(this Instruments2.OrderParameters parameters, int type) { parameters.SetOrderType(type); }
        public static int? GetCustomPriceType(this Instruments2.OrderParameters parameters)
        {
            OrderEntry.OrderValidationContext advanced = parameters.GetAdvancedParams();
            return advanced != null && advanced.OrderTypeId != 0 ? advanced.OrderTypeId : (int?)null;
        }
        public static DateTime? GetTriggerPrice(this Instruments2.OrderParameters parameters) { return parameters.GetExpireTime(); }
        public static void SetTriggerPrice(this Instruments2.OrderParameters parameters, DateTime? expiry) { parameters.SetExpirationDate(expiry); }
        public static ArrayList GetLegs(this Instruments2.OrderParameters parameters) { return parameters.GetAdvancedParams()?.Legs; }
        public static void SetLeg(this Instruments2.OrderParameters parameters, OrderEntry.OrderValidationContext leg) { parameters.SetAdvancedParams(leg); }

        extension(OrderEntry.OrderValidationContext parameters)
        {

            /// <summary>Shows the parameters' SL/TP settings on a confirmation, with the given offset mode.</summary>
            public void ApplyTo(OrderConfirmation confirmation, IInstrument instrument, OffsetModeView offsetMode)
            {
                (parameters as SavedOrderParameters)?.Brackets?.ApplyToConfirmation(confirmation, instrument, offsetMode);
            }
        }

        // The order ticket as the basket-order manager.
        public static void AddConnectionStateHandler(this OrderTicket ticket, Action<bool> handler) { ticket.BusyChanged += handler; }
        public static void RemoveConnectionStateHandler(this OrderTicket ticket, Action<bool> handler) { ticket.BusyChanged -= handler; }
        public static void AddErrorHandler(this OrderTicket ticket, Action<string> handler) { ticket.StatusChanged += handler; }
        public static void RemoveErrorHandler(this OrderTicket ticket, Action<string> handler) { ticket.StatusChanged -= handler; }

        /// <summary>The group prompt the ticket asks (set once: setting the same prompt again changes nothing).</summary>
        public static void SetGroupConfirmation(this OrderTicket ticket, Func<List<GroupOperation>, AccountGroup, string, bool> confirmation)
        {
            ticket.GroupConfirmHandler -= confirmation;
            ticket.GroupConfirmHandler += confirmation;
        }

        /// <summary>The one-order prompt the ticket asks for each account of a group (set once, as above).</summary>
        public static void SetOrderConfirmation(this OrderTicket ticket, Func<List<GroupOperation>, GroupOperation, InstrumentDescription, double, double, int, int, DateTime, double, ProductType, bool> confirmation)
        {
            ticket.GroupOrderHandler -= confirmation;
            ticket.GroupOrderHandler += confirmation;
        }

        public static void SetConfirmationEnabled(this OrderTicket ticket, bool enabled) { ticket.ConfirmAlways = enabled; }
        public static void SetConvertedPrice(this OrderTicket ticket, double? price) { ticket.TrailingStopPrice = price; }
        public static void SetPlacedFrom(this OrderTicket ticket, Charting.ActiveTradeManager.PlacedFrom placedFrom) { ticket.Origin = placedFrom; }

        extension(Utils)
        {

            public static OffsetModeView ParamOptions => Utils.OffsetMode;
        }

        // The context's data manager.
        extension(Charting.AppContext context)
        {
        }

        public static ClientSettings GetTradingSession(this TradingDataManager manager) { return TradeApplication.Instance?.Session; }
    }
}
