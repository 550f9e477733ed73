using System.ComponentModel;

namespace Trading.Orders
{
    /// <summary>
    /// Description strings are dotted keys rather than display text. WithoutCommission follows as
    /// 1.
    /// </summary>
    public enum CommissionPlanKind
    {
        [Description("contorls.Manual.Commission.Item.UserUsersCommissionPlan")]
        UserCommissionPlan = 0,

        [Description("contorls.Manual.Commission.Item.WithoutCommission")]
        WithoutCommission
    }
}
