namespace Charting
{
    /// <summary>
    /// How the seasonality line folds the same calendar day of the past years into one value:
    /// their mean over the calculation period, or their median.
    /// </summary>
    public enum CalcType
    {
        Average,
        Median
    }
}
