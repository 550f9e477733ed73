namespace WPFControls
{
    /// <summary>
    /// The combo box of the program's WPF screens (the client API lists its Items).
    /// </summary>
    public class AdvancedComboBox : System.Windows.Controls.ComboBox
    {
    }
}
