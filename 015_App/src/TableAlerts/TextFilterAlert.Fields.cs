namespace TableAlerts
{
    /// <summary>The table whose rows the search looks through.</summary>
    public partial class TextFilterAlert
    {
        private readonly QuickTableControls.QuickTable cxp;
    }
}
