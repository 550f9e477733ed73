using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Trees;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using TheArtOfDev.HtmlRenderer.WinForms;

namespace Builder.Panels
{
	public partial class FunctionLookupPanel
	{
		private IContainer components = null;

		private SplitContainer mainSplitter;

		private QuickTree2 functionsTree;

		private QuickTree2 childTree;

		private AdvancedControls.AdvancedScrollablePanel descriptionPanel;

		private HtmlLabel descriptionLabel;

		private AdvancedTextBox searchBox;

		private BackgroundPanel leftPanel;

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FunctionLookupPanel));
			functionsTree = new QuickTree2();
			childTree = new QuickTree2();
			descriptionLabel = new HtmlLabel();
			leftPanel = new BackgroundPanel();
			searchBox = new AdvancedTextBox();
			mainSplitter = new SplitContainer();
			descriptionPanel = new AdvancedControls.AdvancedScrollablePanel();
			leftPanel.SuspendLayout();
			((ISupportInitialize)mainSplitter).BeginInit();
			mainSplitter.Panel1.SuspendLayout();
			mainSplitter.Panel2.SuspendLayout();
			mainSplitter.SuspendLayout();
			SuspendLayout();
			functionsTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			functionsTree.BackColor = Color.FromArgb(220, 220, 220);
			functionsTree.Location = new Point(3, 29);
			functionsTree.Name = "functionsTree";
			functionsTree.SelectedNode = null;
			functionsTree.SelectionMode = App.Trees.SelectionMode.FullRow;
			functionsTree.Size = new Size(194, 272);
			functionsTree.IsDrawingSuspended = false;
			functionsTree.TabIndex = 1;
			childTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			childTree.BackgroundBrush = new SolidBrush(AppContext2.Instance.ThemeColors.Colors.NewDictionaryPanel_ContentTree_BackColor);
			childTree.Location = new Point(0, 0);
			childTree.Visible = false;
			childTree.Name = "functionsTree";
			childTree.SelectedNode = null;
			childTree.SelectionMode = App.Trees.SelectionMode.FullRow;
			childTree.Size = new Size(478, 297);
			childTree.IsDrawingSuspended = false;
			childTree.TabIndex = 1;
			descriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			descriptionLabel.AutoSizeHeightOnly = true;
			descriptionLabel.BackColor = SystemColors.Window;
			descriptionLabel.BaseStylesheet = null;
			descriptionLabel.Location = new Point(0, 0);
			descriptionLabel.Name = "functionDescription";
			descriptionLabel.Size = new Size(478, 0);
			descriptionLabel.TabIndex = 2;
			descriptionLabel.Text = null;
			descriptionLabel.BackColor = Color.Transparent;
			descriptionPanel.AutoScroll = true;
			descriptionPanel.Dock = DockStyle.Fill;
			descriptionPanel.ShowColoredShadow(true);
			descriptionPanel.Location = new Point(0, 0);
			descriptionPanel.Name = "functionDescriptionPanel";
			descriptionPanel.Size = new Size(481, 304);
			descriptionPanel.TabIndex = 2;
			descriptionPanel.GetContentControls().Add(descriptionLabel);
			descriptionPanel.GetContentControls().Add(childTree);
			leftPanel.Controls.Add(searchBox);
			leftPanel.Controls.Add(functionsTree);
			leftPanel.Dock = DockStyle.Fill;
			leftPanel.Location = new Point(0, 0);
			leftPanel.Name = "leftPanel";
			leftPanel.Size = new Size(200, 304);
			leftPanel.TabIndex = 0;
			searchBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			searchBox.AutoCompleteMode = AutoCompleteMode.None;
			searchBox.AutoCompleteSource = AutoCompleteSource.None;
			searchBox.BackColor = Color.Transparent;
			searchBox.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Pixel);
			searchBox.ForceHideScrollbar = false;
			searchBox.Location = new Point(3, 3);
			searchBox.MaxLength = 32767;
			searchBox.Multiline = false;
			searchBox.Name = "searchTextBox";
			searchBox.PasswordChar = '\0';
			searchBox.ReadOnly = false;
			searchBox.ScrollBars = ScrollBars.Vertical;
			searchBox.SelectionLength = 0;
			searchBox.SelectionStart = 0;
			searchBox.Size = new Size(194, 20);
			searchBox.TabIndex = 3;
			searchBox.WatermarkText = "";
			searchBox.WordWrap = true;
			mainSplitter.Dock = DockStyle.Fill;
			mainSplitter.FixedPanel = FixedPanel.Panel1;
			mainSplitter.Location = new Point(5, 5);
			mainSplitter.Name = "mainContainer";
			mainSplitter.Panel1.Controls.Add(leftPanel);
			mainSplitter.Panel1MinSize = 250;
			mainSplitter.Panel2.Controls.Add(descriptionPanel);
			mainSplitter.Size = new Size(685, 304);
			mainSplitter.TabIndex = 1;
			mainSplitter.TabStop = false;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(695, 314);
			Controls.Add(mainSplitter);
			Name = "NewDictionaryPanel";
			Text = "NewDictionaryPanel";
			leftPanel.ResumeLayout(performLayout: false);
			mainSplitter.Panel1.ResumeLayout(performLayout: false);
			mainSplitter.Panel2.ResumeLayout(performLayout: false);
			((ISupportInitialize)mainSplitter).EndInit();
			mainSplitter.ResumeLayout(performLayout: false);
			ResumeLayout(performLayout: false);
		}
	}
}
