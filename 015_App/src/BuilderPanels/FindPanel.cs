/*
 * Builds and runs a find-and-replace panel for the builder's editors, with a Search tab and a
 * Replace tab that show or hide the replace controls and resize the window. Search text, replace
 * text and the three option checkboxes are kept in static fields, so a newly created panel starts
 * from the previous panel's state. Each button handler passes this panel to BuilderManager, which
 * reads the settings back through the FindOptions members. The "look in" combo stores its list of
 * FindPlace values in its Tag, and FindPlace reads from that list by position. ShowPanel reuses
 * one shared instance held in current, and destroy clears it so the next ShowPanel creates a new
 * panel.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using AccountSelection;
using Builder;
using Controls2;
using Core2;
using Resources;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using CloseReason = App.Panels.CloseReason;

#endregion

namespace BuilderPanels
{
	
	[ScreenName("FindPanel")]
	public partial class FindPanel : ApplicationPanelBase, FindOptions, IKeyPanel
	{
		/// <summary>
		/// Runs once per type, so all FindPanel instances share these two history lists for as long
		/// as the process runs.
		/// </summary>
		static FindPanel()
		{
			FindHistory = new List<string>();
			ReplaceHistory = new List<string>();
		}
		
		/// <summary>
		/// InitializeComponent must run before anything touches the controls. The tab handler is
		/// attached before SelectedTabIndex is set to 0, so the strip's change event can apply the
		/// find-only layout. The editorsPanel argument is not read here; the look-in choices come
		/// from BuilderManager's current editor.
		/// </summary>
		public FindPanel(Charting.AppContext app, EditorsPanel editorsPanel):base(app)
		{

			#region  Компоненты формы

			#region Инициализация компонентов

			InitializeComponent();

			#endregion

			#region Настройка формы
			
			findPanelIcon = Localizer.GetIcon("resources.Builder.Panels.findResultsPanel.ico");
			findPanelIconSmall = Localizer.GetImage("resources.Builder.Panels.findResultsPanel.ico");
			findPanelIconInverse = Localizer.GetImage("resources.Builder.Panels.Inverse.findResultsPanel.png");
			allowReplaceMode = true;
			allowFindAll = true;
			findWrap = false;
			#endregion

			#region Настройка компонентов
			
			// The strip always holds exactly two tabs. Index 0 is Search and index 1 is Replace,
			// and ReplaceMode and ApplyLocalizedText both rely on that order.
			tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Panel;
			tabStrip.DrawBottomLine = true;
			tabStrip.addButton.Visible = false;
			AdvancedTabItem f = new AdvancedTabItem("Search");
			f.AllowClose = false;
			tabStrip.TabItems.AddTabItem(f);
			f = new AdvancedTabItem("Replace");
			f.AllowClose = false;
			tabStrip.TabItems.AddTabItem(f);
			tabStrip.BringToFront();
			tabStrip.SelectedTabChanged += this.TabStrip_SelectedTabChanged;
			tabStrip.SelectedTabIndex = 0;
			findInProgress = false;
			#endregion

			#region Настройка свойств
			
			PositionOnOwner();
			
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			#endregion
			
			#endregion  Компоненты формы
			
			ApplyLocalizedText();
			
			UpdateLookInOptions();
			
			// FindHistory grows by appending, so its last entry is the newest. The combos are
			// loaded newest first, so selecting index 0 shows the most recent text first.
			List<string> findItems = new List<string>(FindHistory);
			findItems.Reverse();
			List<string> replaceItems = new List<string>(ReplaceHistory);
			replaceItems.Reverse();
			findComboBox.Items.AddRange(findItems.ToArray());
			replaceComboBox.Items.AddRange(replaceItems.ToArray());
			if (findComboBox.Items.Count > 0)
				findComboBox.SelectedIndex = 0;
			if (replaceComboBox.Items.Count > 0)
				replaceComboBox.SelectedIndex = 0;
			
			findNextButton.Focus();
			findNextButton.Select();
			
			// These restore the checkbox states that SaveSearchState stored when an earlier search
			// ran or an earlier panel was destroyed.
			matchCaseCheckBox.Checked = lastMatchCase;
			wholeWordCheckBox.Checked = lastWholeWord;
			searchUpCheckBox.Checked = lastSearchUp;
			
			if (BuilderManager.Instance != null)
				lastSearchSettings = BuilderManager.Instance.Solution;
			
			// The suppress flags are cleared only at the end, after every control has its starting
			// value.
			initialized = true;
			ThemeChanged();
			suppressTabChange = false;
			suppressTextChange = false;
			suppressRefresh = false;
			// A find panel read back from a workspace is the one the find keys show.
			current = this;
			
		}		
		
		
		
		/// <summary>
		/// Paints a band behind buttonPanel that is 5 px taller than the panel, then draws two
		/// one-pixel separator lines at its top edge. Because buttonPanel's BackColor is
		/// Transparent, this band is what shows behind the buttons.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			
			Rectangle r = new Rectangle(e.ClipRectangle.Left, buttonPanel.Top, e.ClipRectangle.Width, buttonPanel.Height+5);
			
			e.Graphics.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowConfirmAreaBackgroundBrush, r);
			e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorConfirmTopPen, 0, r.Y, r.Width, r.Y);
			e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorConfirmBottomPen, 0, r.Y + 1, r.Width, r.Y + 1);
		}
		
		/// <summary>
		/// Any index other than 0 or 1 (for example -1 when nothing is selected) leaves the layout
		/// unchanged.
		/// </summary>
		private void TabStrip_SelectedTabChanged(AdvancedControls.TabItemPair ev)
		{
			if(this.tabStrip.SelectedTabIndex == 0)
			{
				ReplaceMode = false;
				return;
			}
			else if (this.tabStrip.SelectedTabIndex == 1)
			{
				ReplaceMode = true;
				return;
			}
		}
		
		/// <summary>
		/// Returns without doing anything while findLabel is null, which is the case before
		/// InitializeComponent has run. After that it copies theme colours onto every separator,
		/// panel, label and checkbox.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			
			if (this.findLabel == null) return;
			this.topSeparatorPanel.Borders.BottomColor = this.replaceSeparatorPanel.Borders.BottomColor = this.bottomSeparatorPanel.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
			Color topColor;
			this.bottomSeparatorPanel.Borders.TopColor = topColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
			this.replaceSeparatorPanel.Borders.TopColor = topColor;
			this.topSeparatorPanel.Borders.TopColor = topColor;
			buttonPanel.BackColor = Color.Transparent;
			buttonPanel.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmTopColor;
			buttonPanel.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorConfirmBottomColor;
			tabStrip.ThemeChanged();
			tabStrip.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.mainBorderedPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.findLabel.ForeColor = this.lookInLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.findWhatPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.findComboBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.replaceLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.replacePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.replaceComboBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.lookInPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.lookInPanel.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.lookInComboBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.lookInLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.searchUpCheckBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.wholeWordCheckBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.matchCaseCheckBox.ForeColor = AppContext2.Instance.ThemeColors.Colors.ContentColor;
			this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			this.optionsGroupBox.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
		}
		
		/// <summary>
		/// Focus goes to the find combo once the form is visible, which overrides the focus the
		/// constructor gave to findNextButton.
		/// </summary>
		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			if (this.findComboBox != null)
				this.findComboBox.Focus();
		}
		
		/// <summary>
		/// Reuses the shared instance unless it is missing or disposed. Each call refreshes the
		/// look-in list, copies the editor selection into the find text and focuses the find box.
		/// All exceptions are swallowed, so a failure simply shows no panel.
		/// </summary>
		public static void ShowPanel(Charting.AppContext app, TalnoNor.Workspaces.Workspace wrk)
		{
			try
			{
				if (current == null || current.IsDisposed)
				{
					current = new FindPanel(app, null);
				}
				wrk.AddPanel(current, true, false);
				// A panel read back from a workspace was made before any editor was active.
				current.UpdateLookInOptions();
				current.FillFindTextFromSelection();
				current.ActivatePanel();
				current.FocusFindBox();
			}
			catch {}
		}
		
		public void FocusFindBox()
		{
			this.findComboBox.Focus();
		}
		private void FillFindTextFromSelection()
		{
			EditorsPanel f = BuilderManager.Instance.CurrentEditor;
			if (f != null && f.Editor != null && f.Editor.HasSelection)
			{
				int num;
				int num2;
				string selection = f.Editor.GetSelectionRange(out num, out num2);
				if (Math.Abs(num - num2) == 0)
				{
					findComboBox.Text = selection;
				}
			}
		}
		
		/// <summary>
		/// Returns null rather than a disposed panel, so callers can test for null only.
		/// </summary>
		public static FindPanel Current
		{
			get
			{
				if (current != null && !current.IsDisposed)
				{
					return current;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Saves the current search text and options into the static fields before clearing the
		/// shared reference. A later ShowPanel then creates a new panel preloaded with them.
		/// </summary>
		public override void destroy()
		{
			SaveSearchState(this);
			current = null;
			base.destroy();
		}
		

		/// <summary>
		/// Clears only this panel's combos. The static FindHistory and ReplaceHistory lists are
		/// left as they are, so a new panel shows them again.
		/// </summary>
		public void ClearInputs()
		{
			this.findComboBox.Text = "";
			this.findComboBox.Items.Clear();
			this.replaceComboBox.Text = "";
			this.replaceComboBox.Items.Clear();
		}
		
		/// <summary>
		/// Label texts get a trailing colon appended to the translated string. VisName becomes the
		/// panel caption.
		/// </summary>
		public void ApplyLocalizedText()
		{
			tabStrip.TabItems[0].Text = Charting.Localization2.Translate("builder.findform.Quick_Find");
			tabStrip.TabItems[1].Text = Charting.Localization2.Translate("builder.findform.Quick_Replace");
			
			this.VisName = Charting.Localization2.Translate("builder.findform.caption");
			if (tabStrip != null && tabStrip.TabItems.Count == 2)
			{
				this.findLabel.Text = Charting.Localization2.Translate("builder.findform.find_what") + ":";
			}
			this.replaceLabel.Text = Charting.Localization2.Translate("builder.findform.replace_with") + ":";
			this.lookInLabel.Text = Charting.Localization2.Translate("builder.findform.look_in") + ":";
			this.matchCaseCheckBox.Text = Charting.Localization2.Translate("builder.findform.match_case");
			this.wholeWordCheckBox.Text = Charting.Localization2.Translate("builder.findform.whole_word");
			this.searchUpCheckBox.Text = Charting.Localization2.Translate("builder.findform.search_up");
			this.findNextButton.Text = Charting.Localization2.Translate("builder.findform.find_next");
			this.replaceButton.Text = Charting.Localization2.Translate("builder.findform.replace");
			this.replaceAllButton.Text = Charting.Localization2.Translate("builder.findform.replace_all");
			this.findAllButton.Text = Charting.Localization2.Translate("builder.findall");
		}
		
		
		/// <summary>
		/// Creates and lays out the controls. Inside mainBorderedPanel every child is docked Top,
		/// and Windows Forms docks the last added child first. So findWhatPanel is at the top,
		/// followed by bottomSeparatorPanel, lookInPanel, replaceSeparatorPanel, replacePanel,
		/// topSeparatorPanel and optionsGroupBox. MaximumSize height 400 matches the replace-mode
		/// height set in ReplaceMode.
		/// </summary>
		private void InitializeComponent()
		{
			this.findLabel = new AdvancedLabel();
			this.findWhatPanel = new Panel();
			this.findComboBox = new AdvancedComboBox();
			this.replaceLabel = new AdvancedLabel();
			this.replacePanel = new Panel();
			this.replaceComboBox = new AdvancedComboBox();
			this.lookInPanel = new Panel();
			this.lookInComboBox = new AdvancedComboBox();
			this.lookInLabel = new AdvancedLabel();
			this.optionsGroupBox = new Panel();
			this.searchUpCheckBox = new AdvancedCheckBox();
			this.wholeWordCheckBox = new AdvancedCheckBox();
			this.matchCaseCheckBox = new AdvancedCheckBox();
			this.replaceAllButton = new AdvancedButton();
			this.findAllButton = new AdvancedButton();
			this.replaceButton = new AdvancedButton();
			this.findNextButton = new AdvancedButton();
			this.tabStrip = new AdvancedTabStrip();
			this.mainBorderedPanel = new ColoredPanel();
			this.topSeparatorPanel = new ColoredPanel();
			this.replaceSeparatorPanel = new ColoredPanel();
			this.bottomSeparatorPanel = new ColoredPanel();
			this.buttonPanel = new ColoredPanel();
			this.findWhatPanel.SuspendLayout();
			this.replacePanel.SuspendLayout();
			this.lookInPanel.SuspendLayout();
			this.optionsGroupBox.SuspendLayout();
			((ISupportInitialize)this.replaceAllButton).BeginInit();
			((ISupportInitialize)this.findAllButton).BeginInit();
			((ISupportInitialize)this.replaceButton).BeginInit();
			((ISupportInitialize)this.findNextButton).BeginInit();
			this.mainBorderedPanel.SuspendLayout();
			this.buttonPanel.SuspendLayout();
			base.SuspendLayout();
			this.findLabel.Anchor = AnchorStyles.None;
			this.findLabel.AutoSize = true;
			this.findLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.findLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.findLabel.Location = new System.Drawing.Point(8, 3);
			this.findLabel.Name = "findLabel";
			this.findLabel.Size = new System.Drawing.Size(66, 13);
			this.findLabel.TabIndex = 0;
			this.findLabel.Text = "find_what:";
			this.findLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.findLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.findLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.findWhatPanel.Controls.Add(this.findComboBox);
			this.findWhatPanel.Controls.Add(this.findLabel);
			this.findWhatPanel.Dock = DockStyle.Top;
			this.findWhatPanel.Location = new System.Drawing.Point(1, 1);
			this.findWhatPanel.Margin = new System.Windows.Forms.Padding(0);
			this.findWhatPanel.Name = "findWhatPanel";
			this.findWhatPanel.Size = new System.Drawing.Size(218, 53);
			this.findWhatPanel.TabIndex = 0;
			this.findComboBox.Anchor = AnchorStyles.None;
			this.findComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			this.findComboBox.DroppedDown = false;
			this.findComboBox.Location = new System.Drawing.Point(10, 23);
			this.findComboBox.MaxDisplayedItems = 10;
			this.findComboBox.MaxDropDownWidth = 523;
			this.findComboBox.MinDropDownWidth = 20;
			this.findComboBox.Name = "findComboBox";
			this.findComboBox.SelectedIndex = -1;
			this.findComboBox.SelectedItem = null;
			this.findComboBox.Size = new System.Drawing.Size(200, 21);
			this.findComboBox.TabIndex = 0;
			this.replaceLabel.Anchor = AnchorStyles.None;
			this.replaceLabel.AutoSize = true;
			this.replaceLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.replaceLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.replaceLabel.Location = new System.Drawing.Point(8, 6);
			this.replaceLabel.Name = "replaceLabel";
			this.replaceLabel.Size = new System.Drawing.Size(80, 13);
			this.replaceLabel.TabIndex = 0;
			this.replaceLabel.Text = "replace_with:";
			this.replaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.replaceLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.replaceLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.replacePanel.Controls.Add(this.replaceComboBox);
			this.replacePanel.Controls.Add(this.replaceLabel);
			this.replacePanel.Dock = DockStyle.Top;
			this.replacePanel.Location = new System.Drawing.Point(1, 95);
			this.replacePanel.Margin = new System.Windows.Forms.Padding(0);
			this.replacePanel.Name = "replacePanel";
			this.replacePanel.Size = new System.Drawing.Size(218, 53);
			this.replacePanel.TabIndex = 2;
			this.replaceComboBox.Anchor = AnchorStyles.None;
			this.replaceComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			this.replaceComboBox.DroppedDown = false;
			this.replaceComboBox.Location = new System.Drawing.Point(10, 22);
			this.replaceComboBox.MaxDisplayedItems = 10;
			this.replaceComboBox.MaxDropDownWidth = 523;
			this.replaceComboBox.MinDropDownWidth = 20;
			this.replaceComboBox.Name = "replaceComboBox";
			this.replaceComboBox.SelectedIndex = -1;
			this.replaceComboBox.SelectedItem = null;
			this.replaceComboBox.Size = new System.Drawing.Size(200, 21);
			this.replaceComboBox.TabIndex = 1;
			this.lookInPanel.Controls.Add(this.lookInComboBox);
			this.lookInPanel.Controls.Add(this.lookInLabel);
			this.lookInPanel.Dock = DockStyle.Top;
			this.lookInPanel.Location = new System.Drawing.Point(1, 49);
			this.lookInPanel.Margin = new System.Windows.Forms.Padding(0);
			this.lookInPanel.Name = "lookinPanel";
			this.lookInPanel.Size = new System.Drawing.Size(218, 53);
			this.lookInPanel.TabIndex = 3;
			this.lookInComboBox.Anchor = AnchorStyles.None;
			this.lookInComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.lookInComboBox.DroppedDown = false;
			this.lookInComboBox.Location = new System.Drawing.Point(10, 22);
			this.lookInComboBox.MaxDisplayedItems = 10;
			this.lookInComboBox.MaxDropDownWidth = 523;
			this.lookInComboBox.MinDropDownWidth = 20;
			this.lookInComboBox.Name = "lookinComboBox";
			this.lookInComboBox.SelectedIndex = -1;
			this.lookInComboBox.SelectedItem = null;
			this.lookInComboBox.Size = new System.Drawing.Size(200, 21);
			this.lookInComboBox.TabIndex = 1;
			this.lookInLabel.Anchor = AnchorStyles.None;
			this.lookInLabel.AutoSize = true;
			this.lookInLabel.CustomBackColor = System.Drawing.Color.Empty;
			this.lookInLabel.CustomForeColor = System.Drawing.Color.Empty;
			this.lookInLabel.Location = new System.Drawing.Point(8, 6);
			this.lookInLabel.Name = "lookinLabel";
			this.lookInLabel.Size = new System.Drawing.Size(60, 13);
			this.lookInLabel.TabIndex = 0;
			this.lookInLabel.Text = "loock_in:";
			this.lookInLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lookInLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.lookInLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			this.optionsGroupBox.Controls.Add(this.searchUpCheckBox);
			this.optionsGroupBox.Controls.Add(this.wholeWordCheckBox);
			this.optionsGroupBox.Controls.Add(this.matchCaseCheckBox);
			this.optionsGroupBox.Dock = DockStyle.Top;
			this.optionsGroupBox.Location = new System.Drawing.Point(1, 141);
			this.optionsGroupBox.Name = "optionsGroupBox";
			this.optionsGroupBox.Size = new System.Drawing.Size(218, 73);
			this.optionsGroupBox.TabIndex = 5;
			this.searchUpCheckBox.Anchor = AnchorStyles.None;
			this.searchUpCheckBox.AutoSize = true;
			this.searchUpCheckBox.Location = new System.Drawing.Point(7, 50);
			this.searchUpCheckBox.Name = "searchupCheckBox";
			this.searchUpCheckBox.Size = new System.Drawing.Size(76, 17);
			this.searchUpCheckBox.TabIndex = 2;
			this.searchUpCheckBox.Text = "search_up";
			this.searchUpCheckBox.UseVisualStyleBackColor = true;
			this.wholeWordCheckBox.Anchor = AnchorStyles.None;
			this.wholeWordCheckBox.AutoSize = true;
			this.wholeWordCheckBox.Location = new System.Drawing.Point(7, 27);
			this.wholeWordCheckBox.Name = "wholeWordCheckBox";
			this.wholeWordCheckBox.Size = new System.Drawing.Size(83, 17);
			this.wholeWordCheckBox.TabIndex = 1;
			this.wholeWordCheckBox.Text = "whole_word";
			this.wholeWordCheckBox.UseVisualStyleBackColor = true;
			this.matchCaseCheckBox.Anchor = AnchorStyles.None;
			this.matchCaseCheckBox.AutoSize = true;
			this.matchCaseCheckBox.Location = new System.Drawing.Point(7, 4);
			this.matchCaseCheckBox.Name = "matchCaseCheckBox";
			this.matchCaseCheckBox.Size = new System.Drawing.Size(84, 17);
			this.matchCaseCheckBox.TabIndex = 0;
			this.matchCaseCheckBox.Text = "match_case";
			this.matchCaseCheckBox.UseVisualStyleBackColor = true;
			this.replaceAllButton.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			this.replaceAllButton.Checked = false;
			this.replaceAllButton.Cursor = Cursors.Hand;
			this.replaceAllButton.DialogResult = DialogResult.None;
			this.replaceAllButton.Image = null;
			this.replaceAllButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.replaceAllButton.Location = new System.Drawing.Point(122, 39);
			this.replaceAllButton.MinimumDropDownSize = new Size(0, 0);
			this.replaceAllButton.Name = "replaceAllButton";
			this.replaceAllButton.Size = new System.Drawing.Size(98, 25);
			this.replaceAllButton.StandartContextMenuBehaviour = true;
			this.replaceAllButton.TabIndex = 1;
			this.replaceAllButton.TabStop = true;
			this.replaceAllButton.Style = AdvancedButtonStyle.Standard;
			this.replaceAllButton.Text = "replace_all";
			this.replaceAllButton.Click += this.ReplaceAll_Click;
			this.findAllButton.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			this.findAllButton.Checked = false;
			this.findAllButton.Cursor = Cursors.Hand;
			this.findAllButton.DialogResult = DialogResult.None;
			this.findAllButton.Image = null;
			this.findAllButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.findAllButton.Location = new System.Drawing.Point(122, 10);
			this.findAllButton.MinimumDropDownSize = new Size(0, 0);
			this.findAllButton.Name = "findAllButton";
			this.findAllButton.Size = new System.Drawing.Size(98, 25);
			this.findAllButton.StandartContextMenuBehaviour = true;
			this.findAllButton.TabIndex = 1;
			this.findAllButton.TabStop = true;
			this.findAllButton.Style = AdvancedButtonStyle.Standard;
			this.findAllButton.Text = "find all";
			this.findAllButton.Click += this.FindAll_Click;
			this.replaceButton.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			this.replaceButton.Checked = false;
			this.replaceButton.Cursor = Cursors.Hand;
			this.replaceButton.DialogResult = DialogResult.None;
			this.replaceButton.Image = null;
			this.replaceButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.replaceButton.Location = new System.Drawing.Point(20, 39);
			this.replaceButton.Name = "replaceButton";
			this.replaceButton.Size = new System.Drawing.Size(98, 25);
			this.replaceButton.StandartContextMenuBehaviour = true;
			this.replaceButton.TabIndex = 0;
			this.replaceButton.TabStop = true;
			this.replaceButton.Style = AdvancedButtonStyle.Standard;
			this.replaceButton.Text = "replace";
			this.replaceButton.Click += this.Replace_Click;
			this.findNextButton.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
			this.findNextButton.Checked = false;
			this.findNextButton.Cursor = Cursors.Hand;
			this.findNextButton.DialogResult = DialogResult.OK;
			this.findNextButton.Image = null;
			this.findNextButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.findNextButton.Location = new System.Drawing.Point(20, 10);
			this.findNextButton.MinimumDropDownSize = new Size(0, 0);
			this.findNextButton.Name = "findButton";
			this.findNextButton.Size = new System.Drawing.Size(98, 25);
			this.findNextButton.StandartContextMenuBehaviour = true;
			this.findNextButton.TabIndex = 0;
			this.findNextButton.TabStop = true;
			this.findNextButton.Style = AdvancedButtonStyle.Standard;
			this.findNextButton.Text = "find_next";
			this.findNextButton.Click += this.FindNext_Click;
			this.tabStrip.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.tabStrip.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			this.tabStrip.Location = new System.Drawing.Point(7, 28);
			this.tabStrip.Name = "advancedTabStrip1";
			this.tabStrip.SelectedTabIndex = -1;
			this.tabStrip.SelectedTabItem = null;
			this.tabStrip.Size = new System.Drawing.Size(225, 25);
			this.tabStrip.TabIndex = 7;
			this.tabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Panel;
			this.tabStrip.Text = "advancedTabStrip1";
			this.topSeparatorPanel.BackColor = System.Drawing.Color.Transparent;
			this.topSeparatorPanel.Location = new System.Drawing.Point(-10, 270);
			this.topSeparatorPanel.Size = new System.Drawing.Size(280, 7);
			this.topSeparatorPanel.Dock = DockStyle.Top;
			this.replaceSeparatorPanel.BackColor = System.Drawing.Color.Transparent;
			this.replaceSeparatorPanel.Location = new System.Drawing.Point(-10, 270);
			this.replaceSeparatorPanel.Size = new System.Drawing.Size(280, 7);
			this.replaceSeparatorPanel.Dock = DockStyle.Top;
			this.bottomSeparatorPanel.BackColor = System.Drawing.Color.Transparent;
			this.bottomSeparatorPanel.Location = new System.Drawing.Point(-10, 270);
			this.bottomSeparatorPanel.Size = new System.Drawing.Size(280, 7);
			this.bottomSeparatorPanel.Dock = DockStyle.Top;
			this.mainBorderedPanel.BackColor = System.Drawing.Color.Transparent;
			this.mainBorderedPanel.Controls.Add(this.optionsGroupBox);
			this.mainBorderedPanel.Controls.Add(this.topSeparatorPanel);
			this.mainBorderedPanel.Controls.Add(this.replacePanel);
			this.mainBorderedPanel.Controls.Add(this.replaceSeparatorPanel);
			this.mainBorderedPanel.Controls.Add(this.lookInPanel);
			this.mainBorderedPanel.Controls.Add(this.bottomSeparatorPanel);
			this.mainBorderedPanel.Controls.Add(this.findWhatPanel);
			this.mainBorderedPanel.Location = new System.Drawing.Point(12, 53);
			this.mainBorderedPanel.Name = "advancedMainBorderedPanel1";
			this.mainBorderedPanel.Padding = new System.Windows.Forms.Padding(1);
			this.mainBorderedPanel.Size = new System.Drawing.Size(220, 223);
			this.mainBorderedPanel.TabIndex = 8;
			this.buttonPanel.Controls.Add(this.replaceButton);
			this.buttonPanel.Controls.Add(this.findAllButton);
			this.buttonPanel.Controls.Add(this.findNextButton);
			this.buttonPanel.Controls.Add(this.replaceAllButton);
			this.buttonPanel.Location = new System.Drawing.Point(12, 279);
			this.buttonPanel.Dock = DockStyle.Bottom;
			this.buttonPanel.Margin = new System.Windows.Forms.Padding(0);
			this.buttonPanel.Padding = new System.Windows.Forms.Padding(0);
			this.buttonPanel.Name = "panel1";
			this.buttonPanel.Size = new System.Drawing.Size(220, 70);
			this.buttonPanel.TabIndex = 4;
			base.ClientSize = new System.Drawing.Size(245, 310);
			this.MinimumSize = new System.Drawing.Size(245, 310);
			this.MaximumSize = new System.Drawing.Size(245, 400);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.panelPadding = new Padding(0);
			base.Controls.Add(this.buttonPanel);
			base.Controls.Add(this.mainBorderedPanel);
			base.Controls.Add(this.tabStrip);
			this.Name = "FindPanel";
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.findWhatPanel.ResumeLayout(false);
			this.findWhatPanel.PerformLayout();
			this.replacePanel.ResumeLayout(false);
			this.replacePanel.PerformLayout();
			this.lookInPanel.ResumeLayout(false);
			this.lookInPanel.PerformLayout();
			this.optionsGroupBox.ResumeLayout(false);
			this.optionsGroupBox.PerformLayout();
			((ISupportInitialize)this.replaceAllButton).EndInit();
			((ISupportInitialize)this.findAllButton).EndInit();
			((ISupportInitialize)this.replaceButton).EndInit();
			((ISupportInitialize)this.findNextButton).EndInit();
			this.mainBorderedPanel.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		
		
		
		

		/// <summary>
		/// The setter only changes layout: 310/40/200 px for the form, button panel and main panel
		/// in find mode, and 400/70/260 px in replace mode. The getter ignores visibility and reads
		/// the selected tab, so the two can differ until the tab handler runs.
		/// </summary>
		private bool ReplaceMode
		{
			set
			{
				replacePanel.Visible = value;
				bool flag;
				if (!value)
				{
					this.replaceSeparatorPanel.Visible = (flag = (this.replaceButton.Visible = (this.replaceAllButton.Visible = false)));
					this.buttonPanel.Height = 40;
					this.Height = 310;
					this.mainBorderedPanel.Height = 200;
					return;
				}
				this.replaceSeparatorPanel.Visible = (flag = (this.replaceButton.Visible = (this.replaceAllButton.Visible = true)));
				this.buttonPanel.Height = 70;
				this.Height = 400;
				this.mainBorderedPanel.Height = 260;
			}
			get
			{
				return this.tabStrip.SelectedTabIndex == 1;
			}
		}
		
		
		

		
		/// <summary>
		/// Setting this selects a tab. The layout change then happens through
		/// TabStrip_SelectedTabChanged, not directly here.
		/// </summary>
		public bool ReplaceTabSelected
		{
			set
			{
				if (value)
				{
					this.tabStrip.SelectedTabIndex = 1;
					return;
				}
				this.tabStrip.SelectedTabIndex = 0;
			}
			get
			{
				return ReplaceMode;
			}
		}
		
		
		/// <summary>
		/// Changes only the direct children of container, not controls nested deeper.
		/// </summary>
		private void SetChildrenEnabled(Control container,bool enabled)
		{
			foreach (Control control in container.Controls)
			{
				control.Enabled = enabled;
			}
		}
		
		/// <summary>
		/// Rebuilds the look-in choices from the editor state. Example: an active editor with a
		/// 5-character selection and three open EditorsPanels give items [current doc, selection,
		/// all open], modeList [Document, Selection, All] and a default index of 1. With no active
		/// editor and one open panel, modeList stays empty and searching is disabled.
		/// </summary>
		private void UpdateLookInOptions()
		{
			String str = this.lookInComboBox.Text;
			List<FindPlace> modeList = new List<FindPlace>();
			List<String> items = new List<String>();
			EditorsPanel editorsPanel = BuilderManager.Instance.CurrentEditor;
			int index=0;
			if (editorsPanel != null)
			{
				items.Add(Charting.Localization2.Translate("builder.findform.current_doc"));
				modeList.Add(FindPlace.Document);
				index = items.Count-1;
			}
			if (editorsPanel != null)
			{
				EditorPanel editor = editorsPanel.Editor;
				if (editor != null && editor.HasSelection)
				{
					items.Add(Charting.Localization2.Translate("builder.findform.selection"));
					modeList.Add(FindPlace.Selection);
					int num;
					int num2;
					editor.GetSelectionRange(out num, out num2);
					if (Math.Abs(num - num2) >= 1)
					{
						index = items.Count-1;
					}
				}
			}
			// Counts EditorsPanel instances among the main dock panels. "All open" is offered only
			// when there are at least two.
			List<EditorsPanel> list = new List<EditorsPanel>();
			Charting.AppContext context = Charting.AppContext.Instance;
			int num3 = 0;
			while (context != null && num3 < context.MainDockPanel.Panels.Count)
			{
				EditorsPanel panel = context.MainDockPanel.PanelList[num3] as EditorsPanel;
				if (panel != null)
				{
					list.Add(panel);
				}
				num3++;
			}
			if (list.Count > 1)
			{
				items.Add(Charting.Localization2.Translate("builder.findform.all_open"));
				modeList.Add(FindPlace.All);
			}
			// The combo is refilled only when the translated item texts differ from what it
			// already shows. This keeps the user's current choice when nothing changed.
			if (modeList.Count > 0)
			{
				var streamIsSame = true;
				if (this.lookInComboBox.Items.Count != items.Count)
					streamIsSame = false;
				else for(int i=0;i<this.lookInComboBox.Items.Count;i++)
				{
					if(items.Count <= i || items[i].ToString() != this.lookInComboBox.Items[i].ToString())
					{
						streamIsSame = false;
						break;
					}
				}
				if(!streamIsSame)
				{
					this.lookInComboBox.Items.Clear();
					this.lookInComboBox.Items.AddRange(items.ToArray());
					this.lookInComboBox.Tag = modeList;
					// Keeps the previous choice if its text still exists; otherwise it selects the
					// default index worked out above.
					if(this.lookInComboBox.Items.Contains(str))
						this.lookInComboBox.Text = str;
					else if(this.lookInComboBox.Items.Count>0)
						lookInComboBox.Text = lookInComboBox.Items[index].ToString();
				}
				this.SetSearchEnabled(true);
				return;
			}
			this.SetSearchEnabled(false);
		}

		/// <summary>
		/// Records the find text unless it equals the combo's first item. Example: item 0 is "foo"
		/// and the text is "bar", so "bar" is inserted at index 0 and appended to FindHistory; if
		/// the text is "foo", nothing is added. The replace text is recorded for every sender
		/// except findNextButton, so pressing Enter (sender is the panel) and Find All also record
		/// it.
		/// </summary>
		private void SaveSearchState(object sender)
		{
			if (this.findComboBox.Items.Count == 0 || this.findComboBox.Items[0].ToString() != this.findComboBox.Text)
			{
				this.findComboBox.Items.Insert(0, this.findComboBox.Text);
				// The combo puts new entries first, but the static history appends them at the
				// end. That is why the constructor loads the history in reverse order.
				FindHistory.Add(this.findComboBox.Text);
			}
			if (sender != this.findNextButton)
			{
				if (this.replaceComboBox.Items.Count == 0 || this.replaceComboBox.Items[0].ToString() != this.replaceComboBox.Text)
				{
					this.replaceComboBox.Items.Insert(0, this.replaceComboBox.Text);
					ReplaceHistory.Add(this.replaceComboBox.Text);
				}
			}
			lastMatchCase = this.matchCaseCheckBox.Checked;
			lastWholeWord = this.wholeWordCheckBox.Checked;
			lastSearchUp = this.searchUpCheckBox.Checked;
		}
		
		/// <summary>
		/// replacing is cleared before the search so that FindOptions.Replacing reports a plain
		/// find to BuilderManager. If the search throws, the panel closes with CloseReason.cross.
		/// </summary>
		internal void FindNext_Click(object sender, System.EventArgs e)
		{
			this.SaveSearchState(sender);
			replacing = false;
			try
			{
				BuilderManager.Instance.FindText(this.findComboBox.Text, this);
				this.findNextButton.Focus();
			}
			catch (Exception)
			{
				base.ClosePanel(CloseReason.cross);
			}
		}
		
		/// <summary>
		/// Passes both combo texts to BuilderManager, which reads the options from this panel. If
		/// that call throws, the form closes.
		/// </summary>
		private void Replace_Click(object sender, System.EventArgs e)
		{
			try
			{
				BuilderManager.Instance.ReplaceNext(this.findComboBox.Text, this.replaceComboBox.Text, this);
				this.replaceButton.Focus();
			}
			catch (Exception)
			{
				base.Close();
			}
		}
		
		private void ReplaceAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				BuilderManager.Instance.ReplaceAll(this.findComboBox.Text, this.replaceComboBox.Text, this);
			}
			catch (Exception)
			{
				base.Close();
			}
		}
		
		/// <summary>
		/// Saves the state and clears replacing, like Find Next, but calls FindAllText. If that
		/// call throws, the form closes.
		/// </summary>
		private void FindAll_Click(object sender, System.EventArgs e)
		{
			this.SaveSearchState(sender);
			replacing = false;
			try
			{
				BuilderManager.Instance.FindAllText(this.findComboBox.Text, this);
			}
			catch (Exception)
			{
				base.Close();
			}
		}
		
		bool FindOptions.MatchCase
		{
			get
			{
				return (bool)this.matchCaseCheckBox.Checked;
			}
		}
		
		bool FindOptions.WholeWord
		{
			get
			{
				return (bool)this.wholeWordCheckBox.Checked;
			}
		}
		
		bool FindOptions.SearchUp
		{
			get
			{
				return (bool)this.searchUpCheckBox.Checked;
			}
		}
		
		[Obsolete("Юзайте проперти FindPlace")]
		bool FindOptions.SelectionOnly
		{
			get
			{
				return (this as FindOptions).FindPlace == FindPlace.Selection;
			}
		}
		
		/// <summary>
		/// Maps the combo's selected position to the FindPlace list stored in its Tag by
		/// UpdateLookInOptions. It returns Document when nothing is selected, when Tag holds no
		/// list, or when the index is past the end of the list.
		/// </summary>
		FindPlace FindOptions.FindPlace
		{
			get
			{
				int selectedIndex = this.lookInComboBox.SelectedIndex;
				List<FindPlace> list = this.lookInComboBox.Tag as List<FindPlace>;
				if (selectedIndex <= -1 || list == null || list.Count <= selectedIndex)
				{
					return FindPlace.Document;
				}
				return list[selectedIndex];
			}
		}
		bool FindOptions.Replacing
		{
			get
			{
				return this.replacing;
			}
		}
		
		bool FindOptions.FindAll
		{
			set
			{
				
			}
			get
			{
				
				return true;
			}
		}
		
		
		
		/// <summary>
		/// This constant is also returned by PanelName through ToString.
		/// </summary>
		public override string ToString()
		{
			return "BUILDERFINDPANEL";
		}

		public String PanelName		
		{
			get {return ToString();}			
		}
		
		/// <summary>
		/// Returns a new empty list on each call, so the panel adds no hotkeys of its own.
		/// </summary>
		public List<ActionInfo> PanelHotKeys			{
			get {return new List<ActionInfo>();}
		}
		
		/// <summary>
		/// Despite its name, this handler forwards the key event to BuilderManager's HandleKeyDown,
		/// and only when a manager instance exists.
		/// </summary>
		public void Panel_KeyUp(Object sender,KeyEventArgs e)
		{
			if(BuilderManager.Instance!=null)
				BuilderManager.Instance.HandleKeyDown(sender,e);
		}
		
		/// <summary>
		/// Return runs Find Next with the panel as sender and is not passed to the base class.
		/// Every other key goes to base.OnKeyDown.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				this.FindNext_Click(this,EventArgs.Empty);
				return;
			}
			base.OnKeyDown(e);
		}
		
		public void ReloadScopeOptions()
		{
			this.UpdateLookInOptions();
		}
		
		/// <summary>
		/// Controls are switched only when Utils.IsWinOS returns true; otherwise enabled is ignored
		/// and the controls keep their state.
		/// </summary>
		internal void SetSearchEnabled(bool enabled)
		{
			if (Utils.IsWinOS())
			{
				this.SetChildrenEnabled(this.optionsGroupBox,enabled);
				this.findNextButton.Enabled = enabled;
				this.findAllButton.Enabled = enabled;
				this.replaceButton.Enabled = enabled;
				this.replaceAllButton.Enabled = enabled;
			}
		}
	}
}
