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
	/// The margin and limit readers for a given account, as the instrument details panel asks for
	/// the account it shows: the same columns as the overloads without an account (which read the
	/// session's main account), taken from this account's plan. No account, or an account without
	/// a plan, gives what the main-account readers give without a plan (null lists, false, no limit).
	/// </summary>
	public partial class RiskPlan
	{
		private static T GetAccountRiskFeature<T>(Account account, IInstrument instrument, ProductType productType, ColumnKind column)
		{
			if (account?.RiskPlan?.RiskPlanCache == null)
			{
				return default(T);
			}
			return account.RiskPlan.RiskPlanCache.GetRiskFeature<T>(instrument, column, productType);
		}

		public static bool UseOvernightMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<bool?>(account, instrument, productType, ColumnKind.USE_OVERNIGHT_MARGIN) ?? false;
		}

		public static bool UseLongShortMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<bool?>(account, instrument, productType, ColumnKind.USE_DIFFERENT_MARGIN) ?? false;
		}

		/// <summary>The per-symbol position limit, null when the plan sets none.</summary>
		public static int? GetMaxPositionQtyPerSymbol(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<int?>(account, instrument, productType, ColumnKind.MAX_POSITION_QTY_PER_SYMBOL);
		}

		public static bool IsShortable(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<bool?>(account, instrument, productType, ColumnKind.IS_SHORTABLE) ?? false;
		}

		public static List<bool> GetUseVarOnlyIntraday(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<List<bool>>(account, instrument, productType, ColumnKind.VAR_ONLY_INTRADAY);
		}

		public static List<byte> GetVarCoeffApplyingNullable(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<List<byte>>(account, instrument, productType, ColumnKind.VAR_COEFF_APPLYING);
		}

		public static List<double> GetVarCoeffNullable(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.VAR_COEFF);
		}

		public static List<double> GetInitMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.INIT_MARGIN);
		}

		/// <summary>The margin tiers (init, maint, warn per tier) of the account's plan, as GetMargin.</summary>
		public static List<MarginRequirement> GetMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.INIT_MARGIN),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.MAINT_MARGIN),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.WARN_MARGIN));
		}

		public static List<MarginRequirement> GetOvernightMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.INIT_MARGIN_ON),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.MAINT_MARGIN_ON),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.WARN_MARGIN_ON));
		}

		public static List<MarginRequirement> GetShortMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.INIT_MARGIN_SHORT),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.MAINT_MARGIN_SHORT),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.WARN_MARGIN_SHORT));
		}

		public static List<MarginRequirement> GetOvernightShortMargin(Account account, IInstrument instrument, ProductType productType)
		{
			return GetMarginList(
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.INIT_MARGIN_ON_SHORT),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.MAINT_MARGIN_ON_SHORT),
				GetAccountRiskFeature<List<double>>(account, instrument, productType, ColumnKind.WARN_MARGIN_ON_SHORT));
		}
	}
}
