namespace QuickTableControls
{
    /// <summary>The layout a table was given by its panel (columns, widths); kept by the table.</summary>
    public class LayoutState
    {
    }
}
