namespace QuickTableControls
{
    public partial class QuickTableWithCheckBoxControl
    {
        // The designer's container of the table's components (InitializeComponent makes it, Dispose disposes it).
        private System.ComponentModel.IContainer components;
    }
}
