using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using OrderRequestMessage = App.Messages.OrderRequestMessage;
using OrderResult = Connections.OrderResult;

namespace Screens
{
    /// <summary>
    /// The registrations the main window makes at start on classes of the lower layers: the trading actions (place an
    /// order, close all positions, close one position) and the settings' value applier. Each keeps what it is given;
    /// a second call replaces it.
    /// </summary>
    internal static class MainFormStartupNames
    {
        private static Func<OrderRequestMessage, OrderResult> placeOrder;
        private static Action<bool, List<OrderTypes.PositionBase>, List<InstrumentDescription>, List<Account>> closeAllPositions;
        private static Action<OrderTypes.Position2> closePosition;
        private static Action<object, object> valueApplier;

        extension(TradingServices.TradeActions)
        {
            public static void Register(Func<OrderRequestMessage, OrderResult> placeOrderHandler,
                Action<bool, List<OrderTypes.PositionBase>, List<InstrumentDescription>, List<Account>> closeAllPositionsHandler,
                Action<OrderTypes.Position2> closePositionHandler)
            {
                placeOrder = placeOrderHandler;
                closeAllPositions = closeAllPositionsHandler;
                closePosition = closePositionHandler;
            }
        }

        extension(ChartStyles.PropertyItem)
        {
            /// <summary>How a setting's value is put into its choice box (box, value).</summary>
            public static Action<object, object> ValueApplier
            {
                get { return valueApplier; }
                set { valueApplier = value; }
            }
        }
    }
}
