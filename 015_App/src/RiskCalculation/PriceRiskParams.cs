using com.TalnoNor.Trading.cache;

namespace RiskCalculation
{
    /// <summary>
    /// What the SL/TP box works a leg's money risk out from (RiskCalculator.CalculatePriceRisk): the
    /// order's instrument, account, side (10000 buy, 10001 sell) and quantity, the price the leg is
    /// measured from, the cross price into the currency the risk is shown in, the leg's own price, the
    /// balance whose currency it is (none: the account's), whether the quantity is in lots (none: it
    /// is) and the product type - the values 018's Utils.CalculateRiskForOrder takes.
    /// </summary>
    public class PriceRiskParams
    {
        public PriceRiskParams(Trading.Orders.IInstrument instrument, Account account, int operation, decimal quantity, decimal price, decimal crossPrice, decimal riskPrice, AssetBalance assetBalance, bool? volumeInLots, ProductType productType)
        {
            Instrument = instrument;
            Account = account;
            Operation = operation;
            Quantity = quantity;
            Price = price;
            CrossPrice = crossPrice;
            RiskPrice = riskPrice;
            AssetBalance = assetBalance;
            VolumeInLots = volumeInLots;
            ProductType = productType;
        }

        public Trading.Orders.IInstrument Instrument { get; }
        public Account Account { get; }
        public int Operation { get; }
        public decimal Quantity { get; }
        public decimal Price { get; }
        public decimal CrossPrice { get; }
        public decimal RiskPrice { get; }
        public AssetBalance AssetBalance { get; }
        public bool? VolumeInLots { get; }
        public ProductType ProductType { get; }
    }
}
