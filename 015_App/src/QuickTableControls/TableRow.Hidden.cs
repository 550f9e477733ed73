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

        /// <summary>The row stands for something active (the chart object manager marks other charts' drawings
        /// inactive); held with the row.</summary>
        public bool Active { get; set; } = true;
    }
}
