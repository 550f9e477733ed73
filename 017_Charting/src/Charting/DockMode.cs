namespace Charting
{
    /// <summary>
    /// The side of a window a panel or scale is docked to.
    /// </summary>
    public enum DockMode
    {
        None = 0,
        Bottom = 1,
        Top = 2,
        Right = 3,
        Left = 4,
    }
}
