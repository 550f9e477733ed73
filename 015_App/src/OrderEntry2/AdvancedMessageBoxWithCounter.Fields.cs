using Controls2;
using System.ComponentModel;
using System.Windows.Forms;
using System;

namespace OrderEntry2
{
	/// <summary>
	/// The state of AdvancedMessageBoxWithCounter: the seconds left, the message format the count is put into and
	/// its timer.
	/// </summary>
	partial class AdvancedMessageBoxWithCounter
	{
		private int remainingSeconds;
		private string messageFormat;
		private System.Threading.Timer countdownTimer;
	}
}
