using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle.FancyPanels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.logic.Rules;
using com.TalnoNor.Trading.logic;
using com.TalnoNor.Trading.settings;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of CompactOrderPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class CompactOrderPanel
	{
		private bool compactLayout;
		private bool themeEnabled;
		private Panel showPositionPanel = new Panel();
		private Panel positionPanel = new Panel();
		private ToolStripSeparator productSeparator = new ToolStripSeparator();
		private Panel advancedOptionsPanel = new Panel();
		private ToolStripSeparator optionsSeparator = new ToolStripSeparator();
		private ToolStripSeparator middleSeparator = new ToolStripSeparator();
		private ToolStripSeparator bottomSeparator = new ToolStripSeparator();
	}
}
