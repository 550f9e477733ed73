namespace AccountLookup
{
    partial class CheckBoxListPopupForm
    {
        /// <summary>Whether a value was checked or unchecked since the popup was last shown.</summary>
        internal bool HasChanges
        {
            get { return hasChanges; }
        }
    }
}
