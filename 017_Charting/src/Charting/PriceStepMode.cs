namespace Charting
{
    /// <summary>
    /// The price step of clusters and volume profiles: the instrument's minimum tick, or a custom
    /// step.
    /// </summary>
    public enum PriceStepMode
    {
        MinTick = 0,
        Custom = 1,

        StepType_Custom = Custom,
    }
}
