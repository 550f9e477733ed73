/*
 * Holds an account together with an amount, a product type and a generated order for the product.
 */
using com.TalnoNor.Trading.cache;
using App.Alerts;

namespace App.Portfolio
{
    public class AccountBalance
    {
        public Account Account { get; set; }
        public double Amount { get; set; }
        public ProductType ProductType { get; set; }
        public GeneratedOrder ProductInfo { get; set; }
    }
}
