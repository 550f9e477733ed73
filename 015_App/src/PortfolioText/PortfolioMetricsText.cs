using com.TalnoNor.Trading.commons.cache.PortfolioManagement;
using Core.Enums;
using Resources;

namespace PortfolioText
{
    /// <summary>
    /// The texts of a portfolio metric. Each metric's Description attribute is its localization key: the
    /// key gives the metric's name, the key with ".descr" its description (the tooltip text, as the
    /// program's other ".descr" keys).
    /// </summary>
    public static class PortfolioMetricsText
    {
        public static string GetName(PortfolioMetrics metric)
        {
            return Charting.Localization2.Translate(EnumDescriptionExtensions.GetDescription(metric));
        }

        public static string GetDescription(PortfolioMetrics metric)
        {
            return Charting.Localization2.Translate(EnumDescriptionExtensions.GetDescription(metric) + ".descr");
        }
    }
}
