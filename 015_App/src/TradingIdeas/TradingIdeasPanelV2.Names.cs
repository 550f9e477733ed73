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
    }
}
