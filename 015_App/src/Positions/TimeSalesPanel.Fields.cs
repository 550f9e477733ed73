using Accounts;
using Controls2;
using Core2;
using QuickTableControls;
using Resources;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// The fields of TimeSalesPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class TimeSalesPanel
	{
		private bool zdq;
		private bool zch;
		private bool zcg;
		private bool zdk;
		private bool ziu;
		private bool zdo;
	}
}
