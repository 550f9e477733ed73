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

	private Accounts.TooltipButton loginButton;
	private Accounts.TooltipButton cancelButton;
	private Accounts.TooltipButton disconnectButton;
	private AdvancedButton helpButton;
	private AdvancedButton closeButton;
	protected AdvancedPictureBox logoPictureBox;
	private AdvancedPictureBox guidePictureBox;
	private Controls2.AdvancedLinkLabel registrationLinkLabel;
	private Controls2.AdvancedLinkLabel forgotLinkLabel;
	private WatermarkTextBox loginIdTextBox;
	private WatermarkTextBox passwordTextBox;
	private WatermarkTextBox customerNoTextBox;
	private WatermarkTextBox tokenTextBox;
	private Controls2.AdvancedCheckBox savePasswordCheckBox;
	private AdvancedLabel connectingLabel;
	private AdvancedLabel errorLabel;
	private ItemComboBox connectionsComboBox;
	private ItemComboBox languageComboBox;
	private Panel statusPanel;

	private Core2.AppContext appContext;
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
	/// Log in as soon as the screen is shown (OnFormShown).
	/// </summary>
	public bool NeedConnect
	{
		get { return autoConnect; }
		set { autoConnect = value; }
	}
}
