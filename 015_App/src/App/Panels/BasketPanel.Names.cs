namespace App.Panels
{
    /// <summary>
    /// The basket panel fills the panel's popup menu (the base's popupMenu, which BuildPopupMenu then completes with
    /// the common commands) under the name PanelMenu.
    /// </summary>
    public partial class BasketPanel
    {
        protected ChartActionToolStrip PanelMenu => popupMenu;
    }
}
