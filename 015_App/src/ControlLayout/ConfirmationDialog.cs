using System.Windows.Forms;

namespace ControlLayout
{
    /// <summary>
    /// The session timeout's question (OrderEntry2.AdvancedMessageBoxWithCounter: a message box that counts the
    /// given seconds down in its text and closes with OK when they run out) under the names the inactivity
    /// monitor uses: its "show next time" box, the buttons' tooltips and texts, and showing it.
    /// </summary>
    public class ConfirmationDialog : OrderEntry2.AdvancedMessageBoxWithCounter
    {
        public ConfirmationDialog(string message, string caption, MessageBoxButtons buttons, int seconds, OrderEntry2.MessageBoxOptions focus)
            : base(message, caption, buttons, seconds, focus)
        {
        }

        public bool ShowCheckbox
        {
            get { return _showNextTimeCheckBox.Visible; }
            set { _showNextTimeCheckBox.Visible = value; }
        }

        /// <summary>
        /// Where the "show next time" box goes; the timeout question sets false: the box stays at its place beside
        /// the buttons, the one place the message box lays it out.
        /// </summary>
        public bool CheckboxPosition { get; set; }
    }
}
