namespace Screens
{
    partial class AttachmentItem
    {
        private static int nextItemId;
        private static AccountSelection.ColumnParams[] columns;
        private string itemId;

        /// <summary>The attached picture (a screenshot); null for an attached file.</summary>
        public System.Drawing.Image AttachedImage;

        /// <summary>The attached file's path, or the label "screenshot N" of a screenshot.</summary>
        public string FilePath;
    }
}
