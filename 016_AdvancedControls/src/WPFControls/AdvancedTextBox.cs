namespace WPFControls
{
    /// <summary>
    /// The text box of the program's WPF screens (the client API sets its Text on its Dispatcher).
    /// </summary>
    public class AdvancedTextBox : System.Windows.Controls.TextBox
    {
    }
}
