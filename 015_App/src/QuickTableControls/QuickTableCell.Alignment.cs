using System.Windows.Forms;

namespace QuickTableControls
{
    public partial class QuickTableCell
    {
        /// <summary>Where the cell's content sits (the option calculator resets it to DefaultAlignment); held.</summary>
        public DataGridViewContentAlignment Alignment { get; set; }

        /// <summary>The cell's default content alignment; held.</summary>
        public DataGridViewContentAlignment DefaultAlignment { get; set; }

        /// <summary>The style the cell takes for a temporary value (the table import sets a text style); held.</summary>
        public CellStyle TemporaryValueStyle { get; set; }
    }
}
