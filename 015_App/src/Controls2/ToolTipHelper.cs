namespace Controls2
{
    /// <summary>
    /// The program's tooltips (Forms2.ToolTipService) under the name the order entry's controls use.
    /// </summary>
    public static class ToolTipHelper
    {
    }
}
