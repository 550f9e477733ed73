using System;
using System.Collections.Generic;

namespace ChartServices
{
    /// <summary>
    /// Глобальный журнал чартов.
    /// </summary>
    public class ChartLogger
    {
        /// <summary>
        /// Делегаты записи в журнал, режима журнала и информации о загрузке.
        /// </summary>
        private static Action<string> chartLog;
        private static Func<bool> chartLogsMode;
        private static Func<List<string>> _loadingInfo;

        /// <summary>
        /// Записать текст в журнал чартов.
        /// </summary>
        public static void WriteChartLog(string text)
        {
            // Writes are silently dropped until Initialize has been called.
            chartLog?.Invoke(text);
        }

        /// <summary>
        /// Установить делегаты журнала чартов.
        /// </summary>
        public static void Initialize(Action<string> ChartLog, Func<bool> ChartLogsMode, Func<List<string>> LoadingInfo)
        {
            // Calling this again replaces all three delegates, and null arguments switch the
            // features off.
            chartLog = ChartLog;
            chartLogsMode = ChartLogsMode;
            _loadingInfo = LoadingInfo;
        }

        /// <summary>
        /// Включен ли журнал чартов.
        /// </summary>
        public static bool ChartLogsEnabled => chartLogsMode?.Invoke() ?? false;

        /// <summary>
        /// Информация о загрузке.
        /// </summary>
        public static List<string> LoadingInfoLines => _loadingInfo?.Invoke();
    }
}
