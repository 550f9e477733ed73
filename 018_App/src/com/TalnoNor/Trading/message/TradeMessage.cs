/*
 * A serializable Message with code 50 that describes one trade. It holds ids, the account, amount,
 * price, commission, rebates, profit and loss, time, side, route, order type and position details.
 * Commission, rebates and PnL each have a CrossPrice form, which is the stored value multiplied by
 * OpenCrossPrise. CopyMessageTo copies the base fields and then a listed set of the trade fields
 * onto another trade message. CreateFrom builds a trade from a PositionMessage and substitutes an
 * order id or a time when the position's value is empty or before 2000.
 */
using System;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;

namespace com.TalnoNor.Trading.message
{
    [Serializable]
    public class TradeMessage : Message
    {
        private string FTradeId;
        private string FOrderId;
        public string TradableId;
        private string FAccountId;
        private double FAmount;
        private double FPrice;
        private double FComission;
        private double FRebates;
        private double FPnL;
        private DateTime FTime;
        private string FExtId;
        private int FBuySell;
        public int RouteId;
        private double externalPrice;
        /// <summary>
        /// Exchange starts as empty text rather than null, as CounterOrderID does.
        /// </summary>
        private string FExchange = "";
        private int FOrderType;
        private string positionID;
        private double lastPositionAmount;
        public string CounterOrderID = "";
        private string externalOrderId;
        private bool isClosing = false;
        /// <summary>
        /// [NonSerialized] leaves this field out of serialization, so after deserialization it
        /// holds its default, null.
        /// </summary>
        [NonSerialized]
        public App.Alerts.AdvancedParams AdvancedTradeParams = null;

        /// <summary>
        /// The trade's leverage, null when the server sends none (the trade message of the protocol
        /// has no leverage field of its own).
        /// </summary>
        public short? Leverage;

        public TradeMessage()
        {
            Code = 50;
        }

        public string TradeId
        {
            get { return FTradeId; }
            set { FTradeId = value; }
        }

        public string OrderId
        {
            get { return FOrderId; }
            set { FOrderId = value; }
        }

        public String ExecutionVenue
        {
            get;
            set;
        }

        public string AccountId
        {
            get { return FAccountId; }
            set { FAccountId = value; }
        }

        public double Amount
        {
            get { return FAmount; }
            set { FAmount = value; }
        }

        public double Price
        {
            get { return FPrice; }
            set { FPrice = value; }
        }

        public double Comission
        {
            get { return FComission; }
            set { FComission = value; }
        }
        /// <summary>
        /// For example, commission 2.5 with OpenCrossPrise 1.2 gives 3.0; while OpenCrossPrise is
        /// unset (0), this and the other CrossPrice values are 0.
        /// </summary>
        public double ComissionCrossPrice
        {
            get { return FComission * OpenCrossPrise; }
        }
        public double Rebates
        {
            get { return FRebates; }
            set { FRebates = value; }
        }
        public double RebatesCrossPrice
        {
            get { return FRebates * OpenCrossPrise; }
        }
        public double PnL
        {
            get { return FPnL; }
            set { FPnL = value; }
        }
        public double PnLCrossPrice
        {
            get { return FPnL * OpenCrossPrise; }
        }

        public DateTime Time
        {
            get { return FTime; }
            set { FTime = value; }
        }
        public string ExtId
        {
            get { return FExtId; }
            set { FExtId = value; }
        }

        public int BuySell
        {
            get { return FBuySell; }
            set { FBuySell = value; }
        }

        public double ExternalPrice
        {
            get { return externalPrice; }
            set { externalPrice = value; }
        }
        public string Exchange
        {
            get { return FExchange; }
            set { FExchange = value; }
        }
        public int OrderType
        {
            get { return FOrderType; }
            set { FOrderType = value; }
        }
        public ProductType ProductType;
        public string PositionID
        {
            get { return positionID; }
            set { positionID = value; }
        }

        public double LastPositionAmount
        {
            get { return lastPositionAmount; }
            set { lastPositionAmount = value; }
        }
        public int PositionSide
        {
            get;
            set;
        }

        public Double OpenCrossPrise
        {
            get;
            set;
        }

        public String ExternalOrderId
        {
            get { return externalOrderId; }
            set { externalOrderId = value; }
        }
        public bool IsClosing
        {
            get { return isClosing; }
            set { isClosing = value; }
        }

        /// <summary>
        /// Only the fields assigned below reach the target. Rebates, ExternalPrice, PositionID,
        /// LastPositionAmount, PositionSide, ExternalOrderId, IsClosing, ExecutionVenue,
        /// CounterOrderID and Leverage keep the target's own values.
        /// </summary>
        public override void CopyMessageTo(Message mess)
        {
            TradeMessage tmess = (mess as TradeMessage);
            base.CopyMessageTo(tmess);
            tmess.FTradeId = FTradeId;
            tmess.FOrderId = FOrderId;
            tmess.TradableId = TradableId;
            tmess.FAccountId = FAccountId;
            tmess.FAmount = FAmount;
            tmess.FPrice = FPrice;
            tmess.FComission = FComission;
            tmess.FPnL = FPnL;
            tmess.FTime = FTime;
            tmess.FExtId = FExtId;
            tmess.FBuySell = FBuySell;
            tmess.RouteId = RouteId;
            tmess.Exchange = FExchange;
            tmess.OrderType = FOrderType;
            tmess.OpenCrossPrise = OpenCrossPrise;
            tmess.AdvancedTradeParams = AdvancedTradeParams;
            tmess.ProductType = ProductType;
        }

        public static TradeMessage CreateFrom(PositionMessage posMsg)
        {
            TradeMessage tradeMsg = new TradeMessage();
            tradeMsg.AccountId = posMsg.Account;
            // The amount is stored without its sign, so -100 becomes 100; the side comes from
            // OperationType instead.
            tradeMsg.Amount = Math.Abs(posMsg.Amount.Value);
            tradeMsg.BuySell = posMsg.OperationType.Value;
            // Rebates and ExtId are set explicitly to 0 and empty text rather than left at their
            // defaults.
            tradeMsg.Rebates = 0;
            tradeMsg.ExtId = "";
            tradeMsg.Comission = posMsg.Commission.Value;
            // The trade id is built from the position object's hash code. Math.Abs throws
            // OverflowException if that hash is int.MinValue.
            tradeMsg.TradeId = Math.Abs(posMsg.GetHashCode()).ToString();
            tradeMsg.OrderId = posMsg.PositionId;
            // The fallback applies only when PositionId is exactly empty text; a null PositionId
            // is kept as the order id.
            if (tradeMsg.OrderId == "")
            {
                tradeMsg.OrderId = posMsg.OpenOrderId;
            }
            tradeMsg.Price = posMsg.OpenPrice.Value;
            tradeMsg.RouteId = posMsg.RouteId;
            tradeMsg.TradableId = posMsg.TradableId;
            tradeMsg.Time = posMsg.OpenTime.Value;
            // An open time before 2000, such as an unset DateTime with year 1, is replaced by
            // Utils.ServerUtcTime.
            if (tradeMsg.Time.Year < 2000)
            {
                tradeMsg.Time = Utils.ServerUtcTime;
            }
            tradeMsg.OpenCrossPrise = posMsg.OpenCrossPrice.Value;
            tradeMsg.ProductType = posMsg.ProductType.Value;
            return tradeMsg;
        }
    }
}
