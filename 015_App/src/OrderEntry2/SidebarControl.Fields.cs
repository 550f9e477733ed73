using System.Drawing;
using System.Windows.Forms;
using System;

namespace OrderEntry2
{
	/// <summary>
	/// The fields of SidebarControl that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class SidebarControl
	{
		private AdvancedControls.AdvancedPanel mainPanel;
		private TradingIdeasButton tradingIdeasButton;
		private AlertsButton alertsButton;
		private LiveStreamsButton liveStreamsButton;
		private NotificationsButton notificationsButton;
		private SidebarPanel topPanel;
		private HelpButton helpButton;
		private SettingsButton settingsButton;
		private LogoutButton logoutButton;
		private LoginButton loginButton;
		private SidebarPanel bottomPanel;
		private System.ComponentModel.IContainer components;
	}
}
