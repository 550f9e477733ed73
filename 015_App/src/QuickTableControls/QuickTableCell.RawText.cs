namespace QuickTableControls
{
    public partial class QuickTableCell
    {
        /// <summary>The cell's text as the item gave it, never null.</summary>
        public string RawText
        {
            get { return Text ?? string.Empty; }
        }
    }
}
