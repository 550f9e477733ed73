namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AccountSeal
    {
        /// <summary>
        /// Negative value marks the unset state, apart from the real kinds 0 and 1.
        /// </summary>
        Uncpecified = -1,
        Demo = 0,
        Live = 1,
        // The kinds of evaluation and funded accounts the account badges show.
        Contest = 2,
        Funded = 3,
        Challenge = 4
    }
}
