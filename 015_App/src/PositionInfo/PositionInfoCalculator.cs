using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;

namespace PositionInfo
{
    /// <summary>
    /// The figures of the position strip, worked out from the open positions of one instrument (the strip's
    /// current instrument, its route included) in one account (the strip's account): the long and short
    /// quantities and the net quantity in lots, the average open price, the break-even price of the net
    /// position, and the profit in the account currency and in ticks. With no instrument, no account or no
    /// position every figure is null (the items then show "---").
    /// </summary>
    public class PositionInfoCalculator
    {
        public IInstrument instrument;
        public decimal? totalLongQty;
        public decimal? totalShortQty;
        public double? NetQty;
        public double? AvgPrice;
        public double? BEPrice;
        public double? PL;
        public double? PLinTicks;

        /// <summary>The asset the profit is counted in (the positions' asset), for its price format.</summary>
        public Asset layoutProperties;

        public bool hasPositiveQty;
        public bool hasNegativeQty;

        public PositionInfoCalculator(SessionSettings sessionSettings)
        {
        }

        /// <summary>extraSettings is the account whose positions are shown (null: none).</summary>
        public void Calculate(IInstrument instrument, object extraSettings)
        {
            this.instrument = instrument;
            Account account = extraSettings as Account;
            List<OrderTypes.Position2> positions = new List<OrderTypes.Position2>();
            if (instrument != null && account != null && instrument.DataCache != null && instrument.DataCache.OpenOrdersCache != null)
            {
                positions = instrument.DataCache.OpenOrdersCache.GetPositions(instrument, account).Where(p => p != null && p.HasAmount).ToList();
            }

            if (positions.Count == 0)
            {
                totalLongQty = totalShortQty = null;
                NetQty = AvgPrice = BEPrice = PL = PLinTicks = null;
                layoutProperties = null;
                hasPositiveQty = hasNegativeQty = false;
                return;
            }

            decimal longQty = 0m, shortQty = 0m;
            double longCost = 0d, shortCost = 0d, profit = 0d, currentPrice = double.NaN;
            bool anyQuote = false;
            foreach (OrderTypes.Position2 position in positions)
            {
                if (position.Operation == 10000)
                {
                    longQty += (decimal)position.Amount;
                    longCost += position.Amount * position.Price;
                }
                else
                {
                    shortQty += (decimal)position.Amount;
                    shortCost += position.Amount * position.Price;
                }
                if (position.HasQuote)
                {
                    anyQuote = true;
                    profit += position.GetOpenValue(true);
                    if (double.IsNaN(currentPrice))
                        currentPrice = position.AveragePrice;
                }
            }

            totalLongQty = longQty;
            totalShortQty = shortQty;
            hasPositiveQty = longQty > 0m;
            hasNegativeQty = shortQty > 0m;
            double net = (double)(longQty - shortQty);
            NetQty = net;
            double all = (double)(longQty + shortQty);
            AvgPrice = all > 0 ? (longCost + shortCost) / all : (double?)null;
            // The price at which the long and the short legs together break even: the net cost over the net size.
            BEPrice = net != 0 ? (longCost - shortCost) / net : (double?)null;
            PL = anyQuote ? profit : (double?)null;
            PLinTicks = anyQuote && BEPrice.HasValue && !double.IsNaN(currentPrice)
                ? Math.Round(Pricing.PriceCalculator.TicksBetween(BEPrice.Value, currentPrice, instrument) * Math.Sign(net), 2)
                : (double?)null;
            layoutProperties = positions[0].PositionAsset;
        }
    }
}
