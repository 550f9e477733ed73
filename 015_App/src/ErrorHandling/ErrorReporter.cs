using System;
using com.TalnoNor.Trading.util;

namespace ErrorHandling
{
    /// <summary>
    /// Stand-in for the broker's error-report service, which is not rebuilt here: the terminal hands
    /// it the exceptions it could not handle, to be sent to the server (the console's "Send errors to
    /// server"). Here a report only goes to the program's log; nothing is sent.
    /// </summary>
    public static class ErrorReporter
    {
        /// <summary>Reports an unexpected exception (with an optional comment).</summary>
        public static void Report(bool unexpected, Exception exception, string comment)
        {
            Utils.Log("Error report (no report service in this build): " + (exception != null ? exception.Message : string.Empty) + (string.IsNullOrEmpty(comment) ? string.Empty : " " + comment));
        }

        /// <summary>Sends the collected reports to the server: there is no report service to send them to.</summary>
        public static void SendErrors(bool force)
        {
            Utils.Log("Error reports: no report service is available in this build.");
        }
    }
}
