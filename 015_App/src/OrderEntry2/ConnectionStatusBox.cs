/*
 * A status-bar control that shows the connection state as an icon and a localized label in its
 * lower half, and the current ping time in its upper half. It follows one vendor connection
 * through that connection's events and maps the connection's state onto three display states. Each
 * change is moved onto the UI thread, repaints the control and raises ConnectionStatusChanged. The
 * ping is requested again on every paint, and a high-ping flag stays set until the ping falls well
 * below the limit. Localize and ThemeChanged must be called before the label, tooltips and brushes
 * have values, since texts start empty and brushes start null.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	// The ping request is 018's, in namespace Connections (named Connection below).
	using Connection = Connections;

	public class ConnectionStatusBox : Control, Resources.ICustomLanguageText, IPasswordEntry, Controls2.IToolTipHost
	{
		/// <summary>
		/// CONNECTED has the same underlying value as Connected, so both names stand for one state.
		/// </summary>
		public enum ConnectionState
		{
			Connected,
			Disconnected,
			Reconnecting,
			CONNECTED = Connected
		}

		AdvancedPictureBox statusPictureBox;

		/// <summary>
		/// The bitmaps are static and shared by all instances; an instance shows a reloaded image
		/// only after its own UpdateImage runs again.
		/// </summary>
		static Bitmap connectedImage;

		static Bitmap reconnectingImage;

		static Bitmap disconnectedImage;

		Connections.VendorConnection connection;

		Brush connectedBrush;

		Brush reconnectingBrush;

		Brush disconnectedBrush;

		Brush pingBrush;

		internal event Action<ConnectionState> ConnectionStatusChanged;

		string connectedText = string.Empty;

		string reconnectingText = string.Empty;

		string disconnectedText = string.Empty;

		string pingTooltip = string.Empty;

		Font pingFont;

		Font statusFont;

		Rectangle pingArea = Rectangle.Empty;

		Rectangle statusArea = Rectangle.Empty;

		Rectangle tooltipArea = Rectangle.Empty;

		/// <summary>
		/// GetPing returns this when there is no vendor stream; Localize resets it to 0, which
		/// FormatPing shows as "...".
		/// </summary>
		double lastPing;

		string noDataTooltip;

		string pingUnit;

		string normalPingTooltip;

		string tooHighPingTooltip;

		/// <summary>
		/// Turns on when a ping above 1000 is seen and turns off only when a ping below 900
		/// follows, so a ping near 1000 does not make the display flicker.
		/// </summary>
		bool highPing;

		ConnectionState state = ConnectionState.Disconnected;

		private void CreatePictureBox()
		{
			statusPictureBox = new AdvancedPictureBox();
			statusPictureBox.Size = new Size(15, 15);
			statusPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			statusPictureBox.Image = disconnectedImage;
			Controls.Add(statusPictureBox);
		}

		/// <summary>
		/// A null connection leaves the control unsubscribed, and the state stays Disconnected
		/// until SelectActiveConnection is called.
		/// </summary>
		public ConnectionStatusBox(Connections.VendorConnection activeConnection)
		{
			DoubleBuffered = true;
			CreatePictureBox();
			pingFont = RenderResources.DefaultFont;
			statusFont = RenderResources.DefaultFont;
			highPing = false;
			pingUnit = "...";
			if (activeConnection != null)
			{
				connection = activeConnection;
				activeConnection.StateChanged += OnAccountEvent;
				activeConnection.Connected += UpdateState;
				activeConnection.Disconnected += UpdateState;
			}
		}

		/// <summary>
		/// Runs once per process and registers LoadImages with the theme manager, so the shared
		/// bitmaps are replaced on every theme change.
		/// </summary>
		static ConnectionStatusBox()
		{
			LoadImages();
			ThemeManager.Instance.AddThemeChangedHandler(new Action(LoadImages));
		}

		private static void LoadImages()
		{
			connectedImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.ConnectionStatus.connected.gif");
			reconnectingImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.ConnectionStatus.reconnection.gif");
			disconnectedImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.ConnectionStatus.disconnected.png");
		}

		public void ThemeChanged()
		{
			Font = AppContext2.Instance.GetFonts().GetDefaultFont();
			connectedBrush = AppContext2.Instance.ThemeColors.Brushes.ConnectionStatusConnectedBrush;
			disconnectedBrush = AppContext2.Instance.ThemeColors.Brushes.ConnectionStatusDisconnectedBrush;
			reconnectingBrush = AppContext2.Instance.ThemeColors.Brushes.ConnectionStatusReconnectingBrush;
			pingBrush = AppContext2.Instance.ThemeColors.Brushes.TextBoxForegroundBrush;
			UpdateImage();
		}

		/// <summary>
		/// Handlers are removed from the old connection before the new one is subscribed, so a
		/// repeated call never attaches them twice; the final UpdateState call copies the new
		/// connection's current state at once.
		/// </summary>
		public void SelectActiveConnection()
		{
			if (connection != null)
			{
				connection.StateChanged -= OnAccountEvent;
				connection.Connected -= UpdateState;
				connection.Disconnected -= UpdateState;
			}
			// Always takes the first connection; this throws if the connection list is empty.
			connection = (Connections.VendorConnection)TradeHistory.TradeApplication.Instance.Connections.Connections[0];
			connection.StateChanged += OnAccountEvent;
			connection.Connected += UpdateState;
			connection.Disconnected += UpdateState;
			UpdateState(null, EventArgs.Empty);
		}

		public void Localize()
		{
			connectedText = Charting.Localization2.Translate("general.connection.status.Connected");
			disconnectedText = Charting.Localization2.Translate("general.connection.status.Disconnected");
			reconnectingText = Charting.Localization2.Translate("general.connection.status.Reconnecting");
			lastPing = 0.0;
			noDataTooltip = Charting.Localization2.Translate("panel.accounts.Ping.NoData");
			pingUnit = Charting.Localization2.Translate("panel.accounts.Ping.Time");
			normalPingTooltip = Charting.Localization2.Translate("NewStatusBar.Ping.normalPingTooltip");
			tooHighPingTooltip = Charting.Localization2.Translate("NewStatusBar.Ping.tooHighPingTooltip");
		}

		public void Redraw()
		{
			Refresh();
		}

		/// <summary>
		/// Sends a new PingRequest through the current session's vendor stream and reads its time;
		/// any exception gives 0, which shows as no data.
		/// </summary>
		private double GetPing()
		{
			try
			{
				Connection.PingRequest obj = new Connection.PingRequest();
				if (global::Charting.UserSession.Current.DCache != null && global::Charting.UserSession.Current.DCache.VendorStream != null)
				{
					global::Charting.UserSession.Current.DCache.VendorStream.SendMessageToVendor(obj);
					return obj.GetPingTime();
				}
				return lastPing;
			}
			catch
			{
				return 0.0;
			}
		}

		/// <summary>
		/// For example, 12.6 rounds to 13 and shows as "13" plus the unit, while 0.5 rounds to
		/// even, giving 0, and shows as "&lt;1" plus the unit.
		/// </summary>
		private string FormatPing(double ping)
		{
			StringBuilder sb = new StringBuilder();
			if (ping == 0.0)
			{
				sb.Append("...");
			}
			else if (Math.Round(ping, 0) == 0.0)
			{
				sb.Append("<1 " + pingUnit);
			}
			else
			{
				sb.Append(Math.Round(ping, 0) + " " + pingUnit);
			}
			return sb.ToString();
		}

		private void UpdateImage()
		{
			switch (state)
			{
			case ConnectionState.Connected:
				statusPictureBox.Image = connectedImage;
				break;
			case ConnectionState.Disconnected:
				statusPictureBox.Image = disconnectedImage;
				break;
			case ConnectionState.Reconnecting:
				statusPictureBox.Image = reconnectingImage;
				break;
			}
		}

		private void OnAccountEvent(object conn, EventArgs e)
		{
			// The connection raises this when its state changes.
			UpdateState(conn, EventArgs.Empty);
		}

		/// <summary>
		/// Connection states not listed here leave State as it was; a listed state still repaints
		/// the control and raises the event even if the value did not change.
		/// </summary>
		private void UpdateState(object sender, EventArgs e)
		{
			switch (connection.State)
			{
			case Connections.ConnectionState.CONNECTED:
				State = ConnectionState.Connected;
				break;
			case Connections.ConnectionState.DISCONNECTED:
				State = ConnectionState.Disconnected;
				break;
			case Connections.ConnectionState.CONNECTING:
			case Connections.ConnectionState.LOST:
				State = ConnectionState.Reconnecting;
				break;
			}
		}

		ConnectionState State
		{
			get
			{
				return state;
			}
			set
			{
				// Off the UI thread the setter posts itself to the UI thread without waiting and
				// returns, so the image update, the repaint and the event all happen on the UI
				// thread.
				if (InvokeRequired)
				{
					BeginInvoke(new Action(delegate
					{
						State = value;
					}));
					return;
				}
				state = value;
				UpdateImage();
				Refresh();
				ConnectionStatusChanged?.Invoke(state);
			}
		}

		/// <summary>
		/// Removing the handlers stops the connection from calling into this control after it is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (connection != null)
			{
				connection.StateChanged -= OnAccountEvent;
				connection.Connected -= UpdateState;
				connection.Disconnected -= UpdateState;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Caches the last measured label width, so Width is set, and a resize triggered, only when
		/// the label width changes.
		/// </summary>
		int measuredWidth = 0;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			Brush brush = null;
			string text = string.Empty;
			switch (state)
			{
			case ConnectionState.Connected:
				brush = connectedBrush;
				text = connectedText;
				break;
			case ConnectionState.Disconnected:
				brush = disconnectedBrush;
				text = disconnectedText;
				break;
			case ConnectionState.Reconnecting:
				brush = reconnectingBrush;
				text = reconnectingText;
				break;
			}
			int num;
			SizeF sizeF = graphics.MeasureString(text, Font);
			num = sizeF.ToSize().Width + 5;
			if (measuredWidth != num)
			{
				measuredWidth = num;
				// The width includes the 5 px left margin, the 15 px picture box and a 3 px gap;
				// for a 60 px label, num is 65 and Width is max(100, 88) = 100.
				Width = Math.Max(100, measuredWidth + 5 + 15 + 3);
			}
			AppContext2.DrawText(text, Font, graphics, brush, null, statusArea, statusFont, Core2.TextAlign.Left);
			try
			{
				// A ping of 1200 sets highPing and draws no ping text, and a later 950 keeps it
				// set; an 850 clears the flag, but that paint still returns without drawing, and
				// only the next paint shows the ping again.
				double num2 = GetPing();
				if (num2 > 1000.0 || highPing)
				{
					pingTooltip = tooHighPingTooltip;
					if (highPing && num2 < 900.0)
					{
						highPing = false;
					}
					else
					{
						highPing = true;
					}
					return;
				}
				string text2 = FormatPing(num2);
				// A ping of exactly 0 formats as "...", which selects the no-data tooltip.
				pingTooltip = ((text2 == "...") ? noDataTooltip : normalPingTooltip);
				AppContext2.DrawText(text2, Font, graphics, pingBrush, null, pingArea, pingFont, Core2.TextAlign.Left);
			}
			catch (Exception fail)
			{
				Utils.LogException(fail);
			}
		}

		/// <summary>
		/// The control is split into two halves: with a height of 30, the ping area covers y 0 to
		/// 15 and the status area covers y 15 to 30, both starting 3 px right of the picture box's
		/// width.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			statusPictureBox.Location = new Point(5, Height / 2 + 1);
			statusArea = new Rectangle(statusPictureBox.Width + 3, Height / 2, Width - (statusPictureBox.Width + 3), Height / 2);
			pingArea = new Rectangle(statusPictureBox.Width + 3, 0, Width - (statusPictureBox.Width + 3), Height / 2);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			string text = string.Empty;
			// The ping area is checked first, so a point on the shared border gets the ping
			// tooltip.
			if (pingArea.Contains(e.Location))
			{
				text = pingTooltip;
				tooltipArea = pingArea;
			}
			else if (statusArea.Contains(e.Location))
			{
				if (connection != null)
				{
					// With no connection the status area shows an empty tooltip.
					text = connection.GetName() + " - " + connection.HostName;
				}
				tooltipArea = statusArea;
			}
			else
			{
				text = string.Empty;
				tooltipArea = Rectangle.Empty;
			}
			// The tooltip is shown on every mouse move, with an empty text outside both areas.
			TooltipTypes.ToolTipR.Instance().ShowTooltip(this, text, defaultBackgroundStyle: true, copyToClipboard: false);
		}

		AdvancedControls.TooltipPlacement tooltipDirection = AdvancedControls.TooltipPlacement.Top;

		/// <summary>
		/// Tooltips open above the control unless a caller sets this.
		/// </summary>
		public AdvancedControls.TooltipPlacement TooltipDirection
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

		public Rectangle TooltipArea
		{
			get
			{
				Rectangle rectangle = tooltipArea;
				// The tooltip area (in this control's coordinates) is offset by 13 px before it is
				// converted to screen coordinates.
				rectangle.X += 13;
				rectangle.Y += 13;
				return RectangleToScreen(rectangle);
			}
		}
	}
}
