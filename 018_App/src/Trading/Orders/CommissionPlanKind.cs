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
        WithoutCommission,

        // The names the manual order type's commission combo gives them (same texts, since a
        // value's name may come back as either).
        [Description("contorls.Manual.Commission.Item.UserUsersCommissionPlan")]
        Default = UserCommissionPlan,

        [Description("contorls.Manual.Commission.Item.WithoutCommission")]
        Manual = WithoutCommission
    }
}
