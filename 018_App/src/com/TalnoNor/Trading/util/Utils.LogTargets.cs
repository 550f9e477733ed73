using System;
using App.Security;
using Dialogs;
using ErrorLogging;
using OrderTypes;
using QuoteField = Trading.Orders.QuoteField;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Where the log of Utils.Log.cs hands on: exceptions to the error file (ErrorLogger), lines for
    /// the user to the event log (EventLogger), error texts to a message box (MessageBoxes).
    /// </summary>
    public partial class Utils
    {
        static partial void OnExceptionLogged(bool critical, Exception e, string comment)
        {
            try
            {
                ErrorLogger.LogError(critical, e, comment);
            }
            catch
            {
            }
        }

        static partial void OnEventLogged(string source, string message, QuoteField2 type, QuoteField src)
        {
            try
            {
                EventLogger.Instance.AddEntryAndFlush(new LogEntry(Utils.ServerUtcTime, source, message, type, src));
            }
            catch (Exception e)
            {
                Utils.WriteLogLine("ERROR", "event log: " + e.Message);
            }
        }

        /// <summary>
        /// A secret the program keeps in its settings (e.g. the mail password), encrypted with the
        /// program's key.
        /// </summary>
        public static string EncryptString(string text)
        {
            return CryptoHelper.EncryptTripleDes(text, true);
        }

        public static string DecryptString(string text)
        {
            return CryptoHelper.DecryptTripleDes(text, true, false);
        }

        static partial void OnErrorShown(string text)
        {
            try
            {
                MessageBoxes.ShowMessageThreadSafe(Charting.Localization2.Translate(text), Charting.Localization2.Translate("general.MessageBox.error"));
            }
            catch (Exception e)
            {
                Utils.WriteLogLine("ERROR", "message box: " + e.Message);
            }
        }
    }
}
