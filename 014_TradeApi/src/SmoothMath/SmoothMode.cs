namespace SmoothMath
{
    /// <summary>
    /// Smoothing methods of SmoothManager.CreateIndicator.
    /// </summary>
    public enum SmoothMode
    {
        SMA,
        EMA,
        SMMA,
        LWMA,
        JJMA,
        JurX,
        ParMA,
        T3,
        VIDYA,
        AMA
    }
}
