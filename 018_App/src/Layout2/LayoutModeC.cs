namespace Layout2
{
    /// <summary>
    /// The level a heatmap group shows: the sectors (the default, 0), one sector's industries, or one
    /// industry's instruments.
    /// </summary>
    internal enum LayoutModeC : int
    {
        Sector = 0,
        Industries = 1,
        Instrument = 2
    }
}
