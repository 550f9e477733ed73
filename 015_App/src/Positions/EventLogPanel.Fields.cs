using AccountSelection;
using Accounts;
using QuickTableControls;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// The fields of EventLogPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class EventLogPanel
	{
		private Panel SearchPanel = new Panel();
	}
}
