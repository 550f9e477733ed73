/*
 * AssetBalance keeps one asset's balance, margin and profit-and-loss figures for an account in a
 * private AssetBalanceData, and updates them from AlertSettings2 messages. Most of its properties
 * read or write those fields directly. The CrossPrice variants multiply them by the asset's cross
 * price, and AvaliableWithdraw combines many of them into a withdrawable amount. Asset describes
 * an asset built from an AssetTypeMessage: FillByMessage derives the decimal Point from MinChange
 * and CreateFormatter then builds the number formatter from it. Asset resolves its instrument,
 * route and sell exchanges through the trade manager's DCache and formats values with its Point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using com.TalnoNor.Trading.util;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache {
    [System.Serializable]
    public partial class AssetBalance : DataCacheBusinessObject {
        /// <summary>
        /// All figures behind the properties below live in this object. It is swapped out as a
        /// whole by the constructor and by RecreateData.
        /// </summary>
        private AssetBalanceData assetBalanceData;
        public Asset Asset;
        public bool IsEmpty;

        public int OpenPosNumber;
        public int OpenOrdNumber;
        public double OptionValue;
        public double OptionPremium;
        private Account account;

        /// <summary>
        /// FDataCache is taken from the account here because getCrossPrice reads cross prices from
        /// it. An empty balance points at the single static AssetBalanceData.Empty, which every
        /// empty balance shares, instead of getting its own instance.
        /// </summary>
        public AssetBalance(Account account, bool IsEmpty = false) {
            this.account = account;
            FDataCache = account.DataCache;
            if (IsEmpty) {
                assetBalanceData = AssetBalanceData.Empty;
                this.IsEmpty = true;
            } else {
                assetBalanceData = new AssetBalanceData();
            }
        }

        /// <summary>
        /// Applies a partial update: each metric is copied only when the message carries a value,
        /// so absent metrics keep their previous value rather than being reset. Metric fields map
        /// to balance fields one to one, except for the few handled below.
        /// </summary>
        internal void FillByMessage(AlertSettings2 mess) {
            if (mess.Metric02.HasValue)
                assetBalanceData.balance = mess.Metric02.Value;
            if (mess.Metric05.HasValue)
                assetBalanceData.blockedSum = mess.Metric05.Value;
            if (mess.Metric06.HasValue)
                assetBalanceData.cashBalance = mess.Metric06.Value;
            if (mess.Metric03.HasValue)
                assetBalanceData.beginBalance = mess.Metric03.Value;
            if (mess.Metric08.HasValue)
                assetBalanceData.realizedPnl = mess.Metric08.Value;
            // The fee value is stored with its sign inverted. A Metric15 of 2.5 becomes todayFees
            // -2.5, and TodayGrossPNL subtracts this stored value.
            if (mess.Metric15.HasValue)
                assetBalanceData.todayFees = -mess.Metric15.Value;
            if (mess.Metric18.HasValue)
                assetBalanceData.todayTurnover = mess.Metric18.Value;
            if (mess.Metric04.HasValue)
                assetBalanceData.blockedForOrders = mess.Metric04.Value;
            if (mess.Metric14.HasValue)
                assetBalanceData.reservedBalance = mess.Metric14.Value;
            if (mess.Metric07.HasValue)
                assetBalanceData.creditValue = mess.Metric07.Value;
            if (mess.Metric16.HasValue)
                assetBalanceData.minMargin = mess.Metric16.Value;
            if (mess.Metric17.HasValue)
                assetBalanceData.InitialMarginWithoutWaived = mess.Metric17.Value;
            if (mess.Metric01.HasValue)
                assetBalanceData.availableMargin = mess.Metric01.Value;
            if (mess.Metric09.HasValue)
                assetBalanceData.maintanceMargin = mess.Metric09.Value;
            if (mess.Metric10.HasValue)
                assetBalanceData.WarningMarginRequirement = mess.Metric10.Value;
            if (mess.Metric11.HasValue)
                assetBalanceData.MarginBeforeWarning = mess.Metric11.Value;
            if (mess.Metric10.HasValue)
                assetBalanceData.WarningMarginRequirement = mess.Metric10.Value;
            if (mess.Metric12.HasValue)
                assetBalanceData.marginDeficiency = mess.Metric12.Value;
            if (mess.Metric13.HasValue)
                assetBalanceData.marginSurplus = mess.Metric13.Value;
            // These three go through the TodayTrades, TodayVolume and TodayRebates properties
            // rather than the fields, with SlotIndex supplying the trade count.
            if (mess.SlotIndex.HasValue)
                TodayTrades = mess.SlotIndex.Value;
            if (mess.Metric19.HasValue)
                TodayVolume = mess.Metric19.Value;
            if (mess.Metric20.HasValue)
                TodayRebates = mess.Metric20.Value;
            if (mess.Metric35.HasValue)
                assetBalanceData.todaySwaps = mess.Metric35.Value;
            if (mess.Metric22.HasValue)
                assetBalanceData.unsettledLoss = mess.Metric22.Value;
            if (mess.Metric21.HasValue)
                assetBalanceData.unsettledProfit = mess.Metric21.Value;
            if (mess.Metric24.HasValue)
                assetBalanceData.unsettledDeposit = mess.Metric24.Value;
            if (mess.Metric36.HasValue)
                assetBalanceData.currentDailyLoss = mess.Metric36.Value;
            if (mess.Metric37.HasValue)
                assetBalanceData.currentWeeklyLoss = mess.Metric37.Value;
            if (mess.Metric38.HasValue)
                assetBalanceData.trailingDrawdownLevel = mess.Metric38.Value;
            if (mess.Metric39.HasValue)
                assetBalanceData.stockOrdersReq = mess.Metric39.Value;
            if (mess.Metric40.HasValue)
                assetBalanceData.UsedUnsettledNegativePremium = mess.Metric40.Value;
            if (mess.Metric41.HasValue)
                assetBalanceData.UnusedUnsettledNegativePremium = mess.Metric41.Value;
            if (mess.Metric42.HasValue)
                assetBalanceData.UnsettledPositivePremium = mess.Metric42.Value;
            if (mess.Metric43.HasValue)
                assetBalanceData.UnsettledPremiumFromOpenSell = mess.Metric43.Value;
            if (mess.Metric44.HasValue)
                assetBalanceData.UsedPremiumFromOpenSell = mess.Metric44.Value;
            if (mess.Metric45.HasValue)
                assetBalanceData.UnusedPremiumFromOpenSell = mess.Metric45.Value;
            if (mess.Metric46.HasValue)
                assetBalanceData.UsedUnsettledNegativeCashForStocks = mess.Metric46.Value;
            if (mess.Metric47.HasValue)
                assetBalanceData.UnusedUnsettledNegativeCashForStocks = mess.Metric47.Value;
            if (mess.Metric48.HasValue)
                assetBalanceData.UnsettledPositiveCashForStocks = mess.Metric48.Value;
            if (mess.Metric49.HasValue)
                assetBalanceData.StocksLiquidity = mess.Metric49.Value;
            if (mess.Metric50.HasValue)
                assetBalanceData.OptionPremiumReq = mess.Metric50.Value;
            if (mess.Metric23.HasValue)
                assetBalanceData.UnsettledLossAvailableForWithdrawal = mess.Metric23.Value;
            if (mess.Metric30.HasValue)
                assetBalanceData.WithdrawableCashForStocks = mess.Metric30.Value;
            if (mess.Metric31.HasValue)
                assetBalanceData.WithdrawableUnsettledPnL = mess.Metric31.Value;
            if (mess.Metric32.HasValue)
                assetBalanceData.UnsettledCollateral = mess.Metric32.Value;
            if (mess.Metric33.HasValue)
                assetBalanceData.WithdrawableUnsettledCollateral = mess.Metric33.Value;
            if (mess.Metric34.HasValue)
                assetBalanceData.Collateral = mess.Metric34.Value;
            if (mess.Metric25.HasValue)
                assetBalanceData.UnusedSettledCashForStocks = mess.Metric25.Value;
            if (mess.Metric26.HasValue)
                assetBalanceData.UnusedSettledCollateral = mess.Metric26.Value;
            if (mess.Metric27.HasValue)
                assetBalanceData.UnusedIntradayInitialMargin = mess.Metric27.Value;
            if (mess.Metric28.HasValue)
                assetBalanceData.UsedOvernightInitialMarginForIntraday = mess.Metric28.Value;
            if (mess.Metric29.HasValue)
                assetBalanceData.AccruedDividends = mess.Metric29.Value;
            if (mess.Metric51.HasValue)
                assetBalanceData.WithdrawableOptionsPremium = mess.Metric51.Value;
            // Set only when an entry key is seen for the first time, so updates to keys already
            // present do not raise the notification.
            bool updateAssetExRisks = false;
            if (mess.Entries != null) {
                foreach (KeyValuePair<string, ValueInfoItem> d in mess.Entries) {
                    // Existing items are updated in place through Update. New keys get a fresh
                    // ValueInfoItem that is filled the same way before it is stored.
                    if (assetBalanceData.AssetAdditionalInfo.ContainsKey(d.Key)) {
                        assetBalanceData.AssetAdditionalInfo[d.Key].Update(d.Value);
                    } else {
                        ValueInfoItem tmp = new ValueInfoItem();
                        tmp.Update(d.Value);
                        assetBalanceData.AssetAdditionalInfo[d.Key] = tmp;
                        updateAssetExRisks = true;
                    }
                }
            }

            // The account is notified at most once per message, after all entries have been
            // merged.
            if (updateAssetExRisks && account != null) {
                account.OnUpdateAssetExternalRisks(Asset);
            }
        }

        /// <summary>
        /// Gives this balance its own new AssetBalanceData with every figure at its default and
        /// clears IsEmpty. Figures from earlier messages are dropped.
        /// </summary>
        public void RecreateData() {
            assetBalanceData = new AssetBalanceData();
            IsEmpty = false;
        }

        public double AvailableMargin {
            get { return assetBalanceData.availableMargin; }
            set { assetBalanceData.availableMargin = value; }
        }
        
        public double StocksLiquidity {
            get { return assetBalanceData.StocksLiquidity; }
            set { assetBalanceData.StocksLiquidity = value; }
        }

        /// <summary>
        /// Adds the unsettled deposit to the balance. For example, 1000 plus 200 gives 1200.
        /// </summary>
        public double BalancePlusAllRisks {
            get { return Balance + UnsettledDeposit; }
        }

        public double Balance {
            get { return assetBalanceData.balance; }
            set { assetBalanceData.balance = value; }
        }

        public double BeginBalance {
            get { return assetBalanceData.beginBalance; }
            set { assetBalanceData.beginBalance = value; }
        }

        public double BlockedForOrders {
            get { return assetBalanceData.blockedForOrders; }
            set { assetBalanceData.blockedForOrders = value; }
        }

        public double BlockedSum {
            get { return assetBalanceData.blockedSum; }
            set { assetBalanceData.blockedSum = value; }
        }

        public double CashBalance {
            get { return assetBalanceData.cashBalance; }
            set { assetBalanceData.cashBalance = value; }
        }

        public double CreditValue {
            get { return assetBalanceData.creditValue; }
            set { assetBalanceData.creditValue = value; }
        }

        public double RealizedPnl {
            get { return assetBalanceData.realizedPnl; }
            set { assetBalanceData.realizedPnl = value; }
        }

        public double MaintanceMargin {
            get { return assetBalanceData.maintanceMargin; }
            set { assetBalanceData.maintanceMargin = value; }
        }

        /// <summary>
        /// This property and MarginBeforeWarning (and TodaySwaps below) have no setter. Their
        /// values change only through FillByMessage or RecreateData.
        /// </summary>
        public double WarningMarginRequirement {
            get { return assetBalanceData.WarningMarginRequirement; }
        }

        public double MarginBeforeWarning {
            get { return assetBalanceData.MarginBeforeWarning; }
        }

        public double MarginDeficiency {
            get { return assetBalanceData.marginDeficiency; }
            set { assetBalanceData.marginDeficiency = value; }
        }

        public double MarginSurplus {
            get { return assetBalanceData.marginSurplus; }
            set { assetBalanceData.marginSurplus = value; }
        }

        public double ReservedBalance {
            get { return assetBalanceData.reservedBalance; }
            set { assetBalanceData.reservedBalance = value; }
        }

        public double TodayFees {
            get { return assetBalanceData.todayFees; }
            set { assetBalanceData.todayFees = value; }
        }

        public double TodayRebates {
            get { return assetBalanceData.todayRebates; }
            set { assetBalanceData.todayRebates = value; }
        }

        /// <summary>
        /// Converts the raw rebates with getCrossPrice, the same way as the other CrossPrice
        /// properties further down.
        /// </summary>
        public double TodayRebatesCrossPrice {
            get { return assetBalanceData.todayRebates*getCrossPrice(); }
        }

        public double TodayTurnover {
            get { return assetBalanceData.todayTurnover; }
            set { assetBalanceData.todayTurnover = value; }
        }

        public double MinMargin {
            get { return assetBalanceData.minMargin; }
            set { assetBalanceData.minMargin = value; }
        }

        public double InitialMarginWithoutWaived {
            get { return assetBalanceData.InitialMarginWithoutWaived; }
            set { assetBalanceData.InitialMarginWithoutWaived = value; }
        }

        /// <summary>
        /// TodayTrades and TodayVolume are nullable and stay null until a message supplies
        /// SlotIndex or Metric19, unlike the double figures, which start at 0.
        /// </summary>
        public int? TodayTrades {
            get { return assetBalanceData.todayTrades; }
            set { assetBalanceData.todayTrades = value; }
        }

        public double? TodayVolume {
            get { return assetBalanceData.todayVolume; }
            set { assetBalanceData.todayVolume = value; }
        }

        public double TodaySwaps {
            get { return assetBalanceData.todaySwaps; }
        }

        public double UnsettledProfit {
            get { return assetBalanceData.unsettledProfit; }
            set { assetBalanceData.unsettledProfit = value; }
        }

        public double UnsettledLoss {
            get { return assetBalanceData.unsettledLoss; }
            set { assetBalanceData.unsettledLoss = value; }
        }

        public double UnsettledDeposit {
            get { return assetBalanceData.unsettledDeposit; }
            set { assetBalanceData.unsettledDeposit = value; }
        }

        public double UnsettledLossAvailableForWithdrawal {
            get { return assetBalanceData.UnsettledLossAvailableForWithdrawal; }
            set { assetBalanceData.UnsettledLossAvailableForWithdrawal = value; }
        }

        public double WithdrawableCashForStocks {
            get { return assetBalanceData.WithdrawableCashForStocks; }
            set { assetBalanceData.WithdrawableCashForStocks = value; }
        }

        public double WithdrawableUnsettledPnL {
            get { return assetBalanceData.WithdrawableUnsettledPnL; }
            set { assetBalanceData.WithdrawableUnsettledPnL = value; }
        }

        public double UnsettledCollateral {
            get { return assetBalanceData.UnsettledCollateral; }
            set { assetBalanceData.UnsettledCollateral = value; }
        }

        public double WithdrawableUnsettledCollateral {
            get { return assetBalanceData.WithdrawableUnsettledCollateral; }
            set { assetBalanceData.WithdrawableUnsettledCollateral = value; }
        }

        public double Collateral {
            get { return assetBalanceData.Collateral; }
            set { assetBalanceData.Collateral = value; }
        }

        public double TrailingDrawdownLevel {
            get { return assetBalanceData.trailingDrawdownLevel; }
            set { assetBalanceData.trailingDrawdownLevel = value; }
        }

        public double StockOrdersReq {
            get { return assetBalanceData.stockOrdersReq; }
            set { assetBalanceData.stockOrdersReq = value; }
        }

        public double CurrentDailyLoss {
            get { return assetBalanceData.currentDailyLoss; }
            set { assetBalanceData.currentDailyLoss = value; }
        }

        public double CurrentWeeklyLoss {
            get { return assetBalanceData.currentWeeklyLoss; }
            set { assetBalanceData.currentWeeklyLoss = value; }
        }

        public double UsedUnsettledNegativePremium {
            get { return assetBalanceData.UsedUnsettledNegativePremium; }
            set { assetBalanceData.UsedUnsettledNegativePremium = value; }
        }

        public double UnusedUnsettledNegativePremium {
            get { return assetBalanceData.UnusedUnsettledNegativePremium; }
            set { assetBalanceData.UnusedUnsettledNegativePremium = value; }
        }

        public double UnsettledPositivePremium {
            get { return assetBalanceData.UnsettledPositivePremium; }
            set { assetBalanceData.UnsettledPositivePremium = value; }
        }

        public double UnsettledPremiumFromOpenSell {
            get { return assetBalanceData.UnsettledPremiumFromOpenSell; }
            set { assetBalanceData.UnsettledPremiumFromOpenSell = value; }
        }

        public double UsedPremiumFromOpenSell {
            get { return assetBalanceData.UsedPremiumFromOpenSell; }
            set { assetBalanceData.UsedPremiumFromOpenSell = value; }
        }

        public double UnusedPremiumFromOpenSell {
            get { return assetBalanceData.UnusedPremiumFromOpenSell; }
            set { assetBalanceData.UnusedPremiumFromOpenSell = value; }
        }

        public double UsedUnsettledNegativeCashForStocks {
            get { return assetBalanceData.UsedUnsettledNegativeCashForStocks; }
            set { assetBalanceData.UsedUnsettledNegativeCashForStocks = value; }
        }

        public double UnusedUnsettledNegativeCashForStocks {
            get { return assetBalanceData.UnusedUnsettledNegativeCashForStocks; }
            set { assetBalanceData.UnusedUnsettledNegativeCashForStocks = value; }
        }

        public double UnsettledPositiveCashForStocks {
            get { return assetBalanceData.UnsettledPositiveCashForStocks; }
            set { assetBalanceData.UnsettledPositiveCashForStocks = value; }
        }

        public double OptionPremiumReq {
            get { return assetBalanceData.OptionPremiumReq; }
            set { assetBalanceData.OptionPremiumReq = value; }
        }

        public double UnusedSettledCashForStocks {
            get { return assetBalanceData.UnusedSettledCashForStocks; }
            set { assetBalanceData.UnusedSettledCashForStocks = value; }
        }

        public double UnusedSettledCollateral {
            get { return assetBalanceData.UnusedSettledCollateral; }
            set { assetBalanceData.UnusedSettledCollateral = value; }
        }

        public double UnusedIntradayInitialMargin {
            get { return assetBalanceData.UnusedIntradayInitialMargin; }
            set { assetBalanceData.UnusedIntradayInitialMargin = value; }
        }

        public double UsedOvernightInitialMarginForIntraday {
            get { return assetBalanceData.UsedOvernightInitialMarginForIntraday; }
            set { assetBalanceData.UsedOvernightInitialMarginForIntraday = value; }
        }

        public double AccruedDividends {
            get { return assetBalanceData.AccruedDividends; }
            set { assetBalanceData.AccruedDividends = value; }
        }

        public double WithdrawableOptionsPremium {
            get { return assetBalanceData.WithdrawableOptionsPremium; }
            set { assetBalanceData.WithdrawableOptionsPremium = value; }
        }

        /// <summary>
        /// Rounds the truncated withdrawable amount to Asset.Point decimals with decimal
        /// Math.Round. That uses midpoint-to-even rounding by default.
        /// </summary>
        public decimal WithdrawalAvaliable(Account acc) {
            return Math.Round(AvaliableWithdraw(acc), Asset.Point);
        }

        /// <summary>
        /// Does the sum in decimal and clamps it at zero before truncating it to Asset.Point
        /// decimals. Any exception, for example the OverflowException raised when a NaN figure is
        /// cast to decimal, or a null Asset or acc, is logged and gives 0. With AvailableMargin
        /// 1000, CreditValue 200 and every other term 0, the result is 800.
        /// </summary>
        public decimal AvaliableWithdraw(Account acc) {
            try {
                // Only a positive credit is subtracted. A CreditValue of -50 is treated as 0, so
                // the same example would give 1000.
                double creditValue = CreditValue > 0 ? CreditValue : 0;
                return Utils.TruncateDecimal(Math.Max(((decimal) AvailableMargin - (decimal) creditValue - (decimal)acc.OnlyProfitForWithdrawalAvailable
                                          - (decimal)UnsettledProfit - (decimal) UnsettledLossAvailableForWithdrawal 
                                          + (decimal)UnusedUnsettledNegativeCashForStocks - (decimal)UnsettledPositiveCashForStocks
                                          + (decimal)UnusedUnsettledNegativePremium - (decimal)UnsettledPositivePremium
                                          + (decimal)UnsettledPremiumFromOpenSell - (decimal)UsedPremiumFromOpenSell
                                          + (decimal)WithdrawableCashForStocks
                                          + (decimal)WithdrawableUnsettledPnL + (decimal)WithdrawableUnsettledCollateral
                                          - (decimal)StocksLiquidity + (decimal)UnusedIntradayInitialMargin
                                          - (decimal)UsedOvernightInitialMarginForIntraday - (decimal)AccruedDividends
                                          + (decimal)WithdrawableOptionsPremium - (decimal)UnsettledDeposit), decimal.Zero), Asset.Point);
            } catch(Exception ex) {
                Utils.LogException(ex);
                return 0;
            }
        }

        /// <summary>
        /// Without an Asset the factor is 1, so the CrossPrice properties return raw values.
        /// Otherwise it is the LAST cross price for the asset name from FDataCache. A balance of
        /// 500 with a cross price of 1.1 gives BalanceCrossPrice 550.
        /// </summary>
        public double getCrossPrice() {
            if (Asset == null) return 1;
            return FDataCache.CrossPrices.GetCrossPrice(Asset.Name, AlertLevel.LAST);
        }

        /// <summary>
        /// This and the two methods below pass straight to Asset, so they need Asset to be set.
        /// </summary>
        public string formatPrice(double value) {
            return Asset.formatPrice(value);
        }

        public string formatTruncatePrice(double value) {
            return Asset.formatTruncatePrice(value);
        }

        public string formatTruncatePriceWithOutAssetCurrency(double value) {
            return Asset.formatTruncatePriceWithOutAssetCurrency(value);
        }

        /// <summary>
        /// Because todayFees is stored negated, realizedPnl 100 with a Metric15 of 5 and no swaps
        /// gives 100 - (-5) - 0 = 105.
        /// </summary>
        public double TodayGrossPNL {
            get {
                return assetBalanceData.realizedPnl - assetBalanceData.todayFees - assetBalanceData.todaySwaps;
            }
        }

        public double BalanceCrossPrice {
            get { return assetBalanceData.balance*getCrossPrice(); }
        }

        public double BlockedSumCrossPrice {
            get { return assetBalanceData.blockedSum*getCrossPrice(); }
        }

        public double MinMarginCrossPrice {
            get { return assetBalanceData.minMargin*getCrossPrice(); }
        }

        public double MarginAvailableCrossPrice {
            get { return assetBalanceData.availableMargin*getCrossPrice(); }
        }

        public double MaintMarginForPositionCrossPrice {
            get { return assetBalanceData.maintanceMargin*getCrossPrice(); }
        }

        /// <summary>
        /// Falls back to balance minus beginBalance only when realizedPnl is NaN. Its default is 0,
        /// so this happens only when a NaN arrives through Metric08 or the setter. Balance 1200
        /// with beginBalance 1000 gives 200.
        /// </summary>
        public double TodayRealizedPNL {
            get {
                if (double.IsNaN(assetBalanceData.realizedPnl)) {
                    return assetBalanceData.balance - assetBalanceData.beginBalance;
                }

                return assetBalanceData.realizedPnl;
            }
        }

        public double TodayRealizedPNLCrossPrice {
            get { return TodayRealizedPNL*getCrossPrice(); }
        }

        public double BlockedForOrdersCrossPrice {
            get { return assetBalanceData.blockedForOrders*getCrossPrice(); }
        }

        public double TodayFeesCrossPrice {
            get { return assetBalanceData.todayFees*getCrossPrice(); }
        }

        public double CreditValueCrossPrice {
            get { return assetBalanceData.creditValue*getCrossPrice(); }
        }

        public double MarginDeficiencyCrossPrice {
            get { return assetBalanceData.marginDeficiency*getCrossPrice(); }
        }

        public double MarginSurplusCrossPrice {
            get { return assetBalanceData.marginSurplus*getCrossPrice(); }
        }

        public double TodayGrossPNLCrossPrice {
            get { return TodayGrossPNL*getCrossPrice(); }
        }

        public double TodaySwapsCrossPrice {
            get { return assetBalanceData.todaySwaps*getCrossPrice(); }
        }

        /// <summary>
        /// Returns the dictionary held in the data object itself, so changes made through it change
        /// this balance's data.
        /// </summary>
        public Dictionary<string, ValueInfoItem> AssetAdditionalInfo {
            get { return assetBalanceData.AssetAdditionalInfo; }
        }

        /// <summary>
        /// Shows the asset name once an Asset is attached, and the default object text before that.
        /// </summary>
        public override string ToString() {
            if (Asset == null) {
                return base.ToString();
            }

            return Asset.Name;
        }
    }

    /// <summary>
    /// A plain field holder. The doubles start at 0 and the nullable counters start at null.
    /// </summary>
    [Serializable]
    class AssetBalanceData {
        public double availableMargin,
            balance,
            beginBalance,
            blockedForOrders,
            blockedSum,
            cashBalance,
            creditValue,
            realizedPnl,
            maintanceMargin,
            WarningMarginRequirement,
            MarginBeforeWarning,
            marginDeficiency,
            marginSurplus,
            reservedBalance,
            todayFees,
            todayTurnover,
            minMargin,
            InitialMarginWithoutWaived;
        public int? todayTrades;
        public double? todayVolume;
        /// <summary>
        /// Only trailingDrawdownLevel has an initializer here, so it starts at -1 while
        /// todayRebates starts at 0.
        /// </summary>
        public double todayRebates, trailingDrawdownLevel = -1;
        public double todaySwaps;
        public double unsettledProfit;
        public double unsettledLoss;
        public double UnsettledLossAvailableForWithdrawal;
        public double unsettledDeposit;
        public double WithdrawableCashForStocks;
        public double WithdrawableUnsettledPnL;
        public double UnsettledCollateral;
        public double WithdrawableUnsettledCollateral;
        public double Collateral;
        public double currentDailyLoss;
        public double currentWeeklyLoss;
        public double stockOrdersReq;
        public double UsedUnsettledNegativePremium;
        public double UnusedUnsettledNegativePremium;
        public double UnsettledPositivePremium;
        public double UnsettledPremiumFromOpenSell;
        public double UsedPremiumFromOpenSell;
        public double UnusedPremiumFromOpenSell;
        public double UsedUnsettledNegativeCashForStocks;
        public double UnusedUnsettledNegativeCashForStocks;
        public double UnsettledPositiveCashForStocks;
        public double StocksLiquidity;
        public double OptionPremiumReq;
        public double UnusedSettledCashForStocks;
        public double UnusedSettledCollateral;
        public double UnusedIntradayInitialMargin;
        public double UsedOvernightInitialMarginForIntraday;
        public double AccruedDividends;
        public double WithdrawableOptionsPremium;
        /// <summary>
        /// Each instance gets its own dictionary. Instances that share Empty also share this
        /// dictionary.
        /// </summary>
        public Dictionary<string, ValueInfoItem> AssetAdditionalInfo = new Dictionary<string, ValueInfoItem>();

        /// <summary>
        /// A single static instance used by every balance constructed with IsEmpty set.
        /// </summary>
        public static AssetBalanceData Empty = new AssetBalanceData();
    }

    [Serializable]
    public class Asset {
        /// <summary>
        /// Marked NonSerialized, so a deserialized Asset has no formatter until CreateFormatter
        /// runs, and the format methods need one.
        /// </summary>
        [NonSerialized]
        private NumberFormatter floatDecimalFormatStatic;

        public int Id;

        public AssetType Type;
        public string Name, Description;

        public double MinChange;
        /// <summary>
        /// Sets the decimals used for truncation, rounding and the formatter. It stays 2 unless
        /// FillByMessage receives a positive MinChange.
        /// </summary>
        public int Point = 2;
        
        /// <summary>
        /// These defaults stay until FillByMessage overwrites them. With "-1" as the TradableId,
        /// Instrument still runs its lookup with id -1.
        /// </summary>
        public string TradableId = "-1";
        public int RouteId = -1;

        public double? CreditForSell;
        public double? LiquidityRate;

        private List<string> _sellExchanges;

        /// <summary>
        /// FillByMessage must run first so that CreateFormatter builds the formatter with the Point
        /// derived from MinChange.
        /// </summary>
        public Asset(AssetTypeMessage assetMessage) {
            FillByMessage(assetMessage);            
            CreateFormatter();
        }

        /// <summary>
        /// Copies the message's generic fields into the asset: MinValue is the Id, MaxValue the
        /// Type, Rate the MinChange, Marker the TradableId, and LowerBound and UpperBound the
        /// credit and liquidity rates. Calling it again on an existing asset does not rebuild the
        /// formatter, so a changed Point reaches formatting only after CreateFormatter runs again.
        /// </summary>
        internal void FillByMessage(AssetTypeMessage message) {
            Id = message.MinValue;
            Name = message.Name;
            Type = (AssetType) message.MaxValue;
            Description = message.Description;
            MinChange = message.Rate;            
            TradableId = message.Marker;
            
            // With a zero or negative MinChange the previous Point is kept.
            if (MinChange > 0) {
                Point = Utils.CountDecimals((decimal) MinChange, 8);
            }

            // A null Level leaves the current RouteId unchanged.
            if (message.Level != null) {
                RouteId = message.Level.Value;
            }

            CreditForSell = message.LowerBound;
            LiquidityRate = message.UpperBound;
        }

        /// <summary>
        /// The route is looked up on every access. A null DCache gives null instead of throwing.
        /// </summary>
        public Route Route {
            get => TradeApplication.Instance.TradeManager.DCache?.RouteCache.FindRouteById(this.RouteId);
        }

        /// <summary>
        /// Each access searches again and returns null when TradableId is empty or not a valid
        /// long. The exact match on tradable id and RouteId is tried first. Failing that, if
        /// exactly two instruments share the id and at least one uses this RouteId, the other one
        /// is returned. For example, instruments on routes 5 and 7 with an asset RouteId of 5
        /// return the route-7 instrument.
        /// </summary>
        public IInstrument Instrument {
            get {
                long assetInstrId;
                if (!string.IsNullOrEmpty(TradableId) && long.TryParse(TradableId, out assetInstrId)) {
                    // Factual route id is RouteId for the message for asset
                    IInstrument instr = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByTradableId(assetInstrId, RouteId);
                    if (instr != null) {
                        return instr;
                    }
                    // If method didn't found appropriate instrument, means that need additional search  
                    var instruments = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentsByTradableId(TradableId);
                    // Trying to find by asset route id
                    if (instruments.Count(x => x.RouteId == RouteId) != 0 && instruments.Count == 2) {
                        return instruments.Where(x => !(x.RouteId == RouteId)).FirstOrDefault();
                    } 
                }
                return null;
            }
        }

        /// <summary>
        /// Built on first access and then cached. UpdateSellExchanges is called only from here, so
        /// later instrument changes do not change the list.
        /// </summary>
        public List<string> SellExchanges {
            get {
                if (_sellExchanges == null) {
                    UpdateSellExchanges();
                }

                return _sellExchanges;
            }
        }

        /// <summary>
        /// Collects the distinct trading exchanges of the asset's instruments, sorts them, and
        /// moves the asset's own instrument exchange to the front. B, A, C with instrument exchange
        /// C gives C, A, B. If that exchange is not in the list, Remove does nothing and Insert
        /// still adds it.
        /// </summary>
        private void UpdateSellExchanges() {
            List<string> exchanges = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentsByAsset(Name)
                .Select(i => i.TradingExchange).Distinct().ToList();
            exchanges.Sort();
            var instr = Instrument;
            if (instr != null) {
                exchanges.Remove(instr.TradingExchange);
                exchanges.Insert(0, instr.TradingExchange);
            }
            
            
            _sellExchanges = exchanges;
        }

        /// <summary>
        /// Writes back the same message fields that FillByMessage reads for identity. CreditForSell
        /// and LiquidityRate are not included.
        /// </summary>
        public AssetTypeMessage ToMessage() {
            return new AssetTypeMessage {
                MinValue = Id,
                Name = Name,
                MaxValue = (int) Type,
                Description = Description,
                Rate = MinChange,
                Marker = TradableId,
                Level = RouteId
            };
        }

        /// <summary>
        /// NaN is shown as zero. The number is formatted with Point decimals and followed by a
        /// space and the asset Name.
        /// </summary>
        public string formatPrice(double value) {
            if (double.IsNaN(value))
                value = 0;
            
            return floatDecimalFormatStatic.FormatNumber(value) + " " + Name;
        }

        public string formatPriceWithOutAssetCurrency(double value) {
            if (double.IsNaN(value))
                value = 0;

            return floatDecimalFormatStatic.FormatNumber(value);
        }


        /// <summary>
        /// Truncates to Point decimals rather than rounding before formatting, so a value just
        /// below a step is not shown as the higher step.
        /// </summary>
        public string formatTruncatePrice(double value) {
            return formatPrice(Utils.TruncateDecimals(value, Point));
        }

        public string formatTruncatePriceWithOutAssetCurrency(double value) {
            return formatPriceWithOutAssetCurrency(Utils.TruncateDecimals(value, Point));
        }

        public double TruncatePrice(double price) {
            return Utils.TruncateDecimals(price, Point);
        }

        /// <summary>
        /// Must run after Point is final, because the decimal count is fixed into the formatter
        /// when it is created.
        /// </summary>
        internal void CreateFormatter() {
            floatDecimalFormatStatic = new NumberFormatter();
            floatDecimalFormatStatic.SetDecimals(Point);
        }

        public override string ToString() {
            return Name;
        }
    }
}
