namespace TradeApi.Indicators
{
    /// <summary>
    /// Kind of a bar stamp; BarStamps.Set dispatches on it.
    /// </summary>
    public enum BarStampType
    {
        BarColor,
        PrimitiveFigure,
        GraphicPath,
        Image,
        Text,
        HorizontalLine
    }
}
