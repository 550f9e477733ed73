/*
 * Point kinds: Unknown is 0, P1 to P5 are 1 to 5, Volatilidade is 6.
 */
namespace com.TalnoNor.Trading.cache.PTAXData
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum PointType
    {
        Unknown = 0,
        P1,
        P2,
        P3,
        P4,
        P5,
        Volatilidade
    }
}
