namespace QuickTableControls
{
    public partial class CellStyle
    {
        /// <summary>The kind (= Kind) under the name the grid editors' descriptions give it (4: a check box ...).</summary>
        public int EditorKind
        {
            get { return Kind; }
            set { Kind = value; }
        }

        /// <summary>The image (= Image) under the grid editors' name for it; ImageHover is the hovered one.</summary>
        public System.Drawing.Image ImageNormal
        {
            get { return Image; }
            set { Image = value; }
        }
    }
}
