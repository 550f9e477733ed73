using Charting;
using Controls2;
using Core2;
using Resources;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of DrawingToolbar that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class DrawingToolbar
	{
		private ChartActionProcessor actionProcessor;
		private string guid;
		private bool delayHover;
		private int hoverCounter;
		private bool isMouseDown;
		private int holdTicks;
		private string currentToolTip;
	}
}
