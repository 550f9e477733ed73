using com.TalnoNor.Trading.cache;

namespace App.Panels
{
    partial class AccountDetailsPanel
    {
        /// <summary>
        /// The product type of a risk-plan row that names none (and of a key that is not composite):
        /// a value outside the enum's own, so the basket's product-type list, which lists the enum,
        /// does not show it.
        /// </summary>
        private const ProductType UnknownProductType = (ProductType)(-1);
    }

    /// <summary>The value of an account's open positions in one instrument group and in its super group.</summary>
    public class GroupPositionValue
    {
        public double SymbolGroupValue { get; set; }

        public double SuperGroupValue { get; set; }
    }

    public static class GroupPositionValueExtensions
    {
        /// <summary>
        /// The open positions of the balance's account on that route (0: any) and of that product type
        /// (UnknownProductType: any), their value (in the account's currency) summed for the instruments
        /// of the group and for those of the super group of that id; null when the balance's account
        /// is not found among the session's accounts.
        /// </summary>
        public static GroupPositionValue GetPositionValue(this AssetBalance balance, int routeId, int instrumentGroupId, ProductType productType)
        {
            Account account = FindAccount(balance);
            if (account == null || account.DataCache == null)
                return null;
            var result = new GroupPositionValue();
            var positions = account.DataCache.OpenOrdersCache?.ActivePositions;
            if (positions == null)
                return result;
            foreach (OrderTypes.Position2 position in positions.ToArray())
            {
                if (position == null || !ReferenceEquals(position.Account, account))
                    continue;
                if (routeId != 0 && position.RouteId != routeId)
                    continue;
                if ((int)productType >= 0 && position.ProductCategory != productType)
                    continue;
                var instrument = position.Instrument;
                if (instrument == null)
                    continue;
                double value = position.GetPositionValue(true);
                if (double.IsNaN(value))
                    continue;
                if (instrument.getInstrumentGroupId() == instrumentGroupId)
                    result.SymbolGroupValue += value;
                if (instrument.getInstrumentSuperGroupId() == instrumentGroupId)
                    result.SuperGroupValue += value;
            }
            return result;
        }

        private static Account FindAccount(AssetBalance balance)
        {
            var accounts = global::Charting.UserSession.Current?.GetAccountCache()?.GetAllAccounts();
            if (balance == null || accounts == null)
                return null;
            foreach (Account account in accounts)
            {
                if (account == null)
                    continue;
                if (ReferenceEquals(account.assetBalanceDefault, balance))
                    return account;
                if (balance.Asset != null && ReferenceEquals(account.GetAssetBalanceByName(balance.Asset.Name), balance))
                    return account;
            }
            return null;
        }
    }
}
