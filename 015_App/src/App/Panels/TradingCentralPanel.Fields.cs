namespace App.Panels
{
    public partial class TradingCentralPanel
    {
        /// <summary>Set by the hosting panel once the first theme and localization pass is done.</summary>
        public bool IsInitialized { get; set; }
    }
}
