using AccountLookup;

namespace AccountSelection
{
    /// <summary>
    /// The names under which the panels reach the selector's parts: its one account lookup (also
    /// AccountLookup) and the flag set while the selection is being set by code.
    /// </summary>
    public partial class UserSelector
    {

        /// <summary>
        /// Whether the selector shows a caption label before its lookup. This selector has none (the lookup carries
        /// the text), so it stays false; the account performance panel turns it off.
        /// </summary>
        public bool LabelVisible { get; set; }

        /// <summary>True while SetAccounts sets the selection, so a panel can tell its own change from the user's.</summary>
        public bool IsPopulating
        {
            get { return blockInternalAccountChangeEvent; }
        }

        /// <summary>The same flag seen from the other side: selection changes may be reported (not blocked).</summary>
        public bool AllowRaiseSelectionsChanges
        {
            get { return !blockInternalAccountChangeEvent; }
            set { blockInternalAccountChangeEvent = !value; }
        }
    }
}
