namespace WPFControls
{
    /// <summary>
    /// The check box of the program's WPF screens (the client API reads IsChecked).
    /// </summary>
    public class AdvancedCheckBox : System.Windows.Controls.CheckBox
    {
    }
}
