namespace App.Panels
{
    /// <summary>The price step the all-prices table groups its rows by: the instrument's tick, or the step set in its settings.</summary>
    public enum MatrixAPTableShowTickSize
    {
        TickSize,
        LotSize,
    }
}
