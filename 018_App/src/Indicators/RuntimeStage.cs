namespace Indicators
{
    /// <summary>
    /// Stage0 is the default, 0. The figure of a bar stamp: the chart draws Line, Circle, Diamond,
    /// UpArrow and DownArrow (PrimitiveFigureMarker.GetSymbol).
    /// </summary>
    public enum RuntimeStage : int
    {
        Stage0 = 0,
        Stage1 = 1,
        Stage2 = 2,
        Stage3 = 3,
        Stage4 = 4,
        Line = Stage0,
        Circle = Stage1,
        Diamond = Stage2,
        UpArrow = Stage3,
        DownArrow = Stage4
    }
}
