using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using Trading.Orders;
using TradeHistory;
using Interop;
using OrderTypes;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
	/// <summary>
	/// Product type names the instrument details panel compares with that are not values of the
	/// enum (kept out of it so the lists built from Enum.GetValues stay as they are). Normal is the
	/// general product; None marks "no product type" (the panel adds no suffix for it); Long and
	/// Short are local keys of the day-long / day-short rows: no server product type code for them
	/// is known here, so the risk plan gives them no values of their own.
	/// </summary>
	public static class InstrumentDetailsProductTypes
	{
		extension(ProductType)
		{
			public static ProductType None => (ProductType)(-1);
			public static ProductType Long => (ProductType)(-3);
			public static ProductType Short => (ProductType)(-4);
		}
	}

	/// <summary>
	/// Which margin levels a margin text shows. NotZero: a margin whose levels are all zero shows
	/// as "-" (the text of a margin that is not set) rather than as a zero amount or percent.
	/// </summary>
	public sealed class MarginDisplayMode
	{
		private MarginDisplayMode(bool hideZero)
		{
			HideZero = hideZero;
		}

		public bool HideZero { get; }

		public static MarginDisplayMode NotZero() => new MarginDisplayMode(true);
	}

	/// <summary>
	/// The fee tier kinds the details panel formats a tier row with: Cache - the instrument's
	/// tick-cost bands, shown as the plain amount tiers (as the other rendering of the panel
	/// formats them); Symbol - the price-change bands of the symbol, whose bounds are prices.
	/// </summary>
	public static class FeeSource
	{
		public const global::Trading.CommissionSettings.FeeVariant Cache = global::Trading.CommissionSettings.FeeVariant.Money;
		public const global::Trading.CommissionSettings.FeeVariant Symbol = global::Trading.CommissionSettings.FeeVariant.PRICE;
	}

	/// <summary>The bond coupon cycles under the details panel's names.</summary>
	public static class BondCouponCycleEnum
	{
		public const CouponCycleKind Zerro = CouponCycleKind.ZERO;
	}

	/// <summary>Instrument type checks the details panel asks for.</summary>
	public static class InstrumentTypeEnum_Extensions
	{
		/// <summary>Options (the instrument type list has one option kind).</summary>
		public static bool IsOption(LorbeVik.Cache.Instruments.InstrumentTypeEnum type) =>
			type == LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS;
	}

	/// <summary>A trading session status as the details panel names it: its id and its name.</summary>
	public sealed class TradeSessionStatusInfo
	{
		public TradeSessionStatusInfo(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }

		public string Name { get; }
	}

	/// <summary>
	/// Names the instrument details panel calls on the model classes, over what they hold.
	/// </summary>
	internal static class InstrumentDetailsModelNames
	{
		/// <summary>
		/// The margin text of one margin row: the margin's own FormatMargin (its kind, currency,
		/// VaR rule; olVariant = the overnight variant). The account and product type only chose
		/// the margin the caller holds.
		/// </summary>
		public static string getMarginDescription(this MarginRequirement margin, Account account, IInstrument instrument, MarginTypes? marginType,
			MarginDisplayMode mode, bool useVarOnlyIntraday, byte varCoeffApply, double varCoeff, ProductType productType, bool olVariant = false)
		{
			if (mode != null && mode.HideZero && margin.Initial == 0 && margin.Maintenance == 0 && margin.Warning == 0 && ShowsLevels(marginType))
				return "-";
			return margin.FormatMargin(instrument, marginType, global::Charting.LocalizationProvider.Instance, useVarOnlyIntraday, varCoeffApply, varCoeff, olVariant);
		}

		// The margin kinds whose text is made of the margin's levels (the others show a fixed text).
		private static bool ShowsLevels(MarginTypes? marginType)
		{
			switch (marginType)
			{
				case MarginTypes.MARGIN_FULL:
				case MarginTypes.MARGIN_STOCK:
				case MarginTypes.MARGIN_PRICE_LIMIT:
				case MarginTypes.MARGIN_PT_RISK_MODULE:
				case MarginTypes.MARGIN_NONE:
				case MarginTypes.LONG_OPTIONS_FULLY_PAID_MARGIN:
					return false;
				default:
					return true;
			}
		}

		extension(global::Localization.Localizer)
		{
			/// <summary>
			/// What the fee tier texts take as their locale (CommissionItem.GetFeeString's
			/// sessLocale): the current UI language, as the other rendering passes the session's
			/// language there.
			/// </summary>
			public static string GetFeePlanCurrency() => System.Globalization.CultureInfo.CurrentUICulture.Name;
		}

		extension(CommissionPlan)
		{
			/// <summary>
			/// The value of a commission row for the account's commission plans: the first plan whose
			/// commission item for the instrument knows the key (in the commission currency of the
			/// account and instrument). (false, null) when no plan knows it.
			/// </summary>
			public static (bool, string) TryGetComissionDataValue(string key, Account account, IInstrument instrument)
			{
				if (account == null || instrument == null || string.IsNullOrEmpty(key))
					return (false, null);
				string currency = CommissionItem.GetCommisionCurrency(account, instrument);
				foreach (var plan in account.CommissionPlansList)
				{
					var value = plan.GetCommissionItem(instrument)?.GetComissionDataValue(currency, key, global::Localization.Localizer.GetFeePlanCurrency());
					if (!string.IsNullOrEmpty(value))
						return (true, value);
				}
				return (false, null);
			}

			/// <summary>
			/// A tooltip key of its own for one commission row (by its special names); null when the
			/// plans carry none, and the row takes the generic tooltip of its fee type. No commission
			/// plan here carries tooltip texts, so it is always null.
			/// </summary>
			public static string TryGetComissionToolTip(string name, Account account, IInstrument instrument, string strictSpecialName, string specialName) => null;
		}

		extension(CommissionItem)
		{
			/// <summary>
			/// The fee rows of all plans in one list: each row once, in the fee types' show order
			/// (the order one plan's AddFeeItems lists them), rows of one type in the order they came.
			/// </summary>
			public static List<string> OrderFeeKeys(List<string> keys)
			{
				var order = new List<string>();
				var groups = new Dictionary<string, List<string>>();
				foreach (var key in keys.Distinct())
				{
					string type = key.Split(CommissionItem.CommisionSplitterArr, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? key;
					if (!groups.TryGetValue(type, out var list))
					{
						groups[type] = list = new List<string>();
						order.Add(type);
					}
					list.Add(key);
				}
				return order.SelectMany(t => groups[t]).ToList();
			}
		}

		/// <summary>The custodial plan's row for the instrument (instrument, its group, else the plan's default).</summary>
		public static MarkupRow GetPlan(this PlanRateCache cache, long planId, IInstrument instrument) =>
			cache?.GetPlanRates(planId)?.GetRate(instrument);

		/// <summary>
		/// The trading session status of that id: the status id and the exchange session name come
		/// together with the instrument (its strike settings), so the name is the one an instrument
		/// of the cache carries with that status id; null when no instrument carries it.
		/// </summary>
		public static TradeSessionStatusInfo GetTradeSessionStatus(this DataCache2 cache, int statusId)
		{
			var instrument = cache?.Instruments?.GetAllInstruments()?.FirstOrDefault(i => i != null && i.TradeSessionStatusId == statusId);
			return instrument == null ? null : new TradeSessionStatusInfo(statusId, instrument.ExchangeSessionName);
		}

		extension(global::Trading.CustomLists.CustomList)
		{
			/// <summary>
			/// The instrument's UIN / KSUI code: the additional info the instrument carries under that
			/// row's key (the details panel shows the row's value from the same entry).
			/// </summary>
			public static string GetUin(IInstrument instrument) => AdditionalInfo(instrument, "InstrumentDetailsPanel.Uin");

			public static string GetKsuiCode(IInstrument instrument) => AdditionalInfo(instrument, "InstrumentDetailsPanel.KsuiCode");
		}

		private static string AdditionalInfo(IInstrument instrument, string key)
		{
			if (instrument?.InstrumentAdditionalInfo != null && instrument.InstrumentAdditionalInfo.TryGetValue(key, out var item) && item != null)
				return item.Value?.ToString();
			return null;
		}
	}
}
