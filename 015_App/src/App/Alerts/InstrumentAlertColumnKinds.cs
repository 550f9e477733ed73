using AccountSelection;

namespace App.Alerts
{
    /// <summary>
    /// The column kinds InstrumentAlertRow hands its ColumnParams, under the names the row calls them:
    /// both are plain text columns (no highlighting or colouring), centred or left as named.
    /// </summary>
    internal static class InstrumentAlertColumnKinds
    {
        public const ColumnAlignment2 ALIGN_CENTER = ColumnAlignment2.Center;

        public const ColumnAlignment2 ALIGN_LEFT = ColumnAlignment2.Left;
    }
}
