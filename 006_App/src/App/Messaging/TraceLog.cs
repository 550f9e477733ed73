using com.TalnoNor.Trading.util;

namespace App.Messaging
{
    /// <summary>
    /// The steps of a history request (socket made, request sent, answer waited for, bars sorted and
    /// filtered) in the debug log.
    /// </summary>
    internal static class TraceLog
    {
        public static void Write(string text)
        {
            Utils.DebugPrint(text);
        }

        public static void Trace(string text)
        {
            Write(text);
        }
    }
}
