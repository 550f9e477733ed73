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
        Live = 1
    }
}
