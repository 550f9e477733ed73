/*
 * Order message whose constructor presets Side to AnyPrice, while every other field keeps the base
 * defaults.
 */
using Charting;

namespace App.Messages
{
    public class DefaultSideOrderMessage : OrderMessageBase
    {
        public DefaultSideOrderMessage()
        {
            Side = new ActiveTradeManager.OrderRequestKind?(ActiveTradeManager.OrderRequestKind.AnyPrice);
        }
    }
}
