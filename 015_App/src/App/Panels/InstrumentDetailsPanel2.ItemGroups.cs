/*
 * Builds the item definitions for the instrument details panel as six dictionaries, each keyed by
 * a string that also serves as the item's id and localization key. Each item carries a display
 * group and a SortIndex. General info starts at 70, fees run from 90 to 115, charges start at 120,
 * rebates at 130, other charges at 140, and session periods sit at 180 to 182.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.controls.cache;
using Controls2;
using MarketDepth;
using Resources;
using System;
using System.Collections.Generic;
using static com.TalnoNor.Trading.cache.Comissions.CommissionItem;

using TabItem = Charting.ILocalizable;
using INotificationReceiver = Resources.IThemeable;
namespace App.Panels {
	[ScreenName("InstrumentDetailsPanel")]
	public partial class InstrumentDetailsPanel2 : VerticalApplicationPanel, TabItem, INotificationReceiver, IQuoteListener, IDetailsPanelProvider {
		/// <summary>
		/// Returns the maps by position as (sinceTime, general, fees, charges, rebate,
		/// otherCharges). Charges come before rebates in the tuple even though they are built after
		/// them, so callers must deconstruct in this order.
		/// </summary>
		private static ValueTuple<Dictionary<string, VerticalPanelDataProviderItem>, Dictionary<string, VerticalPanelDataProviderItem>, Dictionary<string, VerticalPanelDataProviderItem>, Dictionary<string, VerticalPanelDataProviderItem>, Dictionary<string, VerticalPanelDataProviderItem>, Dictionary<string, VerticalPanelDataProviderItem>> BuildPanelItemGroups() {
			var group = SYMBOL_CATEGORY_SESSION_INFO;
			var sinceTimeMap = new Dictionary<string, VerticalPanelDataProviderItem>();
			// Casts 0, 1 and 2 to DayPeriods, so only the first three period values get items,
			// sorted 180 to 182.
			for (int i = 0; i < 3; i++) {
				var localizationKey = GetDayPeriodText((DayPeriods)i);
				// Indexer assignment means a repeated key replaces the earlier item instead of
				// throwing.
				sinceTimeMap[localizationKey] = new VerticalPanelDataProviderItem() {
					group = group,
					SortIndex = i + 180,
					localizationKey = localizationKey,
					id = localizationKey
				};
			}
			var generalMap = new Dictionary<string, VerticalPanelDataProviderItem>();
			// Indices of 70 + i keep general items ahead of the fees at 90 only while
			// AllCategories has at most 20 entries.
			for (int i = 0; i < AllCategories.Length; i++) {
				generalMap[AllCategories[i]] = new VerticalPanelDataProviderItem() {
					group = SYMBOL_CATEGORY_GENERAL_INFO,
					SortIndex = 70 + i,
					localizationKey = AllCategories[i],
					id = AllCategories[i]
				};
			}
			var feesMap = new Dictionary<string, VerticalPanelDataProviderItem>();
			for (int i = 0; i < CommissionItem.Fee.Length; i++) {
				feesMap[CommissionItem.Fee[i]] = new VerticalPanelDataProviderItem() {
					group = SYMBOL_CATEGORY_FEES,
					SortIndex = 90 + i,
					localizationKey = CommissionItem.Fee[i],
					id = CommissionItem.Fee[i]
				};
			}

			// The fixed indices 110 and 115 put the side and currency rows after the per-fee rows,
			// which start at 90.
			feesMap[FeeSideLabel] = new VerticalPanelDataProviderItem() {
				group = SYMBOL_CATEGORY_FEES,
				SortIndex = 110,
				localizationKey = FeeSideLabel,
				id = FeeSideLabel,
			};

			feesMap[FeeCurrencyLabel] = new VerticalPanelDataProviderItem() {
				group = SYMBOL_CATEGORY_FEES,
				SortIndex = 115,
				localizationKey = FeeCurrencyLabel,
				id = FeeCurrencyLabel,
			};

			var rebateMap = new Dictionary<string, VerticalPanelDataProviderItem>();
			for (int i = 0; i < Rebate.Length; i++) {
				rebateMap[Rebate[i]] = new VerticalPanelDataProviderItem() {
					group = SYMBOL_CATEGORY_REBATES,
					SortIndex = 130 + i,
					localizationKey = Rebate[i],
					id = Rebate[i]
				};
			}
			var chargesMap = new Dictionary<string, VerticalPanelDataProviderItem>();
			// Charges and other charges share the fees display group but are returned as separate
			// maps.
			for (int i = 0; i < Charges.Length; i++) {
				chargesMap[Charges[i]] = new VerticalPanelDataProviderItem() {
					group = SYMBOL_CATEGORY_FEES,
					SortIndex = 120 + i,
					localizationKey = Charges[i],
					id = Charges[i]
				};
			}
			var otherChargesMap = new Dictionary<string, VerticalPanelDataProviderItem>();
			for (int i = 0; i < OtherCharges.Length; i++) {
				otherChargesMap[OtherCharges[i]] = new VerticalPanelDataProviderItem() {
					group = SYMBOL_CATEGORY_FEES,
					SortIndex = 140 + i,
					localizationKey = OtherCharges[i],
					id = OtherCharges[i]
				};
			}
			return (sinceTimeMap, generalMap, feesMap, chargesMap, rebateMap, otherChargesMap);
		}

		public static void ConfigureDataProvider(VerticalPanelDataProvider2 VerticalPanelDataProvider) {
		}
	}
}
