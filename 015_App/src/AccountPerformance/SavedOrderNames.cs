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
    /// - the basket order's advanced parameters: its order type's parameters (the basket's properties, which the
    ///   ticket sends as the order's legs) with its SL/TP settings;
    /// - the order parameters' counterparts (the custom price type is the order type the advanced parameters
    ///   belong to; the legs are those parameters' list);
    /// - the order ticket as the basket-order manager: its group / one-order prompts the confirmations set on it;
    /// - the confirmation built for a basket order, its SL/TP applied with the offset mode (ApplyTo);
    /// - the context's data manager (its baskets' trading data manager), whose trading session (its selected
    ///   account) the saved orders read.
    /// </summary>
    public static class SavedOrderNames
    {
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
        }

        public static int? GetCustomPriceType(this Instruments2.OrderParameters parameters)
        {
            OrderEntry.OrderValidationContext advanced = parameters.GetAdvancedParams();
            return advanced != null && advanced.OrderTypeId != 0 ? advanced.OrderTypeId : (int?)null;
        }
        public static ArrayList GetLegs(this Instruments2.OrderParameters parameters) { return parameters.GetAdvancedParams()?.Legs; }

        extension(OrderEntry.OrderValidationContext parameters)
        {

            /// <summary>Shows the parameters' SL/TP settings on a confirmation, with the given offset mode.</summary>
            public void ApplyTo(OrderConfirmation confirmation, IInstrument instrument, OffsetModeView offsetMode)
            {
                (parameters as SavedOrderParameters)?.Brackets?.ApplyToConfirmation(confirmation, instrument, offsetMode);
            }
        }

        // The order ticket as the basket-order manager.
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

        // The context's data manager.
        extension(Charting.AppContext context)
        {
        }

        public static ClientSettings GetTradingSession(this TradingDataManager manager) { return TradeApplication.Instance?.Session; }
    }
}
