namespace TradingIdeas
{
    /// <summary>
    /// The panel-base state under the names the ideas panel's setup (createSingletonInstance) uses; the
    /// notifications panel's CreatePanel takes the same steps under the base's own names.
    /// </summary>
    partial class TradingIdeasPanelV2
    {
        /// <summary>Set while the panel is created, populated and given its default settings (IsInitializing).</summary>
        private bool loadedOnStart
        {
            get { return IsInitializing; }
            set { IsInitializing = value; }
        }

        /// <summary>The panel was restored from saved settings (HasSavedSettings); else its defaults are saved.</summary>
        private bool isConfigured
        {
            get { return HasSavedSettings; }
        }

        /// <summary>The panel's size when it is not docked (the base's detached size, SetDetachedSize).</summary>
        internal System.Drawing.Size PanelSize
        {
            set { SetDetachedSize(value); }
        }

        /// <summary>
        /// Reads the panel's items once the dock manager's layout is let go (the pass the workspace
        /// manager skips while the layout is suspended): the base's UpdateItems.
        /// </summary>
        internal void UpdateData()
        {
            UpdateItems();
        }
    }
}
