using System.Windows.Forms;

namespace OrderEntry2
{
	/// <summary>
	/// The parts of the base message box under the names this class gives them: its message label (which shows
	/// the count), the panel holding the message, and the button focused first.
	/// </summary>
	partial class AdvancedMessageBoxWithCounter
	{
		private Label MessageLabel => _textLabel;
		private Control Counter => _informationPanel;
		private MessageBoxOptions DefaultFocus
		{
			get { return _focusedButton; }
			set { _focusedButton = value; }
		}
	}
}
