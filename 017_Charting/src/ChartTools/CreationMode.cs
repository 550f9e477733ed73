namespace ChartTools
{
    /// <summary>
    /// How a drawing is placed: point by point with clicks (the default), or with fixed
    /// proportions (ModeCreationFix).
    /// </summary>
    public enum CreationMode
    {
        ModeCreationDefault = 0,
        ModeCreationFix = 1,
    }
}
