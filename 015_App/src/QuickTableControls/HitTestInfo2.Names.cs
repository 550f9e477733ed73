namespace QuickTableControls
{
    public partial class HitTestInfo2
    {
        /// <summary>The point is on the column header (its title, button, splitter or check box).</summary>
        public bool isHeader
        {
            get
            {
                return Area == HitArea.Header || Area == HitArea.HeaderButton || Area == HitArea.HeaderSplitter || Area == HitArea.TitleCheckBox;
            }
        }
    }
}
