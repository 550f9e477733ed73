/*
 * Runs the login window: it lists the configured connections, lets the user pick one and type
 * credentials that are written straight onto the active connection, then connects on a background
 * task. After connecting it polls the session every 500 ms, showing a loading text for each kind
 * of message received, and then initializes or reinitializes the main form and closes with OK.
 * Every status change goes through CurrentStatus or an explicit LoginStatus into SetStatus, which
 * shows and enables the matching controls and then lays them out again in UpdateControlsLocation.
 * The isUpdating flag is raised while the form fills its own fields, so the TextChanged handlers
 * don't write those values back onto the connection. cancelRequested and connectCancellation are
 * shared by the cancel and closing handlers and the connect flow, and the branding events
 * subscribed in the constructor are removed in OnFormClosing.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.gui.screen;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Message = com.TalnoNor.Trading.message.Message;
using TradingAccount = Connections.VendorConnection;
using ConnectList = Connections.ConnectionList;

namespace App.MutualClosing;

[Controls2.ScreenName("LoginScreen")]
public partial class LoginScreen : LoginForm, Resources.IThemeable
{
	/// <summary>
	/// The checkbox counts as allowed unless the localizer hides its key. This decides both whether
	/// the checkbox is shown and whether a saved password is put back into the fields.
	/// </summary>
	private bool IsSavePasswordAllowed => !global::Localization.Localizer.IsHidden("screen.LoginScreen.SavePassCheckBox");

	/// <summary>
	/// Offset handed to BackgroundHelper.ApplyBackground at the end of the constructor. Outside
	/// dealer mode the background image is shifted by (-219, -210); in dealer mode it is not
	/// shifted. The property is virtual, so a derived screen can change it.
	/// </summary>
	protected virtual Point BackgroundImageOffsetPosition
	{
		get
		{
			if (!TradeHistory.TerminalModeState.IsDealer)
			{
				return new Point(-219, -210);
			}
			return Point.Empty;
		}
	}

	/// <summary>
	/// Derived only from the first active connection. A null or empty list gives NoConnections, no
	/// active entry gives NoActiveConnection, and Connected gives Connected. Every other state maps
	/// to Disconnected, Connecting included, so the Connecting status comes only from ConnectAsync
	/// setting it explicitly.
	/// </summary>
	private LoginStatus CurrentStatus
	{
		get
		{
			if (connections != null && connections.Count > 0)
			{
				TradingAccount activeConnection = connections.FirstActive;
				if (activeConnection != null)
				{
					if (activeConnection.State != global::Connections.ConnectionState.Connected)
					{
						return LoginStatus.Disconnected;
					}
					return LoginStatus.Connected;
				}
				return LoginStatus.NoActiveConnection;
			}
			return LoginStatus.NoConnections;
		}
	}

	/// <summary>
	/// The message boxes' shared callbacks are registered once, before any login screen exists,
	/// so that code outside the UI can raise dialogs. (The original also set request, error and
	/// change-password hooks of a bridge that is declared nowhere and that nothing reads.)
	/// </summary>
	static LoginScreen()
	{
		OrderEntry2.AdvancedMessageBox.RegisterCallbacks();
	}

	protected override void OnClosed(EventArgs e)
	{
		base.OnClosed(e);
		// Cleared after the base close; OnShown is the only place that sets it again.
		isShown = false;
	}

	/// <summary>
	/// Everything after InitializeComponent runs inside a try with an empty catch, so a failure
	/// part-way leaves the form partly set up instead of throwing to the caller.
	/// </summary>
	public LoginScreen(global::Charting.AppContext ba, ConnectList connList)
		: base(connList)
	{
		// Created before anything else because OnKeyPress reads it, and KeyPreview lets key
		// presses from any child control reach the form.
		keyBuffer = new Queue<char>();
		InitializeComponent();
		SetStyle(ControlStyles.SupportsTransparentBackColor, value: true);
		try
		{
			// The guide icon sits in the status panel and stays hidden until ShowError finds a
			// connection guide for the active vendor.
			guidePictureBox = new AdvancedPictureBox();
			guidePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("g_login.guide.png", false);
			guidePictureBox.Size = new Size(22, 30);
			guidePictureBox.Left = 10;
			guidePictureBox.Top = 8;
			guidePictureBox.Cursor = Cursors.Hand;
			guidePictureBox.Click += OnGuideClicked;
			guidePictureBox.Visible = false;
			statusPanel.Controls.Add(guidePictureBox);
			guidePictureBox.BringToFront();
			// An empty clip rectangle lets the cursor move over the whole screen again.
			Cursor.Clip = Rectangle.Empty;
			appContext = ba;
			logoPictureBox.Image = null;
			Icon = global::Localization.Localizer.GetIcon("resources.Icon.ico");
			base.Text = global::Charting.ActiveTradeManager.GetProductName();
			TopMost = true;
			loginButton.Focus();
			RefreshWatermarks();
			// Must come before SetStatus, because CurrentStatus and the combo's visibility depend
			// on the items loaded and the active selection it sets.
			LoadConnections();
			SetStatus(CurrentStatus);
			// The chained assignment gives the form and eight of its controls the same default
			// font.
			loginIdTextBox.Font = (passwordTextBox.Font = (customerNoTextBox.Font = (errorLabel.Font = (base.Font = (loginButton.Font = (cancelButton.Font = (disconnectButton.Font = (savePasswordCheckBox.Font = AppContext2.Instance.GetFonts().DefaultFont))))))));
			errorLabel.ShowToolTip = true;
			loginButton.Style = (cancelButton.Style = (disconnectButton.Style = AdvancedButtonStyle.Blue));
			registrationLinkLabel.LinkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;
			forgotLinkLabel.LinkColor = AppContext2.Instance.ThemeColors.Colors.LinkColor;
			forgotLinkLabel.RenderingHint = TextRenderingHint.AntiAliasGridFit;
			errorLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
			global::TradeHistory.BrandingManager serverSettings = global::TradeHistory.BrandingManager.Instance;
			if (serverSettings != null)
			{
				// Both handlers are removed again in OnFormClosing. Updated reapplies the link and
				// selector visibility, and ConnectionsChanged reloads the whole connection list.
				serverSettings.Updated += RefreshConnectionState;
				serverSettings.ConnectionsChanged += OnFilesReceived;
			}
			RefreshWatermarks();
			if (serverSettings != null)
			{
				// Without a branding manager the server settings count as not loaded, so
				// ApplyConnectionState hides the registration and forgot links.
				ApplyConnectionState(serverSettings.IsLoaded);
			}
			else
			{
				ApplyConnectionState(isLoadFromServer: false);
			}
			loginIdTextBox.KeyDown += OnLoginIdKeyDown;
			passwordTextBox.KeyDown += OnPasswordKeyDown;
			customerNoTextBox.KeyDown += OnCustomerNoKeyDown;
			// A mouse-down on these controls releases capture, and their mouse moves are passed on
			// to the form's OnMouseMove. Pressing and dragging over them then acts as it would on
			// the form itself.
			Control[] array = new Control[5] { logoPictureBox, connectingLabel, statusPanel, connectingLabel, errorLabel };
			foreach (Control obj in array)
			{
				obj.MouseDown += OnChildMouseDown;
				obj.MouseMove += OnChildMouseMove;
			}
			UpdateForgotLinkVisibility();
			// ThemeChanged sets backgroundImageName, so it has to run before ApplyBackground on
			// the next line reads it.
			ThemeChanged();
			au.BackgroundHelper.ApplyBackground(this, backgroundImageName, BackgroundImageOffsetPosition, forceLayout: true);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Builds LoginForm2 when IsRelogin is true and this class otherwise. Both get the application
	/// context instance and the application's connection list.
	/// </summary>
	public static LoginScreen CreateLoginScreen()
	{
		if (IsRelogin)
		{
			return new LoginForm2(global::Charting.AppContext.Instance, TradeHistory.TradeApplication.Instance.Connections);
		}
		return new LoginScreen(global::Charting.AppContext.Instance, TradeHistory.TradeApplication.Instance.Connections);
	}

	/// <summary>
	/// Opens the active vendor's ConnectionGuide in the browser panel. GetVendorMetaData returns
	/// null for the vendor named "BRALALOR I", so nothing opens for that vendor.
	/// </summary>
	private void OnGuideClicked(object sender, EventArgs e)
	{
		VendorMetaData vendorMetaData = GetVendorMetaData();
		if (vendorMetaData != null && !string.IsNullOrEmpty(vendorMetaData.ConnectionGuide))
		{
			App.Panels.BrowserPanel.OpenUrl(vendorMetaData.ConnectionGuide);
		}
	}

	private void OnChildMouseMove(object sender, MouseEventArgs e)
	{
		OnMouseMove(e);
	}

	private void OnChildMouseDown(object sender, MouseEventArgs e)
	{
		// Releasing capture on the child lets the press behave as it would on the form, as
		// OnMouseDown does for the form itself.
		if (sender is Control control)
		{
			control.Capture = false;
		}
	}

	private void OnPasswordKeyDown(object sender, KeyEventArgs e)
	{
		// Enter in the password box takes the same path as a click on the login button, validation
		// included.
		if (e.KeyCode == Keys.Return)
		{
			OnLoginClicked(sender, e);
		}
	}

	private void OnLoginIdKeyDown(object sender, KeyEventArgs e)
	{
		// Enter in the login ID box only moves focus on to the password box.
		if (e.KeyCode == Keys.Return)
		{
			passwordTextBox.Focus();
		}
	}

	private void OnCustomerNoKeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Return)
		{
			customerNoTextBox.Focus();
		}
	}

	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams createParams = base.CreateParams;
			// Adds one more window class style bit to the ones the base form returns; the |= keeps
			// the existing bits.
			createParams.ClassStyle |= 131072;
			return createParams;
		}
	}

	/// <summary>
	/// Drops the references to the context and connection list, and clears the shared
	/// ComboBoxHelper owner that OnShown pointed at this form.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		appContext = null;
		connections = null;
		Bindings2.ComboBoxHelper.OwnerForm = null;
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void OnCloseClicked(object sender, EventArgs e)
	{
		// OnShown checks this flag and skips opening the connections dialog automatically after
		// the user has closed the form this way.
		closedByUser = true;
		TradingAccount activeConnection = connections.FirstActive;
		// Only an attempt still in the Connecting state is dropped. An already connected session
		// stays connected when the window closes.
		if (activeConnection != null && activeConnection.State == global::Connections.ConnectionState.Connecting)
		{
			connections.DisconnectAll();
		}
		Close();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		Rectangle clientRectangle = ClientRectangle;
		// DrawRectangle puts the right and bottom edges of the outline at x+width and y+height.
		// Shrinking by one keeps them inside the client area: a 310x440 client area is outlined up
		// to column 309 and row 439.
		clientRectangle.Width--;
		clientRectangle.Height--;
		e.Graphics.DrawRectangle(AppContext2.Instance.ThemeColors.Brushes.LoginScreenBorderPen, clientRectangle);
	}

	public virtual void ThemeChanged()
	{
		// OnVisibleChanged copies this colour into TransparencyKey, so form pixels painted in
		// exactly this colour are drawn transparent.
		BackColor = Color.FromArgb(0, 0, 1);
		closeButton.ApplyImages(
			AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.9x9_close_blue.png", false),
			AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.9x9_close_red.png", false),
			AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.9x9_close_blue.png", false),
			AppContext2.Instance.ThemeColors.GetBitmap("components.buttons.9x9_close_blue.png", false),
			null,
			null,
			drawBackground: false
		);
		if (TradeHistory.TerminalModeState.IsDealer)
		{
			backgroundImageName = "g_login.login_background_dealerTerminal.png";
		}
		else
		{
			backgroundImageName = "g_login.login_background.png";
		}
		logoPictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap(TradeHistory.TerminalModeState.IsDealer ? "g_login.login_branding_dealerTerminal.png" : "g_login.login_branding.png", false);
		guidePictureBox.Image = AppContext2.Instance.ThemeColors.GetBitmap("g_login.guide.png", false);
		savePasswordCheckBox.Font = AppContext2.Instance.GetFonts().DefaultFont;
		savePasswordCheckBox.RenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
		// These cached texts are read by GetLoadingText on the pool thread in WaitForDataLoaded.
		// The constructor calls this method, so they are set before any connect starts.
		loadingInstrumentsText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingInstruments");
		loadingAccountsText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingAccounts");
		loadingRulesText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingRules");
		loadingRoutesText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingRoutes");
		loadingPositionsText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingPositions");
		loadingOrdersText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingOrders");
		loadingReportsText = global::Charting.Localization2.Translate("screen.LoginScreen.LoadingReports");
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		// Releasing capture after the base handler keeps the form from holding the mouse after a
		// press.
		Capture = false;
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (e.Button == MouseButtons.Left)
		{
			// While the left button is held, every mouse move sends native message 161 with
			// argument 2 to the form's own handle.
			Interop.NativeMethods.SendMessage(base.Handle, 161, 2u, 0u);
		}
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		// Set before the base handler runs, so the transparency colour is already in place when
		// the form appears.
		TransparencyKey = BackColor;
		base.OnVisibleChanged(e);
		if (Visible)
		{
			// Bringing the form to the front each time it becomes visible keeps the login window
			// focused.
			Activate();
		}
	}

	/// <summary>
	/// Reapplies the settings that depend on whether the server branding has loaded. When it has
	/// not, both links are hidden. The language selector and the save-password checkbox are
	/// refreshed in either case, and any exception is swallowed.
	/// </summary>
	public void ApplyConnectionState(bool isLoadFromServer)
	{
		try
		{
			if (isLoadFromServer)
			{
				UpdateForgotLinkVisibility();
			}
			else
			{
				registrationLinkLabel.Visible = false;
				forgotLinkLabel.Visible = false;
			}
			// Only a non-empty startup message replaces the error label's text; otherwise the
			// current text stays.
			if (!string.IsNullOrEmpty(Utils.StartupMessage))
			{
				errorLabel.Text = Utils.StartupMessage;
			}
			languageComboBox.Visible = Utils.showLanguageSelectorOnLogin;
			if (Utils.showLanguageSelectorOnLogin)
			{
				// The language list is filled only when the selector is shown.
				FillLanguages();
			}
			savePasswordCheckBox.Visible = IsSavePasswordAllowed;
		}
		catch
		{
		}
	}

	/// <summary>
	/// Builds one combo item per visible locale, with the translated language name as its text and
	/// the locale string as its value. The item matching the current locale is selected, or the
	/// first item when none matches.
	/// </summary>
	private void FillLanguages()
	{
		languageComboBox.Items.Clear();
		string[] languages = global::Charting.Localization2.GetVisibleLocales();
		Utils.ComboItem[] items = new Utils.ComboItem[languages.Length];
		Utils.ComboItem selectedItem = null;
		for (int i = 0; i < languages.Length; i++)
		{
			string key = global::Localization.Localizer.GetLanguageKey(languages[i]);
			items[i] = new Utils.ComboItem(global::Charting.Localization2.Translate(key), languages[i]);
			if (languages[i] == global::Charting.Localization2.CurrentLocale)
			{
				selectedItem = items[i];
			}
		}
		languageComboBox.Items.AddRange(items);
		languageComboBox.SelectedItem = ((selectedItem != null) ? selectedItem : items[0]);
	}

	private void UpdateForgotLinkVisibility()
	{
		// The link is hidden when the BRANDING_FORGOTPWD_URL rule text is exactly "-1" (checked
		// only while appContext is set) or when the localizer hides the label. In every other case
		// it is shown again, even after ApplyConnectionState hid it.
		if ((appContext != null && global::TradeHistory.BrandingManager.FindRuleText("BRANDING_FORGOTPWD_URL") == "-1") || global::Localization.Localizer.IsHidden("screen.LoginScreen.ForgotLinkLabel"))
		{
			forgotLinkLabel.Visible = false;
		}
		else
		{
			forgotLinkLabel.Visible = true;
		}
	}

	/// <summary>
	/// When called off the UI thread, it posts itself back through BeginInvoke with the same
	/// argument and returns. Exceptions are logged, not thrown.
	/// </summary>
	public void RefreshConnectionState(object obj)
	{
		try
		{
			if (InvokeRequired)
			{
				BeginInvoke(new WaitCallback(RefreshConnectionState), obj);
				return;
			}
			global::TradeHistory.BrandingManager serverSettings = global::TradeHistory.BrandingManager.Instance;
			if (serverSettings != null)
			{
				ApplyConnectionState(serverSettings.IsLoaded);
			}
		}
		catch (Exception ex)
		{
			Utils.LogException(ex);
		}
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		// KeyPreview makes Escape in any child control close the form.
		if (e.KeyCode == Keys.Escape)
		{
			Close();
		}
	}

	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		base.OnKeyPress(e);
		// Once a key is added, the loop trims the buffer to at most 13 characters, so the form
		// remembers the last 13 keys typed.
		keyBuffer.Enqueue(e.KeyChar);
		while (keyBuffer.Count >= 14)
		{
			keyBuffer.Dequeue();
		}
		// Matching runs only when the latest key is '#'. Typing "*settings#" (10 characters) opens
		// the connections dialog and empties the buffer; "*connections#" is 13 characters and just
		// fits.
		if (keyBuffer.Last() != '#')
		{
			return;
		}
		string text = new string(keyBuffer.ToArray());
		if (text.Contains("*connections#") || text.Contains("*settings#"))
		{
			ShowConnectionsDialog(this, EventArgs.Empty);
			keyBuffer.Clear();
		}
	}

	/// <summary>
	/// When called off the UI thread, it posts itself to the UI thread. Each case sets which inputs
	/// are enabled, which single action button is visible, and whether the error label or the
	/// connecting label is shown. The layout is recomputed afterwards even if the switch threw.
	/// </summary>
	private void SetStatus(LoginStatus status)
	{
		if (InvokeRequired)
		{
			BeginInvoke(new MethodInvoker(delegate
			{
				SetStatus(status);
			}));
			return;
		}
		try
		{
			switch (status)
			{
			case LoginStatus.Disconnected:
				// The combo is shown only when there is more than one connection to choose from.
				// Inputs and the login button are enabled.
				connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
				connectionsComboBox.Enabled = true;
				loginIdTextBox.Enabled = (passwordTextBox.Enabled = (tokenTextBox.Enabled = true));
				customerNoTextBox.Enabled = true;
				loginButton.Visible = true;
				loginButton.Enabled = true;
				loginButton.Focus();
				disconnectButton.Visible = false;
				cancelButton.Visible = false;
				errorLabel.Visible = true;
				connectingLabel.Visible = false;
				break;
			case LoginStatus.Connected:
				// While connected, the inputs and the combo are locked and only the disconnect
				// button is offered.
				disconnectButton.Visible = true;
				disconnectButton.Focus();
				loginButton.Visible = false;
				cancelButton.Visible = false;
				loginIdTextBox.Enabled = (passwordTextBox.Enabled = (tokenTextBox.Enabled = false));
				customerNoTextBox.Enabled = false;
				connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
				connectionsComboBox.Enabled = false;
				errorLabel.Visible = true;
				connectingLabel.Visible = false;
				break;
			case LoginStatus.Connecting:
			{
				// During connecting, the cancel button is the only action available and the
				// connecting label takes the place of the error label.
				loginIdTextBox.Enabled = (passwordTextBox.Enabled = (tokenTextBox.Enabled = false));
				customerNoTextBox.Enabled = false;
				connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
				connectionsComboBox.Enabled = false;
				loginButton.Visible = false;
				disconnectButton.Visible = false;
				cancelButton.Visible = true;
				cancelButton.Focus();
				errorLabel.Visible = false;
				connectingLabel.Visible = true;
				break;
			}
			case LoginStatus.NoActiveConnection:
				disconnectButton.Visible = false;
				cancelButton.Visible = false;
				loginButton.Visible = true;
				loginButton.Focus();
				// The login button is shown but disabled until a connection has been picked.
				loginButton.Enabled = false;
				connectionsComboBox.Enabled = true;
				errorLabel.Visible = true;
				loginIdTextBox.Enabled = (passwordTextBox.Enabled = (tokenTextBox.Enabled = false));
				customerNoTextBox.Enabled = false;
				// With no active connection the picker stays shown and enabled, so a connection
				// can be picked.
				connectionsComboBox.Visible = connectionsComboBox.Items.Count > 0;
				connectionsComboBox.Enabled = true;
				connectingLabel.Visible = false;
				break;
			case LoginStatus.NoConnections:
				// With no connections at all, no action button is shown.
				disconnectButton.Visible = false;
				loginButton.Visible = false;
				cancelButton.Visible = false;
				connectionsComboBox.Enabled = false;
				errorLabel.Visible = true;
				loginIdTextBox.Enabled = (passwordTextBox.Enabled = (tokenTextBox.Enabled = false));
				customerNoTextBox.Enabled = false;
				connectionsComboBox.Visible = connectionsComboBox.Items.Count > 1;
				connectionsComboBox.Enabled = false;
				connectingLabel.Visible = false;
				break;
			}
		}
		catch
		{
		}
		UpdateControlsLocation();
	}

	/// <summary>
	/// When called off the UI thread, it posts itself to the UI thread. Null clears both the label
	/// and lastStatusText. Other text updates the label only when it differs from lastStatusText,
	/// so repeated texts from the 500 ms poll do not reset the label.
	/// </summary>
	private void SetStatusText(string text)
	{
		if (InvokeRequired)
		{
			BeginInvoke(new MethodInvoker(delegate
			{
				SetStatusText(text);
			}));
		}
		else
		{
			AdvancedLabel label = connectingLabel;
			label.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
			if (text == null)
			{
				lastStatusText = label.Text = "";
			}
			else if (lastStatusText != text)
			{
				label.Text = lastStatusText = text;
			}
		}
	}

	private void LoadConnections()
	{
		// The list is copied out first so it can be sorted without touching the collection the
		// connection list holds.
		List<TradingAccount> list = connections.Connections.Cast<TradingAccount>().ToList();
		// Items are sorted before they are added, so the combo order follows ConnectionComparer.
		// Connections unchecked in the connection list (isChecked, saved as "Checked") are skipped.
		list.Sort(new global::Connections.ConnectionComparer());
		connectionsComboBox.Items.Clear();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].isChecked)
			{
				connectionsComboBox.Items.Add(list[i]);
			}
		}
		// Selecting the active connection in the combo can raise SelectedIndexChanged, which runs
		// OnConnectionChanged.
		ShowActiveConnection();
		if (connectionsComboBox.Items.Count == 0)
		{
			// Login is enabled only when at least one checked connection is listed, and the combo
			// is hidden when none is.
			loginButton.Enabled = false;
		}
		else
		{
			loginButton.Enabled = true;
		}
		connectionsComboBox.Visible = connectionsComboBox.Items.Count > 0;
		UpdateControlsLocation();
	}

	/// <summary>
	/// Stacks the fields from the top, starting with the logo at (55, 54); each field is placed a
	/// gap below the previous field's Bottom. The default gaps are 43/35/19/58 for field, password,
	/// checkbox and language. They shrink to 24/24/10/24 when the connection combo is visible, and
	/// to 32/20/10/35 when only the language combo is.
	/// </summary>
	protected virtual void UpdateControlsLocation()
	{
		int left = 55;
		int top = 54;
		int fieldSpacing = 43;
		int passwordSpacing = 35;
		int checkBoxSpacing = 19;
		int languageSpacing = 58;
		if (connectionsComboBox.Visible || (connectionsComboBox.Visible && languageComboBox.Visible))
		{
			languageSpacing = (passwordSpacing = (fieldSpacing = 24));
			checkBoxSpacing = 10;
		}
		else if (languageComboBox.Visible)
		{
			fieldSpacing = 32;
			passwordSpacing = 20;
			checkBoxSpacing = 10;
			languageSpacing = 35;
		}
		int y = top;
		logoPictureBox.Location = new Point(left, y);
		y = logoPictureBox.Bottom;
		if (connectionsComboBox.Visible)
		{
			// The connection combo always sits 24 pixels below the logo, whatever gaps were
			// chosen.
			connectionsComboBox.Location = new Point(left, y + 24);
			y = connectionsComboBox.Bottom;
		}
		if (customerNoTextBox.Visible)
		{
			customerNoTextBox.Location = new Point(left, y + fieldSpacing);
			y = customerNoTextBox.Bottom;
		}
		loginIdTextBox.Location = new Point(left, y + fieldSpacing);
		passwordTextBox.Location = new Point(left, loginIdTextBox.Bottom + passwordSpacing);
		// The token box skips the customer number box: it goes fieldSpacing below the combo, or
		// below the logo when the combo is hidden. With no customer number shown, that is exactly
		// where the login ID box goes.
		tokenTextBox.Location = new Point(left, (!connectionsComboBox.Visible) ? (logoPictureBox.Bottom + fieldSpacing) : (connectionsComboBox.Bottom + fieldSpacing));
		// Shifted 3 pixels left, and placed under the token box when the password box is hidden.
		savePasswordCheckBox.Location = new Point(left - 3, (passwordTextBox.Visible ? passwordTextBox.Bottom : tokenTextBox.Bottom) + checkBoxSpacing);
		// The three action buttons share one fixed spot at y 353; SetStatus makes at most one of
		// them visible at a time.
		loginButton.Location = (disconnectButton.Location = (cancelButton.Location = new Point(left, 353)));
		forgotLinkLabel.Location = new Point(loginButton.Left, loginButton.Bottom + 3);
		registrationLinkLabel.Location = new Point(loginButton.Left, forgotLinkLabel.Bottom);
		errorLabel.Left = (connectingLabel.Left = left);
		statusPanel.Location = new Point(1, 377);
		if (Utils.showLanguageSelectorOnLogin)
		{
			languageComboBox.Location = new Point(left, savePasswordCheckBox.Bottom + languageSpacing);
		}
		// A fixed height, held at the form's minimum size as the framework holds it, that keeps the
		// status panel (y 377, 62 high, the error label in it) inside the form.
		Height = Math.Max(410, MinimumSize.Height);
		// Placed after the height is fixed, 10 pixels in from the right and top edges of the form.
		closeButton.Location = new Point(base.Width - closeButton.Width - 10, 10);
	}

	private void OnFilesReceived(object sender, EventArgs e)
	{
		if (InvokeRequired)
		{
			// Invoke, unlike BeginInvoke, makes the thread raising the event wait until the reload
			// on the UI thread has finished.
			Invoke(new MethodInvoker(delegate
			{
				ReloadConnections();
			}));
		}
		else
		{
			ReloadConnections();
		}
	}

	/// <summary>
	/// Drops the current session first, then reads the application's connection list again, since
	/// it may now be a different object. Filling the fields runs under isUpdating, so nothing is
	/// written back onto the connections.
	/// </summary>
	private void ReloadConnections()
	{
		DisconnectActive();
		connections = TradeHistory.TradeApplication.Instance.Connections;
		isUpdating = true;
		LoadConnections();
		isUpdating = false;
	}

	private void ShowActiveConnection()
	{
		// The fields are cleared first, so they stay empty when there is no active connection.
		loginIdTextBox.Text = string.Empty;
		passwordTextBox.Text = string.Empty;
		customerNoTextBox.Text = string.Empty;
		TradingAccount activeConnection = connections.FirstActive;
		if (activeConnection != null)
		{
			int selectedIndex = connectionsComboBox.Items.IndexOf(activeConnection);
			connectionsComboBox.SelectedIndex = selectedIndex;
			// The vendor's screen mode decides which credential boxes are visible, and
			// ValidateInput checks only the visible ones.
			switch (activeConnection.VendorMetaData.screenMode)
			{
			case LoginScreenMode.LoginPassword:
				loginIdTextBox.Visible = (passwordTextBox.Visible = true);
				break;
			case LoginScreenMode.Login:
				loginIdTextBox.Visible = true;
				passwordTextBox.Visible = false;
				tokenTextBox.Visible = false;
				break;
			case LoginScreenMode.Token:
				loginIdTextBox.Visible = (passwordTextBox.Visible = false);
				tokenTextBox.Visible = true;
				break;
			case LoginScreenMode.None:
				loginIdTextBox.Visible = (passwordTextBox.Visible = (tokenTextBox.Visible = false));
				break;
			}
			// The customer number box appears only for connections that allow one.
			customerNoTextBox.Visible = activeConnection.AllowCustomerNo;
			savePasswordCheckBox.Checked = activeConnection.SavePassword && IsSavePasswordAllowed;
			// Refresh repaints the checkbox at once instead of waiting for the next paint.
			savePasswordCheckBox.Refresh();
			loginIdTextBox.Text = activeConnection.UserName;
			// Both fields get the same saved password, and only when saving is both chosen and
			// allowed. Otherwise they are left empty. The connection keeps the password as the
			// server takes it (VendorConnection sends Password as it is and program.ini holds it
			// so); no cipher for it exists in the program.
			passwordTextBox.Text = (tokenTextBox.Text = (savePasswordCheckBox.Checked ? activeConnection.Password : ""));
			customerNoTextBox.Text = activeConnection.CustomerNo;
		}
		RefreshWatermarks();
	}

	/// <summary>
	/// Reached from the login button, Enter in the password box, and OnFormShown when autoConnect
	/// is set. It needs a connection list, an active connection and valid input. Any exception from
	/// the connect flow is swallowed here.
	/// </summary>
	private async void OnLoginClicked(object sender, EventArgs e)
	{
		try
		{
			if (connections != null && connections.FirstActive != null && ValidateInput())
			{
				await ConnectAsync();
			}
		}
		catch
		{
		}
	}

	public void DisconnectActive()
	{
		TradingAccount activeConnection = connections.FirstActive;
		// A connection that is already Disconnected is left alone.
		if (activeConnection != null && activeConnection.State != global::Connections.ConnectionState.Disconnected)
		{
			activeConnection.Disconnect(null);
		}
	}

	/// <summary>
	/// Uses reflection to list every instance field of the last message, public and non-public, as
	/// "name = value; " pairs, writing "null" for null values. A message with Code 5 and a null
	/// Text gives "Code = 5; Text = null; ". The result is logged as a warning under translated
	/// headings.
	/// </summary>
	private void ShowCancelInfo(Message lastMessage)
	{
		FieldInfo[] fields = lastMessage.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.SetField | BindingFlags.ExactBinding);
		string text = "";
		for (int i = 0; i < fields.Length; i++)
		{
			object value = fields[i].GetValue(lastMessage);
			text = text + fields[i].Name + " = " + ((value != null) ? value.ToString() : "null") + "; ";
		}
		Utils.Log(global::Charting.Localization2.Translate("general.connection.CancelConnectRequested"), global::Charting.Localization2.Translate("general.connection.lastMessage") + ": " + lastMessage.ToString() + ". " + global::Charting.Localization2.Translate("general.connection.fullInfo") + ": " + text, OrderTypes.QuoteField2.Warning);
	}

	/// <summary>
	/// The status text is encoded as UTF-16 and read as a JSON login error. Any failure returns
	/// null, including plain non-JSON text or a null reason (GetBytes throws on null), so the
	/// caller keeps the raw text.
	/// </summary>
	private LoginErrorResponce ParseLoginError(string reason)
	{
		try
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(LoginErrorResponce));
			using MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(reason));
			return (LoginErrorResponce)serializer.ReadObject(stream);
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Takes an unused argument so it fits the thread-pool callback that ResetAfterCancel queues.
	/// Only a Connected session is dropped.
	/// </summary>
	private void DisconnectIfConnected(object obj)
	{
		TradingAccount activeConnection = connections.FirstActive;
		if (activeConnection != null && activeConnection.State == global::Connections.ConnectionState.Connected)
		{
			connections.DisconnectAll();
		}
	}

	protected async Task ConnectAsync()
	{
		// The window switches to Connecting before any network work starts.
		SetStatus(LoginStatus.Connecting);
		SetStatusText(global::Charting.Localization2.Translate("screen.LoginScreen.Connecting"));
		// Any earlier source is cancelled before being replaced, so its registered disconnect runs
		// too.
		connectCancellation?.Cancel();
		connectCancellation = new CancellationTokenSource();
		CancellationToken token = connectCancellation.Token;
		// Cancel from the cancel button or from closing runs this callback and drops the
		// connections. The token by itself does not interrupt ReconnectActive once that has
		// started.
		token.Register(delegate
		{
			connections.DisconnectAll();
		});
		await Task.Run(delegate
		{
			connections.DisconnectAll();
			connections.ReconnectActive();
		}, token);
		// Checked after the background work returns. Only a cancel made through OnCancelClicked
		// (cancelRequested set) puts the window back to Disconnected.
		if (token.IsCancellationRequested)
		{
			if (cancelRequested)
			{
				cancelRequested = false;
				SetStatus(LoginStatus.Disconnected);
			}
			return;
		}
		// Cleared before the login flow, so later Cancel calls no longer fire the disconnect
		// callback. During data loading, cancelling works only through cancelRequested, which
		// WaitForDataLoaded polls.
		connectCancellation = null;
		await RunLoginFlowAsync();
	}

	/// <summary>
	/// After the connect attempt it goes down one of two branches. A Connected session loads data
	/// and the workspace, then closes with OK. Any other state turns the connection's status
	/// message into a localized error, drops the connections and refreshes the status.
	/// </summary>
	private async Task RunLoginFlowAsync()
	{
		try
		{
			if (cancelRequested)
			{
				ResetAfterCancel();
			}
			TradingAccount activeConnection = connections.FirstActive;
			if (activeConnection == null)
			{
				SetStatus(CurrentStatus);
				return;
			}
			if (activeConnection.State == global::Connections.ConnectionState.Connected)
			{
				App.Sounds.SoundManager.SoundsEnabled = true;
				// Taken once: the main form's Initialize just below marks it initialized, which IsRelogin
				// reads, and the workspace must still be loaded below on this first login.
				bool relogin = IsRelogin;
				if (!relogin)
				{
					Screens.MainForm.Instance.Initialize();
				}
				// The poll loop runs on a pool thread, so the UI thread stays free to show the
				// loading texts.
				await Task.Run(delegate
				{
					WaitForDataLoaded(activeConnection);
				});
				SetStatusText(global::Charting.Localization2.Translate("screen.LoginScreen.ReceivingDataFinished"));
				// Once data has arrived, the cancel button is disabled, so workspace loading
				// cannot be cancelled.
				cancelButton.Enabled = false;
				if (!relogin)
				{
					if (!Screens.MainForm.Instance.SkipWorkspaceLoading)
					{
						SetStatusText(global::Charting.Localization2.Translate("screen.LoginScreen.LoadingWorkspace"));
						// Each DoEvents lets the status label repaint between the synchronous
						// steps that run on the UI thread.
						Application.DoEvents();
						TalnoNor.Workspaces.WorkspaceManager.Instance.LoadWorkspace();
						Application.DoEvents();
						SetStatusText(global::Charting.Localization2.Translate("screen.LoginScreen.Populating"));
						if (Screens.MainForm.Instance.AutoRun)
						{
							Screens.MainForm.Instance.StartSession();
						}
						Application.DoEvents();
					}
				}
				else
				{
					Screens.MainForm.Instance.Reinitialize();
				}
				// Setting OK before Close gives the caller of ShowDialog an OK result.
				DialogResult = DialogResult.OK;
				SetStatusText(string.Empty);
				Close();
				return;
			}
			// The status message may be a JSON login error. Codes 195 and 214 become fixed
			// translated texts, and 215 fills the login ID and the number of minutes into a
			// localized template; any other code keeps the raw text.
			string reason = activeConnection.StatusMessage;
			LoginErrorResponce loginError = ParseLoginError(reason);
			if (loginError != null)
			{
				switch (loginError.Code)
				{
				case 195:
					reason = global::Charting.Localization2.Translate("User is locked after brute force!");
					break;
				case 214:
					reason = global::Charting.Localization2.Translate("User is blocked. Please contact support.");
					break;
				case 215:
					reason = global::Localization.Localizer.GetString("screen.LoginScreen.responceErrors.bruteforceBlockedMinutes", new string[2]
					{
						loginIdTextBox.Text,
						loginError.Minutes.ToString()
					}, null);
					break;
				}
			}
			// Lower-casing makes this match case-insensitive, so "Terminal Type Error" is matched
			// too.
			if (reason != null && reason.ToLower().Contains("terminal type error"))
			{
				reason = global::Charting.Localization2.Translate("screen.login.wrong_terminal");
			}
			reason = Utils.NormalizeErrorMessage(reason);
			if (reason == "password.expired")
			{
				ShowError(global::Charting.Localization2.Translate("screen.login.change_pass"));
				// The dialog changes the password of the active connection (one connection carries
				// both the trading and the quote stream here).
				using (Screens.ChangePasswordDialog dialog = new Screens.ChangePasswordDialog(activeConnection))
				{
					// Clearing the field raises OnPasswordChanged, which stores an empty password
					// on the active connection.
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						passwordTextBox.Text = string.Empty;
					}
				}
			}
			else
			{
				// The reason is used as a translation key, with "Unknown Reason" when it is empty.
				// Any reason containing "User not found" (case-sensitive) is replaced by the
				// combined user-or-password text.
				string message = global::Charting.Localization2.Translate((!string.IsNullOrEmpty(reason)) ? reason : "Unknown Reason");
				if (reason != null && reason.IndexOf("User not found") > -1)
				{
					message = global::Charting.Localization2.Translate("User not found or invalid password");
				}
				ShowError(message);
			}
			// Every failure ends the same way: the connections are dropped, the cancel flag is
			// cleared and the status is recomputed from the connections.
			connections.DisconnectAll();
			cancelRequested = false;
			SetStatus(CurrentStatus);
		}
		catch
		{
			// An exception anywhere in the flow resets the form as a cancel would.
			ResetAfterCancel();
		}
	}

	/// <summary>
	/// Runs on a pool thread and polls every 500 ms until the session reports ready. On each pass
	/// it maps the code of the connection's last message to a loading text and pushes that text to
	/// the UI only when it changed and is not empty. Three polls that see Instrument, Instrument,
	/// Account show the instruments text once, then the accounts text.
	/// </summary>
	private void WaitForDataLoaded(TradingAccount activeConnection)
	{
		Message message = null;
		string lastText = string.Empty;
		string text = string.Empty;
		while (!global::Charting.UserSession.Current.IsReady)
		{
			// On cancel, the form is reset and the last message seen is logged. If the cancel
			// comes before the first message was read, nothing is logged.
			if (cancelRequested)
			{
				ResetAfterCancel();
				if (message != null)
				{
					ShowCancelInfo(message);
				}
				break;
			}
			message = activeConnection.LastMessage;
			text = GetLoadingText((OffsetMode.MessageCode)message.Code);
			if (text != lastText)
			{
				lastText = text;
				if (!string.IsNullOrEmpty(lastText))
				{
					SetStatusText(lastText);
				}
			}
			Thread.Sleep(500);
		}
	}

	/// <summary>
	/// SetStatus posts itself to the UI thread, so this can run on a worker thread. The actual
	/// disconnect runs on the thread pool and only when the session is still Connected.
	/// </summary>
	private void ResetAfterCancel()
	{
		cancelRequested = false;
		SetStatus(LoginStatus.Disconnected);
		Core2.ThreadPool2.QueueUserWorkItem(DisconnectIfConnected);
	}

	private void OnLoginIdChanged(object sender, EventArgs e)
	{
		// Any edit clears the error. Outside of isUpdating, the typed text is written onto the
		// active connection at once.
		ClearError();
		TradingAccount activeConnection = connections.FirstActive;
		if (!isUpdating && activeConnection != null)
		{
			activeConnection.UserName = loginIdTextBox.Text;
		}
	}

	private void OnCustomerNoChanged(object sender, EventArgs e)
	{
		ClearError();
		TradingAccount activeConnection = connections.FirstActive;
		if (!isUpdating && activeConnection != null)
		{
			activeConnection.CustomerNo = customerNoTextBox.Text;
		}
	}

	/// <summary>
	/// Selecting the whole text on focus lets a new entry replace the old one.
	/// </summary>
	private void OnTextBoxGotFocus(object sender, EventArgs e)
	{
		((TextBox)sender).SelectAll();
	}

	private void OnPasswordChanged(object sender, EventArgs e)
	{
		// Senders other than AdvancedTextBox are ignored.
		AdvancedTextBox advancedTextBox = sender as AdvancedTextBox;
		if (advancedTextBox == null)
		{
			return;
		}
		ClearError();
		if (!isUpdating)
		{
			TradingAccount activeConnection = connections.FirstActive;
			if (activeConnection != null)
			{
				// Password and token edits both store the text on the active account, so whichever
				// was typed last is the one saved.
				activeConnection.Password = advancedTextBox.Text;
			}
		}
	}

	/// <summary>
	/// The flag is read by ConnectAsync, RunLoginFlowAsync and WaitForDataLoaded. Cancelling the
	/// token runs the disconnect registered in ConnectAsync. Exceptions from aborting the connect
	/// thread are ignored.
	/// </summary>
	private void OnCancelClicked(object sender, EventArgs e)
	{
		cancelRequested = true;
		connectCancellation?.Cancel();
		try
		{
			if (Utils.ConnectThread != null)
			{
				Utils.ConnectThread.Abort();
			}
		}
		catch
		{
		}
	}

	private void OnForgotLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		try
		{
			TradingAccount activeConnection = connections.FirstActive;
			if (activeConnection == null)
			{
				return;
			}
			if (activeConnection.VendorName != "BRALALOR I" && !string.IsNullOrEmpty(activeConnection.VendorMetaData.ForgotPasswordLink))
			{
				new Process
				{
					StartInfo =
					{
						FileName = activeConnection.VendorMetaData.ForgotPasswordLink
					}
				}.Start();
			}
			else if (!string.IsNullOrEmpty(global::TradeHistory.BrandingManager.FindRuleText("BRANDING_FORGOTPWD_URL")))
			{
				string text = global::TradeHistory.BrandingManager.FindRuleText("BRANDING_FORGOTPWD_URL");
				if (!text.StartsWith("https://") && !text.StartsWith("http://"))
				{
					text = "http://" + text;
				}
				Process.Start(new ProcessStartInfo(text));
			}
			else
			{
				using PasswordRecovery.RecoveryPassForm forgotPasswordForm = new PasswordRecovery.RecoveryPassForm(activeConnection);
				if (forgotPasswordForm.ShowDialog() == DialogResult.OK)
				{
					passwordTextBox.Text = string.Empty;
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Returns null when there is no connection list, no active connection, or the active vendor is
	/// named "BRALALOR I". The guide icon and ShowError both rely on this.
	/// </summary>
	private VendorMetaData GetVendorMetaData()
	{
		TradingAccount activeConnection = connections?.FirstActive;
		if (activeConnection != null)
		{
			if (!(activeConnection.VendorName != "BRALALOR I"))
			{
				return null;
			}
			return activeConnection.VendorMetaData;
		}
		return null;
	}

	private void OnRegistrationLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
	}

	private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		// The help link and the help button (OnHelpClicked) both only call LogLogin.
		LogLogin();
	}

	/// <summary>
	/// The selected combo item becomes the only active connection. The fields are refilled under
	/// isUpdating, then the status and the forgot link are refreshed. OnDisconnectClicked calls
	/// this with null arguments, so no control takes focus then.
	/// </summary>
	private void OnConnectionChanged(object sender, EventArgs e)
	{
		ClearError();
		connections.ActiveConnections.Clear();
		connections.ActiveConnections.Add((TradingAccount)connectionsComboBox.SelectedItem);
		isUpdating = true;
		ShowActiveConnection();
		isUpdating = false;
		SetStatus(CurrentStatus);
		UpdateForgotLinkVisibility();
		if (sender != null)
		{
			((Control)sender).Focus();
		}
	}

	private void OnLanguageChanged(object sender, EventArgs e)
	{
		if (languageComboBox.SelectedItem != null)
		{
			Utils.ComboItem comboItem = languageComboBox.SelectedItem as Utils.ComboItem;
			// The locale changes only when the chosen item's value differs from the current one.
			// The main form applies it, then the form's texts are translated again.
			if (comboItem != null && !((string)comboItem.value == global::Charting.Localization2.CurrentLocale))
			{
				Screens.MainForm.Instance.SetLocale((string)comboItem.value);
				RefreshWatermarks();
			}
		}
	}

	/// <summary>
	/// Runs on every close, a successful login included. It cancels any pending connect, saves the
	/// connection settings, runs the main form's startup tasks and aborts the connect thread. It
	/// also removes the branding handlers added in the constructor. Exceptions are swallowed.
	/// </summary>
	private void OnFormClosing(object sender, FormClosingEventArgs e)
	{
		cancelRequested = true;
		try
		{
			connectCancellation?.Cancel();
			global::Connections.VendorConnection.SaveConnectionSettings();
			Screens.MainForm.RunStartupTasks();
			try
			{
				if (Utils.ConnectThread != null)
				{
					Utils.ConnectThread.Abort();
				}
			}
			catch
			{
			}
			global::TradeHistory.BrandingManager serverSettings = global::TradeHistory.BrandingManager.Instance;
			if (serverSettings != null)
			{
				serverSettings.Updated -= RefreshConnectionState;
				serverSettings.ConnectionsChanged -= OnFilesReceived;
			}
		}
		catch
		{
		}
	}

	private void OnSavePasswordChanged(object sender, EventArgs e)
	{
		// isUpdating suppresses the toggle while the form itself sets Checked during a reload.
		if (!isUpdating)
		{
			ToggleSavePassword(sender);
		}
	}

	private void ToggleSavePassword(object sender)
	{
		TradingAccount activeConnection = connections.FirstActive;
		if (activeConnection != null)
		{
			// The stored flag is flipped rather than copied from the checkbox; the sender is not
			// used.
			activeConnection.SavePassword = !activeConnection.SavePassword;
		}
	}

	public void OnDisconnectClicked(object sender, EventArgs e)
	{
		// After every connection is dropped, OnConnectionChanged makes the combo's item the active
		// connection again and refills the fields.
		connections.DisconnectAll();
		OnConnectionChanged(null, null);
		SetStatus(CurrentStatus);
	}

	/// <summary>
	/// On OK, the connection list is rebuilt from the dialog's sorted connections, and the first
	/// selected connection, if any, becomes the only active one. The combo is then reloaded under
	/// isUpdating, and its first item is selected when nothing else is. Cancelling the dialog
	/// leaves everything as it was.
	/// </summary>
	private void ShowConnectionsDialog(object sender, EventArgs e)
	{
		ClearError();
		using App.ConnectionSetup.SetupScreen connectionsForm = new App.ConnectionSetup.SetupScreen(connections, global::Charting.AppContext.Instance);
		if (connectionsForm.ShowDialog() == DialogResult.OK)
		{
			connections.Clear();
			connectionsForm.AllConnections.Sort(new global::Connections.ConnectionComparer());
			foreach (TradingAccount item in connectionsForm.AllConnections)
			{
				connections.AddConnection(item);
			}
			connections.ActiveConnections.Clear();
			if (connectionsForm.SelectedConnections.Count > 0 && connectionsForm.SelectedConnections[0] != null)
			{
				connections.ActiveConnections.Add(connectionsForm.SelectedConnections[0]);
			}
			isUpdating = true;
			LoadConnections();
			isUpdating = false;
			if (connectionsComboBox.SelectedItem == null && connectionsComboBox.Items.Count > 0)
			{
				connectionsComboBox.SelectedIndex = 0;
			}
			RefreshWatermarks();
			SetStatus(CurrentStatus);
		}
	}

	/// <summary>
	/// The status is set before base.OnShown raises Shown, and OnFormShown may start an automatic
	/// login from that event. Only afterwards, and only for an empty list the user did not close
	/// on, does the connections dialog open.
	/// </summary>
	protected override void OnShown(EventArgs e)
	{
		isShown = true;
		try
		{
			SetStatus(CurrentStatus);
		}
		catch
		{
		}
		Bindings2.ComboBoxHelper.OwnerForm = this;
		base.OnShown(e);
		if (connections != null && connections.Count == 0 && !closedByUser)
		{
			ShowConnectionsDialog(null, null);
		}
	}

	/// <summary>
	/// Reads every translated text and tooltip again. It is called at startup, after a language
	/// change and after the connections dialog.
	/// </summary>
	public void RefreshWatermarks()
	{
		customerNoTextBox.WatermarkText = global::Charting.Localization2.Translate("screen.LoginScreen.CustomerNo");
		loginIdTextBox.WatermarkText = global::Charting.Localization2.Translate("screen.LoginScreen.LoginIDLabel");
		passwordTextBox.WatermarkText = global::Charting.Localization2.Translate("screen.LoginScreen.PasswordLabel");
		languageComboBox.WatermarkText = global::Charting.Localization2.Translate("property.Language");
		tokenTextBox.WatermarkText = global::Charting.Localization2.Translate("screen.LoginScreen.TokenLabel");
		registrationLinkLabel.Text = global::Charting.Localization2.Translate("screen.LoginScreen.DemoRegistrationLinkLabel");
		forgotLinkLabel.Text = global::Charting.Localization2.Translate("screen.LoginScreen.ForgotLinkLabel");
		loginButton.Text = global::Charting.Localization2.Translate("screen.LoginScreen.LoginButtonText");
		loginButton.Tooltip = global::Charting.Localization2.Translate("screen.LoginScreen.LoginButtonTooltip");
		cancelButton.Text = global::Charting.Localization2.Translate("screen.LoginScreen.CancelButtonText");
		cancelButton.Tooltip = global::Charting.Localization2.Translate("screen.LoginScreen.CancelButtonTooltip");
		disconnectButton.Text = global::Charting.Localization2.Translate("screen.LoginScreen.DisconnectButtonText");
		disconnectButton.Tooltip = global::Charting.Localization2.Translate("screen.LoginScreen.DisconnectButtonTooltip");
		helpButton.Tooltip = global::Charting.Localization2.Translate("screen.LoginScreen.helpButtonTooltip");
		closeButton.Tooltip = global::Charting.Localization2.Translate("screen.LoginScreen.closeButton.Tooltip");
		TooltipTypes.ToolTipR.Instance().SetToolTip(customerNoTextBox, global::Charting.Localization2.Translate("screen.LoginScreen.CustomerNo"), showImmediate: false, forceShow: false);
		TooltipTypes.ToolTipR.Instance().SetToolTip(loginIdTextBox, global::Charting.Localization2.Translate("screen.LoginScreen.LoginIDTextBox.ToolTip"), showImmediate: false, forceShow: false);
		TooltipTypes.ToolTipR.Instance().SetToolTip(passwordTextBox, global::Charting.Localization2.Translate("screen.LoginScreen.PasswordTextBox.ToolTip"), showImmediate: false, forceShow: false);
		TooltipTypes.ToolTipR.Instance().SetToolTip(forgotLinkLabel, global::Charting.Localization2.Translate("screen.LoginScreen.ForgotLinkLabel.ToolTip"), showImmediate: false, forceShow: false);
		TooltipTypes.ToolTipR.Instance().SetToolTip(tokenTextBox, global::Charting.Localization2.Translate("screen.LoginScreen.TokenLabel.ToolTip"), showImmediate: false, forceShow: false);
		TooltipTypes.ToolTipR.Instance().SetToolTip(guidePictureBox, global::Charting.Localization2.Translate("screen.LoginScreen.errolConnectionText"), showImmediate: false, forceShow: false);
		TooltipTypes.ToolTipR.Instance().SetToolTip(languageComboBox, global::Charting.Localization2.Translate("property.general.ChoosingLanguage.ToolTip"), showImmediate: false, forceShow: false);
		savePasswordCheckBox.Text = global::Charting.Localization2.Translate("screen.LoginScreen.SavePassCheckBox");
	}

	private void OnHelpClicked(object sender, EventArgs e)
	{
		LogLogin();
	}

	private void OnFormShown(object sender, EventArgs e)
	{
		// autoConnect starts the same login path as a click, with null arguments.
		if (autoConnect)
		{
			OnLoginClicked(null, null);
		}
	}

	private void ClearError()
	{
		// Until the window handle exists nothing is cleared. Text changes made while the form is
		// still being built, such as ShowActiveConnection filling fields from the constructor,
		// therefore leave the label alone.
		if (!IsHandleCreated)
		{
			return;
		}
		if (errorLabel.InvokeRequired)
		{
			errorLabel.BeginInvoke(new Action(ClearError));
			return;
		}
		AdvancedLabel label = errorLabel;
		label.Text = string.Empty;
		// Restores the normal colour, removes the tooltip and hides the guide icon that ShowError
		// may have shown.
		label.ForeColor = AppContext2.Instance.ThemeColors.Colors.LabelForeColor;
		TooltipTypes.ToolTipR.Instance().SetToolTip(label, null, false, false);
		guidePictureBox.Visible = false;
	}

	/// <summary>
	/// When called off the UI thread, it posts itself through the label's BeginInvoke. The guide
	/// icon is shown only when the active vendor has a connection guide.
	/// </summary>
	private void ShowError(string errorMessage)
	{
		if (errorLabel.InvokeRequired)
		{
			errorLabel.BeginInvoke(new Action<string>(ShowError), errorMessage);
			return;
		}
		AdvancedLabel label = errorLabel;
		label.Text = errorMessage;
		label.ForeColor = AppContext2.Instance.ThemeColors.Colors.TableValueDownForeColor;
		VendorMetaData vendorMetaData = GetVendorMetaData();
		if (vendorMetaData != null && !string.IsNullOrEmpty(vendorMetaData.ConnectionGuide))
		{
			guidePictureBox.Visible = true;
		}
	}

	/// <summary>
	/// When called off the UI thread, it posts itself through the error label's BeginInvoke. It
	/// marks the login ID box itself as in error instead of writing to the error label.
	/// </summary>
	private void ShowLoginIdError(string errorMessage)
	{
		if (errorLabel.InvokeRequired)
		{
			errorLabel.BeginInvoke(new Action<string>(ShowLoginIdError), errorMessage);
		}
		else
		{
			loginIdTextBox.SetTextBoxState(AdvancedTextBoxState.Error, errorMessage);
		}
	}

	private void ShowPasswordError(string errorMessage)
	{
		// Posts nothing to the UI thread; ValidateInput calls it on the UI thread.
		passwordTextBox.SetTextBoxState(AdvancedTextBoxState.Error, errorMessage);
	}

	/// <summary>
	/// Each pair of related codes shares one text. Unknown codes give an empty string, which
	/// WaitForDataLoaded does not display, so the previous text stays.
	/// </summary>
	private string GetLoadingText(OffsetMode.MessageCode messageCode)
	{
		switch (messageCode)
		{
		case OffsetMode.MessageCode.Instrument:
		case OffsetMode.MessageCode.InstrumentType:
			return loadingInstrumentsText;
		case OffsetMode.MessageCode.Account:
		case OffsetMode.MessageCode.AccountState:
			return loadingAccountsText;
		case OffsetMode.MessageCode.Rules:
			return loadingRulesText;
		case OffsetMode.MessageCode.Route:
			return loadingRoutesText;
		case OffsetMode.MessageCode.Position:
			return loadingPositionsText;
		case OffsetMode.MessageCode.Order:
			return loadingOrdersText;
		case OffsetMode.MessageCode.Report:
			return loadingReportsText;
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Creates the controls and wires their events. Most positions set here are replaced by
	/// UpdateControlsLocation once the connections load. The password and token boxes share
	/// OnPasswordChanged. AcceptButton is the login button, KeyPreview sends keys to the form's own
	/// handlers, and FormClosing and Shown go to OnFormClosing and OnFormShown.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginScreen));
		loginButton = new AdvancedButton();
		logoPictureBox = new AdvancedPictureBox();
		registrationLinkLabel = new AdvancedControls.BrandingLinkLabel();
		passwordTextBox = new AdvancedTextBox();
		savePasswordCheckBox = new AdvancedControls.AdvancedCheckBox();
		loginIdTextBox = new AdvancedTextBox();
		customerNoTextBox = new AdvancedTextBox();
		forgotLinkLabel = new AdvancedControls.BrandingLinkLabel();
		cancelButton = new AdvancedButton();
		disconnectButton = new AdvancedButton();
		helpButton = new AdvancedButton();
		connectingLabel = new AdvancedLabel();
		errorLabel = new AdvancedLabel();
		connectionsComboBox = new AdvancedComboBox();
		languageComboBox = new AdvancedComboBox();
		tokenTextBox = new AdvancedTextBox();
		statusPanel = new Panel();
		closeButton = new AdvancedButton();
		((ISupportInitialize)logoPictureBox).BeginInit();
		((ISupportInitialize)loginButton).BeginInit();
		((ISupportInitialize)cancelButton).BeginInit();
		((ISupportInitialize)disconnectButton).BeginInit();
		((ISupportInitialize)helpButton).BeginInit();
		statusPanel.SuspendLayout();
		((ISupportInitialize)closeButton).BeginInit();
		SuspendLayout();
		loginButton.AccessibleRole = AccessibleRole.PushButton;
		loginButton.Cursor = Cursors.Hand;
		loginButton.Location = new Point(39, 29);
		loginButton.Name = "LoginButton";
		loginButton.Size = new Size(200, 25);
		loginButton.TabIndex = 8;
		loginButton.Text = "Login";
		loginButton.Tooltip = "Login to system";
		loginButton.Click += OnLoginClicked;
		logoPictureBox.Image = LoadDesignerImage(resources, "LogoPictureBox.Image");
		logoPictureBox.Location = new Point(40, 30);
		logoPictureBox.Name = "LogoPictureBox";
		logoPictureBox.Size = new Size(200, 57);
		logoPictureBox.SizeMode = TradeHistory.TerminalModeState.IsDealer ? PictureBoxSizeMode.CenterImage : PictureBoxSizeMode.StretchImage;
		logoPictureBox.TabIndex = 1;
		logoPictureBox.TabStop = false;
		logoPictureBox.BackColor = Color.Transparent;
		registrationLinkLabel.Location = new Point(163, 252);
		registrationLinkLabel.Name = "RegistrationLinkLabel";
		registrationLinkLabel.Size = new Size(200, 15);
		registrationLinkLabel.TabIndex = 50;
		registrationLinkLabel.TabStop = true;
		registrationLinkLabel.Text = "Registration";
		registrationLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
		registrationLinkLabel.BackColor = Color.Transparent;
		registrationLinkLabel.LinkClicked += OnRegistrationLinkClicked;
		passwordTextBox.Location = new Point(40, 221);
		passwordTextBox.Name = "PasswordTextBox";
		passwordTextBox.PasswordChar = '●';
		passwordTextBox.TabIndex = 2;
		passwordTextBox.TextChanged += OnPasswordChanged;
		passwordTextBox.GotFocus += OnTextBoxGotFocus;
		passwordTextBox.Size = new Size(200, 21);
		savePasswordCheckBox.Location = new Point(40, 255);
		savePasswordCheckBox.Name = "SavePasswordCheckBox";
		savePasswordCheckBox.Size = new Size(104, 24);
		savePasswordCheckBox.TabIndex = 108;
		savePasswordCheckBox.BackColor = Color.Transparent;
		savePasswordCheckBox.CheckedChanged += OnSavePasswordChanged;
		loginIdTextBox.Location = new Point(40, 174);
		loginIdTextBox.Name = "LoginIDTextBox";
		loginIdTextBox.Size = new Size(200, 21);
		loginIdTextBox.TabIndex = 1;
		loginIdTextBox.TextChanged += OnLoginIdChanged;
		loginIdTextBox.GotFocus += OnTextBoxGotFocus;
		customerNoTextBox.Location = new Point(40, 174);
		customerNoTextBox.Name = "tbxCustomerNo";
		customerNoTextBox.Size = new Size(200, 21);
		customerNoTextBox.TabIndex = 0;
		customerNoTextBox.TextChanged += OnCustomerNoChanged;
		customerNoTextBox.GotFocus += OnTextBoxGotFocus;
		customerNoTextBox.Visible = false;
		forgotLinkLabel.Location = new Point(163, 252);
		forgotLinkLabel.Name = "ForgotLinkLabel";
		forgotLinkLabel.Size = new Size(200, 15);
		forgotLinkLabel.TabIndex = 4;
		forgotLinkLabel.TabStop = true;
		forgotLinkLabel.Text = "Recover?";
		forgotLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
		forgotLinkLabel.BackColor = Color.Transparent;
		forgotLinkLabel.LinkClicked += OnForgotLinkClicked;
		cancelButton.AccessibleRole = AccessibleRole.PushButton;
		cancelButton.Cursor = Cursors.Hand;
		cancelButton.Location = new Point(39, 29);
		cancelButton.Name = "CancelButton";
		cancelButton.Size = new Size(200, 25);
		cancelButton.TabIndex = 9;
		cancelButton.Text = "Cancel";
		cancelButton.Tooltip = "Cancel connecting";
		cancelButton.Visible = false;
		cancelButton.Click += OnCancelClicked;
		disconnectButton.AccessibleRole = AccessibleRole.PushButton;
		disconnectButton.Cursor = Cursors.Hand;
		disconnectButton.Location = new Point(39, 29);
		disconnectButton.Name = "DisconnectButton";
		disconnectButton.Size = new Size(200, 25);
		disconnectButton.TabIndex = 7;
		disconnectButton.Text = "Disconnect";
		disconnectButton.Tooltip = "Disconnect current connectionm";
		disconnectButton.Visible = false;
		disconnectButton.Click += OnDisconnectClicked;
		helpButton.AccessibleRole = AccessibleRole.PushButton;
		helpButton.BackColor = Color.Transparent;
		helpButton.Image = LoadDesignerImage(resources, "helpButton.Image");
		helpButton.Location = new Point(846, 417);
		helpButton.Name = "helpButton";
		helpButton.Size = new Size(20, 20);
		helpButton.TabIndex = 95;
		helpButton.Tooltip = "Get help";
		helpButton.Click += OnHelpClicked;
		connectingLabel.AntiAlias = false;
		connectingLabel.BorderStyle = BorderStyle.None;
		connectingLabel.Location = new Point(35, 35);
		connectingLabel.Name = "connectingLabel";
		connectingLabel.PaddingBottom = 1;
		connectingLabel.PaddingLeft = 3;
		connectingLabel.PaddingRight = 1;
		connectingLabel.Size = new Size(194, 19);
		connectingLabel.TabIndex = 100;
		connectingLabel.Text = "Password:";
		connectingLabel.TextAlign = ContentAlignment.MiddleLeft;
		connectingLabel.Visible = false;
		connectingLabel.WordWrap = true;
		errorLabel.AntiAlias = false;
		errorLabel.BackColor = Color.Transparent;
		errorLabel.BorderStyle = BorderStyle.None;
		errorLabel.Location = new Point(35, 34);
		errorLabel.Name = "ErrorLabel";
		errorLabel.PaddingBottom = 1;
		errorLabel.PaddingLeft = 3;
		errorLabel.PaddingRight = 1;
		errorLabel.Size = new Size(194, 28);
		errorLabel.TabIndex = 98;
		errorLabel.TextAlign = ContentAlignment.MiddleLeft;
		errorLabel.WordWrap = true;
		connectionsComboBox.DisplayMember = "Text";
		connectionsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		connectionsComboBox.FormattingEnabled = true;
		connectionsComboBox.ItemHeight = 14;
		connectionsComboBox.Location = new Point(39, 138);
		connectionsComboBox.Name = "ConnectionsComboBox";
		connectionsComboBox.Size = new Size(200, 30);
		connectionsComboBox.TabIndex = 94;
		connectionsComboBox.SelectedIndexChanged += OnConnectionChanged;
		languageComboBox.DisplayMember = "Language";
		languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		languageComboBox.FormattingEnabled = true;
		languageComboBox.ItemHeight = 14;
		languageComboBox.Location = new Point(39, 22);
		languageComboBox.Name = "LanguageComboBox";
		languageComboBox.Size = new Size(200, 20);
		languageComboBox.TabIndex = 95;
		languageComboBox.SelectedIndexChanged += OnLanguageChanged;
		statusPanel.Controls.Add(errorLabel);
		statusPanel.Controls.Add(connectingLabel);
		statusPanel.Location = new Point(1, 377);
		statusPanel.Name = "panel1";
		statusPanel.Size = new Size(308, 62);
		statusPanel.TabIndex = 104;
		statusPanel.BackColor = Color.Transparent;
		closeButton.Location = new Point(293, 3);
		closeButton.Name = "closeButton";
		closeButton.Size = new Size(10, 10);
		closeButton.TabIndex = 105;
		closeButton.TabStop = false;
		closeButton.BackColor = Color.Transparent;
		closeButton.Click += OnCloseClicked;
		tokenTextBox.Location = new Point(40, 198);
		tokenTextBox.Name = "LoginIDTextBox";
		tokenTextBox.TabIndex = 0;
		tokenTextBox.TextChanged += OnPasswordChanged;
		tokenTextBox.GotFocus += OnTextBoxGotFocus;
		tokenTextBox.Visible = false;
		tokenTextBox.Size = new Size(200, 21);
		base.AcceptButton = loginButton;
		base.AutoScaleMode = AutoScaleMode.None;
		base.ClientSize = new Size(310, 440);
		Controls.Add(closeButton);
		Controls.Add(cancelButton);
		Controls.Add(loginButton);
		Controls.Add(disconnectButton);
		Controls.Add(forgotLinkLabel);
		Controls.Add(registrationLinkLabel);
		Controls.Add(helpButton);
		Controls.Add(languageComboBox);
		Controls.Add(savePasswordCheckBox);
		Controls.Add(passwordTextBox);
		Controls.Add(loginIdTextBox);
		Controls.Add(customerNoTextBox);
		Controls.Add(tokenTextBox);
		Controls.Add(connectionsComboBox);
		Controls.Add(logoPictureBox);
		Controls.Add(statusPanel);
		base.FormBorderStyle = FormBorderStyle.None;
		base.KeyPreview = true;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.MinimumSize = new Size(310, 440);
		Name = "LoginScreen";
		base.StartPosition = FormStartPosition.CenterScreen;
		Text = "";
		base.FormClosing += OnFormClosing;
		base.Shown += OnFormShown;
		((ISupportInitialize)logoPictureBox).EndInit();
		((ISupportInitialize)loginButton).EndInit();
		((ISupportInitialize)cancelButton).EndInit();
		((ISupportInitialize)disconnectButton).EndInit();
		((ISupportInitialize)helpButton).EndInit();
		statusPanel.ResumeLayout(false);
		((ISupportInitialize)closeButton).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}

	private void RefreshConnections()
	{
		// Same as ReloadConnections, so the active session is dropped first.
		ReloadConnections();
	}

	/// <summary>
	/// Checks only the visible fields, in order: login ID, then password, then token. The first
	/// failure marks that box and returns false. A 255-character password or token passes and 256
	/// characters fail, while a hidden box passes even when empty.
	/// </summary>
	private bool ValidateInput()
	{
		if (loginIdTextBox.Visible && string.IsNullOrEmpty(loginIdTextBox.Text))
		{
			ShowLoginIdError(global::Charting.Localization2.Translate("screen.LoginScreen.Error.loginIdIsEmpty"));
			return false;
		}
		if (passwordTextBox.Visible)
		{
			if (string.IsNullOrEmpty(passwordTextBox.Text))
			{
				ShowPasswordError(global::Charting.Localization2.Translate("screen.LoginScreen.Error.passwordIdIsEmpty"));
				return false;
			}
			if (passwordTextBox.Text.Length > 255)
			{
				ShowPasswordError(global::Charting.Localization2.Translate("screen.LoginScreen.Error.passwordIdIsTooLong"));
				return false;
			}
		}
		if (tokenTextBox.Visible)
		{
			if (string.IsNullOrEmpty(tokenTextBox.Text))
			{
				tokenTextBox.SetTextBoxState(AdvancedTextBoxState.Error, global::Charting.Localization2.Translate("screen.LoginScreen.Error.TokenIsEmpty"));
				return false;
			}
			if (tokenTextBox.Text.Length > 255)
			{
				tokenTextBox.SetTextBoxState(AdvancedTextBoxState.Error, global::Charting.Localization2.Translate("screen.LoginScreen.Error.TokenTooLong"));
				return false;
			}
		}
		return true;
	}

	private void DisconnectAll()
	{
		// Drops every connection on the calling thread, with no status update.
		connections.DisconnectAll();
	}

	/// <summary>
	/// The same disconnect-then-reconnect sequence that ConnectAsync runs on a pool thread, but
	/// here it runs on the caller's thread, without a status change or a cancellation token.
	/// </summary>
	private void Reconnect()
	{
		connections.DisconnectAll();
		connections.ReconnectActive();
	}
}
