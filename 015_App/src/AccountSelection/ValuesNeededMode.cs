namespace AccountSelection
{
    /// <summary>How the filter menu of a column offers its values: a checklist of values, or comparisons with a number or a date.</summary>
    public enum ValuesNeededMode
    {
        ByValue,
        ByComparison,
        ByDate,
        Numeric,
        NumericRange,
        DateRange,
        Checklist = ByValue
    }
}
