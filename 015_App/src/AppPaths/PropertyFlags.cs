namespace AppPaths
{
    /// <summary>
    /// How the settings form lays out a field's label (the field's Flags): hidden, or hidden with
    /// the editor stretched over the label's place.
    /// </summary>
    [System.Flags]
    public enum PropertyFlags
    {
        None = 0,
        HideLabel = 1,
        StretchToLabel = 2
    }
}
