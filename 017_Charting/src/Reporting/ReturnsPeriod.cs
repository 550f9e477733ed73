/*
 * Defines ReturnsPeriod, with Monthly as 0 and Daily as 1, each carrying a DescriptionAttribute
 * string.
 */
using System.ComponentModel;

namespace Reporting
{
    public enum ReturnsPeriod
    {
        [Description("panel.PortfolioManagement.ReturnsPanel.Selector.Monthly")]
        Monthly = 0,
        [Description("panel.PortfolioManagement.ReturnsPanel.Selector.Daily")]
        Daily = 1,
    }
}
