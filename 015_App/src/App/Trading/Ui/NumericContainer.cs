using System.Windows.Forms;

namespace App.Trading.Ui
{
    /// <summary>
    /// A box that holds one editor control of the property form and fills itself with it. The form wraps an editor in
    /// it when the editor's definition carries search options (EasySearch, SearchServer, AllowWrongValues: kept here
    /// for the search that reads them), and unwraps it again (InnerControl) to find the editor's numeric.
    /// </summary>
    public class NumericContainer : UserControl
    {
        public NumericContainer(Control innerControl)
        {
            InnerControl = innerControl;
            if (innerControl != null)
            {
                Size = innerControl.Size;
                Location = innerControl.Location;
                innerControl.Dock = DockStyle.Fill;
                Controls.Add(innerControl);
            }
        }

        public Control InnerControl { get; private set; }

        public bool EasySearch { get; set; }

        public bool SearchServer { get; set; }

        public bool AllowWrongValues { get; set; }
    }
}
