namespace Indicators
{
    /// <summary>
    /// Stage0 is the default, 0.
    /// </summary>
    public enum RuntimeStage : int
    {
        Stage0 = 0,
        Stage1 = 1,
        Stage2 = 2,
        Stage3 = 3,
        Stage4 = 4
    }
}
