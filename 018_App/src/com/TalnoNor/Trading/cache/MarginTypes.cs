using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum MarginTypes
    {
        /// <summary>
        /// Values are not contiguous; they are fixed numbers and must not be renumbered.
        /// </summary>
        MARGIN_GARRIVIK = 0,
        MARGIN_FIXED = 2,
        MARGIN_FULL = 4,
        MARGIN_PT_RISK_MODULE = 6,
        MARGIN_PRICE_LIMIT = 7,
        MARGIN_STOCK = 12,
        MARGIN_NSE_VAR = 13,
        MARGIN_PT_RISK_MODULE_EXPOSURE = 14,
        MARGIN_NONE = 16,
        MARGIN_CUSTOM_COEF_WITH_FIXED_VALUE = 17,
        LONG_OPTIONS_FULLY_PAID_MARGIN = 18,
        TIERED_PRICE_BASED_CUSTOM_COEF = 19,
        // The tables' leverage and collateral-position kinds (the leverage column shows only for them): no
        // margin type code of this server stands for them, so these are local keys no plan carries.
        Leverage = -1,
        COLLATERAL_POSITION = -2,
        // The panels' names of the margin kinds: the tiered one is the tiered price-based kind above, the
        // leveraged one the leverage key; the others (position value, tier cash, flat rate, the position
        // calculation kinds, CPW, forex, hedged positions, long/short broker, price-based multiple
        // coefficient) have no margin type code of this server: local keys no plan carries.
        Tiered = TIERED_PRICE_BASED_CUSTOM_COEF,
        TierMargin = TIERED_PRICE_BASED_CUSTOM_COEF,
        Leveraged = Leverage,
        PositionValue = -3,
        TierCash = -4,
        FlatRate = -5,
        CleanPosCalcType = -6,
        BasisPosCalcType = -7,
        BasisOvernightPosCalcType = -8,
        CPW = -9,
        Forex = -10,
        HEDGED_POSITIONS = -11,
        LongShortBroker = -12,
        MARGIN_PRICE_BASED_MULTIPLE_COEF = -13
    }
}
