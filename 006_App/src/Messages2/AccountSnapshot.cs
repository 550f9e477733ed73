using System.Collections.Generic;
using App.Alerts;

namespace Messages2
{
    /// <summary>
    /// The account message (protocol code 14) as the decoder fills it. It is the terminal's
    /// account message (App.Alerts.TradingRequestMessage): the values the account cache reads
    /// (com.TalnoNor.Trading.cache.Account.FillAccount) go to the members it reads them from, the
    /// others are kept here.
    /// </summary>
    internal class AccountSnapshot : TradingRequestMessage
    {
        private int? groupId, clientType, brokerId, type, fundType, availableDayTrades, tradeCount, maxOrdersPerDay, maxPositions, maxPendingOrders, maxOrderAmount;
        private double? waivedMargin, calculatedDrawdown, amount, maxPendingOrdersValue,
            maxOrderCapital, maxWeeklyLossLimit, totalMaxPositionQty, maxUnrealizedLossLimit;
        private string tradeRouteList, email, firstname, lastname, phone;
        private bool? dayTraderPattern, dayTraderPatternProtection, isMaster, isSigned, intradayRiskManagement;
        private byte? accState;
        private readonly List<AlertLevel> positionRecords = new List<AlertLevel>();
        private readonly List<AlertSettings2> positionHoldings = new List<AlertSettings2>();
        private readonly Dictionary<string, string> additionalFields = new Dictionary<string, string>();

        public AccountSnapshot()
        {
            Code = 14;
            Executions = positionRecords;
            Positions = positionHoldings;
            Attributes = additionalFields;
        }

        public void SetAccountId(string value) { OrderId = value; }
        public void SetUserId(string value) { Instrument = value; }
        public void SetLogin(string value) { Portfolio = value; }
        public void SetName(string value) { ClientReference = value; }
        public void SetCommisionPlanId(int? value) { Priority = value; }
        public void SetSpreadPlanId(int? value) { Depth = value; }
        public void SetCrossPlanId(long? value) { Deadline = value; }
        public void SetRiskPlanId(long? value) { SequenceNumber = value; }
        public void SetCustodialPlanId(long? value) { ExpiryTime = value; }
        public void SetSwapPlanId(long? value) { ExecutionId = value; }
        public void SetChargingPlanId(long? value) { ReceivedTime = value; }
        public void SetInterestsOnBalancePlanId(long? value) { Timestamp = value; }
        public void SetAccountVisibilityFlag(AccountVisibility value) { Details = value; }
        public void SetAccountType(com.TalnoNor.Trading.cache.AccountType? value) { AccountKind = value; }
        public void SetAccountTradeStatus(byte? value) { Scale = value; }
        public int? GetAccountTradeStatus() { return Scale; }
        public void SetStopTradingReason(OrderTypes.RiskStatusReason? value) { Side = value; }
        public OrderTypes.RiskStatusReason? GetStopTradingReason() { return Side; }
        public void SetAssetSharesNames(List<string> value) { Tags = value; }
        public void SetCustomProperties(Dictionary<string, string> value) { Metadata = value; }
        public Dictionary<string, string> GetCustomProperties() { return Metadata; }
        public Dictionary<string, string> GetAdditionalFields() { return additionalFields; }
        public List<AlertLevel> GetPositionRecords() { return positionRecords; }
        public List<AlertSettings2> GetPositionHoldings() { return positionHoldings; }
        public void SetLimitGroup(AlertRule value) { Contact = value; }

        public void SetGroupId(int? value) { groupId = value; }
        public void SetClientType(int? value) { clientType = value; }
        public void SetTradingLevel(double? value) { TradingLevel = value; }
        public void SetWarningLevel(double? value) { WarningLevel = value; }
        public void SetMarginLevel(double? value) { MarginLevel = value; }
        public void SetWaivedMargin(double? value) { waivedMargin = value; }
        public void SetBrokerId(int? value) { brokerId = value; }
        public void SetTradeRouteList(string value) { tradeRouteList = value; }
        public void SetType(int? value) { type = value; }
        public void SetMaxDrawdownLevel(double? value) { MaxDrawdownLevel = value; }
        public void SetCalculatedDrawdown(double? value) { calculatedDrawdown = value; }
        public void SetAvailableDayTrades(int? value) { availableDayTrades = value; }
        public void SetDayTraderPattern(bool? value) { dayTraderPattern = value; }
        public void SetDayTraderPatternProtection(bool? value) { dayTraderPatternProtection = value; }
        public void SetIsMaster(bool? value) { isMaster = value; }
        public void SetFundType(int? value) { fundType = value; }
        public void SetIsSigned(bool? value) { isSigned = value; }
        public void SetAccState(byte? value) { accState = value; }
        public void SetAmount(double? value) { amount = value; }
        public void SetTradeCount(int? value) { tradeCount = value; }
        public void SetEmail(string value) { email = value; }
        public void SetFirstname(string value) { firstname = value; }
        public void SetLastname(string value) { lastname = value; }
        public void SetPhone(string value) { phone = value; }
        public void SetIntradayRiskManagement(bool? value) { intradayRiskManagement = value; }
        public void SetMaxDailyLossLimit(double? value) { MaxDailyLossLimit = value; }
        public void SetMaxOrdersPerDay(int? value) { maxOrdersPerDay = value; }
        public void SetMaxPositions(int? value) { maxPositions = value; }
        public void SetMaxPendingOrders(int? value) { maxPendingOrders = value; }
        public void SetMaxPendingOrdersValue(double? value) { maxPendingOrdersValue = value; }
        public void SetMaxOrderCapital(double? value) { maxOrderCapital = value; }
        public void SetMaxWeeklyLossLimit(double? value) { maxWeeklyLossLimit = value; }
        public void SetTotalMaxPositionQty(double? value) { totalMaxPositionQty = value; }
        public void SetMaxUnrealizedLossLimit(double? value) { maxUnrealizedLossLimit = value; }
        public void SetMaxOrderAmount(int? value) { maxOrderAmount = value; }
        public void SetLossLimitPerTrade(double? value) { LossLimitPerTrade = value; }
    }
}
