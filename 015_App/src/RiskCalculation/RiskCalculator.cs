using System;
using com.TalnoNor.Trading.util;

namespace RiskCalculation
{
    /// <summary>
    /// The money a stop loss or take profit puts at stake, as the SL/TP box shows it beside each leg.
    /// The protective orders' SL/TP box makes its risk calculator over its own inputs (new RiskCalculator(this)):
    /// that one is 018's App.Risk.RiskCalculator over App.Risk.IOrderRequest, not this class.
    /// </summary>
    public partial class RiskCalculator
    {
        /// <summary>
        /// Item1: the price distance between the price the leg is measured from and the leg's price;
        /// Item2: what the order gains or loses over that distance (quantity, contract size and the
        /// cross price applied, without its sign), in the currency the cross price leads to.
        /// </summary>
        public static Tuple<decimal, decimal> CalculatePriceRisk(PriceRiskParams parameters)
        {
            decimal distance = Math.Abs(parameters.Price - parameters.RiskPrice);
            decimal amount = Utils.CalculateRiskForOrder(parameters.Instrument, parameters.Account, parameters.AssetBalance,
                parameters.Operation, parameters.Quantity, (double)parameters.Price, parameters.Price - parameters.RiskPrice,
                parameters.ProductType, (double)parameters.CrossPrice, parameters.VolumeInLots ?? true);
            return Tuple.Create(distance, amount);
        }
    }
}
