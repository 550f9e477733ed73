namespace ChartStyles
{
    /// <summary>
    /// Axis label formats (see NumberFormats).
    /// </summary>
    public static class FormatUtils
    {
    }
}
