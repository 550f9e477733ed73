using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The rows of one risk plan (message RiskPlanMessage), by the level they apply to (route,
    /// instrument type, instrument, tradable instrument) and product type. A setting for an
    /// instrument is taken from the most specific row that sets it: the tradable instrument, the
    /// instrument, its type, the type's parent, the route alone, and then the same levels without a
    /// route (the plan's default rows).
    /// </summary>
    [Serializable]
    public class RiskPlanCache
    {
        private readonly ConcurrentDictionary<RiskPlanDataKey, RiskPlanSettings> riskPlanDataDictionary = new ConcurrentDictionary<RiskPlanDataKey, RiskPlanSettings>();

        public IDictionary<RiskPlanDataKey, RiskPlanSettings> RiskPlanDataDictionary => riskPlanDataDictionary;

        /// <summary>
        /// Adds one row; a row for a level and product type already known replaces the old one.
        /// </summary>
        public void AddRiskData(RiskPlanData data)
        {
            if (data?.RiskPlanDataKey == null || data.Item == null)
            {
                return;
            }
            var routeKey = data.RiskPlanDataKey;
            var key = new RiskPlanDataKey(routeKey.RouteId, routeKey.InstrumentType, routeKey.InstrumentId, routeKey.ContractId, routeKey.TradableId);
            riskPlanDataDictionary.GetOrAdd(key, k => new RiskPlanSettings()).AddItem(data.Item);
        }

        /// <summary>
        /// The value of column for the instrument and product type from the most specific row
        /// that sets it; default(T) (null) when no row does.
        /// </summary>
        public T GetRiskFeature<T>(IInstrument instrument, RiskPlanColumn column, ProductType productType)
        {
            foreach (var key in KeysOf(instrument))
            {
                if (riskPlanDataDictionary.TryGetValue(key, out var settings))
                {
                    object value = GetValue(settings, column, productType);
                    if (value != null)
                    {
                        return (T)value;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// The value of column in the plan's default row (no route, no instrument level).
        /// </summary>
        public T GetDefaultRiskFeature<T>(RiskPlanColumn column, ProductType productType)
        {
            if (riskPlanDataDictionary.TryGetValue(new RiskPlanDataKey(null), out var settings))
            {
                object value = GetValue(settings, column, productType);
                if (value != null)
                {
                    return (T)value;
                }
            }
            return default(T);
        }

        private static IEnumerable<RiskPlanDataKey> KeysOf(IInstrument instrument)
        {
            if (instrument == null)
            {
                yield return new RiskPlanDataKey(null);
                yield break;
            }
            int groupId = instrument.getInstrumentGroupId();
            int superGroupId = instrument.getInstrumentSuperGroupId();
            foreach (int? routeId in new int?[] { instrument.RouteId, null })
            {
                if (!string.IsNullOrEmpty(instrument.TradableId))
                {
                    yield return new RiskPlanDataKey(routeId, tradableId: instrument.TradableId);
                }
                if (!string.IsNullOrEmpty(instrument.InstrumentId))
                {
                    yield return new RiskPlanDataKey(routeId, instrumentId: instrument.InstrumentId);
                }
                yield return new RiskPlanDataKey(routeId, groupId);
                if (superGroupId != groupId)
                {
                    yield return new RiskPlanDataKey(routeId, superGroupId);
                }
                yield return new RiskPlanDataKey(routeId);
            }
        }

        private static object GetValue(RiskPlanSettings settings, RiskPlanColumn column, ProductType productType)
        {
            if (column == RiskPlanColumn.AVAIL_PRODUCT_TYPES || column == RiskPlanColumn.PRODUCT_TYPES)
            {
                var types = settings.AvailableProductTypes;
                return types.Count > 0 ? types : null;
            }
            RiskPlanItem item = settings[productType];
            if (item == null)
            {
                return null;
            }
            switch (column)
            {
                case RiskPlanColumn.CALCULATE_MARGIN: return item.CalculateMarginType;
                case RiskPlanColumn.MARGIN_MODE: return item.MarginMode;
                case RiskPlanColumn.USE_SAME_CROSS_PRICE_FOR_OPEN_CLOSE: return item.UseSameCrossPriceForOpenClose;
                case RiskPlanColumn.HEDGED_MARGIN_CALL_SIZE: return item.HedgedMarginCallSize;
                case RiskPlanColumn.MARGIN_COEFFICIENT: return item.MarginCoefficient;
                case RiskPlanColumn.USE_OVERNIGHT_MARGIN: return item.UseOvernightMargin;
                case RiskPlanColumn.USE_DIFFERENT_MARGIN: return item.UseLongShortMargin;
                case RiskPlanColumn.USE_OPEN_PRICE_IN_MARGIN_CALC: return item.UseOpenPriceInMargin;
                case RiskPlanColumn.USE_UNSETTLED_AND_OPEN_PROFIT_IN_MARGIN_AVAIL: return item.UseUnsettledProfitAndOpenProfitInMarginAvailable;
                case RiskPlanColumn.IS_SHORTABLE: return item.IsShortable;
                case RiskPlanColumn.POSITION_CLOSE_ONLY: return item.IsPositionCloseOnly;
                case RiskPlanColumn.MAX_LOT: return item.MaxLot;
                case RiskPlanColumn.MIN_LOT: return item.MinLot;
                case RiskPlanColumn.MAX_POSITION_QTY_PER_SYMBOL: return item.MaxPositionQtyPerSymbol;
                case RiskPlanColumn.ALLOW_WITHDRAW_UNREALIZED_PROFIT: return item.AllowToWithdrawUnrealizedProfit;
                case RiskPlanColumn.ALLOW_OVERNIGHT_TRADING: return item.AllowOvernightTrading;
                // The initial margin tiers, whose reciprocal is the leverage (Utils.GetDefaultRiskValue).
                case RiskPlanColumn.LOT_SIZES:
                case RiskPlanColumn.INIT_MARGIN: return Tiers(item, m => m.Futures_INIT_MARGINGSIZE);
                case RiskPlanColumn.MAINT_MARGIN: return Tiers(item, m => m.Futures_HOLD_MARGINGSIZE);
                case RiskPlanColumn.WARN_MARGIN: return Tiers(item, m => m.Futures_WARN_MARGINGSIZE);
                case RiskPlanColumn.INIT_MARGIN_ON: return Tiers(item, m => m.Futures_INIT_MARGINGSIZE_OVERNIGHT);
                case RiskPlanColumn.MAINT_MARGIN_ON: return Tiers(item, m => m.Futures_HOLD_MARGINGSIZE_OVERNIGHT);
                case RiskPlanColumn.WARN_MARGIN_ON: return Tiers(item, m => m.Futures_WARN_MARGINGSIZE_OVERNIGHT);
                case RiskPlanColumn.INIT_MARGIN_SHORT: return Tiers(item, m => m.Futures_INIT_MARGINGSIZE_SHORT);
                case RiskPlanColumn.MAINT_MARGIN_SHORT: return Tiers(item, m => m.Futures_HOLD_MARGINGSIZE_SHORT);
                case RiskPlanColumn.WARN_MARGIN_SHORT: return Tiers(item, m => m.Futures_WARN_MARGINGSIZE_SHORT);
                case RiskPlanColumn.INIT_MARGIN_ON_SHORT: return Tiers(item, m => m.Futures_INIT_MARGINGSIZE_OVERNIGHT_SHORT);
                case RiskPlanColumn.MAINT_MARGIN_ON_SHORT: return Tiers(item, m => m.Futures_HOLD_MARGINGSIZE_OVERNIGHT_SHORT);
                case RiskPlanColumn.WARN_MARGIN_ON_SHORT: return Tiers(item, m => m.Futures_WARN_MARGINGSIZE_OVERNIGHT_SHORT);
                case RiskPlanColumn.VAR_ONLY_INTRADAY: return Tiers(item, m => m.Futures_USE_VAR_ONLY_INTRADAY);
                case RiskPlanColumn.VAR_COEFF_APPLYING: return Tiers(item, m => m.Futures_VAR_COEFF_APPLYING);
                case RiskPlanColumn.VAR_COEFF: return Tiers(item, m => m.Futures_VAR_COEFF);
                default: return null;
            }
        }

        private static List<TValue> Tiers<TValue>(RiskPlanItem item, Func<MarginCoefficients, TValue> value)
        {
            if (item.MarginCoeficientList == null || item.MarginCoeficientList.Count == 0)
            {
                return null;
            }
            return item.MarginCoeficientList.Select(value).ToList();
        }
    }
}
