using TradeHistory;

namespace DateCacheExtensions
{
    /// <summary>
    /// Расширения для пересчета времени с учетом кэша данных.
    /// </summary>
    public static class DateTimeCacheExtensions
    {
        /// <summary>
        /// Пересчитать время.
        /// </summary>
        /// <param name="dateTimeUtc"></param>
        /// <param name="dataCache"></param>
        /// <returns></returns>
        public static System.DateTime ToCachedTime(this System.DateTime dateTimeUtc, DataCache2 dataCache)
        {
            // The result depends on the global application session, which must exist before this
            // is called.
            return TradeApplication.Instance.Session.ToLocalTime(dateTimeUtc, dataCache);
        }

        /// <summary>
        /// Пересчитать время.
        /// </summary>
        /// <param name="dateTimeUtc"></param>
        /// <returns></returns>
        public static System.DateTime ToCachedTime(this System.DateTime dateTimeUtc)
        {
            // This overload uses the cache owned by the global trade manager.
            return ToCachedTime(dateTimeUtc, TradeApplication.Instance.TradeManager.DCache);
        }
    }
}
