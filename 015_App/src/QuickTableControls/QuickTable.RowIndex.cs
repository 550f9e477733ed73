namespace QuickTableControls
{
    public partial class QuickTable
    {
        /// <summary>
        /// The index the kept-in-view row was last found at (the script data editor resets it to -1
        /// after clearing the rows, when no row is kept in view).
        /// </summary>
        public int LastRowIndex
        {
            get { return lastRowIndex; }
            set { lastRowIndex = value; }
        }

        /// <summary>The number of rows the filled-orders panel gives the table by default (10); held.</summary>
        public int DefaultRowCount { get; set; }
    }
}
