using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle.FancyPanels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.logic.Rules;
using com.TalnoNor.Trading.logic;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of NewStyleOrderPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class NewStyleOrderPanel
	{
		private bool mamDisableTrading;
		private bool counterpartyAllowed;
		private Panel bracketsPanel = new Panel();
		private bool isMamPanel;
		private Label priceLabel = new Label();
		private Label stopPriceLabel = new Label();
		private Panel advancedOptionsPanel = new Panel();
		private Label durationLabel = new Label();
		private Label accountPanelLabel = new Label();
		private ToolStripSeparator productSeparator = new ToolStripSeparator();
		private Panel extraControlsPanel = new Panel();
		private Panel submitPanel = new Panel();
		private Panel hideSubmitPanel = new Panel();
	}
}
