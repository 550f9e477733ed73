using System.Reflection;

namespace ClientApi.executors.utils
{
    /// <summary>
    /// API quote history type
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal enum ApiHistoryType
    {
        /// <summary>
        /// Real-time Level 1 quotes
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        QUOTE_LEVEL1 = 1,

        /// <summary>
        /// Trading session records
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        QUOTE_TRADES = 4,
    }
}
