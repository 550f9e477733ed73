/*
 * Execution choices for a manual algorithm, each Description being its display text. The two
 * underscore names show with spaces, as in DARK POOL TRADING, so mapping that text back needs the
 * Description, since Enum.Parse will not accept it.
 */
using System.ComponentModel;

namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ExecutionForManualAlgorithm
    {
        [Description("Manual")]
        Manual,

        [Description("Auto")]
        Auto,

        [Description("VWAP")]
        VWAP,

        [Description("TWAP")]
        TWAP,

        [Description("DARK POOL TRADING")]
        DARK_POOL_TRADING,

        [Description("PERCENTAGE OF VOLUME")]
        PERCENTAGE_OF_VOLUME
    }
}
