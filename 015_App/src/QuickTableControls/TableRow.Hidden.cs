namespace QuickTableControls
{
    public partial class TableRow
    {
        /// <summary>The row is left out of the shown rows (= not Visible).</summary>
        public bool Hidden
        {
            get { return !Visible; }
            set { Visible = !value; }
        }
    }
}
