namespace com.TalnoNor.Trading.commons.cache.Algorithm.GainersLosers
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum Behavior
    {
        Gainer,
        Loser
    }
}
