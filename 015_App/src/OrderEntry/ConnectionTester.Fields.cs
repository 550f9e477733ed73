using System.ComponentModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
	/// <summary>
	/// The connection tester's state: its identifier, the address box and test button the
	/// constructor creates, the handler that runs the test, and the designer's container.
	/// </summary>
	public partial class ConnectionTester
	{
		private string guid;
		private AdvancedTextBox connectionStringBox;
		private AdvancedButton testButton;
		private TestConnectionHandler handler;
		private IContainer components;
	}
}
