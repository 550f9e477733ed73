using System.Collections;

namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>
        /// Starts the list of each read of Properties afresh (the panels that override Properties add their own
        /// items to it, so a kept list would hold them once more on each read, and callBack would take the first,
        /// oldest value back) with, at their current values, the items callBack reads back from saved settings:
        /// the toolbar item, which the chart panel places in its group, and the panel's place in its workspace's
        /// dock layout ("guid", PersistId), by which the layout finds the panel again on load, and its symbol link
        /// colour ("SymbolLinkColor"), so that linked panels stay linked, and whether it floats ("topMostApplicationLevel")
        /// and is detached ("isDetached"), so that a panel in a window of its own comes back in one, and that window's
        /// place and size ("detachX", "detachY", "detachW", "detachH"), at which the detach puts it again; then its table's
        /// items (AddQuickTableProperties), the state of its groups among them.
        /// </summary>
        private void ListCommonProperties()
        {
            if (IsDetached)
            {
                SetDetachedLocation(Left, Top);
                SetDetachedSize(Size);
            }
            legacyItems = new ArrayList
            {
                new PropertyItem("panel.caption.showHideToolbar", ShowToolBar, 4, "property.appearance"),
                new PropertyItem("guid", PersistId, 0, "property.hidden"),
                new PropertyItem("SymbolLinkColor", (int)linkColor, 0, "property.hidden"),
                new PropertyItem("topMostApplicationLevel", IsFloating, 4, "property.hidden"),
                new PropertyItem("isDetached", IsDetached, 4, "property.hidden"),
                new PropertyItem("detachX", firstIndex, 0, "property.hidden"),
                new PropertyItem("detachY", secondIndex, 0, "property.hidden"),
                new PropertyItem("detachW", detachW, 0, "property.hidden"),
                new PropertyItem("detachH", detachH, 0, "property.hidden")
            };
            AddQuickTableProperties();
        }
    }
}
