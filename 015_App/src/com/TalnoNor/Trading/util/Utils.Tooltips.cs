namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Whether the program shows its tooltips and notices (the user's "show tooltips" setting, program.ini
    /// property.isShowToolTips, kept in GeneralSettings.ToolTipSettings), as the status bar asks before queueing one.
    /// </summary>
    public partial class Utils
    {
        public static bool ShowTooltips
        {
            get { return GeneralSettings.ToolTipSettings.showToolTips; }
        }
    }
}
