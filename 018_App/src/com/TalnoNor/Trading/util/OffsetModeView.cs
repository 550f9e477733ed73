using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The default value is Ticks, which is 0.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum OffsetModeView
    {
        Ticks = 0,
        TicksFractionalForForex = 1,
        Points = 2
    }
}
