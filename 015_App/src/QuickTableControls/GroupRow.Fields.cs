namespace QuickTableControls
{
    /// <summary>The header row of a group: its key, the text it shows and its value.</summary>
    public partial class GroupRow
    {
        private string _groupKey;

        /// <summary>The text the rows of the group share (what they are compared by).</summary>
        public string GroupName { get; set; }
    }
}
