namespace GeneralSettings
{
    /// <summary>
    /// Whether the controls show their tooltips (program.ini property.isShowToolTips).
    /// </summary>
    public static class ToolTipSettings
    {
        public static bool showToolTips = true;
    }
}
