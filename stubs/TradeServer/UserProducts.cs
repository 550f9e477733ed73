// Stand-in for the broker's trading server: the market data products of one user. It offers one product, the
// live data of its route's exchange (the quotes, depth and trades of every instrument it sends), which a user
// holds from the first logon on: a logon gets the product (125, with its price level: group 93, the exchange,
// live data) and the user's approved subscription to it (129), as the terminal's product entitlements read
// them (the gainers/losers list and the heatmap show the instruments they cover, and the dividends calendar
// lists their exchanges). The subscriptions are kept while the stand-in runs.
using System;
using System.Collections.Generic;
using FieldModel;

namespace TradeServer
{
    internal class UserProducts
    {
        private const int LiveDataId = 1;
        // The product's kind as the terminal numbers them (ProductKind: a single product), its price level's
        // basis (InstrumentFilter.FilterKind: by exchange), and an entitlement request's type (subscribe) and
        // status (approved).
        private const byte SingleProduct = 0;
        private const byte ByExchange = 0;
        private const byte Subscribe = 0;
        private const byte Approved = 1;
        // Its fees a month, professional and non-professional, in the account's currency (the asset id 1, USD).
        private const double ProFee = 25, NonProFee = 5;
        private const int CurrencyAssetId = 1;

        private static readonly Dictionary<string, UserProducts> users = new Dictionary<string, UserProducts>();
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly ProtocolFields f = ProtocolFields.Instance;
        // The products the user holds, with the time of the subscription.
        private readonly Dictionary<int, DateTime> subscribed = new Dictionary<int, DateTime>();

        public static UserProducts Of(string login)
        {
            lock (users)
            {
                if (!users.TryGetValue(login, out UserProducts user))
                {
                    users[login] = user = new UserProducts();
                    user.subscribed[LiveDataId] = DateTime.UtcNow;
                }
                return user;
            }
        }

        /// <summary>
        /// The products (125) and the user's subscriptions to them (129), as a logon gets them.
        /// </summary>
        public List<FieldSet> Snapshot()
        {
            List<FieldSet> messages = new List<FieldSet>();
            FieldSet product = TradingAccount.Message(125, -1);
            product.SetInt(f.FieldProductId, LiveDataId);
            product.SetString(f.Name, Market.RouteName + " live data");
            product.SetString(f.Description, "Live quotes, depth and trades of " + Market.RouteName);
            product.SetString(f.FieldProductCategory, "Market data");
            product.SetInt(f.FieldCurrencyId, CurrencyAssetId);
            product.SetDouble(f.FieldProductProPrice, ProFee);
            product.SetDouble(f.FieldProductNonProPrice, NonProFee);
            product.SetBool(f.FieldProductHasDocuments, false);
            product.SetByte(f.ProductType, SingleProduct);
            product.SetBool(f.FieldProductIsDefault, true);
            product.SetBool(f.FieldIsActive, true);
            // Its price level: every instrument of the route's exchange, live (not delayed; level 1, depth and
            // trades).
            FieldSet level = new FieldSet(93);
            level.SetByte(f.FieldProductBasisType, ByExchange);
            level.SetValue(f.FieldTradingExchanges, new List<string> { Market.RouteName });
            level.SetBool(f.FieldIsDataSource, true);
            level.SetBool(f.IsDelay, false);
            level.SetBool(f.FieldIsSnapshot, false);
            level.SetBool(f.FieldIsL1, true);
            level.SetBool(f.FieldIsMd, true);
            level.SetBool(f.FieldIsL3, true);
            product.AddGroup(level);
            messages.Add(product);

            lock (subscribed)
            {
                foreach (KeyValuePair<int, DateTime> held in subscribed)
                {
                    FieldSet answer = TradingAccount.Message(129, -1);
                    answer.SetInt(f.FieldProductId, held.Key);
                    answer.SetByte(f.FieldProductRequestType, Subscribe);
                    answer.SetByte(f.FieldProductRequestStatus, Approved);
                    answer.SetLong(f.FieldProductRequestTime, (held.Value.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond);
                    answer.SetBool(f.ResponceEnd, true);
                    messages.Add(answer);
                }
            }
            return messages;
        }
    }
}
