namespace TradeApi.Indicators
{
    /// <summary>
    /// Figures of a bar stamp, in the order of the chart's figures (Indicators.RuntimeStage):
    /// a bar, a circle, a diamond, an up and a down triangle.
    /// </summary>
    public enum PrimitiveFigure
    {
        Line = 0,
        Circle = 1,
        Diamond = 2,
        UpArrow = 3,
        DownArrow = 4,
        Triangle = UpArrow
    }
}
