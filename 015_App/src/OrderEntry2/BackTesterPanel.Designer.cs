using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Controls2;

namespace OrderEntry2
{
	public partial class BackTesterPanel
	{
		private void InitializeComponent()
		{
			this.strategyParamsPanel = new BorderedPanel();
			this.addStrategyButtonPanel = new BorderedPanel();
			this.strategyListLabelPanel = new BorderedPanel();
			this.addStrategyButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			this.strategyListLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			this.strategyListChartVerticalSplitter = new Controls2.AdvancedSplitter();
			this.mainFillPanel = new System.Windows.Forms.Panel();
			this.topPanel = new System.Windows.Forms.Panel();
			this.chartPerfomanceMainPanel = new BorderedPanel();
			this.chartPerfomancePanel = new BorderedPanel();
			this.perfomanceNewPanel = new BorderedPanel();
			this.chartNewPanel = new BorderedPanel();
			this.chartPerfomanceTabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
			this.chartPerfomanceTabStripPanel = new System.Windows.Forms.Panel();
			this.topbottompanelsHorizontalSplitter = new Controls2.AdvancedSplitter();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.blotterMainPanel = new BorderedPanel();
			this.logNewPanel = new System.Windows.Forms.Panel();
			this.orderBookNewPanel = new System.Windows.Forms.Panel();
			this.ordersNewPanel = new System.Windows.Forms.Panel();
			this.tradesNewPanel = new System.Windows.Forms.Panel();
			this.positionsNewPanel = new System.Windows.Forms.Panel();
			this.blotterTabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
			this.strategyParamsPanel.SuspendLayout();
			this.strategyListLabelPanel.SuspendLayout();
			this.addStrategyButtonPanel.SuspendLayout();
			this.strategyListLabel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.addStrategyButton)).BeginInit();
			this.mainFillPanel.SuspendLayout();
			this.topPanel.SuspendLayout();
			this.chartPerfomanceMainPanel.SuspendLayout();
			this.chartPerfomancePanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			this.blotterMainPanel.SuspendLayout();
			this.chartPerfomanceTabStripPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// strategyParamsPanel
			// 
			this.strategyParamsPanel.Controls.Add(this.strategyListLabelPanel);
			this.strategyParamsPanel.Controls.Add(this.addStrategyButtonPanel);
			this.strategyParamsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.strategyParamsPanel.Padding = new System.Windows.Forms.Padding(1);
			this.strategyParamsPanel.Location = new System.Drawing.Point(0, 0);
			this.strategyParamsPanel.Name = "strategyParamsPanel";
			this.strategyParamsPanel.Size = new System.Drawing.Size(565, 501);
			this.strategyParamsPanel.TabIndex = 1;
			// 
			// strategyListLabelPanel
			// 
			this.strategyListLabelPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.strategyListLabelPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.strategyListLabelPanel.Height = 25;
			this.strategyListLabelPanel.Name = "strategyListLabelPanel";
			this.strategyListLabelPanel.Controls.Add(this.strategyListLabel);
			// 
			// addStrategyButtonPanel
			// 
			this.addStrategyButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.addStrategyButtonPanel.Height = 26;
			this.addStrategyButtonPanel.Name = "addStrategyButtonPanel";
			this.addStrategyButtonPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this.addStrategyButtonPanel.Controls.Add(this.addStrategyButton);
			// 
			// strategyListLabel
			// 
			this.strategyListLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.strategyListLabel.Name = "strategyListLabel";
			this.strategyListLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// addStrategyButton
			// 
			this.addStrategyButton.BackColor = System.Drawing.Color.LightBlue;
			this.addStrategyButton.Checked = false;
			this.addStrategyButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addStrategyButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.addStrategyButton.Group = null;
			this.addStrategyButton.Image = null;
			this.addStrategyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.addStrategyButton.ImageCheked = null;
			this.addStrategyButton.Location = new System.Drawing.Point(0, 0);
			this.addStrategyButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			this.addStrategyButton.Name = "addStrategyButton";
			this.addStrategyButton.NotAllowedReasonMainButtons = null;
			this.addStrategyButton.Size = new System.Drawing.Size(25, 19);
			this.addStrategyButton.TabIndex = 0;
			this.addStrategyButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
			this.addStrategyButton.MainButtonGroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Right;
			this.addStrategyButton.ToolStripItemGroupIndex = -1;
			this.addStrategyButton.ToolStripItemText = "";
			this.addStrategyButton.Tooltip = null;
			this.addStrategyButton.TooltipDirection = TooltipDirection2.Auto;
			// 
			// strategyListChartVerticalSplitter
			// 
			this.strategyListChartVerticalSplitter.Dock = System.Windows.Forms.DockStyle.Right;
			this.strategyListChartVerticalSplitter.Location = new System.Drawing.Point(565, 0);
			this.strategyListChartVerticalSplitter.Name = "strategyListChartVerticalSplitter";
			this.strategyListChartVerticalSplitter.Size = new System.Drawing.Size(5, 501);
			this.strategyListChartVerticalSplitter.TabIndex = 2;
			this.strategyListChartVerticalSplitter.TabStop = false;
			// 
			// mainFillPanel
			// 
			this.mainFillPanel.BackColor = System.Drawing.Color.LightSlateGray;
			this.mainFillPanel.Controls.Add(this.topPanel);
			this.mainFillPanel.Controls.Add(this.topbottompanelsHorizontalSplitter);
			this.mainFillPanel.Controls.Add(this.bottomPanel);
			this.mainFillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainFillPanel.Location = new System.Drawing.Point(0, 0);
			this.mainFillPanel.Name = "mainFillPanel";
			this.mainFillPanel.Size = new System.Drawing.Size(1334, 706);
			this.mainFillPanel.TabIndex = 5;
			// 
			// topPanel
			// 
			this.topPanel.BackColor = System.Drawing.Color.PowderBlue;
			this.topPanel.Controls.Add(this.strategyParamsPanel);
			this.topPanel.Controls.Add(this.strategyListChartVerticalSplitter);
			this.topPanel.Controls.Add(this.chartPerfomanceMainPanel);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.topPanel.Location = new System.Drawing.Point(0, 0);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(1334, 501);
			this.topPanel.TabIndex = 1;
			// 
			// chartPerfomanceMainPanel
			// 
			this.chartPerfomanceMainPanel.BackColor = System.Drawing.Color.PowderBlue;
			this.chartPerfomanceMainPanel.Controls.Add(this.chartPerfomancePanel);
			this.chartPerfomanceMainPanel.Controls.Add(this.chartPerfomanceTabStripPanel);
			this.chartPerfomanceMainPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.chartPerfomanceMainPanel.Location = new System.Drawing.Point(570, 0);
			this.chartPerfomanceMainPanel.Name = "chartPerfomanceMainPanel";
			this.chartPerfomanceMainPanel.Size = new System.Drawing.Size(764, 501);
			this.chartPerfomanceMainPanel.TabIndex = 4;
			// 
			// chartPerfomancePanel
			// 
			this.chartPerfomancePanel.BackColor = System.Drawing.Color.PowderBlue;
			this.chartPerfomancePanel.Controls.Add(this.perfomanceNewPanel);
			this.chartPerfomancePanel.Controls.Add(this.chartNewPanel);
			this.chartPerfomancePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartPerfomancePanel.Location = new System.Drawing.Point(0, 25);
			this.chartPerfomancePanel.Name = "chartPerfomancePanel";
			this.chartPerfomancePanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this.chartPerfomancePanel.Size = new System.Drawing.Size(764, 476);
			this.chartPerfomancePanel.TabIndex = 4;
			// 
			// perfomanceNewPanel
			// 
			this.perfomanceNewPanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
			this.perfomanceNewPanel.Location = new System.Drawing.Point(179, 45);
			this.perfomanceNewPanel.Name = "perfomanceNewPanel";
			this.perfomanceNewPanel.Size = new System.Drawing.Size(136, 47);
			this.perfomanceNewPanel.TabIndex = 4;
			// 
			// chartNewPanel
			// 
			this.chartNewPanel.Location = new System.Drawing.Point(19, 45);
			this.chartNewPanel.Name = "chartNewPanel";
			this.chartNewPanel.Size = new System.Drawing.Size(136, 47);
			this.chartNewPanel.TabIndex = 3;
			this.chartNewPanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
			// 
			// chartPerfomanceTabStripPanel
			// 
			this.chartPerfomanceTabStripPanel.Controls.Add(this.chartPerfomanceTabStrip);
			this.chartPerfomanceTabStripPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.chartPerfomanceTabStripPanel.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
			this.chartPerfomanceTabStripPanel.Height = 25;
			// 
			// chartPerfomanceTabStrip
			// 
			this.chartPerfomanceTabStrip.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartPerfomanceTabStrip.Name = "chartPerfomanceTabStrip";
			this.chartPerfomanceTabStrip.SelectedTabIndex = -1;
			this.chartPerfomanceTabStrip.SelectedTabItem = null;
			this.chartPerfomanceTabStrip.ShowTooltips = false;
			this.chartPerfomanceTabStrip.TabIndex = 1;
			this.chartPerfomanceTabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.Simple;
			this.chartPerfomanceTabStrip.TooltipDirection = TooltipDirection2.Auto;
			// 
			// topbottompanelsHorizontalSplitter
			// 
			this.topbottompanelsHorizontalSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.topbottompanelsHorizontalSplitter.Location = new System.Drawing.Point(0, 501);
			this.topbottompanelsHorizontalSplitter.Name = "topbottompanelsHorizontalSplitter";
			this.topbottompanelsHorizontalSplitter.Size = new System.Drawing.Size(1334, 5);
			this.topbottompanelsHorizontalSplitter.TabIndex = 2;
			this.topbottompanelsHorizontalSplitter.TabStop = false;
			// 
			// bottomPanel
			// 
			this.bottomPanel.BackColor = System.Drawing.Color.Brown;
			this.bottomPanel.Controls.Add(this.blotterMainPanel);
			this.bottomPanel.Controls.Add(this.blotterTabStrip);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 506);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(1334, 200);
			this.bottomPanel.TabIndex = 4;
			// 
			// blotterMainPanel
			// 
			this.blotterMainPanel.BackColor = System.Drawing.Color.PowderBlue;
			this.blotterMainPanel.Controls.Add(this.logNewPanel);
			this.blotterMainPanel.Controls.Add(this.orderBookNewPanel);
			this.blotterMainPanel.Controls.Add(this.ordersNewPanel);
			this.blotterMainPanel.Controls.Add(this.tradesNewPanel);
			this.blotterMainPanel.Controls.Add(this.positionsNewPanel);
			this.blotterMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.blotterMainPanel.Location = new System.Drawing.Point(0, 25);
			this.blotterMainPanel.Name = "blotterMainPanel";
			this.blotterMainPanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 2);
			this.blotterMainPanel.Size = new System.Drawing.Size(1334, 175);
			this.blotterMainPanel.TabIndex = 3;
			// 
			// logNewPanel
			// 
			this.logNewPanel.BackColor = System.Drawing.Color.CadetBlue;
			this.logNewPanel.Location = new System.Drawing.Point(337, 98);
			this.logNewPanel.Name = "logNewPanel";
			this.logNewPanel.Size = new System.Drawing.Size(136, 47);
			this.logNewPanel.TabIndex = 4;
			// 
			// orderBookNewPanel
			// 
			this.orderBookNewPanel.BackColor = System.Drawing.Color.CadetBlue;
			this.orderBookNewPanel.Location = new System.Drawing.Point(179, 98);
			this.orderBookNewPanel.Name = "orderBookNewPanel";
			this.orderBookNewPanel.Size = new System.Drawing.Size(136, 47);
			this.orderBookNewPanel.TabIndex = 4;
			// 
			// ordersNewPanel
			// 
			this.ordersNewPanel.BackColor = System.Drawing.Color.CadetBlue;
			this.ordersNewPanel.Location = new System.Drawing.Point(337, 45);
			this.ordersNewPanel.Name = "ordersNewPanel";
			this.ordersNewPanel.Size = new System.Drawing.Size(136, 47);
			this.ordersNewPanel.TabIndex = 4;
			// 
			// tradesNewPanel
			// 
			this.tradesNewPanel.BackColor = System.Drawing.Color.CadetBlue;
			this.tradesNewPanel.Location = new System.Drawing.Point(179, 45);
			this.tradesNewPanel.Name = "tradesNewPanel";
			this.tradesNewPanel.Size = new System.Drawing.Size(136, 47);
			this.tradesNewPanel.TabIndex = 4;
			// 
			// positionsNewPanel
			// 
			this.positionsNewPanel.BackColor = System.Drawing.Color.CadetBlue;
			this.positionsNewPanel.Location = new System.Drawing.Point(19, 45);
			this.positionsNewPanel.Name = "positionsNewPanel";
			this.positionsNewPanel.Size = new System.Drawing.Size(136, 47);
			this.positionsNewPanel.TabIndex = 3;
			// 
			// blotterTabStrip
			// 
			this.blotterTabStrip.BackColor = System.Drawing.Color.PaleGoldenrod;
			this.blotterTabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.blotterTabStrip.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			this.blotterTabStrip.Location = new System.Drawing.Point(0, 0);
			this.blotterTabStrip.Name = "blotterTabStrip";
			this.blotterTabStrip.SelectedTabIndex = -1;
			this.blotterTabStrip.SelectedTabItem = null;
			this.blotterTabStrip.ShowTooltips = false;
			this.blotterTabStrip.Size = new System.Drawing.Size(1334, 25);
			this.blotterTabStrip.TabIndex = 4;
			this.blotterTabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.Simple;
			this.blotterTabStrip.Text = "advancedTabStrip1";
			this.blotterTabStrip.TooltipDirection = TooltipDirection2.Auto;
			// 
			// BackTesterPanel
			// 
			this.Controls.Add(this.mainFillPanel);
			this.Name = "TSLControl";
			this.Size = new System.Drawing.Size(1334, 706);
			this.strategyParamsPanel.ResumeLayout(false);
			this.strategyListLabelPanel.ResumeLayout(false);
			this.addStrategyButtonPanel.ResumeLayout(false);
			this.strategyListLabel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.addStrategyButton)).EndInit();
			this.mainFillPanel.ResumeLayout(false);
			this.topPanel.ResumeLayout(false);
			this.chartPerfomanceMainPanel.ResumeLayout(false);
			this.chartPerfomancePanel.ResumeLayout(false);
			this.bottomPanel.ResumeLayout(false);
			this.blotterMainPanel.ResumeLayout(false);
			this.chartPerfomanceTabStripPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
