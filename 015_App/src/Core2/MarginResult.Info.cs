using System.Collections.Generic;

namespace Core2
{
    /// <summary>
    /// The order entry's info block reads the margin answer by side: the trade's impact on margin (the side's
    /// initial requirement) and on the portfolio's funds (the same amount taken from them), the funds and the
    /// margin left after the trade. The server's margin answer carries no swap, commission or free-commission
    /// figures, so those stay empty (the block shows "---").
    /// </summary>
    public partial class MarginResult
    {
        private const int Buy = 10000;
        private const int Sell = 10001;

        public double? TaMarginBuy => GetAmount(Buy);
        public double? TaMarginSell => GetAmount(Sell);

        public double? TaCashBuy => -GetAmount(Buy);
        public double? TaCashSell => -GetAmount(Sell);

        public double? AfterTradeCashBuy => GetAmount(Buy) == null ? (double?)null : GetFundsAfterTrade(Buy);
        public double? AfterTradeCashSell => GetAmount(Sell) == null ? (double?)null : GetFundsAfterTrade(Sell);

        public double? AfterTradeMarginBuy => AfterTradeMargin(Buy);
        public double? AfterTradeMarginSell => AfterTradeMargin(Sell);

        public double? SwapBuy => null;
        public double? SwapSell => null;
        public string SwapInfo => null;

        /// <summary>The currency the account's figures are in (its default asset).</summary>
        public string BuyingPowerCurrency => account?.assetBalanceDefault?.Asset?.Name;

        public double? GetAfterTradeCash(int side) => side == Buy ? AfterTradeCashBuy : AfterTradeCashSell;

        public double? GetFreeCommission(int side) => null;

        public List<CommissionItemField> GetCommissionItemsBuy() => new List<CommissionItemField>();
        public List<CommissionItemField> GetCommissionItemsSell() => new List<CommissionItemField>();

        private double? AfterTradeMargin(int side)
        {
            double? amount = GetAmount(side);
            if (amount == null)
                return null;
            return (account?.assetBalanceDefault?.AvailableMargin ?? 0.0) - amount.Value;
        }
    }
}
