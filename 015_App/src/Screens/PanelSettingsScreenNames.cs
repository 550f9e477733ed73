namespace Screens
{
    /// <summary>Names the panel settings screen uses on the alerts and the table's column kinds.</summary>
    internal static class PanelSettingsScreenNames
    {
        extension(OrderTypes.Alert alert)
        {
            /// <summary>
            /// The table's second filter beside the alert filter: the quick text filter (TableAlerts.TextFilterAlert,
            /// the alert marked IsFlagged, which the alert list never saves).
            /// </summary>
            public bool IsSecondaryFilter => alert.IsFlagged;
        }

        extension(AccountSelection.ColumnAlignment2)
        {
        }
    }
}
