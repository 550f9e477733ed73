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

        /// <summary>The filter is on (the alert's Enabled2).</summary>
        public bool IsActive
        {
            get { return Enabled2; }
            set { Enabled2 = value; }
        }

        /// <summary>The filter is on: the table's rows narrow to it.</summary>
        public bool IsSet
        {
            get { return Enabled2; }
        }

        /// <summary>
        /// The rule under the full-log panel's names: its condition groups, whether it is used (the
        /// filter is on, as IsActive) and its name.
        /// </summary>
        public System.Collections.Generic.List<OrderTypes.ConditionGroup> FilterLists { get { return ConditionGroups; } set { ConditionGroups = value; } }
        public bool UseFilter { get { return Enabled2; } set { Enabled2 = value; } }
        public string Description { get { return Name; } set { Name = value; } }
    }
}
