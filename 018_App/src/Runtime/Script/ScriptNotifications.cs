using System;
using Indicators;
using TradeHistory;

namespace Runtime.Script
{
    /// <summary>
    /// Hands what a running script says to the user on to the screens that show it: an alert
    /// (the script alert window, ScriptContext.SendAlert) or a notice (a warning box,
    /// ScriptContext.Notify). The screens register their handlers here; with none registered
    /// the message only goes to the strategy's journal.
    /// </summary>
    public static class ScriptNotifications
    {
        public delegate void AlertHandler(string name, string message);

        public delegate void WarningHandler(string name, string message);

        private static readonly object sync = new object();
        private static AlertHandler alertHandlers;
        private static WarningHandler warningHandlers;

        public static void AddAlertHandler(AlertHandler handler)
        {
            lock (sync)
            {
                alertHandlers += handler;
            }
        }

        public static void RemoveAlertHandler(AlertHandler handler)
        {
            lock (sync)
            {
                alertHandlers -= handler;
            }
        }

        public static void AddWarningHandler(WarningHandler handler)
        {
            lock (sync)
            {
                warningHandlers += handler;
            }
        }

        public static void RemoveWarningHandler(WarningHandler handler)
        {
            lock (sync)
            {
                warningHandlers -= handler;
            }
        }

        /// <summary>
        /// An alert of the script (indicator) or of the strategy (feed) that runs it.
        /// </summary>
        public static void SendAlert(TradeApplication context, ScriptIndicator indicator, string message, CustomColumnFactory feed)
        {
            if (feed != null)
            {
                feed.PrintMessage(message, true);
            }
            AlertHandler handlers = alertHandlers;
            if (handlers != null)
            {
                handlers(SourceName(indicator, feed), message);
            }
        }

        public static void Notify(TradeApplication context, ScriptIndicator indicator, string message, CustomColumnFactory feed)
        {
            if (feed != null)
            {
                feed.PrintMessage(message, false);
            }
            WarningHandler handlers = warningHandlers;
            if (handlers != null)
            {
                handlers(SourceName(indicator, feed), message);
            }
        }

        private static string SourceName(ScriptIndicator indicator, CustomColumnFactory feed)
        {
            if (indicator != null)
            {
                return indicator.Name;
            }
            return feed != null ? feed.ToString() : string.Empty;
        }
    }
}
