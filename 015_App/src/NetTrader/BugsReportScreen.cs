/*
 * A feedback dialog where the user picks a report type (bug, request or question), writes a
 * comment and attaches images, either loaded from files or captured from the screen around the
 * form. Attachments are rows of AttachedImage in a two-column table whose second column is a
 * remove button, and the panel holding it resizes to fit up to five rows. On Send, the comment and
 * all non-null images go to the report service, and its callback shows the result on the UI
 * thread. The constructor registers a theme listener that OnClosed removes, and two static helpers
 * open the form with a preselected type or a prefilled event log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RssManagement;
using HotKeys;
using OrderEntry;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;

using Ui2;

using QuickTables;

using AccountsPanel;

using Calendar;

using Localization;

using AppSettings;
using Contracts;
using System.Text;

namespace NetTrader
{
	/// <summary>
	/// Window for sending bug reports
	/// </summary>
	[ControlName("BugsReportScreen")]
	public class BugsReportScreen : AdvancedForm, LanguageSupport, ThemeSupport
	{
		#region Properties
		/// <summary>
		/// Feedback type
		/// </summary>
		public string Title 
		{
			get
			{
				return type;
			}

			// Setting the title also sets the window caption, so the caption follows the selected
			// report type and is reused as the caption of the result message.
			set
			{
				type = value;
				this.Text = type;
			}
		}
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Constructor
		/// </summary>
		public BugsReportScreen()
		{
			attachedFiles = new QuickTable2();
			// Screenshot labels are numbered from 1 and the number only advances when a capture
			// succeeds.
			screenCounter = 1;
            separatorTop = new AdvancedPanel();
            separatorBottom = new AdvancedPanel();

            // BringToFront keeps the two buttons drawn above controls added later in the
            // constructor.
            AutoScaleMode = AutoScaleMode.None;
			InitializeComponent();
			this.okButton.BringToFront();
			this.cancelButton.BringToFront();

            // Both separators are 2 pixels high and 600 wide, wider than the 445-pixel client
            // area, so they span the whole form; one sits under the type combo and one above the
            // attach button.
            separatorTop.Size = new Size(600, 2);
            separatorTop.Location = new Point(0, 58);
            separatorBottom.Size = new Size(600, 2);
            separatorBottom.Location = new Point(0, 300);

            Controls.Add(separatorTop);
            Controls.Add(separatorBottom);
	
			// These override the designer's single-line, 20-pixel-high setup of the comment box.
			this.commentText.Multiline = true;
			this.commentText.Height = 200;
			Localize();
		
			// The header row is built from a placeholder AttachedImage with no image or path; its
			// constructor still takes one id from the shared counter.
			attachedFiles.addHeaderRow(new AttachedImage(null, null), null);
			attachedFiles.Dock = DockStyle.Fill;
			attachedFiles.sizeMode = GridSizeMode.Compact;
			attachedFiles.selectionMode = QuickTables.SelectionMode.None;
			attachedFiles.HeaderVisible = false;
			attachedFiles.isCheckboxesActive = false;
            // The button in the second column raises AfterButton, which removes that row.
            attachedFiles.AfterButton += new QuickTable2.CellButtonHandler(Table_OnRightClicked);

            this.tablePanel.Controls.Add(attachedFiles);
            // The handler is kept in a field so OnClosed can remove the same instance; calling
            // ThemeChanged at once applies the current palette.
            ThemeManager.Current2().AddListener(themeChangedHandler = new ThemeChangedHandler(ThemeChanged));
            ThemeChanged();

            ToolStripMenuItem makeScreenShotMenuItem = new ToolStripMenuItem(Localizer.GetString("screen.bugreport.makeScrShot"));
            makeScreenShotMenuItem.Click += new EventHandler(MakeScreenShotButton_OnClick);
            ToolStripMenuItem attachFileMenuItem = new ToolStripMenuItem(Localizer.GetString("screen.bugreport.attach"));
            attachFileMenuItem.Click += new EventHandler(LoadButton_OnClick);

            // A plain click on the main part opens the file dialog directly, while the drop-down
            // offers attaching a file or taking a screenshot; this replaces the designer's
            // AutoExpandOnClick setting.
            loadButton.SplitButton = true;
            loadButton.AutoExpandOnClick = false;
            loadButton.Click += new EventHandler(LoadButton_OnClick);
            loadButton.DropDownItems.Add(attachFileMenuItem);
            loadButton.DropDownItems.Add(makeScreenShotMenuItem);
        }
		#endregion
		
		#region Methods

        /// <summary>
        /// Each call appends the three combo items and subscribes the selection handler; setting
        /// SelectedIndex to 0 raises that handler, so Title becomes the bug caption.
        /// </summary>
        public void Localize()
        {
            commentText.WatermarkText = Localizer.GetString("screen.bugreport.<comments>");
            this.Text = Localizer.GetString("screen.bugreport.help_bug");
            this.feedbackTypeCombo.Items.Add(new ComboItem(Localizer.GetString("screen.bugreport.help_bug"), ReportType.Bug));
            this.feedbackTypeCombo.Items.Add(new ComboItem(Localizer.GetString("screen.bugreport.help_request"), ReportType.Request));
            this.feedbackTypeCombo.Items.Add(new ComboItem(Localizer.GetString("screen.bugreport.help_question"), ReportType.Question));
            feedbackTypeCombo.SelectedIndexChanged += FeedbackTypeCombo_SelectedIndexChanged;
            feedbackTypeCombo.SelectedIndex = 0;
            this.okButton.Text = Localizer.GetString("screen.bugreport.ok");
            this.cancelButton.Text = Localizer.GetString("screen.bugreport.cancel");
            this.feedbackLabel.Text = Localizer.GetString("screen.bugreport.type");
            this.commentLabel.Text = Localizer.GetString("screen.bugreport.comments");
			this.loadButton.Text = Localizer.GetString("screen.bugreport.attach");
            ToolTipHelper.ToolTipService().SetToolTip(
                this.okButton,
                Localizer.GetString("screen.bugreport.clickToSendReport"),
                false,
                false
            );

            ToolTipHelper.ToolTipService().SetToolTip(
				this.commentText,
				Localizer.GetString("screen.bugreport.WriteCommentsToDecribeBug"),
				false,
				false
			);
        }

        /// <summary>
        /// Reapplies palette colours to the separators, form and table, and swaps new remove icons
        /// into existing attachment rows.
        /// </summary>
        public void ThemeChanged()
		{
            separatorTop.Appearance.SetEdgeColor(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
            separatorTop.Appearance.Color = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;
            separatorBottom.Appearance.SetEdgeColor(ThemeManager.Current2().ThemePalette.Window_SeparatorTopColor);
            separatorBottom.Appearance.Color = ThemeManager.Current2().ThemePalette.Window_SeparatorBottomColor;

            this.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

			Image removeIconNormal = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			Image removeIconOver = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);

			commentText.ThemeChanged();
			if (attachedFiles != null)
			{
				attachedFiles.ThemeChanged();
				foreach (TreeRow row in attachedFiles.table)
				{
					row.BackColour = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
					// Only rows that have an item and already carry a customizer in the remove
					// column, as set by changeRowLooks, get the new icons.
					if (row.item != null && row.cells[1].cellCustomizer != null)
					{
						row.cells[1].cellCustomizer.imNormal = removeIconNormal;
						row.cells[1].cellCustomizer.imOver = removeIconOver;
					}
				}

				// The chained assignment gives the panel and every table background the same
				// window colour so the table blends into the form.
				this.tablePanel.BackColor = attachedFiles.backColor = attachedFiles.rowBackColor = attachedFiles.altRwBackColor = attachedFiles.headerBackColor =
					ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			}
		}

		/// <summary>
		/// load button click event handler
		/// </summary>
		private void LoadButton_OnClick(object sender, EventArgs e)
		{
			// Several files can be chosen; each one is handled in its own try block, so a file
			// that fails to load is skipped and the rest are still added.
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.CheckFileExists = true;
			openFileDialog.Filter = 
                "Images(*.png, *.jpg, *.jpeg, *.bmp, *.tif, *.tiff)|*.png;*.jpg;*.jpeg;*.tif;*.tiff;*.bmp|All files (*.*)|*.*";
			openFileDialog.Multiselect = true;

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				foreach (string fileName in openFileDialog.FileNames)
				{
					try
					{
						Image img = Image.FromFile(fileName);
						if (img == null)
							continue;

						// A file whose path is already in the table is not added twice;
						// screenshots store their label as the path, so they never match a real
						// file.
						if (attachedFiles.table.Find(delegate(TreeRow m)
							{
								return (m.item as AttachedImage).path == fileName;
							}) != null)
							continue;

						AttachedImage screenShot = new AttachedImage(img, fileName);
						attachedFiles.addRow(screenShot);
						changeRowLooks(screenShot.Owner);
					}
					catch
					{ }
				}
			}

			// Runs even when the dialog is cancelled, which simply keeps the current size.
			updateTableSize();
		}

		private void MakeScreenShotButton_OnClick(object sender, EventArgs e)
		{
			try
			{
				// The capture area extends 50 pixels beyond the form on every side: a form at
				// (300, 200) sized 445 by 440 gives the rectangle (250, 150, 545, 540); the image
				// arrives through screenShotTaken.
				Point loc = Location;
				loc.Y -= 50;
				loc.X -= 50;
				ImageExporter.CaptureScreen(screenShotTaken, new Rectangle(loc.X, loc.Y, Width + 100, Height + 100), Size.Empty, null);
			}
			catch
			{}
		}

		private void commentText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				this.commentText.Focus();
		}

		/// <summary>
		/// A null selection does nothing, and a value outside the three cases leaves the title
		/// unchanged.
		/// </summary>
		private void FeedbackTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboItem item = feedbackTypeCombo.SelectedItem as ComboItem;
			if (item == null)
				return;

			ReportType value = (ReportType)item.value;
			switch (value)
			{
				case ReportType.Bug:
					Title = Localizer.GetString("screen.bugreport.help_bug");
					break;

				case ReportType.Request:
					Title = Localizer.GetString("screen.bugreport.help_request");
					break;

				case ReportType.Question:
					Title = Localizer.GetString("screen.bugreport.help_question");
					break;
			}
			Refresh();
		}

        /// <summary>
        /// Unregisters the theme listener added in the constructor so the theme manager no longer
        /// calls into the closed form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ThemeManager.Current2().RemoveListener(themeChangedHandler);
            base.OnClosed(e);
        }

        private void okButton_OnClick(object sender, EventArgs e)
		{
			// Blank tooltips clear the ones set on the buttons before the form goes away.
			ToolTipHelper.ToolTipService().SetToolTip(okButton, "", false, false);
            ToolTipHelper.ToolTipService().SetToolTip(cancelButton, "", false, false);

            // Sending is blocked only when there are no attachments and the comment is empty;
            // either one alone is enough to send.
            if (attachedFiles == null || attachedFiles.table.Count == 0)
			{
				if (this.commentText.Text == "")
				{
					AdvancedMessageBox.ShowWithOptions(Localizer.GetString("screen.bugreport.emptyreport"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Exclamation, true, null, null, true);
					this.commentText.Focus();
					return;
				}
			}
			
			List<Image> attachedList = new List<Image>();
			foreach (TreeRow row in attachedFiles.table)
			{
				// Rows whose image is null are skipped, so only real pictures are sent.
				if ((row.item as AttachedImage).pic != null)
					attachedList.Add((row.item as AttachedImage).pic);
			}

			// The subject is the selected type value, then the current short date and short time,
			// separated by spaces; the form closes straight after the request is made, without
			// waiting for the callback.
			ReportService.Instance().CreateBugReport(
               (feedbackTypeCombo.SelectedItem as ComboItem).value?.ToString() + " " + Utils.CurrentTimeBB().ToShortDateString() + " "
               + Utils.CurrentTimeBB().ToShortTimeString(), this.commentText.Text, attachedList.ToArray(), new ReportCallback(ReportCreated));
			
			this.Close();
		}

		/// <summary>
		/// report created callback
		/// </summary>
		/// <param name="table"></param>
		private void ReportCreated(Hashtable table)
		{
            // The callback may run off the UI thread, so it re-posts itself through BeginInvoke
            // before showing the result.
            if (InvokeRequired)
            {
                this.BeginInvoke(new ReportCallback(ReportCreated), new object[] { table });
                return;
            }

			ReportSender.ShowReportResult(table, Localizer.GetString("screen.bugreport.thankYou"), Title);
		}

		private void cancelButton_OnClick(object sender, EventArgs e)
		{
            ToolTipHelper.ToolTipService().SetToolTip(okButton, "", false, false);
            ToolTipHelper.ToolTipService().SetToolTip(cancelButton, "", false, false);

            this.Close();
		}

		private void Table_OnRightClicked(GridItem item, int index)
		{
			// Row ids come from AttachedImage's shared counter, so each row has a distinct id for
			// removal.
			attachedFiles.removeRowById(item.ItemId);
			
			updateTableSize();
		}

		#region Images
		/// <summary>
		/// make row show the remove icon
		/// </summary>
		/// <param name="rwo"></param>
		private void changeRowLooks(TreeRow rwo)
		{
			// Gives the second cell the normal and hover remove icons so it shows as a clickable
			// remove button.
			CellFormat mtrx = new CellFormat();
			mtrx.imNormal = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
			mtrx.imOver = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			mtrx.currency = 174;
			rwo.cells[1].cellCustomizer = mtrx;
			rwo.BackColour = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			rwo.cells[1].customizerOnOfeOnly = false;
		}

		/// <summary>
		/// Adds a taken screenshot to the attachments
		/// </summary>
		/// <param name="im">Picture</param>
		/// <param name="text"></param>
		private void screenShotTaken(Image im, string text)
		{
			try
			{
				if (im != null)
				{
					// The label, the localized screenshot word plus the counter, serves as the
					// row's path and as its displayed name.
					AttachedImage screenShot = new AttachedImage(im, Localizer.GetString("screen.bugreport.screenshot") + " "
						+ screenCounter.ToString());
					screenCounter ++;
					attachedFiles.addRow(screenShot);
					changeRowLooks(screenShot.Owner);
					updateTableSize();
				}
			}
			catch
			{}
		}
		#endregion

		/// <summary>
		/// Height is min(count, 5) × rowHeight + 1: with a row height of 20, three rows give 61 and
		/// eight give 101. An empty table gives 1, which hides the panel. The client height becomes
		/// 405 plus the panel height plus a 10-pixel margin when visible, so three rows give 476
		/// and none gives 406.
		/// </summary>
		private void updateTableSize()
		{
			tablePanel.Height = (attachedFiles.table.Count > 5 ? 5 : attachedFiles.table.Count) * attachedFiles.rowHeight
				+ 1;
			tablePanel.Visible = tablePanel.Height > 1;
            ClientSize = new Size(ClientSize.Width, 405 + tablePanel.Height + (tablePanel.Visible ? 10 : 0));
            tablePanel.BringToFront();
        }
        #endregion
        #region Statics
		/// <summary>
		/// Shows bug reports and opens it with message
		/// </summary>
		public static void ShowForType(ReportType screenTYpe)
		{
			// Shows the form modelessly; selecting the value through the helper is what sets the
			// matching title.
			BugsReportScreen ctl = new BugsReportScreen();
			ComboHelper.SelectValue(ctl.feedbackTypeCombo, screenTYpe);
			ctl.Show();
			ctl.BringToFront();
		}

		/// <summary>
		/// A null list opens nothing; any exception while building the text is swallowed and no
		/// form is shown.
		/// </summary>
		public static void ShowEvents(List<EventRecord> events)
		{
			if (events == null)
				return;

			try
			{
				BugsReportScreen ctl = new BugsReportScreen();
				ComboHelper.SelectValue(ctl.feedbackTypeCombo, ReportType.Bug);
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < events.Count; i++)
				{
					builder.AppendLine(" *** Event ***");
					// ToUniversalTime converts local or unspecified times and leaves times already
					// marked UTC unchanged.
					builder.AppendLine("Time (UTC): " + events[i].DateTime.ToUniversalTime().ToString());
					builder.AppendLine("Type: " + events[i].getEventType(null));
					builder.AppendLine("Action: " + events[i].Message);
					builder.AppendLine("Comment: " + events[i].getComment(AppContext2.AppContext.CurrentUser().GetSettings(), AppContext2.AppContext.CurrentUser().Profile.DCache));
					builder.AppendLine("");
				}
				ctl.commentText.Text = builder.ToString();
                ctl.Show();
				ctl.BringToFront();
				// Selects the first characters of the text, as many as the localized comments
				// label has.
				ctl.commentText.SelectionStart = 0;
				ctl.commentText.SelectionLength = Localizer.GetString("screen.bugreport.comments").Length;
            }
			catch
			{}
		}
        #endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.okButton = new AdvancedButton();
			this.loadButton = new AdvancedButton();
			this.feedbackTypeCombo = new AdvancedComboBox();
			this.commentText = new AdvancedTextBox();
			this.commentLabel = new AdvancedLabel();
			this.feedbackLabel = new AdvancedLabel();
			this.cancelButton = new AdvancedButton();
			this.tablePanel = new Panel();
			((ISupportInitialize)(this.okButton)).BeginInit();
			((ISupportInitialize)(this.loadButton)).BeginInit();
			((ISupportInitialize)(this.cancelButton)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.AccessibleRole = AccessibleRole.PushButton;
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.okButton.BackColor = Color.Transparent;
			this.okButton.Checked = false;
			this.okButton.Cursor = Cursors.Hand;
			this.okButton.DialogResult = DialogResult.None;
			this.okButton.Image = null;
			this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.okButton.Location = new Point(222, 275);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(98, 25);
			this.okButton.TabIndex = 3;
			this.okButton.TabStop = true;
			this.okButton.AdvancedButtonStyle = AdvancedButtonStyle.Primary;
			this.okButton.Text = "Send";
			this.okButton.Click += new EventHandler(this.okButton_OnClick);
			// 
			// loadButton
			// 
			this.loadButton.Checked = false;
			this.loadButton.Cursor = Cursors.Default;
			this.loadButton.DialogResult = DialogResult.None;
			this.loadButton.Image = null;
			this.loadButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.loadButton.Location = new Point(18, 310);
			this.loadButton.Name = "loadButton";
			this.loadButton.Size = new Size(200, 21);
			this.loadButton.TabIndex = 1221;
			this.loadButton.Text = "Attach Image";
			this.loadButton.AdvancedButtonStyle = AdvancedButtonStyle.Default;
			this.loadButton.ShowSubItems = true;
			this.loadButton.AutoExpandOnClick = true;
			// 
			// tablePanel
			// 
			this.tablePanel.Location = new Point(14, 340);
			this.tablePanel.Name = "tablePanel";
			this.tablePanel.Size = new Size(246, 19);
			this.tablePanel.Visible = false;
			// 
			// feedbackTypeCombo
			// 
			this.feedbackTypeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.feedbackTypeCombo.DroppedDown = false;
			this.feedbackTypeCombo.Location = new Point(20, 27);
			this.feedbackTypeCombo.MaxDisplayedItems = 10;
			this.feedbackTypeCombo.MaxDropDownWidth = 400;
			this.feedbackTypeCombo.MinDropDownWidth = 20;
			this.feedbackTypeCombo.Name = "advancedComboBox1";
			this.feedbackTypeCombo.SelectedIndex = -1;
			this.feedbackTypeCombo.SelectedItem = null;
			this.feedbackTypeCombo.Size = new Size(200, 21);
			this.feedbackTypeCombo.TabIndex = 1219;
			this.feedbackTypeCombo.UseVisualStyleBackColor = true;
			// 
			// commentText
			// 
			this.commentText.AutoCompleteSource = AutoCompleteSource.None;
			this.commentText.BackColor = Color.Transparent;
			this.commentText.Location = new Point(20, 87);
			this.commentText.MaxLength = 32767;
			this.commentText.Multiline = false;
			this.commentText.Name = "commentText";
			this.commentText.PasswordChar = '\0';
			this.commentText.ReadOnly = false;
			this.commentText.ScrollBars = ScrollBars.Vertical;
			this.commentText.SelectionLength = 0;
			this.commentText.SelectionStart = 0;
			this.commentText.Size = new Size(400, 20);
			this.commentText.TabIndex = 1218;
			this.commentText.WordWrap = true;
			// 
			// commentLabel
			// 
			this.commentLabel.Location = new Point(18, 65);
			this.commentLabel.Name = "advLabel2";
			this.commentLabel.Size = new Size(290, 20);
			this.commentLabel.TabIndex = 4;
			this.commentLabel.Text = "Comment:";
			this.commentLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.commentLabel.WordWrap = true;
			// 
			// feedbackLabel
			// 
			this.feedbackLabel.Location = new Point(18, 4);
			this.feedbackLabel.Name = "advLabel18";
			this.feedbackLabel.Size = new Size(371, 17);
			this.feedbackLabel.TabIndex = 0;
			this.feedbackLabel.Text = "Feedback type:";
			this.feedbackLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.feedbackLabel.WordWrap = true;
			// 
			// cancelButton
			// 
			this.cancelButton.AccessibleRole = AccessibleRole.PushButton;
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cancelButton.BackColor = Color.Transparent;
			this.cancelButton.Checked = false;
			this.cancelButton.Cursor = Cursors.Hand;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Image = null;
			this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.cancelButton.Location = new Point(325, 275);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(98, 25);
			this.cancelButton.StandartContextMenuBehaviour = false;
			this.cancelButton.TabIndex = 2;
			this.cancelButton.TabStop = true;
			this.cancelButton.AdvancedButtonStyle = AdvancedButtonStyle.Secondary;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new EventHandler(this.cancelButton_OnClick);
			// 
			// BugsReportScreen
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.ClientSize = new Size(445, 405);
			this.Controls.Add(this.loadButton);
			this.Controls.Add(this.tablePanel);
			this.Controls.Add(this.feedbackTypeCombo);
			this.Controls.Add(this.commentText);
			this.Controls.Add(this.commentLabel);
			this.Controls.Add(this.feedbackLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.Name = "BugsReportScreen";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Bug Report";
			((ISupportInitialize)(this.okButton)).EndInit();
			((ISupportInitialize)(this.loadButton)).EndInit();
			((ISupportInitialize)(this.cancelButton)).EndInit();
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Backing value for Title.
        /// </summary>
        private string type;
        private QuickTable2 attachedFiles;
        /// <summary>
        /// Number given to the next screenshot.
        /// </summary>
        private int screenCounter;
        private ThemeChangedHandler themeChangedHandler;
        private AdvancedPanel separatorTop;
        private AdvancedPanel separatorBottom;
        private IContainer components = null;
        private AdvancedButton okButton;
        private AdvancedButton cancelButton;
        private AdvancedLabel feedbackLabel;
        private AdvancedLabel commentLabel;
        private AdvancedTextBox commentText;
        private AdvancedButton loadButton;
        private AdvancedComboBox feedbackTypeCombo;
        private Panel tablePanel;
    }
}

namespace NetTrader
{
	/// <summary>
	/// The class that represents the files you can attach when sending bug reports
	/// </summary>
	public class AttachedImage : ItemBase, IQuickTableItem
	{
		#region Variables

		/// <summary>
		/// Static counter for the row ids
		/// </summary>
		private static int iCounter = 0;

		/// <summary>
		/// Column parameters
		/// </summary>
		private static ColumnParams[] trp = new ColumnParams[]{new ColumnParams("Filename", 200, ColumnAlignment.LEFT, false, true, false, false, false, 0,30, ColumnFormat.NONE,true),
                                                                                       new ColumnParams("Remove", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0,30, ColumnFormat.NONE,true)};

		/// <summary>
		/// Image sent with the report; null for the header placeholder.
		/// </summary>
		internal Image pic;
		/// <summary>
		/// Full file path for loaded files or the label for screenshots; it drives the duplicate
		/// check and the name column.
		/// </summary>
		internal string path;
		private string id;
		#endregion

        #region Properties
        /// <summary>
        /// Row id
        /// </summary>
        public string ItemId
        {
            get
            {
                return id;
            }
        }
        #endregion

        /// <summary>
        /// Ids are the counter's value before increment, so the first instance gets "0".
        /// </summary>
        public AttachedImage(Image im, String name)
			: base(null)
		{
			this.pic = im;
			this.path = name;
			this.id = (iCounter++).ToString();
		}

		#region IQuickTableItem Members

		public int ColumnCount()
		{
			return trp.Length;
		}

        public void addItemListener(IItemListener listener)
        { }

        public void removeItemListener(IItemListener listener)
        { }

        /// <summary>
        /// Column 0 shows only the file-name part of the path, and a label without separators comes
        /// back unchanged; the remove column has no text. A path that makes GetFileName throw is
        /// reported through ProcessException and shown as an empty string.
        /// </summary>
        public object getValue(int column)
		{
			try
			{
				switch (column)
				{
					case 0:
						return Path.GetFileName(path);

					case 1:
						return "";

					default:
						return "";
				}
			}
			catch (Exception e)
			{
				Utils.ProcessException(e);
				return "";
			}
		}

		public virtual String getColumnLabel(int column, out Object o)
		{

			// A null value, such as for a null path, gives an empty label while still returning
			// the value through o.
			o = getValue(column);
			if (o == null)
				return "";

			return o.ToString();
		}

		/// <summary>
		/// There is no range check: only 0 and 1 are valid, and any other index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			return trp[i];
		}

		#endregion
	}
}
