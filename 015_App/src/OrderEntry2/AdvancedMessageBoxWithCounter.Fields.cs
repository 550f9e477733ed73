using Controls2;
using System.ComponentModel;
using System.Windows.Forms;
using System;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of AdvancedMessageBoxWithCounter that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class AdvancedMessageBoxWithCounter
	{
		private Label MessageLabel = new Label();
		private System.Threading.Timer countdownTimer;
	}
}
