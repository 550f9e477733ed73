/*
 * Byte-coded ranges: Day 0, Week 1, Month 2.
 */
namespace com.TalnoNor.Trading.commons.cache.Algorithm
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlgorithmRangeType : byte
    {
        Day = 0, Week = 1, Month = 2
    }
}
