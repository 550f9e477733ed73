/*
 * Shows a connection's state as an icon plus coloured text in the lower half of the control, and a
 * ping time in the upper half. Connection events run through OnConnectionStateChanged into the
 * State setter, which swaps the icon, repaints and raises ConnectionStatusChanged. Each paint
 * measures the ping again and keeps a high-ping flag with hysteresis, and mouse moves choose a
 * tooltip by the area under the cursor. Localize must run before any status or ping text appears,
 * because the constructor leaves those strings empty. The bitmaps are static, so all instances
 * share them and all are reloaded together on a theme change.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AppSettings;
using com.TalnoNor.Trading.util;
using Dispatch;
using Localization;

namespace OrderEntry
{
	public partial class ConnectionStatusPanel : Control, ILocalizedControl, ILocalizable, ITooltipProvider
	{
		/// <summary>
		/// Runs from the static constructor and again from every theme change, so the shared
		/// bitmaps always match the current theme.
		/// </summary>
		private static void LoadImages()
		{
			connectedImage = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.ConnectionStatus.connected.gif", false);
			reconnectingImage = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.ConnectionStatus.reconnection.gif", false);
			disconnectedImage = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.ConnectionStatus.disconnected.png", false);
		}

		/// <summary>
		/// Refreshes the font and brushes only; the bitmaps are reloaded separately by the static
		/// theme handler.
		/// </summary>
		public void ThemeChanged()
		{
			Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
			connectedBrush = ThemeManager.Current2().ThemePalette.ConnectionStatus_ConnectedBrush;
			disconnectedBrush = ThemeManager.Current2().ThemePalette.ConnectionStatus_DisconnectedBrush;
			reconnectingBrush = ThemeManager.Current2().ThemePalette.ConnectionStatus_ReconnectingBrush;
			pingBrush = ThemeManager.Current2().ThemePalette.TextBox_ForeGround_ColorBrush;
		}

		internal event Action<ConnectionState> ConnectionStatusChanged;

		private ConnectionState State
		{
			get
			{
				return state;
			}
			// Can be set from a connection event on another thread. The icon update and the
			// repaint are marshalled together, and subscribers are notified on the calling thread.
			set
			{
				state = value;
				if (InvokeRequired)
				{
					BeginInvoke(new Action(() =>
					{
						UpdateStatusIcon();
						Refresh();
					}));
				}
				else
				{
					UpdateStatusIcon();
					Refresh();
				}
				ConnectionStatusChanged?.Invoke(state);
			}
		}

		/// <summary>
		/// The static constructor has already loaded disconnectedImage, so CreateStatusIcon starts
		/// with a real image. A null connection leaves the panel showing Disconnected until
		/// SetActiveConnection is called.
		/// </summary>
		public ConnectionStatusPanel(Connection2 activeConnection)
		{
			connectedText = string.Empty;
			reconnectingText = string.Empty;
			disconnectedText = string.Empty;
			pingTooltip = string.Empty;
			statusTooltip = string.Empty;
			pingArea = Rectangle.Empty;
			statusArea = Rectangle.Empty;
			tooltipArea = Rectangle.Empty;
			state = ConnectionState.Disconnected;
			tooltipDirection = TooltipDirection2.Bottom;
			DoubleBuffered = true;
			CreateStatusIcon();
			pingFormat = Utils.DefaultStringFormat;
			statusFormat = Utils.DefaultStringFormat;
			highPing = false;
			pingUnitText = "...";
			if (activeConnection != null)
			{
				connection = activeConnection;
				activeConnection.AddStateChangedHandler(OnConnectionStateChanged);
				activeConnection.AddConnectionLostHandler(OnConnectionStateChanged);
				activeConnection.AddReconnectingHandler(OnConnectionStateChanged);
			}
		}

		/// <summary>
		/// Unhooks from the previous connection first, so events from it no longer reach this
		/// panel. The handler is then called directly, so the display matches the new connection at
		/// once instead of waiting for its next event.
		/// </summary>
		public void SetActiveConnection()
		{
			if (connection != null)
			{
				connection.RemoveStateChangedHandler(OnConnectionStateChanged);
				connection.RemoveConnectionLostHandler(OnConnectionStateChanged);
				connection.RemoveReconnectingHandler(OnConnectionStateChanged);
			}
			connection = AppContext2.AppContext.CurrentUser().GetConnectionManager().GetConnections()[0];
			connection.AddStateChangedHandler(OnConnectionStateChanged);
			connection.AddConnectionLostHandler(OnConnectionStateChanged);
			connection.AddReconnectingHandler(OnConnectionStateChanged);
			OnConnectionStateChanged(null, EventArgs.Empty);
		}

		public void Localize()
		{
			connectedText = Localizer.GetString("general.connection.status.Connected");
			disconnectedText = Localizer.GetString("general.connection.status.Disconnected");
			reconnectingText = Localizer.GetString("general.connection.status.Reconnecting");
			// Resets the fallback ping, so FormatPing shows "..." and the no-data tooltip until a
			// real measurement arrives.
			lastPing = 0.0;
			noPingDataText = Localizer.GetString("panel.accounts.Ping.NoData");
			pingUnitText = Localizer.GetString("panel.accounts.Ping.Time");
			normalPingTooltip = Localizer.GetString("NewStatusBar.Ping.normalPingTooltip");
			highPingTooltip = Localizer.GetString("NewStatusBar.Ping.tooHighPingTooltip");
		}

		static ConnectionStatusPanel()
		{
			LoadImages();
			ThemeManager.Current2().AddThemeChangedHandler(LoadImages);
		}

		public void RefreshDisplay()
		{
			Refresh();
		}

		/// <summary>
		/// Sends a ping request through the vendor connection when the session has one and returns
		/// its result. Without a vendor it returns the last stored value, and on any exception it
		/// returns 0, which FormatPing treats as no data.
		/// </summary>
		private double MeasurePing()
		{
			try
			{
				PingRequest pingRequest = new PingRequest();
				if (AppContext2.AppContext.CurrentUser().Session.DCache != null && AppContext2.AppContext.CurrentUser().Session.DCache.GetVendor() != null)
				{
					((VendorConnection)AppContext2.AppContext.CurrentUser().Session.DCache.GetVendor()).SendMessageToVendor(pingRequest);
					return pingRequest.GetPing();
				}
				return lastPing;
			}
			catch
			{
				return 0.0;
			}
		}

		/// <summary>
		/// Traced cases: 0 gives "...", 0.4 rounds to 0 and gives "&lt;1 " plus the unit, and 12.6
		/// gives "13 " plus the unit.
		/// </summary>
		private string FormatPing(double ping)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (ping == 0.0)
			{
				stringBuilder.Append("...");
			}
			else if (Math.Round(ping, 0) == 0.0)
			{
				stringBuilder.Append("<1 " + pingUnitText);
			}
			else
			{
				stringBuilder.Append(Math.Round(ping, 0).ToString() + " " + pingUnitText);
			}
			return stringBuilder.ToString();
		}

		private void UpdateStatusIcon()
		{
			switch (state)
			{
			// Any other state leaves the current icon unchanged.
			default:
				return;
			case ConnectionState.Connected:
				statusIcon.Image = connectedImage;
				break;
			case ConnectionState.Disconnected:
				statusIcon.Image = disconnectedImage;
				break;
			case ConnectionState.Reconnecting:
				statusIcon.Image = reconnectingImage;
				break;
			}
		}

		private void OnConnectionStateChanged(object sender, EventArgs e)
		{
			switch (connection.GetState())
			{
			// Connection levels other than the three mapped here are ignored, so State is not set
			// and no change event fires.
			default:
				return;
			case AccountLevel.Connected:
				State = ConnectionState.Connected;
				break;
			case AccountLevel.Disconnected:
				State = ConnectionState.Disconnected;
				break;
			case AccountLevel.Reconnecting:
				State = ConnectionState.Reconnecting;
				break;
			}
		}

		private void CreateStatusIcon()
		{
			statusIcon = new PictureBox();
			statusIcon.Size = new Size(15, 15);
			statusIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			statusIcon.Image = disconnectedImage;
			Controls.Add(statusIcon);
		}

		protected override void Dispose(bool disposing)
		{
			// Unhooks the handlers so the connection no longer calls into a disposed control.
			if (connection != null)
			{
				connection.RemoveStateChangedHandler(OnConnectionStateChanged);
				connection.RemoveConnectionLostHandler(OnConnectionStateChanged);
				connection.RemoveReconnectingHandler(OnConnectionStateChanged);
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			Brush textBrush = null;
			string text = string.Empty;
			switch (state)
			{
			case ConnectionState.Connected:
				textBrush = connectedBrush;
				text = connectedText;
				break;
			case ConnectionState.Disconnected:
				textBrush = disconnectedBrush;
				text = disconnectedText;
				break;
			case ConnectionState.Reconnecting:
				textBrush = reconnectingBrush;
				text = reconnectingText;
				break;
			}
			ThemeManager.DrawText(text, Font, graphics, textBrush, null, statusArea, statusFormat, TextAlignment.Default);
			try
			{
				double num = MeasurePing();
				// Hysteresis: a ping above 1000 sets highPing, and it stays set until a ping below
				// 900 arrives. Trace: 1200 sets it, 950 keeps it, and 850 clears it. While the
				// branch runs the ping text is not drawn, so after 850 the text only returns on
				// the next paint.
				if (num > 1000.0 || highPing)
				{
					pingTooltip = highPingTooltip;
					if (highPing && num < 900.0)
					{
						highPing = false;
					}
					else
					{
						highPing = true;
					}
				}
				else
				{
					string text2 = FormatPing(num);
					// "..." is FormatPing's no-data result, so the tooltip switches to the no-data
					// message.
					pingTooltip = ((text2 == "...") ? noPingDataText : normalPingTooltip);
					ThemeManager.DrawText(text2, Font, graphics, pingBrush, null, pingArea, pingFormat, TextAlignment.Default);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The icon is 15 wide, so both text areas start at x = 18. With Width 120 and Height
			// 40, the ping area is (18, 0, 102, 20) and the status area is (18, 20, 102, 20).
			statusIcon.Location = new Point(5, Height / 2 + 1);
			statusArea = new Rectangle(statusIcon.Width + 3, Height / 2, Width - (statusIcon.Width + 3), Height / 2);
			pingArea = new Rectangle(statusIcon.Width + 3, 0, Width - (statusIcon.Width + 3), Height / 2);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			string text = string.Empty;
			if (pingArea.Contains(e.Location))
			{
				text = pingTooltip;
				tooltipArea = pingArea;
			}
			else if (statusArea.Contains(e.Location))
			{
				if (connection != null)
				{
					text = connection.GetName() + " - " + connection.GetAddress();
				}
				tooltipArea = statusArea;
			}
			else
			{
				text = string.Empty;
				tooltipArea = Rectangle.Empty;
			}
			// An empty text is still passed when the cursor is outside both areas.
			ToolTipHelper.ToolTipService().ShowToolTip(this, text, true, false);
		}

		public TooltipDirection2 TooltipDirection
		{
			get
			{
				return tooltipDirection;
			}
			set
			{
				tooltipDirection = value;
			}
		}

		/// <summary>
		/// The rectangle is shifted 13 pixels right and down, then converted to screen coordinates
		/// for the tooltip service.
		/// </summary>
		public Rectangle TooltipArea
		{
			get
			{
				Rectangle rect = tooltipArea;
				rect.X += 13;
				rect.Y += 13;
				return RectangleToScreen(rect);
			}
		}
	}
}
