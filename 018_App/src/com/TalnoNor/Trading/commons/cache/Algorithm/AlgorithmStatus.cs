/*
 * Algorithm states; Unknown is -1, so 0, the default, is Running.
 */
namespace com.TalnoNor.Trading.commons.cache.Algorithm
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlgorithmStatus
    {
        Unknown = -1,
        Running = 0,
        Stopped,
        Inactive
    }
}
