namespace WPFControls
{
    /// <summary>
    /// The label of the program's WPF screens: its Text is the label's content (the broker information lines).
    /// </summary>
    public class AdvancedLabel : System.Windows.Controls.Label
    {
        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
