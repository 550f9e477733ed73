using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of BackTesterPanel that its designer part declared: the controls InitializeComponent
	/// (BackTesterPanel.Designer.cs) creates, and the chart panel that was active last.
	/// </summary>
	partial class BackTesterPanel
	{
		private IContainer components;
		private Control activePanel;

		private Panel topPanel;
		private Panel bottomPanel;
		private Panel mainFillPanel;
		private Panel positionsNewPanel;
		private Panel tradesNewPanel;
		private Panel ordersNewPanel;
		private Panel orderBookNewPanel;
		private Panel logNewPanel;
		private Panel chartPerfomanceTabStripPanel;
		private AdvancedControls.AdvancedPanel chartNewPanel;
		private AdvancedControls.AdvancedPanel perfomanceNewPanel;
		private AdvancedControls.AdvancedPanel strategyParamsPanel;
		private AdvancedControls.AdvancedPanel strategyListLabelPanel;
		private AdvancedControls.AdvancedPanel addStrategyButtonPanel;
		private AdvancedControls.AdvancedPanel chartPerfomanceMainPanel;
		private AdvancedControls.AdvancedPanel chartPerfomancePanel;
		private AdvancedControls.AdvancedPanel blotterMainPanel;
		private AdvancedTabStrip chartPerfomanceTabStrip;
		private AdvancedTabStrip blotterTabStrip;
		private AdvancedTabItem chartTabItem;
		private AdvancedLabel strategyListLabel;
		private AdvancedButton addStrategyButton;
		private AdvancedSplitter strategyListChartVerticalSplitter;
		private AdvancedSplitter topbottompanelsHorizontalSplitter;
	}
}
