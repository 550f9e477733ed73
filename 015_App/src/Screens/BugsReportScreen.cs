/*
 * A feedback dialog where the user picks a feedback kind, writes a comment and attaches images,
 * either loaded from disk or captured from the screen, then sends them through the shared mail
 * service. The constructor builds the layout, binds the attachment table to the AttachmentItem
 * column schema, localizes the text and applies the theme. Each attachment is a row of
 * attachmentsTable holding an AttachmentItem with its image, and every add or remove ends in
 * UpdateTableHeight, which resizes the panel and the form. On send, the row images and the comment
 * go to SendSupportReport, whose callback is moved back to the UI thread to show the result.
 * Static helpers open the form preset to a feedback type or prefilled with log events.
 */
using F = System.Collections.Generic;
using MailService = Charting.SmtpMailer;
using ReportSentHandler = Charting.MailSenderCallback;

namespace Screens
{
	[Controls2.ScreenNameAttribute("BugsReportScreen")]
	public partial class BugReportForm : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm
        , ILocalizable
        , Resources.IThemeable
    {
        /// <summary>
        /// Setting Title also sets the window caption. Localize writes Text directly, so the getter
        /// returns only the last value that went through this setter.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                this.Text = title;
            }
        }

        public BugReportForm()
        {
            // These controls and the screenshot counter are created here rather than in
            // InitializeComponent, and they must exist before Localize and ThemeChanged below use
            // them.
            attachmentsTable = new QuickTableControls.QuickTable();
            // Screenshot labels are numbered from 1 for each form.
            screenshotNumber = 1;
            topSeparator = new Controls2.ColoredPanel();
            bottomSeparator = new Controls2.ColoredPanel();
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            InitializeComponent();
            ((System.Windows.Forms.Control)(object)okButton).BringToFront();
            ((System.Windows.Forms.Control)(object)cancelButton).BringToFront();
            ((System.Windows.Forms.Control)(object)topSeparator).Size = new System.Drawing.Size(600, 2);
            ((System.Windows.Forms.Control)(object)topSeparator).Location = new System.Drawing.Point(0, 58);
            ((System.Windows.Forms.Control)(object)bottomSeparator).Size = new System.Drawing.Size(600, 2);
            ((System.Windows.Forms.Control)(object)bottomSeparator).Location = new System.Drawing.Point(0, 300);
            // The separators are added after InitializeComponent, as fixed 600-pixel bars at Y 58
            // and Y 300.
            base.Controls.Add((System.Windows.Forms.Control)(object)topSeparator);
            base.Controls.Add((System.Windows.Forms.Control)(object)bottomSeparator);
            // This overrides the single-line setting made in InitializeComponent before the height
            // is raised to 200.
            commentText.Multiline = true;
            ((System.Windows.Forms.Control)(object)commentText).Height = 200;
            Localize();
            // A dummy item with no image or path supplies the column layout. Its constructor still
            // takes one id from the static counter.
            attachmentsTable.BindTable(new AttachmentItem(null, null), null);
            attachmentsTable.Dock = System.Windows.Forms.DockStyle.Fill;
            attachmentsTable.CellBorder = QuickTableControls.CellBorderStyle2.None;
            attachmentsTable.DisplayMode = QuickTableControls.TableSelectionMode.None;
            attachmentsTable.HeaderVisible = false;
            attachmentsTable.ShowRowBorders = false;
            // Clicks on a row's button cell are routed to OnRemoveButtonClick, which removes that
            // row.
            attachmentsTable.AfterButtonItem += new QuickTableControls.QuickTable.AfterButtonHandler(OnRemoveButtonClick);
            tablePanel.Controls.Add((System.Windows.Forms.Control)(object)attachmentsTable);
            // The theme is applied only after the table is placed in its panel, so the table gets
            // the window colours too.
            ThemeChanged();
            System.Windows.Forms.ToolStripMenuItem obje = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("screen.bugreport.makeScrShot"));
            obje.Click += new System.EventHandler(OnScreenshotClick);
            System.Windows.Forms.ToolStripMenuItem cb = new System.Windows.Forms.ToolStripMenuItem(Charting.Localization2.Translate("screen.bugreport.attach"));
            cb.Click += new System.EventHandler(OnAttachClick);
            // InitializeComponent set auto-expand on, and turning it off here lets a click on the
            // button body open the file dialog directly. The dropdown still offers both attach and
            // screenshot.
            loadButton.AutoExpandOnClick = false;
            ((System.Windows.Forms.Control)(object)loadButton).Click += new System.EventHandler(OnAttachClick);
            loadButton.DropDownItems.Add((System.Windows.Forms.ToolStripItem)(object)cb);
            loadButton.DropDownItems.Add((System.Windows.Forms.ToolStripItem)(object)obje);
        }

        /// <summary>
        /// Each combo entry pairs a translated label with a FeedbackType value. The selection
        /// handler is subscribed before index 0 is set, so the initial selection can already set
        /// Title.
        /// </summary>
        public void Localize()
        {
            commentText.WatermarkText = Charting.Localization2.Translate("screen.bugreport.<comments>");
            this.Text = Charting.Localization2.Translate("screen.bugreport.help_bug");
            ((System.Collections.ArrayList)(object)typeComboBox.Items).Add((object)(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("screen.bugreport.help_bug"), FeedbackType.Bug)));
            ((System.Collections.ArrayList)(object)typeComboBox.Items).Add((object)(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("screen.bugreport.help_request"), FeedbackType.Request)));
            ((System.Collections.ArrayList)(object)typeComboBox.Items).Add((object)(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("screen.bugreport.help_question"), FeedbackType.Question)));
            typeComboBox.SelectedIndexChanged += new System.EventHandler(OnTypeSelectionChanged);
            typeComboBox.SelectedIndex = 0;
            ((System.Windows.Forms.Control)(object)okButton).Text = Charting.Localization2.Translate("screen.bugreport.ok");
            ((System.Windows.Forms.Control)(object)cancelButton).Text = Charting.Localization2.Translate("screen.bugreport.cancel");
            ((System.Windows.Forms.Control)(object)typeLabel).Text = Charting.Localization2.Translate("screen.bugreport.type");
            ((System.Windows.Forms.Control)(object)commentLabel).Text = Charting.Localization2.Translate("screen.bugreport.comments");
            ((System.Windows.Forms.Control)(object)loadButton).Text = Charting.Localization2.Translate("screen.bugreport.attach");
            TooltipTypes.ToolTipR.Instance().SetToolTip((System.Windows.Forms.Control)(object)okButton, Charting.Localization2.Translate("screen.bugreport.clickToSendReport"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip((System.Windows.Forms.Control)(object)commentText, Charting.Localization2.Translate("screen.bugreport.WriteCommentsToDecribeBug"), false, false);
        }

        /// <summary>
        /// Theme colours and icons are read again from the application context on each call, so the
        /// colours can change while the form is open.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            topSeparator.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
            topSeparator.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
            bottomSeparator.Borders.TopColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorTopColor;
            bottomSeparator.Borders.BottomColor = AppContext2.Instance.ThemeColors.Colors.Window_SeparatorBottomColor;
            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            System.Drawing.Image im = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            System.Drawing.Image im2 = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            commentText.ThemeChanged();
            attachmentsTable.ThemeChanged();

            foreach (QuickTableControls.TableRow i in attachmentsTable.Rows)
            {
                i.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
                // Only rows with an item and a style on their second cell get new icons. Those are
                // the rows that SetupRemoveCell prepared.
                if (i.Item != null && i.Cells[1, true].Style != null)
                {
                    i.Cells[1, true].Style.Image = im;
                    i.Cells[1, true].Style.HoverImage = im2;
                }
            }
            // The chained assignment gives the panel and every table colour the window background,
            // so the table blends into the form.
            tablePanel.BackColor = (attachmentsTable).BorderColor = (attachmentsTable).AlternateRowBackColor = (attachmentsTable).HeaderBackColor = (attachmentsTable).SelectedRowBackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
        }

        /// <summary>
        /// The file dialog allows several files. Each one is loaded with Image.FromFile, and a file
        /// that fails to load is skipped silently by the empty catch, including files picked
        /// through the "All files" filter.
        /// </summary>
        private void OnAttachClick(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = "Images(*.png, *.jpg, *.jpeg, *.bmp, *.tif, *.tiff)|*.png;*.jpg;*.jpeg;*.tif;*.tiff;*.bmp|All files (*.*)|*.*";
            openFileDialog.Multiselect = true;
            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                // A cancelled dialog still recalculates the panel and form height.
                UpdateTableHeight();
                return;
            }
            string[] fileNames = openFileDialog.FileNames;
            for (int i = 0; i < fileNames.Length; i++)
            {
                string name = fileNames[i];
                try
                {
                    System.Drawing.Image im = System.Drawing.Image.FromFile(name);
                    if (im != null)
                    {
                        // A path that is already attached is not added twice. The check compares
                        // FilePath exactly, so the same file reached through a differently written
                        // path counts as new.
                        if (!attachmentsTable.Rows.Exists(m => (m.Item as AttachmentItem).FilePath == name))
                        {
                            AttachmentItem item = new AttachmentItem(im, name);
                            attachmentsTable.GetOrCreateRow(item);
                            // The new row's second cell gets the remove icon and stays
                            // unselectable.
                            SetupRemoveCell(item.Row);
                        }
                    }
                }
                catch
                {
                }
            }
            UpdateTableHeight();
        }

        private void OnScreenshotClick(object sender, System.EventArgs e)
        {
            try
            {
                // The capture rectangle is the form's bounds grown by 50 pixels on each side. For
                // example, a form at (300, 200) of size 445×405 gives the rectangle (250, 150,
                // 545, 505).
                System.Drawing.Point location = base.Location;
                location.Y -= 50;
                location.X -= 50;

                // AddScreenshot receives the captured image. Any exception thrown while starting
                // the capture is swallowed.
                OrderEntry2.ScreenshotService.Capture(AddScreenshot, new System.Drawing.Rectangle(location.X, location.Y, base.Width + 100, base.Height + 100),
                    System.Drawing.Size.Empty, null);
            }
            catch
            {
            }
        }

        private void OnTypeSelectionChanged(object sender, System.EventArgs e)
        {
            com.TalnoNor.Trading.util.Utils.ComboItem comboItem = (typeComboBox.SelectedItem as com.TalnoNor.Trading.util.Utils.ComboItem);
            // With no ComboItem selected, the title stays as it is.
            if (comboItem == null)
            {
                return;
            }
            // Each FeedbackType maps to its translated title. A value outside the three cases
            // leaves Title unchanged but still repaints.
            switch ((FeedbackType)comboItem.value)
            {
                case FeedbackType.Bug:
                    {
                        Title = Charting.Localization2.Translate("screen.bugreport.help_bug");
                        break;
                    }
                case FeedbackType.Request:
                    {
                        Title = Charting.Localization2.Translate("screen.bugreport.help_request");
                        break;
                    }
                case FeedbackType.Question:
                    {
                        Title = Charting.Localization2.Translate("screen.bugreport.help_question");
                        break;
                    }
            }
            this.Refresh();
        }

        private void OnOkClick(object sender, System.EventArgs e)
        {
            TooltipTypes.ToolTipR.Instance().SetToolTip((System.Windows.Forms.Control)(object)okButton, "", false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip((System.Windows.Forms.Control)(object)cancelButton, "", false, false);
            // A report needs at least one attachment or a non-empty comment. A comment made only
            // of spaces counts as non-empty, because it is compared exactly with "".
            if (attachmentsTable.Rows.Count == 0 && ((System.Windows.Forms.Control)(object)commentText).Text == "")
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.bugreport.emptyreport"), this.Text, System.Windows.Forms.MessageBoxButtons.OK, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.ConfimeationRegularSizeOne);
                commentText.Focus();
                return;
            }
            // Only rows whose item holds an image are sent.
            F.List<System.Drawing.Image> list = new F.List<System.Drawing.Image>();

            foreach (QuickTableControls.TableRow i in attachmentsTable.Rows)
            {
                if ((i.Item as AttachmentItem).AttachedImage != null)
                {
                    list.Add((i.Item as AttachmentItem).AttachedImage);
                }
            }
            // The subject is built as "<type value> <server short date> <server short time>". A
            // null type value leaves a leading space. OnReportSent is passed as the completion
            // callback.
            MailService.Instance.SendSupportReport((typeComboBox.SelectedItem as com.TalnoNor.Trading.util.Utils.ComboItem).value?.ToString() + " " + com.TalnoNor.Trading.util.Utils.ServerTime.ToShortDateString() + " " + com.TalnoNor.Trading.util.Utils.ServerTime.ToShortTimeString(), commentText.Text, list.ToArray(),
                new ReportSentHandler(OnReportSent));
            // Close follows the send call directly, so OnReportSent can run after the form is no
            // longer shown.
            base.Close();
        }

        private void OnReportSent(System.Collections.Hashtable table)
        {
            // When the callback arrives on another thread, it is posted back to the form's UI
            // thread with the same table and then returns. Only the UI-thread call shows the
            // result.
            if (base.InvokeRequired)
            {
                base.BeginInvoke(new ReportSentHandler(OnReportSent), new object[] {
					table
				});
                return;
            }
            // The current Title becomes the caption of the result message.
            RssManagement.MessageDisplay.ShowSendResult(table, Charting.Localization2.Translate("screen.bugreport.thankYou"), Title);
        }

        private void OnCancelClick(object sender, System.EventArgs e)
        {
            // The tooltips on both buttons are cleared before closing, just as in OnOkClick.
            TooltipTypes.ToolTipR.Instance().SetToolTip((System.Windows.Forms.Control)(object)okButton, "", false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip((System.Windows.Forms.Control)(object)cancelButton, "", false, false);
            base.Close();
        }

        private void OnRemoveButtonClick(ITableItem item, int index)
        {
            // Rows are removed by ItemId, which is unique for each AttachmentItem because it comes
            // from a static counter. The index argument is not used.
            attachmentsTable.RemoveRow(item.ItemId);
            UpdateTableHeight();
        }

        private void SetupRemoveCell(QuickTableControls.TableRow row)
        {
            // Each row gets its own CellStyle holding the default and hover remove icons for the
            // second column.
            QuickTableControls.CellStyle style = new QuickTableControls.CellStyle();

            style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            style.Kind = 174;
            row.Cells[1, true].Style = style;
            row.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;

            // The remove cell is unselectable, so clicking it acts as a button and does not select
            // the row.
            row.Cells[1, true].IsSelectable = false;
        }

        private void AddScreenshot(System.Drawing.Image im, string text)
        {
            try
            {
                if (im != null)
                {
                    // The display label is stored in FilePath. getValue's GetFileName returns it
                    // unchanged unless it contains a path separator.
                    AttachmentItem item = new AttachmentItem(im, "" + Charting.Localization2.Translate("screen.bugreport.screenshot") + " " + screenshotNumber.ToString());
                    // The counter advances only when an image actually arrives, so screenshot
                    // labels stay consecutive. Screenshots skip the duplicate check used for
                    // files.
                    ++screenshotNumber;
                    attachmentsTable.GetOrCreateRow(item);
                    SetupRemoveCell(item.Row);
                    UpdateTableHeight();
                }
            }
            catch
            {
            }
        }

        private void UpdateTableHeight()
        {
            // The panel shows at most five rows. With a 20-pixel row height, 3 rows give 3×20+1 =
            // 61 pixels, 7 rows give 5×20+1 = 101, and 0 rows give 1, which hides the panel on the
            // next line.
            tablePanel.Height = (((attachmentsTable).Rows.Count > 5) ? 5 : (attachmentsTable).Rows.Count) * (attachmentsTable).RowHeight + 1;
            tablePanel.Visible = tablePanel.Height > 1;
            // The base 405 matches the ClientSize height set in InitializeComponent, and 10 more
            // pixels of margin are added only while the panel shows. Example: with a 61-pixel
            // panel the client height is 405+61+10 = 476.
            base.ClientSize = new System.Drawing.Size(base.ClientSize.Width, 405 + tablePanel.Height + (((tablePanel.Visible)) ? 10 : 0));
            // Bringing the panel to the front keeps it above any control it overlaps after the
            // resize.
            tablePanel.BringToFront();
        }

        public static void ShowFeedbackScreen(FeedbackType screenTYpe)
        {
            BugReportForm form = new BugReportForm();
            // The requested type is selected before the form is shown. The form opens without a
            // modal loop.
            Bindings2.ComboBoxHelper.SelectValue(form.typeComboBox, screenTYpe);
            form.Show();
            form.BringToFront();
        }

        public static void ShowEventsReport(F.List<OrderTypes.LogEntry> events)
        {
            // A null list opens no form. An empty list opens the form with an empty comment.
            if (events == null)
                return;
            try
            {
                BugReportForm form = new BugReportForm();

                Bindings2.ComboBoxHelper.SelectValue(form.typeComboBox, FeedbackType.Bug);
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                // Each event becomes a block with a header, its time converted to UTC, its type,
                // its action, its display text and a trailing blank line.
                for (int i = 0; i < events.Count; i++)
                {
                    stringBuilder.AppendLine(" *** Event ***");
                    stringBuilder.AppendLine("Time (UTC): " + events[i].dateTime.ToUniversalTime().ToString());
                    stringBuilder.AppendLine("Type: " + events[i].GetEventTypeName());
                    stringBuilder.AppendLine("Action: " + events[i].action);
                    // The display text is built with the trade session, which is null when there
                    // is no TradeApplication instance, and with the current user session's DCache.
                    stringBuilder.AppendLine("Comment: " + events[i].ToDisplayString(TradeHistory.TradeApplication.Instance?.Session, global::Charting.UserSession.Current.DCache));
                    stringBuilder.AppendLine("");
                }
                form.commentText.Text = stringBuilder.ToString();
                form.Show();
                form.BringToFront();
                // After the form is shown, the selection covers the first N characters of the
                // comment, where N is the length of the translated comments label.
                form.commentText.SelectionStart = 0;
                form.commentText.SelectionLength = Charting.Localization2.Translate("screen.bugreport.comments").Length;
            }
            catch
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only during explicit disposal and only if it
            // exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer layout sets the client height to 405. UpdateTableHeight adds its own height
        /// to that constant, so a change here must be made there as well.
        /// </summary>
        private void InitializeComponent()
        {
            okButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            loadButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            typeComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            commentText = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            commentLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            typeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            tablePanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(object)okButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(object)loadButton).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(object)cancelButton).BeginInit();
            base.SuspendLayout();
            ((System.Windows.Forms.Control)(object)okButton).AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            ((System.Windows.Forms.Control)(object)okButton).Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            ((System.Windows.Forms.Control)(object)okButton).BackColor = System.Drawing.Color.Transparent;
            okButton.Checked = false;
            ((System.Windows.Forms.Control)(object)okButton).Cursor = System.Windows.Forms.Cursors.Hand;
            okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            okButton.Image = null;
            ((System.Windows.Forms.Label)(object)okButton).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            ((System.Windows.Forms.Control)(object)okButton).Location = new System.Drawing.Point(222, 275);
            ((System.Windows.Forms.Control)(object)okButton).Name = "okButton";
            ((System.Windows.Forms.Control)(object)okButton).Size = new System.Drawing.Size(98, 25);
            ((System.Windows.Forms.Control)(object)okButton).TabIndex = 3;
            ((System.Windows.Forms.LinkLabel)(object)okButton).TabStop = true;
            okButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Buy;
            ((System.Windows.Forms.Control)(object)okButton).Text = "Send";
            ((System.Windows.Forms.Control)(object)okButton).Click += new System.EventHandler(OnOkClick);
            loadButton.Checked = false;
            ((System.Windows.Forms.Control)(object)loadButton).Cursor = System.Windows.Forms.Cursors.Default;
            loadButton.DialogResult = System.Windows.Forms.DialogResult.None;
            loadButton.Image = null;
            ((System.Windows.Forms.Label)(object)loadButton).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            ((System.Windows.Forms.Control)(object)loadButton).Location = new System.Drawing.Point(18, 310);
            ((System.Windows.Forms.Control)(object)loadButton).Name = "loadButton";
            ((System.Windows.Forms.Control)(object)loadButton).Size = new System.Drawing.Size(200, 21);
            ((System.Windows.Forms.Control)(object)loadButton).TabIndex = 1221;
            ((System.Windows.Forms.Control)(object)loadButton).Text = "Attach Image";
            loadButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            loadButton.ShowSubItems = true;
            loadButton.AutoExpandOnClick = true;
            // 
            // tablePanel
            // 
            tablePanel.Location = new System.Drawing.Point(14, 340);
            tablePanel.Name = "tablePanel";
            tablePanel.Size = new System.Drawing.Size(246, 19);
            tablePanel.Visible = false;
            // 
            // advancedComboBox1
            // 
            typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            typeComboBox.DroppedDown = false;
            ((System.Windows.Forms.Control)(object)typeComboBox).Location = new System.Drawing.Point(20, 27);
            typeComboBox.MaxDisplayedItems = 10;
            typeComboBox.MaxDropDownWidth = 400;
            typeComboBox.MinDropDownWidth = 20;
            ((System.Windows.Forms.Control)(object)typeComboBox).Name = "advancedComboBox1";
            typeComboBox.SelectedIndex = -1;
            typeComboBox.SelectedItem = null;
            ((System.Windows.Forms.Control)(object)typeComboBox).Size = new System.Drawing.Size(200, 21);
            ((System.Windows.Forms.Control)(object)typeComboBox).TabIndex = 1219;
            ((System.Windows.Forms.ButtonBase)(object)typeComboBox).UseVisualStyleBackColor = true;
            // 
            // commentText
            // 
            commentText.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            ((System.Windows.Forms.Control)(object)commentText).BackColor = System.Drawing.Color.Transparent;
            ((System.Windows.Forms.Control)(object)commentText).Location = new System.Drawing.Point(20, 87);
            commentText.MaxLength = 32767;
            commentText.Multiline = false;
            commentText.Name = "commentText";
            commentText.PasswordChar = '\x0000';
            commentText.ReadOnly = false;
            commentText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            commentText.SelectionLength = 0;
            commentText.SelectionStart = 0;
            ((System.Windows.Forms.Control)(object)commentText).Size = new System.Drawing.Size(400, 20);
            ((System.Windows.Forms.Control)(object)commentText).TabIndex = 1218;
            commentText.WordWrap = true;
            ((System.Windows.Forms.Control)(object)commentLabel).Location = new System.Drawing.Point(18, 65);
            ((System.Windows.Forms.Control)(object)commentLabel).Name = "advLabel2";
            ((System.Windows.Forms.Control)(object)commentLabel).Size = new System.Drawing.Size(290, 20);
            ((System.Windows.Forms.Control)(object)commentLabel).TabIndex = 4;
            ((System.Windows.Forms.Control)(object)commentLabel).Text = "Comment:";
            ((System.Windows.Forms.Label)(object)commentLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            commentLabel.WordWrap = true;
            // 
            // advLabel18
            // 
            ((System.Windows.Forms.Control)(object)typeLabel).Location = new System.Drawing.Point(18, 4);
            ((System.Windows.Forms.Control)(object)typeLabel).Name = "advLabel18";
            ((System.Windows.Forms.Control)(object)typeLabel).Size = new System.Drawing.Size(371, 17);
            ((System.Windows.Forms.Control)(object)typeLabel).TabIndex = 0;
            ((System.Windows.Forms.Control)(object)typeLabel).Text = "Feedback type:";
            ((System.Windows.Forms.Label)(object)typeLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            typeLabel.WordWrap = true;
            // 
            // cancelButton
            // 
            ((System.Windows.Forms.Control)(object)cancelButton).AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            ((System.Windows.Forms.Control)(object)cancelButton).Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            ((System.Windows.Forms.Control)(object)cancelButton).BackColor = System.Drawing.Color.Transparent;
            cancelButton.Checked = false;
            ((System.Windows.Forms.Control)(object)cancelButton).Cursor = System.Windows.Forms.Cursors.Hand;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Image = null;
            ((System.Windows.Forms.Label)(object)cancelButton).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            ((System.Windows.Forms.Control)(object)cancelButton).Location = new System.Drawing.Point(325, 275);
            ((System.Windows.Forms.Control)(object)cancelButton).Name = "cancelButton";
            ((System.Windows.Forms.Control)(object)cancelButton).Size = new System.Drawing.Size(98, 25);
            cancelButton.StandartContextMenuBehaviour = false;
            ((System.Windows.Forms.Control)(object)cancelButton).TabIndex = 2;
            ((System.Windows.Forms.LinkLabel)(object)cancelButton).TabStop = true;
            cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.CancelButton;
            ((System.Windows.Forms.Control)(object)cancelButton).Text = "Cancel";
            cancelButton.Click += new System.EventHandler(OnCancelClick);
            // 
            // BugsReportScreen
            // 
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            base.ClientSize = new System.Drawing.Size(445, 405);
            base.Controls.Add((System.Windows.Forms.Control)(object)loadButton);
            base.Controls.Add((System.Windows.Forms.Control)(object)tablePanel);
            base.Controls.Add((System.Windows.Forms.Control)(object)typeComboBox);
            base.Controls.Add((System.Windows.Forms.Control)(object)commentText);
            base.Controls.Add((System.Windows.Forms.Control)(object)commentLabel);
            base.Controls.Add((System.Windows.Forms.Control)(object)typeLabel);
            base.Controls.Add((System.Windows.Forms.Control)(object)okButton);
            base.Controls.Add((System.Windows.Forms.Control)(object)cancelButton);
            base.MaximizeBox = false;
            base.Name = "BugsReportScreen";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bug Report";
            ((System.ComponentModel.ISupportInitialize)(object)okButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)(object)loadButton).EndInit();
            ((System.ComponentModel.ISupportInitialize)(object)cancelButton).EndInit();
            base.ResumeLayout(false);
        }
    }
    public partial class AttachmentItem : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// Ids count up across every instance in the process. The dummy created by the first
        /// BindTable takes id "0", so that form's first attachment gets "1".
        /// </summary>
        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        static AttachmentItem()
        {
            nextItemId = 0;
            // The two columns are a 200-pixel Filename column and a 40-pixel Remove column, and
            // their order sets the indexes that getValue uses.
            columns = new AccountSelection.ColumnParams[] {
				new AccountSelection.ColumnParams("Filename", 200, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NoResize, true),
				new AccountSelection.ColumnParams("Remove", 40, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.NoResize, true)
			};
        }

        public AttachmentItem(System.Drawing.Image im, string name) : base(null)
        {
            AttachedImage = im;
            FilePath = name;
            AttachmentItem item = this;
            // The id is taken before the counter is incremented. With nextItemId at 3, this item
            // gets "3" and the counter becomes 4.
            int value = nextItemId;
            nextItemId = value + 1;
            item.itemId = value.ToString();
        }

        /// <summary>
        /// This always returns the length of the static column array, which is 2.
        /// </summary>
        public int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Both listener methods do nothing, so an item never notifies the table of changes.
        /// </summary>
        public void addItemListener(AccountSelection.IItemListener listener)
        {
        }

        public void removeItemListener(AccountSelection.IItemListener listener)
        {
        }

        /// <summary>
        /// Column 0 shows only the file-name part of FilePath, so "C:\a\b.png" shows as "b.png",
        /// and a null FilePath gives null. Column 1 and any other index return "", so the remove
        /// cell shows only its icon. An exception is logged and yields "".
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        {
                            return System.IO.Path.GetFileName(FilePath);
                        }
                    case 1:
                        {
                            return "";
                        }
                    default:
                        {
                            return "";
                        }
                }
            }
            catch (System.Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            // A null value, such as a null FilePath, becomes "" while the out parameter still
            // carries the null.
            o = getValue(column);
            if (o == null)
            {
                return "";
            }
            return o.ToString();
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            // There is no bounds check, so an index outside 0 to 1 throws
            // IndexOutOfRangeException.
            return columns[i];
        }
    }
}
