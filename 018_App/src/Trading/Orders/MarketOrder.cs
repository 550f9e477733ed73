/*
 * Defines the market order type, whose price comes from the instrument's last market-valid quote
 * rather than from an entry field. GetOrderPrices and GetBasePrice both read that quote and pick
 * the ask-side or bid-side spread price by position type. Composite instruments bypass the base
 * permission check. Stop-loss and take-profit error texts name the bid or the ask, following the
 * trigger price chosen for the protective order.
 */
using System.Collections;
using System.Text;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    public class MarketOrder : OrderTypeBase
    {
        public override int OrderTypeId => 10031;

        public MarketOrder() => AddOrderEntryProperty();

        /// <summary>
        /// No field depends on another for this type, so an empty list is returned.
        /// </summary>
        public override ArrayList UpdateDependentProperties(bq.OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams) => new ArrayList();

        /// <summary>
        /// Composite instruments are always allowed; every other instrument falls through to the
        /// base rules.
        /// </summary>
        public override bool IsOrderTypeAllowed(AdvancedParams advancedParams) => advancedParams.Instrument is CompositeInstrument ? true : base.IsOrderTypeAllowed(advancedParams);

        /// <summary>
        /// With UseStopPrice the original price is used, otherwise the last price, since no entry
        /// field feeds this type.
        /// </summary>
        public override decimal ComputeOrderVolume(AdvancedParams advancedParams) => !advancedParams.UseStopPrice ? advancedParams.LastPrice : advancedParams.OriginalPrice;

        public override void GetOrderPrices(AdvancedParams advancedParams, out decimal price, out decimal? stopPrice)
        {
            // A market order never carries a stop price.
            stopPrice = null;
            Account account = advancedParams.Account;
            TradingInstrument chart = advancedParams.Instrument;
            Quote1Message quote1Message = chart?.GetLastQuote(QuoteValid.ValidForMarket);
            // PositionType 10000 takes the ask-side spread price and any other value the bid side.
            // The result passes through Utils.ReplaceNaN before the decimal cast, because casting
            // NaN to decimal throws. Without a quote the price is 0.
            if (quote1Message != null)
                price = (decimal)Utils.ReplaceNaN(advancedParams.PositionType == 10000 ? quote1Message.AskSpread(account, chart) : quote1Message.BidSpread(account, chart));
            else
                price = 0.0M;
        }

        public override string GetOrderDescription(hr.OrderMessage baseMessage)
        {
            TradingInstrument chart = baseMessage.Instrument;
            // A missing price becomes NaN and prints as "AdditionalProperty.price:-; ".
            double num = baseMessage.Price ?? double.NaN;
            string attrsWithOrder = "AdditionalProperty.price";
            // A LimitOrderMessage with Precision prints up to ten raw decimals. Other messages use
            // the instrument's formatting, or ToString when there is no instrument.
            if (!double.IsNaN(num))
                attrsWithOrder = baseMessage is hr.LimitOrderMessage limitMessage && limitMessage.Precision.HasValue
                    ? attrsWithOrder + $":{num.ToString("0.##########")}; "
                    : attrsWithOrder + $":{chart?.formatPrice(num) ?? num.ToString()}; ";
            else
                attrsWithOrder += ":" + "-" + "; ";
            return attrsWithOrder;
        }

        public override double GetBasePrice(AdvancedParams advParams)
        {
            TradingInstrument chart = advParams.Instrument;
            Quote1Message quote1Message = chart?.GetLastQuote(QuoteValid.ValidForMarket);
            // Unlike GetOrderPrices, this selects the bid side only for PositionType 10001 and the
            // ask side for every other value. NaN is returned when there is no quote.
            if (quote1Message == null)
                return double.NaN;
            if (advParams.PositionType == 10001)
            {
                double num = quote1Message.BidSpread(advParams.Account, chart);
                // The decimal round-trip is skipped for NaN, because casting NaN to decimal
                // throws.
                return double.IsNaN(num) ? double.NaN : (double)(decimal)num;
            }
            double num1 = quote1Message.AskSpread(advParams.Account, chart);
            return double.IsNaN(num1) ? double.NaN : (double)(decimal)num1;
        }

        public override void AppendSlError(StringBuilder allErrorMessages, int Operation, TriggerPrice? SlTriggerPrice)
        {
            // With a trigger price, 10001 gives slMoreAsk for Ask and slMoreBid for any other
            // trigger; other operations give slLessBid for Bid and slLessAsk otherwise. Without a
            // trigger, 10001 defaults to the ask text and other operations to the bid text.
            if (SlTriggerPrice.HasValue)
            {
                if (Operation == 10001)
                {
                    allErrorMessages.AppendLine(SlTriggerPrice.Value == TriggerPrice.Ask ? bq.Localizer.GetString("general.trading.slMoreAsk") : bq.Localizer.GetString("general.trading.slMoreBid"));
                    return;
                }
                allErrorMessages.AppendLine(SlTriggerPrice.Value == TriggerPrice.Bid ? bq.Localizer.GetString("general.trading.slLessBid") : bq.Localizer.GetString("general.trading.slLessAsk"));
            }
            else if (Operation == 10001)
                allErrorMessages.AppendLine(bq.Localizer.GetString("general.trading.slMoreAsk"));
            else
                allErrorMessages.AppendLine(bq.Localizer.GetString("general.trading.slLessBid"));
        }

        public override void AppendTpError(StringBuilder allErrorMessages, int Operation, TriggerPrice? TpTriggerPrice)
        {
            // Same shape as the stop-loss case with the direction swapped: 10001 gives tpLessAsk
            // or tpLessBid, and other operations give tpMoreBid or tpMoreAsk. Without a trigger
            // they default to ask and bid respectively.
            if (TpTriggerPrice.HasValue)
            {
                if (Operation == 10001)
                {
                    allErrorMessages.AppendLine(TpTriggerPrice.Value == TriggerPrice.Ask ? bq.Localizer.GetString("general.trading.tpLessAsk") : bq.Localizer.GetString("general.trading.tpLessBid"));
                    return;
                }
                allErrorMessages.AppendLine(TpTriggerPrice.Value == TriggerPrice.Bid ? bq.Localizer.GetString("general.trading.tpMoreBid") : bq.Localizer.GetString("general.trading.tpMoreAsk"));
            }
            else if (Operation == 10001)
                allErrorMessages.AppendLine(bq.Localizer.GetString("general.trading.tpLessAsk"));
            else
                allErrorMessages.AppendLine(bq.Localizer.GetString("general.trading.tpMoreBid"));
        }

        public override OrderTypeBase CreateCopy() => new MarketOrder();
    }
}
