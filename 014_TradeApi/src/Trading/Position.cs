using System;
using System.Collections.Generic;
using TradeApi.Instruments;
using Runtime.Script;

namespace TradeApi.Trading
{
    public sealed partial class Position : IDisposable
    {
        CSharpScript _script;
        Account account;
        TradeApi.Instruments.Instrument instrument;

        public Account Account
        {
            get
            {
                // Created on first access and cached for this wrapper.
                if (account == null)
                {
                    account = new Account(position.CTraderAccount);
                }

                return account;
            }
        }

        public double Quantity => position.InternalQuantity;

        /// <summary>
        /// Returns the orders linked to the position.
        /// </summary>
        public List<Order> SLTPOrders
        {
            get
            {
                // Each read builds new Order wrappers. Stop-loss comes before take-profit, and the
                // list is empty when neither exists.
                var sl = position.InternalStopLossOrder != null ? new Order(position.InternalStopLossOrder, _script) : null;
                var tp = position.InternalTakeProfit != null ? new Order(position.InternalTakeProfit, _script) : null;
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
        public string ID => position.InternalId.ToString();

        /// <summary>
        /// AlgoBuilder ID of the first order that openend the position.
        /// </summary>
        public string OpenOrderID => position.Label;

        public Instrument Instrument
        {
            get
            {
                if (instrument == null)
                {
                    instrument = Instrument.InstrumentFactory(position.SymbolCode);
                }

                return instrument;
            }
        }

        public double OpenPrice => position.InternalOpenPrice;

        /// <summary>
        /// Get TimeInUtc
        /// </summary>
        public DateTime OpenTimeUtc => position.InternalOpenTime.UtcDateTime;

        public PositionSide Side => (PositionSide)position.InternalTradeType;

        public double NetPnL
        {
            get
            {
                // Indicator scripts feed the position up to the current time before profit is
                // read; other script types read it as it is.
                if (_script.ScriptCache.ScriptType == ScriptType.Indicator)
                {
                    position.FeedUntilCurrentTime();
                }
                var gross_pnl = position.InternalUnrealizedNetProfit(asCurrency: true);

                // A null net profit comes back as NaN instead of failing the cast.
                return gross_pnl == null ? double.NaN : (double)gross_pnl;
            }
        }
        public double GrossPnL
        {
            get
            {
                if (_script.ScriptCache.ScriptType == ScriptType.Indicator)
                {
                    position.FeedUntilCurrentTime();
                }
                return position.InternalGrossProfit(asCurrency: true);
            }
        }

        public ProductType ProductType => position.InternalProductType;

        public string SuperPositionId
        {
            get
            {
                // Positions that are not super positions return an empty string.
                if (!position.InternalIsSuperPosition) return string.Empty;
                return position.InternalSuperPositionId();
            }
        }

        public void ChangeProductType(ProductType productType, double amount)
        {
            // Nothing is sent when the product type already matches, so the amount is ignored
            // then.
            if (ProductType != productType)
            {
                var changeTypeEvent = position.InternalSetProductType(productType, amount);
                // The change goes through as an event queued on the backtester.
                position.InternalServerContext.Backtester.AddEvent(changeTypeEvent);
            }

        }

        #region Unwrapped

        internal Position(cAlgo.API.Position position, CSharpScript script)
        {
            this.position = position;
            _script = script;
        }

        internal cAlgo.API.Position InternalPosition => position;

        public override int GetHashCode()
        {
            // Hashes the wrapped record to stay consistent with equality; a null record gives 0.
            return position?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj)
        {
            return obj is Position pos && pos == this;
        }
        public static bool operator ==(Position pos1, Position pos2)
        {
            // Cast to object so the null checks do not call this operator again. Two wrappers are
            // equal when they hold the same position record; two nulls are equal; one null is not.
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

        ~Position()
        {
            ((IDisposable)this).Dispose();

        }

        /// <summary>
        /// Only the cached instrument is disposed; the wrapped position is left as it is.
        /// </summary>
        void IDisposable.Dispose()
        {
            _script = null;

            ((IDisposable)instrument)?.Dispose();
            account = null;
            instrument = null;
        }

        #endregion
    }
}
