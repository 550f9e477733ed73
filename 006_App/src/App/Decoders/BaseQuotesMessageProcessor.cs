/*
 * Turns decoded protocol field sets into the application's trading message objects, through three
 * IMessageConverter implementations that each return an array of messages. AccountSnapshotBuilder
 * does most of the work. It copies the scalar account fields, derives the master and fund flags
 * from the account type, and builds the rate, asset holding, detail, property, limit and
 * extra-field collections from nested groups picked by numeric group ids. When the account's trade
 * status and stop reason call for it, it also puts a risk message ahead of the snapshot.
 * AlertMessageBuilder hands its work to TriggeredAlertMessage, and GainersLosersMessageBuilder
 * flattens live and delayed exchange groups into one list of legs.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using FieldModel;
using FieldSetMessages;
using TalnoNor.Messages;

namespace App.Decoders
{
    /// <summary>
    /// Builds one AccountSnapshot from an account field set, plus, in some stopped-trading cases, a
    /// risk message placed before it.
    /// </summary>
    internal class AccountSnapshotBuilder : IMessageConverter
    {
        /// <summary>
        /// Reads fields in a fixed order into a fresh snapshot and returns an array of one or two
        /// messages. Most optional fields go through the nullable getters, so a missing field
        /// leaves that snapshot property null rather than failing here.
        /// </summary>
        public global::com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            global::Messages2.AccountSnapshot snapshot = new global::Messages2.AccountSnapshot();
            // A single shared ProtocolFields instance supplies the field identifiers that are
            // passed to every getter below.
            ProtocolFields fields = ProtocolFields.Instance;
            // The account id is read with the non-nullable getter and then stored as its decimal
            // string, so an id of 42 becomes "42".
            snapshot.SetAccountId(fieldSet.GetInt(fields.AccountId).ToString());
            snapshot.SetGroupId(fieldSet.GetNullableInt(fields.GroupId));
            snapshot.SetName(fieldSet.GetStringOrNull(fields.Name));
            snapshot.SetClientType(fieldSet.GetNullableInt(fields.ClientType));
            snapshot.SetCommisionPlanId(fieldSet.GetNullableInt(fields.CommisionPlanId));
            snapshot.SetSpreadPlanId(fieldSet.GetNullableInt(fields.SpreadPlanId));
            snapshot.SetCrossPlanId(fieldSet.GetNullableLong(fields.CrossPlanId));
            snapshot.SetRiskPlanId(fieldSet.GetNullableLong(fields.RiskPlanId));
            snapshot.SetCustodialPlanId(fieldSet.GetNullableLong(fields.FieldCustodialPlanId));
            snapshot.SetSwapPlanId(fieldSet.GetNullableLong(fields.SwapPlanId));
            snapshot.SetChargingPlanId(fieldSet.GetNullableLong(fields.ChargingPlanId));
            snapshot.SetTradingLevel(fieldSet.GetNullableDouble(fields.TradingLevel));
            snapshot.SetWarningLevel(fieldSet.GetNullableDouble(fields.WarningLevel));
            snapshot.SetMarginLevel(fieldSet.GetNullableDouble(fields.MarginLevel));
            snapshot.SetWaivedMargin(fieldSet.GetNullableDouble(fields.FieldWaivedMargin));
            // The user id is converted to a string only when present, so a missing field stays
            // null instead of turning into an empty string.
            int? userId = fieldSet.GetNullableInt(fields.UserId);
            snapshot.SetUserId(userId.HasValue ? userId.ToString() : null);
            snapshot.SetLogin(fieldSet.GetStringOrNull(fields.Login));
            snapshot.SetBrokerId(fieldSet.GetNullableInt(fields.BrokerId));
            snapshot.SetTradeRouteList(fieldSet.GetStringOrNull(fields.TradeRouteList));
            // The byte type value is widened to int? when present, so a byte 5 becomes int? 5 and
            // a missing field becomes null; the field is read twice, once for the check and once
            // for the value.
            snapshot.SetType(fieldSet.GetNullableByte(fields.Type).HasValue ? new int?((int)fieldSet.GetNullableByte(fields.Type).GetValueOrDefault()) : null);
            // This is read with the non-nullable GetInt and cast straight to the AccountVisibility
            // enum, so any integer passes through unchecked as an enum value.
            snapshot.SetAccountVisibilityFlag((App.Alerts.AccountVisibility)fieldSet.GetInt(fields.AccountVisibilityFlag));
            snapshot.SetMaxDrawdownLevel(fieldSet.GetNullableDouble(fields.MaxDrawdownLevel));
            snapshot.SetCalculatedDrawdown(fieldSet.GetNullableDouble(fields.FieldCalculatedDrawdown));
            snapshot.SetAvailableDayTrades(fieldSet.GetNullableInt(fields.FieldAvailableDayTrades));
            snapshot.SetDayTraderPattern(fieldSet.GetNullableBool(fields.FieldDayTraderPattern));
            snapshot.SetDayTraderPatternProtection(fieldSet.GetNullableBool(fields.FieldDayTraderPatternProtection));
            // The comma-separated names become a list only when the field is present. Split keeps
            // empty entries, so "A,,B" gives three items, one of them empty.
            string assetSharesNames = fieldSet.GetStringOrNull(fields.AssetSharesNames);
            if (assetSharesNames != null)
            {
                snapshot.SetAssetSharesNames(
                    new List<string>(assetSharesNames.Split(','))
                );
            }
            // An explicit AccountType field takes priority: when it is present, IsMaster and
            // FundType are derived from it, and the separate IsMaster and FundType fields are not
            // read at all.
            if (fieldSet.HasField(fields.AccountType))
            {
                AccountType accountType = (AccountType)fieldSet.GetByte(fields.AccountType);
                // SingleCCY and MultiAsset mark the account as non-master and leave FundType
                // unset. ClosedFund gives master with fund type 1, and OpenedFund gives master
                // with fund type 0. Any other value leaves both unset.
                switch (accountType)
                {
                    case AccountType.SingleCCY:
                    case AccountType.MultiAsset:
                        snapshot.SetIsMaster(new bool?(false));
                        break;
                    case AccountType.ClosedFund:
                        snapshot.SetIsMaster(new bool?(true));
                        snapshot.SetFundType(new int?(1));
                        break;
                    case AccountType.OpenedFund:
                        snapshot.SetIsMaster(new bool?(true));
                        snapshot.SetFundType(new int?(0));
                        break;
                }
                // The account type is stored whatever the switch did, including for values that
                // matched no case.
                snapshot.SetAccountType(new AccountType?(accountType));
            }
            else
            {
                // Without AccountType, the master flag and fund type are copied directly from
                // their own optional fields.
                snapshot.SetIsMaster(fieldSet.GetNullableBool(fields.IsMaster));
                // Like the Type field above, a present FundType byte is widened to int? and an
                // absent one stays null.
                snapshot.SetFundType(fieldSet.GetNullableByte(fields.FundType).HasValue ? new int?((int)fieldSet.GetNullableByte(fields.FundType).GetValueOrDefault()) : null);
            }
            // Typed groups with id 58 become alert-level records, and this lookup is checked for
            // null before the loop.
            List<RateMessage> rates = fieldSet.GetGroups<RateMessage>(58);
            if (rates != null)
            {
                foreach (RateMessage rate in rates)
                {
                    App.Alerts.AlertLevel record = new App.Alerts.AlertLevel();
                    record.Category = rate.Side;
                    record.Label = rate.Ticker;
                    record.FirstValue = rate.Mid;
                    record.SecondValue = rate.BidRate;
                    record.ThirdValue = rate.AskRate;
                    // The rate's Status is cast to the ViewMode enum as is, and each record is
                    // appended in group order to the list the snapshot exposes.
                    record.Kind = (OrderTypes.ViewMode)rate.Status;
                    snapshot.GetPositionRecords().Add(record);
                }
            }
            // Each group with id 37 describes one asset. Only groups that carry an AssetId become
            // holdings, and groups without it are dropped silently.
            foreach (FieldSet assetFields in fieldSet.GetGroups(37))
            {
                // The AssetId check decides whether a holding is created at all, so the other
                // fields in a group without an id are ignored.
                if (assetFields.HasField(fields.AssetId))
                {
                    global::Messages2.PositionHolding holding = new global::Messages2.PositionHolding();
                    holding.SetAssetId(assetFields.GetInt(fields.AssetId));
                    // A holding starts marked empty. The presence checks below clear the flag, so
                    // a group that has only an AssetId yields a holding still flagged empty.
                    holding.SetIsEmpty(true);
                    if (assetFields.HasField(fields.Balance))
                    {
                        // Each optional amount is copied only when present and is wrapped in a
                        // nullable, so absent values stay null on the holding rather than becoming
                        // zero.
                        holding.SetBalance(new double?(assetFields.GetDouble(fields.Balance)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.LockedForOrders))
                    {
                        holding.SetLockedForOrders(new double?(assetFields.GetDouble(fields.LockedForOrders)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.TodayFees))
                    {
                        holding.SetTodayFees(new double?(assetFields.GetDouble(fields.TodayFees)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.TodayRebates))
                    {
                        holding.SetTodayRebates(new double?(assetFields.GetDouble(fields.TodayRebates)));
                    }
                    if (assetFields.HasField(fields.PaperStockReq))
                    {
                        holding.SetStocksValue(new double?(assetFields.GetDouble(fields.PaperStockReq)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.ReservedBalance))
                    {
                        holding.SetReservedBalance(new double?(assetFields.GetDouble(fields.ReservedBalance)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.CreditValue))
                    {
                        holding.SetCreditValue(new double?(assetFields.GetDouble(fields.CreditValue)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UsedMargin))
                    {
                        holding.SetUsedMargin(new double?(assetFields.GetDouble(fields.UsedMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldInitialMarginWithoutWaived))
                    {
                        holding.SetInitialMarginWithoutWaived(new double?(assetFields.GetDouble(fields.FieldInitialMarginWithoutWaived)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.AvailableMargin))
                    {
                        holding.SetAvailableMargin(new double?(assetFields.GetDouble(fields.AvailableMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.MaintanceMargin))
                    {
                        holding.SetMaintanceMargin(new double?(assetFields.GetDouble(fields.MaintanceMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldWarningMargin))
                    {
                        holding.SetWarningMargin(new double?(assetFields.GetDouble(fields.FieldWarningMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldMarginBeforeWarning))
                    {
                        holding.SetMarginBeforeWarning(new double?(assetFields.GetDouble(fields.FieldMarginBeforeWarning)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.DeficiencyMargin))
                    {
                        holding.SetDeficiencyMargin(new double?(assetFields.GetDouble(fields.DeficiencyMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.SurplusMargin))
                    {
                        holding.SetSurplusMargin(new double?(assetFields.GetDouble(fields.SurplusMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.BeginBalance))
                    {
                        holding.SetBeginBalance(new double?(assetFields.GetDouble(fields.BeginBalance)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.Pnl))
                    {
                        holding.SetPnl(new double?(assetFields.GetDouble(fields.Pnl)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.BlockedSum))
                    {
                        holding.SetBlockedSum(new double?(assetFields.GetDouble(fields.BlockedSum)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.Turnover))
                    {
                        holding.SetTurnover(new double?(assetFields.GetDouble(fields.Turnover)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.TradeCount))
                    {
                        // TradeCount is the one per-asset value read as an int rather than a
                        // double.
                        holding.SetTradeCount(new int?(assetFields.GetInt(fields.TradeCount)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.Amount))
                    {
                        holding.SetAmount(new double?(assetFields.GetDouble(fields.Amount)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledProfit))
                    {
                        holding.SetUnsettledProfit(new double?(assetFields.GetDouble(fields.UnsettledProfit)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledLoss))
                    {
                        holding.SetUnsettledLoss(new double?(assetFields.GetDouble(fields.UnsettledLoss)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldUnsettledDeposit))
                    {
                        holding.SetUnsettledDeposit(new double?(assetFields.GetDouble(fields.FieldUnsettledDeposit)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.CurrentDailyLoss))
                    {
                        holding.SetCurrentDailyLoss(new double?(assetFields.GetDouble(fields.CurrentDailyLoss)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.CurrentWeeklyLoss))
                    {
                        holding.SetCurrentWeeklyLoss(new double?(assetFields.GetDouble(fields.CurrentWeeklyLoss)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.TrailingDrawdownLevel))
                    {
                        holding.SetTrailingDrawdownLevel(new double?(assetFields.GetDouble(fields.TrailingDrawdownLevel)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.StockReq))
                    {
                        holding.SetStockReq(new double?(assetFields.GetDouble(fields.StockReq)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledNegativePremium))
                    {
                        holding.SetUnsettledNegativePremium(new double?(assetFields.GetDouble(fields.UnsettledNegativePremium)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnusedUnsettledNegativePremium))
                    {
                        holding.SetUnusedSettledPremium(new double?(assetFields.GetDouble(fields.UnusedUnsettledNegativePremium)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledPositivePremium))
                    {
                        holding.SetUnsettledPositivePremium(new double?(assetFields.GetDouble(fields.UnsettledPositivePremium)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledPremiumFromOpenSell))
                    {
                        holding.SetUnsettledPremiumFromOpenSell(new double?(assetFields.GetDouble(fields.UnsettledPremiumFromOpenSell)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.PremiumFromOpenSell))
                    {
                        holding.SetPremiumFromOpenSell(new double?(assetFields.GetDouble(fields.PremiumFromOpenSell)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnusedPremiumFromOpenSell))
                    {
                        holding.SetUnusedPremiumFromOpenSell(new double?(assetFields.GetDouble(fields.UnusedPremiumFromOpenSell)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledNegativeCashForStocks))
                    {
                        holding.SetUnsettledNegativeCashForStocks(new double?(assetFields.GetDouble(fields.UnsettledNegativeCashForStocks)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnusedUnsettledNegativeCashForStocks))
                    {
                        holding.SetUnusedUnsettledNegativeCashForStocks(new double?(assetFields.GetDouble(fields.UnusedUnsettledNegativeCashForStocks)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledPositiveCashForStocks))
                    {
                        holding.SetUnsettledPositiveCashForStocks(new double?(assetFields.GetDouble(fields.UnsettledPositiveCashForStocks)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.StocksLiquidity))
                    {
                        holding.SetStocksLiquidity(new double?(assetFields.GetDouble(fields.StocksLiquidity)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.OptionPremiumReq))
                    {
                        holding.SetOptionPremiumReq(new double?(assetFields.GetDouble(fields.OptionPremiumReq)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledLossAvailableForWithdrawal))
                    {
                        holding.SetUnsettledLossAvailableForWithdrawal(new double?(assetFields.GetDouble(fields.UnsettledLossAvailableForWithdrawal)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.WithdrawableCashForStocks))
                    {
                        holding.SetWithdrawableCashForStocks(new double?(assetFields.GetDouble(fields.WithdrawableCashForStocks)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.WithdrawableUnsettledPnl))
                    {
                        holding.SetWithdrawableUnsettledPnl(new double?(assetFields.GetDouble(fields.WithdrawableUnsettledPnl)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.UnsettledCollateral))
                    {
                        holding.SetUnsettledCollateral(new double?(assetFields.GetDouble(fields.UnsettledCollateral)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.WithdrawableUnsettledCollateral))
                    {
                        holding.SetSettledCollateral(new double?(assetFields.GetDouble(fields.WithdrawableUnsettledCollateral)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.Collateral))
                    {
                        holding.SetCollateral(new double?(assetFields.GetDouble(fields.Collateral)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldUnusedSettledCashForStocks))
                    {
                        holding.SetUnusedSettledCashForStocks(new double?(assetFields.GetDouble(fields.FieldUnusedSettledCashForStocks)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldUnusedSettledCollateral))
                    {
                        holding.SetUnusedSettledCollateral(new double?(assetFields.GetDouble(fields.FieldUnusedSettledCollateral)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldUnusedIntradayInitialMargin))
                    {
                        holding.SetUnusedIntradayInitialMargin(new double?(assetFields.GetDouble(fields.FieldUnusedIntradayInitialMargin)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldUsedOvernightInitialMarginForIntraday))
                    {
                        holding.SetUsedOvernightInitialMarginForIntraday(new double?(assetFields.GetDouble(fields.FieldUsedOvernightInitialMarginForIntraday)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldAccruedDividends))
                    {
                        holding.SetAccruedDividends(new double?(assetFields.GetDouble(fields.FieldAccruedDividends)));
                        holding.SetIsEmpty(false);
                    }
                    if (assetFields.HasField(fields.FieldWithdrawableOptionsPremium))
                    {
                        holding.SetWithdrawableOptionsPremium(new double?(assetFields.GetDouble(fields.FieldWithdrawableOptionsPremium)));
                        holding.SetIsEmpty(false);
                    }
                    // Groups with id 54 are detail sections. Each section has a Name and child
                    // groups with id 11 holding key/value pairs, and these become display items in
                    // the holding's AdditionalInfo dictionary.
                    List<FieldSet> detailGroups = assetFields.GetGroups(54);
                    if (detailGroups.Count > 0)
                    {
                        // The sort index counts every detail item across all sections of this
                        // holding, starting at 2000. With two items in section A and one in B, the
                        // items get 2000, 2001 and 2002, in the order they were received.
                        int sortIndex = 2000;
                        // Each distinct section name gets its own index starting at 2000, so A
                        // becomes 2000 and B 2001. A later section that repeats name A reuses 2000
                        // through the dictionary below.
                        int nextGroupIndex = 2000;
                        Dictionary<string, int> groupIndexes = new Dictionary<string, int>();
                        holding.SetAdditionalInfo(
                            new Dictionary<string, AdditionalInfoItem>()
                        );
                        foreach (FieldSet detailGroup in detailGroups)
                        {
                            string apiKey = detailGroup.GetString(fields.Name);
                            // A section name seen before keeps its first index. A new name takes
                            // the next value, and the counter then advances.
                            if (!groupIndexes.TryGetValue(apiKey, out var groupIndex))
                            {
                                groupIndex = nextGroupIndex++;
                                groupIndexes[apiKey] = groupIndex;
                            }
                            foreach (FieldSet detail in detailGroup.GetGroups(11))
                            {
                                // Item keys combine the section name and the item's Key, so the
                                // same key in two sections stays distinct. The same key repeated
                                // within a section produces the same item key.
                                string detailKey = $"panel.accountDetails.{apiKey}.{detail.GetString(fields.Key)}";
                                string detailValue = detail.GetString(fields.Value);
                                // Assignment by key means a repeated item key replaces the earlier
                                // item, though that item's sort index was already used up. Every
                                // item is a visible string value whose name and tooltip keys equal
                                // its API key.
                                holding.GetAdditionalInfo()[detailKey] = new AdditionalInfoItem
                                {
                                    APIKey = detailKey,
                                    GroupInfo = "panel.accountDetails.Groups." + apiKey,
                                    GroupWeight = $"panel.accountDetails.Groups.{groupIndex}.{apiKey}",
                                    SortIndex = sortIndex++,
                                    NameKey = detailKey,
                                    ToolTipKey = detailKey,
                                    Value = detailValue,
                                    DataType = QuickTableComparingType.STRING,
                                    Visible = true
                                };
                            }
                        }
                    }
                    // The holding is added after its detail items are built, in the order of the
                    // asset groups.
                    snapshot.GetPositionHoldings().Add(holding);
                }
            }
            // The remaining scalar fields follow the same rule: a missing field leaves the
            // snapshot property null.
            snapshot.SetIsSigned(fieldSet.GetNullableBool(fields.IsSigned));
            snapshot.SetAccState(fieldSet.GetNullableByte(fields.AccState));
            snapshot.SetAmount(fieldSet.GetNullableDouble(fields.Amount));
            snapshot.SetTradeCount(fieldSet.GetNullableInt(fields.TradeCount));
            snapshot.SetEmail(fieldSet.GetStringOrNull(fields.Email));
            snapshot.SetFirstname(fieldSet.GetStringOrNull(fields.Firstname));
            snapshot.SetLastname(fieldSet.GetStringOrNull(fields.Lastname));
            snapshot.SetPhone(fieldSet.GetStringOrNull(fields.Phone));
            snapshot.SetIntradayRiskManagement(fieldSet.GetNullableBool(fields.IntradayRiskManagement));
            snapshot.SetAccountTradeStatus(fieldSet.GetNullableByte(fields.AccountTradeStatus));
            snapshot.SetMaxDailyLossLimit(fieldSet.GetNullableDouble(fields.MaxDailyLossLimit));
            snapshot.SetMaxOrdersPerDay(fieldSet.GetNullableInt(fields.MaxOrdersPerDay));
            snapshot.SetMaxPositions(fieldSet.GetNullableInt(fields.MaxPositions));
            snapshot.SetMaxPendingOrders(fieldSet.GetNullableInt(fields.MaxPendingOrders));
            // This value is read as a nullable int and converted to double?, so 500 becomes 500.0
            // and a missing field stays null.
            snapshot.SetMaxPendingOrdersValue((double?)fieldSet.GetNullableInt(fields.MaxPendingOrdersValue));
            snapshot.SetMaxOrderCapital(fieldSet.GetNullableDouble(fields.MaxOrderCapital));
            // When the stop-trading reason byte is present it is cast to RiskStatusReason, and
            // when absent it stays null. The check at the end of this method relies on this value.
            snapshot.SetStopTradingReason(fieldSet.GetNullableByte(fields.StopTradingReason).HasValue ? new OrderTypes.RiskStatusReason?((OrderTypes.RiskStatusReason)fieldSet.GetNullableByte(fields.StopTradingReason).GetValueOrDefault()) : null);
            snapshot.SetInterestsOnBalancePlanId(fieldSet.GetNullableLong(fields.InterestsOnBalancePlanId));
            snapshot.SetMaxWeeklyLossLimit(fieldSet.GetNullableDouble(fields.MaxWeeklyLossLimit));
            snapshot.SetTotalMaxPositionQty(fieldSet.GetNullableDouble(fields.TotalMaxPositionQty));
            snapshot.SetMaxUnrealizedLossLimit(fieldSet.GetNullableDouble(fields.MaxUnrealizedLossLimit));
            snapshot.SetMaxOrderAmount(fieldSet.GetNullableInt(fields.MaxOrderAmount));
            snapshot.SetLossLimitPerTrade(fieldSet.GetNullableDouble(fields.FieldLossLimitPerTrade));
            // Top-level groups with id 11 are custom properties. The dictionary is only created
            // when at least one group exists, so with none the custom properties stay unset.
            List<FieldSet> propertyFields = fieldSet.GetGroups(11);
            if (propertyFields.Count > 0)
            {
                snapshot.SetCustomProperties(new Dictionary<string, string>());
                foreach (FieldSet property in propertyFields)
                {
                    string key = property.GetString(fields.Key);
                    string value = property.GetString(fields.Value);
                    // This writes into the dictionary set just above, and a repeated key keeps the
                    // last value.
                    snapshot.GetCustomProperties()[key] = value;
                }
            }
            // Only the first portfolio group with id 95 is used, and it is turned into a limit
            // rule whose steps come from its child quotes.
            PortfolioMessage portfolio = fieldSet.GetFirstGroup<PortfolioMessage>(95);
            if (portfolio != null)
            {
                List<App.Alerts.AlertRuleStep> entries = new List<App.Alerts.AlertRuleStep>();
                // Each child quote becomes one step, with SmallCount as the step and Price as the
                // weight, kept in child order.
                foreach (QuoteMessage quote in portfolio.Children)
                {
                    App.Alerts.AlertRuleStep entry = new App.Alerts.AlertRuleStep();
                    entry.Step = quote.SmallCount;
                    entry.Weight = quote.Price;
                    entries.Add(entry);
                }
                App.Alerts.AlertRule limitGroup = new App.Alerts.AlertRule();
                // StatusCode is cast to ExecutionFlag as is, and OptionalQuantity becomes the
                // rule's threshold.
                limitGroup.Source = (OrderTypes.ExecutionFlag)portfolio.StatusCode;
                limitGroup.Threshold = portfolio.OptionalQuantity;
                limitGroup.Steps = entries;
                snapshot.SetLimitGroup(limitGroup);
            }
            // Groups with id 71 are added by Name to the additional fields, and a repeated name
            // overwrites the earlier value.
            foreach (FieldSet extraField in fieldSet.GetGroups(71))
            {
                snapshot.GetAdditionalFields()[extraField.GetString(fields.Name)] = extraField.GetString(fields.Value);
            }
            // The trade status is read back from the snapshot as int?, after the byte was stored
            // above.
            int? tradeStatus = snapshot.GetAccountTradeStatus();
            // With the non-short-circuit & both sides are evaluated, and the test holds only when
            // the status is present and equals 3. A missing status reads as 0 and fails the first
            // side as well.
            if ((tradeStatus.GetValueOrDefault() == 3) & (tradeStatus != null))
            {
                OrderTypes.RiskStatusReason? stopReason = snapshot.GetStopTradingReason();
                if (stopReason != null)
                {
                    // The risk message is built from the fully populated snapshot, so it has to
                    // come after all the fields are set. If the builder returns null, only the
                    // snapshot is returned.
                    App.Messages2.DetailMessage stoppedMessage = Utils.BuildRiskLimitMessage(snapshot);
                    if ((object)stoppedMessage != null)
                    {
                        // The risk message comes first in the array and the snapshot second.
                        return new global::com.TalnoNor.Trading.message.Message[]
                        {
                            stoppedMessage,
                            snapshot
                        };
                    }
                }
            }
            // This is the default result when the stopped-trading condition or the stop reason is
            // absent, or when no risk message was built.
            return new global::com.TalnoNor.Trading.message.Message[]
            {
                snapshot
            };
        }
    }
    /// <summary>
    /// Converts an alert field set through TriggeredAlertMessage and returns its result as a single
    /// message.
    /// </summary>
    internal class AlertMessageBuilder : IMessageConverter
    {
        public global::com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            // All field parsing happens inside TriggeredAlertMessage, and the generated message is
            // returned without further changes.
            App.Alerts.AlertMessage alertMessage = new TriggeredAlertMessage(fieldSet).GenerateAlertMessage();
            return new global::com.TalnoNor.Trading.message.Message[]
            {
                alertMessage
            };
        }
    }
    /// <summary>
    /// Builds one gainers/losers message, turning each record of the live and delayed exchange
    /// groups into a leg.
    /// </summary>
    internal class GainersLosersMessageBuilder : IMessageConverter
    {
        /// <summary>
        /// Header fields come first: the algorithm id and name are read with non-nullable getters,
        /// and the top count is optional. Legs are then appended, all live ones before any delayed
        /// ones.
        /// </summary>
        public global::com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields fields = ProtocolFields.Instance;
            App.Alerts.AlgorithmGainersLosersMessage message = new App.Alerts.AlgorithmGainersLosersMessage();
            message.RequestId = fieldSet.GetLong(fields.FieldAlgorithmId);
            message.SortOrder = fieldSet.GetNullableInt(fields.FieldAlgorithmTop);
            message.Title = fieldSet.GetString(fields.FieldAlgorithmName);
            // Typed groups with id 67 each carry an exchange Name and child records with id 68.
            // Each record becomes a leg tagged with that exchange name and a false flag.
            foreach (ItemNameMessage exchangeGroup in fieldSet.GetGroups<ItemNameMessage>(67))
            {
                foreach (DetailedRecordMessage record in exchangeGroup.GetGroups<DetailedRecordMessage>(68))
                {
                    message.Legs.Add(this.CreateEntry(exchangeGroup.Name, record, false));
                }
            }
            // Delayed data sits in the first group with id 100, whose Items use the same
            // name-plus-records layout as the live groups. When that group is absent, only live
            // legs are produced.
            ItemListMessage delayedGroups = fieldSet.GetFirstGroup<ItemListMessage>(100);
            if (delayedGroups != null)
            {
                foreach (ItemNameMessage delayedExchangeGroup in delayedGroups.Items)
                {
                    foreach (DetailedRecordMessage delayedRecord in delayedExchangeGroup.GetGroups<DetailedRecordMessage>(68))
                    {
                        // Delayed records go through the same mapping, differing only in the true
                        // flag passed in.
                        message.Legs.Add(this.CreateEntry(delayedExchangeGroup.Name, delayedRecord, true));
                    }
                }
            }
            return new global::com.TalnoNor.Trading.message.Message[]
            {
                message
            };
        }
        /// <summary>
        /// Maps one record onto a parameter entry. The exchange name becomes Category, and most of
        /// the other fields are copied one to one from the record.
        /// </summary>
        private AlgorithmSettings.GainersLosersParameters CreateEntry(string marketDataExchange, DetailedRecordMessage gainersLosersGroup, bool isDelayed)
        {
            AlgorithmSettings.GainersLosersParameters entry = new AlgorithmSettings.GainersLosersParameters();
            entry.Name = gainersLosersGroup.Code;
            entry.AlgorithmId = gainersLosersGroup.Id;
            entry.Interval = gainersLosersGroup.Level;
            entry.Limit = gainersLosersGroup.Depth;
            entry.Category = marketDataExchange;
            entry.Market = gainersLosersGroup.Comment;
            entry.Depth = gainersLosersGroup.Quantity;
            entry.Threshold = gainersLosersGroup.Price;
            // Rank is cast to the GainersLosers Behavior enum as is.
            entry.GainersLosersMode = (global::com.TalnoNor.Trading.commons.cache.Algorithm.GainersLosers.Behavior)gainersLosersGroup.Rank;
            entry.MinimumChange = gainersLosersGroup.StopPrice;
            // The isDelayed argument is stored in IsEnabled, so live legs get false and delayed
            // legs get true.
            entry.IsEnabled = isDelayed;
            return entry;
        }
    }
}
