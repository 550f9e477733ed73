/*
 * Holds a risk plan's id, name and a RiskPlanCache of per-instrument settings, and offers static
 * helpers that read one setting (a column) for an instrument and product type from an account's
 * plan. Update copies the id and name from a RiskPlanMessage and feeds each of its items into the
 * cache; the helpers then query that cache through the account's RiskPlan. Some helpers take an
 * explicit account, while others use the session's main account. Nullable variants yield null when
 * the instrument, account, plan or setting is missing, and the plain variants replace that null
 * with a fixed default. Portfolio instruments are read either through their base instrument or by
 * combining the results of their component instruments, which are enumerated under a lock on the
 * component list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace com.TalnoNor.Trading.cache
{
	using ColumnKind = RiskPlanColumn;

	/// <summary>
	/// Class that represents a risk plan.
	/// </summary>
	[Serializable]
	public partial class RiskPlan
	{

		/// <summary>
		/// Plan ID.
		/// </summary>
		public long Id;

		/// <summary>
		/// Name.
		/// </summary>
		public String Name;

		/// <summary>
		/// Created in the constructor and not reassigned anywhere in this class; Update only adds
		/// data to it.
		/// </summary>
		private RiskPlanCache riskPlanCache;
		public RiskPlanCache RiskPlanCache => riskPlanCache;

		/// <summary>
		/// Starting with an empty cache gives Update and the static readers a target before any
		/// message has arrived.
		/// </summary>
		public RiskPlan()
		{
			riskPlanCache = new RiskPlanCache();
		}

		/// <summary>
		/// Method to update risk plan data.
		/// </summary>
		/// <param name="dc">The data.</param>
		/// <param name="mess">The message.</param>
		public void Update(DataCache2 dc, RiskPlanMessage mess)
		{
			// The id is always overwritten, but the name only when the message carries a non-empty
			// one, so a message without a name keeps the earlier name.
			Id = mess.PlanId;
			if (!String.IsNullOrEmpty(mess.PlanName))
				Name = mess.PlanName;

			// Items are added to the existing cache and nothing is cleared first, so settings from
			// earlier messages stay in place unless AddRiskData replaces them.
			foreach (RiskPlanData data in mess.PlanItems) {
				this.riskPlanCache.AddRiskData(data);
			}
		}

		/// <summary>
		/// Picks a product type the plan allows, in this order: the requested type, then
		/// Utils.ActiveProductType, then the first available type, then General. Example: available
		/// [A, B] with requested C and active B gives B; if the active type were D it gives A; an
		/// empty list gives General.
		/// </summary>
		public static ProductType CorrectProductType(Account account, IInstrument instrument, ProductType productType)
		{
			// With no account or instrument the available types cannot be looked up, so the
			// request passes through unchanged.
			if (account == null || instrument == null)
			{
				return productType;
			}

			// The available list is always read under Utils.ActiveProductType, not under the
			// requested product type.
			var availableProductTypes = GetAvailableProductTypes(account, instrument);

			if (availableProductTypes.Contains(productType))
			{
				return productType;
			}
			if (availableProductTypes.Contains(Utils.ActiveProductType))
			{
				return Utils.ActiveProductType;
			}
			if (availableProductTypes.Count > 0)
			{
				return availableProductTypes[0];
			}

			return ProductType.General;
		}

		/// <summary>
		/// Looked up anew on every access, so the helpers follow whichever main account the session
		/// holds at the time of the call.
		/// </summary>
		private static Account MainAccount => TradeApplication.Instance.Session.MainAccount;

		/// <summary>
		/// Portfolios take the setting of their base instrument, and ordinary instruments their
		/// own. A null account or plan short-circuits to null through the null-conditional chain.
		/// </summary>
		public static MarginTypes? GetCalculateMarginTypeNullable(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null) {
				return null;
			}
			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<MarginTypes?>(
					((global::Trading.Orders.PortfolioInstrument)instrument).BaseInstrument,
					ColumnKind.CALCULATE_MARGIN,
					productType);
			}
			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}
			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<MarginTypes?>(
				instrument,
				ColumnKind.CALCULATE_MARGIN,
				productType);
		}

		/// <summary>
		/// Same lookup against the session's main account.
		/// </summary>
		public static MarginTypes? GetCalculateMarginTypeNullable(IInstrument instrument, ProductType productType)
		{
			return GetCalculateMarginTypeNullable(MainAccount, instrument, productType);
		}

		public static MarginTypes GetCalculateMarginType(Account account, IInstrument instrument, ProductType productType)
		{
			// With no setting, or no account or plan, MARGIN_GARRIVIK is used.
			return GetCalculateMarginTypeNullable(account, instrument, productType) ?? MarginTypes.MARGIN_GARRIVIK;
		}

		public static MarginTypes GetCalculateMarginType(IInstrument instrument, ProductType productType)
		{
			return GetCalculateMarginType(MainAccount, instrument, productType);
		}

		/// <summary>
		/// Same shape as the margin type lookup: portfolios use their base instrument, and a
		/// missing account, plan or setting gives null.
		/// </summary>
		public static bool? GetUseSameCrossPriceForOpenCloseNullable(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null)
			{
				return null;
			}

			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
					((global::Trading.Orders.PortfolioInstrument)instrument).BaseInstrument,
					ColumnKind.USE_SAME_CROSS_PRICE_FOR_OPEN_CLOSE,
					productType);
			}

			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}

			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
				instrument,
				ColumnKind.USE_SAME_CROSS_PRICE_FOR_OPEN_CLOSE,
				productType);
		}

		public static bool? GetUseSameCrossPriceForOpenCloseNullable(IInstrument instrument, ProductType productType)
		{
			return GetUseSameCrossPriceForOpenCloseNullable(MainAccount, instrument, productType);
		}

		public static bool GetUseSameCrossPriceForOpenClose(Account account, IInstrument instrument, ProductType productType)
		{
			// A missing setting counts as false.
			return GetUseSameCrossPriceForOpenCloseNullable(account, instrument, productType) ?? false;
		}

		public static bool GetUseSameCrossPriceForOpenClose(IInstrument instrument, ProductType productType)
		{
			return GetUseSameCrossPriceForOpenClose(MainAccount, instrument, productType);
		}

		/// <summary>
		/// Portfolios read the margin mode of their base instrument; a missing account, plan or
		/// setting gives null.
		/// </summary>
		public static MarginModes? GetMarginModeNullable(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null)
			{
				return null;
			}
			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<MarginModes?>(
					((global::Trading.Orders.PortfolioInstrument)instrument).BaseInstrument,
					ColumnKind.MARGIN_MODE,
					productType);
			}
			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}
			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<MarginModes?>(
				instrument,
				ColumnKind.MARGIN_MODE,
				productType);
		}

		public static MarginModes? GetMarginModeNullable(IInstrument instrument, ProductType productType)
		{
			return GetMarginModeNullable(MainAccount, instrument, productType);
		}

		public static MarginModes GetMarginMode(Account account, IInstrument instrument, ProductType productType)
		{
			// USE_PROFIT_LOSS is the mode used when nothing is set.
			return GetMarginModeNullable(account, instrument, productType) ?? MarginModes.USE_PROFIT_LOSS;
		}

		public static MarginModes GetMarginMode(IInstrument instrument, ProductType productType)
		{
			return GetMarginMode(MainAccount, instrument, productType);
		}

		/// <summary>
		/// Passes the instrument straight to the cache without mapping portfolios to their base.
		/// The lookup uses Utils.ActiveProductType whatever type the caller later means to trade.
		/// </summary>
		public static List<ProductType> GetAvailableProductTypes(Account account, IInstrument instrument)
		{
			var productsTypes = account?.RiskPlan?.RiskPlanCache.GetRiskFeature<List<ProductType>>(
				instrument,
				ColumnKind.AVAIL_PRODUCT_TYPES,
				Utils.ActiveProductType);
			// Never returns null, so callers such as CorrectProductType can test Contains and
			// Count directly.
			if (productsTypes == null)
				return new List<ProductType>();
			else
				return productsTypes;
		}

		public static List<ProductType> GetAvailableProductTypes(IInstrument instrument)
		{
			return GetAvailableProductTypes(TradeApplication.Instance.Session.MainAccount, instrument);
		}


		/// <summary>
		/// Tells whether product types matter at all. A null or empty list gives false, a list
		/// holding only General gives false, and anything else gives true. Example: [General] gives
		/// false, while [General, X] or [X] gives true.
		/// </summary>
		public static bool IsUseProductType(List<ProductType> availableProductTypes)
		{
			if (availableProductTypes == null || availableProductTypes.Count == 0)
			{
				return false;
			}
			return !(availableProductTypes.Count == 1 && availableProductTypes[0] == ProductType.General);
		}

		/// <summary>
		/// Portfolios read their base instrument; a missing account, plan or setting gives null.
		/// </summary>
		public static double? GetHedgedMarginCallSizeNullable(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null)
			{
				return null;
			}

			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<double?>(
					((global::Trading.Orders.PortfolioInstrument) instrument).BaseInstrument,
					ColumnKind.HEDGED_MARGIN_CALL_SIZE,
					productType);
			}

			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}

			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<double?>(
				instrument,
				ColumnKind.HEDGED_MARGIN_CALL_SIZE,
				productType);
		}

		public static double? GetHedgedMarginCallSizeNullable(IInstrument instrument, ProductType productType)
		{
			return GetHedgedMarginCallSizeNullable(MainAccount, instrument, productType);
		}

		public static double GetHedgedMarginCallSize(IInstrument instrument, ProductType productType)
		{
			// Uses the main account and treats a missing value as 0.0.
			return GetHedgedMarginCallSizeNullable(instrument, productType) ?? 0.0;
		}

		/// <summary>
		/// For a portfolio the coefficient is the sum over its components, found recursively, so
		/// nested portfolios are summed too. Components without a value add nothing. Example:
		/// components giving 0.5, null and 0.25 yield 0.75. A portfolio with no components yields
		/// 0, not null.
		/// </summary>
		public static double? GetMarginCoefficientNullable(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null)
			{
				return null;
			}

			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				global::Trading.Orders.PortfolioInstrument p = (global::Trading.Orders.PortfolioInstrument)instrument;
				double k = 0.0;
				// The lock keeps the component list stable during enumeration, but only against
				// code that locks the same list object.
				lock (p.instruments)
				{
					foreach (IInstrument instr in p.instruments)
					{
						double? x = GetMarginCoefficientNullable(account, instr, productType);
						if (x != null)
						{
							k += (double)x;
						}
					}
				}
				return k;
			}

			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}

			// For an ordinary instrument the value comes from the plan cache, and a missing
			// account or plan gives null.
			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<double?>(
				instrument,
				ColumnKind.MARGIN_COEFFICIENT,
				productType);
		}

		public static double? GetMarginCoefficientNullable(IInstrument instrument, ProductType productType)
		{
			return GetMarginCoefficientNullable(MainAccount, instrument, productType);
		}

		public static double GetMarginCoefficient(IInstrument instrument, ProductType productType)
		{
			return GetMarginCoefficientNullable(instrument, productType) ?? 0.0;
		}

		/// <summary>
		/// For a portfolio the result is the smallest maximum lot among components that have one,
		/// and it is null if none do. Example: 10, null and 4 give 4.
		/// </summary>
		public static int? GetMaxLot(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null)
			{
				return null;
			}

			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				global::Trading.Orders.PortfolioInstrument p = (global::Trading.Orders.PortfolioInstrument)instrument;
				int? k = null;
				lock (p.instruments)
				{
					foreach (IInstrument instr in p.instruments)
					{
						int? x = GetMaxLot(account, instr, productType);
						if (x != null)
						{
							// The first non-null value seeds k, and later values can only lower
							// it.
							k = k == null ? x : Math.Min((int)x, (int)k);
						}
					}
				}
				return k;
			}

			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}

			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<int?>(instrument, ColumnKind.MAX_LOT, productType);
		}

		/// <summary>
		/// Same combination as GetMaxLot, so a portfolio takes the smallest minimum lot among its
		/// components. Example: 0.1, null and 0.01 give 0.01, and no values at all give null.
		/// </summary>
		public static decimal? GetMinLot(Account account, IInstrument instrument, ProductType productType)
		{
			if (instrument == null)
			{
				return null;
			}

			if (instrument.InstrType == InstrumentTypeEnum.PORTFOLIO)
			{
				global::Trading.Orders.PortfolioInstrument p = (global::Trading.Orders.PortfolioInstrument)instrument;
				decimal? k = null;
				lock (p.instruments)
				{
					foreach (IInstrument instr in p.instruments)
					{
						decimal? x = GetMinLot(account, instr, productType);
						if (x != null)
						{
							k = k == null ? x : Math.Min((decimal)x, (decimal)k);
						}
					}
				}
				return k;
			}

			if (instrument.InstrType == InstrumentTypeEnum.INS_HISTORY)
			{
				throw new NotImplementedException();
			}

			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<decimal?>(instrument, ColumnKind.MIN_LOT, productType);
		}

		/// <summary>
		/// Always reads from the main account's plan; the result is null (default) when there is no
		/// plan or no setting.
		/// </summary>
		public static List<bool> GetUseVarOnlyIntraday(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<bool>>(instrument, productType, ColumnKind.VAR_ONLY_INTRADAY);
		}

		public static List<byte> GetVarCoeffApplyingNullable(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<byte>>(instrument, productType, ColumnKind.VAR_COEFF_APPLYING);
		}

		public static List<double> GetVarCoeffNullable(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(instrument, productType, ColumnKind.VAR_COEFF);
		}

		public static int GetMaxPositionQtyPerSymbol(IInstrument instrument, ProductType productType)
		{
			// A missing limit is reported as 0.
			return GetRiskFeatureNullable<int?>(instrument, productType, ColumnKind.MAX_POSITION_QTY_PER_SYMBOL) ??
			       0;
		}

		public static bool IsShortable(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<bool?>(instrument, productType, ColumnKind.IS_SHORTABLE) ?? false;
		}

		/// <summary>
		/// True when at least one account's plan marks the instrument close-only. Null accounts,
		/// and accounts without a plan, count as not close-only, and an empty list gives false. A
		/// null list makes Any throw ArgumentNullException. The instrument is not mapped to a
		/// portfolio base here.
		/// </summary>
		public static bool IsPositionCloseOnly(IInstrument instrument, ProductType productType, List<Account> accounts)
		{
			return accounts.Any(acc =>
			       {
				       bool? closeOnly = acc?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
					       instrument,
					       ColumnKind.POSITION_CLOSE_ONLY,
					       productType);

				       return closeOnly == true;
			       });
		}

		/// <summary>
		/// Shared reader for the main-account helpers; the column parameter may be any column, not
		/// only a margin one. When the account, plan or cache is missing it returns default(T),
		/// which is null for the list and nullable types used here.
		/// </summary>
		private static T GetRiskFeatureNullable<T>(IInstrument instrument, ProductType productType, ColumnKind marginType)
		{
			if (MainAccount?.RiskPlan?.RiskPlanCache == null)
			{
				return default(T);
			}
			return MainAccount.RiskPlan.RiskPlanCache.GetRiskFeature<T>(
				instrument,
				marginType,
				productType);
		}

		/// <summary>
		/// Builds one requirement per level by pairing the initial, maintenance and warning lists
		/// index by index.
		/// </summary>
		public static List<MarginRequirement> GetMargin(IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetInitMargin(instrument, productType),
				GetMaintMargin(instrument, productType),
				GetWarnMargin(instrument, productType));
		}

		private static List<MarginRequirement> GetMarginList(
			List<double> initMargin,
			List<double> maintMargin,
			List<double> warnMargin)
		{
			List<MarginRequirement> margins = new List<MarginRequirement>();
			// If any of the three lists is missing, the result is an empty list rather than null.
			if (initMargin == null || maintMargin == null || warnMargin == null)
			{
				return margins;
			}
			// Lists of different lengths also give an empty list, never a partial pairing.
			if (initMargin.Count != maintMargin.Count || maintMargin.Count != warnMargin.Count)
			{
				return margins;
			}
			// Example: init [1, 2], maint [0.5, 1] and warn [0.8, 1.5] produce two requirements,
			// (1, 0.5, 0.8) and (2, 1, 1.5).
			for (int i = 0; i < initMargin.Count; i++)
			{
				margins.Add(new MarginRequirement(initMargin[i], maintMargin[i], warnMargin[i], 0.0));
			}
			return margins;
		}

		/// <summary>
		/// Same pairing as GetMargin, using the overnight columns.
		/// </summary>
		public static List<MarginRequirement> GetOvernightMargin(IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetInitMarginOvernight(instrument, productType),
				GetMaintMarginOvernight(instrument, productType),
				GetWarnMarginOvernight(instrument, productType));
		}

		/// <summary>
		/// Same pairing, using the short-side columns.
		/// </summary>
		public static List<MarginRequirement> GetShortMargin(IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetInitMarginShort(instrument, productType),
				GetMaintMarginShort(instrument, productType),
				GetWarnMarginShort(instrument, productType));
		}

		/// <summary>
		/// Same pairing, using the columns that are both overnight and short.
		/// </summary>
		public static List<MarginRequirement> GetOvernightShortMargin(IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetInitMarginOvernightShort(instrument, productType),
				GetMaintMarginOvernightShort(instrument, productType),
				GetWarnMarginOvernightShort(instrument, productType));
		}

		/// <summary>
		/// Like the other margin readers below, this reads the main account's plan and returns null
		/// when the plan or the setting is missing.
		/// </summary>
		public static List<double> GetMaintMargin(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.MAINT_MARGIN);
		}

		public static List<double> GetInitMargin(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.INIT_MARGIN);
		}

		public static List<double> GetWarnMargin(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.WARN_MARGIN);
		}

		public static List<double> GetInitMarginOvernight(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.INIT_MARGIN_ON);
		}

		public static List<double> GetMaintMarginOvernight(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.MAINT_MARGIN_ON);
		}

		public static List<double> GetWarnMarginOvernight(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.WARN_MARGIN_ON);
		}

		public static List<double> GetInitMarginShort(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.INIT_MARGIN_SHORT);
		}

		public static List<double> GetMaintMarginShort(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.MAINT_MARGIN_SHORT);
		}

		public static List<double> GetWarnMarginShort(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.WARN_MARGIN_SHORT);
		}

		public static List<double> GetInitMarginOvernightShort(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.INIT_MARGIN_ON_SHORT);
		}

		public static List<double> GetMaintMarginOvernightShort(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.MAINT_MARGIN_ON_SHORT);
		}

		public static List<double> GetWarnMarginOvernightShort(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<List<double>>(
				instrument,
				productType,
				ColumnKind.WARN_MARGIN_ON_SHORT);
		}

		/// <summary>
		/// A missing flag counts as false, so day margins are used unless the plan says otherwise.
		/// </summary>
		public static bool UseOvernightMargin(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<bool?>(instrument, productType, ColumnKind.USE_OVERNIGHT_MARGIN) ?? false;
		}

		/// <summary>
		/// A missing flag counts as false, which leaves long and short margins the same.
		/// </summary>
		public static bool UseLongShortMargin(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<bool?>(instrument, productType, ColumnKind.USE_DIFFERENT_MARGIN) ?? false;
		}

		/// <summary>
		/// A missing flag counts as false.
		/// </summary>
		public static bool GetUseOpenPriceInMargin(IInstrument instrument, ProductType productType)
		{
			return GetRiskFeatureNullable<bool?>(
				instrument,
				productType,
				ColumnKind.USE_OPEN_PRICE_IN_MARGIN_CALC) ?? false;
		}

		/// <summary>
		/// Unlike the readers above, this one does not check the instrument or map portfolios; it
		/// passes the instrument straight to the cache and returns null for a missing account or
		/// plan.
		/// </summary>
		public static bool? UseUnsettledProfitAndOpenProfitInMarginAvailableNullable(Account account, IInstrument instrument, ProductType productType)
		{
			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
				instrument,
				ColumnKind.USE_UNSETTLED_AND_OPEN_PROFIT_IN_MARGIN_AVAIL,
				productType);
		}

		/// <summary>
		/// Reads the main account's plan and keeps null when nothing is set, so callers can tell
		/// "not set" from false.
		/// </summary>
		public static bool? AllowOvernightTradingNullable(IInstrument instrument, ProductType productType)
		{
			return MainAccount?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
				instrument,
				ColumnKind.ALLOW_OVERNIGHT_TRADING,
				productType);
		}

		/// <summary>The same setting in the given account's plan (the instrument details' account view); null kept as above.</summary>
		public static bool? AllowOvernightTradingNullable(Account account, IInstrument instrument, ProductType productType)
		{
			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
				instrument,
				ColumnKind.ALLOW_OVERNIGHT_TRADING,
				productType);
		}

		/// <summary>
		/// A null account or plan, or an unset column, gives null.
		/// </summary>
		public static bool? AllowWithdrawUnrealizedProfitNullable(Account account, IInstrument instrument, ProductType productType)
		{
			return account?.RiskPlan?.RiskPlanCache.GetRiskFeature<bool?>(
				instrument,
				ColumnKind.ALLOW_WITHDRAW_UNREALIZED_PROFIT,
				productType);
		}

		/// <summary>
		/// The step order quantities take under the account's risk plan: the plan's minimal lot for
		/// the instrument, or null when the plan sets none (the instrument's own step applies).
		/// </summary>
		public static decimal? GetLotStep(Account account, IInstrument instrument, ProductType productType)
		{
			// A null minLot makes the lifted comparison false, so no minimum, zero or a negative
			// value all give null. Example: 0.01 gives 0.01 and 0 gives null. For a portfolio this
			// is the smallest component minimum found by GetMinLot.
			decimal? minLot = GetMinLot(account, instrument, productType);
			return minLot > 0 ? minLot : null;
		}

		/// <summary>
		/// Returns the first level of a margin list, or 0 for a null or empty list, so callers need
		/// no null checks.
		/// </summary>
		internal static double GetFirstMargin(List<double> margin)
		{
			if (margin == null || margin.Count <= 0)
			{
				return 0;
			}

			return margin.First();
		}
	}
}
