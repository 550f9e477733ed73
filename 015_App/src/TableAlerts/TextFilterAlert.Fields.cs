namespace TableAlerts
{
    /// <summary>The table whose rows the search looks through.</summary>
    public partial class TextFilterAlert
    {
        private readonly QuickTableControls.QuickTable cxp;

        /// <summary>The filter is on (the alert's Enabled2).</summary>
        public bool IsActive
        {
            get { return Enabled2; }
            set { Enabled2 = value; }
        }
    }
}
