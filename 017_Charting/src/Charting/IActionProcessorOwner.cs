/*
 * Declares IActionProcessorOwner, which exposes a read-only IAdvancedChartActions action
 * processor.
 */
namespace Charting
{
    public interface IActionProcessorOwner
    {
        IAdvancedChartActions ActionProcessor { get; }
    }
}
