namespace ChartTools2
{
    /// <summary>
    /// What the label of a horizontal line shows: nothing or the price (the format combo's 0 and 1).
    /// </summary>
    public enum HorizontalLineDataFormat
    {
        None = 0,
        Price = 1
    }
}
