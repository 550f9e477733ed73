using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using App.Alerts;
using Charting3;
using Connections;
using InstrumentModels;
using TradeHistory;

namespace ChartHistory
{
    /// <summary>
    /// Resamples history bars to a larger period.
    /// </summary>
    internal static class HistoryCopier
    {
        /// <summary>
        /// Recalculates history data to a new period value.
        /// </summary>
        /// <returns>List of history items.</returns>
        public static List<BaseInterval> Resample(List<BaseInterval> baseHistory, int newPeriod, int itemType)
        {
            var newHistory = new List<BaseInterval>();
            if (baseHistory.Count > 0)
            {
                // The sign of the period is dropped, so -3 and 3 both merge three source bars per
                // output bar.
                int barsCount = Math.Abs(newPeriod);

                int i = 0; // index in normal history
                // Each call moves i forward by at least one bar, because the first bar is always
                // consumed, so the loop ends. An empty input gives an empty list.
                while (i < baseHistory.Count)
                {
                    var item = RecalculateBar(baseHistory, ref i, barsCount, itemType);
                    newHistory.Add(item);
                }
            }
            return newHistory;
        }

        /// <summary>
        /// Merges up to count bars starting at from and leaves from on the first bar not used. A
        /// closing bar ends the group, unless it is the group's first bar.
        /// </summary>
        private static BaseInterval RecalculateBar(List<BaseInterval> baseHistory, ref int from, int count, int itemType)
        {
            var first = baseHistory[from];
            var newBar = new BaseInterval(first);
            int merged = 0;
            for (int i = 0; i < count && from < baseHistory.Count; i++)
            {
                var bar = baseHistory[from++];
                // A bar cut off from the one before (Separated) starts a new group; it has already
                // been consumed by from++ but is not merged. With count 3 and bars A,
                // B(separated), C, the result holds only A, and the next bar starts at C.
                if (bar.Separated && merged > 0)
                {
                    break;
                }
                newBar.MergeFrom(bar, itemType);
                merged++;
                // For itemType 4 (trades) the bar keeps the coefficient copied from the first bar
                // instead of following the merged bar count.
                if (itemType != 4)
                {
                    newBar.IntervalCoef = merged;
                }
                newBar.SetBorders(newBar.LeftTicks, bar.LeftTicks);
            }
            // A bar with equal left and right borders would have zero width, so the right border
            // is pushed 100 ticks further out.
            if (newBar.LeftTicks == newBar.RightTicks)
            {
                newBar.RightTicks += 100;
            }
            return newBar;
        }
    }
}
namespace App.Feeds
{
    /// <summary>
    /// Chart service ipo data provider.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class DataCacheAdapter : ITradeRequests
    {
        /// <summary>
        /// Instrument cache for called.
        /// </summary>
        private readonly DataCache2 _baseDataCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCacheAdapter"/> class.
        /// </summary>
        /// <param name="baseDataCache">Chart base service data cache.</param>
        public DataCacheAdapter(DataCache2 baseDataCache)
        {
            _baseDataCache = baseDataCache;
        }

        /// <summary>
        /// Loads ipo data.
        /// </summary>
        public DateRangeRequest GetQuotesRange(DateTime from, DateTime to)
        {
            // The account pin is read from the login info on every call, so a login is needed
            // before any range is requested.
            var request = new DateRangeRequest
            {
                AccountId = _baseDataCache.LoginInfo.CurrentUser.Id,
                StartDate = from,
                EndDate = to,
            };
            _baseDataCache.SendToVendor(request);
            return request;
        }

        /// <summary zh-CN="根据复合工具标识获取某个金融工具符号标识">
        /// Get code of instrument by it's instrument id.
        /// </summary>
        /// <param name="tradableId">Complex instrument id.</param>
        public List<IInstrument> GetInstrumentsByTradableId(long tradableId) =>
            _baseDataCache.Instruments.GetInstrumentsByTradableId(tradableId.ToString());
    }

    /// <summary>
    /// IPO data class.
    /// </summary>
    public class IpoService
    {
        /// <summary>
        /// Data provider.
        /// </summary>
        private readonly ITradeRequests _ipoDataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="IpoService"/> class.
        /// </summary>
        /// <param name="ipoDataProvider">Ipo data provider.</param>
        public IpoService(ITradeRequests ipoDataProvider)
        {
            _ipoDataProvider = ipoDataProvider;
        }

        public List<InstrumentQuote> GetIpos(DateTime from, DateTime to)
        {
            var ipoData = _ipoDataProvider.GetQuotesRange(from, to);
            var parsedData = new List<InstrumentQuote>();
            // Offers are parsed only when the request is marked as last. Otherwise an empty list
            // is returned and SourceMessage is never cast.
            if (ipoData.IsLast)
            {
                var routeInfo = (IpoResponseMessage)ipoData.SourceMessage;
                foreach (var baseIpo in routeInfo.IpoOffers)
                {
                    parsedData.Add(CreateSessionAttribute(baseIpo));
                }
            }
            return parsedData;
        }

        public List<InstrumentQuote> GetIposWithInstruments(DateTime from, DateTime to)
        {
            var ipoData = _ipoDataProvider.GetQuotesRange(from, to);
            var parsedData = new List<InstrumentQuote>();
            if (ipoData.IsLast)
            {
                var routeInfo = (IpoResponseMessage)ipoData.SourceMessage;
                foreach (var baseIpo in routeInfo.IpoOffers)
                {
                    // Offers without a Quantity are skipped, because Quantity is the id used to
                    // look up the instrument attributes.
                    if (baseIpo.Quantity != null)
                    {
                        var attributes = _ipoDataProvider.GetInstrumentsByTradableId(baseIpo.Quantity.Value);
                        // One row is emitted per matching instrument, so a single offer can
                        // produce several rows, or none if no attributes come back.
                        foreach (var instrumentAttribute in attributes)
                        {
                            var iPOsDataSession = CreateSessionAttribute(baseIpo);
                            iPOsDataSession.LotSize = instrumentAttribute.RouteId;
                            // The tier is matched by QuoteRouteId. When no tier matches, the row
                            // keeps only the general offer fields and no prices.
                            var ranking = baseIpo.Tiers.FirstOrDefault(r => r.Level == instrumentAttribute.QuoteRouteId);
                            if (ranking != null)
                            {
                                iPOsDataSession.HighPrice = ranking.BidPrice;
                                iPOsDataSession.LowPrice = ranking.AskPrice;
                                iPOsDataSession.OpenPrice = ranking.BidSize;
                                iPOsDataSession.ClosePrice = ranking.AskSize;
                            }
                            parsedData.Add(iPOsDataSession);
                        }
                    }
                }
            }
            return parsedData;
        }

        private InstrumentQuote CreateSessionAttribute(IpoResponseMessage.IpoOffer iPOGeneralInfo)
        {
            return new InstrumentQuote
            {
                Id = iPOGeneralInfo.Quantity,
                Symbol = iPOGeneralInfo.Description,
                Exchange = iPOGeneralInfo.Name,
                Currency = iPOGeneralInfo.Currency,
                PreviousClose = iPOGeneralInfo.Price,
                LastPrice = iPOGeneralInfo.Amount,
                Description = iPOGeneralInfo.Status,
                UpdatedAt = iPOGeneralInfo.Date,
            };
        }
    }
}
