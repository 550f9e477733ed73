/*
 * Declares an empty panel type registered under a control name.
 */
using AppSettings;

namespace NetTrader
{
    [ControlName("TimeFramePropertiesPanel")]
    public class TimeFramePropertiesPanel : AdvancedPanel
    {
    }

}
