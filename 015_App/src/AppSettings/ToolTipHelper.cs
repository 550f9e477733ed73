namespace AppSettings
{
    /// <summary>Reaches the program's tooltips (Forms2.ToolTipService).</summary>
    public static class ToolTipHelper
    {
    }
}
