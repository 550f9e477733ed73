namespace QuickTableControls
{
    /// <summary>The mark a column header shows for its menu.</summary>
    public enum HeaderAction
    {
        None,
        Dot
    }
}
