using System.Collections;

namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>
        /// Lists, with their current values, the items callBack reads back from saved settings: the
        /// toolbar item, which the chart panel places in its group, and the panel's place in its
        /// workspace's dock layout ("guid", PersistId), by which the layout finds the panel again on
        /// load. Each item is replaced on each read of Properties, so the list holds it once.
        /// </summary>
        private void ListCommonProperties()
        {
            PropertyItem toolbar = PropertyItem.FindByKey(legacyItems, "panel.caption.showHideToolbar");
            if (toolbar != null)
                legacyItems.Remove(toolbar);
            legacyItems.Add(new PropertyItem("panel.caption.showHideToolbar", ShowToolBar, 4, "property.appearance"));
            legacyItems.Remove(PropertyItem.FindByKey(legacyItems, "guid"));
            legacyItems.Add(new PropertyItem("guid", PersistId, 0, "property.hidden"));
        }
    }
}
