using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Screens;
using App.Trees;
using Core2;

namespace AccountLookup
{
	/// <summary>
	/// The form's constructor: its parts (InitializeComponent), the instrument tree in the tree panel with its
	/// loading picture, the refresh tick and the drop-downs' selection events that Dispose unsubscribes, then theme and texts.
	/// </summary>
	partial class AdvancedSymbolLookupDropDownForm
	{
		public AdvancedSymbolLookupDropDownForm()
		{
			this.showInstrumentsCount = true;
			this.expandMode = ExpandMode.Exchanges;
			this.InitializeComponent();
			this.expandTypesButton.Tag = ExpandMode.Types;
			this.expandExchangesButton.Tag = ExpandMode.Exchanges;
			this.selectAllCheckBox.Visible = false;
			this.quickTree = new InstrumentQuickTree(false);
			this.quickTree.Dock = DockStyle.Fill;
			this.quickTree.NodeDoubleClick += this.quickTree_NodeMouseDoubleClick;
			this.treePanel.Controls.Add(this.quickTree);
			// The loading picture the tree shows while the instruments load (IsLoading), centred by OnResize.
			PictureBox loadingPicture = new PictureBox();
			loadingPicture.Image = AppContext2.Instance.ThemeColors.GetBitmap("h_chart.loadingHistory.gif", false);
			loadingPicture.Visible = false;
			loadingPicture.Size = loadingPicture.Image.Size;
			loadingPicture.BackColor = System.Drawing.Color.Transparent;
			this.statusLoadingPanel = loadingPicture;
			this.quickTree.Controls.Add(loadingPicture);
			loadingPicture.BringToFront();
			if (Utils.IsRssManagementMode && Charting.AppContext.MainWindow != null)
			{
				Charting.AppContext.MainWindow.BackgrTick += new RefreshHandler(this.OnRefreshTick);
			}
			else if (!Utils.IsRssManagementMode)
			{
				MainForm.Instance.BackgrTick += new RefreshHandler(this.OnRefreshTick);
			}
			this.exchDropDown.ValueSelectionChanged += new System.EventHandler(this.SearchExchangeButton_Click);
			this.typeDropDown.ValueSelectionChanged += new System.EventHandler(this.SearchTypeButton_Click);
			this.ThemeChanged();
			this.Localize();
		}
	}
}
