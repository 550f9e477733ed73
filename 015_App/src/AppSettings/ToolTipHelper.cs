namespace AppSettings
{
    /// <summary>Reaches the program's tooltips (Forms2.ToolTipService).</summary>
    public static class ToolTipHelper
    {
        public static Forms2.ToolTipService ToolTipService()
        {
            return Forms2.ToolTipService.Instance();
        }
    }
}
