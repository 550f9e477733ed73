namespace ChartStyles
{
    /// <summary>
    /// Whether a volume profile covers a period or the loaded price range; the numbers are the combo positions.
    /// </summary>
    public enum VolumeProfileCalculatingStyle
    {
        FromPeriod = 0,
        CashDataRange = 1,
    }
}
