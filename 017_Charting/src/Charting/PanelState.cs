/*
 * Defines the public enum PanelState, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum PanelState
    {
        Value0 = 0,
        Value1 = 1,
    }
}
