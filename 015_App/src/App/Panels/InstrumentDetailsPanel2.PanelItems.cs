/*
 * Builds the fixed catalogue of rows shown by the instrument details panel. Each row gets a
 * category group, a sort index and one key that serves as both its id and its localization key.
 * GetPanelItems adds the rows to a fresh list in ascending sort-index order. It uses one counter
 * across all three groups, so indices are unique over the whole list, and it leaves a gap in the
 * trading group. A second pass then derives every row's tooltip key from its localization key, and
 * the schedule row's visibility is read from a feature toggle at call time. Any exception during
 * construction yields an empty list rather than a partial one.
 */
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
		/// Creates a new list and new item objects on every call, so a caller that edits or
		/// reorders the returned rows does not affect what later calls return. It holds 76 rows: 34
		/// in the general group, 41 in the trading group and 1 in the session group.
		/// </summary>
		public static List<VerticalPanelDataProviderItem> GetPanelItems()
		{
			// The list is created outside the try, but the catch returns a separate empty list, so
			// rows added before a failure are never handed back.
			var list = new List<VerticalPanelDataProviderItem>();
			// The try also covers the category lookups and the feature toggle call, so a throw
			// from any of them produces the empty result too.
			try
			{
				// The category names are read once into locals. text is used by the first 34 rows,
				// text2 by the next 41, and text3 only by the final schedule row.
				var text = SYMBOL_CATEGORY_GENERAL_INFO;
				var text2 = SYMBOL_CATEGORY_TRADING_INFO;
				var text3 = SYMBOL_CATEGORY_SESSION_INFO;
				// Each initializer post-increments num, so the first row gets 0 and num always
				// holds the next free index. It is never reset between groups, so trading indices
				// continue from where general ones stop instead of restarting at 0.
				var num = 0;
				// Every row in this method sets Id and LocalizationKey to the same key, so a row's
				// id is also its text lookup key. Reusing a key for two rows would give two rows
				// the same id.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _SYMBOL,
					Id = _SYMBOL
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
					LocalizationKey = _ISSUER,
					Id = _ISSUER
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
					LocalizationKey = _EXCHANGE_MARKET_DATA,
					Id = _EXCHANGE_MARKET_DATA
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
					LocalizationKey = _BOND_TYPE,
					Id = _BOND_TYPE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _BOND_SUB_TYPE,
					Id = _BOND_SUB_TYPE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _FRACTIONAL_TYPES,
					Id = _FRACTIONAL_TYPES
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _UNDERLIER,
					Id = _UNDERLIER
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _DELIVERY_METHOD,
					Id = _DELIVERY_METHOD
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _CONTACT_MONTH,
					Id = _CONTACT_MONTH
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _FIRST_TRADE_DATE,
					Id = _FIRST_TRADE_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _LAST_TRADE_DATE,
					Id = _LAST_TRADE_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _NOTICE_DATE,
					Id = _NOTICE_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _SETTLEMENT_DATE,
					Id = _SETTLEMENT_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _STRIKE_PRICE,
					Id = _STRIKE_PRICE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _TRADING_BALANCE,
					Id = _TRADING_BALANCE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _MATURITY_DATE,
					Id = _MATURITY_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _FACE_VALUE,
					Id = _FACE_VALUE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _COUPON_RATE,
					Id = _COUPON_RATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _COUPON_CYCLE,
					Id = _COUPON_CYCLE
				});
				// _YTM, _ACCRUED_INTEREST and _YIELD are the only general rows that set
				// DynPropertyControltype, all to 208. Rows without the setter keep whatever
				// default the item type gives that property.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _YTM,
					Id = _YTM,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _ACCRUED_INTEREST,
					Id = _ACCRUED_INTEREST,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _PREVIOUS_PAYMENT_DATE,
					Id = _PREVIOUS_PAYMENT_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _NEXT_PAYMENT_DATE,
					Id = _NEXT_PAYMENT_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _EXP1,
					Id = _EXP1
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _YIELD,
					Id = _YIELD,
					DynPropertyControltype = 208
				});
				// From here to the end of the general group the rows again leave
				// DynPropertyControltype unset. Isin sits at index 28 because it follows 28 rows
				// numbered 0 to 27.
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
					LocalizationKey = _INSTRUMENT_INDUSTRY,
					Id = _INSTRUMENT_INDUSTRY
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _INSTRUMENT_SECTOR,
					Id = _INSTRUMENT_SECTOR
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _OPTION_EXERCISE_STYLE,
					Id = _OPTION_EXERCISE_STYLE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _BOND_DAYS_PER_MONTH,
					Id = _BOND_DAYS_PER_MONTH
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = _BOND_DAYS_PER_YEAR,
					Id = _BOND_DAYS_PER_YEAR
				});
				// The group switches to text2 here and stays there until the schedule row. The
				// sort counter simply carries on, so the group boundary is visible only through
				// Group, not through any index reset.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TRADING_STATUS,
					Id = _TRADING_STATUS
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _ALLOWED_OPERATIONS,
					Id = _ALLOWED_OPERATIONS
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _ALLOWED_ORDER_TYPES,
					Id = _ALLOWED_ORDER_TYPES
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _PRODUCT_TYPE,
					Id = _PRODUCT_TYPE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _DELIVERY_STATUS,
					Id = _DELIVERY_STATUS
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _CURRENT_SESSION,
					Id = _CURRENT_SESSION
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _SESSION_STATUS,
					Id = _SESSION_STATUS
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TRADINGD_BLOCKED_ON_SESSION,
					Id = _TRADINGD_BLOCKED_ON_SESSION
				});
				// _NEXT_HOLIDAY is the only trading row that sets DynPropertyControltype, and it
				// uses 51 rather than the 208 used by the general rows.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _NEXT_HOLIDAY,
					Id = _NEXT_HOLIDAY,
					DynPropertyControltype = 51
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _QUOTIONG_CURRENCY,
					Id = _QUOTIONG_CURRENCY
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _LOT_SIZE_CONTRACT_MULTIPLIER,
					Id = _LOT_SIZE_CONTRACT_MULTIPLIER
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TICK_COST,
					Id = _TICK_COST
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _CONTRACT_MULTIPLIER,
					Id = _CONTRACT_MULTIPLIER
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TICK_SIZE,
					Id = _TICK_SIZE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _MIN_LOT,
					Id = _MIN_LOT
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _MAX_LOT,
					Id = _MAX_LOT
				});
				// KeyMaxPositionQty and KeyQtyPerOrder are used as they stand, as the id and
				// localization key of their rows, like the underscore-named constants around them.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyMaxPositionQty,
					Id = KeyMaxPositionQty
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _MAX_LOT_IN_CASH,
					Id = _MAX_LOT_IN_CASH
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _MAX_POSITION_QTY_PER_SYMBOL,
					Id = _MAX_POSITION_QTY_PER_SYMBOL
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _MAX_POSITION_VALUE_PER_SYMBOL,
					Id = _MAX_POSITION_VALUE_PER_SYMBOL
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = KeyQtyPerOrder,
					Id = KeyQtyPerOrder
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _LOT_STEP,
					Id = _LOT_STEP
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _LOW_LIMIT,
					Id = _LOW_LIMIT
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _HI_LIMIT,
					Id = _HI_LIMIT
				});
				// The three swap rows take their keys from CommissionItem members in another
				// namespace rather than from this class. Changing those members there changes both
				// the id and the localization key of these rows here.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = com.TalnoNor.Trading.cache.Comissions.CommissionItem.KEY_ShortSwapInfo,
					Id = com.TalnoNor.Trading.cache.Comissions.CommissionItem.KEY_ShortSwapInfo
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = com.TalnoNor.Trading.cache.Comissions.CommissionItem.KEY_SwapBuy,
					Id = com.TalnoNor.Trading.cache.Comissions.CommissionItem.KEY_SwapBuy
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = com.TalnoNor.Trading.cache.Comissions.CommissionItem.KEY_SwapSell,
					Id = com.TalnoNor.Trading.cache.Comissions.CommissionItem.KEY_SwapSell
				});
				// This jump leaves SortIndex values unused between the first 27 trading rows and
				// the rest. The first trading row takes 34, after the 34 general rows at 0 to 33,
				// and the 27th (the swap sell row) takes 60, so num is 61 here. The jump moves it to 91.
				// AllowShortPositions gets 91, TradingKey28 to TradingKey40 get 92 to 104, and the
				// schedule row gets 105. Adding or removing a row above this line shifts every
				// later index by the same amount, including those past the gap.
				num += 30;
				// This is the only row whose key is written as a string literal instead of a named
				// member. Any change to it has to be matched wherever the row is looked up by this
				// id.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = "InstrumentDetailsPanel.AllowShortPositions",
					Id = "InstrumentDetailsPanel.AllowShortPositions"
				});
				// The rows after the gap keep consecutive indices among themselves. Inserting one
				// here pushes every following row, including the schedule row, up by one without
				// touching the indices before the gap.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _ALLOW_SHORT_POSITIONS_CFD,
					Id = _ALLOW_SHORT_POSITIONS_CFD
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _ALLOW_SHORT_POSITIONS_TOTALRETURN,
					Id = _ALLOW_SHORT_POSITIONS_TOTALRETURN
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _EXCHANGE_TRADE_SESSION,
					Id = _EXCHANGE_TRADE_SESSION
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _NORMAL_MARKET_SIZE,
					Id = _NORMAL_MARKET_SIZE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _ALLOW_OVERNIGHT_TRADING,
					Id = _ALLOW_OVERNIGHT_TRADING
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _ETB,
					Id = _ETB
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _DELIVERY_UNIT,
					Id = _DELIVERY_UNIT
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _LOT_SIZE,
					Id = _LOT_SIZE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _PRICE_QUOTE_UNIT,
					Id = _PRICE_QUOTE_UNIT
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TENDER_PERIOD_END_DATE,
					Id = _TENDER_PERIOD_END_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TENDER_PERIOD_START_DATE,
					Id = _TENDER_PERIOD_START_DATE
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = _TRADING_UNIT,
					Id = _TRADING_UNIT
				});
				// This is the last row in the trading group. The next row switches to the session
				// category and continues the same counter.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey40,
					Id = TradingKey40
				});
				// Hidden is evaluated on each call from FeatureToggles. When the toggle is off,
				// the row is still added with Hidden set to true, so it still uses a sort index
				// and the row count does not change.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text3,
					SortIndex = num++,
					LocalizationKey = ScheduleKey,
					Id = ScheduleKey,
					Hidden = !FeatureToggles.IsScheduleEnabled()
				});
				// The tooltip pass runs only after every row exists and still inside the try. If
				// deriving the key for any single row throws, the whole list is dropped and the
				// caller gets the empty list from the catch.
				foreach (var item in list)
				{
					// Tooltip keys are never set in the initializers. Each one comes from
					// Utils.GetDescriptionKey, applied to the row's own localization key with null
					// as the second argument, so every row's tooltip follows its localization key.
					item.tooltipKey = Utils.GetDescriptionKey(item.localizationKey, null);
				}
				// On success the caller receives the populated list in insertion order, which is
				// also ascending SortIndex order with the single jump inside the trading group.
				return list;
			}
			catch
			{
				// The bare catch handles every exception type and neither logs nor rethrows it.
				// Callers therefore always get a non-null list and cannot tell a failed build from
				// one with no rows, apart from the count being zero.
				return new List<VerticalPanelDataProviderItem>();
			}
		}
	}
}
