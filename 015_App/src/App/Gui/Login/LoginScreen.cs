/*
 * Drives a borderless Windows Forms login window: it lists the current user's visible connections,
 * shows the credential fields that the selected connection's vendor metadata asks for, checks
 * them, and then connects on a worker task while it polls the data cache until loading ends. The
 * shared state is the connection list and its first selected connection. The combo, text and
 * checkbox handlers write into that connection, so isConnectionsComboBoxChanging must be set while
 * code fills the fields, or the handlers write the values back. GetLoginStatus feeds SetStatus,
 * which toggles buttons and fields and then calls UpdateControlsLocation to stack them again.
 * Cancellation flows through cancelRequested and loginCancellation, which the cancel button and
 * the FormClosing handler set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountsPanel;
using AppSettings;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.gui.screen;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Dispatch;
using Localization;
using NetTrader;
using Serialization2;
using AppContext = AppContext2.AppContext;
using Message = com.TalnoNor.Trading.message.Message;

namespace App.Gui.Login
{
    [ControlName("LoginScreen")]
    public partial class LoginScreen : LoginForm, IThemeListener
    {
        /// <summary>
        /// True unless localization marks the save-password checkbox hidden or the firm type equals
        /// 2. A null firm type does not equal 2, so saving stays allowed in that case. SetPassField
        /// and RefreshLoginOptions both read this, so a connection's stored save flag is ignored
        /// whenever this is false.
        /// </summary>
        private bool CanSavePassword
        {
            get
            {
                if (Localizer.IsHidden("screen.LoginScreen.SavePassCheckBox")) return false;
                var firmType = FirmSettings.GetFirmType();
                return firmType != 2;
            }
        }

        /// <summary>
        /// Offset passed to FormBackground.Apply at the end of the constructor. Dealer terminals
        /// draw the background at the origin, and other builds shift it by (-219, -210). It is
        /// virtual so subclasses can supply their own offset.
        /// </summary>
        protected virtual Point BackgroundImageOffsetPosition
        {
            get { return BrandingSettings.IsDealerTerminal() ? Point.Empty : new Point(-219, -210); }
        }

        /// <summary>
        /// Runs once, before the first instance is built. It points the shared UiCallbacks hooks at
        /// this program's dialog factory, error message box and change-password dialog, and then
        /// has the message box cache its delegates.
        /// </summary>
        static LoginScreen()
        {
            UiCallbacks.ViewFactory = NetTrader.DialogFactory.Create;
            UiCallbacks.ShowError = OrderEntry.AdvancedMessageBox.ShowErrorMessage;
            UiCallbacks.ChangePassword = NetTrader.ChangePasswordDialog.ShowChangePasswordDialog;
            OrderEntry.AdvancedMessageBox.CacheDelegates();
        }

        /// <summary>
        /// Clears isOpen after the base class has raised Closed; OnShown is where it is set.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            isOpen = false;
        }

        /// <summary>
        /// The key buffer is created before InitializeComponents because OnKeyPress enqueues into
        /// it. All later setup sits in a try whose empty catch lets the form open even if a theme
        /// bitmap or service call fails partway through, leaving the remaining steps undone.
        /// </summary>
        public LoginScreen(AppContext appContext, ConnectionList connList, DataCache2 dataCache)
            : base(connList, dataCache)
        {
            keyBuffer = new Queue<char>();
            InitializeComponents();

            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            try
            {
                // The guide icon is built in code and placed inside errorPanel at (10, 8), in
                // front of the labels. It stays hidden until SetLoginErrorMessage finds a
                // connection guide for the active vendor, and ClearLoginErrorMessage hides it
                // again.
                guideIcon = new PictureBox();
                guideIcon.Image = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.guide.png", false);
                guideIcon.Size = new Size(22, 30);
                guideIcon.Left = 10;
                guideIcon.Top = 8;
                guideIcon.Cursor = Cursors.Hand;
                guideIcon.Click += GuideIconClick;
                guideIcon.Visible = false;
                errorPanel.Controls.Add(guideIcon);
                guideIcon.BringToFront();

                // Sets Cursor.Clip to an empty rectangle, which removes any confinement of the
                // pointer so it can reach the whole screen and this window.
                Cursor.Clip = Rectangle.Empty;

                context = appContext;
                logo.Image = null;
                Icon = Localizer.GetIcon("resources.Icon.ico");
                Text = Branding.GetTitle();
                LoginButton.Focus();
                Localize();
                InitConnectionsComboBox();
                // The status is applied only after the selector is filled, because SetStatus reads
                // the selector's item count to decide whether it shows.
                SetStatus(GetLoginStatus());

                // One bold theme font is shared by the form, both text boxes, the error label, the
                // three buttons and the checkbox.
                LoginNameBox.Font = PasswordBox.Font = errorLabel.Font = Font = LoginButton.Font = cancelButton.Font = DisconnectButton.Font = savePassCheckBox.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;

                errorLabel.ShowToolTip = true;
                LoginButton.AdvancedButtonStyle = cancelButton.AdvancedButtonStyle = DisconnectButton.AdvancedButtonStyle = AdvancedButtonStyle.LightBlue;
                registrationLinkLabel.LinkColor = forgotLinkLabel.LinkColor = chatLinkLabel.LinkColor = ThemeManager.Current2().ThemePalette.LinkColor;
                errorLabel.ForeColor = brandingLoginMessageLabel.ForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;

                // EnvironmentManager may return null. In that case no events are subscribed and
                // the account links are treated as not loaded from the server. The two
                // subscriptions made here are removed again in the FormClosing handler.
                var init = EnvironmentManager.Instance();
                if (init != null)
                {
                    init.SubscribeInitializeEnd(RefreshConnectionStatus);
                    init.SubscribeConnectionsChanged(HandleConnectionsChanged);
                }

                Localize();
                if (init != null) RefreshLoginOptions(init.IsServerLoaded());
                else RefreshLoginOptions(false);

                // Enter in the login box moves focus to the password box, and Enter in the
                // password box starts the login.
                LoginNameBox.KeyDown += Connections_KeyDown;
                PasswordBox.KeyDown += LoginButton_KeyDown;
                // Pressing and dragging on the logo, the labels or the error panel moves the
                // window. MouseDown drops the control's mouse capture, and MouseMove forwards the
                // move to the form's OnMouseMove, which starts the drag.
                foreach (Control c1 in new Control[] { logo, connectingLabel, errorPanel, connectingLabel, errorLabel })
                {
                    c1.MouseDown += CloseForm_MouseDown;
                    c1.MouseMove += CloseForm_MouseMove;
                }
                LoadLinkVisibility();
                // ThemeChanged chooses backgroundImageName, so it has to run before
                // FormBackground.Apply reads that name on the next line.
                ThemeChanged();
                Visuals.FormBackground.Apply(this, backgroundImageName, BackgroundImageOffsetPosition, true);
            }
            catch
            {

            }


        }

        /// <summary>
        /// Factory that binds the form to the current user's context, connection list and data
        /// cache. In standalone mode it returns a LoginForm2 instead. Each call reads
        /// AppContext.CurrentUser() anew.
        /// </summary>
        public static LoginScreen Create()
        {
            if (Utils.IsStandaloneMode)
            {
                return new LoginForm2(AppContext.CurrentUser(), AppContext.CurrentUser().GetConnectionList(), AppContext.CurrentUser().DataCache);
            }
            return new LoginScreen(AppContext.CurrentUser(), AppContext.CurrentUser().GetConnectionList(), AppContext.CurrentUser().DataCache);
        }


        /// <summary>
        /// Opens the active vendor's connection guide in the browser panel when one is defined.
        /// GetActiveVendorMeta returns null for the one vendor name it compares against, so nothing
        /// opens for that vendor.
        /// </summary>
        private void GuideIconClick(object sender, EventArgs e)
        {
            var ev = GetActiveVendorMeta();
            if (ev != null && !String.IsNullOrEmpty(ev.ConnectionGuide))
                Panels.BrowserPanel.OpenUrl(ev.ConnectionGuide);
        }

        /// <summary>
        /// Passes a child control's mouse move to the form, so the window drag in OnMouseMove also
        /// starts from the logo and labels.
        /// </summary>
        void CloseForm_MouseMove(object sender, MouseEventArgs e)
        {
            this.OnMouseMove(e);
        }

        /// <summary>
        /// Drops the child control's mouse capture, so the press is not held by that control while
        /// the window is dragged.
        /// </summary>
        void CloseForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender is Control) (sender as Control).Capture = false;
        }

        /// <summary>
        /// Enter in the password box runs the same validation and login as a click on the Login
        /// button.
        /// </summary>
        void LoginButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) HandleLoginButtonClick(sender, e);
        }

        void Connections_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) PasswordBox.Focus();
        }

        /// <summary>
        /// Adds the Win32 CS_DROPSHADOW class style, so the borderless window is drawn with a drop
        /// shadow.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                const int CS_DROPSHADOW = 0x00020000;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        /// <summary>
        /// Drops the references to the context, connection list and cache. It also clears the
        /// static ActiveLoginScreen that OnShown set, so that helper no longer points at this form
        /// once it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            context = null;
            connectionList = null;
            dataCache = null;
            Ui2.ComboHelper.ActiveLoginScreen = null;
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Click handler of the small close button. closeRequested keeps OnShown from opening the
        /// connection setup dialog. If the first selected connection is still in the Connecting
        /// state, every connection is torn down before the form closes; a connection that is
        /// already connected is left as it is.
        /// </summary>
        void HandleCancelButtonClick(object sender, EventArgs e)
        {
            closeRequested = true;

            if (connectionList.SelectedConnections() != null && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0].GetState() == AccountLevel.Connecting)
            {
                connectionList.DisconnectAll();
            }
            this.Close();
        }

        /// <summary>
        /// Draws the theme's one-pixel border. The rectangle shrinks by one because DrawRectangle
        /// covers width plus one pixels: a 310-pixel-wide client area gives a 309-wide rectangle
        /// that spans x 0 to 309.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = this.ClientRectangle;
            rect.Width -= 1;
            rect.Height -= 1;
            e.Graphics.DrawRectangle(ThemeManager.Current2().ThemePalette.LoginScreen_Border_Pen, rect);
        }

        /// <summary>
        /// Sets the near-black back color (0, 0, 1), which OnVisibleChanged makes the transparency
        /// key, so any area left in that exact color is see-through. This method only chooses the
        /// name of the background image; the constructor applies it right after calling this
        /// method.
        /// </summary>
        public virtual void ThemeChanged()
        {
            this.BackColor = Color.FromArgb(0, 0, 1);
            closeButton.ApplyImages(ThemeManager.Current2().ThemePalette.GetBitmap("components.buttons.9x9_close_blue.png", false),
                                    ThemeManager.Current2().ThemePalette.GetBitmap("components.buttons.9x9_close_red.png", false),
                                    ThemeManager.Current2().ThemePalette.GetBitmap("components.buttons.9x9_close_blue.png", false),
                                    ThemeManager.Current2().ThemePalette.GetBitmap("components.buttons.9x9_close_blue.png", false),
                                    null, null, false);
            if (BrandingSettings.IsDealerTerminal())
            {
                backgroundImageName = "g_login.login_background_dealerTerminal.png";
            }
            else
            {
                backgroundImageName = "g_login.login_background.png";
            }
            logo.Image = ThemeManager.Current2().ThemePalette.GetBitmap(BrandingSettings.IsDealerTerminal() ? "g_login.login_branding_dealerTerminal.png" : "g_login.login_branding.png", false);
            guideIcon.Image = ThemeManager.Current2().ThemePalette.GetBitmap("g_login.guide.png", false);
            savePassCheckBox.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
        }

        /// <summary>
        /// Drops the form's mouse capture after a press, as CloseForm_MouseDown does for the child
        /// controls, ahead of the drag message sent in OnMouseMove.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Capture = false;
        }

        /// <summary>
        /// While the left button is held, sends WM_NCLBUTTONDOWN with HT_CAPTION. Windows then
        /// treats the press as a title-bar press and moves the borderless window with the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            const int WM_NCLBUTTONDOWN = 0xA1;
            const int HT_CAPTION = 0x2;
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
                NativeMethods.SendMessage(this.Handle, WM_NCLBUTTONDOWN, (IntPtr)HT_CAPTION, IntPtr.Zero);
        }

        /// <summary>
        /// The transparency key is set to the back color every time visibility changes. When the
        /// form becomes visible it is activated, so it takes keyboard focus.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            this.TransparencyKey = this.BackColor;
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                this.Activate();
            }
        }

        /// <summary>
        /// Decides which links, selectors and messages show. Without server data both account links
        /// are hidden; otherwise LoadLinkVisibility decides. A fatal error message, if one is set,
        /// replaces the error label text. Any exception is swallowed, and the steps after it are
        /// skipped.
        /// </summary>
        public void RefreshLoginOptions(bool isLoadFromServer)
        {
            try
            {
                if (isLoadFromServer)
                {
                    LoadLinkVisibility();
                }
                else
                {
                    registrationLinkLabel.Visible = false;
                    forgotLinkLabel.Visible = false;
                }
                if (!String.IsNullOrEmpty(Utils.FatalErrMsg))
                {
                    errorLabel.Text = Utils.FatalErrMsg;
                }
                // The language selector is shown, and filled with languages, only when language
                // selection is enabled.
                localesComboBox.Visible = Utils.IsLanguageSelectionEnabled();
                if (Utils.IsLanguageSelectionEnabled())
                {
                    LoadLanguages();
                }
                savePassCheckBox.Visible = CanSavePassword;
                chatLinkLabel.Visible = !Localizer.IsHidden("screen.LoginScreen.ChatLinkLabel");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fills the language selector with one item per language. The display text is the
        /// localized language name, and the value is the language key that
        /// localesComboBox_SelectedIndexChanged later passes to ApplyLanguage. The current language
        /// is preselected; if it is not in the list, the first item is.
        /// </summary>
        private void LoadLanguages()
        {
            localesComboBox.Items.Clear();
            string[] langs = Localizer.GetLanguages();
            Utils.ComboItem[] items = new Utils.ComboItem[langs.Length];
            Utils.ComboItem defItem = null;


            for (int i = 0; i < langs.Length; i++)
            {
                string lan = Localizer.GetLanguageKey(langs[i]);
                items[i] = new Utils.ComboItem(Localizer.GetString(lan), langs[i]);
                if (langs[i] == Localizer.CurrentLanguage()) defItem = items[i];
            }

            localesComboBox.Items.AddRange(items);
            localesComboBox.SelectedItem = defItem != null ? defItem : items[0];
        }

        /// <summary>
        /// The registration link shows only when branding allows registration, a registration link
        /// exists and localization does not hide the label. The forgot-password link is hidden when
        /// a context exists and the property BRANDING_FORGOTPWD_URL is "-1", or when localization
        /// hides the label.
        /// </summary>
        private void LoadLinkVisibility()
        {
            if (!BrandingSettings.HasRegistration() || String.IsNullOrEmpty(Branding.GetRegistrationLink()) || Localizer.IsHidden("screen.LoginScreen.RegistrationLinkLabel"))
            {
                registrationLinkLabel.Visible = false;
            }
            else
            {
                registrationLinkLabel.Visible = true;
            }

            if ((context != null && EnvironmentManager.GetProperty("BRANDING_FORGOTPWD_URL") == "-1") || Localizer.IsHidden("screen.LoginScreen.ForgotLinkLabel"))
            {
                forgotLinkLabel.Visible = false;
                return;
            }
            forgotLinkLabel.Visible = true;
        }

        /// <summary>
        /// Callback for the end of environment initialization, which may arrive on another thread.
        /// In that case it re-posts itself to the UI thread with BeginInvoke and returns. On the UI
        /// thread it refreshes the login options from whether the server data is loaded. Errors are
        /// logged rather than thrown.
        /// </summary>
        public void RefreshConnectionStatus(object obj)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new WaitCallback(RefreshConnectionStatus), new object[] { obj });
                    return;
                }

                var init = EnvironmentManager.Instance();
                if (init != null)
                {
                    RefreshLoginOptions(init.IsServerLoaded());
                }

            }
            catch (Exception exp)
            {
                Utils.Logger(exp);
            }
        }

        /// <summary>
        /// KeyPreview is on, so Escape closes the window whichever control has the focus.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Keeps at most the last 13 typed characters. When '#' is typed and the buffer contains
        /// "*connections#" (exactly 13 characters) or "*console#", the connection setup dialog
        /// opens and the buffer is emptied. For example, typing x*console# leaves "x*console#" in
        /// the buffer, which contains the shorter sequence.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            keyBuffer.Enqueue(e.KeyChar);
            while (keyBuffer.Count >= 14) keyBuffer.Dequeue();

            if (keyBuffer.Last() == '#')
            {
                string keystroke = new string(keyBuffer.ToArray());
                if (keystroke.Contains("*connections#") || keystroke.Contains("*console#"))
                {
                    Connection_Click(this, EventArgs.Empty);
                    keyBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// Derives the status from the first selected connection: Connected if its state is
        /// Connected, and Ready for any other state. With no selection, or a null first entry, the
        /// result is NotSelected if the list holds any connections and NoConnections if it is
        /// empty.
        /// </summary>
        private LoginStatus GetLoginStatus()
        {
            if (connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
            {
                if (connectionList.SelectedConnections()[0].GetState() == AccountLevel.Connected)
                    return LoginStatus.Connected;

                return LoginStatus.Ready;
            }

            if (connectionList.GetCount() > 0)
                return LoginStatus.NotSelected;

            return LoginStatus.NoConnections;
        }

        /// <summary>
        /// Entry point for other code that needs to recompute the status and apply it.
        /// </summary>
        public void RefreshStatus()
        {
            SetStatus(GetLoginStatus());
        }

        /// <summary>
        /// Applies one status to the three buttons, the credential fields and the connection
        /// selector. Login, Disconnect and Cancel share one location, so each case shows at most
        /// one of them. The error and branding labels are visible exactly when the progress line is
        /// not, so they hide only while Connecting. Exceptions in the switch are swallowed, and
        /// UpdateControlsLocation still runs afterwards.
        /// </summary>
        private void SetStatus(LoginStatus status)
        {
            try
            {
                switch (status)
                {
                    case LoginStatus.Ready:
                        {
                            // Ready shows the selector only when there is more than one connection
                            // to choose from.
                            connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
                            connectionsComboBox.Enabled = true;
                            LoginNameBox.Enabled = PasswordBox.Enabled = securityTokenBox.Enabled = true;

                            LoginButton.Visible = true; LoginButton.Enabled = true; LoginButton.Focus();
                            DisconnectButton.Visible = false;
                            cancelButton.Visible = false;
                            processLine1.Visible = false;
                            errorLabel.Visible = brandingLoginMessageLabel.Visible = !processLine1.Visible;
                            connectingLabel.Visible = false;
                            break;
                        }
                    case LoginStatus.Connected:
                        {
                            DisconnectButton.Visible = true;
                            DisconnectButton.Focus();
                            LoginButton.Visible = false;
                            cancelButton.Visible = false;
                            LoginNameBox.Enabled = PasswordBox.Enabled = securityTokenBox.Enabled = false;
                            connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
                            connectionsComboBox.Enabled = false;
                            processLine1.Visible = false;
                            errorLabel.Visible = brandingLoginMessageLabel.Visible = !processLine1.Visible;
                            connectingLabel.Visible = false;
                            break;
                        }
                    // Connecting disables every input and leaves Cancel as the only button;
                    // cancelButton_Click handles it.
                    case LoginStatus.Connecting:
                        {
                            LoginNameBox.Enabled = PasswordBox.Enabled = securityTokenBox.Enabled = false;
                            connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
                            connectionsComboBox.Enabled = false;
                            LoginButton.Visible = false;
                            DisconnectButton.Visible = false;
                            cancelButton.Visible = true;
                            cancelButton.Focus();
                            processLine1.Visible = true;
                            errorLabel.Visible = brandingLoginMessageLabel.Visible = !processLine1.Visible;
                            connectingLabel.Visible = true;
                            updateLinkLabel.Visible = false;
                            break;
                        }
                    case LoginStatus.NotSelected:
                        {
                            DisconnectButton.Visible = false;
                            cancelButton.Visible = false;
                            LoginButton.Visible = true;
                            LoginButton.Focus();
                            LoginButton.Enabled = false;
                            connectionsComboBox.Enabled = true;
                            processLine1.Visible = false;
                            errorLabel.Visible = brandingLoginMessageLabel.Visible = !processLine1.Visible;
                            LoginNameBox.Enabled = PasswordBox.Enabled = securityTokenBox.Enabled = false;
                            // NotSelected keeps the selector shown and enabled, so a connection
                            // can be picked.
                            connectionsComboBox.Visible = connectionsComboBox.Items.Count > 0;
                            connectionsComboBox.Enabled = true;
                            connectingLabel.Visible = false;
                            break;
                        }
                    // With no connections there is nothing to log into, so no button shows.
                    // OnShown opens the setup dialog when the list is empty.
                    case LoginStatus.NoConnections:
                        {
                            DisconnectButton.Visible = false;
                            LoginButton.Visible = false;
                            cancelButton.Visible = false;
                            connectionsComboBox.Enabled = false;
                            processLine1.Visible = false;
                            errorLabel.Visible = brandingLoginMessageLabel.Visible = !processLine1.Visible;
                            LoginNameBox.Enabled = PasswordBox.Enabled = securityTokenBox.Enabled = false;
                            connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
                            connectionsComboBox.Enabled = false;
                            connectingLabel.Visible = false;
                            break;
                        }
                }
            }
            catch
            {

            }
            // Layout runs after every status change, because whether the selector is visible moves
            // every control below it.
            UpdateControlsLocation();
        }

        /// <summary>
        /// Updates the progress text only when it differs from the text last shown. A null text
        /// clears both the label and the cached value.
        /// </summary>
        private void SetStatusText(string text)
        {
            if (text == null)
            {
                this.lastStatusText = this.connectingLabel.Text = "";
                return;
            }

            if (this.lastStatusText != text) this.connectingLabel.Text = this.lastStatusText = text;
        }

        /// <summary>
        /// Rebuilds the selector from a sorted copy of the list, keeping only visible connections,
        /// and then lets SetPassField select the current connection. Login is enabled and the
        /// selector shown only when at least one item exists; a later SetStatus can tighten the
        /// selector's visibility to more than one item.
        /// </summary>
        private void InitConnectionsComboBox()
        {
            List<Connection2> conn = connectionList.Connections.Cast<Connection2>().ToList();
            conn.Sort(new ConnectionInfoComparer());
            connectionsComboBox.Items.Clear();
            for (int i = 0; i < conn.Count; i++)
            {
                if (conn[i].IsVisible)
                {
                    connectionsComboBox.Items.Add(conn[i]);
                }

            }

            SetPassField();
            if (connectionsComboBox.Items.Count == 0)
            {
                LoginButton.Enabled = false;
            }
            else
            {
                LoginButton.Enabled = true;
            }

            connectionsComboBox.Visible = connectionsComboBox.Items.Count > 0;

            UpdateControlsLocation();
        }

        /// <summary>
        /// Stacks the controls from the logo down, all with a left edge of 55. The gaps shrink when
        /// a selector takes room. With the connections selector visible, whatever the language
        /// selector does, the field gaps become 24 and the checkbox gap 10. With only the language
        /// selector they are 32, 20, 10 and 35. Otherwise they are 43, 35, 19 and 58. The buttons,
        /// links and error panel stay at fixed heights.
        /// </summary>
        protected virtual void UpdateControlsLocation()
        {
            int move = 55;
            int mdt = 54;
            int lpt = 43;
            int errorLT = 35;
            int errorTB = 19;
            int ssping = 58;
            if (connectionsComboBox.Visible || (connectionsComboBox.Visible && localesComboBox.Visible))
            {
                int tb = 24;
                ssping = tb;
                errorLT = tb;
                lpt = tb;
                errorTB = 10;
            }
            else if (localesComboBox.Visible)
            {
                lpt = 32;
                errorLT = 20;
                errorTB = 10;
                ssping = 35;
            }

            logo.Location = new Point(move, mdt);
            // With the 57-pixel logo placed at y 54, logo.Bottom is 111, so the connections
            // selector starts at 135. Without that selector the login box starts at 111 + 43 =
            // 154, or at 111 + 32 = 143 when only the language selector shows.
            connectionsComboBox.Location = new Point(move, logo.Bottom + 24);
            LoginNameBox.Location = new Point(move, !connectionsComboBox.Visible ? logo.Bottom + lpt : connectionsComboBox.Bottom + lpt);
            PasswordBox.Location = new Point(move, LoginNameBox.Bottom + errorLT);
            // The token box takes the login box's position, since WithToken mode shows it in place
            // of the login and password boxes.
            securityTokenBox.Location = new Point(move, !connectionsComboBox.Visible ? logo.Bottom + lpt : connectionsComboBox.Bottom + lpt);

            // The checkbox follows whichever of the password box or the token box is visible,
            // shifted 3 pixels to the left.
            savePassCheckBox.Location = new Point(move - 3, (this.PasswordBox.Visible ? this.PasswordBox.Bottom : this.securityTokenBox.Bottom) + errorTB);
            LoginButton.Location = DisconnectButton.Location = cancelButton.Location = new Point(move, 343);
            forgotLinkLabel.Location = new Point(LoginButton.Left, LoginButton.Bottom + 3);
            registrationLinkLabel.Location = new Point(LoginButton.Left, forgotLinkLabel.Bottom);
            chatLinkLabel.Location = new Point(LoginButton.Left, registrationLinkLabel.Bottom);
            errorLabel.Left = connectingLabel.Left = move;
            errorPanel.Location = new Point(1, 377);
            if (Utils.IsLanguageSelectionEnabled())
            {
                localesComboBox.Location = new Point(move, savePassCheckBox.Bottom + ssping);
            }
            // The height is set again on every layout, and the close button is pinned 10 pixels in
            // from the top-right corner.
            Height = 410;
            closeButton.Location = new Point(this.Width - closeButton.Width - 10, 10);
        }

        /// <summary>
        /// Connection-list change events can come from other threads. Invoke runs the reload on the
        /// UI thread and blocks the caller until the reload has finished.
        /// </summary>
        private void HandleConnectionsChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { ReloadConnections(); }));
                return;
            }

            ReloadConnections();
        }

        /// <summary>
        /// Disconnects the current selection, then takes the current user's connection list in
        /// place of the old one. The selector is rebuilt with the changing flag set, so the field
        /// handlers do not write the cleared texts back into the connection.
        /// </summary>
        private void ReloadConnections()
        {
            DisconnectIfNeeded();
            connectionList = AppContext.CurrentUser().GetConnectionList();
            isConnectionsComboBoxChanging = true;
            InitConnectionsComboBox();
            isConnectionsComboBoxChanging = false;
        }

        /// <summary>
        /// Sets the field visibility.
        /// </summary>
        private void SetPassField()
        {
            // Both boxes are cleared first, so when nothing is selected they stay empty. A
            // selected connection then refills them from its stored login and, when saving is
            // allowed and switched on, from its stored password.
            LoginNameBox.Text = string.Empty;
            PasswordBox.Text = string.Empty;

            if (connectionList.SelectedConnections() != null && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
            {
                // IndexOf gives -1 when the selected connection is not among the visible items,
                // and that leaves the selector with nothing selected. Setting a new index raises
                // SelectedIndexChanged, whose handler re-selects that item and runs this method
                // again.
                int idx = connectionsComboBox.Items.IndexOf(connectionList.SelectedConnections()[0]);
                connectionsComboBox.SelectedIndex = idx;
                var cs = connectionList.SelectedConnections()[0].GetVendorMeta().screenMode;
                // The vendor's screen mode picks which credential fields show. Regular does not
                // touch the token box, so the token box keeps whatever visibility it had before.
                switch (cs)
                {
                    case LoginScreenMode.Regular:
                        {
                            LoginNameBox.Visible = this.PasswordBox.Visible = true;
                            break;
                        }
                    case LoginScreenMode.WithoutPassword:
                        {
                            LoginNameBox.Visible = true;
                            this.PasswordBox.Visible = false;
                            this.securityTokenBox.Visible = false;
                            break;
                        }
                    case LoginScreenMode.WithToken:
                        {
                            this.LoginNameBox.Visible = this.PasswordBox.Visible = false;
                            this.securityTokenBox.Visible = true;
                            break;
                        }
                    case LoginScreenMode.NoCredential:
                        {
                            this.LoginNameBox.Visible = this.PasswordBox.Visible = this.securityTokenBox.Visible = false;
                            break;
                        }

                }
                // The box is checked only when the connection saved its password and saving is
                // allowed. In that case the saved password fills the password box, the token box
                // and the Password property; otherwise all three get empty text. Setting Checked
                // raises CheckedChanged, which the changing flag suppresses.
                savePassCheckBox.Checked = connectionList.SelectedConnections()[0].GetSavePassword() && CanSavePassword;
                savePassCheckBox.Refresh();
                LoginNameBox.Text = connectionList.SelectedConnections()[0].GetLogin();
                this.PasswordBox.Text = securityTokenBox.Text = (savePassCheckBox.Checked) ? connectionList.SelectedConnections()[0].GetPassword() : "";
                Login = connectionList.SelectedConnections()[0].GetLogin();
                Password = (savePassCheckBox.Checked) ? connectionList.SelectedConnections()[0].GetPassword() : "";
            }

            // Localize runs again so the watermarks and texts match the fields now shown.
            Localize();
        }

        /// <summary>
        /// Handles the login button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleLoginButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Only visible fields are checked, in the order login, password, token, and the
                // first failure marks that box and stops the login. A login longer than 32
                // characters is rejected only when the firm type is null, so a 33-character name
                // passes whenever any firm type is set. Passwords and tokens may be up to 255
                // characters.
                if (connectionList.SelectedConnections()[0] != null)
                {
                    if (LoginNameBox.Visible)
                    {
                        if (string.IsNullOrEmpty(LoginNameBox.Text))
                        {
                            SetLoginNameErrorMessage(Localizer.GetString("screen.LoginScreen.Error.loginIdIsEmpty"));
                            return;
                        }

                        if (LoginNameBox.Text.Length > 32 && !FirmSettings.GetFirmType().HasValue)
                        {
                            SetLoginNameErrorMessage(Localizer.GetString("screen.LoginScreen.Error.loginIdIsTooLong"));
                            return;
                        }
                    }

                    if (PasswordBox.Visible)
                    {
                        if (string.IsNullOrEmpty(PasswordBox.Text))
                        {
                            SetLogPasswordErrorMessage(Localizer.GetString("screen.LoginScreen.Error.passwordIdIsEmpty"));
                            return;
                        }
                        if (PasswordBox.Text.Length > 255)
                        {
                            SetLogPasswordErrorMessage(Localizer.GetString("screen.LoginScreen.Error.passwordIdIsTooLong"));
                            return;
                        }
                    }
                    if (securityTokenBox.Visible)
                    {
                        if (string.IsNullOrEmpty(securityTokenBox.Text))
                        {
                            securityTokenBox.SetTextBoxState(AdvancedTextBoxState.Error, Localizer.GetString("screen.LoginScreen.Error.TokenIsEmpty"), true);
                            return;
                        }

                        if (securityTokenBox.Text.Length > 255)
                        {
                            securityTokenBox.SetTextBoxState(AdvancedTextBoxState.Error, Localizer.GetString("screen.LoginScreen.Error.TokenTooLong"), true);
                            return;
                        }


                    }
                    // Validation passed. The async login starts here, and this handler returns at
                    // that method's first await.
                    StartLoginAsync();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Disconnects the first selected connection unless it is already Disconnected.
        /// ReloadConnections calls this before it swaps in the new list.
        /// </summary>
        public void DisconnectIfNeeded()
        {
            if (connectionList.SelectedConnections()[0].GetState() != AccountLevel.Disconnected)
            {
                connectionList.SelectedConnections()[0].Disconnect((string)null);
            }

        }

        /// <summary>
        /// Dumps last message
        /// </summary>
        /// <param name="lastMess"></param>
        /// <returns></returns>
        internal static string DumpMessageFields(Message lastMess)
        {
            // Reads every instance field that these reflection flags return for the message's
            // runtime type and joins them as "name = value; ", writing "null" for null values. For
            // example, a field Id holding 5 and a null field Text give "Id = 5; Text = null; ".
            FieldInfo[] lastMessageInfo = lastMess.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.SetField | BindingFlags.ExactBinding);
            string message = "";
            for (int i = 0; i < lastMessageInfo.Length; i++)
            {
                object lastMessageFieldValue = lastMessageInfo[i].GetValue(lastMess);
                message += lastMessageInfo[i].Name + " = " + (lastMessageFieldValue == null ? "null" : lastMessageFieldValue.ToString()) + "; ";
            }
            // The dump is logged at Exception level under the cancel-connect heading, together
            // with the message's own ToString and the field list. StartLoginAsync calls this when
            // a cancel arrives while data is still loading.
            Utils.Logger(Localizer.GetString("general.connection.CancelConnectRequested"), $"{Localizer.GetString("general.connection.lastMessage")}: {lastMess}. {Localizer.GetString("general.connection.fullInfo")}: {message}", Calendar.MessageLevel.Exception);
            return message;
        }

        /// <summary>
        /// Parses the server's error text as a JSON LoginErrorResponce. The text is turned into
        /// UTF-16 bytes, an encoding the JSON reader accepts. A null, empty or non-JSON reason
        /// throws inside the try and returns null, so the caller falls back to the raw error text.
        /// </summary>
        private LoginErrorResponce ReadLoginErrorResponce(string reason)
        {
            try
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(LoginErrorResponce));
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(reason)))
                {
                    return (LoginErrorResponce)ser.ReadObject(ms);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the last received message to a loading stage by its runtime type, and the first
        /// matching test wins. A null message or an unlisted type yields XML, the stage
        /// StartLoginAsync starts from, so no status text changes for it.
        /// </summary>
        public static LoadingStage GetMessageCategory(Message msg)
        {
            LoadingStage lastMessageType = LoadingStage.XML;
            if (msg is InstrumentMessage)
            {
                lastMessageType = LoadingStage.Instruments;
            }
            else if (msg is IOrderEntryView.ClientCodesMessage)
            {
                lastMessageType = LoadingStage.Accounts;
            }
            else if (msg is IOrderEntryView.ComboItem2)
            {
                lastMessageType = LoadingStage.Accounts;
            }
            else if (msg is InstrumentTypeMessage)
            {
                lastMessageType = LoadingStage.Instruments;
            }
            else if (msg is TradeMessages.RulesMessage)
            {
                lastMessageType = LoadingStage.Rules;
            }
            else if (msg is IOrderEntryView.ClientCodeRoutesMessage)
            {
                lastMessageType = LoadingStage.Routes;
            }
            else if (msg is PositionMessage)
            {
                lastMessageType = LoadingStage.Positions;
            }
            else if (msg is OpenOrderMessage)
            {
                lastMessageType = LoadingStage.Orders;
            }
            else if (msg is TradeMessages.ExecutionReportMessage)
            {
                lastMessageType = LoadingStage.Reports;
            }
            else if (msg is TradeMessages.ExecutionReportMessage)
            {
                lastMessageType = LoadingStage.Trades;
            }
            else if (msg is QuoteMessage)
            {
                lastMessageType = LoadingStage.Quotes;
            }
            return lastMessageType;
        }

        /// <summary>
        /// Returns the localized progress text for a stage. Quotes yields an empty string, and any
        /// stage without a case, XML included, yields null. StartLoginAsync skips both, so the
        /// label keeps its previous text.
        /// </summary>
        public static string GetLoadingText(LoadingStage msg)
        {
            switch (msg)
            {
                case LoadingStage.Connecting:
                    return Localizer.GetString("screen.LoginScreen.InitializeCluster");
                case LoadingStage.Instruments:
                    return Localizer.GetString("screen.LoginScreen.LoadingInstruments");
                case LoadingStage.Accounts:
                    return Localizer.GetString("screen.LoginScreen.LoadingAccounts");
                case LoadingStage.Rules:
                    return Localizer.GetString("screen.LoginScreen.LoadingRules");
                case LoadingStage.Routes:
                    return Localizer.GetString("screen.LoginScreen.LoadingRoutes");
                case LoadingStage.Positions:
                    return Localizer.GetString("screen.LoginScreen.LoadingPositions");
                case LoadingStage.Orders:
                    return Localizer.GetString("screen.LoginScreen.LoadingOrders");
                case LoadingStage.Reports:
                    return Localizer.GetString("screen.LoginScreen.LoadingReports");
                case LoadingStage.Trades:
                    return Localizer.GetString("screen.LoginScreen.LoadingTrades");
                case LoadingStage.Quotes:
                    return string.Empty;
            }
            return null;
        }

        /// <summary>
        /// Runs on the thread pool after a cancelled or failed load. It disconnects every
        /// connection, but only if the first selected connection reached the Connected state; each
        /// link of the chain is checked for null first.
        /// </summary>
        private void HandleConnectionTimerForStopping(object obj)
        {
            if (connectionList != null && connectionList.SelectedConnections() != null && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null && connectionList.SelectedConnections()[0].GetState() == AccountLevel.Connected)
            {
                connectionList.DisconnectAll();
            }
        }

        /// <summary>
        /// Performs login into system.
        /// </summary>
        protected async void StartLoginAsync()
        {
            // The status switches to Connecting before any work starts, so every input is disabled
            // and Cancel is shown for the whole login.
            SetStatus(LoginStatus.Connecting);
            SetStatusText(Localizer.GetString("screen.LoginScreen.Connecting"));
            Connection2 connection = null;
            // The token source of any earlier login is cancelled and replaced. The registered
            // callback disconnects everything as soon as the cancel button or the closing form
            // cancels this token.
            loginCancellation?.Cancel();
            loginCancellation = new CancellationTokenSource();
            var tocken = loginCancellation.Token;
            tocken.Register(() =>
            {
                connectionList.DisconnectAll();
            });

            // DisconnectAll and Connect run on a pool thread so the window stays responsive, and
            // the token does not stop Connect once it is running. The await resumes on the UI
            // thread's synchronization context, so the code after it runs on the UI thread again.
            await Task.Run(() =>
            {
                connectionList.DisconnectAll();
                connection = connectionList.Connect();
            }, tocken);

            // If cancelled, the cancel flag is reset and the form returns to its idle state unless
            // it has already been disposed. Cancellation that happens before the task starts makes
            // the await throw instead, and that exception escapes this async void method.
            if (tocken.IsCancellationRequested)
            {
                cancelRequested = false;
                if (!IsDisposed) SetStatus(LoginStatus.Ready);
                return;
            }
            // The source is cleared after a normal finish, so from here on a cancel reaches this
            // run only through cancelRequested.
            loginCancellation = null;

            try
            {
                if (!cancelRequested)
                {
                    // The connection returned by Connect replaces the first selected entry before
                    // its state is read.
                    connectionList.SelectedConnections()[0] = connection;
                    if (connectionList.SelectedConnections() != null && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
                    {
                        if (connectionList.SelectedConnections()[0].GetState() == AccountLevel.Connected)
                        {
                            // A successful connect sets the login manager's receiving flag and,
                            // outside standalone mode, initializes the main form before the data
                            // arrives.
                            WorkspaceSettings.LoginManager.loginReceiving = true;
                            ConnectionProgress("Connecting finished succefully");
                            if (!Utils.IsStandaloneMode)
                            {
                                MainForm.Instance.Initialize();
                            }

                            Message lastMessage = null;
                            LoadingStage lastLastMessageType = LoadingStage.XML;
                            LoadingStage lastMessageType = LoadingStage.XML;
                            // Polls on the UI thread until the data cache reports it is loaded.
                            // Application.DoEvents pumps pending messages on each turn, which is
                            // how a Cancel click can set cancelRequested inside this loop. The
                            // label changes only when the stage of the last message differs from
                            // the stage seen on the previous turn; for example, going from XML to
                            // Instruments shows the instruments text once.
                            while (!AppContext.CurrentUser().DataCache.IsLoaded())
                            {
                                // On cancel, the last message is dumped for diagnosis, the form
                                // goes back to Ready, and the disconnect is queued to the thread
                                // pool rather than run here.
                                if (cancelRequested)
                                {
                                    cancelRequested = false;
                                    if (lastMessage != null)
                                    {
                                        DumpMessageFields(lastMessage);
                                    }
                                    SetStatus(LoginStatus.Ready);
                                    ThreadPoolHelper.QueueWork(HandleConnectionTimerForStopping);
                                    return;
                                }
                                Application.DoEvents();

                                string lastMessageTypeDescription = "";
                                lastMessage = connectionList.SelectedConnections()[0].LastMessage;
                                lastMessageType = GetMessageCategory(lastMessage);
                                if (lastMessageType != lastLastMessageType)
                                {
                                    lastLastMessageType = lastMessageType;
                                    lastMessageTypeDescription = GetLoadingText(lastMessageType);
                                    if (!String.IsNullOrEmpty(lastMessageTypeDescription))
                                    {
                                        SetStatusText(lastMessageTypeDescription);
                                    }
                                }
                            }
                            // Once loading is done, Cancel is disabled. Outside standalone mode
                            // the workspace is then loaded and the main form populated, unless
                            // workspace loading is skipped; standalone mode reinitializes the app
                            // state instead.
                            SetStatusText(Localizer.GetString("screen.LoginScreen.ReceivingDataFinished"));
                            cancelButton.Enabled = false;
                            if (!Utils.IsStandaloneMode)
                            {
                                if (!MainForm.Instance.SkipWorkspaceLoading)
                                {
                                    SetStatusText(Localizer.GetString("screen.LoginScreen.LoadingWorkspace"));
                                    Application.DoEvents();
                                    RssManagement.WorkspaceRegistry.Current2.LoadWorkspace();
                                    Application.DoEvents();
                                    SetStatusText(Localizer.GetString("screen.LoginScreen.Populating"));
                                    if (MainForm.Instance.NeedsInitialization)
                                    {
                                        MainForm.Instance.InitializeAsync();
                                    }
                                    Application.DoEvents();
                                }
                            }
                            else
                            {
                                RssManagement.AppState.Current.Reinitialize();
                            }

                            // Closing with DialogResult.OK tells the code that showed this form
                            // that the login completed.
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                        else
                        {
                            // Failure path. The last error is first parsed as JSON, and codes 195,
                            // 214 and 215 replace the text with localized messages; 215 fills in
                            // the login name and the response's minutes. A case-insensitive
                            // "terminal type error" match, and then TranslateServerError, can each
                            // replace the text again.
                            string res = connectionList.SelectedConnections()[0].GetLastError();
                            var readErorResponce = ReadLoginErrorResponce(res);
                            if (readErorResponce != null)
                            {
                                switch (readErorResponce.Code)
                                {
                                    case 195:
                                        res = Localizer.GetString("User is locked after brute force!");
                                        break;
                                    case 215:
                                        res = Localizer.GetString("screen.LoginScreen.responceErrors.bruteforceBlockedMinutes", new string[] { LoginNameBox.Text, readErorResponce.Minutes.ToString() }, null);
                                        break;
                                    case 214:
                                        res = Localizer.GetString("User is blocked. Please contact support.");
                                        break;
                                }
                            }
                            if (res != null && res.ToLower().Contains("terminal type error"))
                            {
                                res = Localizer.GetString("screen.login.wrong_terminal");
                            }
                            res = Utils.TranslateServerError(res);

                            // An expired password opens the change-password dialog on the
                            // connection's vendor connection. A new vendor connection is created
                            // when none exists or the existing one is not connected. A successful
                            // change clears the password box.
                            if (res == "password.expired")
                            {
                                SetLoginErrorMessage(Localizer.GetString("screen.login.change_pass"));
                                var connection1 = connectionList.SelectedConnections()[0];
                                var f = connection1.Properties;
                                VendorConnection prop;
                                if (connection1.GetVendorConnection() == null || !connection1.GetVendorConnection().Connected)
                                {
                                    prop = connection1.CreateVendorConnection();
                                }
                                else
                                {
                                    prop = connection1.GetVendorConnection();
                                }

                                using (ChangePasswordDialog chPass = new ChangePasswordDialog(f, prop))
                                {
                                    if (chPass.ShowDialog() == DialogResult.OK)
                                    {
                                        PasswordBox.Text = string.Empty;
                                    }
                                }
                            }
                            else
                            {
                                // Other errors are shown through the localizer. Null or empty text
                                // becomes "Unknown Reason", and any text containing "User not
                                // found" becomes the combined not-found-or-invalid-password
                                // message.
                                string txt = Localizer.GetString((!String.IsNullOrEmpty(res)) ? res : "Unknown Reason");
                                if (res != null && res.IndexOf("User not found") > -1) txt = Localizer.GetString("User not found or invalid password");
                                SetLoginErrorMessage(txt);
                            }

                            // Every failure disconnects all connections, clears the cancel flag
                            // and recomputes the status, so the user can try again.
                            connectionList.DisconnectAll();
                            cancelRequested = false;
                            SetStatus(GetLoginStatus());
                            return;
                        }
                    }
                    SetStatus(GetLoginStatus());
                }
                else
                {
                    // When cancelRequested is already set, the new connection is not adopted. The
                    // form returns to Ready, and a pool thread disconnects everything if the
                    // connection reached Connected.
                    cancelRequested = false;
                    SetStatus(LoginStatus.Ready);
                    ThreadPoolHelper.QueueWork(HandleConnectionTimerForStopping);
                }
            }
            catch
            {
                // Any exception in the steps above is handled like a cancel: Ready status and a
                // queued disconnect.
                cancelRequested = false;
                SetStatus(LoginStatus.Ready);
                ThreadPoolHelper.QueueWork(HandleConnectionTimerForStopping);
            }
        }

        /// <summary>
        /// Typing in the login box clears the error and stores the text on the selected connection,
        /// except while code is filling the fields.
        /// </summary>
        void UsernameTextBox_TextChanged(object sender, EventArgs e)
        {
            ClearLoginErrorMessage();

            if (!isConnectionsComboBoxChanging && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
            {
                connectionList.SelectedConnections()[0].SetLogin(LoginNameBox.Text);
            }
        }

        /// <summary>
        /// Selects the whole text on focus, so typing replaces it.
        /// </summary>
        void HandleControl_GotFocus(object sender, EventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Shared by the password box and the token box, so text in either one is stored as the
        /// connection's password. It is skipped while the fields are being filled.
        /// </summary>
        void PasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            AdvancedTextBox box = sender as AdvancedTextBox;
            if (box == null) return;
            ClearLoginErrorMessage();

            if (!isConnectionsComboBoxChanging && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
            {
                connectionList.SelectedConnections()[0].SetPassword(box.Text);
            }
        }

        /// <summary>
        /// Sets the flag that the loading loop polls, cancels the current token so its callback
        /// disconnects, and aborts any pending connection retry, ignoring errors from the abort.
        /// </summary>
        void cancelButton_Click(object sender, EventArgs e)
        {
            cancelRequested = true;
            loginCancellation?.Cancel();

            try
            {
                if (Utils.connectionRetry != null) Utils.connectionRetry.Abort();
            }
            catch { }
        }

        /// <summary>
        /// Chooses how to recover a password. For vendors other than the one name compared below,
        /// the vendor's forgot-password link is started through the shell and the method returns.
        /// Otherwise, or when there is no vendor link, the global ForgotPasswordUrl opens; failing
        /// that, the remind-password dialog opens and a successful result clears the password box.
        /// Errors are swallowed.
        /// </summary>
        void forgotLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            try
            {
                Connection2 connection = null;
                if (this.connectionList.SelectedConnections().Count > 0) connection = this.connectionList.SelectedConnections()[0];

                // Without a selected connection nothing happens.
                if (connection == null) return;

                string reg = null;
                if (connection != null && connection.GetVendorName() == "PFSX I")
                {
                    reg = connection.GetAddress();
                }
                else
                {
                    if (this.connectionList.SelectedConnections() != null && this.connectionList.SelectedConnections().Count > 0 && this.connectionList.SelectedConnections()[0] != null)
                    {
                        reg = this.connectionList.SelectedConnections()[0].GetVendorMeta().ForgotPasswordLink;
                    }

                    if (!String.IsNullOrEmpty(reg))
                    {
                        var processForgott = new Process()
                        {

                            StartInfo = {
                                FileName = reg
                            }
                        };
                        processForgott.Start();
                        return;
                    }
                }

                if (!String.IsNullOrEmpty(Utils.ForgotPasswordUrl))
                {
                    reg = Utils.ForgotPasswordUrl;
                    string href = reg;
                    if (!href.StartsWith("https://") && !href.StartsWith("http://"))
                    {
                        href = "http://" + href;
                    }
                    Process.Start(new ProcessStartInfo(href));
                }
                else
                {

                    using (Dialogs.RemindPassword rememberPassVi = new Dialogs.RemindPassword(connection))
                    {
                        var d1 = rememberPassVi.ShowDialog();
                        if (d1 == DialogResult.OK)
                        {
                            PasswordBox.Text = "";
                        }
                    }

                }

            }
            catch
            {
            }


        }

        /// <summary>
        /// Returns the vendor metadata of the first selected connection, or null when that
        /// connection has the one vendor name compared here. Callers treat null as having no
        /// connection guide.
        /// </summary>
        private VendorMetaData GetActiveVendorMeta()
        {
            string vendor = connectionList != null && connectionList.GetCount() > 0 ? connectionList.SelectedConnections()[0].GetVendorName() : string.Empty;
            if (vendor != "PFSX I")
            {
                return connectionList.SelectedConnections()[0].GetVendorMeta();
            }
            return null;
        }

        /// <summary>
        /// Uses the vendor's registration link, or the branding link for the one vendor name
        /// compared here. An empty link opens the registration form. Afterwards, if the branding or
        /// server-built registration URL contains the selected connection's address and that
        /// connection has no stored login, the entered login and password are copied into it. The
        /// value "0" does nothing; any other link starts through the shell. Errors are logged.
        /// </summary>
        private void registrationLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                string vendor = connectionList != null && connectionList.GetCount() > 0 ? connectionList.SelectedConnections()[0].GetVendorName() : string.Empty;
                string link = string.Empty;
                if (vendor != "PFSX I")
                {
                    if (connectionList.SelectedConnections() != null && connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
                    {
                        link = connectionList.SelectedConnections()[0].GetVendorMeta().RegistrationLink;
                    }
                }
                else
                {
                    link = Branding.GetRegistrationLink();
                }

                var process = new Process();
                if (string.IsNullOrEmpty(link))
                {
                    using (RegistrationForm registration = new RegistrationForm())
                    {
                        registration.ShowDialog();
                        string registrationLink = Branding.GetRegistrationLink();
                        if (string.IsNullOrEmpty(registrationLink))
                        {
                            registrationLink = Utils.BuildRegistrationUrl(AppContext.GetDefault().GetServerUrl());
                        }
                        if (registrationLink.Contains(connectionList.SelectedConnections()[0].GetAddress()) && string.IsNullOrEmpty(connectionList.SelectedConnections()[0].GetLogin()))
                        {
                            connectionList.SelectedConnections()[0].SetLogin(registration.EnteredLogin);
                            connectionList.SelectedConnections()[0].SetPassword(registration.EnteredPassword);
                        }
                    }
                }
                else if (link != "0")
                {
                    process.StartInfo.FileName = link;
                    process.Start();
                }
            }
            catch (Exception exp)
            {
                Utils.Logger("LoginScreenMultistation::registrationLink_LinkClicked() error: " + exp.Message);
            }
        }

        /// <summary>
        /// chatLink is read from the localized strings in Localize, so an empty value leaves the
        /// link without effect.
        /// </summary>
        void chatLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!String.IsNullOrEmpty(chatLink))
            {
                Ui2.ComboHelper.OpenChat(chatLink);
            }

        }

        /// <summary>
        /// Makes the chosen item the only selected connection, refills the fields from it with the
        /// changing flag set, and then updates the status and link visibility. OnDisconnectClick
        /// calls it with a null sender, which skips the focus step.
        /// </summary>
        void connectionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearLoginErrorMessage();

            connectionList.SelectedConnections().Clear();
            connectionList.SelectedConnections().Add((Connection2)connectionsComboBox.SelectedItem);
            isConnectionsComboBoxChanging = true;
            SetPassField();
            isConnectionsComboBoxChanging = false;

            SetStatus(GetLoginStatus());
            LoadLinkVisibility();
            if (sender != null) ((Control)sender).Focus();
        }

        /// <summary>
        /// Applies a newly chosen language through the main form and localizes this window again.
        /// Choosing the current language, or an item that is not a ComboItem, does nothing.
        /// </summary>
        void localesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (localesComboBox.SelectedItem == null) return;
            Utils.ComboItem item = localesComboBox.SelectedItem as Utils.ComboItem;
            if (item == null) return;
            string selKey = (string)item.value;
            if (selKey == Localizer.CurrentLanguage()) return;
            MainForm.Instance.ApplyLanguage(selKey);
            this.Localize();
        }

        /// <summary>
        /// On close, marks cancellation, cancels any running login, copies this form's connections
        /// into the context's list, saves the settings, resets the main form's statics, aborts any
        /// retry and unsubscribes from the environment events added in the constructor. An
        /// exception stops the remaining steps without a message.
        /// </summary>
        void LoginScreenMultistation_FormClosing(object sender, FormClosingEventArgs e)
        {
            cancelRequested = true;
            try
            {
                loginCancellation?.Cancel();
                context.GetConnectionList().Connections = connectionList.Connections;
                Utils.Settings = GetXmlSettings();
                MainForm.InitializeStatics();

                try
                {
                    if (Utils.connectionRetry != null)
                    {
                        Utils.connectionRetry.Abort();
                    }
                }
                catch
                {

                }

                var init = EnvironmentManager.Instance();
                if (init != null)
                {
                    init.UnsubscribeInitializeEnd(RefreshConnectionStatus);
                    init.UnsubscribeConnectionsChanged(HandleConnectionsChanged);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored while the fields are being filled, because SetPassField setting Checked raises
        /// this event.
        /// </summary>
        void savePassCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!isConnectionsComboBoxChanging) HandleCheckBoxChecked(sender);
        }

        /// <summary>
        /// Flips the stored flag instead of reading Checked, so the flag and the checkbox must stay
        /// in step; that is why programmatic changes to the checkbox are suppressed above.
        /// </summary>
        void HandleCheckBoxChecked(object sender)
        {
            if (connectionList.SelectedConnections().Count > 0 && connectionList.SelectedConnections()[0] != null)
            {
                connectionList.SelectedConnections()[0].SetSavePassword(!connectionList.SelectedConnections()[0].GetSavePassword());
            }
        }

        /// <summary>
        /// Disconnects everything, then replays the selection handler to refill the fields from the
        /// current item before recomputing the status.
        /// </summary>
        public void OnDisconnectClick(object sender, EventArgs e)
        {
            connectionList.DisconnectAll();
            connectionsComboBox_SelectedIndexChanged(null, null);
            SetStatus(GetLoginStatus());
        }

        /// <summary>
        /// Opens the connection setup dialog. On OK the shared list's contents are replaced with
        /// the dialog's list, sorted, and the selection with the dialog's first selected node. The
        /// selector is then rebuilt; if nothing ended up selected, the first item is picked, which
        /// runs the selection handler.
        /// </summary>
        private void Connection_Click(object sender, EventArgs e)
        {
            ClearLoginErrorMessage();
            using (ConnectionSetupForm setupForm = new ConnectionSetupForm(connectionList, context))
            {
                if (setupForm.ShowDialog() == DialogResult.OK)
                {
                    connectionList.Clear();
                    setupForm.ConnectionList.Sort(new ConnectionInfoComparer());
                    foreach (Connection2 c in setupForm.ConnectionList)
                    {
                        connectionList.Add(c);
                    }
                    connectionList.SelectedConnections().Clear();
                    if (setupForm.SelectedNodes.Count > 0 && setupForm.SelectedNodes[0] != null)
                    {
                        connectionList.SelectedConnections().Add(setupForm.SelectedNodes[0]);
                    }
                    isConnectionsComboBoxChanging = true;
                    InitConnectionsComboBox();
                    isConnectionsComboBoxChanging = false;
                    if (connectionsComboBox.SelectedItem == null && connectionsComboBox.Items.Count > 0)
                    {
                        connectionsComboBox.SelectedIndex = 0;
                    }
                    Localize();
                    SetStatus(GetLoginStatus());
                }
            }
        }

        /// <summary>
        /// Order matters here. The status is set, the helper's ActiveLoginScreen is registered, and
        /// base.OnShown raises Shown, whose handler may log in automatically. Only after that, if
        /// the list is still empty and the close button was not used, does the setup dialog open.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            isOpen = true;
            try
            {
                SetStatus(GetLoginStatus());
            }
            catch
            {
            }
            Ui2.ComboHelper.ActiveLoginScreen = this;
            base.OnShown(e);
            if (connectionList != null && connectionList.GetCount() == 0 && !closeRequested)
            {
                Connection_Click(null, null);
            }
        }

        /// <summary>
        /// Reloads every localized text, watermark and tooltip. It also refreshes chatLink, so the
        /// chat target follows the language.
        /// </summary>
        public override void Localize()
        {
            LoginNameBox.WatermarkText = Localizer.GetString("screen.LoginScreen.LoginIDLabel");
            PasswordBox.WatermarkText = Localizer.GetString("screen.LoginScreen.PasswordLabel");
            localesComboBox.WatermarkText = Localizer.GetString("property.Language");
            securityTokenBox.WatermarkText = Localizer.GetString("screen.LoginScreen.TokenLabel");

            registrationLinkLabel.Text = Localizer.GetString("screen.LoginScreen.RegistrationLinkLabel");
            forgotLinkLabel.Text = Localizer.GetString("screen.LoginScreen.ForgotLinkLabel");
            chatLinkLabel.Text = Localizer.GetString("screen.LoginScreen.ChatLinkLabel");
            LoginButton.Text = Localizer.GetString("screen.LoginScreen.LoginButtonText");
            LoginButton.Tooltip = Localizer.GetString("screen.LoginScreen.LoginButtonTooltip");
            cancelButton.Text = Localizer.GetString("screen.LoginScreen.CancelButtonText");
            cancelButton.Tooltip = Localizer.GetString("screen.LoginScreen.CancelButtonTooltip");
            DisconnectButton.Text = Localizer.GetString("screen.LoginScreen.DisconnectButtonText");
            DisconnectButton.Tooltip = Localizer.GetString("screen.LoginScreen.DisconnectButtonTooltip");
            helpLinkLabel.Tooltip = Localizer.GetString("screen.LoginScreen.helpButtonTooltip");
            updateLinkLabel.Text = Localizer.GetString("screen.LoginScreen.UpdateLinkLabel");
            closeButton.Tooltip = Localizer.GetString("screen.LoginScreen.closeButton.Tooltip");
            ToolTipHelper.ToolTipService().SetToolTip(this.LoginNameBox, Localizer.GetString("screen.LoginScreen.LoginIDTextBox.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.PasswordBox, Localizer.GetString("screen.LoginScreen.PasswordTextBox.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.forgotLinkLabel, Localizer.GetString("screen.LoginScreen.ForgotLinkLabel.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.securityTokenBox, Localizer.GetString("screen.LoginScreen.TokenLabel.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.guideIcon, Localizer.GetString("screen.LoginScreen.errolConnectionText"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.localesComboBox, Localizer.GetString("property.general.ChoosingLanguage.ToolTip"), false, false);
            savePassCheckBox.Text = Localizer.GetString("screen.LoginScreen.SavePassCheckBox");
            chatLink = Localizer.GetString("screen.LoginScreen.ChatLink");
        }

        void HandleHelpLinkLabel(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Marks the form as shown and then tries an automatic login.
        /// </summary>
        void LoginScreen_Shown(object sender, EventArgs e)
        {
            isShown = true;
            TryAutoLogin();
        }

        /// <summary>
        /// Auto-login runs when the autoLogin field or Utils.SkipLogin is set and a connection is
        /// selected. It goes through the normal click path, validation included, and any error is
        /// swallowed.
        /// </summary>
        private void TryAutoLogin()
        {
            if (autoLogin || Utils.SkipLogin)
            {
                try
                {
                    if (connectionList != null && connectionList.SelectedConnections().Count > 0) HandleLoginButtonClick(null, null);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Clears isShown once the form has closed.
        /// </summary>
        private void LoginScreen_Multistation_FormClosed(object sender, FormClosedEventArgs e)
        {
            isShown = false;
        }

        void updateLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        /// <summary>
        /// Does nothing before the window handle exists, since BeginInvoke needs one, and re-posts
        /// itself when called from another thread. It empties the error label, resets its color,
        /// removes its tooltip and hides the guide icon.
        /// </summary>
        private void ClearLoginErrorMessage()
        {
            if (IsHandleCreated)
            {
                if (errorLabel.InvokeRequired)
                {
                    errorLabel.BeginInvoke(new Action(ClearLoginErrorMessage));
                    return;
                }

                errorLabel.Text = string.Empty;
                errorLabel.ForeColor = ThemeManager.Current2().ThemePalette.LabelForeColor;
                ToolTipHelper.ToolTipService().RemoveToolTip(errorLabel);
                guideIcon.Visible = false;
            }
        }

        /// <summary>
        /// Shows a general error in the error color, moving to the UI thread when needed, and
        /// reveals the guide icon when the active vendor defines a connection guide.
        /// </summary>
        private void SetLoginErrorMessage(string errorMessage)
        {
            if (errorLabel.InvokeRequired)
            {
                errorLabel.BeginInvoke(new Action<string>(SetLoginErrorMessage), errorMessage);
                return;
            }

            errorLabel.Text = errorMessage;
            errorLabel.ForeColor = ThemeManager.Current2().ThemePalette.TableValueDownForeColor;
            var activeVendor = GetActiveVendorMeta();
            if (activeVendor != null && !String.IsNullOrEmpty(activeVendor.ConnectionGuide)) guideIcon.Visible = true;
        }

        /// <summary>
        /// Marks the login box with an error state and message, moving to the UI thread first when
        /// needed.
        /// </summary>
        private void SetLoginNameErrorMessage(string errorMessage)
        {
            if (errorLabel.InvokeRequired)
            {
                errorLabel.BeginInvoke(new Action<string>(SetLoginNameErrorMessage), errorMessage);
                return;
            }
            LoginNameBox.SetTextBoxState(AdvancedTextBoxState.Error, errorMessage, true);
        }

        private void SetLogPasswordErrorMessage(string errorMessage)
        {
            PasswordBox.SetTextBoxState(AdvancedTextBoxState.Error, errorMessage, true);
        }

        /// <summary>
        /// Builds every child control and sets its properties. Most positions set here are replaced
        /// by UpdateControlsLocation whenever a status is applied. BeginInit/EndInit and
        /// SuspendLayout/ResumeLayout bracket the setup, so layout runs once at the end.
        /// </summary>
        private void InitializeComponents()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginScreen));
            this.LoginButton = new ExDoneButton();
            this.logo = new System.Windows.Forms.PictureBox();
            this.registrationLinkLabel = new AdvancedLinkLabel();
            this.chatLinkLabel = new AdvancedLinkLabel();
            this.PasswordBox = new LoginTextBox();
            this.savePassCheckBox = new AdvancedCheckBox();
            this.LoginNameBox = new LoginTextBox();
            this.forgotLinkLabel = new AdvancedLinkLabel();
            this.cancelButton = new ExDoneButton();
            this.DisconnectButton = new ExDoneButton();
            this.panelEx1 = new AdvancedPanel();
            this.helpLinkLabel = new AdvancedButton();
            this.panelEx2 = new AdvancedPanel();
            this.updateLinkLabel = new System.Windows.Forms.LinkLabel();
            this.connectingLabel = new AdvancedLabel();
            this.errorLabel = new AdvancedLabel();
            this.processLine1 = new AdvancedProcessLine();
            this.brandingLoginMessageLabel = new AdvancedLabel();
            this.connectionsComboBox = new LoginComboBox();
            this.localesComboBox = new LoginComboBox();
            this.securityTokenBox = new LoginTextBox();
            this.errorPanel = new System.Windows.Forms.Panel();
            this.closeButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoginButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DisconnectButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.helpLinkLabel)).BeginInit();
            this.errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
            this.SuspendLayout();
            // 
            // LoginButton
            // 
            this.LoginButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.LoginButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LoginButton.Location = new System.Drawing.Point(39, 29);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(200, 25);
            this.LoginButton.SubItemsExpandWidth = 14;
            this.LoginButton.TabIndex = 8;
            this.LoginButton.Text = "Login";
            this.LoginButton.Tooltip = "Login to system";
            // The Login button and Enter in the password box lead to the same
            // HandleLoginButtonClick.
            this.LoginButton.Click += new System.EventHandler(this.HandleLoginButtonClick);
            // 
            // logo
            // 
            this.logo.Image = ((System.Drawing.Image)(resources.GetObject("LogoPictureBox.Image")));
            this.logo.Location = new System.Drawing.Point(40, 30);
            this.logo.Name = "LogoPictureBox";
            this.logo.Size = new System.Drawing.Size(200, 57);
            // Dealer terminals center the logo, and other builds stretch it into the 200 by 57 box
            // that UpdateControlsLocation measures from.
            this.logo.SizeMode = BrandingSettings.IsDealerTerminal() ? PictureBoxSizeMode.CenterImage : PictureBoxSizeMode.StretchImage;
            this.logo.TabIndex = 1;
            this.logo.TabStop = false;
            this.logo.BackColor = Color.Transparent;
            // 
            // registrationLinkLabel
            // 
            this.registrationLinkLabel.Location = new System.Drawing.Point(163, 252);
            this.registrationLinkLabel.Name = "RegistrationLinkLabel";
            this.registrationLinkLabel.Size = new System.Drawing.Size(200, 15);
            this.registrationLinkLabel.TabIndex = 50;
            this.registrationLinkLabel.TabStop = true;
            this.registrationLinkLabel.Text = "Registration";
            this.registrationLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.registrationLinkLabel.BackColor = Color.Transparent;
            this.registrationLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.registrationLinkLabel_LinkClicked);
            // 
            // chatLinkLabel
            // 
            this.chatLinkLabel.Location = new System.Drawing.Point(163, 267);
            this.chatLinkLabel.Name = "ChatLinkLabel";
            this.chatLinkLabel.Size = new System.Drawing.Size(200, 15);
            this.chatLinkLabel.TabIndex = 51;
            this.chatLinkLabel.TabStop = true;
            this.chatLinkLabel.Text = "Live chat";
            this.chatLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.chatLinkLabel.BackColor = Color.Transparent;
            this.chatLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.chatLinkLabel_LinkClicked);
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new System.Drawing.Point(40, 221);
            this.PasswordBox.Name = "PasswordTextBox";
            this.PasswordBox.PasswordChar = '●';
            this.PasswordBox.TabIndex = 1;
            this.PasswordBox.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            this.PasswordBox.GotFocus += new System.EventHandler(this.HandleControl_GotFocus);
            this.PasswordBox.Size = new System.Drawing.Size(200, 21);
            // 
            // savePassCheckBox
            // 
            this.savePassCheckBox.Location = new System.Drawing.Point(40, 255);
            this.savePassCheckBox.Name = "SavePasswordCheckBox";
            this.savePassCheckBox.Size = new System.Drawing.Size(104, 24);
            this.savePassCheckBox.TabIndex = 108;
            this.savePassCheckBox.UseEx = true;
            this.savePassCheckBox.CheckedChanged += new System.EventHandler(this.savePassCheckBox_CheckedChanged);
            // 
            // LoginNameBox
            // 
            this.LoginNameBox.Location = new System.Drawing.Point(40, 174);
            this.LoginNameBox.Name = "LoginIDTextBox";
            this.LoginNameBox.Size = new System.Drawing.Size(200, 21);
            this.LoginNameBox.TabIndex = 0;
            this.LoginNameBox.TextChanged += new System.EventHandler(this.UsernameTextBox_TextChanged);
            this.LoginNameBox.GotFocus += new System.EventHandler(this.HandleControl_GotFocus);
            // 
            // forgotLinkLabel
            // 
            this.forgotLinkLabel.Location = new System.Drawing.Point(163, 252);
            this.forgotLinkLabel.Name = "ForgotLinkLabel";
            this.forgotLinkLabel.Size = new System.Drawing.Size(200, 15);
            this.forgotLinkLabel.TabIndex = 4;
            this.forgotLinkLabel.TabStop = true;
            this.forgotLinkLabel.Text = "Recover?";
            this.forgotLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.forgotLinkLabel.BackColor = Color.Transparent;
            this.forgotLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.forgotLinkLabel_LinkClicked);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cancelButton.Location = new System.Drawing.Point(39, 29);
            this.cancelButton.Name = "CancelButton";
            this.cancelButton.Size = new System.Drawing.Size(200, 25);
            this.cancelButton.SubItemsExpandWidth = 14;
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = "Cancel connecting";
            this.cancelButton.Visible = false;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // DisconnectButton
            // 
            this.DisconnectButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.DisconnectButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DisconnectButton.Location = new System.Drawing.Point(39, 29);
            this.DisconnectButton.Name = "DisconnectButton";
            this.DisconnectButton.Size = new System.Drawing.Size(200, 25);
            this.DisconnectButton.SubItemsExpandWidth = 14;
            this.DisconnectButton.TabIndex = 7;
            this.DisconnectButton.Text = "Disconnect";
            this.DisconnectButton.Tooltip = "Disconnect current connectionm";
            this.DisconnectButton.Visible = false;
            this.DisconnectButton.Click += new System.EventHandler(this.OnDisconnectClick);
            // 
            // panelEx1
            // 
            this.panelEx1.Location = new System.Drawing.Point(823, 253);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(107, 58);
            // 
            // helpLinkLabel
            // 
            this.helpLinkLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.helpLinkLabel.BackColor = Color.Transparent;
            this.helpLinkLabel.Image = ((System.Drawing.Image)(resources.GetObject("helpButton.Image")));
            this.helpLinkLabel.Location = new System.Drawing.Point(846, 417);
            this.helpLinkLabel.Name = "helpButton";
            this.helpLinkLabel.Size = new System.Drawing.Size(20, 20);
            this.helpLinkLabel.SubItemsExpandWidth = 14;
            this.helpLinkLabel.TabIndex = 95;
            this.helpLinkLabel.Tooltip = "Get help";
            this.helpLinkLabel.Click += new System.EventHandler(this.HandleHelpLinkLabel);
            // 
            // panelEx2
            // 
            this.panelEx2.Location = new System.Drawing.Point(676, 112);
            this.panelEx2.Name = "panelEx2";
            this.panelEx2.Size = new System.Drawing.Size(334, 75);
            // 
            // updateLinkLabel
            // 
            this.updateLinkLabel.AutoSize = true;
            this.updateLinkLabel.Location = new System.Drawing.Point(811, 475);
            this.updateLinkLabel.Name = "UpdateLinkLabel";
            this.updateLinkLabel.Size = new System.Drawing.Size(121, 14);
            this.updateLinkLabel.TabIndex = 5;
            this.updateLinkLabel.TabStop = true;
            this.updateLinkLabel.Text = "Update to latest version";
            this.updateLinkLabel.Visible = false;
            this.updateLinkLabel.BackColor = Color.Transparent;
            this.updateLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.updateLinkLabel_LinkClicked);
            // 
            // connectingLabel
            // 
            this.connectingLabel.AntiAlias = false;
            this.connectingLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.connectingLabel.Location = new System.Drawing.Point(35, 35);
            this.connectingLabel.Name = "connectingLabel";
            this.connectingLabel.PaddingBottom = 1;
            this.connectingLabel.PaddingLeft = 3;
            this.connectingLabel.PaddingRight = 1;
            this.connectingLabel.Size = new System.Drawing.Size(194, 19);
            this.connectingLabel.TabIndex = 100;
            this.connectingLabel.Text = "Password:";
            this.connectingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.connectingLabel.Visible = false;
            this.connectingLabel.WordWrap = true;
            // 
            // errorLabel
            // 
            this.errorLabel.AntiAlias = false;
            this.errorLabel.BackColor = Color.Transparent;
            this.errorLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.errorLabel.Location = new System.Drawing.Point(35, 35);
            this.errorLabel.Name = "ErrorLabel";
            this.errorLabel.PaddingBottom = 1;
            this.errorLabel.PaddingLeft = 3;
            this.errorLabel.PaddingRight = 1;
            this.errorLabel.Size = new System.Drawing.Size(194, 26);
            this.errorLabel.TabIndex = 98;
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.errorLabel.WordWrap = true;
            // 
            // processLine1
            // 
            this.processLine1.Location = new System.Drawing.Point(823, 364);
            this.processLine1.Name = "processLine1";
            this.processLine1.Size = new System.Drawing.Size(87, 15);
            this.processLine1.TabIndex = 99;
            this.processLine1.SetProgressStyle(System.Windows.Forms.ProgressBarStyle.Marquee);
            // The progress line uses the marquee style and starts stopped; SetStatus only toggles
            // its visibility.
            this.processLine1.SetRunning(false);
            // 
            // brandingLoginMessageLabel
            // 
            this.brandingLoginMessageLabel.AntiAlias = false;
            this.brandingLoginMessageLabel.BackColor = Color.Transparent;
            this.brandingLoginMessageLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.brandingLoginMessageLabel.Location = new System.Drawing.Point(567, 646);
            this.brandingLoginMessageLabel.Name = "BrandingLoginMessageLabel";
            this.brandingLoginMessageLabel.PaddingBottom = 1;
            this.brandingLoginMessageLabel.PaddingLeft = 3;
            this.brandingLoginMessageLabel.PaddingRight = 1;
            this.brandingLoginMessageLabel.Size = new System.Drawing.Size(410, 21);
            this.brandingLoginMessageLabel.TabIndex = 98;
            this.brandingLoginMessageLabel.Text = " ";
            this.brandingLoginMessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.brandingLoginMessageLabel.WordWrap = true;
            // 
            // connectionsComboBox
            // 
            this.connectionsComboBox.DisplayMember = "Text";
            this.connectionsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.connectionsComboBox.FormattingEnabled = true;
            this.connectionsComboBox.ItemHeight = 14;
            this.connectionsComboBox.Location = new System.Drawing.Point(39, 138);
            this.connectionsComboBox.Name = "ConnectionsComboBox";
            this.connectionsComboBox.Size = new System.Drawing.Size(200, 30);
            this.connectionsComboBox.TabIndex = 94;
            this.connectionsComboBox.SelectedIndexChanged += new System.EventHandler(this.connectionsComboBox_SelectedIndexChanged);
            // 
            // localesComboBox
            // 
            this.localesComboBox.DisplayMember = "Language";
            this.localesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.localesComboBox.FormattingEnabled = true;
            this.localesComboBox.ItemHeight = 14;
            this.localesComboBox.Location = new System.Drawing.Point(39, 22);
            this.localesComboBox.Name = "LanguageComboBox";
            this.localesComboBox.Size = new System.Drawing.Size(200, 20);
            this.localesComboBox.TabIndex = 95;
            this.localesComboBox.SelectedIndexChanged += new System.EventHandler(this.localesComboBox_SelectedIndexChanged);
            // 
            // securityTokenBox
            // 
            this.securityTokenBox.Location = new System.Drawing.Point(40, 198);
            // The token box reuses the password box's change handler, so its text is stored
            // through SetPassword.
            this.securityTokenBox.Name = "LoginIDTextBox";
            this.securityTokenBox.TabIndex = 0;
            this.securityTokenBox.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            this.securityTokenBox.GotFocus += new System.EventHandler(this.HandleControl_GotFocus);
            this.securityTokenBox.Visible = false;
            this.securityTokenBox.Size = new System.Drawing.Size(200, 21);
            // 
            // errorPanel
            // 
            this.errorPanel.Controls.Add(this.errorLabel);
            this.errorPanel.Controls.Add(this.connectingLabel);
            this.errorPanel.Location = new System.Drawing.Point(1, 377);
            this.errorPanel.Name = "panel1";
            this.errorPanel.Size = new System.Drawing.Size(308, 62);
            this.errorPanel.TabIndex = 104;
            this.errorPanel.BackColor = Color.Transparent;
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(293, 3);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(10, 10);
            this.closeButton.TabIndex = 105;
            this.closeButton.TabStop = false;
            this.closeButton.BackColor = Color.Transparent;
            // The close button goes through HandleCancelButtonClick, which disconnects a
            // connection that is still connecting before the form closes.
            this.closeButton.Click += new System.EventHandler(this.HandleCancelButtonClick);
            // 
            // LoginScreen
            // 
            this.AcceptButton = this.LoginButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(310, 440);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.LoginButton);
            this.Controls.Add(this.DisconnectButton);
            this.Controls.Add(this.forgotLinkLabel);
            this.Controls.Add(this.registrationLinkLabel);
            this.Controls.Add(this.chatLinkLabel);
            this.Controls.Add(this.panelEx2);
            this.Controls.Add(this.helpLinkLabel);
            this.Controls.Add(this.brandingLoginMessageLabel);
            this.Controls.Add(this.processLine1);
            this.Controls.Add(this.updateLinkLabel);
            this.Controls.Add(this.panelEx1);
            this.Controls.Add(this.localesComboBox);
            this.Controls.Add(this.savePassCheckBox);
            this.Controls.Add(this.PasswordBox);
            this.Controls.Add(this.LoginNameBox);
            this.Controls.Add(this.securityTokenBox);
            this.Controls.Add(this.connectionsComboBox);
            this.Controls.Add(this.logo);
            this.Controls.Add(this.errorPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            // KeyPreview lets the form's key handlers see Escape and the key sequence in
            // OnKeyPress before the focused control does.
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(310, 440);
            this.Name = "LoginScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            // FormClosing saves the connections and unsubscribes the events, and Shown starts the
            // auto-login attempt.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LoginScreenMultistation_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoginScreen_Multistation_FormClosed);
            this.Shown += new System.EventHandler(this.LoginScreen_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LoginButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DisconnectButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.helpLinkLabel)).EndInit();
            this.errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Runs ReloadConnections.
        /// </summary>
        private void RefreshConnections()
        {
            ReloadConnections();
        }
    }
}
