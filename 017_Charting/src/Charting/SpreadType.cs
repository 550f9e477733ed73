namespace Charting
{
    /// <summary>
    /// How the bid-ask spread is shown with the last price: a filled area, the bid and ask lines,
    /// the lines with a label, the label alone, or not at all (None is stored as 4 and listed first).
    /// </summary>
    public enum SpreadType
    {
        Area = 0,
        Line = 1,
        LineWithLabel = 2,
        Label = 3,
        None = 4
    }
}
