/*
 * Shows one queued notification at a time in a borderless, always-on-top popup placed near the
 * bottom-right of the working area of the screen that shows the main form, and builds the text for
 * report-message notifications. Callers add items with Enqueue and drive display with ShowNext or
 * ExtendCurrent, which count how long the current entry has been shown and swap in the next queued
 * one; with no current entry and an empty queue the form is hidden. Painting goes through an
 * offscreen bitmap that is rebuilt on resize. A click on the body runs an action chosen by the
 * tooltip's type, and a click on the close box dismisses it. ReportMessageTooltip turns a report
 * message's key/value rows into localized header, body and time strings, and rebuilds them when
 * Localize is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.ReportMessageManagement;
using AppSettings;
using Localization;
using Theming;
using Calendar;
using Panels;

namespace NetTrader
{
    [ControlName("Tooltiper")]
    public partial class TooltipForm : Form, IGuid, IContentControl
    {
        public String Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// Lazily creates the single form, and creates a new one if the previous instance was
        /// disposed, so callers never get a dead form; each new instance is placed on screen before
        /// it is returned.
        /// </summary>
        public static TooltipForm Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                {
                    instance = new TooltipForm();
                    instance.PositionWindow();
                }

                return instance;
            }
        }

        private TooltipForm()
        {
            textFormat = new StringFormat();
            pendingQueue = new Queue<TooltipEntry>();
            guid = GuidProvider.NewGuid();
            InitializeComponent();
            // Double buffering and the red transparency key work with drawTooltip, which clears to
            // that key, so every pixel left unpainted shows through.
            DoubleBuffered = true;
            TopMost = true;
            TransparencyKey = Color.Red;
            textFormat.LineAlignment = StringAlignment.Center;
            textFormat.Alignment = StringAlignment.Near;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;
            currentCloseIcon = closeIcon;
            // The ceiling gives 3, so ShowNext replaces an entry only once its frame count exceeds
            // 3 and another entry is waiting.
            maxRetainCount = (int)Math.Ceiling(2.857142857142857);
            // The handler is kept in a field so OnClosed can unregister the same delegate;
            // ThemeChanged is then called once so the icons and brushes exist before the first
            // paint.
            ThemeManager.Current2().AddThemeChangedHandler(themeChangedHandler = new ThemeChangedHandler(ThemeChanged));
            ThemeChanged();
        }

        /// <summary>
        /// Drops all waiting entries and the current one without hiding the form; the next ShowNext
        /// call hides it because nothing is left.
        /// </summary>
        public void ClearQueue()
        {
            pendingQueue.Clear();
            current = null;
        }

        protected override void OnClosed(EventArgs e)
        {
            ThemeManager.Current2().RemoveThemeChangedHandler(themeChangedHandler);
            base.OnClosed(e);
        }

        public void ThemeChanged()
        {
            alarmIcon = ThemeManager.Current2().ThemePalette.GetBitmap("d_system_alerts.32x33_alarm_icon.png", false);
            closeIcon = ThemeManager.Current2().ThemePalette.GetBitmap("components.window_header.16_16_close_default.png", false);
            closeHoverIcon = ThemeManager.Current2().ThemePalette.GetBitmap("components.window_header.16_16_close_hover.png", false);
            closeHoverBrush = ThemeManager.Current2().ThemePalette.Window_HeaderCloseButtonHoverStateBackgroundBrush;
            backgroundBrush = ThemeManager.Current2().ThemePalette.Window_BackgroundColorBrush;
            // Only the two brushes created below are disposed and replaced here; the background
            // and hover brushes are taken from the palette as they are.
            headerBrush?.Dispose();
            textBrush?.Dispose();
            headerBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DealTicket_MarginTitleColor);
            textBrush = new SolidBrush(ThemeManager.Current2().ThemePalette.DealTicket_MessageColor);
            currentCloseIcon = closeIcon;
            // Forces the next ShowNext to reposition and repaint even if the current entry does
            // not change.
            needsRedraw = true;

            Invalidate();
        }

        ///<summary><para>Counts one more frame for the current message and moves the queue of messages on.</para></summary>
        public void ExtendCurrent()
        {
            if (current != null)
            {
                // Adds one frame to the current entry's count, which ShowNext compares with
                // maxRetainCount.
                current.visibilityFrame += 1;
            }

            ShowNext();
        }

        ///<summary><para>Moves queue of messages to next position.</para></summary>
        public void ShowNext()
        {
            // With no current entry, the next queued one is shown at once, or the form is hidden
            // when the queue is empty.
            if (current == null)
            {
                if (pendingQueue.Count > 0)
                {
                    current = pendingQueue.Dequeue();
                    needsRedraw = true;
                }
                else if (Visible)
                {
                    Visible = false;
                }
            }
            else if (current.visibilityFrame > maxRetainCount)
            {
                if (pendingQueue.Count > 0)
                {
                    current = pendingQueue.Dequeue();
                    needsRedraw = true;
                }
            }

            if (needsRedraw)
            {
                // Repositioning on every change follows moves of the main form to another screen.
                PositionWindow();

                if (!Visible)
                {
                    // The form is shown through its native handle with command 4 rather than
                    // through Show, so it appears without activating the form.
                    ShowWindow(instance.Handle, 4);
                }

                Refresh();
            }

            // Cleared after each pass so repaint only happens when an entry changed or the theme
            // changed.
            needsRedraw = false;

        }

        ///<summary><para>Puts a new message tooltip to the queue of messages.</para><param name="tooltip">New message.</param></summary>
        public void Enqueue(ITooltip tooltip)
        {
            // A null tooltip is ignored so that no empty entry reaches the queue.
            if (tooltip == null)
                return;

            TooltipEntry toshow = new TooltipEntry(tooltip);
            pendingQueue.Enqueue(toshow);
        }

        ///<summary><para>Sets the position of tooltip in the bottom right corner of the working area of the screen that shows the main terminal form.</para></summary>
        public void PositionWindow()
        {
            MainForm mainControl = MainForm.Instance;
            // Height is fixed at 66 so that the 63-pixel frame drawn in drawTooltip fits.
            Height = 66;
            var rec = Screen.FromControl(mainControl).WorkingArea;

            // Example: working area at Left 0, Top 0, 1920 by 1040, with the form 253 wide and 66
            // high, gives X = 1920 - 10 - 253 = 1657 and Y = 1040 - 35 - 66 = 939.
            Location = new Point(rec.Left + rec.Width - 10 - Width, rec.Top + rec.Height - 35 - Height);
        }

        ///<summary><para>Paints the tooltip through the offscreen buffer.</para></summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The buffer is the bitmap created in OnResize; the whole tooltip is drawn there and
            // then copied in one step to avoid flicker.
            using (Graphics offscreenGraphics = Graphics.FromImage(buffer))
            {
                drawTooltip(offscreenGraphics);
            }
            e.Graphics.DrawImageUnscaled(buffer, 0, 0);
        }
        
        ///<summary><para>Draws the current message.</para><param name="gr">Graphics to draw on.</param></summary>
        private void drawTooltip(Graphics gr)
        {
            try
            {
                // Clearing to the transparency key makes everything outside the drawn frame
                // invisible, including the 3-pixel strip below the 63-pixel frame.
                gr.Clear(TransparencyKey);

                if (current != null)
                {
                    Bitmap icon = alarmIcon;

                    current.frameRect = new Rectangle(0, 0, 253, 63);
                    Rectangle headrect = new Rectangle(50, 3, 190, 20);
                    Rectangle bodyrect = new Rectangle(50, 20, 190, 37);
                    Rectangle closeRectangle = new Rectangle(230, 1, 24, 24);
                    // The close box rectangle is stored on the entry so the mouse handlers can
                    // hit-test it against the same coordinates used for drawing.
                    current.tooltipRect = closeRectangle;

                    if (string.IsNullOrEmpty(current.tooltip.GetText()))
                    {
                        // With no body text, the header gets a tall box from x 70 that spans
                        // almost the full height; with the centred line alignment the header then
                        // sits in the middle of the tooltip.
                        headrect = new Rectangle(70, 3, 134, 58);
                    }

                    gr.FillRectangle(backgroundBrush, current.frameRect);

                    Rectangle c = ClientRectangle;
                    Pen windowBorderPen = ThemeManager.Current2().ThemePalette.Window_BorderFocusedPen;

                    // A 1-pixel pen draws its right and bottom edges one pixel past the rectangle,
                    // so width and height shrink by one to keep the border inside; wider pens are
                    // inset by one pixel on every side instead.
                    if (windowBorderPen.Width == 1)
                    {
                        c.Width--;
                        c.Height--;
                    }
                    else
                    {
                        c.Inflate(-1, -1);
                    }

                    gr.DrawRectangle(windowBorderPen, c);

                    textFormat.FormatFlags = StringFormatFlags.LineLimit;

                    ThemeManager.DrawText(current.tooltip.GetHeader(), ThemeManager.Current2().ThemePalette.Font_15px_regular, gr, headerBrush, null, headrect, textFormat, TextAlignment.Default);
                    ThemeManager.DrawText(current.tooltip.GetText(), ThemeManager.Current2().ThemePalette.Font_11_25px_regular, gr, textBrush, null, bodyrect, textFormat, TextAlignment.Default);

                    gr.DrawImageUnscaled(icon, 10, 15, 32, 34);


                    if (isCloseHovered)
                    {
                        // The hover background is the size of the close icon, not the 24-pixel hit
                        // box.
                        gr.FillRectangle(closeHoverBrush, closeRectangle.X, closeRectangle.Y, currentCloseIcon.Width, currentCloseIcon.Height);
                    }

                    gr.DrawImageUnscaled(currentCloseIcon, closeRectangle.X, closeRectangle.Y);
                }
            }
            catch { }
        }

        /// <summary>
        /// Left empty so that the background is not erased before OnPaint; drawTooltip already
        /// covers every pixel from the buffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only the current entry can be hit, and only inside its frame rectangle.
            TooltipEntry t = findTooltipByCoords(e.Location);

            if (t != null)
            {
                isCloseHovered = t.tooltipRect.Contains(e.Location);
                Cursor = isCloseHovered ? Cursors.Hand : Cursors.Default;
                currentCloseIcon = isCloseHovered ? closeHoverIcon : closeIcon;
                // Only the close box area is invalidated when its hover state changes; a full
                // repaint happens below only when the hovered entry itself changes.
                Invalidate(t.tooltipRect);
            }

            if (t != hoveredEntry)
            {
                hoveredEntry = t;

                Refresh(); //Perform the paint of the control right away
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Resets the close icon and hover state so that the tooltip does not keep the hover
            // look after the cursor leaves.
            currentCloseIcon = closeIcon;
            hoveredEntry = null;
            isCloseHovered = false;

            Refresh();

        }

        ///<summary><para>Return <see cref="TooltipEntry">TooltipEntry</see> by cursor position.</para><param name="pt">Current position of cursor.</param></summary>
        ///<returns>Returns <see cref="TooltipEntry">TooltipEntry</see>. Or null if there is no message tooltip on this position.</returns>
        private TooltipEntry findTooltipByCoords(Point pt)
        {
            // Returns null when nothing is shown or the point is outside the 253 by 63 frame.
            if (current != null && current.frameRect.Contains(pt))
                return current;

            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            TooltipEntry t = findTooltipByCoords(e.Location);

            if (t != null)
            {
                // Pressing the close box only resets its icon; the tooltip is dismissed on mouse
                // up, so current must still be set when the button is released.
                if (t.tooltipRect.Contains(e.Location))
                {
                    currentCloseIcon = closeIcon;
                    Invalidate(t.tooltipRect);
                }
                else
                {
                    // Clicking the body dismisses the entry with any button, but only the left
                    // button also runs the action for its type.
                    current = null;
                    if (e.Button == MouseButtons.Left)
                    {
                        switch (t.tooltip.TooltipType)
                        {
                            // Each case casts the tooltip to the concrete class that goes with its
                            // type; report messages go to the window manager with the current
                            // user's session and cache, chat messages open the messages panel for
                            // the contact, and the other types show their header and text as a
                            // banner.
                            case TooltipType.Report_Message: PanelFactory.WindowManager.ExecutedWindowInteractionButton(((ReportMessageTooltip)t.tooltip).reportMessage, AppContext2.AppContext.CurrentUser().GetSession(), AppContext2.AppContext.CurrentUser().Cache.DCache); break;
                            case TooltipType.CHAT_MESSAGE: XmppChatPanel.ShowMessagesPanel(((TooltipItem)t.tooltip).contactId.ToString()); break;
                            case TooltipType.ALERT:
                            case TooltipType.GENERAL: InfoMessage.showInfoBanner(t.tooltip.GetHeader(), t.tooltip.GetText(), BannerType.DEFAULT, false); break;
                            case TooltipType.REPORT_MESSAGE_RECEIVED:
                            case TooltipType.INFO: InfoMessage.showInfoBanner(t.tooltip.GetHeader(), t.tooltip.GetText(), BannerType.WHITE, false); break;
                        }
                    }
                    // Moves straight to the next queued entry, or hides the form if none is
                    // waiting.
                    ShowNext();
                }
            }
            else
            {
                // A press outside the frame also dismisses the current entry.
                current = null;
                ShowNext();
            }

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            TooltipEntry t = findTooltipByCoords(e.Location);

            if (t != null)
            {
                // The release must also fall inside the close box, so pressing elsewhere and then
                // releasing over it still closes the tooltip.
                if (t.tooltipRect.Contains(e.Location))
                {
                    currentCloseIcon = closeIcon;
                    current = null;
                    Invalidate(t.tooltipRect);
                    ShowNext();
                }
            }

        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            try
            {
                // The offscreen buffer always matches the form's size; a zero width or height
                // keeps the previous buffer.
                bufferWidth = Width;
                bufferHeight = Height;

                if (bufferWidth > 0 && bufferHeight > 0)
                    buffer = new Bitmap(bufferWidth, bufferHeight);
            }
            catch
            {
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 0x21) // WM_MOUSEACTIVATE
            {
                // Answering this way keeps focus on the window the user is working in when the
                // tooltip is clicked.
                m.Result = new IntPtr(3); // MA_NOACTIVATE
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The brushes created in ThemeChanged are disposed here, with the designer
                // components.
                headerBrush?.Dispose();
                textBrush?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Minimum and maximum sizes pin the width at 253, the width that drawTooltip draws to,
        /// while the height stays free for PositionWindow.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(253, 100);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MaximumSize = new Size(253, 1000);
            MinimizeBox = false;
            MinimumSize = new Size(253, 0);
            Name = "Tooltiper";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "Tooltiper";

            ResumeLayout(false);
        }
    }

    public partial class ReportMessageTooltip : ITooltip, ILocalizable
    {
        /// <summary>
        /// Holds the message rows with each cell localized, rebuilt on every call to
        /// initializeHeaderAndBody.
        /// </summary>
        public String[][] Data => data;

        public ReportMessageTooltip(ReportMessage reportMessage)
        {
            header = "";
            text = "";
            time = "";
            this.reportMessage = reportMessage;
            // Builds header, text, time and data straight away, so the getters are ready once the
            // object exists.
            initializeHeaderAndBody();
        }

        ///<summary><para>Method classifies the data and sets the strings for the header, the body and the time.</para></summary>
        ///<returns>Not returns a value. Sets string for header and body to tooltip.</returns>
        private void initializeHeaderAndBody()
        {
            text = "";
            String additionalPropertyOperation = "";
            // The order type starts as the translated market label, so messages without a type row
            // show it as market.
            String additionalPropertyType = Localizer.Translate("screen.ReportMessageTooltip.Market");
            String additionalPropertyInstrumentType = String.Empty;
            String additionalPropertyInstrument = "";
            String additionalPropertyExchange = String.Empty;
            String additionalPropertyAmount = "";
            String additionalPropertyPrice = "";
            String additionalPropertyStopPrice = "";
            String additionalPropertyAccount = "";
            String messageD = "";
            ProductType productType = default(ProductType);
            String localizedName = Localizer.Localize(reportMessage.Name);

            // Branches are tested in this order and the first match builds the text; the time and
            // localized data at the end are worked out for every branch.
            if (this.reportMessage.ShowAllData)
            {
                foreach (String[] ss in reportMessage.Data)
                {
                    // Every row becomes "key: value " with no localization, for example rows
                    // (A,1),(B,2) give "A: 1 B: 2 ".
                    text += String.Format("{0}: {1} ", ss[0], ss[1]);
                }
            }
            else if (this.reportMessage.Name.ToLower().Contains("informational message"))
            {
                for (int i = 0; i < this.reportMessage.Data.Length; i++)
                {
                    if (this.reportMessage.Data[i][0].ToLower() == "informational message")
                    {
                        // Only the first row whose key is the informational message key supplies
                        // the text; its value is localized.
                        text = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                        break;
                    }
                }
            }
            else if (this.reportMessage.Code == 10
                ) //filter RiskRuleWarning
            {
                //Risk rule exceeded
                header = Localizer.Translate("AdditionalProperty.RiskRuleWarning.Header");
                text += Localizer.Translate("AdditionalProperty.User") + ": " + reportMessage.Data[0][1] + "\n";
                text += Localizer.Translate("AdditionalProperty.Account") + ": " + reportMessage.Data[1][1] + "\n";
                String positionClosedBecauseTheLossLimitWasReached = reportMessage.Data[2][1];
                int countOfPositions;
                // Expects at least three rows and takes the second space-separated word of the
                // third value as the count, for example "Closed 3 positions" gives "3"; if that
                // word is not a number, the count is empty.
                bool converted = int.TryParse(reportMessage.Data[2][1].Split(' ')[1], out countOfPositions);
                String finalCountOfPositions = converted ? countOfPositions.ToString() : String.Empty;
                positionClosedBecauseTheLossLimitWasReached = string.Format(Localizer.Translate("AdditionalProperty.Position closed because the loss limit was reached"), finalCountOfPositions);
                text += positionClosedBecauseTheLossLimitWasReached;
            }
            else if (this.reportMessage.GetMessageType() == ReportMessageType.BATCH)
            {
                // Batch messages are always flagged as warnings, which makes TooltipDrawType
                // return ALERT.
                isWarning = true;
                try
                {
                    string p1 = LocalizeDefaultValues(this.reportMessage.Data[0][1]);
                    string p2 = LocalizeDefaultValues(this.reportMessage.Data[1][1]);

                    if (this.reportMessage.Data != null && this.reportMessage.Data.Length > 1)
                    {
                        text = string.Format("{0} {1}: {2}",
                                                    p1,
                                                    Localizer.Translate("screen.ReportMessageTooltip.Account"),
                                                    p2);
                    }
                }
                catch
                {
                    // Any exception while reading the first two rows, such as a row that is
                    // missing, makes the text a margin-call message.
                    text = Localizer.Translate("screen.ReportMessageTooltip.MarginCall");
                }
            }
            //account action in progress - handles withdrawns and depositions
            else if (this.reportMessage.Name.ToLower().Contains("account operation confirmation"))
            {
                for (int i = 0; i < this.reportMessage.Data.Length; i++)
                {
                    if (this.reportMessage.Data[i][0].ToLower() == "operation type")
                    {
                        additionalPropertyOperation = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.sum")
                    {
                        additionalPropertyType = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "account name")
                    {
                        additionalPropertyInstrument = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.time")
                    {
                        time = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                }
                //Localization
                if (!string.IsNullOrEmpty(time))
                {
                    // Formats the time here for the account-operation text; the shared step at the
                    // end later reads the raw row again for the stored time.
                    time = FormatDate(time, AppContext2.AppContext.CurrentUser().GetSession());
                }

                // Example: operation "Deposit", sum "100", account "A1" and a formatted time give
                // "Deposit 100 A1 at " followed by the time; the word "at" is not localized.
                text = String.Concat(new string[] {
                    additionalPropertyOperation,
                    " ",
                    additionalPropertyType,
                    " ",
                    additionalPropertyInstrument,
                    " at ",
                    time });
            }
            else if (this.reportMessage.Name == "RiskRuleWarning.Header" &&
                    this.reportMessage.Data.Length >= 3)
            {
                // Name-matched risk warnings use the localized name as header and the third row's
                // value as text.
                header = localizedName;
                text = this.reportMessage.Data[2][1];

            }
            else
            {
                //order operation
                if (this.reportMessage.Name.ToLower().Contains("reject") &&
                    !this.reportMessage.Name.ToLower().Contains("partially") ||
                    this.reportMessage.Name.Contains(
                        "Trading disabled"))
                {
                    isWarning = true;
                }
                //Message Header
                var name = this.reportMessage.Name;
                if (name.StartsWith("Delayed") && name.Length > 8 &&
                    name != Localizer.TranslateTo("AdditionalProperty.DelayedDataCharging", "en"))
                {
                    // Removes the first 8 characters ("Delayed" plus a space), for example
                    // "Delayed Order placed" becomes "Order placed", except for the
                    // delayed-data-charging name in English.
                    name = name.Substring(8);
                }
                header = Localizer.Localize(name);

                bool isAccountAction = false;
                //rest of the data
                for (int i = 0; i < this.reportMessage.Data.Length; i++)
                {
                    // Each row is matched on its lower-cased key, so several key spellings can
                    // fill the same field; when a key appears twice, the later row wins.
                    if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.operation" ||
                        this.reportMessage.Data[i][0].ToLower() == "operation type")
                    {
                        additionalPropertyOperation = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }

                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.type" ||
                             this.reportMessage.Data[i][0].ToLower().Contains("order type"))
                    {
                        additionalPropertyType = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }

                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.instrumenttype")
                    {
                        additionalPropertyInstrumentType = this.reportMessage.Data[i][1];
                    }

                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.instrument" ||
                             this.reportMessage.Data[i][0].ToLower() == "additionalproperty.symbol")
                    {
                        additionalPropertyInstrument = LocalizeDefaultValues(this.reportMessage.Data[i][1]);

                        // When localization leaves the value unchanged, it is treated as an
                        // instrument code and looked up in the instrument cache to get a display
                        // name.
                        if (additionalPropertyInstrument == this.reportMessage.Data[i][1])
                        {
                            Instrument2 instr = AppContext2.AppContext.CurrentUser().Cache.GetInstrumentCache().GetInstrumentByIsin(
                                this.reportMessage.Data[i][1], -1);
                            if (instr != null)
                            {
                                additionalPropertyInstrument = NumberFormat.LocalizeName(instr.DisplayName);
                            }
                        }

                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.exchangetrading")
                    {
                        additionalPropertyExchange = "(" + this.reportMessage.Data[i][1] + ")";
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.amount" ||
                             this.reportMessage.Data[i][0].ToLower() == "additionalproperty.quantity" ||
                             this.reportMessage.Data[i][0].ToLower() == "refused amount")
                    {
                        additionalPropertyAmount = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.accountoperationamount")
                    {
                        additionalPropertyAmount = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                        isAccountAction = true;
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.price")
                    {
                        additionalPropertyPrice = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "stop price")
                    {
                        additionalPropertyStopPrice = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.time" ||
                             this.reportMessage.Data[i][0].ToLower() == "date/time")
                    {
                        time = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "order price")
                    {
                        additionalPropertyPrice = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.account")
                    {
                        additionalPropertyAccount = this.reportMessage.Data[i][1];
                    }
                    else if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.message")
                    {
                        messageD = this.reportMessage.Data[i][1];
                    }
                    else if (this.reportMessage.Data[i][0] == "productType")
                    {
                        // Enum.Parse throws if the value is not a ProductType name; the row key is
                        // matched case-sensitively, unlike the others.
                        productType = (ProductType)Enum.Parse(typeof(ProductType), this.reportMessage.Data[i][1]);
                    }

                }

                if (!AppContext2.AppContext.CurrentUser().GetSession().symbolUsesFractions() && !isAccountAction && this.reportMessage.Instrument != null)
                {
                    // Without fractional symbols, the amount in lots is turned into units before
                    // formatting, for example 2 lots with a LotSize of 100 passes 200; account
                    // operations and messages without an instrument keep the raw amount.
                    additionalPropertyAmount = ((Calendar.ProductCache)this.reportMessage.Instrument).DataCache.getCurrencyTicket(this.reportMessage.Instrument, Utils.ParseDouble(additionalPropertyAmount) * this.reportMessage.Instrument.LotSize, false, productType);
                }

                //Localized according the order type: if Stop instead of Stop Limit -> put Stop Price
                if (additionalPropertyType.ToLower().Contains("stop") &&
                    !additionalPropertyType.ToLower().Contains("stop limit"))
                {
                    // For plain stop orders the shown price is the stop price, which stays empty
                    // if no stop price row exists.
                    additionalPropertyPrice = additionalPropertyStopPrice;
                }

                //Full line
                var createdAt = String.Empty;

                if (!string.IsNullOrEmpty(time))
                {
                    time = FormatDate(time, AppContext2.AppContext.CurrentUser().GetSession());
                    // The label is chosen by keywords in the message name in the order modified,
                    // removed, executed, then account action, with "created" as the fallback;
                    // spaces are added on both sides.
                    createdAt = Localizer.Translate("screen.ReportMessageTooltip.CreatedAt");

                    if (this.reportMessage.Name.ToLower().Contains("modified"))
                        createdAt = Localizer.Translate("screen.ReportMessageTooltip.ModifiedAt");

                    else if (this.reportMessage.Name.ToLower().Contains("removed"))
                        createdAt = Localizer.Translate("screen.ReportMessageTooltip.RemovedAt");

                    else if (this.reportMessage.Name.ToLower().Contains("executed"))
                        createdAt = Localizer.Translate("screen.ReportMessageTooltip.FilledAt");

                    else if (isAccountAction)
                        createdAt = Localizer.Translate("general.trading.at");

                    createdAt = " " + createdAt + " ";
                }

                if (this.reportMessage.Name.Contains("Trading disabled"))
                {
                    // Trading-disabled messages show only the message row's value as text.
                    text = messageD;
                }
                else
                {
                    text = isAccountAction
                   ? String.Concat(new string[] {
                    additionalPropertyOperation,
                    " ",
                    additionalPropertyAmount,
                    " ",
                    additionalPropertyAccount,
                    " ",
                    createdAt,
                    time })
                   : String.Concat(new string[] {
                    additionalPropertyOperation,
                    " ",
                    additionalPropertyType, " ",
                    additionalPropertyInstrumentType, " ",
                    additionalPropertyInstrument, " ",
                    additionalPropertyExchange, " ",
                    additionalPropertyAmount, "@",
                    additionalPropertyPrice,
                    createdAt,
                    time });
                }
            }

            // The raw time row is read again after every branch, so GetTime returns one formatting
            // of the message's own value whichever branch built the text.
            for (int i = 0; i < this.reportMessage.Data.Length; i++)
            {
                if (this.reportMessage.Data[i][0].ToLower() == "additionalproperty.time" ||
                    this.reportMessage.Data[i][0].ToLower() == "date/time")
                {
                    time = LocalizeDefaultValues(this.reportMessage.Data[i][1]);
                }
            }
            if (!string.IsNullOrEmpty(time))
            {
                time = FormatDate(time, AppContext2.AppContext.CurrentUser().GetSession());
            }
            // Localizes a copy of the rows; the message's own rows stay unchanged.
            data = LocalizData(reportMessage.Data);
        }


        private String[][] LocalizData(String[][] data)
        {
            // A new jagged array with the same shape is built, and each cell goes through
            // LocalizeDefaultValues.
            String[][] ed = new String[data.Length][];
            for (int i = 0; i < data.Length; i++)
            {
                ed[i] = new string[data[i].Length];
                for (int j = 0; j < ed[i].Length; j++)
                {
                    ed[i][j] = LocalizeDefaultValues(data[i][j]);
                }
            }
            return ed;
        }

        public static String FormatDate(String date, SessionSettings sess)
        {
            DateTime datetime;
            long val;
            //Time localization / date
            if (long.TryParse(date.TrimEnd(new Char[] { ';' }), out val))
            {
                datetime = new DateTime(Utils.ConvertFromUnixTimestamp(val), DateTimeKind.Utc);
            }
            else
            {
                // A value that does not parse as a number is replaced by the current time instead
                // of failing.
                datetime = Utils.Now();
            }

            // The time is converted through the session's New York-to-local conversion and
            // rendered as the short date, a space, and a 24-hour time with milliseconds.
            datetime = sess.ConvertFromNewYorkToLocal(datetime, AppContext2.AppContext.CurrentUser().Cache.DCache);
            return String.Concat(datetime.ToShortDateString(), " ", datetime.ToString("HH:mm:ss.fff"));
        }

        ///<summary><para>Localizes a value, preferring its "AdditionalProperty." key.</para><param name="stValue">String, that should be localized.</param></summary>
        ///<returns> Returns a string </returns>
        private string LocalizeDefaultValues(String stValue)
        {
            // The prefixed key is tried first; a result equal to the key means there is no
            // translation, so the plain value is translated instead, for example "Buy" tries
            // "AdditionalProperty.Buy" first.
            String trimmed = Localizer.Translate("AdditionalProperty." + stValue);
            if (trimmed != ("AdditionalProperty." + stValue))
            {
                return trimmed;
            }
            else
            {
                return Localizer.Translate(stValue);
            }
        }

        public String GetTime()
        {
            return time;
        }

        public String GetHeader()
        {
            return header;

        }

        public String GetText()
        {
            return text;
        }

        public TooltipType TooltipType
        {
            get
            {
                // A header matching the localized risk warning name makes the type GENERAL, so a
                // click shows a banner instead of the window interaction used for report messages.
                if (this.header == Localizer.Localize("RiskRuleWarning.Header"))
                {
                    return TooltipType.GENERAL;
                }
                else
                {
                    return TooltipType.Report_Message;
                }
            }
        }
        public TooltipType TooltipDrawType
        {
            get
            {
                // Warnings and GENERAL tooltips are drawn as alerts; everything else keeps the
                // report-message look.
                if (this.isWarning || this.TooltipType == TooltipType.GENERAL)
                {
                    return TooltipType.ALERT;
                }
                else
                {
                    return TooltipType.Report_Message;
                }
            }
        }

        ///<summary>Localize the text.</summary>
        public void Localize()
        {
            // Rebuilds all strings from the stored message, so a language change shows up on the
            // next paint.
            initializeHeaderAndBody();
        }
    }
}
