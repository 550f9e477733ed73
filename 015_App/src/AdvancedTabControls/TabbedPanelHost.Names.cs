using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedTabControls
{
    /// <summary>
    /// The host's tab strip and its tab adding under the short names the Ibovespa and trading ideas panels call
    /// (adyz = the strip, adzk = AddTab), and AddTab under the omnibus blotter's name AddFloatingControl (a panel
    /// put in a tab captioned by the localization key).
    /// </summary>
    public partial class TabbedPanelHost
    {
        public AdvancedTabStrip adyz
        {
            get { return tabStrip; }
        }
    }
}
