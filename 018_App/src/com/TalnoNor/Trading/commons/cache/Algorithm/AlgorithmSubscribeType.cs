/*
 * Subscribe (0, the default) or Unsubscribe for an algorithm.
 */
namespace com.TalnoNor.Trading.commons.cache.Algorithm
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlgorithmSubscribeType
    {
        Subscribe, Unsubscribe
    }
}
