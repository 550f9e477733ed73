namespace AccountLookup
{
    partial class MultiCheckBoxSelector
    {
        /// <summary>Whether the selector's check list is open (other popups wait while it is).</summary>
        public bool IsDroppedDown
        {
            get { return IsDropDownOpen; }
        }

        /// <summary>Whether several values may be ticked (AllowMultiSelect).</summary>
        public bool AllowMultipleSelection
        {
            get { return AllowMultiSelect; }
            set { AllowMultiSelect = value; }
        }

        /// <summary>Whether the check list opens with its search box (ShowSearchBox, the list's filter).</summary>
        public bool ShowFilter
        {
            get { return ShowSearchBox; }
            set { ShowSearchBox = value; }
        }
    }
}
