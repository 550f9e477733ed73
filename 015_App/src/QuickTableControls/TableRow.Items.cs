namespace QuickTableControls
{
    public partial class TableRow
    {

        /// <summary>The same under the name the time zone selector calls after a row's check changed.</summary>
        public void Update(GridItem item)
        {
            RefreshColumns(item);
        }
    }
}
