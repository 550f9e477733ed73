using System;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using OrderTypes;

namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>
        /// Which of an order's two prices is asked for (ResolveOrderPrice): the order (limit)
        /// price or the stop price.
        /// </summary>
        public enum OrderPriceKind
        {
            LIMIT,
            STOP
        }

        /// <summary>
        /// The price an order's stop loss or take profit is measured from: where the order is
        /// expected to fill. A market or trailing stop order (10031, 10034) fills at the market, a
        /// buy at the ask and a sell at the bid; a stop-limit order (10033) triggers at its stop
        /// price; every other type (limit, stop, OCO ...) at its own price, or at the market when it
        /// has none yet. bid and ask are the spread-adjusted quote prices; the same base serves the
        /// stop loss and the take profit.
        /// </summary>
        public static decimal CalculatePriceForSlTpUsingRiskAmount(bool isSL, int orderType, bool isBuy, decimal bid, decimal ask, decimal price, decimal stopPrice)
        {
            decimal marketPrice = isBuy ? ask : bid;
            switch (orderType)
            {
                case OrderTypeMarket:
                case OrderTypeTrailingStop:
                    return marketPrice;
                case OrderTypeStopMarket:
                    return stopPrice > decimal.Zero ? stopPrice : marketPrice;
                default:
                    return price > decimal.Zero ? price : marketPrice;
            }
        }

        /// <summary>
        /// The money an order of volume gains or loses when the price moves by priceMovement from
        /// price (priceMovement is signed against the position, so the closing price is price -
        /// priceMovement), in the currency of assetBalance (the account's currency without one):
        /// the move times the quantity (volume in lots times the lot size when volumeInLots), the
        /// contract factor and face value multiplier, converted with crossPrice (worked out from the
        /// instrument's currency when it is not positive). The amount is returned without its sign.
        /// </summary>
        public static decimal CalculateRiskForOrder(IInstrument instrument, Account account, AssetBalance assetBalance, int operation, decimal volume, double price, decimal priceMovement, ProductType productType, double crossPrice = -1.0, bool volumeInLots = true)
        {
            if (instrument == null || account == null || double.IsNaN(price))
            {
                return decimal.Zero;
            }
            int side = (operation == SideBuy) ? 1 : -1;
            decimal quantity = volumeInLots ? volume * instrument.LotSize : volume;
            decimal closePrice = (decimal)price - priceMovement;
            decimal move = (closePrice - (decimal)price) * side;
            if (!(crossPrice > 0.0))
            {
                string currency = assetBalance?.Asset?.Name ?? account.Currency;
                crossPrice = (account.AccountType == AccountType.MultiAsset && assetBalance == null) ? 1.0
                    : (account.DataCache?.CrossPrices.GetCrossPrice(instrument.Exp2, currency) ?? 1.0);
            }
            decimal amount = move * quantity * (decimal)Position2.GetContractFactor(instrument) * (decimal)instrument.FaceValueMultiplier * (decimal)crossPrice;
            return Math.Abs(amount);
        }


        /// <summary>
        /// The category of an instrument type in the reports: "CFD" for a CFD whatever its type,
        /// else the type's name as GetInstrumentTypeName gives it ("General" for the others).
        /// </summary>
        public static string GetInstrumentCategory(InstrumentTypeEnum type, bool isCfd)
        {
            if (isCfd)
            {
                return "CFD";
            }
            switch (type)
            {
                case InstrumentTypeEnum.FOREX: return "Forex";
                case InstrumentTypeEnum.EQUITIES: return "Stock";
                case InstrumentTypeEnum.FUTURES: return "Futures";
                case InstrumentTypeEnum.OPTIONS: return "Options";
                case InstrumentTypeEnum.FORWARD: return "Forward";
                case InstrumentTypeEnum.INDICES: return "Index";
                case InstrumentTypeEnum.CRYPTO_CCY: return "Crypto ccy";
                case InstrumentTypeEnum.SPREADBET: return "Spreadbet";
                case InstrumentTypeEnum.BOND: return "Bond";
                case InstrumentTypeEnum.ETF: return "ETF";
                case InstrumentTypeEnum.TBILL: return "T-Bill";
                case InstrumentTypeEnum.SPOT: return "Spot";
                case InstrumentTypeEnum.CORPORATE: return "Corporate";
                default: return "General";
            }
        }

        /// <summary>
        /// The label of a comparing symbol in a condition table: the operator sign for the
        /// comparisons, the localized word for the text tests (as Condition.GetOperatorSymbol shows
        /// an alert's operator).
        /// </summary>
        public static string TranslateComparingSymbol(ComparingSymbols symbol)
        {
            switch (symbol)
            {
                case ComparingSymbols.Less: return "<";
                case ComparingSymbols.LessOrEqual: return "<=";
                case ComparingSymbols.More: return ">";
                case ComparingSymbols.MoreOrEqual: return ">=";
                case ComparingSymbols.Equal: return "=";
                case ComparingSymbols.NotEqual: return "!=";
                case ComparingSymbols.Contains: return Charting.Localization2.Translate("PanelSettingsScreen.Alert.Contains");
                case ComparingSymbols.NotContains: return Charting.Localization2.Translate("PanelSettingsScreen.Alert.NotContains");
                default: return string.Empty;
            }
        }
    }
}
