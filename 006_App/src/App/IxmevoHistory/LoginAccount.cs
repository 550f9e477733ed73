/*
 * Keeps the settings and money of one simulated trading account and turns them into account
 * snapshots. The constructor applies the default property list through callBack and registers the
 * account in the owner's UserSessions under its login, replacing any account already stored under
 * that login. Properties exports the current settings in the same form that callBack reads back,
 * so a user edit goes Properties, then the editor, then callBack. Each callBack resets the balance
 * to the deposit and rebuilds the asset balances: one entry per known asset for a multi-asset
 * account, a single entry otherwise. AccountInfo and NormalizedBalance read those entries.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AccountType = com.TalnoNor.Trading.cache.AccountType;
using AssetBalance = Messages2.PositionHolding;
using UserAccount = Messages2.AccountSnapshot;
using TradeApplication = TradeHistory.TradeApplication;

namespace App.IxmevoHistory
{
    internal class LoginAccount
    {
        /// <summary>
        /// Логин
        /// </summary>
        internal string Login { get { return _login; } }
        /// <summary>
        /// Логин и пин
        /// </summary>
        internal string LoginKey { get { return _login + ":" + _pin; } }

        internal string Pin { get { return _pin; } }

        internal byte Role { get { return _role; } }

        /// <summary>
        /// The account's money: the deposit, plus the profit and the commission of closed trades.
        /// </summary>
        internal double Balance { get { return balance; } set { balance = value; } }

        /// <summary>
        /// The balance with the profit of the open positions at the last quote.
        /// </summary>
        internal double Equity;

        internal double Deposit { get { return _start_balance; } }

        internal double Commission { get { return _commisionData; } }

        /// <summary>
        /// True when the commission is charged per deal; false, per lot.
        /// </summary>
        internal bool FixedCommission { get { return _commissionAccount; } }

        /// <summary>
        /// The maximum loss, in percent of the deposit.
        /// </summary>
        internal int Level { get { return _margincalData; } }

        /// <summary>
        /// The asset balances with the day's figures; the first is the account's own.
        /// </summary>
        internal List<AssetBalance> DailyStats { get { return _assetBalances; } }

        /// <summary>
        /// The balances of the assets by name (multi-asset accounts only).
        /// </summary>
        internal Dictionary<string, AssetBalance> AssetsByName { get { return _lastBalance; } }

        #region variables

        /// <summary>
        /// The names callBack looks up, by index; index 1 is read by callBack but appears in
        /// neither property list.
        /// </summary>
        private static string[] _properties = { "Balance, USD", "Margin size, %", "Brokerage commission, USD", "Commission by", "Maximum loss level, %", "Leverage", "MultiAsset", "Balances" };

        /// <summary>
        /// Starts true, but the constructor applies DefaultProperties, which sets it to false.
        /// </summary>
        private bool _commissionAccount = true;

        private double balance = 10000;
        private double _start_balance;
        /// <summary>
        /// Set together with the deposit whenever callBack receives a balance.
        /// </summary>
        private double _prev_balance;
        /// <summary>
        /// Stored as a fraction: a setting of 20 percent gives 0.2.
        /// </summary>
        private double _marginalSize;
        private string _login;
        private string _pin;
        private byte _role = 0;

        //коммисия
        private double _commisionData = 0;

        // Маржинальность
        private Int32 _margincalData = 100;

        // Кредитное плечо
        private Int32 _leverageData = 100;

        // Множестово торговых счетов
        private bool _multyAssetData = false;

        // Деньги на каждом активе 
        private System.Collections.Hashtable _balanceData = new System.Collections.Hashtable();

        private List<AssetBalance> _assetBalances = new List<AssetBalance>();
        /// <summary>
        /// Filled only for multi-asset accounts, so it stays empty for single-asset ones.
        /// </summary>
        private Dictionary<string, AssetBalance> _lastBalance = new Dictionary<string, AssetBalance>();
        #endregion

        #region constructor/destructor
        /// <summary>
        /// Uses pin "1" and role 0.
        /// </summary>
        internal LoginAccount(string login,
            SimulatedTradeServer owner): this(login, "1", 0, owner)
        {
        }

        internal LoginAccount(string login, string pin, byte role,
            SimulatedTradeServer owner)
        {
            _login = login;
            _pin = pin;
            _role = role;

            // Applying the defaults first guarantees the asset balance list exists before
            // AccountInfo reads it.
            this.callBack(LoginAccount.DefaultProperties);
            owner.UserSessions[login] = this;
        }

        #endregion

        /// <summary>
        /// Builds a new snapshot on each call, using the login as account id, user id, login and
        /// name.
        /// </summary>
        internal UserAccount AccountInfo
        {
            get
            {
                var ret = new UserAccount();
                ret.SetAccountId(Login);
                ret.SetUserId(Login);
                ret.SetLogin(Login);
                ret.SetName(Login);
                // The margin level is 100 divided by leverage, so leverage 100 gives 1 and
                // leverage 50 gives 2. A leverage of 0 gives infinity.
                ret.SetMarginLevel(100 / (double)_leverageData);
                ret.SetMaxDrawdownLevel((double)_margincalData);
                if (_multyAssetData)
                {
                    ret.SetAccountType(AccountType.MultiAsset);
                }
                else
                {
                    ret.SetAccountType(AccountType.SingleCCY);
                    // A single-asset account always has exactly one entry after callBack, so index
                    // 0 exists; copying the live balance makes the snapshot show the money after
                    // trades rather than the deposit.
                    _assetBalances[0].Balance = balance;
                }
                ret.GetPositionHoldings().AddRange(_assetBalances);
                return ret;
            }
        }

        //свойства
        public ArrayList Properties
        {
            // Lists seven of the eight names, each with the account's current value, in the same
            // order and with the same editor settings as DefaultProperties.
            get
            {
                ArrayList ret = new ArrayList();

                DynProperty property = new DynProperty(_properties[0],
                    balance, 1, "property.appearance");
                property.Increment = 1;
                property.DecimalPlaces = 2;
                ret.Add(property);

                property = new DynProperty(_properties[2],
                    _commisionData, 1, "property.appearance");
                property.SortIndex = 4;
                property.Increment = 1;
                property.DecimalPlaces = 2;
                ret.Add(property);
                
                property = new DynProperty(_properties[3],
                    _commissionAccount, 60, "property.appearance", new object[] { "Lot", "Deal" });

                property.SortIndex = 3;
                ret.Add(property);


                property = new DynProperty(_properties[4],
                    _margincalData, 0, "property.appearance");
                // Limits the maximum loss level to the range 0 to 100 percent in the editor.
                property.MinValue = 0;
                property.MaxValue = 100;
                ret.Add(property);

                property = new DynProperty(_properties[5],
                    _leverageData, 0, "property.appearance");
                ret.Add(property);

                property = new DynProperty(_properties[6],
                    _multyAssetData, 4, "property.appearance");
                ret.Add(property);

                property = new DynProperty(_properties[7],
                    _balanceData, 52, "property.appearance");
                ret.Add(property);

                return ret;
            }
        }

        /// <summary>
        /// Свойства по умолчанию
        /// </summary>
        internal static ArrayList DefaultProperties
        {
            // Values match the types callBack unboxes: doubles for balance and commission, a bool
            // for the commission mode, ints for loss level and leverage.
            get
            {
                ArrayList ret = new ArrayList();

                DynProperty property = new DynProperty(_properties[0],
                    10000.0, 1, "property.appearance");
                property.Increment = 1;
                property.DecimalPlaces = 2;
                ret.Add(property);

                property = new DynProperty(_properties[2],
                    0.0, 1, "property.appearance");
                property.SortIndex = 4;
                property.Increment = 1;
                property.DecimalPlaces = 2;
                ret.Add(property);

                property = new DynProperty(_properties[3],
                    false, 60, "property.appearance", new object[] { "Lot", "Deal" });
                property.SortIndex = 3;
                ret.Add(property);

                property = new DynProperty(_properties[4],
                    100, 0, "property.appearance");
                property.MinValue = 0;
                property.MaxValue = 100;
                ret.Add(property);

                property = new DynProperty(_properties[5],
                    100, 0, "property.appearance");
                ret.Add(property);

                property = new DynProperty(_properties[6],
                    false, 4, "property.appearance");
                ret.Add(property);

                property = new DynProperty(_properties[7],
                    new Hashtable(), 52, "property.appearance");
                ret.Add(property);

                return ret;
            }
        }

        /// <summary>
        /// Обновление параметров со стороны пользователя
        /// </summary>
        /// <param name="props"></param>
        public void callBack(ArrayList props)
        {
            DynProperty property = DynProperty.FindProperty(props,
                _properties[0]);
            if (property != null)
            {
                // Setting a balance resets the deposit, the previous balance and the current
                // balance to one value, e.g. 10000 for all three.
                _start_balance = (double)property.Value;
                _prev_balance = _start_balance;
                balance = _prev_balance;
            }

            property = DynProperty.FindProperty(props,
                _properties[1]);
            if (property != null)
            {
                _marginalSize = Convert.ToDouble(property.Value) / 100.0;
            }

            property = DynProperty.FindProperty(props,
                _properties[2]);
            if (property != null)
            {
                _commisionData = (double)property.Value;
            }

            property = DynProperty.FindProperty(props,
                _properties[3]);
            if (property != null)
            {
                _commissionAccount = (bool)property.Value;
            }


            property = DynProperty.FindProperty(props,
                _properties[4]);
            if (property != null)
            {
                _margincalData = (Int32)property.Value;
            }

            property = DynProperty.FindProperty(props,
                _properties[5]);
            if (property != null)
            {
                _leverageData = (Int32)property.Value;
            }

            // The current values are passed as the fallback for the multi-asset flag and the asset
            // balances.
            _multyAssetData = (bool)DynProperty.GetValue(props, _properties[6], _multyAssetData);

            _balanceData = (Hashtable)DynProperty.GetValue(props, _properties[7], _balanceData);

            // Both collections are rebuilt from scratch, so the day's figures restart at zero on
            // every callBack.
            _assetBalances.Clear();
            _lastBalance.Clear();
            if (_multyAssetData)
            {
                // An asset not named in the balances table starts with 0, and each entry's begin
                // balance equals its starting balance.
                foreach (Asset asset in TradeApplication.Instance.TradeManager.DCache.GetAssets())
                {
                    var entry = new AssetBalance();
                    entry.SetAssetId(asset.Id);
                    entry.Balance = _balanceData.Contains(asset.Name) ? (double)_balanceData[asset.Name] : 0;
                    entry.SetBeginBalance(entry.Balance);
                    entry.SetReservedBalance(0);
                    entry.TodayTrades = 0;
                    entry.TodayPnl = 0;
                    entry.TodayFees = 0;
                    _assetBalances.Add(entry);
                    _lastBalance[asset.Name] = entry;
                }
            }
            else
            {
                // The single entry uses asset id 0 and starts at the deposit.
                var entry = new AssetBalance();
                entry.SetAssetId(0);
                entry.Balance = _start_balance;
                entry.SetBeginBalance(_start_balance);
                entry.SetReservedBalance(0);
                entry.TodayTrades = 0;
                entry.TodayPnl = 0;
                entry.TodayFees = 0;
                _assetBalances.Add(entry);
            }

        }

        /// <summary>
        /// Maps each asset name to its current balance and hands the map to StatisticReport; a
        /// single-asset account passes an empty map.
        /// </summary>
        internal double NormalizedBalance()
        {
            return StatisticReport.GetNormalizedBalance(
                Enumerable.ToDictionary(_lastBalance,
                    x => x.Key,
                    y => y.Value.Balance));
        }
    }
}
