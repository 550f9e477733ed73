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
				var text = GroupGeneral;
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
					LocalizationKey = GeneralKey01,
					Id = GeneralKey01
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey02,
					Id = GeneralKey02
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey03,
					Id = GeneralKey03
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey04,
					Id = GeneralKey04
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey05,
					Id = GeneralKey05
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey06,
					Id = GeneralKey06
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey07,
					Id = GeneralKey07
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey08,
					Id = GeneralKey08
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey09,
					Id = GeneralKey09
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey10,
					Id = GeneralKey10
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey11,
					Id = GeneralKey11
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey12,
					Id = GeneralKey12
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey13,
					Id = GeneralKey13
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey14,
					Id = GeneralKey14
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey15,
					Id = GeneralKey15
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey16,
					Id = GeneralKey16
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey17,
					Id = GeneralKey17
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey18,
					Id = GeneralKey18
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey19,
					Id = GeneralKey19
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey20,
					Id = GeneralKey20
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey21,
					Id = GeneralKey21
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey22,
					Id = GeneralKey22
				});
				// Only a few rows set DynPropertyControltype; every other row keeps the default
				// from VerticalPanelDataProviderItem. This value is repeated on GeneralKey24 and
				// GeneralKey28, so a change here should be checked against those rows as well.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey23,
					Id = GeneralKey23,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey24,
					Id = GeneralKey24,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey25,
					Id = GeneralKey25
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey26,
					Id = GeneralKey26
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey27,
					Id = GeneralKey27
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey28,
					Id = GeneralKey28,
					DynPropertyControltype = 208
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey29,
					Id = GeneralKey29
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey30,
					Id = GeneralKey30
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey31,
					Id = GeneralKey31
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey32,
					Id = GeneralKey32
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey33,
					Id = GeneralKey33
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text,
					SortIndex = num++,
					LocalizationKey = GeneralKey34,
					Id = GeneralKey34
				});
				// From here on, rows belong to the trading group. Their SortIndex carries on from
				// the last general row and does not restart.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey01,
					Id = TradingKey01
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey02,
					Id = TradingKey02
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey03,
					Id = TradingKey03
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey04,
					Id = TradingKey04
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey05,
					Id = TradingKey05
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey06,
					Id = TradingKey06
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey07,
					Id = TradingKey07
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey08,
					Id = TradingKey08
				});
				// This is the only trading row with its own DynPropertyControltype, and its value
				// differs from the one used on the general rows.
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey09,
					Id = TradingKey09,
					DynPropertyControltype = 51
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey10,
					Id = TradingKey10
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey11,
					Id = TradingKey11
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey12,
					Id = TradingKey12
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey13,
					Id = TradingKey13
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey14,
					Id = TradingKey14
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
					LocalizationKey = TradingKey16,
					Id = TradingKey16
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
					LocalizationKey = TradingKey18,
					Id = TradingKey18
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey19,
					Id = TradingKey19
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey20,
					Id = TradingKey20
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
					LocalizationKey = TradingKey23,
					Id = TradingKey23
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey24,
					Id = TradingKey24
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
					LocalizationKey = TradingKey30,
					Id = TradingKey30
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey31,
					Id = TradingKey31
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey32,
					Id = TradingKey32
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey33,
					Id = TradingKey33
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey34,
					Id = TradingKey34
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey35,
					Id = TradingKey35
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey36,
					Id = TradingKey36
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey37,
					Id = TradingKey37
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey38,
					Id = TradingKey38
				});
				list.Add(new VerticalPanelDataProviderItem
				{
					Group = text2,
					SortIndex = num++,
					LocalizationKey = TradingKey39,
					Id = TradingKey39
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
