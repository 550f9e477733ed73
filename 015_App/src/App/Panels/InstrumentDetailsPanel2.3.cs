using Controls2;
using Core2;
using MarketDepth;
using Resources;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using System.Collections.Generic;

using IPanelSettingsProvider = Charting.ILocalizable;
using IPanelStateProvider = Resources.IThemeable;
namespace App.Panels
{
	[ScreenNameAttribute("InstrumentDetailsPanel")]
	public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, IPanelSettingsProvider, IPanelStateProvider, IQuoteListener, IDetailsPanelProvider
	{
		/// <summary>
		/// Builds the full, ordered list of rows for the instrument details panel: general facts
		/// first, then trading and margin settings, then the schedule row. Each call builds new row
		/// objects, so callers can change the result without affecting later calls. SortIndex
		/// values only increase, and they follow the order in which rows are added here.
		/// </summary>
		public static List<VerticalPanelDataProviderItem> GetPanelItems()
		{
			var list = new List<VerticalPanelDataProviderItem>();
			try
			{
				// The three group names are read once and reused for every row, so all rows of one
				// group share the same value.
				var text = generalGroup;
				var text2 = GroupTrading;
				var text3 = GroupSchedule;
				// One counter numbers every row across all groups. Groups do not restart at zero,
				// so a row's index depends on how many rows come before it in this method.
				var num = 0;
				// Each row uses the same key for LocalizationKey and Id. Changing one without the
				// other breaks the match between the row's text and its identity.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = Ticker,
					Id = Ticker
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = Description,
					Id = Description
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = IssuerName,
					Id = IssuerName
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = Exchange,
					Id = Exchange
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyMarketDataExchange,
					Id = KeyMarketDataExchange
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = InstrumentType,
					Id = InstrumentType
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyBondType,
					Id = KeyBondType
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyBondSubType,
					Id = KeyBondSubType
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyFractionalTypes,
					Id = KeyFractionalTypes
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = UnderlyingInstrument,
					Id = UnderlyingInstrument
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyDeliveryMethod,
					Id = KeyDeliveryMethod
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyContractMonthDate,
					Id = KeyContractMonthDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyFirstTradeDate,
					Id = KeyFirstTradeDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyLastTradeDate,
					Id = KeyLastTradeDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyNoticeDate,
					Id = KeyNoticeDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeySettlementDate,
					Id = KeySettlementDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyStrikePrice,
					Id = KeyStrikePrice
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyTradingBalance,
					Id = KeyTradingBalance
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = MaturityDate,
					Id = MaturityDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = Nominal,
					Id = Nominal
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyCouponRate,
					Id = KeyCouponRate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyCouponCycle,
					Id = KeyCouponCycle
				});
				// Only a few rows set DynPropertyControltype; every other row keeps the default
				// from VerticalPanelDataProviderItem. This value is repeated on GeneralKey24 and
				// GeneralKey28, so a change here should be checked against those rows as well.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyYieldRate,
					Id = KeyYieldRate,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyAccruedInterest,
					Id = KeyAccruedInterest,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyPreviousCouponDate,
					Id = KeyPreviousCouponDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyNextCouponDate,
					Id = KeyNextCouponDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyCurrency,
					Id = KeyCurrency
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyYield,
					Id = KeyYield,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = Isin,
					Id = Isin
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeySubCategory,
					Id = KeySubCategory
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyCategory,
					Id = KeyCategory
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyExerciseStyle,
					Id = KeyExerciseStyle
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyDaysPerMonth,
					Id = KeyDaysPerMonth
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = KeyDaysPerYear,
					Id = KeyDaysPerYear
				});
				// From here on, rows belong to the trading group. Their SortIndex carries on from
				// the last general row and does not restart.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeySessionInfo,
					Id = KeySessionInfo
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyAllowedOperations,
					Id = KeyAllowedOperations
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyAllowedOrderTypes,
					Id = KeyAllowedOrderTypes
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTradingType,
					Id = KeyTradingType
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyDeliveryStatus,
					Id = KeyDeliveryStatus
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyExchangeSession,
					Id = KeyExchangeSession
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTradingStatus,
					Id = KeyTradingStatus
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTradingHalted,
					Id = KeyTradingHalted
				});
				// This is the only trading row with its own DynPropertyControltype, and its value
				// differs from the one used on the general rows.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyNextHoliday,
					Id = KeyNextHoliday,
					DynPropertyControltype = 51
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyQuoteCurrency,
					Id = KeyQuoteCurrency
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = Lot,
					Id = Lot
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTickCost,
					Id = KeyTickCost
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyContractMultiplier,
					Id = KeyContractMultiplier
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = PointSize,
					Id = PointSize
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey15,
					Id = TradingKey15
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyMaxOrderQty,
					Id = KeyMaxOrderQty
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey17,
					Id = TradingKey17
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = MaxLotInCash,
					Id = MaxLotInCash
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyMaxPositionQtyPerSymbol,
					Id = KeyMaxPositionQtyPerSymbol
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyMaxPositionValuePerSymbol,
					Id = KeyMaxPositionValuePerSymbol
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey21,
					Id = TradingKey21
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey22,
					Id = TradingKey22
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyLowLimit,
					Id = KeyLowLimit
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyHighLimit,
					Id = KeyHighLimit
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey25,
					Id = TradingKey25
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey26,
					Id = TradingKey26
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey27,
					Id = TradingKey27
				});
				// This jump leaves SortIndex values unused between the first 27 trading rows and
				// the rest. The first trading row takes 34, after the 34 general rows at 0 to 33,
				// and TradingKey27 takes 60, so num is 61 here. The jump moves it to 91.
				// AllowShortPositions gets 91, TradingKey28 to TradingKey40 get 92 to 104, and the
				// schedule row gets 105. Adding or removing a row above this line shifts every
				// later index by the same amount, including those past the gap.
				num += 30;
				// This row is the only one whose key is a literal string rather than a named
				// member. A rename elsewhere will not reach it, and the literal has to match the
				// resource and tooltip entries exactly.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = "InstrumentDetailsPanel.AllowShortPositions",
					Id = "InstrumentDetailsPanel.AllowShortPositions"
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey28,
					Id = TradingKey28
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey29,
					Id = TradingKey29
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTradingSessionName,
					Id = KeyTradingSessionName
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyNormalMarketSize,
					Id = KeyNormalMarketSize
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyAllowOvernight,
					Id = KeyAllowOvernight
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyEtb,
					Id = KeyEtb
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyDeliveryUnit,
					Id = KeyDeliveryUnit
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyLevel1LotSize,
					Id = KeyLevel1LotSize
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyPriceQuoteUnit,
					Id = KeyPriceQuoteUnit
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTenderPeriodEndDate,
					Id = KeyTenderPeriodEndDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTenderPeriodStartDate,
					Id = KeyTenderPeriodStartDate
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyTradingUnit,
					Id = KeyTradingUnit
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey40,
					Id = TradingKey40
				});
				// The schedule row is always added and always takes the next SortIndex; only its
				// Hidden flag follows the toggle. The indexes of other rows therefore stay the
				// same whether the feature is on or off. The toggle is read once per call, so a
				// list built earlier keeps the Hidden value from that moment.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text3,
					SortIndex = num++,
					LocalizationKey = ScheduleKey,
					Id = ScheduleKey,
					Hidden = !FeatureToggles.IsScheduleEnabled()
				});
				// Tooltip keys are filled in one pass after every row exists, so each row needs
				// only its localization key when it is added. A row added after this loop would
				// get no tooltip key.
				foreach (var item in list)
				{
					item.tooltipKey = Utils.GetTooltipKey(item.localizationKey, null);
				}
				return list;
			}
			catch
			{
				return new List<VerticalPanelDataProviderItem>();
			}
		}
	}
}
