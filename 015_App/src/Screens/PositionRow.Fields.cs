using Position = OrderTypes.Position2;

namespace Screens
{
    partial class PositionRow
    {
        private bool isActive;
        private bool useAccountCurrency;
        private OrderTypes.Position2 tradePosition;
        private com.TalnoNor.Trading.cache.AssetBalance assetBalance;
        private double closeQuantity;
        private string currencyName;
    }
}
