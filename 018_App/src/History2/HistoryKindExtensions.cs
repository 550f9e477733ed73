/*
 * Maps an integer history type to a LogLevel value.
 */
namespace History2
{
    public static class HistoryKindExtensions
    {
        public static LogLevel ToHistoryKind(this LogLevel level, int historyType)
        {
            // Only 0, 1, 4 and 1000 have their own cases. Any other number, such as 2, gets
            // LogLevel.b like 0, and the value of the receiver does not change the result.
            switch (historyType)
            {
                case 0: { return LogLevel.b; }
                case 1: { return LogLevel.c; }
                case 4: { return LogLevel.d; }
                case 1000: { return LogLevel.e; }
                default: { return LogLevel.b; }
            }
        }
    }
}
