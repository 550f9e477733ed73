namespace Charting
{
    /// <summary>
    /// The price lines of the high/low overlay.
    /// </summary>
    public enum LabelType
    {
        Low = 0,
        High = 1,
        PrevClose = 2,
        Settlement = 3,
        PrevSettlement = 4,
    }
}
