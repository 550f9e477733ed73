namespace AccountLookup
{
    partial class MultiCheckBoxSelector
    {
        /// <summary>Whether the selector's check list is open (other popups wait while it is).</summary>
        public bool IsDroppedDown
        {
            get { return IsDropDownOpen; }
        }
    }
}
