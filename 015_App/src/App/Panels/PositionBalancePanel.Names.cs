using com.TalnoNor.Trading.util;

namespace App.Panels
{
    public partial class PositionBalancePanel
    {
        /// <summary>
        /// The panel filters its rows by the account selector's choice (set while the selector shows).
        /// </summary>
        public bool HasAccountFilter { get; set; }

        /// <summary>
        /// The panel's loading states under the names its population checks: Client = the panel may show
        /// the client's data (Ready, as the panel base sets it once the panel is allowed and loaded).
        /// </summary>
        private static class LoadState
        {
            public const FormActivation.PanelState Client = FormActivation.PanelState.Ready;
        }
    }

    /// <summary>The balance panel's own view mode and the terminal names its table reads.</summary>
    internal static class PositionBalancePanelNames
    {
        extension(ApplicationPanelBase.PanelViewMode)
        {
            /// <summary>
            /// The balance panel's view: its table without the option columns. A mode of its own beside
            /// the base's named ones (the mode is kept, nothing switches on it).
            /// </summary>
            public static ApplicationPanelBase.PanelViewMode HideOptions => (ApplicationPanelBase.PanelViewMode)6;
        }

        extension(Utils)
        {
            /// <summary>
            /// The balance table's column 18 (the positions' hash code check) is shown only when the server
            /// announces changed position hash codes; no message here carries that, so it stays hidden.
            /// </summary>
            public static bool PB_HASH_CODE_CHANGED => false;

            /// <summary>The symbol cell's text of an instrument: its display name, as the balance row shows it.</summary>
            public static string AdaptInstrumentLocalIdentifier(global::Trading.Orders.IInstrument instrument)
            {
                return instrument?.DisplayName ?? string.Empty;
            }
        }
    }
}
