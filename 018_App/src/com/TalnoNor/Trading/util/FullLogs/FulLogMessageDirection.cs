/*
 * Direction of a logged message: Input (0) or Output (1), each labelled by a LocalizedDescription
 * key.
 */
using Charting;

namespace com.TalnoNor.Trading.Util.FullLogs
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum FulLogMessageDirection
    {
        [LocalizedDescription("Input")]
        Input,
        [LocalizedDescription("Output")]
        Output
    }
}
