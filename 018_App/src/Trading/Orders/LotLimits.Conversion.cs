using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    public static partial class LotLimits
    {
        /// <summary>
        /// The value of one lot in the account's currency, by which the quantity box turns a money amount into
        /// lots: the instrument's last price x its lot size x contract factor x face value multiplier x the cross
        /// price from its quote currency to the account's (1 without a data cache), as Utils.CalculateRiskForOrder
        /// values a price move. NaN when there is no price.
        /// </summary>
        public static double GetConversionPrice(Account account, Trading.Orders.IInstrument instrument, ProductType productType)
        {
            if (instrument == null)
                return double.NaN;
            double price = instrument.Level1 != null ? instrument.Level1.getLastPrice(account) : double.NaN;
            if (double.IsNaN(price))
                return double.NaN;
            double crossPrice = account?.DataCache?.CrossPrices.GetCrossPrice(instrument.Exp2, account.Currency) ?? 1.0;
            return price * instrument.LotSize * OrderTypes.Position2.GetContractFactor(instrument) * instrument.FaceValueMultiplier * crossPrice;
        }
    }
}
