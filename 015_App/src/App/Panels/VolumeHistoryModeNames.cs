namespace App.Panels
{
    /// <summary>
    /// The all-prices rows' name for a volume history that is not in units: the instrument's
    /// volumes are counts (built from quotes, one per tick), so they are not divided by the lot size.
    /// </summary>
    public static class VolumeHistoryModeNames
    {
        extension(Charting3.VolumeHistoryMode)
        {
            public static Charting3.VolumeHistoryMode Contracts => Charting3.VolumeHistoryMode.TickCount;
        }
    }
}
