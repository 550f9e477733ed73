using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.gui.screen;

namespace App.MutualClosing;

/// <summary>
/// The login screen's controls (built in InitializeComponent) and the state of a login in
/// progress.
/// </summary>
public partial class LoginScreen
{
	private enum LoginStatus
	{
		NoConnections,
		NoActiveConnection,
		Disconnected,
		Connecting,
		Connected
	}

	private IContainer components;

	private AdvancedButton loginButton;
	private AdvancedButton cancelButton;
	private AdvancedButton disconnectButton;
	private AdvancedButton helpButton;
	private AdvancedButton closeButton;
	protected AdvancedPictureBox logoPictureBox;
	private AdvancedPictureBox guidePictureBox;
	private AdvancedControls.BrandingLinkLabel registrationLinkLabel;
	private AdvancedControls.BrandingLinkLabel forgotLinkLabel;
	private AdvancedTextBox loginIdTextBox;
	private AdvancedTextBox passwordTextBox;
	private AdvancedTextBox customerNoTextBox;
	private AdvancedTextBox tokenTextBox;
	private AdvancedControls.AdvancedCheckBox savePasswordCheckBox;
	private AdvancedLabel connectingLabel;
	private AdvancedLabel errorLabel;
	private AdvancedComboBox connectionsComboBox;
	private AdvancedComboBox languageComboBox;
	private Panel statusPanel;

	private global::Charting.AppContext appContext;
	private Queue<char> keyBuffer;
	/// <summary>The theme's background picture of the screen (a derived screen sets its own).</summary>
	protected string backgroundImageName;
	private string lastStatusText;
	private string loadingInstrumentsText;
	private string loadingAccountsText;
	private string loadingRulesText;
	private string loadingRoutesText;
	private string loadingPositionsText;
	private string loadingOrdersText;
	private string loadingReportsText;

	private bool autoConnect;
	private bool cancelRequested;
	private bool isUpdating;
	private bool isShown;
	private bool closedByUser;
	private CancellationTokenSource connectCancellation;

	/// <summary>
	/// A login after the main window was initialized (a reconnect): the main window is reused
	/// and reinitialized instead of being initialized and loading the workspace again.
	/// </summary>
	private static bool IsRelogin
	{
		get { return Screens.MainForm.HasInstance && Screens.MainForm.Instance.IsInitialized; }
	}

	/// <summary>
	/// Log in as soon as the screen is shown (OnFormShown).
	/// </summary>
	public bool NeedConnect
	{
		get { return autoConnect; }
		set { autoConnect = value; }
	}
}
