using System;
using System.IO;
using System.Text;
using OrderTypes;
using QuoteField = Trading.Orders.QuoteField;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The program's diagnostic log and clock. Lines go to a daily file in AppConfig.AppDataLogsFolder
    /// (the user's event log lives in AppConfig.LogsFolder and is kept by EventLogger); exceptions also
    /// go to ErrorLogger's error file, events shown to the user to EventLogger (Utils.LogTargets.cs). The
    /// callers reach one and the same logger under many names.
    /// </summary>
    public partial class Utils
    {
        private static readonly object logLock = new object();

        public const string TraceFileSuffix = "_trace";

        #region log

        /// <summary>
        /// The file today's diagnostic lines go to.
        /// </summary>
        public static string TraceFilePath
        {
            get
            {
                return Path.Combine(Utils.LogsFolder, DateTime.Now.ToString("yyyy-MM-dd") + TraceFileSuffix + ".log");
            }
        }

        /// <summary>
        /// The program's log folder: AppConfig.AppDataLogsFolder (Utils.Paths.cs), else "logs" in the
        /// temporary folder.
        /// </summary>
        public static string LogsFolder
        {
            get
            {
                string folder = null;
                Utils.GetLogsFolder(ref folder);
                return folder ?? Path.Combine(Path.GetTempPath(), "logs");
            }
        }

        static partial void GetLogsFolder(ref string folder);

        /// <summary>
        /// Appends one line to today's diagnostic file. A failure to write is swallowed: logging must
        /// never break the caller.
        /// </summary>
        public static void WriteLogLine(string level, string text)
        {
            try
            {
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + text + Environment.NewLine;
                lock (Utils.logLock)
                {
                    Directory.CreateDirectory(Utils.LogsFolder);
                    File.AppendAllText(Utils.TraceFilePath, line, Encoding.UTF8);
                }
            }
            catch
            {
            }
        }

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(" ", args);
            }
        }

        public static void LogException(Exception e)
        {
            Utils.LogException(e, null);
        }

        /// <summary>
        /// Writes the exception with its stack to the diagnostic file and queues it for the error file.
        /// </summary>
        public static void LogException(Exception e, string comment)
        {
            if (e == null)
            {
                Utils.WriteLogLine("ERROR", comment);
                return;
            }
            Utils.WriteLogLine("ERROR", (string.IsNullOrEmpty(comment) ? "" : comment + ": ") + e);
            Utils.OnExceptionLogged(false, e, comment);
        }

        /// <summary>
        /// Hands a logged exception on to the error file (Utils.LogTargets.cs).
        /// </summary>
        static partial void OnExceptionLogged(bool critical, Exception e, string comment);

        /// <summary>
        /// Hands a line the user is to see on to the event log (Utils.LogTargets.cs).
        /// </summary>
        static partial void OnEventLogged(string source, string message, QuoteField2 type, QuoteField src);

        /// <summary>
        /// Shows an error text to the user (Utils.LogTargets.cs).
        /// </summary>
        static partial void OnErrorShown(string text);

        public static void LogException(string format, params object[] args)
        {
            Utils.WriteLogLine("ERROR", Utils.Format(format, args));
        }

        public static void Log(string text)
        {
            Utils.WriteLogLine("INFO", text);
        }

        public static void Log(string format, params object[] args)
        {
            Utils.WriteLogLine("INFO", Utils.Format(format, args));
        }

        /// <summary>
        /// A line from a source of the given kind. With show set, it also goes to the user's event
        /// log (EventLogger) and is written out at once.
        /// </summary>
        public static void Log(string source, string message, QuoteField2 type = default(QuoteField2), QuoteField src = default(QuoteField), bool show = false)
        {
            Utils.WriteLogLine(type.ToString(), source + ": " + message);
            if (show)
            {
                Utils.OnEventLogged(source, message, type, src);
            }
        }

        /// <summary>
        /// An error the program cannot recover from inside the current action: logged and written to
        /// the error file at once.
        /// </summary>
        public static void LogInternalCriticalError(string format, params object[] args)
        {
            string text = Utils.Format(format, args);
            Utils.WriteLogLine("CRITICAL", text);
            Utils.OnExceptionLogged(true, new Exception(text), null);
        }

        public static void WriteTrace(string text)
        {
            Utils.WriteLogLine("TRACE", text);
        }

        public static void WriteTrace(Exception e)
        {
            Utils.LogException(e, null);
        }

        #endregion

        #region the same log under the callers' other names

        public static void Trace_Log(string source, object message, QuoteField2 type) { Utils.Log(source, Convert.ToString(message), type); }

        public static void LogError(string text) { Utils.WriteLogLine("ERROR", text); }
        public static void LogError(string format, params object[] args) { Utils.WriteLogLine("ERROR", Utils.Format(format, args)); }
        public static void LogError(string source, string message) { Utils.WriteLogLine("ERROR", source + ": " + message); }
        public static void LogError(string source, string message, cr.LogLevel level) { Utils.LogDebug(source + ": " + message, level); }

        public static void HandleUnhandledExceptions(Exception e) { Utils.LogException(e, "unhandled"); }

        /// <summary>
        /// Debug lines: written only while debug logging is on.
        /// </summary>
        public static void DebugPrint(string text)
        {
            if (Utils.IsDebug)
            {
                Utils.WriteLogLine("DEBUG", text);
            }
        }

        public static void DebugPrint(string caption, string text, cr.MessageKind level)
        {
            Utils.DebugPrint(caption + ": " + text);
        }

        public static void DebugPrint(Exception e)
        {
            Utils.LogException(e, null);
        }

        public static void LogDebug(Exception e)
        {
            Utils.LogException(e, null);
        }

        /// <summary>
        /// A line of the given level: errors are always written, the others while debug logging is on.
        /// </summary>
        public static void LogDebug(string text, cr.LogLevel level)
        {
            if (level == cr.LogLevel.Error)
            {
                Utils.WriteLogLine("ERROR", text);
            }
            else
            {
                Utils.DebugPrint(text);
            }
        }

        /// <summary>
        /// Whether debug lines and the wire trace are written.
        /// </summary>
        public static bool IsDebug { get; set; }

        #endregion

        #region exceptions the user is told of

        /// <summary>
        /// Logs the exception; the user sees an error message only when the error is worth telling
        /// (the comment), the stack stays in the log.
        /// </summary>
        public static void ShowException(Exception e)
        {
            Utils.LogException(e, null);
        }

        /// <summary>
        /// An error text (a key or a server's answer) shown to the user in a message box, and logged.
        /// </summary>
        public static void ShowError(string text)
        {
            Utils.LogError(text);
            Utils.OnErrorShown(text);
        }

        public static void ShowMessageBox(string text, string caption) { Utils.ShowError(text); }

        public static void ShowError(string source, string message, QuoteField2 type = default(QuoteField2))
        {
            Utils.Log(source, message, type);
            Utils.ShowError(message);
        }

        #endregion

        #region clock

        /// <summary>
        /// Now on the clock the program keeps its times by (the local wall clock).
        /// </summary>
        public static DateTime ServerTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// The same moment in UTC.
        /// </summary>
        public static DateTime ServerUtcTime
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        #endregion
    }
}
