using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// NONE = 0 is the default, meaning no probability combination is chosen.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ProbabilityCalculationType
    {
        NONE = 0,
        SINGLE = 1,
        OR = 2,
        AND = 3,
        // The probability analyzer's names of the same kinds: one level touched, either level touched
        // in the window, the first level and then the second from it.
        None = NONE,
        OneTouch = SINGLE,
        InRangeTouch = OR,
        OutOfRangeOneTouch = AND
    }
}
