namespace QuickTableControls
{
    public partial class QuickTable
    {
        /// <summary>
        /// The largest scroll position: the first shown row when the table is scrolled to its end
        /// (0 when every row fits). A scroll bar over the table has ScrollRange + 1 positions.
        /// </summary>
        public int ScrollRange
        {
            get
            {
                int position = 10000000;
                ClampScrollPosition(ref position);
                return position;
            }
        }
    }
}
