namespace ControlLayout
{
    /// <summary>
    /// The order amount limits of an instrument for an account, as the amount boxes are set up by them (UiHelper.
    /// ApplyNumericSettings): the program's LotLimits - smallest and largest order, the amount step, the amount's
    /// decimals and its rounding unit, all in lots. The dealing module the callers name is taken and not read: the
    /// program keeps one set of limits.
    /// </summary>
    internal static class Accesser
    {
        internal static double getMinDealAmount(Trading.Orders.IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int dealingModule)
        {
            return Trading.Orders.LotLimits.GetMinOrderLots(instrument, account);
        }

        internal static double getDealAmountMaximum(Trading.Orders.IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int dealingModule)
        {
            return Trading.Orders.LotLimits.GetMaxOrderLots(instrument, account);
        }

        /// <summary>The decimals of an amount: in lots when showInLots (the amounts are not multiplied by the lot size), else in units.</summary>
        internal static int getMaxPartialDealAmount(Trading.Orders.IInstrument instrument, bool showInLots, int dealingModule)
        {
            return Trading.Orders.LotLimits.GetRoundedLotAmount(instrument, showInLots, com.TalnoNor.Trading.cache.ProductType.General);
        }

    }
}
