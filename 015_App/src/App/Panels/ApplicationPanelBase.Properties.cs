using System.Collections;

namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>
        /// Lists, with its current value, the toolbar item callBack reads back from saved settings
        /// and the chart panel places in its group; the item is replaced on each read of
        /// Properties, so the list holds it once.
        /// </summary>
        private void ListCommonProperties()
        {
            PropertyItem toolbar = PropertyItem.FindByKey(legacyItems, "panel.caption.showHideToolbar");
            if (toolbar != null)
                legacyItems.Remove(toolbar);
            legacyItems.Add(new PropertyItem("panel.caption.showHideToolbar", ShowToolBar, 4, "property.appearance"));
        }
    }
}
