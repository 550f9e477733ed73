/*
 * Holds the settings of one emulated trading account and turns them into an account request for
 * the trade server emulator. The constructor pushes the default property list through callBack,
 * which copies each value into fields and rebuilds the asset entries. Properties returns the
 * current values in the same shape, so an editor can read them, change them and pass them back to
 * callBack. Request and CalculateNormalizedBalance both read the asset entries that the last
 * callBack built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace App.Trading.Calc
{
    class AccountSettings : IDataProvider
    {
        internal string Login => login;
        /// <summary>
        /// Joins login and pin with a colon, so "trader1" with the default pin gives "trader1:1".
        /// </summary>
        internal string FullKey => login + ":" + pin;

        /// <summary>
        /// Uses "1" as the pin when none is given.
        /// </summary>
        internal AccountSettings(string login, TradeServerEmulator owner) : this(login, "1", owner)
        {
        }
        /// <summary>
        /// Fields are filled by callBack before the instance is stored in owner.Users. An earlier
        /// account with the same login is replaced there.
        /// </summary>
        internal AccountSettings(string login, string pin, TradeServerEmulator owner){
            this.login = login;
            this.pin = pin;
            callBack(DefaultProperties);
            owner.Users[login] = this;
        }

        /// <summary>
        /// Builds a new request on each read, so it always reflects the latest callBack values.
        /// </summary>
        internal AccountRequest Request
        {
            get
            {
                var request = new AccountRequest();
                request.SetPin(pin);
                request.SetAccountId(Login);
                request.SetCurrency(TradingConstants.Currency.USD);
                request.SetStatus(1);
                request.SetGroupId(1);
                // Turns the leverage ratio into a margin percentage: leverage 100 gives 100.0 /
                // 100 = 1.0, and leverage 50 gives 2.0. Double division is used, so the result is
                // never truncated.
                request.SetInitialMarginRate(100.0 / leverageRatio);
                request.SetMaintenanceMarginRate(100.0 / leverageRatio);
                request.SetMaxLossLevel(maxLossPercent);
                request.SetPassword(pin);
                request.SetLogin(Login);
                if (isMultiAsset)
                {
                    request.SetAccountType(AccountType.MULTI_ASSET);
                    request.SetAssets(assets);
                }
                else
                {
                    request.SetAccountType(AccountType.SIMPLE);
                    request.SetAssets(assets);
                    // Relies on callBack having left exactly one entry in assets in simple mode.
                    // It writes currentBalance into that shared entry after the list has been
                    // handed to the request.
                    assets[0].SetBalance(currentBalance);
                }
                var session = ClientSession.GetInstance();
                // Leaves the name fields unset when there is no client session or current account.
                Account account = session != null ? session.Terminal.GetAccountManager().GetCurrentAccount() : null;
                if (account != null)
                {
                    request.SetFirstName(account.FirstName);
                    request.SetLastName(account.LastName);
                }
                request.SetEmail("");
                request.SetPhone("");
                return request;
            }
        }
        /// <summary>
        /// Mirrors DefaultProperties item for item, with current field values in place of defaults.
        /// Both lists leave out propertyNames[1], so MarginSize changes only when a caller supplies
        /// a margin item itself.
        /// </summary>
        public ArrayList Properties {
            get {
                ArrayList list = new ArrayList();
                var balance = new PropertyItem(propertyNames[0], currentBalance, 1, "property.appearance");
                balance.SetStep(1);
                balance.SetDecimalPlaces(2);
                list.Add(balance);
                balance = new PropertyItem(propertyNames[2], brokerageFee, 1, "property.appearance");
                balance.Order = 4;
                balance.SetStep(1);
                balance.SetDecimalPlaces(2);
                list.Add(balance);
                var struc = new PropertyItem(propertyNames[3], chargeByLot, 60, "property.appearance", new string[] { "Lot", "Deal" });
                struc.Order = 3;
                list.Add(struc);
                var maxLoss = new PropertyItem(propertyNames[4], maxLossPercent, 0, "property.appearance");
                maxLoss.SetMinimum(0.0);
                maxLoss.SetMaximum(100.0);
                list.Add(maxLoss);
                var leverage = new PropertyItem(propertyNames[5], leverageRatio, 0, "property.appearance");
                list.Add(leverage);
                var multiAsset = new PropertyItem(propertyNames[6], isMultiAsset, 4, "property.appearance");
                list.Add(multiAsset);
                var dict = new PropertyItem(propertyNames[7], assetBalances, 52, "property.appearance");
                list.Add(dict);
                return list;
            }
        }

        /// <summary>
        /// Builds a fresh list on each read, so callers may change it freely. Because the default
        /// commission item is false, a new account ends up with chargeByLot false despite the
        /// field's initializer. Max loss and leverage are boxed ints, which matches the (int) casts
        /// in callBack.
        /// </summary>
        internal static ArrayList DefaultProperties
        {
            get
            {
                ArrayList list = new ArrayList();
                var balance = new PropertyItem(propertyNames[0], 10000.0, 1, "property.appearance");
                balance.SetStep(1);
                balance.SetDecimalPlaces(2);
                list.Add(balance);
                balance = new PropertyItem(propertyNames[2], 0.0, 1, "property.appearance");
                balance.Order = 4;
                balance.SetStep(1);
                balance.SetDecimalPlaces(2);
                list.Add(balance);
                var struc = new PropertyItem(propertyNames[3], false, 60, "property.appearance", new string[] { "Lot", "Deal" });
                struc.Order = 3;
                list.Add(struc);
                var maxLoss = new PropertyItem(propertyNames[4], 100, 0, "property.appearance");
                maxLoss.SetMinimum(0.0);
                maxLoss.SetMaximum(100.0);
                list.Add(maxLoss);
                var leverage = new PropertyItem(propertyNames[5], 100, 0, "property.appearance");
                list.Add(leverage);
                var multiAsset = new PropertyItem(propertyNames[6],false, 4, "property.appearance");
                list.Add(multiAsset);
                Hashtable balances = new Hashtable();
                var dict = new PropertyItem(propertyNames[7],balances, 52, "property.appearance");
                list.Add(dict);
                return list;
            }
        }

        /// <summary>
        /// Reads each property by its name and skips any that are missing, so a partial list
        /// changes only the fields it names. The direct casts need exact boxed types: balance and
        /// brokerage must be double, commission bool, and max loss and leverage int. Any other type
        /// throws InvalidCastException.
        /// </summary>
        public void callBack(ArrayList props) 
        {
            PropertyItem balance = PropertyItem.Find(props, propertyNames[0]);
            if (balance != null) {
                initialBalance = (double)balance.GetValue();
                // Setting a balance resets both the current and the previous balance to it, so no
                // running balance survives a callBack.
                previousBalance = currentBalance = initialBalance;
            }
            PropertyItem margin = PropertyItem.Find(props, propertyNames[1]);
            if (margin != null) {
                MarginSize = Convert.ToDouble(margin.GetValue()) / 100;
            }
            PropertyItem brokerage = PropertyItem.Find(props, propertyNames[2]);
            if (brokerage != null) {
                brokerageFee = (double)brokerage.GetValue();
            }
            PropertyItem commissionByLot = PropertyItem.Find(props, propertyNames[3]);
            if (commissionByLot != null) {
                chargeByLot = (bool)commissionByLot.GetValue();
            }
            PropertyItem maxLossLevel = PropertyItem.Find(props, propertyNames[4]);
            if (maxLossLevel != null) {
                maxLossPercent = (int)maxLossLevel.GetValue();
            }
            PropertyItem leverage = PropertyItem.Find(props, propertyNames[5]);
            if (leverage != null) {
                leverageRatio = (int)leverage.GetValue();
            }
            isMultiAsset = (bool)PropertyItem.GetValueOrDefault(props, propertyNames[6], isMultiAsset);
            assetBalances = (Hashtable)PropertyItem.GetValueOrDefault(props, propertyNames[7], assetBalances);

            // Assets are rebuilt from scratch on each call, so entries held by an earlier request
            // are no longer updated.
            assets.Clear();
            assetsByName.Clear();
            if (isMultiAsset)
            {
                // Multi-asset mode needs a live client session, because it reads every asset from
                // the terminal cache.
                foreach (Asset pair in ClientSession.GetInstance().Terminal.DCache.GetAssets())
                {
                    var entry = new AssetEntry();
                    entry.SetAssetId(pair.Id);
                    // Assets with no entry in the balances table start at 0. Values that are
                    // present must be boxed doubles.
                    var amount = assetBalances.Contains(pair.Name) ? (double)assetBalances[pair.Name] : 0.0;
                    entry.SetBalance(amount);
                    entry.SetStartBalance(amount);
                    entry.SetMargin(0.0);
                    entry.SetPositionCount(0);
                    entry.SetProfit(0.0);
                    entry.SetSwap(0.0);
                    entry.SetCommission(0.0);
                    assets.Add(entry);
                    // When two assets share a name, both stay in the list but only the last one is
                    // kept under that name.
                    assetsByName[pair.Name] = entry;
                }
            }
            else
            {
                // Simple mode keeps one entry with id 0 funded by the initial balance. It is not
                // added to assetsByName.
                var entry = new AssetEntry();
                entry.SetAssetId(0);
                var amount = Convert.ToDouble(initialBalance);
                entry.SetBalance(amount);
                entry.SetStartBalance(amount);
                entry.SetMargin(0.0);
                entry.SetPositionCount(0);
                entry.SetProfit(0.0);
                entry.SetSwap(0.0);
                assets.Add(entry);
            }
        }

        /// <summary>
        /// Maps each asset name to its balance and leaves the normalizing to StatisticReport. In
        /// simple mode the map is empty, because only multi-asset entries are indexed by name.
        /// </summary>
        internal double CalculateNormalizedBalance()
        {
            var dict = assetsByName.ToDictionary(x => x.Key, y => y.Value.GetBalance().Value);
            return StatisticReport.GetNormalizedBalance(dict);
        }

        /// <summary>
        /// The order matters: callBack, Properties and DefaultProperties all look items up by index
        /// into this array, and PropertyItem.Find matches these exact texts.
        /// </summary>
        private static readonly string[] propertyNames = new string[] { "Balance, USD", "Margin size, %", "Brokerage commission, USD", "Commission by", "Maximum loss level, %", "Leverage","MultiAsset", "Balances"};
        private readonly List<AssetEntry> assets = new List<AssetEntry>();
        private readonly Dictionary<string, AssetEntry> assetsByName = new Dictionary<string, AssetEntry>();
        private string login;
        private string pin;
        private bool chargeByLot = true;
        private int maxLossPercent;
        private int leverageRatio;
        private double brokerageFee;
        private double currentBalance;
        private double previousBalance;
        private double initialBalance;
        private bool isMultiAsset;
        public double MarginSize;

        /// <summary>
        /// Maps asset names to starting balances and is used only when isMultiAsset is set.
        /// </summary>
        private Hashtable assetBalances = new Hashtable();
    }
}
