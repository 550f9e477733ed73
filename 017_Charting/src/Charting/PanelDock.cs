/*
 * Defines the public enum PanelDock, with two members valued 0 and 1.
 */
namespace Charting
{
    public enum PanelDock
    {
        Value0 = 0,
        Value1 = 1
    }
}
