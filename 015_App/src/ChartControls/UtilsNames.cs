using com.TalnoNor.Trading.util;

namespace ChartControls
{
    /// <summary>
    /// The trading-mode control asks for an offset's decimals and step under the name
    /// GetPointSizeAndStep: Utils.GetPrecisionAndIncrement of the instrument (forOffset: the offset
    /// in the user's offset mode).
    /// </summary>
    internal static class UtilsNames
    {
        extension(Utils)
        {
            public static void GetPointSizeAndStep(GAIB instrument, out int precision, out decimal increment, bool forOffset)
            {
                Utils.GetPrecisionAndIncrement(instrument, out precision, out increment, forOffset);
            }
        }
    }
}
