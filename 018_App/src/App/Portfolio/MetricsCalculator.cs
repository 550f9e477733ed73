/*
 * Turns a list of requested portfolio metrics into pairs of metric and display text for one
 * account. Portfolio balance and holding-period return are computed locally from the account and
 * the data cache. Invested amount, max drawdown and best and worst month are fetched by sending a
 * statistics request to the vendor and then reading the reply from that same request object. Every
 * value passes through one formatter that prints N/A for NaN, a currency amount for money metrics
 * and a two-decimal percentage for the rest. Static helpers list metric values and look up their
 * localized names and descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TradeHistory;
using Connections;
using OrderTypes;
using Charting;
using Core.Enums;
using com.TalnoNor.Trading.message;

namespace App.Portfolio
{
    public class MetricsCalculator
    {
        private readonly DataCache2 dataCache;

        public MetricsCalculator(DataCache2 dc)
        {
            this.dataCache = dc;
        }

        /// <summary>
        /// Metrics are handled one after another, each awaited before the next starts, so the
        /// output keeps the input order. Metrics outside the six cases are skipped with no entry,
        /// and duplicates in the input give duplicate entries.
        /// </summary>
        public async System.Threading.Tasks.Task<List<PortfolioMetricValue>> CalculateMetricsAsync(List<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics> metrics,
            com.TalnoNor.Trading.cache.Account account)
        {
            List<PortfolioMetricValue> properties = new List<PortfolioMetricValue>();

            foreach (var metric in metrics)
            {
                switch (metric)
                {
                    case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.InvestedAmount:
                    case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.PortfolioBalance:
                    case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.HoldingPeriodRateOfReturn:
                    case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.BestMonth:
                    case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.WorstMonth:
                    case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.MaxDrawdown:
                        properties.Add(new PortfolioMetricValue(metric, await GetMetricValueAsFormattedStringAsync(metric, account)));
                        break;
                }
            }

            return properties;
        }

        private async System.Threading.Tasks.Task<double> GetMetricValueAsync(
            com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics metric,
            com.TalnoNor.Trading.cache.Account account)
        {
            // A missing account yields NaN for every metric, and the formatter turns that into the
            // N/A text.
            if (account == null)
            {
                return double.NaN;
            }

            if (metric == com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.PortfolioBalance)
            {
                return com.TalnoNor.Trading.util.Utils.GetAccountValue(HotKeyAction.AccountValue, account, account.assetBalanceDefault, null);
            }
            else if (metric == com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.HoldingPeriodRateOfReturn)
            {
                return dataCache.DepthCache.Metrics.GetTotalReturn(account);
            }
            else
            {
                // go on the server
                PortfolioStatisticsRequest reqPFStats = new PortfolioStatisticsRequest(account.AccountId, this.GetStatisticsType(metric));
                // The blocking send runs on a thread-pool thread. After it finishes, the reply is
                // read from the request's IsLast and Payload properties rather than from a return
                // value.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    dataCache.SendToVendor(reqPFStats);
                });

                // If the request was not marked as last, its payload is ignored and the method
                // falls through to NaN.
                if (reqPFStats.IsLast)
                {
                    // The payload type is probed in a fixed order: amount list, then percent list,
                    // then monthly summary. Only the first element of a non-empty list is used,
                    // and an empty list moves on to the next probe.
                    List<AmountResult> pfStatistics = reqPFStats.Payload as List<AmountResult>;
                    if (pfStatistics != null && pfStatistics.Count > 0)
                    {
                        return pfStatistics[0].Amount;
                    }

                    List<PercentResult> pfStatisticsDD = reqPFStats.Payload as List<PercentResult>;
                    if (pfStatisticsDD != null && pfStatisticsDD.Count > 0)
                    {
                        return pfStatisticsDD[0].Percent;
                    }

                    ResultSummary monthlyData = reqPFStats.Payload as ResultSummary;
                    // A monthly summary gives a value only for WorstMonth or BestMonth. For any
                    // other metric it ends in NaN.
                    if (monthlyData != null)
                    {
                        // monthly only
                        if (metric == com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.WorstMonth)
                        {
                            return monthlyData.WorstResult.Percent;
                        }
                        else if (metric == com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.BestMonth)
                        {
                            return monthlyData.BestResult.Percent;
                        }
                    }
                }
            }

            return double.NaN;
        }

        private async System.Threading.Tasks.Task<string> GetMetricValueAsFormattedStringAsync(
            com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics metric,
            com.TalnoNor.Trading.cache.Account account)
        {
            double value = await GetMetricValueAsync(metric, account);
            if (double.IsNaN(value))
            {
                return Localization2.Translate("general.N_A");
            }

            switch (metric)
            {
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.InvestedAmount:
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.PortfolioBalance:
                    // Money metrics are formatted with the account's default asset balance, the
                    // same one used to compute the portfolio balance.
                    return account.assetBalanceDefault.formatTruncatePrice(value);
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.BestMonth:
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.WorstMonth:
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.HoldingPeriodRateOfReturn:
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.MaxDrawdown:
                    // For example, 3.456 becomes "3.46%". The N2 format adds group separators, and
                    // its decimal mark follows the current culture.
                    return $"{value:N2}%";
                default:
                    // No metric passed in by CalculateMetricsAsync reaches this branch, because
                    // all six are listed above.
                    return $"{value}";
            }
        }

        /// <summary>
        /// Maps only the metrics that go to the server. PortfolioBalance and
        /// HoldingPeriodRateOfReturn return earlier in GetMetricValueAsync, so they never get here.
        /// Any other value throws NotSupportedException, which would surface through
        /// CalculateMetricsAsync.
        /// </summary>
        private com.TalnoNor.Trading.message.PortfolioStatisticsType GetStatisticsType(
            com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics metric)
        {
            switch (metric)
            {
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.MaxDrawdown:
                    return PortfolioStatisticsType.MaxDrawdown;

                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.BestMonth:
                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.WorstMonth:
                    return PortfolioStatisticsType.MonthlyStatistics;

                case com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics.InvestedAmount:
                    return PortfolioStatisticsType.InvestedAmount;

                default:
                    throw new NotSupportedException("PortfolioMetrics " + metric.ToString() + " not supported!");
            }
        }

        /// <summary>
        /// Returns the enum values in the order Enum.GetValues gives them, leaving out the excluded
        /// ones. A null exclusion list returns every value.
        /// </summary>
        public static List<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics> GetMetricsExcept(
            List<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics> metricsToExclude)
        {
            List<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics> metrics = new List<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics>();
            foreach (com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics value in Enum.GetValues(typeof(com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics)))
            {
                if (metricsToExclude != null && metricsToExclude.Contains(value))
                {
                    continue;
                }

                metrics.Add(value);
            }

            return metrics;
        }

        public static String GetMetricName(com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics methric)
        {
            // The enum description serves as the localization key.
            return Localization2.Translate(EnumDescriptionExtensions.GetDescription<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics>(methric));
        }

        public static String GetMetricDescription(com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics methric)
        {
            string metric = EnumDescriptionExtensions.GetDescription<com.TalnoNor.Trading.commons.cache.PortfolioManagement.PortfolioMetrics>(methric);
            // For a description "X", the key "X.descr" is used when the current locale has it.
            // Otherwise the plain "X" translation is used, so the description falls back to the
            // name text.
            string descrKey = metric + ".descr";
            if (Localization2.HasKeyInCurrentLocale(descrKey))
            {
                return Localization2.Translate(descrKey);
            }
            else
            {
                return Localization2.Translate(metric);
            }
        }
    }
}
