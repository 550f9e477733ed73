namespace Charting
{
    /// <summary>
    /// How the performance crosshair shows the point under the cursor: not at all, as the price
    /// marker's lines and labels, or as a tooltip over the point (Advanced, and Bars, the mode the trades
    /// population chart starts in; the middle button cycles them).
    /// </summary>
    public enum CrosshairMode
    {
        Hidden,
        Classic,
        Advanced,
        Bars
    }
}
