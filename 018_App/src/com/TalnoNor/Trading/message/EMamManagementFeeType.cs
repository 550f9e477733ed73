/*
 * Declares the MAM management fee kinds, 0 to 4. NONE is 0, so default(EMamManagementFeeType)
 * means no fee kind, and each description key is the member name prefixed with "MamManager.".
 */
using Charting;
using System.Reflection;

namespace com.TalnoNor.Trading.message
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum EMamManagementFeeType
    {
        [LocalizedDescription("MamManager.NONE")] NONE = 0,
        [LocalizedDescription("MamManager.PERCENT_OF_NET_LIQUIDATION")] PERCENT_OF_NET_LIQUIDATION = 1,
        [LocalizedDescription("MamManager.FLAT_FEE")] FLAT_FEE = 2,
        [LocalizedDescription("MamManager.PERCENT_OF_ANNUAL_PNL")] PERCENT_OF_ANNUAL_PNL = 3,
        [LocalizedDescription("MamManager.PERCENT_OF_MARKET_TO_MARKET_PNL")] PERCENT_OF_MARKET_TO_MARKET_PNL = 4
    }
}
