namespace QuickTableControls
{
    /// <summary>Where a table draws its strongest line: under the header (Title) or nowhere.</summary>
    public enum GridLineStyle
    {
        None,
        Title
    }
}
