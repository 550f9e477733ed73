/*
 * Plain data holder pairing a quantity and partial flag with decimal prices.
 */
namespace App.Trading.Ui
{
    public class QuantityPriceInfo
    {
        public int Quantity;
        public bool IsPartial;
        public decimal UnitPrice, TotalValue;
    }
}
