using com.TalnoNor.Trading.util;

namespace ControlLayout
{
    /// <summary>The dealing module the amount limits are asked for: the base one (Accesser keeps one set of limits).</summary>
    internal static class DealingModuleNames
    {
        extension(Utils)
        {
            public static int _CONST_DEALING_MODULE_BASE => 0;
        }
    }
}
