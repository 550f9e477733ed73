/*
 * Describes one tier of a commission scale, with its rate, amount bounds, priority and basis.
 */
namespace Commissions
{
    public class CommissionLevel : OrderEditing.cth
    {
        public long Id;
        public int Tier;
        public string Name;
        public double Rate;
        public double MinAmount;
        public double MaxAmount;
        public int Priority;
        public OrderEditing.CAIB Basis;

        /// <summary>
        /// Lets code that works with the cth interface read Tier as bbbf.
        /// </summary>
        int OrderEditing.cth.bbbf => Tier;
    }
}
