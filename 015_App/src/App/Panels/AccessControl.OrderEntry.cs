using System.Windows.Forms;

namespace App.Panels
{
    public partial class AccessControl
    {
        /// <summary>
        /// Opens a new order entry in the active workspace (as ShowOrder does) and gives it back, so the caller can
        /// link its instrument or account to it; null when it may not be opened. The four flags, the screen and the
        /// owner are the caller's placement choices (the option chain passes true/true/true for a price click and
        /// false/true/false for its "new order"; what each flag means is not told); the workspace places the panel
        /// itself, so they are not used.
        /// </summary>
        public ApplicationPanelBase OpenOrderEntry(bool flag1, bool flag2, bool flag3, Screen screen, object owner, bool flag4)
        {
            return OpenPanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
        }

        /// <summary>The same under the orders panel's name ("new order": it links the panel to the selected order).</summary>
        public ApplicationPanelBase AddSectionAsTab(bool flag1, bool flag2, bool flag3, Screen screen, object owner, bool flag4)
        {
            return OpenOrderEntry(flag1, flag2, flag3, screen, owner, flag4);
        }

        /// <summary>The same under the watchlist's name (the instrument description is its owner argument).</summary>
        public ApplicationPanelBase OpenOrderEntryPanel(bool flag1, bool flag2, bool flag3, Screen screen, object owner, bool flag4)
        {
            return OpenOrderEntry(flag1, flag2, flag3, screen, owner, flag4);
        }

        /// <summary>The access control under the watchlist's name (= Instance).</summary>
        public static AccessControl LinkManager
        {
            get { return Instance; }
        }

        /// <summary>The same under the positions panel's name.</summary>
        public ApplicationPanelBase OpenAdvancedOrderEntry(bool flag1, bool flag2, bool flag3, Screen screen, object owner, bool flag4)
        {
            return OpenOrderEntry(flag1, flag2, flag3, screen, owner, flag4);
        }
    }
}
