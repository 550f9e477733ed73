/*
 * Public-field record of one commission plan's values, with no logic, validation or defaults.
 */
using Trading.Orders;

namespace Codes
{
    public class CommissionPlanRecord
    {
        public long Id;

        public int Level;

        public string Name;

        public double Amount;

        public double Rate;

        public double Percent;

        public int Count;

        public FormatKind PlanKind;
    }
}
