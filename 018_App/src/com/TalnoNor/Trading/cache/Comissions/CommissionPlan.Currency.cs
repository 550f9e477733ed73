namespace com.TalnoNor.Trading.cache.Comissions
{
    public partial class CommissionPlan
    {
        /// <summary>
        /// The currency the account's fees for the instrument are charged in (the margin panels' fee currency,
        /// the trades table's asset of another session's account): the currency the account's commission plan
        /// names for the instrument (CommissionItem.GetCommisionCurrency), else the instrument's quote currency
        /// (Exp2). The plan's items name one currency for both sides, so the side (buy) does not change it.
        /// </summary>
        public static string GetTargetCurrency(Account account, IInstrument instrument, bool buy)
        {
            string currency = account?.CommissionPlan != null ? CommissionItem.GetCommisionCurrency(account, instrument) : null;
            return currency ?? instrument?.Exp2;
        }

        /// <summary>
        /// The commission of the type the server's margin answer gives for the order (the order entry's info
        /// block); the margin answers of this server carry no commissions, so none is known (null: "---").
        /// </summary>
        public static double? GetComission(CommissionTypes type, object serverMargin, bool isBuy)
        {
            return null;
        }

        /// <summary>The instant-delivery fee of the order (null likewise: no answer carries it).</summary>
        public static double? GetComissionForInstantDelivery(global::Trading.CommissionSettings.InstantDeliveryTool deliveryToolType, object orderBuilder, decimal amount, decimal price, decimal? stopPrice, Account account, IInstrument instrument, object serverMargin)
        {
            return null;
        }

        /// <summary>
        /// The fee rows of the account's commission plans for the instrument (each plan's item's rows, in
        /// plan order, each key once); empty without an account or instrument.
        /// </summary>
        public static System.Collections.Generic.List<string> GetGroupRowComissionKeys(Account account, IInstrument instrument)
        {
            var keys = new System.Collections.Generic.List<string>();
            if (account == null || instrument == null)
                return keys;
            foreach (CommissionPlan plan in account.CommissionPlansList)
            {
                var rows = new System.Collections.Generic.List<string>();
                plan.GetCommissionItem(instrument)?.AddFeeItems(rows);
                foreach (string key in rows)
                {
                    if (!keys.Contains(key))
                        keys.Add(key);
                }
            }
            return keys;
        }
    }
}
