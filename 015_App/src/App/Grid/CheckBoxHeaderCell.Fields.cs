namespace App.Grid
{
    public partial class CheckBoxHeaderCell
    {
        // The one hosted check box every header cell draws through (the static constructor makes it).
        private static AdvancedCheckBox hvx;
    }
}
