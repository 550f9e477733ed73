namespace QuickTableControls
{
    public partial class QuickTable
    {
        /// <summary>The row count as a tab title shows it after its name (" (3)"; empty without rows).</summary>
        public string CountText
        {
            get { return Rows.Count > 0 ? " (" + Rows.Count + ")" : string.Empty; }
        }
    }
}
