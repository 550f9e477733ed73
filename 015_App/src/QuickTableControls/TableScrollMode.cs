namespace QuickTableControls
{
    /// <summary>Which scroll bars a table shows.</summary>
    public enum TableScrollMode
    {
        Both,
        Vertical,
        Horizontal,
        None
    }
}
