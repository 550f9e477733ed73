/*
 * Builds the ordered list of row keys that the instrument details panel shows for the instrument
 * held in a VerticalPanelDataProvider2. GetInstrumentItems picks a base key list by instrument
 * type and appends conditional rows. It then calls the Add* helpers, which each append to the same
 * list in place, so the order of the calls fixes the row order. Several helpers add one set of
 * rows per product type from RiskPlan.GetAvailableProductTypes, adding a product-type suffix to
 * each key when more than one type is available. Tick band, margin and leverage rows pack extra
 * values into the key, joined by GuiSeparator, and the finished list passes through
 * RemoveForbiddenItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using Core2;
using Controls2;
using ICSharpCode.NRefactory;
using InstrumentTypeHelpers;
using Instruments2;
using MarketDepth;
using Resources;
using LorbeVik.Cache.Instruments;
using ugsB;
using InstrumentList = Trading.CustomLists.CustomList;
using MarginItem = TradeHistory.MarginRequirement;

using IHideHiddenItemsTable = Charting.ILocalizable;
using IResetItemsTable = Resources.IThemeable;
namespace App.Panels
{
    [ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, IHideHiddenItemsTable, IResetItemsTable, IQuoteListener, IDetailsPanelProvider
    {
        /// <summary>
        /// Returns the zero-based position encoded in a commission key. The base key itself maps to
        /// 0. Any other key is split on CommissionItem.CommisionSplitterArr and its second part is
        /// read as a one-based number, so a key whose second part is "3" yields 2. A key with fewer
        /// than two parts throws IndexOutOfRangeException, and a non-numeric second part throws
        /// FormatException from int.Parse.
        /// </summary>
        private static int ParseCommissionIndex(string inputKey, string baseKey)
        {
            if (inputKey == baseKey) return 0;
            // RemoveEmptyEntries drops empty parts, so doubled separators do not shift the number
            // into another position.
            var keyArr = inputKey.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
            // Subtracting 1 turns the one-based suffix into a zero-based index, so a suffix of 0
            // gives -1.
            int index = int.Parse(keyArr[1]) - 1;
            return index;
        }

        /// <summary>
        /// Returns the row keys for the instrument in VerticalPanelDataProvider.Value. The value is
        /// cast to IInstrument, so a value of another type throws InvalidCastException, while a
        /// null value yields an empty list. Each instrument-type branch builds its own base list
        /// and appends the shared conditional rows, and the steps after the branches apply to every
        /// type. sett is not read here and is only passed on to the helpers.
        /// </summary>
        public static List<string> GetInstrumentItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<string> itemsForTable = null;
            
            global::Trading.Orders.IInstrument instrument = (global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value;
            var account = VerticalPanelDataProvider.Account;
            
            // This check runs before any branch dereferences instrument, and the empty list is
            // returned without going through RemoveForbiddenItems.
            if (instrument == null)
            {
                return new List<string>();
            }

            // EQUITIES, FUTURES and EtfPic share the same tail of additions; only the base list
            // differs, and the inner check picks it.
            if (instrument.InstrType == InstrumentTypeEnum.EQUITIES || instrument.InstrType == InstrumentTypeEnum.FUTURES || instrument.InstrType == InstrumentTypeEnum.EtfPic)
            {
                if (instrument.InstrType == InstrumentTypeEnum.EQUITIES || instrument.InstrType == InstrumentTypeEnum.FUTURES)
                {
                    // Base rows for equities and futures, in display order. Unlike the EtfPic
                    // list, this one has InstrumentType, InstrumentId, issuer, strike price,
                    // SettlementType and ListingLevel.
                    itemsForTable = new List<string>
                    {
                        _SYMBOL,
                        ExchangeTicker,
                        Description,
                        ShortName,
                        Section,
                        InstrumentType,
                        Exchange,
                        InstrumentId,
                        _ISSUER,
                        IssueCountry,
                        _STRIKE_PRICE,
                        SettlementType,
                        TradingCurrency,
                        QuotingTypeKey,
                        QuotingBasis,
                        MinQuoteIncrement,
                        ListingLevel,
                        _LOT_SIZE_CONTRACT_MULTIPLIER,
                        PriceType,
                        ExchangeTimeZone,
                        UserTimeZone,
                        ForIis,
                        InstrumentIdCode,
                        SendToBroker,
                        DurationInfo,
                        OrderPriceExpirationTime,
                        OrderPriceValidationRange,
                    };
                }
                else
                {
                    // EtfPic base list. It adds _MATURITY_DATE and leaves out InstrumentType,
                    // InstrumentId, _ISSUER, _STRIKE_PRICE, SettlementType and ListingLevel
                    // compared with the list above.
                    itemsForTable = new List<string>
                    {
                        _SYMBOL,
                        ExchangeTicker,
                        Description,
                        ShortName,
                        Section,
                        Exchange,
                        _MATURITY_DATE,
                        IssueCountry,
                        TradingCurrency,
                        QuotingTypeKey,
                        QuotingBasis,
                        MinQuoteIncrement,
                        _LOT_SIZE_CONTRACT_MULTIPLIER,
                        PriceType,
                        ExchangeTimeZone,
                        UserTimeZone,
                        ForIis,
                        InstrumentIdCode,
                        SendToBroker,
                        DurationInfo,
                        OrderPriceExpirationTime,
                        OrderPriceValidationRange,
                    };
                } 
                // Isin lands after the base list and before the product-type rows, so its position
                // differs from the FXorDEPO branch, where it is added near the end.
                if (!string.IsNullOrEmpty(instrument.ISIN))// те которые не имеют поля ISIN, не выводятся
                    itemsForTable.Add(Isin); 

                // Each of these keys becomes one row, or one row per available product type with a
                // suffix when RiskPlan reports more than one type; see AddProductTypeKeys.
                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                // A null MaxLotInCash and the value -1 both suppress the row; any other value,
                // including 0, shows it.
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                // This key is a literal string rather than a named constant and is repeated in
                // every branch, so a change to it has to be made in each place.
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                // The helpers run in a fixed order: tick rows, today's day periods, margin, then
                // fees and swaps, then rebates. Changing this order changes the row order in the
                // panel.
                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.FundsETF)
            {
                // Fund and ETF base list, the only one that has FundType.
                itemsForTable = new List<string>
                {
                    _SYMBOL,
                    ExchangeTicker,
                    Description,
                    ShortName,
                    Section,
                    InstrumentType,
                    InstrumentId,
                    _ISSUER,
                    IssueCountry,
                    SettlementType,
                    FundType,
                    TradingCurrency,
                    QuotingTypeKey,
                    QuotingBasis,
                    MinQuoteIncrement,
                    ListingLevel,
                    _LOT_SIZE_CONTRACT_MULTIPLIER,
                    PriceType,
                    ExchangeTimeZone,
                    UserTimeZone,
                    ForIis,
                    InstrumentIdCode,
                    SendToBroker,
                    DurationInfo,
                    OrderPriceExpirationTime,
                    OrderPriceValidationRange,
                };
                if (!string.IsNullOrEmpty(instrument.ISIN)) itemsForTable.Add(Isin);
                // This branch alone shows the option exercise style row, and only when
                // ExerciseStyle is set.
                if (instrument.ExerciseStyle != null) itemsForTable.Add(_OPTION_EXERCISE_STYLE);
                // From here the branch repeats the tail used for equities.
                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.BOND)
            {
                // Bond base list, with bond-specific rows such as bond type, coupon and
                // amortization types, and the issue, offer and next payment dates.
                itemsForTable = new List<string>
                {
                    _SYMBOL,
                    ExchangeTicker,
                    _BOND_TYPE,
                    Description,
                    ShortName,
                    Section,
                    CouponType,
                    CouponFrequency,
                    AmortizationType,
                    TradingCurrency,
                    QuotingTypeKey,
                    QuotingBasis,
                    MinQuoteIncrement,
                    _LOT_SIZE_CONTRACT_MULTIPLIER,
                    PriceType,
                    ExchangeTimeZone,
                    UserTimeZone,
                    DefaultPointCost,
                    _UNDERLIER,
                    ForIis,
                    InstrumentIdCode,
                    SendToBroker,
                    DurationInfo,
                    SettlementType,
                    _MATURITY_DATE,
                    ExpirationDate,
                    IssueDate,
                    OfferDate,
                    _NEXT_PAYMENT_DATE,
                    CouponPeriod,
                };
                // Coupon rate and accrued interest rows are left out for the Zerro coupon cycle
                // and added for every other cycle. They go after CouponPeriod and before the
                // order-price and buyback rows.
                if (instrument.CouponCycle != BondCouponCycleEnum.Zerro)
                {
                    itemsForTable.Add(_COUPON_RATE);
                    itemsForTable.Add(_ACCRUED_INTEREST);
                }
                // These rows are appended after the coupon rows so that they follow them; in the
                // other branches the order-price rows sit inside the base list.
                itemsForTable.AddRange(new[]
                {
                    OrderPriceExpirationTime,
                    OrderPriceValidationRange,
                    BuybackDate,
                    PutOfferDate,
                });


                if (!string.IsNullOrEmpty(instrument.ISIN)) itemsForTable.Add(Isin);

                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.IndexCurrency)
            {

                // Index and currency base list, the only base list that has OptionType.
                itemsForTable = new List<string>
                {
                    _SYMBOL,
                    ExchangeTicker,
                    Description,
                    ShortName,
                    Section,
                    TradingCurrency,
                    QuotingTypeKey,
                    QuotingBasis,
                    MinQuoteIncrement,
                    _LOT_SIZE_CONTRACT_MULTIPLIER,
                    PriceType,
                    ExchangeTimeZone,
                    UserTimeZone,
                    DefaultPointCost,
                    _UNDERLIER,
                    ForIis,
                    InstrumentIdCode,
                    SendToBroker,
                    DurationInfo,
                    SettlementType,
                    _MATURITY_DATE,
                    ExpirationDate,
                    OptionType,
                    OrderPriceExpirationTime,
                    OrderPriceValidationRange,
                };
                if (!string.IsNullOrEmpty(instrument.ISIN)) itemsForTable.Add(Isin);
                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.Warrant)
            {
                // Warrant base list, with Exchange, _MATURITY_DATE and ListingLevel but no
                // underlier row.
                itemsForTable = new List<string>
                {
                    _SYMBOL,
                    ExchangeTicker,
                    Description,
                    ShortName,
                    Section,
                    Exchange,
                    TradingCurrency,
                    QuotingTypeKey,
                    QuotingBasis,
                    MinQuoteIncrement,
                    DurationInfo,
                    _MATURITY_DATE,
                    ListingLevel,
                    _LOT_SIZE_CONTRACT_MULTIPLIER,
                    PriceType,
                    ExchangeTimeZone,
                    UserTimeZone,
                    ForIis,
                    InstrumentIdCode,
                    SendToBroker,
                    DurationInfo,
                    OrderPriceExpirationTime,
                    OrderPriceValidationRange,
                };
                if (!string.IsNullOrEmpty(instrument.ISIN)) itemsForTable.Add(Isin);
                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
            }
            else if (instrument.InstrType == InstrumentTypeEnum.FXorDEPO) //FX or Depo
            {

                // FX and deposit base list; here ShortName comes before Description, unlike the
                // other lists.
                itemsForTable = new List<string>
                {
                    _SYMBOL,
                    ExchangeTicker,
                    ShortName,
                    Description,
                    Section,
                    TradingCurrency,
                    QuotingTypeKey,
                    QuotingBasis,
                    MinQuoteIncrement,
                    _LOT_SIZE_CONTRACT_MULTIPLIER,
                    PriceType,
                    ExchangeTimeZone,
                    UserTimeZone,
                    _UNDERLIER,
                    ForIis,
                    InstrumentIdCode,
                    SendToBroker,
                    DurationInfo,
                    SettlementType,
                    OrderPriceExpirationTime,
                    OrderPriceValidationRange,
                };
                // The exercise remark row is shown only when Exp1 differs from ShortName. String
                // != compares values, so a null on only one side also counts as different.
                if (instrument.Exp1 != instrument.ShortName) itemsForTable.Add(Exerciseremark);
                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
                // In this branch Isin and _MATURITY_DATE are appended after all the helper rows
                // rather than before them. The maturity row is skipped when MaturityDate equals
                // DateTime.MinValue.
                if (!string.IsNullOrEmpty(instrument.ISIN)) itemsForTable.Add(Isin);
                if (instrument.MaturityDate != DateTime.MinValue) itemsForTable.Add(_MATURITY_DATE);

            }
            else
            {
                // Fallback base list for every other instrument type; the steps below adjust it
                // for SingleStockFutureBox, INDICES and option types.
                itemsForTable = new List<string>
                {
                    _SYMBOL,
                    ExchangeTicker,
                    Description,
                    ShortName,
                    Section,
                    TradingCurrency,
                    QuotingTypeKey,
                    QuotingBasis,
                    MinQuoteIncrement,
                    _LOT_SIZE_CONTRACT_MULTIPLIER,
                    PriceType,
                    ExchangeTimeZone,
                    UserTimeZone,
                    _UNDERLIER,
                    ForIis,
                    InstrumentIdCode,
                    SendToBroker,
                    DurationInfo,
                    SettlementType,
                    OrderPriceExpirationTime,
                    OrderPriceValidationRange,
                };
                AddProductTypeKeys(IssueSize, account, instrument, itemsForTable);
                AddProductTypeKeys(_FACE_VALUE, account, instrument, itemsForTable);
                if (instrument.MaxLotInCash != null && instrument.MaxLotInCash != -1)
                {
                    itemsForTable.Add(_MAX_LOT_IN_CASH);
                }
                AddProductTypeKeys(BasicRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys(VariableRiskRate, account, instrument, itemsForTable);
                AddProductTypeKeys("InstrumentDetailsPanel.AllowShortPositions", account, instrument, itemsForTable);
                var instrumentType = instrument.InstrType;
                // For SingleStockFutureBox, DefaultPointCost is swapped for _TICK_COST at the same
                // index so the row keeps its position. The swap happens only if DefaultPointCost
                // is already in the list at this point.
                if (instrumentType == InstrumentTypeEnum.SingleStockFutureBox)
                {
                    int pointCostIndex = itemsForTable.IndexOf(DefaultPointCost);
                    if (pointCostIndex >= 0)
                    {
                        itemsForTable.RemoveAt(pointCostIndex);
                        itemsForTable.Insert(pointCostIndex, _TICK_COST);
                    }
                }
                // For INDICES the duration and default point cost rows are dropped when present.
                // Remove then drops the first OrderPriceExpirationTime entry and does nothing if
                // it is absent.
                if (instrumentType == InstrumentTypeEnum.INDICES)
                {
                    int durationIndex = itemsForTable.IndexOf(DurationInfo);
                    int pointCostIndex = itemsForTable.IndexOf(DefaultPointCost);
                    if (durationIndex > -1) itemsForTable.RemoveAt(durationIndex);
                    if (pointCostIndex > -1) itemsForTable.RemoveAt(pointCostIndex);
                    itemsForTable.Remove(OrderPriceExpirationTime);
                }
                // Option types get an exercise remark row under the same rule as the FXorDEPO
                // branch: Exp1 must differ from ShortName.
                if (InstrumentTypeEnum_Extensions.IsOption(instrumentType) && instrument.Exp1 != instrument.ShortName)
                {
                    itemsForTable.Add(Exerciseremark);
                }

                AddQuotingItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddDayPeriodItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddMarginItems(itemsForTable, VerticalPanelDataProvider, sett);
                AddFeeItems2(itemsForTable, VerticalPanelDataProvider, sett);
                AddRebateItems(itemsForTable, VerticalPanelDataProvider, sett);
                
                // This runs again after the helpers because AddQuotingItems appends
                // DefaultPointCost for Points quoting, and that row is also kept off index panels.
                if (instrumentType == InstrumentTypeEnum.INDICES)
                {
                    itemsForTable.Remove(DurationInfo);
                    itemsForTable.Remove(DefaultPointCost);
                }

                // For the fallback types, Isin comes after all the helper rows.
                if (!string.IsNullOrEmpty(instrument.ISIN)) itemsForTable.Add(Isin);
            }
            // Leverage rows and every step below apply to all instrument types, after the type
            // branch.
            AddLeverageItems(itemsForTable, VerticalPanelDataProvider, sett);

            // The UIN and KSUI code rows appear only when InstrumentList returns a non-empty value
            // for the instrument.
            if (!string.IsNullOrEmpty(InstrumentList.GetUin(instrument))) itemsForTable.Add(Uin);
            if (!string.IsNullOrEmpty(InstrumentList.GetKsuiCode(instrument))) itemsForTable.Add(KsuiCode);
            
            // add risk additional rows
            var availableProductTypes = RiskPlan.GetAvailableProductTypes(account, instrument);
            // VmPosCalcType is added only when the sole available product type is General. No
            // product types, several types, or one other type all skip it.
            if (availableProductTypes.Count == 1 && availableProductTypes[0] == ProductType.General)
            {
                itemsForTable.Add(VmPosCalcType);
            }

            // Each additional-info entry adds its NameKey as a row key, in the order the Values
            // collection yields them.
            foreach (var ai in instrument.InstrumentAdditionalInfo.Values)
            {
                itemsForTable.Add(ai.NameKey);  
            }
            // The ETB row is hidden when GetETB returns the translated general.N_A text, so the
            // check depends on the current localization of that key.
            if (instrument.Level1.GetETB() != global::Charting.Localization2.Translate("general.N_A")) itemsForTable.Add(_ETB);

            // Each Level1 unit, lot size and tender period row is shown only when its getter
            // returns a non-empty string.
            if (!string.IsNullOrEmpty(instrument.Level1.GetTradingUnit())) itemsForTable.Add(_TRADING_UNIT);
            if (!string.IsNullOrEmpty(instrument.Level1.GetPriceQuoteUnit())) itemsForTable.Add(_PRICE_QUOTE_UNIT);
            if (!string.IsNullOrEmpty(instrument.Level1.GetDeliveryUnit())) itemsForTable.Add(_DELIVERY_UNIT);
            if (!string.IsNullOrEmpty(instrument.Level1.GetLotSize())) itemsForTable.Add(_LOT_SIZE);

            if (!string.IsNullOrEmpty(instrument.Level1.GetTenderPeriodStartDate()))
                itemsForTable.Add(_TENDER_PERIOD_START_DATE);
            if (!string.IsNullOrEmpty(instrument.Level1.GetTenderPeriodEndDate()))
                itemsForTable.Add(_TENDER_PERIOD_END_DATE);

            // The two pretrade risk row groups are added first-then-second, after all the Level1
            // rows.
            AddPretradeRiskRows(PretradeRiskRow1, itemsForTable, VerticalPanelDataProvider, sett);
            AddPretradeRiskRows(PretradeRiskRow2, itemsForTable, VerticalPanelDataProvider, sett);
            
            // Every key in the instrument's SMFlags.Flags dictionary is appended as its own row,
            // after all other rows.
            itemsForTable.AddRange(instrument.SMFlags.Flags.Keys);

            // Callers get the result of RemoveForbiddenItems, not the raw list built above.
            return RemoveForbiddenItems(itemsForTable, VerticalPanelDataProvider);
        }
        /// <summary>
        /// Adds key once when instrument is null or RiskPlan reports at most one product type.
        /// Otherwise it adds one entry per product type, appending "." and the GetProductTypeSuffix
        /// result when that suffix is non-empty. With Delivery and Intraday available, key K
        /// becomes K.product_type_position and K.product_type_transaction, and a type with no
        /// suffix adds the bare K.
        /// </summary>
        private static void AddProductTypeKeys(string key, Account account, global::Trading.Orders.IInstrument instrument, List<string> currentItems)
        {
            if (instrument == null || RiskPlan.GetAvailableProductTypes(account, instrument).Count <= 1)
            {
                currentItems.Add(key);
                return;
            }

            foreach (var productType in RiskPlan.GetAvailableProductTypes(account, instrument))
            {
                var keyWithProductTypeLocKey = key;
                var productTypeLocKey = GetProductTypeSuffix(productType);
                if (!string.IsNullOrEmpty(productTypeLocKey))
                {
                    keyWithProductTypeLocKey = key + "." + productTypeLocKey;
                }
                currentItems.Add(keyWithProductTypeLocKey);
            }
        }

        /// <summary>
        /// Adds one row per day period from the instrument session's GetTodayDayPeriods. Each key
        /// is the zero-based position, a dot, and the GetDayPeriodText text, so a second period
        /// with text P becomes "1.P". The position prefix keeps periods with the same text
        /// distinct.
        /// </summary>
        private static void AddDayPeriodItems(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            var timezones = ((global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value).Session.GetTodayDayPeriods();
            for (int i = 0; i < timezones.Count; i++)
            {
                var tzName = GetDayPeriodText(timezones[i]);
                itemsForTable.Add($"{i.ToString()}.{tzName}");
            }
        }
        /// <summary>
        /// Calls the overload below once per product type that RiskPlan reports for the account and
        /// instrument, in that order; with no product types nothing is added.
        /// </summary>
        private static void AddMarginItems(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            var instrument = (global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value;
            var account = VerticalPanelDataProvider.Account;

            var availableProductTypes = RiskPlan.GetAvailableProductTypes(account, instrument);
            foreach (var productType in availableProductTypes)
            {
                AddMarginItems(itemsForTable, account, instrument, productType);
            }
        }
        /// <summary>
        /// Picks margin row keys from the two RiskPlan flags, UseOvernightMargin and
        /// UseLongShortMargin, and collects them in marginRowKeys. It adds a haircut row when the
        /// filtered accounts share one currency, then copies all keys to itemsForTable. The four
        /// flag combinations are exclusive, so exactly one branch runs.
        /// </summary>
        private static void AddMarginItems(List<string> itemsForTable, Account account, global::Trading.Orders.IInstrument instrument, ProductType productType)
        {
            // The suffix is empty when there is only one product type, so instruments with a
            // single type keep unsuffixed keys.
            var productTypeLocKey = RiskPlan.GetAvailableProductTypes(account, instrument).Count > 1 ? GetProductTypeSuffix(productType) : string.Empty;

            List<string> marginRowKeys = new List<string>();

            // With neither overnight nor long/short margin, only the day position calculation row
            // is added.
            if (!RiskPlan.UseOvernightMargin(account, instrument, productType) && !RiskPlan.UseLongShortMargin(account, instrument, productType))
            {

                AddMarginKey(DayPosCalcFmtType, marginRowKeys, account, instrument, productType);
            }
            else if (RiskPlan.UseOvernightMargin(account, instrument, productType) && !RiskPlan.UseLongShortMargin(account, instrument, productType))
            {
                // Overnight margin alone gives the overnight calculation row and its plan children
                // count row.
                AddMarginKey(OverPosCalcFmtType, marginRowKeys, account, instrument, productType);
                AddMarginKey(OverPlanChildrenCount, marginRowKeys, account, instrument, productType);
            }
            else if (!RiskPlan.UseOvernightMargin(account, instrument, productType) && RiskPlan.UseLongShortMargin(account, instrument, productType))
            {
                // Long/short margin alone gives the order calculation row and its plan children
                // count row.
                AddMarginKey(OrdPosCalcFmtType, marginRowKeys, account, instrument, productType);
                AddMarginKey(OrdPlanChildrenCount, marginRowKeys, account, instrument, productType);
            }
            else if (RiskPlan.UseOvernightMargin(account, instrument, productType) && RiskPlan.UseLongShortMargin(account, instrument, productType))
            {
                // With both flags set, CleanPosCalcType falls back to the single day row; any
                // other result shows the four basis and basis-overnight rows.
                var type = RiskPlan.GetCalculateMarginTypeNullable(account, instrument, productType);
                if (type != MarginTypes.CleanPosCalcType)
                {
                    AddMarginKey(BasisPosCalcFmtType, marginRowKeys, account, instrument, productType);
                    AddMarginKey(BasisOvernightPosCalcFmtType, marginRowKeys, account, instrument, productType);
                    AddMarginKey(BasisPlanChildrenCount, marginRowKeys, account, instrument, productType);
                    AddMarginKey(BasisOvernightPlanChildrenCount, marginRowKeys, account, instrument, productType);
                }
                else
                {
                    AddMarginKey(DayPosCalcFmtType, marginRowKeys, account, instrument, productType);
                }
            }
            // The accounts come from the current user session's account cache, not from the
            // account parameter, so the haircut row depends on all filtered accounts.
            var accounts = global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false);

            // No accounts means no haircut row, and a single account always counts as one
            // currency. For several accounts the loop compares each currency with the first, and
            // any mismatch clears the flag.
            if (accounts.Count > 0)
            {
                bool haveSameCurrency = true;

                if(accounts.Count > 1)
                {
                    string currency = accounts[0].Currency;
                    for (int i = 0; i < accounts.Count; i++)
                    {
                        haveSameCurrency &= currency == accounts[i].Currency;
                    }
                }
                

                if (haveSameCurrency)
                {
                    marginRowKeys.Add(CalendarProfileHaircuts);
                }
            }

            // Keys get ".suffix" only here, after selection, so the suffix also reaches
            // CalendarProfileHaircuts and keys that AddMarginKey numbered. For example, key,
            // separator, 2 becomes that text followed by ".suffix".
            foreach (var item in marginRowKeys)
            {
                if (!string.IsNullOrEmpty(productTypeLocKey))
                {
                    itemsForTable.Add($"{item}.{productTypeLocKey}");
                }
                else
                {
                    itemsForTable.Add(item);
                }
            }
        }
        /// <summary>
        /// Maps Delivery to product_type_position and Intraday to product_type_transaction. Every
        /// other product type, General included, gets an empty string, which callers read as no
        /// suffix.
        /// </summary>
        private static string GetProductTypeSuffix(ProductType productType)
        {
            switch (productType)
            {
                case ProductType.Delivery:
                    return product_type_position;
                case ProductType.Intraday:
                    return product_type_transaction;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Casts Value to CachedInstrument, so here the provider must hold that concrete type, not
        /// just an IInstrument. A tick list that is null or has at most one entry gives one plain
        /// _TICK_SIZE row, preceded by _TICK_COST for Percentage quoting. A longer list gives one
        /// encoded row per tick band instead.
        /// </summary>
        private static void AddQuotingItems(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            var instrument = (CachedInstrument)VerticalPanelDataProvider.Value;


            if (instrument.VariableTickList == null || instrument.VariableTickList.Count <= 1)
            {
                if (instrument.QuotingType == QuotingType.Percentage)
                    itemsForTable.Add(_TICK_COST);
                itemsForTable.Add(_TICK_SIZE);
            }
            else
            {
                // For Points quoting no tick cost bands are added, and the DefaultPointCost row
                // below is added instead.
                if (instrument.QuotingType != QuotingType.Points)
                {
                    AddVariableTickItems(itemsForTable, instrument, _TICK_COST);
                }
                AddVariableTickItems(itemsForTable, instrument, _TICK_SIZE);
            }


            // Points quoting always ends with DefaultPointCost, whatever the tick list holds.
            if (instrument.QuotingType == QuotingType.Points)
            {
                itemsForTable.Add(DefaultPointCost);
            }
        }

        /// <summary>
        /// Encodes tick bands from index 1 onward, so the list's first entry is never emitted. Each
        /// key joins key, left border, right border, value, IncludeLeftBorder and the last-item
        /// flag with GuiSeparator, and interpolation formats numbers in the current culture. For
        /// example, a final band from 100 to infinity with tick cost 0.5 that includes its left
        /// border gives key, 100, -1, 0.5, True, False.
        /// </summary>
        private static void AddVariableTickItems(List<string> itemsForTable, CachedInstrument instrument, string key)
        {
            // Tick cost bands need both the _TICK_COST key and a future or option instrument; the
            // _TICK_SIZE block below does not look at the instrument type.
            if(key == _TICK_COST && instrument.isFutureOrOption())//не выводим для не фьюч/опционов
            {
                for (int i = 1; i < instrument.VariableTickList.Count; i++)
                {
                    var rightBorder = instrument.VariableTickList[i].RightBorder;
                    // isLastItem is false for the final band; for earlier bands it is true only
                    // when the following band excludes its left border.
                    var isLastItem = i < instrument.VariableTickList.Count - 1
                        ? !instrument.VariableTickList[i + 1].IncludeLeftBorder
                        : false;
                    if (double.IsInfinity(rightBorder))
                    {
                        // An infinite right border, positive or negative, is written as -1 so an
                        // open-ended band is encoded as a plain number.
                        rightBorder = -1; //infinity
                    }
                    itemsForTable.Add($"{key}" + $"{GuiSeparator}" + $"{instrument.VariableTickList[i].LeftBorder}" + $"{GuiSeparator}" + $"{rightBorder}" +
                                $"{GuiSeparator}" + $"{instrument.VariableTickList[i].TickCost}" + $"{GuiSeparator}" + $"{instrument.VariableTickList[i].IncludeLeftBorder}" + $"{GuiSeparator}" + $"{isLastItem}");
                }
            }
            // Tick size bands are written for every instrument, with the point size as the value
            // field.
            if (key == _TICK_SIZE)
            {
                for (int i = 1; i < instrument.VariableTickList.Count; i++)
                {
                    var pointSize = instrument.VariableTickList[i].PointSize;
                    var rightBorder = instrument.VariableTickList[i].RightBorder;
                    // Point sizes below 1 use a pattern with up to ten decimals, so 0.00001 prints
                    // as 0.00001 instead of 1E-05; sizes of 1 or more use the default format.
                    string pointSizeStr = pointSize < 1 ? pointSize.ToString("0.##########") : pointSize.ToString();
                    var isLastItem = i < instrument.VariableTickList.Count - 1
                        ? !instrument.VariableTickList[i + 1].IncludeLeftBorder
                        : false;
                    if (double.IsInfinity(rightBorder))
                    {
                        rightBorder = -1; //infinity
                    }
                    itemsForTable.Add($"{_TICK_SIZE}" + $"{GuiSeparator}" + $"{instrument.VariableTickList[i].LeftBorder}" + $"{GuiSeparator}" + $"{rightBorder}" + $"{GuiSeparator}" + $"{pointSizeStr}" +
                                $"{GuiSeparator}" + $"{instrument.VariableTickList[i].IncludeLeftBorder}" + $"{GuiSeparator}" + $"{isLastItem}");
                }
            }
        }
        /// <summary>
        /// Returns true when key starts with any entry of VariableTickProperties. StartsWith here
        /// uses culture-sensitive comparison, and a null key throws when the collection is not
        /// empty.
        /// </summary>
        public static bool IsKeyPrefixed(string key)
        {
            return VariableTickProperties.Any(x => key.StartsWith(x));
        }
        /// <summary>
        /// For the basis and basis-overnight margin types, adds one key per margin requirement from
        /// RiskPlan.GetMargin, numbered from 1 after GuiSeparator. Three requirements give key,
        /// separator, 1 through key, separator, 3, and none gives no row. Every other margin type
        /// adds the bare key once.
        /// </summary>
        private static void AddMarginKey(string key, List<string> itemsForTable, Account account, global::Trading.Orders.IInstrument instrument, ProductType productType)
        {
            var type = RiskPlan.GetCalculateMarginType(account, instrument, productType);
            switch (type)
            {
                case MarginTypes.BasisPosCalcType:
                case MarginTypes.BasisOvernightPosCalcType:
                    List<MarginItem> ls = RiskPlan.GetMargin(account, instrument, productType);
                    for (var i = 0; i < ls.Count; i++)
                    {
                        itemsForTable.Add($"{key}"+$"{GuiSeparator}"+$"{i+1}");
                    }
                    break;
                default:
                    itemsForTable.Add(key);
                    break;
            }
        }
        /// <summary>
        /// Adds commission, swap, custodial, borrow-rate and swap-commission rows, and returns
        /// early if the list, provider or settings is null. The commission and swap block runs only
        /// when IsTradableInstrumentFromProvider returns false and an account is set.
        /// </summary>
        private static void AddFeeItems2(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            //комиссии и свопы
            if (itemsForTable == null || VerticalPanelDataProvider == null || sett == null) return;
            var account = VerticalPanelDataProvider.Account;
            var instrument = ((global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value);
            if (IsTradableInstrumentFromProvider(VerticalPanelDataProvider) == false && account != null)
            {
                if (!string.IsNullOrEmpty(account.GetShortCommissionInfo(instrument)))
                {
                    // This single summary row stands in for all the per-plan fee rows.
                    itemsForTable.Add("InstrumentDetailsPanel.ShortComissionInfo");
                }
                else
                {
                    // Fee keys from every commission plan of the account are gathered first and
                    // then ordered once by CommissionItem.OrderFeeKeys, so the final order comes
                    // from OrderFeeKeys rather than plan order. A plan with no item for the
                    // instrument adds nothing.
                    var tables = new List<string>();
                    foreach (var commPlan in account.CommissionPlansList)
                    {
                        var commissions = commPlan.GetCommissionItem(instrument);
                        commissions?.AddFeeItems(tables);
                    }

                    var orderedList = CommissionItem.OrderFeeKeys(tables);
                    itemsForTable.AddRange(orderedList);
                }
                // The short swap summary row needs non-blank ShortSwapInfo and at least one
                // non-zero swap. The buy and sell swap rows are added whatever their values.
                var sw = instrument.SwapSell == 0 && instrument.SwapBuy == 0;
                if (!instrument.ShortSwapInfo.IsNullOrWhiteSpace() && !sw)
                {
                    itemsForTable.Add(CommissionItem.KEY_ShortSwapInfo);
                }
                itemsForTable.Add(CommissionItem.KEY_SwapBuy);
                itemsForTable.Add(CommissionItem.KEY_SwapSell);
            }
            // The custodial row depends on a plan found in the dialog cache for the account's
            // CustodialPlanId and this instrument. It is checked whatever
            // IsTradableInstrumentFromProvider returned.
            if (account != null && global::Charting.UserSession.Current.DCache.DialogCache.GetPlan(account.CustodialPlanId, instrument) != null) itemsForTable.Add(CustodialTable);

            if (instrument != null)
            {
                // ShortPositionInterest is nullable; the borrow-rate row needs it to be set and
                // not NaN.
                if (instrument.ShortPositionInterest != null)
                {
                    if(!double.IsNaN((double)instrument.ShortPositionInterest))
                        itemsForTable.Add(StockBorrowRate);
                }
            }
                       
            // Swap commission rows from CommissionItem are appended last, outside the tradability
            // check.
            itemsForTable.AddRange(CommissionItem.GetSwapsCommissionItems(instrument));
        }
        /// <summary>
        /// Collects rebate keys from every commission plan of the account, orders them with
        /// OrderFeeKeys and appends them. A null list, provider, settings or account adds nothing,
        /// and unlike fees, rebates do not depend on the tradability check.
        /// </summary>
        private static void AddRebateItems(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            if (itemsForTable == null || VerticalPanelDataProvider == null || sett == null) return;
            var account = VerticalPanelDataProvider.Account;
            var instrument = (global::Trading.Orders.IInstrument)VerticalPanelDataProvider.Value;
            if (account == null) return;

            var tables = new List<string>();
            foreach (var commPlan in account.CommissionPlansList)
            {
                var commissions = commPlan.GetCommissionItem(instrument);
                commissions?.AddRebatesItems(tables);
            }

            var orderedList = CommissionItem.OrderFeeKeys(tables);
            itemsForTable.AddRange(orderedList);
        }
        /// <summary>
        /// Adds leverage rows for each available product type, casting Value to CachedInstrument.
        /// One leverage gives the LeverageTable key, with a suffix when several product types
        /// exist, and several leverages give numbered keys. With two leverages and suffix S this
        /// yields key, separator, 1.S and key, separator, 2.S, and zero leverages add no row.
        /// </summary>
        private static void AddLeverageItems(List<string> itemsForTable, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            //плечо
            if (itemsForTable == null || VerticalPanelDataProvider == null || sett == null) return;
            var key = LeverageTable;
            var instrument = (CachedInstrument)VerticalPanelDataProvider.Value;
            var account = VerticalPanelDataProvider.Account;

            var availableProductTypes = RiskPlan.GetAvailableProductTypes(account, instrument);
            foreach (var productType in availableProductTypes)
            {
                var currentKey = key;
                var productTypeLocKey = RiskPlan.GetAvailableProductTypes(account, instrument).Count > 1 ? GetProductTypeSuffix(productType) : string.Empty;
                var leverageList = RiskPlan.GetLeverages(account, instrument, productType, false);
                // The single-leverage case skips numbering so that the row key matches the plain
                // table key.
                if (leverageList.Count == 1)
                {
                    if (!string.IsNullOrEmpty(productTypeLocKey))
                    {
                        currentKey = $"{key}.{productTypeLocKey}";
                    }
                    itemsForTable.Add(currentKey);
                    continue;
                }
                for (int i = 0; i < leverageList.Count; i++)
                {
                    // The number comes before the product-type suffix, the same order
                    // AddMarginItems uses for numbered margin keys.
                    currentKey = $"{key}" + $"{GuiSeparator}" + $"{i + 1}";
                    if (!string.IsNullOrEmpty(productTypeLocKey))
                    {
                        currentKey = $"{currentKey}.{productTypeLocKey}";
                    }
                    itemsForTable.Add(currentKey);
                } 
            }            
        }
    }
}
