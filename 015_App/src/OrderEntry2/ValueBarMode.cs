namespace OrderEntry2
{
    /// <summary>How a ValueBar grows: from its left edge (Left) or from its centre to either side (Centered).</summary>
    public enum ValueBarMode
    {
        Left = 0,
        Centered = 1
    }
}
