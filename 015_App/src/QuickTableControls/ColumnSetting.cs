using System.Drawing;

namespace QuickTableControls
{
    /// <summary>
    /// What a table shows at the right of a group header for the group's key (e.g. a product):
    /// the link image, and the product it opens.
    /// </summary>
    public class ColumnSetting
    {
        public Image Image { get; set; }

        public Image HotImage { get; set; }

        public string ProductId { get; set; }

        /// <summary>The text of the image's tooltip (the instrument details panel's fee hint).</summary>
        public string ToolTipText { get; set; }
    }
}
