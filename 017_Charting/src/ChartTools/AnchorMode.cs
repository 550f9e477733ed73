namespace ChartTools
{
    /// <summary>
    /// What a drawing's points are tied to: time and price (they move with the bars), only one of
    /// them, or nothing (fixed on the screen).
    /// </summary>
    public enum AnchorMode
    {
        TimeAndPrice = 0,
        Time = 1,
        Price = 2,
        Fixed = 3,
        Locked = 4,
        None = 5,
    }
}
