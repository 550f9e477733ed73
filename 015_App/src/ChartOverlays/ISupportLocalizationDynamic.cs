namespace ChartOverlays
{
    /// <summary>A dialog that localizes its texts again when asked (the overlay screen's Localize).</summary>
    public interface ISupportLocalizationDynamic
    {
        void Localize();
    }
}
