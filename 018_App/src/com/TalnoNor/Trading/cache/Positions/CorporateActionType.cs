/*
 * Corporate action kinds with explicit, gapped codes 1, 3, 5 and 6, so 0 and the gaps match no
 * member and a default value is no defined action; each Description is a dotted key.
 */
using System.ComponentModel;

namespace com.TalnoNor.Trading.cache.Positions
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum CorporateActionType
    {
        [Description("corporateActionType.BonusIssue")]
        BonusIssue = 1,

        [Description("corporateActionType.StockDividends")]
        StockDividends = 3,
        
        [Description("corporateActionType.SpinOff")]
        SpinOff = 5,
         
        [Description("corporateActionType.RightsIssue")]
        RightsIssue = 6
    }
}
