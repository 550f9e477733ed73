/*
 * Shows a broker message as a modal, always-on-top dialog and turns the user's choice into a
 * response sent back through the terminal connection. ShowMessage builds the form, and the
 * constructor picks which buttons to show from the message type and its radiobuttuns list. The
 * body is loaded into a WebView2 page built by BuildHtml. The OK button, the custom buttons, the
 * caption close button and a matching broker notification all end with DialogResult.OK. Any other
 * close result makes OnClosing exit the application, and after the dialog returns the one-shot
 * close callbacks run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using WebView2.DevTools.Dom;
using WebView2Extensions;

namespace App.ConnectionSetup
{
    public partial class BrokerMessageScreen : AdvancedForm
    {
        /// <summary>
        /// Applied by ShowMessage after construction, so it replaces the 606x415 client size set in
        /// InitializeComponent.
        /// </summary>
        const int defaultWidth = 500; 
        const int defaultHeight = 300;
        /// <summary>
        /// Static flag that is true only while ShowMessage has a dialog open; it is shared by all
        /// instances.
        /// </summary>
        public static bool IsDialogOpen = false;
        /// <summary>
        /// Static, so callbacks registered through AddCloseCallback belong to whichever dialog
        /// closes next, not to one instance.
        /// </summary>
        private static event Action OnCloseCallback;
        private IContainer components;
        private Panel panelMain;
        private Panel panelBottom;
        private Panel panelTop;
        private AdvancedButton butOk;
        private AdvancedButton butCancel;
        private Panel customButtonsPanel;
        private Microsoft.Web.WebView2.WinForms.WebView2 webBrowser;
        private AdvancedLabel labNoData;

        public BrokerMessageScreen(BrokerModels.MessageWithActions messageInfo)
        {
            InitializeComponent();
            ForbidHeaderMenuDisplaying = true;
            TopMost = true;
            message = messageInfo;
            isDrawCaptionSeparator = true;
            // A non-empty radiobuttuns list switches a ControlSpecialBroker message to the custom
            // button layout and also enables the caption close button further down.
            var isControlSpecialBroker = messageInfo.radiobuttuns.Any();
            panelMain.BackColor = ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_BackgroundColor;
            panelBottom.BackColor = Color.Transparent;
            customButtonsPanel.BackColor = Color.Transparent;
            butOk.Anchor = butCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            webBrowser.Dock = DockStyle.Fill;
            labNoData.Dock = DockStyle.Fill;
            labNoData.Visible = false; 
            webBrowser.Visible = false;
            // Detached again in Dispose so the static handler does not keep this form reachable.
            webBrowser.CoreWebView2InitializationCompleted += WebView2ErrorHandler.OnInitializationCompleted;
            // Paired with the Unsubscribe in OnClosing; every dialog listens for broker
            // notifications only while it is open.
            ApplicationContext.TerminalContext().Connection.GetBrokerMessages().Subscribe(OnMessageReceived);
            // Information and YesNoCancel messages, or any message when the router has a value for
            // "BrokerMessage.Cancel", show only OK, moved into Cancel's slot at the right edge.
            if (messageInfo.type == BrokerMessageKind.BrokerMessageType.YesNoCancel || messageInfo.type == BrokerMessageKind.BrokerMessageType.Information || AppPaths.Router.HasValue("BrokerMessage.Cancel"))
            {
                butCancel.Visible = false;
                butOk.Location = butCancel.Location;
            }
            // YesNo leaves only Cancel, whose click exits the application.
            if (messageInfo.type == BrokerMessageKind.BrokerMessageType.YesNo)
                butOk.Visible = false;

            if (messageInfo.type == BrokerMessageKind.BrokerMessageType.ControlSpecialBroker)
            {
                butCancel.Visible = false;
                // With custom buttons, each choice closes the dialog itself. Without them, a lone
                // OK is shown in Cancel's slot.
                if (isControlSpecialBroker)
                {
                    butOk.Visible = false;
                    FillCustomButtonsPanel();
                }
                else
                    butOk.Location = butCancel.Location;
            }

            if (!string.IsNullOrEmpty(messageInfo.body))
            {
                var content = Utils.PrepareHtml(messageInfo.body);
                // When the message expects a radio or checkbox answer, escaped angle brackets are
                // restored so the body's input tags become real elements that ButOkOnClick can
                // query.
                if (messageInfo.radioButtonsValue != null)
                    content = content.Replace("&lt;", "<").Replace("&gt;", ">");
                var html = BuildHtml(content);
                // The navigation task is not awaited, so the page finishes loading after the
                // constructor has returned.
                WebView2Extensions2.NavigateToHtmlAsync(webBrowser, html);
                webBrowser.Visible = true;
            }
            else
                labNoData.Visible = true;
            ThemeChanged();
            SetCaptions();
            // Only ControlSpecialBroker-style messages with choice buttons get a working caption
            // close button.
            AllowCloseButton = isControlSpecialBroker;
        }

        /// <summary>
        /// A click inside the caption close rectangle counts as acceptance: the action is marked
        /// done if requested, and OK prevents the application exit in OnClosing.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (closeButtonRect.Contains(e.Location))
            {
                if (message.doAction)
                    Task.Run(() => ApplicationContext.TerminalContext().Connection.DCache?.GetActionTracker()?.ActionDone(message.accountId, message.sourceToken));
                DialogResult = DialogResult.OK;
                return;
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Stacks one 340x25 button per radio option, starting 17px down with a 9px gap. For two
        /// options the buttons sit at y=17 and y=51, height ends at 85, and the bottom panel
        /// becomes 85+7=92px tall.
        /// </summary>
        void FillCustomButtonsPanel()
        {
            int interval = 9;
            int height = 17;
            foreach (var radiobutton in message.radiobuttuns)
            {
                var customButton = new AdvancedButton();
                customButton.Size = new Size(340, 25);
                customButton.Location = new Point(0, height);
                customButton.Text = radiobutton.GetCaption();
                customButton.Tooltip = radiobutton.GetHelp();
                // The option object is kept in Tag so the shared click handler knows which choice
                // was made.
                customButton.Tag = radiobutton;
                customButton.Margin = new Padding(0);
                customButton.Click += customButton_Click;
                customButtonsPanel.Controls.Add(customButton);
                height += customButton.Height + interval;
            }
            height += 7;
            customButtonsPanel.Visible = true;
            customButtonsPanel.Height = panelBottom.Height = height;
        }

        /// <summary>
        /// Sends a ButtonChoice response carrying the clicked option's value, order id and trader
        /// id, marks the action done if requested, then closes with OK. The awaits keep the dialog
        /// open until both calls finish, and a null DCache skips them silently.
        /// </summary>
        async void customButton_Click(object sender, EventArgs e)
        {
            var button = sender as AdvancedButton;
            var radioButton = button.Tag as BrokerModels.BrokerMessageRadioButton;
            AccountPerformance.DebugTrace.Write(radioButton.GetRadioButtonName());
            var brokerResponceCaseMessage = new BrokerResponses.BrokerResponceCaseMessage();
            brokerResponceCaseMessage.SetAccountId(message.accountId);
            brokerResponceCaseMessage.SetResponceCaseCode(BrokerResponses.ResponceCaseCode.ButtonChoice);
            brokerResponceCaseMessage.SetResponceCaseName(radioButton.GetRadioButtonValue());

            brokerResponceCaseMessage.SetOrderExtId(message.orderExtId);
            brokerResponceCaseMessage.SetTraderID(ApplicationContext.TerminalContext().GetAccountService().GetTraderInfo().AccountId);
            await Task.Run(() => ApplicationContext.TerminalContext().Connection.DCache?.SendBrokerResponse(brokerResponceCaseMessage));
            if (message.doAction)
            {
                await Task.Run(() => ApplicationContext.TerminalContext().Connection.DCache?.GetActionTracker()?.ActionDone(message.accountId, message.sourceToken));
            }
            if (Utils.IsDebugMode)
            {
                Utils.Log("BrokerMessageScreen", brokerResponceCaseMessage.HasMessage() ? brokerResponceCaseMessage.GetMessage() : "OK", MessageSeverity.Info);
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closes the dialog with OK when a broker notification carries this message's accountId
        /// and the message is flagged doSave. Empty strings, or a form with no message, are
        /// ignored. Errors are logged, not thrown.
        /// </summary>
        public void OnMessageReceived(string s)
        {
            try
            {
                if (string.IsNullOrEmpty(s) || message == null)
                    return;
                if (message.accountId == s && message.doSave)
                {
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
        }


        /// <summary>
        /// Keeps the custom button panel centred horizontally in the bottom panel. The null check
        /// skips centring until the panel has been created.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (customButtonsPanel != null)
                customButtonsPanel.Location = new Point(panelBottom.Width / 2 - customButtonsPanel.Width / 2);
        }

        /// <summary>
        /// Any result other than OK, such as Cancel from butCancel or a plain window close, shuts
        /// down the whole application.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            ApplicationContext.TerminalContext().Connection.GetBrokerMessages().Unsubscribe(OnMessageReceived);
            if (DialogResult != DialogResult.OK)
                Application.Exit();
        }

        void SetCaptions()
        {
            // A null title falls back to the localized default caption; an empty title is used as
            // it is.
            Text = message.messageTitle == null ? AppPaths.Router.Label("BrokerMessage.Text") : message.messageTitle;
            butOk.Text = AppPaths.Router.Label("BrokerMessage.OK");
            butCancel.Text = AppPaths.Router.Label("BrokerMessage.Cancel");
        }

        /// <summary>
        /// Blocks until the user closes the dialog. It then clears IsDialogOpen and runs the
        /// pending close callbacks. A null message shows nothing and runs no callbacks.
        /// </summary>
        public static void ShowMessage(BrokerModels.MessageWithActions messageInfo)
        {
            if (messageInfo == null)
                return;
            IsDialogOpen = true;
            using (BrokerMessageScreen form = new BrokerMessageScreen(messageInfo))
            {
                form.Size = new Size(defaultWidth, defaultHeight);
                form.CenterToScreen();
                form.ShowDialog();
            }

            IsDialogOpen = false;
            InvokeCloseCallback();
        }

        public static void AddCloseCallback(Action onClose)
        {
            OnCloseCallback += onClose;
        }

        /// <summary>
        /// Runs every registered callback once, then unregisters it. The invocation list is copied
        /// before the call, so callbacks added during the call survive for the next dialog. The
        /// finally block removes the copied ones even if one of them throws.
        /// </summary>
        private static void InvokeCloseCallback()
        {
            if (OnCloseCallback is null)
                return;
            List<Action> callbacks = OnCloseCallback.GetInvocationList().OfType<Action>().ToList();
            try
            {
                OnCloseCallback?.Invoke();
            }
            finally
            {
                callbacks.ForEach(_ => OnCloseCallback -= _);
            }
        }

        /// <summary>
        /// For messages with radioButtonsValue, reads the user's answer from the rendered page's
        /// inputs. It then sends a Confirmed response, marks the action done if requested, and
        /// closes with OK. Even on an exception the result is OK, so a failure here never exits the
        /// application.
        /// </summary>
        private async void ButOkOnClick(object sender, EventArgs e)
        {
            if (message == null)
                return;
            try
            {
                if (webBrowser != null && message.radioButtonsValue != null)
                {
                    var inputs = await WebView2Extensions2.GetElementsByTagAsync(webBrowser, "input");
                    string selectedValue = null;
                    // Every input is checked and the last match wins. A checked radio counts only
                    // if its mapped value appears in radioButtonsValue. A checkbox contributes
                    // "true" or "false" by its state, again only if that string is allowed.
                    foreach (var input in inputs.OfType<HtmlInputElement>())
                    {
                        string inputType = await input.GetAttributeAsync<string>("type");
                        if (inputType?.ToLower() == "radio") 
                        {
                            bool isSelected = await input.GetCheckedAsync();
                            if (isSelected)
                            {
                                string s = await input.GetAttributeAsync<string>("value");
                                // A radio with no value attribute would make ToBooleanText throw;
                                // the catch below logs it and still closes with OK.
                                string choice = ToBooleanText(s);
                                if (message.radioButtonsValue.Contains(choice))
                                {
                                    selectedValue = choice;
                                }
                            }
                        }
                        else if (inputType?.ToLower() == "checkbox")
                        {
                            string s = await input.GetCheckedAsync() ? "true" : "false";
                            if (message.radioButtonsValue.Contains(s))
                            {
                                selectedValue = s;
                            } 
                        }
                    }

                    // With no matching input, nothing is sent to the broker, but the action
                    // tracker and dialog close below still run.
                    if (!string.IsNullOrEmpty(selectedValue))
                    {
                        var responseCase = new BrokerResponses.BrokerResponceCaseMessage();
                        responseCase.SetAccountId(message.accountId);
                        responseCase.SetResponceCaseCode(BrokerResponses.ResponceCaseCode.Confirmed);
                        responseCase.SetResponceCaseName(selectedValue);
                        responseCase.SetOrderExtId(message.orderExtId);
                        await Task.Run(() => ApplicationContext.TerminalContext().Connection.DCache?.SendBrokerResponse(responseCase));
                        if (Utils.IsDebugMode)
                        {
                            Utils.Log("BrokerMessageScreen", responseCase.HasMessage() ? responseCase.GetMessage() : "OK", MessageSeverity.Info);
                        }
                    }
                    else if (Utils.IsDebugMode)
                    {
                        Utils.Log("BrokerMessageScreen", $@"Can't find radio with ""value"" attributes or checkbox", MessageSeverity.Warning);
                    }
                }

                if (message.doAction)
                    await Task.Run(() => ApplicationContext.TerminalContext().Connection.DCache?.GetActionTracker()?.ActionDone(message.accountId, message.sourceToken));
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                Utils.Log(exception);
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Maps "yes"/"no" in any letter case to "true"/"false" so radio values can be matched
        /// against radioButtonsValue. For example "Yes" becomes "true" and "maybe" comes back
        /// unchanged. A null input throws.
        /// </summary>
        internal static string ToBooleanText(string input)
        {
            if (input.ToLower() == "yes")
                return "true";
            else if (input.ToLower() == "no")
                return "false";
            else return input;
        }

        /// <summary>
        /// Shuts down the main window first, when it is loaded, and then exits the application.
        /// </summary>
        private void CancelButOnClick(object sender, EventArgs e)
        {
            if (MainForm.window.IsLoaded)
            {
                MainForm.window.CloseWindow(new CancelEventArgs(), true);
            }
            Application.Exit();
        }

        /// <summary>
        /// Wraps content in a full HTML page whose colours come from the current theme at call
        /// time. Body text defaults to 11px Arial and table rows to Tahoma. Any failure is logged
        /// and yields an empty string.
        /// </summary>
        public static string BuildHtml(string content, string fontFamily = null, string fontSize = null)
        {
            try
            {
                // Scrollbar colours for the html and body elements, with face and track taken from
                // the theme.
                var style =
                    (@"html, body {
	                    scrollbar-3dlight-color:#5A5A5A; 
	                    scrollbar-arrow-color:#949494;
	                    scrollbar-highlight-color: #5A5A5A;
                        scrollbar-face-color: " + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.TableBackcolor) + @";
	                    scrollbar-shadow-color:#5A5A5A;
	                    scrollbar-darkshadow-color:#5A5A5A;
	                    scrollbar-track-color: " + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.Window_BackgroundColor) + @";
                    }");

                return
                    @"
                <html>
                <head>
	            <meta http-equiv='Content-Type' content='text/html; charset=windows-1251'/>

                <style> 
                body{
                    margin:0;
                    overflow:auto; 
                    padding-top: 5px;
    	            padding-left: 5px;
    	            padding-right: 5px;
    	            padding-bottom: 3px;
    	            text-align:left;
                    font-size: " + (!string.IsNullOrEmpty(fontSize) ? fontSize : "11px") + @";
    	            font-weight: normal;
    	            color: " + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.TableForeColor) + @"; 
    	            background-color: " + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.TableAlternativeBackgroundColor) + @";
    	            font-family: " + (!string.IsNullOrEmpty(fontFamily) ? "'" + fontFamily + "'" : "'Arial'") + @";
                }
   
                table
                {
                    width:100%;
                    heigth:100%; 
                }
              " +
                    style + @"

                .name_cell
                {
                    width: 50%;
                }

                tr{
                    height: 14px;
                    line-height:14px;
                    font-size: " + (!string.IsNullOrEmpty(fontSize) ? fontSize : "11px") + @";
                    font-family: " + (!string.IsNullOrEmpty(fontFamily) ? "'" + fontFamily + "'" : "'Tahoma'") + @";
                    color:" + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.ContentColor) + @";
                }

                tr.odd{
                    background-color:" + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.TableAlternativeBackgroundColor) + @";
                }
                /*table holder*/                
                .conainer{
                    double:left;
                    /*width:375px;*/
                    width:100%;
                    min-width:375px;
                    /*margin-left:7px;
                    margin-right:7px;
                    margin-top:7px;*/
                    overflow:auto;
                }
                td{
                    vertical-align:top;
                }

                caption{
                    padding-left: 10px;
                    height: 17px;
                    line-height:17px;
                    text-align:left;
                    border:1px solid " + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.TableGridColor) + @";
                    background-color:" + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.TableHeaderBackColor) + @";     
                }
                .transparent tr.odd,.transparent table,.transparent caption {background-color:transparent}
                .transparent tr.odd,.transparent table,.transparent  .value_cell,.transparent  .name_cell,.transparent caption{border: 0px}

                </style>
                <script type='text/javascript'>
                function checkKeyCode(evt)
                {
                    var evt = (evt) ? evt : ((event) ? event : null);
                    var node = (evt.target) ? evt.target : ((evt.srcElement) ? evt.srcElement : null);
                    if(event.keyCode==116)
                    {
                        evt.keyCode=0;
                        return false;
                    }
                }
                document.onkeydown=checkKeyCode;
                </script>
                </head>
                <body style='background-color: " + ColorTranslator.ToHtml(ThemeManager.GetCurrent().ThemeBrushes.Colors.ContentBackGroundColor) + @";'>
                <div style='double:left;'>" +
                    @"<div class='conainer'>" + content + @"</div>
                </div>" +
                    @"</body></html>";
            }
            catch (Exception exception)
            {
                Utils.Log(exception);
                return "";
            }
        }

        /// <summary>
        /// Removes the static WebView2 handler added in the constructor before the usual component
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            webBrowser.CoreWebView2InitializationCompleted -= WebView2ErrorHandler.OnInitializationCompleted;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer-style layout code. panelBottom is added after the Fill-docked panelMain, so it
        /// is docked first and panelMain fills whatever space remains above it.
        /// </summary>
        private void InitializeComponent()
        {
            panelMain = new Panel();
            labNoData = new AdvancedLabel();
            webBrowser = new Microsoft.Web.WebView2.WinForms.WebView2();
            panelTop = new Panel();
            panelBottom = new Panel();
            customButtonsPanel = new Panel();
            butOk = new AdvancedButton();
            butCancel = new AdvancedButton();
            panelMain.SuspendLayout();
            panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)butOk).BeginInit();
            ((System.ComponentModel.ISupportInitialize)butCancel).BeginInit();
            SuspendLayout();
            panelMain.BackColor = SystemColors.Control;
            panelMain.Controls.Add(labNoData);
            panelMain.Controls.Add(webBrowser);
            panelMain.Controls.Add(panelTop);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Location = new Point(0, 0);
            panelMain.Margin = new Padding(0);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(606, 374);
            panelMain.TabIndex = 0;
            labNoData.CustomBackColor = Color.Empty;
            labNoData.CustomForeColor = Color.Empty;
            labNoData.Location = new Point(359, 221);
            labNoData.Name = "labNoData";
            labNoData.Size = new Size(75, 23);
            labNoData.TabIndex = 4;
            labNoData.Text = "No Data";
            labNoData.TextAlign = ContentAlignment.MiddleLeft;
            labNoData.TextAlignment = StringAlignment.Center;
            labNoData.TextLineAlignment = StringAlignment.Center;
            webBrowser.Location = new Point(32, 88);
            webBrowser.MinimumSize = new Size(20, 20);
            webBrowser.Name = "webBrowser";
            webBrowser.Size = new Size(160, 106);
            webBrowser.TabIndex = 3;
            panelTop.BackColor = SystemColors.Control;
            panelTop.BorderStyle = BorderStyle.FixedSingle;
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Margin = new Padding(0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(606, 53);
            panelTop.TabIndex = 2;
            panelTop.Visible = false;
            panelBottom.BackColor = SystemColors.Control;
            panelBottom.BorderStyle = BorderStyle.None;
            panelBottom.Controls.Add(butOk);
            panelBottom.Controls.Add(butCancel);
            panelBottom.Controls.Add(customButtonsPanel);
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Location = new Point(0, 374);
            panelBottom.Margin = new Padding(0);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new Size(606, 43);
            panelBottom.TabIndex = 1;
            customButtonsPanel.BackColor = SystemColors.Control;
            customButtonsPanel.Name = "customButtonsPanel";
            customButtonsPanel.Visible = false;
            customButtonsPanel.Margin = new Padding(0);
            customButtonsPanel.AutoSize = true;
            butOk.AccessibleRole = AccessibleRole.PushButton;
            butOk.BackColor = Color.FromArgb(0, 212, 208, 200);
            butOk.Checked = false;
            butOk.Cursor = Cursors.Default;
            butOk.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            butOk.Image = null;
            butOk.ImageAlign = ContentAlignment.MiddleLeft;
            butOk.Location = new Point(164, 4);
            butOk.MinimumDropDownSize = new Size(0, 0);
            butOk.Name = "butOk";
            butOk.Size = new Size(100, 25);
            butOk.StandartContextMenuBehaviour = true;
            butOk.TabIndex = 4;
            butOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            butOk.TabStop = true;
            butOk.Style = AdvancedButtonStyle.Standard;
            butOk.Text = "OK";
            butOk.Tooltip = null;
            butOk.Click += ButOkOnClick;
            butCancel.AccessibleRole = AccessibleRole.PushButton;
            butCancel.BackColor = Color.FromArgb(0, 212, 208, 200);
            butCancel.Checked = false;
            butCancel.Cursor = Cursors.Default;
            butCancel.DialogResult = DialogResult.Cancel;
            butCancel.Font = new Font("Tahoma", 11.25F, FontStyle.Regular, GraphicsUnit.Pixel);
            butCancel.Image = null;
            butCancel.ImageAlign = ContentAlignment.MiddleLeft;
            butCancel.Location = new Point(268, 4);
            butCancel.MinimumDropDownSize = new Size(0, 0);
            butCancel.Name = "butCancel";
            butCancel.Size = new Size(100, 25);
            butCancel.StandartContextMenuBehaviour = true;
            butCancel.TabIndex = 5;
            butCancel.TabStop = true;
            butCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            butCancel.Style = AdvancedButtonStyle.Standard;
            butCancel.Text = "Cancel";
            butCancel.Tooltip = null;
            butCancel.Click += CancelButOnClick;
            ClientSize = new Size(606, 415);
            MinimumSize = new Size(300, 300);
            Controls.Add(panelMain);
            Controls.Add(panelBottom);
            Name = "BrokerMessageScreen";
            Text = "BrokerMessageScreen";
            panelMain.ResumeLayout(false);
            panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)butOk).EndInit();
            ((System.ComponentModel.ISupportInitialize)butCancel).EndInit();
            ResumeLayout(false);
        }
    }
}
