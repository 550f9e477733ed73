namespace App.Panels
{
    /// <summary>
    /// The panel is its own settings group for the property editor (its Properties and callBack),
    /// which the column manager button opens.
    /// </summary>
    public partial class TradingCentralPanel : AppPaths.ISettingsGroup
    {
        /// <summary>Set by the hosting panel once the first theme and localization pass is done.</summary>
        public bool IsInitialized { get; set; }
    }
}
