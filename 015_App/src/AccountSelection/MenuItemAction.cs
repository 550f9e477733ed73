using System.Windows.Forms;
using App.Panels;

namespace AccountSelection
{
    /// <summary>The action of a panel's menu item: its hotkey clicks the item.</summary>
    public class MenuItemAction : ActionInfo
    {
        private readonly ToolStripItem item;

        public MenuItemAction(ToolStripItem item)
        {
            this.item = item;
        }

        public override bool IsEnabled
        {
            get { return item != null && item.Enabled; }
            set { }
        }

        public override void Action(ApplicationPanelBase panel)
        {
            if (item != null && item.Enabled)
                item.PerformClick();
        }

        /// <summary>The item's name, as a number (the same item gives the same id).</summary>
        public override int GetID()
        {
            return GetName().GetHashCode();
        }

        public override string GetName()
        {
            return item == null ? string.Empty : !string.IsNullOrEmpty(item.Name) ? item.Name : item.Text;
        }
    }
}
