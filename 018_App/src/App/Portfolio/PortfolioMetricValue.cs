/*
 * Pairs a PortfolioMetrics value with text already formatted for it. Only the constructor sets
 * either value, because the setters are private and nothing else here assigns them, so an instance
 * never changes after it is created.
 */
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using com.TalnoNor.Trading.message;
using TradeHistory;
using Connections;
using App.Alerts;

namespace App.Portfolio
{
    public class PortfolioMetricValue
    {
        /// <summary>
        /// Either argument may be null; it is stored as given, with no check.
        /// </summary>
        public PortfolioMetricValue(PortfolioMetrics portfolioMetrics, string formattedValue)
        {
            Metrics = portfolioMetrics;
            FormattedValue = formattedValue;
        }

        public PortfolioMetrics Metrics
        {
            get 
            { 
                return metrics; 
            }
            private set 
            { 
                metrics = value; 
            }
        }

        public string FormattedValue
        {
            get 
            { 
                return formattedValue; 
            }
            private set 
            { 
                formattedValue = value; 
            }
        }

        private PortfolioMetrics metrics;
        private string formattedValue;
    }
}
