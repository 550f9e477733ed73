/*
 * Which side an entry is on: Gainer (0) or Loser (1).
 */
namespace com.TalnoNor.Trading.commons.cache.Algorithm.GainersLosers
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum Behavior
    {
        Gainer,
        Loser,
        // The gainers/losers list's names.
        Winning = Gainer,
        /// <summary>
        /// Same value as Loser, as Winning is Gainer's, so a switch can hold a case for only one
        /// name of each pair.
        /// </summary>
        Losing = Loser
    }
}
