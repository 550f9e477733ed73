/*
 * Wraps a trading-system position so scripts can read its account, quantity, linked stop-loss and
 * take-profit orders, instrument, prices, open time, side, profit and product type. The Account
 * and Instrument wrappers are built on first read and cached until Dispose clears them along with
 * the script reference. Profit reads refresh quote values first when the owning script is an
 * indicator. Equality and hashing follow the wrapped position rather than the wrapper object.
 */
using System;
using System.Collections.Generic;
using TradeApi.Instruments;
using Runtime.Script;
using ProductType = com.TalnoNor.Trading.cache.ProductType;

namespace TradeApi.Trading
{
    public sealed partial class Position : IDisposable
    {
        /// <summary>
        /// NetPnL, GrossPnL and ChangeProductType dereference this script, so they need it set and
        /// cannot be used after Dispose.
        /// </summary>
        CSharpScript _script;
        Account account;
        TradeApi.Instruments.Instrument instrument;

        public Account Account
        {
            get
            {
                // Creates the account wrapper on first read; later reads return the same object
                // until Dispose clears it.
                if (account == null)
                {
                    account = new Account(position.Account);
                }

                return account;
            }
        }

        public double Quantity => position.Amount;

        /// <summary>
        /// Returns the orders linked to the position.
        /// </summary>
        public List<Order> SLTPOrders
        {
            get
            {
                // New Order wrappers are built on every read, with stop loss first and take profit
                // second. If only a take profit exists the list has one item, and if neither
                // exists it is empty.
                var sl = position.StopLossOrder != null ? new Order(position.StopLossOrder, _script) : null;
                var tp = position.TakeProfitOrder != null ? new Order(position.TakeProfitOrder, _script) : null;
                List<Order> orders = new List<Order>();
                if (sl != null)
                    orders.Add(sl);
                if (tp != null)
                    orders.Add(tp);

                return orders;
            }
        }
        /// <summary>
        /// AlgoBuilder Position ID. Use to find the Orders that openned the position.
        /// </summary>
        public string ID => position.PositionId;

        /// <summary>
        /// AlgoBuilder ID of the first order that openend the position.
        /// </summary>
        public string OpenOrderID => position.OpenOrderId;

        public Instrument Instrument
        {
            get
            {
                if (instrument == null)
                {
                    // Uses the same lazy caching as Account, with the instrument built through the
                    // factory.
                    instrument = Instrument.InstrumentFactory(position.Instrument);
                }

                return instrument;
            }
        }

        public double OpenPrice => position.GetOpenPrice();

        /// <summary>
        /// Get TimeInUtc
        /// </summary>
        public DateTime OpenTimeUtc => position.OpenTime;

        /// <summary>
        /// The raw operation value is cast directly, so its numeric values must line up with
        /// PositionSide.
        /// </summary>
        public PositionSide Side => (PositionSide)position.Operation;

        public double NetPnL
        {
            get
            {
                // Only indicator scripts refresh quote values before the read; other project types
                // use the values as they stand.
                if (_script.ProjectType == Runtime.Shared.ProjectType.Indicator)
                {
                    position.RefreshQuoteValues();
                }
                return position.GetNetProfit(true);
            }
        }
        public double GrossPnL
        {
            get
            {
                if (_script.ProjectType == Runtime.Shared.ProjectType.Indicator)
                {
                    position.RefreshQuoteValues();
                }
                return position.GetOpenValue(true);
            }
        }

        public ProductType ProductType => position.ProductCategory;

        public string SuperPositionId
        {
            get
            {
                // Returns an empty string whenever the position has no super position, whatever id
                // is stored.
                if (!position.HasSuperPosition) return string.Empty;
                return position.SuperPositionId;
            }
        }

        public void ChangeProductType(ProductType productType, double amount)
        {
            // A request is sent only when the type differs, so asking for the current type does
            // nothing. The request carries the position id in Symbol and the amount in Price.
            if (ProductType != productType)
            {
                var changeTypeEvent = new Connections.ProductOrder { Symbol = position.PositionId, ProductKind = productType, Price = amount };
                // The change goes to the server through the strategy's order executor.
                _script.ScriptCache.DataFeed.executor.ModifyPosition(changeTypeEvent);
            }

        }

        #region Unwrapped

        internal Position(OrderTypes.Position2 position, CSharpScript script)
        {
            this.position = position;
            _script = script;
        }

        internal OrderTypes.Position2 InternalPosition => position;

        public override int GetHashCode()
        {
            // A wrapper with no wrapped position hashes to 0.
            return position?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj)
        {
            return obj is Position pos && pos == this;
        }
        public static bool operator ==(Position pos1, Position pos2)
        {
            // The casts to object keep these null checks from calling this operator again. Two
            // nulls are equal, one null is unequal, and otherwise the wrapped positions are
            // compared.
            if ((object)pos1 != null && (object)pos2 != null)
                return pos1.position == pos2.position;

            if ((object)pos1 == null && (object)pos2 == null)
                return true;

            //One of them is null
            return false;
        }

        public static bool operator !=(Position pos1, Position pos2)
        {
            return !(pos1 == pos2);

        }

        #endregion


        #region IDisposable Support

        /// <summary>
        /// The finalizer only runs the same reference-clearing cleanup as Dispose.
        /// </summary>
        ~Position()
        {
            ((IDisposable)this).Dispose();

        }

        /// <summary>
        /// The cached instrument, which Instrument handed to the caller, is only cleared; the
        /// wrapped position is left as it is.
        /// </summary>
        void IDisposable.Dispose()
        {
            _script = null;

            account = null;
            instrument = null;
        }

        #endregion
    }
}
