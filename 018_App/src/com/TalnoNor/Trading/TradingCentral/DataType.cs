/*
 * Kinds of data here: technical analysis (0), alert (1) and candlestick (2).
 */
namespace com.TalnoNor.Trading.TradingCentral
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum DataType
    {
        TechnicalAnalysis,
        Alert,
        Candlestick
    }
}
