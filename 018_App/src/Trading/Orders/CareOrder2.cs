/*
 * Reuses limit-order behaviour under its own type id. It is allowed when the limit checks pass and
 * the account rule permits care orders, or when no rule set is reachable.
 */
namespace Trading.Orders
{
    public class CareOrder2 : LimitOrder
    {
        public override int OrderTypeId => 10077;

        public override OrderTypeBase CreateCopy() => new CareOrder2();

        public override bool IsOrderTypeAllowed(AdvancedParams advancedParams)
        {
            bool num = advancedParams.Account?.DataCache?.Rules?.IsAllowed("FUNCTION_CARE_ORDERS", advancedParams.Account) ?? true;
            return base.IsOrderTypeAllowed(advancedParams) && num;
        }
    }
}
