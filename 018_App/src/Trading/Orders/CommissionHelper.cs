/*
 * Builds the commission choices for manual commission entry and the order parameters for it. The
 * choices are two combo items labelled with localized plan names, and the parameters are a
 * one-element ArrayList that carries the commission value as an order property.
 */
using hv;
using System.Collections;
using System.Collections.Generic;

namespace Trading.Orders
{
    public static class CommissionHelper
    {
        public static List<com.TalnoNor.Trading.util.Utils.ComboItem> GetCommissionItems()
        {
            // The item values 0 and 1 are fixed and follow list order: UserCommissionPlan first,
            // WithoutCommission second.
            return new List<com.TalnoNor.Trading.util.Utils.ComboItem>
            {
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetCommissionName(CommissionPlanKind.UserCommissionPlan), 0),
                new com.TalnoNor.Trading.util.Utils.ComboItem(GetCommissionName(CommissionPlanKind.WithoutCommission), 1),
            };
        }

        public static string GetCommissionName(CommissionPlanKind commisionItem)
        {
            return bq.Localizer.aaqt(fz.EnumLocalizer.ufo(commisionItem));
        }

        public static ArrayList CreateCommissionParams(int commission)
        {
            return new ArrayList
            {
                new bq.OrderProperty("controls.Manual.Commission", commission, 185, "property.Order Entry"),
            };
        }
    }
}
