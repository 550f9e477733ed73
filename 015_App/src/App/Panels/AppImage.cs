namespace App.Panels
{
    /// <summary>The Trading Central panel's image kinds.</summary>
    public enum AppImage
    {
        TradingCentralPlaceholder,
    }
}
