using System.Reflection;

namespace ClientApi.executors.utils
{
    /// <summary>
    /// History period
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    internal enum ApiPeriod
    {
        /// <summary>
        /// TIC period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        TIC = 0,

        /// <summary>
        /// One-minute period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        MIN = 1,

        /// <summary>
        /// 5-minute period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        MIN5 = 5,

        /// <summary>
        /// 15-minute period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        MIN15 = 15,

        /// <summary>
        /// 30-minute period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        MIN30 = 30,

        /// <summary>
        /// Hourly period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        HOUR = 60,

        /// <summary>
        /// 4 hours period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        HOUR4 = 240,

        /// <summary>
        /// Daily period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        DAY = 1440,

        /// <summary>
        /// Weekly period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        WEEK = 10080,

        /// <summary>
        /// Monthly period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        MONTH = 43200,

        /// <summary>
        /// Yearly period
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        YEAR = 525960
    }

}
