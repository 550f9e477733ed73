namespace Charting
{
    /// <summary>
    /// Why the colouring of an indicator changed.
    /// </summary>
    public enum ColoringChangeReason
    {
        Removed = 0,
        ParametersChanged = 1,
    }
}
