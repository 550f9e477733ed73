using System.Drawing;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.controls;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of DataSourceControl that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class DataSourceControl
	{
		private Charting.IInstrumentView instrumentView;
		private bool isCollapsed;
		private bool isTradingIdeaMode;
		private string guid;
		private Rectangle headerBounds;
		private Rectangle separatorBounds;
		private bool isHeaderHovered;
		private System.ComponentModel.IContainer components;
	}
}
