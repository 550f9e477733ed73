using System.Collections.Generic;
using App.Alerts;
using com.TalnoNor.Trading.util;

namespace Messages2
{
    /// <summary>
    /// One asset balance of the account message (group 37) as the decoder fills it, over the
    /// terminal's balance entry (App.Alerts.AlertSettings2): each value goes to the slot that
    /// com.TalnoNor.Trading.cache.AssetBalance.FillByMessage reads it from.
    /// </summary>
    internal partial class PositionHolding : AlertSettings2
    {
        private bool isEmpty;
        private InfoMap additionalInfo;

        public void SetAssetId(int value) { Mode = value; }

        public void SetIsEmpty(bool value) { isEmpty = value; }

        public void SetTradeCount(int? value) { SlotIndex = value; }

        public void SetBalance(double? value) { Metric02 = value; }
        public void SetTodayFees(double? value) { Metric15 = value; }
        public void SetLockedForOrders(double? value) { Metric04 = value; }
        public void SetTodayRebates(double? value) { Metric20 = value; }
        public void SetStocksValue(double? value) { Metric06 = value; }
        public void SetReservedBalance(double? value) { Metric14 = value; }
        public void SetCreditValue(double? value) { Metric07 = value; }
        public void SetUsedMargin(double? value) { Metric16 = value; }
        public void SetInitialMarginWithoutWaived(double? value) { Metric17 = value; }
        public void SetAvailableMargin(double? value) { Metric01 = value; }
        public void SetMaintanceMargin(double? value) { Metric09 = value; }
        public void SetWarningMargin(double? value) { Metric10 = value; }
        public void SetMarginBeforeWarning(double? value) { Metric11 = value; }
        public void SetDeficiencyMargin(double? value) { Metric12 = value; }
        public void SetSurplusMargin(double? value) { Metric13 = value; }
        public void SetBeginBalance(double? value) { Metric03 = value; }
        public void SetPnl(double? value) { Metric08 = value; }
        public void SetBlockedSum(double? value) { Metric05 = value; }
        public void SetTurnover(double? value) { Metric18 = value; }
        public void SetAmount(double? value) { Metric19 = value; }
        public void SetUnsettledProfit(double? value) { Metric21 = value; }
        public void SetUnsettledLoss(double? value) { Metric22 = value; }
        public void SetUnsettledDeposit(double? value) { Metric24 = value; }
        public void SetCurrentDailyLoss(double? value) { Metric36 = value; }
        public void SetCurrentWeeklyLoss(double? value) { Metric37 = value; }
        public void SetTrailingDrawdownLevel(double? value) { Metric38 = value; }
        public void SetStockReq(double? value) { Metric39 = value; }
        public void SetUnsettledNegativePremium(double? value) { Metric40 = value; }
        public void SetUnusedSettledPremium(double? value) { Metric41 = value; }
        public void SetUnsettledPositivePremium(double? value) { Metric42 = value; }
        public void SetUnsettledPremiumFromOpenSell(double? value) { Metric43 = value; }
        public void SetPremiumFromOpenSell(double? value) { Metric44 = value; }
        public void SetUnusedPremiumFromOpenSell(double? value) { Metric45 = value; }
        public void SetUnsettledNegativeCashForStocks(double? value) { Metric46 = value; }
        public void SetUnusedUnsettledNegativeCashForStocks(double? value) { Metric47 = value; }
        public void SetUnsettledPositiveCashForStocks(double? value) { Metric48 = value; }
        public void SetStocksLiquidity(double? value) { Metric49 = value; }
        public void SetOptionPremiumReq(double? value) { Metric50 = value; }
        public void SetUnsettledLossAvailableForWithdrawal(double? value) { Metric23 = value; }
        public void SetWithdrawableCashForStocks(double? value) { Metric30 = value; }
        public void SetWithdrawableUnsettledPnl(double? value) { Metric31 = value; }
        public void SetUnsettledCollateral(double? value) { Metric32 = value; }
        public void SetSettledCollateral(double? value) { Metric33 = value; }
        public void SetCollateral(double? value) { Metric34 = value; }
        public void SetUnusedSettledCashForStocks(double? value) { Metric25 = value; }
        public void SetUnusedSettledCollateral(double? value) { Metric26 = value; }
        public void SetUnusedIntradayInitialMargin(double? value) { Metric27 = value; }
        public void SetUsedOvernightInitialMarginForIntraday(double? value) { Metric28 = value; }
        public void SetAccruedDividends(double? value) { Metric29 = value; }
        public void SetWithdrawableOptionsPremium(double? value) { Metric51 = value; }

        /// <summary>
        /// The detail rows of the balance, shown in the account details as extra items.
        /// </summary>
        public void SetAdditionalInfo(Dictionary<string, AdditionalInfoItem> value)
        {
            Entries = new Dictionary<string, OrderTypes.ValueInfoItem>();
            additionalInfo = new InfoMap(this);
            foreach (KeyValuePair<string, AdditionalInfoItem> item in value)
                additionalInfo[item.Key] = item.Value;
        }

        public InfoMap GetAdditionalInfo() { return additionalInfo; }

        /// <summary>
        /// The detail rows by key; a row set here lands in the balance entry's Entries.
        /// </summary>
        internal class InfoMap
        {
            private readonly PositionHolding owner;

            public InfoMap(PositionHolding owner)
            {
                this.owner = owner;
            }

            public AdditionalInfoItem this[string key]
            {
                set
                {
                    OrderTypes.ValueInfoItem item = new OrderTypes.ValueInfoItem();
                    item.Update(value);
                    owner.Entries[key] = item;
                }
            }
        }
    }
}
