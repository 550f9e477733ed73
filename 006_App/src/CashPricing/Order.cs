using System;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;
using Messages2;
using Risk;
using InstrumentModels;
using com.TalnoNor.Trading.message;
using ReferenceModels;
using PlaceOrderMessage = App.Messages.OrderRequestMessage;

namespace CashPricing
{
    internal partial class Order
    {
        #region ICloneable Members

        /// <summary>
        /// Copies every listed field; ProtectionLevel, Parent and Child are cloned so the copy does
        /// not share them, while Account and reference values are shared. AveragePrice, Notional,
        /// Exchange, Priority, Rate and Tag are not copied and keep their defaults.
        /// </summary>
        internal Order Clone()
        {
            return new Order { InstrumentName = InstrumentName, TradableId = TradableId, RouteKey = RouteKey, Quantity = Quantity, FilledQuantity = FilledQuantity, Price = Price, Revision = Revision, SourceId = SourceId, ExternalId = ExternalId, Kind = Kind, Comment = Comment, CreatedAt = CreatedAt,UpdatedAt = UpdatedAt, ProtectionLevel = (ProtectionLevels)ProtectionLevel?.Clone(), Parent = Parent?.Clone(), Child = Child?.Clone(), Currency = Currency, Commission = Commission, Multiplier = Multiplier, ExpiresAt = ExpiresAt, Strike = Strike, SettledAt = SettledAt, StopPrice = StopPrice, LimitPrice = LimitPrice, Account = Account, SubAccount = SubAccount, Leverage = Leverage, Status = Status, Margin = Margin, Fee = Fee, ProductType = ProductType, Instrument = Instrument, LotSize = LotSize, ClosePrice = ClosePrice, CloseTime = CloseTime, ExpiryTime = ExpiryTime, StopLossLimit = StopLossLimit, TakeProfitLimit = TakeProfitLimit, StopLossStatus = StopLossStatus, TakeProfitStatus = TakeProfitStatus };

        }


        /// <summary>
        /// Builds an order from a place-order request, whose fields hold what the order manager
        /// sends (amount in Price, main price in StopPrice, stop price in LimitPrice, order type
        /// in Priority, side in DisplayQuantity, expiry in ValidFrom, bound-to id in Notes).
        /// Price, StopPrice, LimitPrice, TimeInForce, DisplayQuantity and Priority must all have
        /// values, or reading .Value throws.
        /// </summary>
        internal static Order FromPlaceOrderMessage(PlaceOrderMessage placeOrderMessage)
        {
            Order orderInformation = new Order();

            orderInformation.InstrumentName = placeOrderMessage.Instrument.InstrumentName;
            orderInformation.TradableId = placeOrderMessage.Instrument.TradableId;
            // The route is looked up by instrument name, with the default route name passed as the
            // fallback argument.
            orderInformation.RouteKey = RouteNetwork.GetRouteNameByInstrument(orderInformation.InstrumentName, RouteNames.DEFAULT.ToString());
            orderInformation.Quantity = placeOrderMessage.Price.Value;
            // FilledQuantity is taken from the main price of the request.
            orderInformation.FilledQuantity = placeOrderMessage.StopPrice.Value;
            orderInformation.Price = placeOrderMessage.LimitPrice.Value;

            // For order type 10072 the main price replaces the stop price set just above, so
            // this must stay after that assignment.
            int? placeOrderMessageCondType = placeOrderMessage.Priority;
            if (placeOrderMessageCondType == 10072)
                orderInformation.Price = placeOrderMessage.StopPrice.Value;
            orderInformation.Revision = placeOrderMessage.TimeInForce.Value;
            orderInformation.Account = placeOrderMessage.Account;
            // CreatedAt holds the request's expiration date, or DateTime.MinValue when none is
            // given.
            orderInformation.CreatedAt = placeOrderMessage.ValidFrom.HasValue ? placeOrderMessage.ValidFrom.Value : DateTime.MinValue;
            orderInformation.Kind = placeOrderMessage.DisplayQuantity.Value;
            orderInformation.SourceId = placeOrderMessage.Priority.Value;
            orderInformation.Comment = placeOrderMessage.Comment;
            // A null comment becomes an empty string, so Comment is never null after this method.
            if (orderInformation.Comment == null)
            {
                orderInformation.Comment = "";
            }
            orderInformation.ExternalId = placeOrderMessage.ExchangeOrderId;
            // A missing external id becomes "-1", so ExternalId is never null after this method.
            if (orderInformation.ExternalId == null)
            {
                orderInformation.ExternalId = "-1";
            }
            // Fee is taken from the bound-to order id, 0 when absent; ProductType below 0 when
            // absent.
            orderInformation.Fee = long.TryParse(placeOrderMessage.Notes, out long linkedOrderId) ? linkedOrderId : 0;
            orderInformation.ProductType = placeOrderMessage.ProductType.HasValue ? placeOrderMessage.ProductType.Value : 0;
            return orderInformation;
        }
        #endregion

        internal string InstrumentName;
        internal string TradableId;
        internal string RouteKey;
        internal double Quantity;
        internal double FilledQuantity;
        internal double Price;
        internal int Revision;

        internal int SourceId;
        internal string ExternalId;

        internal int Kind;
        internal string Comment;
        internal DateTime CreatedAt;
        internal DateTime UpdatedAt;

        internal ProtectionLevels ProtectionLevel;

        internal Order Parent;

        internal Order Child;
        internal string Currency;
        internal double Commission;
        /// <summary>
        /// Defaults to 1 so an order that never sets a multiplier scales values unchanged.
        /// </summary>
        internal double Multiplier = 1;
        internal DateTime ExpiresAt;

        internal DateTime SettledAt;

        /// <summary>
        /// NaN marks that no strike was set.
        /// </summary>
        internal double Strike = double.NaN;

        internal double StopPrice;
        internal double LimitPrice;
        internal double AveragePrice;
        /// <summary>
        /// Object of type com.TalnoNor.Trading.cache.Account
        /// </summary>
        internal Account Account;

        internal Account SubAccount;

        internal int Leverage;

        internal OrderStatus Status;
        internal double Margin;
        internal double Fee;
        internal double Notional;
        internal string Exchange;

        internal int Priority;
        internal double Rate;
        internal string Tag;
        internal ProductType ProductType;

        #region Properties

        /// <summary>
        /// True only when Kind equals 10000.
        /// </summary>
        internal bool IsStandard => Kind == 10000;

        #endregion
    }
}
