namespace ChartStyles
{
    /// <summary>
    /// A view drawn for a drawing tool (such as the volume profile of a custom profile drawing),
    /// which follows the theme with it.
    /// </summary>
    public interface ChildRenderer
    {
        void ThemeChanged();
    }
}
