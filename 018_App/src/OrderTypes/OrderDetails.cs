/*
 * Carries the settings of one order as a mutable bag. It holds flags for stop-loss, take-profit,
 * trailing, break-even, OCO, reduce-only and partial behind plain properties. It also holds
 * optional stop and take-profit triggers, plus public fields for instrument, account, quantity,
 * routing, amounts and free-text labels. It contains no logic, and nothing here checks that flags
 * or values agree with each other.
 */
#region

using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.cache;
using System.Collections;

#endregion

namespace OrderTypes
{
    public class OrderDetails
    {
        #region

        private bool isStopLoss;
        private bool isTakeProfit;
        private bool isTrailing;
        private bool isBreakEven;
        private bool isOcoLinked;
        private bool isReduceOnly;
        private bool isPartial;
        private AlertKind triggers;
        /// <summary>
        /// Being nullable, null means no stop trigger is set, and null is the starting value; the
        /// take-profit trigger works the same way.
        /// </summary>
        private TriggerPrice? stopTrigger;
        private TriggerPrice? takeProfitTrigger;

        #endregion

        #region

        public bool IsStopLoss
        {
            get { return isStopLoss; }
            set { isStopLoss = value; }
        }

        public bool IsTakeProfit
        {
            get { return isTakeProfit; }
            set { isTakeProfit = value; }
        }

        public bool IsTrailing
        {
            get { return isTrailing; }
            set { isTrailing = value; }
        }

        public bool IsBreakEven
        {
            get { return isBreakEven; }
            set { isBreakEven = value; }
        }

        public bool IsOcoLinked
        {
            get { return isOcoLinked; }
            set { isOcoLinked = value; }
        }

        public bool IsReduceOnly
        {
            get { return isReduceOnly; }
            set { isReduceOnly = value; }
        }

        public bool IsPartial
        {
            get { return isPartial; }
            set { isPartial = value; }
        }

        public AlertKind Triggers
        {
            get { return triggers; }
            set { triggers = value; }
        }

        public TriggerPrice? StopTrigger
        {
            get { return stopTrigger; }
            set { stopTrigger = value; }
        }

        public TriggerPrice? TakeProfitTrigger
        {
            get { return takeProfitTrigger; }
            set { takeProfitTrigger = value; }
        }

        #endregion

        #region

        public IInstrument Request;
        public Account TradingAccount;
        public int Quantity;
        /// <summary>
        /// Starts true, while IsEnabled, IsConfirmed and IsHedged start false.
        /// </summary>
        public bool IsActive = true;
        public string Symbol;

        public string TradableId;
        public string Route;
        public Trading.Orders.OrderTemplate TimeInForce;
        public bool IsEnabled;
        public SpreadSettings PriceSource;

        /// <summary>
        /// Defaults to 1.0 so that an untouched instance scales by one rather than by zero.
        /// </summary>
        public double Multiplier = 1.0;
        /// <summary>
        /// These text fields start empty rather than null, so reads need no null check unless a
        /// caller assigns null.
        /// </summary>
        public string Comment = string.Empty;
        public string Note = string.Empty;
        public string Tag = string.Empty;
        public string Reference = string.Empty;
        public string ExternalId = string.Empty;
        public string ClientId = string.Empty;
        public string Status = string.Empty;
        public string Description = string.Empty;
        public string Memo = string.Empty;
        public string Label = string.Empty;
        public bool IsConfirmed;
        public decimal Commission;
        public decimal Margin;
        public decimal Fee;
        public decimal Adjustment;
        public double Ratio;
        public bool IsHedged;
        /// <summary>
        /// Stays null until a caller assigns a list. Its elements are untyped objects that need a
        /// cast when read.
        /// </summary>
        public ArrayList Legs;
        public bool IsVisible = true;
        public int Priority;

        #endregion
    }
}
