namespace TableAlerts
{
    /// <summary>Which rows matched on the last check, and the marks of the table's built-in alerts (colour by side).</summary>
    public partial class TableAlert
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> cxr;

        /// <summary>The table made this alert itself (it is not the user's).</summary>
        public bool IsBuiltIn { get; set; }

        /// <summary>The alert is not shown in the alert editor.</summary>
        public bool IsInternal { get; set; }

        /// <summary>Localization key of the alert's name, for built-in alerts.</summary>
        public string NameKey { get; set; }
    }
}
