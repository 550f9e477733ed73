using App.Alerts;
using com.TalnoNor.Trading.message;
using OrderTypes;
using System.Collections.Concurrent;
using System.Linq;

namespace App.Portfolio {
    public class PortfolioStatisticsCache {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, PortfolioStatisticsItem>> instrumentAllocations = new ConcurrentDictionary<string, ConcurrentDictionary<string, PortfolioStatisticsItem>>();
        private readonly ConcurrentDictionary<string, PortfolioStatisticsItem> accountAllocations = new ConcurrentDictionary<string, PortfolioStatisticsItem>();
        private readonly ConcurrentDictionary<string, double> totalReturns = new ConcurrentDictionary<string, double>();
        public event System.Action StatisticsChanged;
        public void ApplyStatistics(PortfolioStatisticsMessage message) {
            if (message.StatisticsType == PortfolioStatisticsType.PortfolioAllocation) {
                if (message.StatisticItems.Count == 1) {
                    PortfolioStatisticsItem item = message.StatisticItems.First();
                    if (string.IsNullOrEmpty(item.Label) && !item.Count.HasValue) {
                        accountAllocations[message.StatisticsKey] = item;
                        this.StatisticsChanged?.Invoke();
                        return;
                    }
                }

                foreach (PortfolioStatisticsItem item in message.StatisticItems) {
                    if (!instrumentAllocations.TryGetValue(message.StatisticsKey, out var value)) {
                        value = instrumentAllocations[message.StatisticsKey] = new ConcurrentDictionary<string, PortfolioStatisticsItem>();
                    }

                    value[BuildKey(item.Label, item.Count)] = item;
                }

                this.StatisticsChanged?.Invoke();
            } else if (message.StatisticsType == PortfolioStatisticsType.TotalReturn) {
                totalReturns[message.StatisticsKey] = message.Threshold.Value;

                this.StatisticsChanged?.Invoke();
            }
        }

        private string BuildKey(string trId, int? routeId) {
            var routeIdStr = routeId.HasValue ? routeId.ToString() : string.Empty;

            return $"{trId}:{routeIdStr}";
        }

        public PortfolioStatisticsItem GetAllocation(com.TalnoNor.Trading.cache.Account account) {
            if (account == null) {
                return null;
            }

            if (!accountAllocations.TryGetValue(account.AccountId, out var value)) {
                return null;
            }

            return value;
        }

        public PortfolioStatisticsItem GetInstrumentAllocation(IInstrument instrument, com.TalnoNor.Trading.cache.Account account) {
            if (account == null || instrument == null) {
                return null;
            }

            if (instrumentAllocations.TryGetValue(account.AccountId, out ConcurrentDictionary<string, PortfolioStatisticsItem> value) && value.TryGetValue(BuildKey(instrument.TradableId, instrument.RouteId), out var value2)) {
                return value2;
            }

            return null;
        }

        public double? GetTotalReturn(string accountId) {
            if (totalReturns.TryGetValue(accountId, out var value)) {
                return value;
            }

            return null;
        }

        public double GetTotalReturn(com.TalnoNor.Trading.cache.Account account) {
            if (account == null) {
                return double.NaN;
            }

            double? num = GetTotalReturn(account.AccountId);
            if (!num.HasValue) {
                return double.NaN;
            }

            return num.Value;
        }

    }
}
