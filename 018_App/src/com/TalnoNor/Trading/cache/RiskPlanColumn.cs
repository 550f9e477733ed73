namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The settings (columns) of a risk plan row that RiskPlanCache.GetRiskFeature reads for an
    /// instrument and product type. The margin columns give one value per margin tier; _ON are the
    /// overnight columns, _SHORT the columns for short positions.
    /// </summary>
    public enum RiskPlanColumn
    {
        CALCULATE_MARGIN,
        MARGIN_MODE,
        USE_SAME_CROSS_PRICE_FOR_OPEN_CLOSE,
        HEDGED_MARGIN_CALL_SIZE,
        MARGIN_COEFFICIENT,
        USE_OVERNIGHT_MARGIN,
        USE_DIFFERENT_MARGIN,
        USE_OPEN_PRICE_IN_MARGIN_CALC,
        USE_UNSETTLED_AND_OPEN_PROFIT_IN_MARGIN_AVAIL,
        IS_SHORTABLE,
        POSITION_CLOSE_ONLY,
        MAX_LOT,
        MIN_LOT,
        MAX_POSITION_QTY_PER_SYMBOL,
        ALLOW_WITHDRAW_UNREALIZED_PROFIT,
        ALLOW_OVERNIGHT_TRADING,
        AVAIL_PRODUCT_TYPES,
        PRODUCT_TYPES,
        LOT_SIZES,
        INIT_MARGIN,
        MAINT_MARGIN,
        WARN_MARGIN,
        INIT_MARGIN_ON,
        MAINT_MARGIN_ON,
        WARN_MARGIN_ON,
        INIT_MARGIN_SHORT,
        MAINT_MARGIN_SHORT,
        WARN_MARGIN_SHORT,
        INIT_MARGIN_ON_SHORT,
        MAINT_MARGIN_ON_SHORT,
        WARN_MARGIN_ON_SHORT,
        VAR_ONLY_INTRADAY,
        VAR_COEFF_APPLYING,
        VAR_COEFF
    }
}
