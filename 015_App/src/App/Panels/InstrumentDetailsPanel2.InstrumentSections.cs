/*
 * Builds the ordered list of rows that a vertical details panel shows for one instrument:
 * tick-cost, margin, fee, rebate, session-period, pretrade-risk, additional-info and flag rows,
 * each with a group, sort index, id and localization key. Row types come from the Add* helpers and
 * the instrument's session, additional info and flags. A row whose type name matches an entry in
 * one of the caller's dictionaries takes that entry's settings through Apply. After the rows are
 * built, a single pass sets tooltips from localization keys. The static helpers below handle
 * margin rows, repeated fee rows, product-type-specific detail values and session trade dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Comissions;
using Resources;
using Core2;
using com.TalnoNor.Trading.controls.cache;
using MarketDepth;
using Instruments2;
using Controls2;
using com.TalnoNor.Trading.controls.panels;

using SessionDirection = OrderTypes.ChartKind;

using ILocalizableControl = Charting.ILocalizable;
using IThemeableControl = Resources.IThemeable;
namespace App.Panels
{
    [ScreenName("InstrumentDetailsPanel")]
    public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, ILocalizableControl, IThemeableControl, IQuoteListener, IDetailsPanelProvider
    {
		/// <summary>
		/// The instance method passes its own per-section dictionaries to the static builder. Any
		/// dictionary may be null, and its section then keeps the default row settings. A provider
		/// whose Value is not an IInstrument yields an empty list.
		/// </summary>
		public List<VerticalPanelDataProviderItem> GetPanelItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett) => BuildPanelItems(VerticalPanelDataProvider, sett, dayPeriodItems, marginItems, feeItems, tickSizeCostTypesItem, dynamicTypesItem, rebateItems, limitItems); public static List<VerticalPanelDataProviderItem> BuildPanelItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, Dictionary<string, VerticalPanelDataProviderItem> sessionTypesItem, Dictionary<string, VerticalPanelDataProviderItem> marginTypesItem, Dictionary<string, VerticalPanelDataProviderItem> feeTypesItem, Dictionary<string, VerticalPanelDataProviderItem> tickSizeCostTypesItem, Dictionary<string, VerticalPanelDataProviderItem> dynamicTypesItem, Dictionary<string, VerticalPanelDataProviderItem> rebateTypesItem, Dictionary<string, VerticalPanelDataProviderItem> limitWorningsTypesItem)
        {
            string sessionItemsGroup = SYMBOL_CATEGORY_SESSION_INFO;


            List<VerticalPanelDataProviderItem> res = new List<VerticalPanelDataProviderItem>();

            IInstrument instrument = VerticalPanelDataProvider.Value as IInstrument;
            com.TalnoNor.Trading.cache.Account account = VerticalPanelDataProvider.Account;
            if (instrument == null)
            {
                return res;
            }
            // Holds the type name of the previous row so that a run of rows with the same type
            // shows its label only on the first row. It is shared across sections and reset only
            // before the fee rows.
            string prevTypeName = null;
            #region 	TickTypes	

            {
                List<string> allTickList = new List<string>();
                AddQuotingItems(allTickList, VerticalPanelDataProvider, sett);
                for (int tickIndex = 0; tickIndex < allTickList.Count; tickIndex++)
                {
                    string fullNameCost = allTickList[tickIndex];
                    // The first split part is the type name, which is used both as the label key
                    // and as the lookup key into the override dictionary.
                    string[] nameParts = fullNameCost.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);
                    string name = nameParts[0];

                    string locKey = name;
                    // For the entries "A", "A" and "B", the keys become "A", "" and "B", so the
                    // second row reads as a continuation of the first.
                    if (prevTypeName == name)
                        locKey = "";

                    var item = new VerticalPanelDataProviderItem
                    {
                        Group = SYMBOL_CATEGORY_GENERAL_INFO,
                        SortIndex = tickIndex + 150,
                        LocalizationKey = locKey,
                        Id = allTickList[tickIndex]
                    };
                    VerticalPanelDataProviderItem costItem = null;
                    // The override is looked up by the bare type name, not by the full entry, so
                    // every row of one type takes the same override.
                    if (tickSizeCostTypesItem != null)
                        if (tickSizeCostTypesItem.TryGetValue(name, out costItem))
                        {
                            item.Apply(costItem);
                        }
                    res.Add(item);
                    prevTypeName = name;
                }
            }
            #endregion
            #region 	InstrumentTypes	

            {
                // Every margin row made from one list entry, including tiered, leveraged and
                // generic rows, shares the sort index i2 + 70.
                for (int i2 = 0; i2 < _MARGIN_IN_ACCOUNT_CURRENCY_LIST.Length; i2++)
                {
                    // Only keys for which IsKeyPrefixed is true are checked for tiered or
                    // leveraged margin. Other keys go straight to the generic row below.
                    if (IsKeyPrefixed(_MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2]))
                    {
                        string[] instrType = _MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2].Split('.');

                        ProductType productType = ProductType.None;
                        // A key with three dotted parts carries a ProductType name in its last
                        // part; for example, "X.Y.Long" gives Long. Enum.Parse throws if that part
                        // is not a member name.
                        if (instrType.Length == 3)
                        {
                            productType = (ProductType)Enum.Parse(typeof(ProductType), instrType[2]);
                        }

                        var marginType = RiskPlan.GetCalculateMarginType(account, instrument, productType);

                        if (marginType == MarginTypes.Tiered || marginType == MarginTypes.TierCash)
                        {
                            List<string> instrumentTypes = new List<string>();

                            // The ".ProductType" suffix is removed before the key is passed to
                            // AddMarginKey; for example, "X.Y.Long" becomes "X.Y".
                            AddMarginKey(_MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2].Replace(string.Format(".{0}", productType), string.Empty), instrumentTypes, account, instrument,
                                productType);

                            foreach (string instr_type in instrumentTypes)
                            {
                                // Each entry AddMarginKey returns is "key" + GuiSeparator +
                                // "special name". The special name is shown after the translated
                                // tier-margin header.
                                var val = instr_type.Split(new string[] { GuiSeparator }, StringSplitOptions.RemoveEmptyEntries);
                                string sp = val[1]; //spectial name
                                string prefix = string.Concat(global::Charting.Localization2.Translate("InstrumentDetailsPanel.TierMargin"), " ", sp);
                                string pstfix = productType != ProductType.None ? productType.ToString() : string.Empty;
                                string dotPstfix = productType != ProductType.None ? "." : string.Empty;

                                AddMarginItem(instr_type + dotPstfix + pstfix, val[0] + dotPstfix + pstfix, prefix, marginTypesItem, res, i2 + 70);
                            }
                            // Tiered rows replace the generic row for this key, so the generic
                            // AddMarginItem call is skipped.
                            continue;
                        }
                        if (marginType == MarginTypes.Leveraged)
                        {
                            // Leveraged margin adds one row per leverage and then falls through,
                            // so the generic row is still added after them.
                            var levs = RiskPlan.GetLeverages(account, instrument, productType, false);
                            
                            // With at most one product type, the product suffix is left out of the
                            // row key, and the header is translated from the key without its
                            // suffix.
                            bool singleRiskPlan = RiskPlan.GetAvailableProductTypes(account, instrument).Count <= 1;

                            for (int j = 0; j < levs.Count; j++)
                            {
                                string pstfix = productType != ProductType.None ? productType.ToString() : string.Empty;
                                string dotPstfix = productType != ProductType.None ? "." : string.Empty;
                                string prefix = _MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2].Replace(string.Format(".{0}", productType), string.Empty);
                                string locKey = prefix ?? "";

                                string specialStart = string.Empty;
                                // Rows are numbered only when there are several leverages; for
                                // example, j = 0 appends GuiSeparator + "1" to the key and " 1" to
                                // the header.
                                if (levs.Count > 1)
                                {
                                    string val = (j + 1).ToString();
                                    locKey += string.Concat(GuiSeparator, val);
                                    specialStart = string.Concat(" ", val);
                                }

                                if (!singleRiskPlan)
                                {
                                    locKey += string.Concat(dotPstfix, pstfix);
                                }
                                // AddMarginItem looks up the override by its second argument,
                                // which here is translated header text rather than a resource key.
                                AddMarginItem(locKey, string.Concat(global::Charting.Localization2.Translate(singleRiskPlan ? prefix : _MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2]), specialStart), string.Empty, marginTypesItem, res, i2 + 70);
                            }
                        }
                    }
                    // Reached for non-prefixed keys, for prefixed keys whose margin is neither
                    // tiered nor leveraged, and after leveraged rows.
                    AddMarginItem(_MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2], _MARGIN_IN_ACCOUNT_CURRENCY_LIST[i2], string.Empty, marginTypesItem, res, i2 + 70);
                }
            }
            #endregion
            #region 	FeeTypes	

            {
                List<string> feeTypes = new List<string>();
                AddFeeItems2(feeTypes, VerticalPanelDataProvider, sett);
                // Reset so the first fee row is not blanked because its name matches the last
                // tick-cost row.
                prevTypeName = null;
                for (int i2 = 0; i2 < feeTypes.Count; i2++)
                {
                    string[] nameParts = feeTypes[i2].Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);

                    string name;
                    // A four-part entry with an operation type other than None gets a name made of
                    // the type name followed by the operation type name, so each operation has its
                    // own label and override.
                    if (nameParts.Length == 4 && nameParts[1] != CommissionOpearationType.None.ToString())
                    {
                        name = nameParts[0] + nameParts[1];
                    }
                    else
                        name = nameParts[0];

                    string locKey = name;
                    // Fixed-part fee rows are handled differently; see IsDuplicateFeeEntry.
                    if (IsDuplicateFeeEntry(prevTypeName, name, nameParts))
                        locKey = "";

                    // The optional fifth and sixth parts are special names that narrow the
                    // commission tooltip lookup.
                    string strectSpecialName = nameParts.Length >= 5 ? nameParts[4] : null;
                    string specialName = nameParts.Length >= 6 ? nameParts[5] : null;

                    string tooptipKey = CommissionPlan.TryGetComissionToolTip(name, account, instrument, strectSpecialName, specialName); // Function that finds the right tooltip depending on feetype name

                    var item = new VerticalPanelDataProviderItem
                    {
                        Group = SYMBOL_CATEGORY_FEES,
                        SortIndex = i2 + 90,
                        LocalizationKey = locKey,
                        Id = feeTypes[i2],
                        tooltipKey = string.IsNullOrEmpty(tooptipKey) ? Utils.GetDescriptionKey(name) : tooptipKey
                    };

                    VerticalPanelDataProviderItem feeItem = null;
                    if (feeTypesItem != null)
                        if (feeTypesItem.TryGetValue(name, out feeItem))
                        {
                            item.Apply(feeItem);
                        }
                    res.Add(item);
                    prevTypeName = name;
                }
            }
            #endregion
            #region RebateTypes
            {
                List<string> rebateTypes = new List<string>();
                AddRebateItems(rebateTypes, VerticalPanelDataProvider, sett);
                for (int i2 = 0; i2 < rebateTypes.Count; i2++)
                {
                    string[] nameParts = rebateTypes[i2].Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries);

                    string name;
                    // Rebate names are built the same way as fee names, but repeated rebate types
                    // are not blanked. Each rebate row keeps its label.
                    if (nameParts.Length == 4 && nameParts[1] != CommissionOpearationType.None.ToString())
                    {
                        name = nameParts[0] + nameParts[1];
                    }
                    else
                        name = nameParts[0];

                    string locKey = name;
                    var item = new VerticalPanelDataProviderItem
                    {
                        Group = SYMBOL_CATEGORY_REBATES,
                        SortIndex = i2 + 120,
                        LocalizationKey = locKey,
                        Id = rebateTypes[i2]
                    };
                    VerticalPanelDataProviderItem rebateItem = null;
                    if (rebateTypesItem != null)
                        if (rebateTypesItem.TryGetValue(name, out rebateItem))
                        {
                            item.Apply(rebateItem);
                        }
                    res.Add(item);
                }
            }
            #endregion

            #region 	SessionTypes	
            // Every DayPeriods value is seeded with 0 so that the indexer below finds a counter
            // for any period the session returns.
            Dictionary<DayPeriods, int> sortingDayPeriodsTable = new Dictionary<DayPeriods, int>();
            foreach (DayPeriods instrumentType in Enum.GetValues(typeof(DayPeriods)))
            {
                sortingDayPeriodsTable.Add(instrumentType, 0);
            }

            List<DayPeriods> todayDayPeriods = instrument.Session.GetTodayDayPeriods();
            for (int todayDayPeriodIndex = 0; todayDayPeriodIndex < todayDayPeriods.Count; todayDayPeriodIndex++)
            {
                DayPeriods todayDayPeriod = todayDayPeriods[todayDayPeriodIndex];
                string key = GetDayPeriodText(todayDayPeriod);
                var item = new VerticalPanelDataProviderItem
                {
                    Group = sessionItemsGroup
                };
                // The postfix increment gives repeated periods on one day the sort indexes order +
                // 0, order + 1 and so on, which keeps their order stable.
                item.SortIndex = GetDayPeriodOrder(todayDayPeriod) + sortingDayPeriodsTable[todayDayPeriod]++;
                // The label is the formatted period time, not a resource key. The same "index.key"
                // string is passed in, so GetSessionPeriodTime can tell repeated periods apart.
                item.LocalizationKey = GetSessionPeriodTime(todayDayPeriodIndex + "." + key, VerticalPanelDataProvider, sett, false, true);
                // The position prefix keeps ids unique when the same period occurs twice; for
                // example, "0.key" and "2.key".
                item.Id = todayDayPeriodIndex + "." + key;
                item.tooltipKey = Utils.GetDescriptionKey(key);
                VerticalPanelDataProviderItem pdItem = null;
                // The override is looked up by the period key without the position prefix, so all
                // occurrences of one period share it.
                if (sessionTypesItem != null)
                    if (sessionTypesItem.TryGetValue(key, out pdItem))
                    {
                        item.Apply(pdItem);
                    }
                res.Add(item);
            }
            #endregion
            #region Limit Worinings
            {
                List<string> allLimitWorningsList = new List<string>();
                // Both pretrade-risk rows add their entries to one list, in that order, so that
                // the sort indexes continue from one to the next.
                AddPretradeRiskRows(PretradeRiskRow1, allLimitWorningsList, VerticalPanelDataProvider, sett);
                AddPretradeRiskRows(PretradeRiskRow2, allLimitWorningsList, VerticalPanelDataProvider, sett);

                SymbolInfoDataContainer<PretradeRiskInfo> pretradeRiskInfo;
                int generalStartingOrder = 250;
                // The rows start at the sort index of the PretradeRiskRow1 item already in the
                // provider, or at 250 when that item is absent.
                var ri = VerticalPanelDataProvider.AllItems.FirstOrDefault(x => x.Id == PretradeRiskRow1);
                if (ri != null)
                    generalStartingOrder = ri.SortIndex;
                for (int i2 = 0; i2 < allLimitWorningsList.Count; i2++)
                {
                    // Each entry is a serialized container whose Key is the risk type name. That
                    // name is used for blanking repeated rows and for the override lookup.
                    pretradeRiskInfo = SymbolInfoDataContainer<PretradeRiskInfo>.Deserialize(allLimitWorningsList[i2]);
                    string name = pretradeRiskInfo.Key;

                    string locKey = name;
                    // prevTypeName is not reset for this section, so it still holds the last fee
                    // name, or null when there were no fee rows.
                    if (prevTypeName == locKey)
                        locKey = "";

                    var item = new VerticalPanelDataProviderItem
                    {
                        Group = SYMBOL_CATEGORY_GENERAL_INFO,
                        SortIndex = generalStartingOrder + i2,
                        LocalizationKey = locKey,
                        Id = allLimitWorningsList[i2]
                    };

                    VerticalPanelDataProviderItem costItem = null;
                    if (limitWorningsTypesItem != null)
                        if (limitWorningsTypesItem.TryGetValue(pretradeRiskInfo.Key, out costItem))
                        {
                            item.Apply(costItem);
                        }
                    res.Add(item);
                    prevTypeName = name;
                }
            }
            #endregion
            #region 	AdditionalInfo	

            {
                // Additional-info rows are kept apart until after the tooltip pass below, so they
                // keep the tooltip keys set from their own data.
                List<VerticalPanelDataProviderItem> nresourceInfoItems = new List<VerticalPanelDataProviderItem>();
                foreach (com.TalnoNor.Trading.util.AdditionalInfoItem additionalInfoItem in instrument.InstrumentAdditionalInfo.Values)
                {
                    var item = new VerticalPanelDataProviderItem
                    {
                        Group = additionalInfoItem.GroupInfo,
                        SortIndex = additionalInfoItem.SortIndex,
                        LocalizationKey = additionalInfoItem.NameKey,
                        Id = additionalInfoItem.NameKey,
                        tooltipKey = additionalInfoItem.ToolTipKey,
                        visible = additionalInfoItem.Visible
                    };
                    VerticalPanelDataProviderItem additionalItem = null;
                    if (dynamicTypesItem != null)
                    {
                        if (dynamicTypesItem.TryGetValue(additionalInfoItem.NameKey, out additionalItem))
                        {
                            item.Apply(additionalItem);
                        }
                        // The dictionary entry is replaced with the newly built row, so the
                        // caller's dictionary is changed and afterwards holds these row objects.
                        dynamicTypesItem[additionalInfoItem.NameKey] = item;
                    }
                    nresourceInfoItems.Add(item);
                }
                foreach (VerticalPanelDataProviderItem p in res)
                {
                    // The fixed-part fee row is skipped so it keeps the tooltip set when it was
                    // built. Rows with an empty key are continuation rows of a repeated type and
                    // get no tooltip.
                    // Fee rows that were given a specific commission tooltip also keep it.
                    if (!string.IsNullOrEmpty(p.localizationKey) && p.localizationKey != "InstrumentDetailsPanel.OrderPerLotFixedPart"
                        && !(p.Group == SYMBOL_CATEGORY_FEES && p.tooltipKey != Utils.GetDescriptionKey(p.localizationKey)))
                    {
                        // The tooltip is derived from the label key. Rows with an empty key, which
                        // are continuation rows, keep whatever tooltip they already had.
                        p.tooltipKey = Utils.GetDescriptionKey(p.localizationKey);
                        if (p.tooltipKey == "InstrumentDetailsPanel.ShortComissionInfo")
                        {
                            if (account != null)
                            {
                                // This is replaced with account-specific commission text. When
                                // there is no account, the generic key is left in place.
                                p.tooltipKey = account.GetShortCommissionInfo(instrument);
                            }
                        }
                        if (p.tooltipKey == CommissionItem.KEY_ShortSwapInfo)
                        {
                            p.tooltipKey = instrument.ShortSwapInfo;
                        }
                    }
                }
                // These rows are added after the tooltip pass, so the pass does not touch them.
                res.AddRange(nresourceInfoItems);
                for (int i2 = 0; i2 < instrument.SMFlags.Flags.Count; i2++)
                {
                    // The key list is built again on each iteration. Row order follows the order
                    // in which the flags dictionary enumerates its keys.
                    List<string> keys = instrument.SMFlags.Flags.Keys.ToList();
                    var item = new VerticalPanelDataProviderItem
                    {
                        Group = SYMBOL_CATEGORY_TRADING_INFO
                    };
                    // Flag rows follow the provider's last item; for example, a last SortIndex of
                    // 300 gives 301, 302 and so on. When AllItems is empty, the null result
                    // propagates and 1000 is used.
                    item.SortIndex = VerticalPanelDataProvider.AllItems.LastOrDefault()?.SortIndex + i2 + 1 ?? 1000;
                    item.LocalizationKey = keys[i2];
                    item.Id = keys[i2];
                    res.Add(item);
                }
            }
            #endregion
            return res;
        }

        private static bool IsDuplicateFeeEntry(string prevFeeTypeName, string locKey, string[] parts)
        {
            if (prevFeeTypeName != locKey)
                return false;
            if (locKey == "InstrumentDetailsPanel.OrderPerLotFixedPart")
                return (parts.Length >= 3 ? Convert.ToDouble(parts[2]) : 0d) != 0d;
            return true;
        }

        /// <summary>
        /// Adds one margin row. The override is looked up by the label key, not the id, so rows
        /// with different ids but the same key share one override.
        /// </summary>
        private static void AddMarginItem(string id, string key, string prefix, Dictionary<string, VerticalPanelDataProviderItem> marginTypesItem, List<VerticalPanelDataProviderItem> res, int sortIndex)
        {
            var item = new VerticalPanelDataProviderItem
            {
                Group = SYMBOL_CATEGORY_MARGIN_REG,
                SortIndex = sortIndex,
                LocalizationKey = key,
                HeaderPrefix = prefix,
                Id = id
            };
            VerticalPanelDataProviderItem marginItem;
            if (marginTypesItem != null)
            {
                if (marginTypesItem.TryGetValue(key, out marginItem))
                {
                    item.Apply(marginItem);
                }
            }
            res.Add(item);
        }

        /// <summary>
        /// A key ending in either day postfix has its last dotted segment removed and is resolved
        /// with the product type paired with that postfix. Any other key uses the single available
        /// product type, or the first one for the current-session key, and ProductType.None
        /// otherwise.
        /// </summary>
        private static string ResolveProductTypeKey(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            if (key.EndsWith(dayShortPostfix))
            {
                key = key.Substring(0, key.LastIndexOf("."));
                return GetDetailValue(key, VerticalPanelDataProvider, sett, ProductType.Long);
            }
            if (key.EndsWith(dayLongPostfix))
            {
                key = key.Substring(0, key.LastIndexOf("."));
                return GetDetailValue(key, VerticalPanelDataProvider, sett, ProductType.Short);
            }

            List<ProductType> availableProductTypes = RiskPlan.GetAvailableProductTypes(VerticalPanelDataProvider.Account, (IInstrument)VerticalPanelDataProvider.Value);
            if (availableProductTypes.Count == 1 || key == _CURRENT_SESSION)
                return GetDetailValue(key, VerticalPanelDataProvider, sett, availableProductTypes[0]);
            return GetDetailValue(key, VerticalPanelDataProvider, sett, ProductType.None);
        }

        /// <summary>
        /// Corrects the time to the session's trade date in UTC, converts it to the local time zone
        /// from the settings, then gets the session date for that calendar day. The date is
        /// formatted in the current culture's short date pattern.
        /// </summary>
        private static string GetShortTradeDate(DateTime dateTime, IInstrument instrument, SessionDirection sessionDirection, SessionSettings sett)
        {
            var correctDateTimeUTC = instrument.Session.GetTradeDateCorrectedTimeUTC(dateTime, sessionDirection);
            correctDateTimeUTC = sett.ToLocalTime(correctDateTimeUTC, instrument.DataCache);
            DateTime sessDateTime;
            CachedInstrument.GetSessionDate(instrument, correctDateTimeUTC.Day, correctDateTimeUTC.Month, correctDateTimeUTC.Year, out sessDateTime);
            return sessDateTime.ToShortDateString();
        }
    }
}
