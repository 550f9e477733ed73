namespace QuickTableControls
{
    public partial class CellStyle
    {
        /// <summary>The kind under the name the table import gives it (3: text).</summary>
        public int ContentTypes
        {
            get { return Kind; }
            set { Kind = value; }
        }
    }
}
