namespace App.Grid
{
    public partial class LabelledCheckCell
    {
        // The one hosted check box every cell draws through (the static constructor makes it).
        private static AdvancedCheckBox checkBoxControl;
    }
}
