/*
 * Callback signature receiving one AdvancedTabItem from the AdvancedStyle namespace.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
    public delegate void TabItemHandler( AdvancedTabItem tabItem );
}
