/*
 * Hosts the main application window: a custom caption bar with logos, a menu strip, an environment
 * tool strip, a connection-status control and window buttons above a main content panel. The
 * constructor builds the layout and connection status and hooks the session watcher to app-context
 * and branding events. RunMainForm runs login, then Initialize, then the message loop, while
 * StartTimers starts three thread-pool timers and one UI timer. The timers drive session checks,
 * periodic background work with ten-minute autosaves, and connection-status refresh. Caption
 * widths are recomputed from visible tool-strip items whenever the client size or connection
 * status changes, and Dispose stops the timers before disposing the session watcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ah;
using ActionMenu;
using App.AccountDetailsWidgets;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.screen.LoginScreens;
using com.TalnoNor.Trading.util;
using Login;
using Panels;
using __nf61884c512bbb837cfe1726c;
using Timer = System.Threading.Timer;

namespace Trading.Shell
{
	public class MainFormBase : aa.ThemedForm, IWindowHost, IThemeable
	{
		/// <summary>
		/// Guards Save during autosave; TryEnter makes an autosave skip the save instead of waiting
		/// when the lock is already held.
		/// </summary>
		private object saveLock;
		/// <summary>
		/// Holds only the last 10 typed characters, which OnKeyPress scans for its key sequence.
		/// </summary>
		private Queue<char> keyBuffer;
		private SessionWatcher sessionWatcher;
		private ConnectionStatusControl connectionStatusControl;
		private EnvironmentToolStrip environmentToolStrip;
		private MenuToolStrip menuToolStrip;
		private ToolStripItem loginItem;
		private ToolStripItem logoutItem;
		/// <summary>
		/// The three System.Threading timers run their callbacks on thread-pool threads, not the UI
		/// thread.
		/// </summary>
		private Timer asyncTimer;
		private Timer slowAsyncTimer;
		private Timer workspaceTimer;
		private System.Windows.Forms.Timer guiTimer;
		/// <summary>
		/// Makes a workspace tick return at once while an earlier tick is still inside its work.
		/// </summary>
		private bool workspaceTimerBusy;
		/// <summary>
		/// Counts GUI ticks; connection-status refresh starts only after more than 6 of them.
		/// </summary>
		private int guiTimerTicks;
		/// <summary>
		/// Counts one-second ticks and is reset to 0 each time it reaches 600 and an autosave runs.
		/// </summary>
		private int slowTimerTicks;
		private ArrayList properties;
		private bool inTray;
		private IContainer components;
		private PanelNameAttribute.__n38ffaf1a652efae5031c02f1 mainPanel;
		private PanelNameAttribute.__n38ffaf1a652efae5031c02f1 captionPanel;
		private PanelNameAttribute.__n38ffaf1a652efae5031c02f1 headerCenterPanel;
		private PanelNameAttribute.__n38ffaf1a652efae5031c02f1 headerRightPanel;
		private PanelNameAttribute.__n38ffaf1a652efae5031c02f1 headerLeftPanel;
		private PanelNameAttribute.__n38ffaf1a652efae5031c02f1 headerToolstripPanel;
		private AdvancedButton closeButton;
		private AdvancedButton maximizeButton;
		private AdvancedButton minimizeButton;
		private MenuItemsObserver menuItemsObserver;
		private LogoPictureBox leftLogoPictureBox;
		private LogoPictureBox rightLogoPictureBox;

		/// <summary>
		/// InitializeComponent must run before InitializeConnectionStatus, because that method adds
		/// to headerRightPanel and positions the window buttons inside it. The session watcher
		/// exists before any branding callback is registered.
		/// </summary>
		public MainFormBase() : base()
		{
			this.saveLock = new object();
			this.keyBuffer = new Queue<char>();
			this.InitializeComponent();
			this.InitializeConnectionStatus();
			this.gir = this.maximizeButton;
			this.sessionWatcher = new SessionWatcher(this);
			Ui.AppContext.__n759e68bd6aad2ed97a496951().__n7137265b5fb7b80e5e2c4cd4(new EventHandler(this.sessionWatcher.ggp));
			Ui.__n9195b5ddaba4ae32a2324ae3 terminal = Ui.__n9195b5ddaba4ae32a2324ae3.__n3bfabaf132f0cbc8e5cb2a6d();
			if (terminal != null)
			{
				terminal.__n69122ae220c8c18cc1b341cf(new WaitCallback(this.OnBrandingLoaded));
				terminal.__nf63ceaea4dee9315c9c3b0fb((Action<List<string>>)Delegate.Combine(terminal.__nabaf7651028729dd0ac5770a(), new Action<List<string>>(this.OnUpdateBrandingRules)));
			}
		}

		/// <summary>
		/// Runs the session watcher's ggo again once branding has loaded.
		/// </summary>
		protected virtual void OnBrandingLoaded(object state)
		{
			sessionWatcher?.ggo(null);
		}

		/// <summary>
		/// Reacts only when the changed rules include the session-timeout key; other rule updates
		/// are ignored.
		/// </summary>
		protected virtual void OnUpdateBrandingRules(List<string> rulesToUpdate)
		{
			if (rulesToUpdate.Contains("BRANDING_CLIENT_SESSION_TIMEOUT_IN_MINUTES"))
			{
				sessionWatcher?.ggo(null);
			}
		}

		private void InitializeConnectionStatus()
		{
			// Takes the first connection in the list, or null when the list is empty, and passes
			// it to the status control either way.
			Connections.__nde7149edfb2f90230654af91 connection = Ui.AppContext.__n759e68bd6aad2ed97a496951().__nd294bcb9c6f403a8ee98678b().__ne43bd07e6956d5fff0fc8cc1.Count > 0 ? Ui.AppContext.__n759e68bd6aad2ed97a496951().__nd294bcb9c6f403a8ee98678b().__ne43bd07e6956d5fff0fc8cc1[0] : null;
			this.connectionStatusControl = new ConnectionStatusControl(connection);
			this.connectionStatusControl.auzy += new Action<ConnectionStatusControl.ConnectionStatus>(this.OnConnectionStatusChanged);
			this.headerRightPanel.Controls.Add(this.connectionStatusControl);
			// Centres the 30-pixel-high control vertically; with the designer height of 51 the top
			// is (51 - 30) / 2 = 10.
			this.connectionStatusControl.Location = new Point(10, (this.headerRightPanel.Height - 30) / 2);
			this.connectionStatusControl.Size = new Size(105, 30);
			this.gjh(new Control[] { this.connectionStatusControl });
			// Lays the buttons right to left from the panel's right edge. With a 175-wide panel
			// and 22-wide buttons, close sits at 153, maximize at 131 and minimize at 109.
			int num = this.headerRightPanel.Width - this.closeButton.Width;
			this.closeButton.Location = new Point(num, 0);
			num -= this.maximizeButton.Width;
			this.maximizeButton.Location = new Point(num, 0);
			num -= this.minimizeButton.Width;
			this.minimizeButton.Location = new Point(num, 0);
		}

		/// <summary>
		/// Creates each timer only if its field is null, so a second call leaves running timers
		/// alone and creates none.
		/// </summary>
		public void StartTimers()
		{
			if (this.asyncTimer == null)
			{
				this.asyncTimer = new Timer(new TimerCallback(this.AsyncTimer));
				this.asyncTimer.Change(100, 100);
			}
			if (this.slowAsyncTimer == null)
			{
				this.slowAsyncTimer = new Timer(new TimerCallback(this.SlowAsyncTimer));
				this.slowAsyncTimer.Change(1000, 1000);
			}
			if (this.workspaceTimer == null)
			{
				// The workspace interval is 1000 ms when this flag is true and 500 ms otherwise.
				int num = Ui.__n76a6b13bebe052f6b23e5047.__n510ef32b0835155747af5218() ? 1000 : 500;
				this.workspaceTimer = new Timer(new TimerCallback(this.OnWorkspaceTimer));
				this.workspaceTimer.Change(num, num);
			}
			if (this.guiTimer == null)
			{
				// A Windows Forms timer raises Tick on the UI thread, so GuiTimer_Tick can touch
				// controls directly.
				this.guiTimer = new System.Windows.Forms.Timer();
				this.guiTimer.Interval = 100;
				this.guiTimer.Tick += new EventHandler(this.GuiTimer_Tick);
				this.guiTimer.Start();
			}
		}

		protected virtual void AsyncTimer(object sender)
		{
			// A zero TimeSpan in SessionWatcher.aslg skips the session check on every 100 ms tick.
			if (SessionWatcher.aslg != new TimeSpan(0L))
			{
				this.sessionWatcher.ggn();
			}
		}

		protected virtual void SlowAsyncTimer(object sender)
		{
			// Runs on every one-second tick; only the autosaves below wait for 600 ticks, about
			// ten minutes.
			__n33a3b28dbd08c929b6093365.__n8e14f33a5224af707b823c8a.__n1726a305706235c2965a0b20().__ne8503b53432e68f59668510c();
			this.slowTimerTicks++;
			if (this.slowTimerTicks >= 600)
			{
				this.slowTimerTicks = 0;
				this.AutoSaveWorkspaces();
				this.AutoSaveProgramIni();
			}
		}

		private void OnWorkspaceTimer(object sender)
		{
			// Because the period is fixed, a slow tick could overlap the next one; the flag makes
			// the overlapping call return without doing work.
			if (this.workspaceTimerBusy)
			{
				return;
			}
			try
			{
				this.workspaceTimerBusy = true;
				Ui.AppContext.__n759e68bd6aad2ed97a496951().__ncaabdc04aefc10839b2130b7.__n870e87a787caa883f31b3e0d();
			}
			catch (Exception exception)
			{
				// Exceptions are logged rather than rethrown, and the finally clears the flag so a
				// failing tick does not block later ones.
				Utils.__n3e48bbd2ca68abb634c3d16a(exception);
			}
			finally
			{
				this.workspaceTimerBusy = false;
			}
		}

		/// <summary>
		/// Empty in this class; subclasses supply the workspace autosave.
		/// </summary>
		protected virtual void AutoSaveWorkspaces()
		{
		}

		protected virtual void AutoSaveProgramIni()
		{
			// The start and finish messages are logged whether or not the lock was taken and the
			// save ran.
			Utils.__n3e48bbd2ca68abb634c3d16a(__n3e7630c51b460ee72177b7b3.__n80a52f2c5019f2b22739b629("programini.autosave.start"), cv.zy.LowPriority);
			bool lockTaken = false;
			try
			{
				// The no-timeout TryEnter returns immediately; if another save holds the lock,
				// this autosave is skipped.
				Monitor.TryEnter(this.saveLock, ref lockTaken);
				if (lockTaken)
				{
					this.Save(show: false);
				}
			}
			catch (Exception exception)
			{
				Utils.__n3e48bbd2ca68abb634c3d16a(exception);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.saveLock);
				}
			}
			Utils.__n3e48bbd2ca68abb634c3d16a(__n3e7630c51b460ee72177b7b3.__n80a52f2c5019f2b22739b629("programini.autosave.finished"), cv.zy.LowPriority);
		}

		/// <summary>
		/// Returns false here; subclasses override it to write the settings, and the autosave
		/// passes show false.
		/// </summary>
		public virtual bool Save(bool show)
		{
			return false;
		}

		protected virtual void GuiTimer_Tick(object sender, EventArgs e)
		{
			this.guiTimerTicks++;
			// The first 6 ticks, about 600 ms, are skipped before the status control is refreshed
			// every 100 ms.
			if (this.guiTimerTicks > 6 && this.connectionStatusControl != null)
			{
				this.connectionStatusControl.aduu();
			}
		}

		/// <summary>
		/// Each Invoke method raises its event only when it has subscribers; the timer callbacks in
		/// this class do not call them.
		/// </summary>
		public void InvokeTimer1Backgr6()
		{
			if (this.Timer1Backgr6Fired != null)
			{
				this.Timer1Backgr6Fired();
			}
		}

		public void InvokeTimer1Backgr()
		{
			if (this.Timer1BackgrFired != null)
			{
				this.Timer1BackgrFired();
			}
		}

		public void InvokeGuiTimerTick6()
		{
			if (this.GuiTimerTick6Fired != null)
			{
				this.GuiTimerTick6Fired();
			}
		}

		public void InvokeGuiTimerTick1()
		{
			if (this.GuiTimerTick1Fired != null)
			{
				this.GuiTimerTick1Fired();
			}
		}

		public event RefreshCallback Timer1Backgr6Fired;
		public event RefreshCallback Timer1BackgrFired;
		public event RefreshCallback GuiTimerTick1Fired;
		public event RefreshCallback GuiTimerTick6Fired;

		public XmlNode PropertiesXml
		{
			get
			{
				// Reads the virtual Properties into the cache and imports each PropertyItem's XML,
				// deep, into a new properties element of the shared document. Entries that are not
				// PropertyItem are left out.
				XmlElement xmlElement = __nba420d5764dd6301487bafb7.__n7a3280d9c539d27eebc81f9a.CreateElement("properties");
				this.properties = this.Properties;
				for (int i = 0; i < this.properties.Count; i++)
				{
					if (this.properties[i] is PropertyItem)
					{
						xmlElement.AppendChild(__nba420d5764dd6301487bafb7.__n7a3280d9c539d27eebc81f9a.ImportNode(((PropertyItem)this.properties[i]).__ne3498480973f841f88c626d8(), deep: true));
					}
				}
				return xmlElement;
			}
			set
			{
				// Parses the XML and hands the resulting list to callBack, which is empty here.
				this.properties = ParsePropertiesXml(value);
				this.callBack(this.properties);
			}
		}

		/// <summary>
		/// The base getter returns the cached list and the setter ignores its value; subclasses
		/// override both.
		/// </summary>
		public virtual ArrayList Properties
		{
			get
			{
				return this.properties;
			}
			set
			{
			}
		}

		public virtual void callBack(ArrayList v)
		{
		}

		/// <summary>
		/// Returns a synchronized ArrayList, which is empty for null input. Only children named
		/// property become items, and a child whose PropertyItem constructor throws is dropped
		/// without stopping the loop. For example, property, other and property children yield two
		/// items.
		/// </summary>
		public static ArrayList ParsePropertiesXml(XmlNode value)
		{
			ArrayList arrayList = ArrayList.Synchronized(new ArrayList());
			if (value == null)
			{
				return arrayList;
			}
			try
			{
				int count = value.ChildNodes.Count;
				XmlNode xmlNode;
				for (int i = 0; i < count; i++)
				{
					try
					{
						xmlNode = value.ChildNodes[i];
						if (xmlNode.Name == "property")
						{
							arrayList.Add(new PropertyItem(xmlNode));
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			return arrayList;
		}

		public virtual bool InTray
		{
			get
			{
				return this.inTray;
			}
			set
			{
				this.inTray = value;
			}
		}

		public virtual void Initialize()
		{
			this.environmentToolStrip = new EnvironmentToolStrip();
			this.headerToolstripPanel.Controls.Add(this.environmentToolStrip);
			// The height is the panel height less vertical padding: 51 - 7 - 4 = 40. Dock Fill
			// then governs the final bounds, so the zero width does not stay.
			this.environmentToolStrip.Size = new Size(0, this.headerToolstripPanel.Height - this.headerToolstripPanel.Padding.Top - this.headerToolstripPanel.Padding.Bottom);
			this.environmentToolStrip.Location = new Point(this.headerToolstripPanel.Padding.Left, this.headerToolstripPanel.Padding.Top);
			this.environmentToolStrip.Renderer = bij.awat;
			this.environmentToolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.environmentToolStrip.Dock = DockStyle.Fill;
			this.environmentToolStrip.CanOverflow = false;
			List<string> list = new List<string>();
			// These keys set which items the strip holds; login and logout are then looked up by
			// the same keys.
			list.Add("ENVIROMENT_LOGIN");
			list.Add("ENVIROMENT_LOGOUT");
			list.Add("ENVIROMENT_SETTINGS");
			list.Add("ENVIROMENT_HELP");
			List<string> canOverflow = list;
			this.environmentToolStrip.awan = canOverflow;
			this.loginItem = this.environmentToolStrip.alzf("ENVIROMENT_LOGIN");
			// Login starts hidden; OnConnectionStatusChanged decides later which of login and
			// logout is shown.
			this.loginItem.Available = false;
			this.logoutItem = this.environmentToolStrip.alzf("ENVIROMENT_LOGOUT");
			this.environmentToolStrip.awao += new EnvironmentItemClickHandler(bhr.almf.almg);
			this.menuItemsObserver.aeaf(this.environmentToolStrip.Items);
			this.gjh(new Control[]
			{
				this.headerLeftPanel,
				this.headerCenterPanel,
				this.headerRightPanel,
				this.headerToolstripPanel,
				this.environmentToolStrip,
				this.menuItemsObserver
			});
		}

		/// <summary>
		/// Every part is null-checked because Initialize or InitializeMenuStrip may not have
		/// created it yet.
		/// </summary>
		public virtual void Reinitialize()
		{
			if (this.environmentToolStrip != null)
			{
				this.environmentToolStrip.alze();
				this.environmentToolStrip.Localize();
			}
			if (this.connectionStatusControl != null)
			{
				this.connectionStatusControl.adut();
			}
			if (this.menuToolStrip != null)
			{
				this.menuToolStrip.albu();
				__n86092808883d5caf6c89ff30.__n2bf72b3dc7385f7f9d585693.__n86d5d9bb153c2256924894de(this.menuToolStrip.Items);
				this.menuToolStrip.Localize();
			}
		}

		public void RunMainForm(bool? needConnect = default(bool?))
		{
			// Login runs only when cv.zz.athy is false. On success the form is initialized and
			// Application.Run blocks until it closes; otherwise the app context call runs and the
			// form is disposed without being shown.
			if (!cv.zz.athy && ConnectOrLogin(needConnect))
			{
				this.Initialize();
				Application.Run(this);
				return;
			}
			Ui.AppContext.__n759e68bd6aad2ed97a496951().__n7b40bb2e4640fcdeb5d2af3f();
			base.Dispose();
		}

		/// <summary>
		/// Only a left click acts, but focus is cleared for any button so the caption button does
		/// not keep it.
		/// </summary>
		private void CloseButton_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.Close();
			}
			this.ActiveControl = null;
		}

		private void MaximizeButton_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.gjd();
			}
			this.ActiveControl = null;
		}

		private void MinimizeButton_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.gjf();
			}
			this.ActiveControl = null;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			try
			{
				// The queue is trimmed to 10 characters, the exact length of "*settings#". The
				// sequence matches only when the last ten keys typed are exactly those, as in
				// "ab*settings#". Any exception here is swallowed.
				this.keyBuffer.Enqueue(e.KeyChar);
				while (this.keyBuffer.Count > 10)
				{
					this.keyBuffer.Dequeue();
				}
				char c = this.keyBuffer.Last<char>();
				if (c == '#' && new string(this.keyBuffer.ToArray()).Contains("*settings#"))
				{
					ait.svd();
				}
			}
			catch
			{
			}
		}

		protected override bool NeedOneClickActivation()
		{
			// Returns true only while the cursor is inside the caption panel's bounds, and false
			// when the panel is null.
			return this.captionPanel != null && this.captionPanel.Bounds.Contains(this.captionPanel.PointToClient(Cursor.Position));
		}

		private void CaptionPanel_Paint(object sender, PaintEventArgs e)
		{
			if (Utils.__nd2265ae18a7e785f34210490)
			{
				Rectangle clientRectangle = this.captionPanel.ClientRectangle;
				// Leaves the rightmost 120 pixels out of the rectangle the banner text is drawn
				// in.
				clientRectangle.Width -= 120;
				e.Graphics.DrawString("[Autotest is running. Please dont touch mouse and keyboard.]", Ui.ThemeHost.__n1726a305706235c2965a0b20().__ndfa8323305dc4363871203c9().__nba4e5e801e1e7d91a4d6bdec(), Brushes.Red, clientRectangle, __n9c0a21f13bf8c35462507474.__n8725ab775aa4d194a6080d59.__n3abac353127b2d3b70b9c390);
			}
		}

		protected virtual void OnConnectionStatusChanged(ConnectionStatusControl.ConnectionStatus connectionStatus)
		{
			// The status event can arrive on a non-UI thread, so the call is re-posted to the UI
			// thread with the same status before any item is touched.
			if (this.InvokeRequired)
			{
				BeginInvoke(new Action<ConnectionStatusControl.ConnectionStatus>(OnConnectionStatusChanged), connectionStatus);
				return;
			}
			if (this.loginItem != null && this.logoutItem != null)
			{
				// Login is shown only while not connected and logout only while connected, so
				// exactly one of the two is ever available; the caption is then re-measured because
				// the strip width changed.
				bool flag = ConnectionStatusControl.ConnectionStatus.Connected != connectionStatus;
				this.loginItem.Available = flag;
				this.logoutItem.Available = !flag;
				this.ResizeCaptionControls();
			}
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			// Logos are sized first because ResizeCaptionControls subtracts their widths.
			this.UpdateLogoSizes();
			this.ResizeCaptionControls();
		}

		private void UpdateLogoSizes()
		{
			try
			{
				if (this.leftLogoPictureBox.Image != null)
				{
					this.leftLogoPictureBox.Visible = true;
					// The width is the image width plus horizontal padding (3 + 0), so a 120-wide
					// image gives 123; the height is fixed at 28.
					this.leftLogoPictureBox.Size = new Size(this.leftLogoPictureBox.Image.Size.Width + this.leftLogoPictureBox.Padding.Left + this.leftLogoPictureBox.Padding.Right, 28);
				}
				else
				{
					this.leftLogoPictureBox.Visible = false;
				}
				if (this.rightLogoPictureBox.Image != null && this.menuToolStrip != null)
				{
					this.rightLogoPictureBox.Visible = true;
					int num = 0;
					if (base.WindowState != FormWindowState.Maximized)
					{
						num = 10;
					}
					// Without a left logo, the right logo is capped by the leftover width. For a
					// 1600-wide client, a menu ending at 400, and a window that is not maximized,
					// that is 1600 - 400 - 15 - 740 - 10 = 435, so a 500-wide image gets 435. With
					// a left logo, the cap is the left logo's width instead.
					int num2 = (this.leftLogoPictureBox.Image != null) ? this.leftLogoPictureBox.Width : (this.ClientSize.Width - this.menuToolStrip.Bounds.Right - 15 - 740 - num);
					Size size = new Size(Math.Min(this.rightLogoPictureBox.Image.Size.Width, num2), 28);
					this.rightLogoPictureBox.Size = size;
				}
				else
				{
					this.rightLogoPictureBox.Visible = false;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns early until both strips exist. Each strip's width is the sum of its visible
		/// items plus 15, or 0 for a strip with no items.
		/// </summary>
		protected virtual void ResizeCaptionControls()
		{
			if (this.environmentToolStrip == null || this.menuToolStrip == null)
			{
				return;
			}
			int num = 0;
			int num2 = 0;
			IEnumerable<ToolStripItem> enumerable = from ToolStripItem item in this.environmentToolStrip.Items
			select item;
			if (enumerable.Count<ToolStripItem>() > 0)
			{
				num = enumerable.Sum((ToolStripItem item) => (!item.Available) ? 0 : item.Width) + 15;
			}
			enumerable = from ToolStripItem item in this.menuToolStrip.Items
			select item;
			if (enumerable.Count<ToolStripItem>() > 0)
			{
				num2 = enumerable.Sum((ToolStripItem item) => (!item.Available) ? 0 : item.Width) + 15;
			}
			this.headerToolstripPanel.MaximumSize = new Size(num, this.headerToolstripPanel.MaximumSize.Height);
			this.headerLeftPanel.MaximumSize = new Size(num2, this.headerLeftPanel.MaximumSize.Height);
			// Free space is the room left of the menu observer after the left logo, the right
			// logo, the centre width and both strips. A negative value means the header overflows.
			int num3 = this.menuItemsObserver.Left - ((this.leftLogoPictureBox.Image != null) ? this.leftLogoPictureBox.Right : 0) - ((this.rightLogoPictureBox.Image != null) ? this.rightLogoPictureBox.Width : 0) - this.CenterControlWidth - (num + num2);
			if (num3 < 0)
			{
				// The deficit comes out of the environment strip first and the remainder out of
				// the menu panel. With 200 and 300 wide strips, a deficit of 250 gives 0 and 250,
				// while a deficit of 80 gives 120 and 300.
				if (-num3 > num)
				{
					num3 += num;
					num = 0;
					num2 += num3;
				}
				else
				{
					num += num3;
				}
			}
			this.headerToolstripPanel.Width = num;
			this.headerLeftPanel.Width = num2;
		}

		/// <summary>
		/// The base class reserves no centre width; subclasses override it to keep room for a
		/// centre control.
		/// </summary>
		protected virtual int CenterControlWidth
		{
			get
			{
				return 0;
			}
		}

		public virtual void ThemeChanged()
		{
			ThemeColors colors = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.Colors;
			this.captionPanel.BackColor = colors.MainFormBase_CaptionPanel_BackColor;
			this.mainPanel.BackColor = colors.MainFormBase_BackgroundColor;
			Bitmap bitmap = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_min_default.png", false);
			this.minimizeButton.ApplyImages(bitmap, Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_min_hover.png", false), bitmap, bitmap, null, null, false);
			Brush brush = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.Brushes.__n0892c94fed7753a3851ae209();
			Brush brush2 = __n356004c47aee4d54a79cd37b.__n6abd8ac2c859f1a5ed8338d6(colors.Window_HeaderCloseButtonHoverStateBackgroundColor);
			Brush brush3 = __n356004c47aee4d54a79cd37b.__n6abd8ac2c859f1a5ed8338d6(colors.Window_HeaderButtonHoverStateBackgroundColor);
			this.minimizeButton.ApplyCustomBackgroundStyle(brush, brush3, brush, brush3, null);
			this.maximizeButton.ApplyCustomBackgroundStyle(brush, brush3, brush, brush3, null);
			// The maximize images are picked from the current WindowState, so they match the state
			// only as of this call.
			if (base.WindowState == FormWindowState.Maximized)
			{
				bitmap = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_win_default.png", false);
				this.maximizeButton.ApplyImages(bitmap, Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_win_hover.png", false), bitmap, bitmap, null, null, false);
			}
			else
			{
				bitmap = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_full_default.png", false);
				this.maximizeButton.ApplyImages(bitmap, Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_full_hover.png", false), bitmap, bitmap, null, null, false);
			}
			bitmap = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_close_default.png", false);
			this.closeButton.ApplyImages(bitmap, Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.GetBitmap("a_header.win_ctrls_close_hover.png", false), bitmap, bitmap, null, null, false);
			// Close uses its own hover brush, while minimize and maximize share a second one.
			this.closeButton.ApplyCustomBackgroundStyle(brush, brush2, brush, brush2, null);
			this.captionPanel.__nfe024b07518df10749fc7527.__n7fbd3b5bf19e16c0dab6ed58(Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.Colors.MainFormBase_BorderSecription_OuterColor);
			this.headerRightPanel.BackColor = Ui.ThemeHost.__n1726a305706235c2965a0b20().__ne595f8a2dd064084d9685de7.Colors.HeaderStatusPanel_BackgroundColor;
			if (this.connectionStatusControl != null)
			{
				this.connectionStatusControl.ThemeChanged();
			}
			if (this.menuItemsObserver != null)
			{
				this.menuItemsObserver.ThemeChanged();
			}
			if (this.menuToolStrip != null)
			{
				this.menuToolStrip.ThemeChanged();
			}
			if (this.environmentToolStrip != null)
			{
				this.environmentToolStrip.ThemeChanged();
			}
		}

		public virtual void Localize()
		{
			this.minimizeButton.Tooltip = __n3e7630c51b460ee72177b7b3.__n80a52f2c5019f2b22739b629("general.DotNetBar.Minimize");
			this.maximizeButton.Tooltip = __n3e7630c51b460ee72177b7b3.__n80a52f2c5019f2b22739b629("general.DotNetBar.Maximize");
			this.closeButton.Tooltip = __n3e7630c51b460ee72177b7b3.__n80a52f2c5019f2b22739b629("general.DotNetBar.Close");
			if (this.connectionStatusControl != null)
			{
				this.connectionStatusControl.Localize();
			}
			if (this.environmentToolStrip != null)
			{
				this.environmentToolStrip.Localize();
			}
			if (this.menuToolStrip != null)
			{
				this.menuToolStrip.Localize();
			}
		}

		/// <summary>
		/// Sets both images and sizes the logos; caption widths are recomputed on the next
		/// client-size or status change.
		/// </summary>
		protected void SetLogos(Image leftLogo, Image rightLogo)
		{
			this.leftLogoPictureBox.Image = leftLogo;
			this.rightLogoPictureBox.Image = rightLogo;
			this.UpdateLogoSizes();
		}

		/// <summary>
		/// Until this runs, ResizeCaptionControls returns early and the right logo stays hidden.
		/// </summary>
		protected virtual void InitializeMenuStrip()
		{
			this.menuToolStrip = new MenuToolStrip();
			this.headerLeftPanel.Controls.Add(this.menuToolStrip);
			this.menuToolStrip.Dock = DockStyle.Fill;
		}

		protected virtual void Destroy()
		{
			this.StopTimers();
		}

		/// <summary>
		/// Change(-1, -1) disables a threading timer, and nulling the field lets StartTimers create
		/// a new one later.
		/// </summary>
		private void StopTimers()
		{
			if (this.asyncTimer != null)
			{
				this.asyncTimer.Change(-1, -1);
				this.asyncTimer = null;
			}
			if (this.slowAsyncTimer != null)
			{
				this.slowAsyncTimer.Change(-1, -1);
				this.slowAsyncTimer = null;
			}
			if (this.workspaceTimer != null)
			{
				this.workspaceTimer.Change(-1, -1);
				this.workspaceTimer = null;
			}
			if (this.guiTimer != null)
			{
				this.guiTimer.Stop();
				this.guiTimer.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Timers stop first so no callback reaches components while they are being disposed;
			// the session watcher is disposed after the base form.
			this.Destroy();
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
			if (this.sessionWatcher != null)
			{
				this.sessionWatcher.Dispose();
			}
		}

		/// <summary>
		/// Designer layout for the caption bar. Controls added later to the caption panel are
		/// docked first, so headerRightPanel takes the right edge, followed by the observer, the
		/// environment strip panel and the right logo. The left logo docks at the left edge, the
		/// menu panel sits next to it, and the centre panel fills what remains.
		/// </summary>
		private void InitializeComponent()
		{
			this.headerCenterPanel = new PanelNameAttribute.__n38ffaf1a652efae5031c02f1();
			this.headerRightPanel = new PanelNameAttribute.__n38ffaf1a652efae5031c02f1();
			this.minimizeButton = new AdvancedButton();
			this.maximizeButton = new AdvancedButton();
			this.closeButton = new AdvancedButton();
			this.headerLeftPanel = new PanelNameAttribute.__n38ffaf1a652efae5031c02f1();
			this.mainPanel = new PanelNameAttribute.__n38ffaf1a652efae5031c02f1();
			this.captionPanel = new PanelNameAttribute.__n38ffaf1a652efae5031c02f1();
			this.leftLogoPictureBox = new LogoPictureBox();
			this.rightLogoPictureBox = new LogoPictureBox();
			this.headerToolstripPanel = new PanelNameAttribute.__n38ffaf1a652efae5031c02f1();
			this.menuItemsObserver = new MenuItemsObserver();
			this.headerRightPanel.SuspendLayout();
			((ISupportInitialize)this.minimizeButton).BeginInit();
			((ISupportInitialize)this.maximizeButton).BeginInit();
			((ISupportInitialize)this.closeButton).BeginInit();
			this.captionPanel.SuspendLayout();
			((ISupportInitialize)this.leftLogoPictureBox).BeginInit();
			((ISupportInitialize)this.rightLogoPictureBox).BeginInit();
			base.SuspendLayout();
			this.headerCenterPanel.Cursor = Cursors.Default;
			this.headerCenterPanel.Dock = DockStyle.Fill;
			this.headerCenterPanel.Location = new Point(427, 1);
			this.headerCenterPanel.Name = "headerCenterPanel";
			this.headerCenterPanel.Size = new Size(0, 51);
			this.headerCenterPanel.TabIndex = 0;
			this.headerRightPanel.Controls.Add(this.minimizeButton);
			this.headerRightPanel.Controls.Add(this.maximizeButton);
			this.headerRightPanel.Controls.Add(this.closeButton);
			this.headerRightPanel.Cursor = Cursors.Default;
			this.headerRightPanel.Dock = DockStyle.Right;
			this.headerRightPanel.Location = new Point(105, 1);
			this.headerRightPanel.Name = "headerRightPanel";
			this.headerRightPanel.Size = new Size(175, 51);
			this.headerRightPanel.TabIndex = 5;
			this.minimizeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.minimizeButton.TabStop = false;
			this.minimizeButton.BackColor = Color.Transparent;
			this.minimizeButton.Checked = false;
			this.minimizeButton.DialogResult = DialogResult.None;
			this.minimizeButton.Group = null;
			this.minimizeButton.Image = null;
			this.minimizeButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.minimizeButton.ImageCheked = null;
			this.minimizeButton.LinkArea = new LinkArea(0, 0);
			this.minimizeButton.Location = new Point(0, 0);
			this.minimizeButton.MinimumDropDownSize = new Size(0, 0);
			this.minimizeButton.Name = "minimizeButton";
			this.minimizeButton.NotAllowedReasonMainButtons = null;
			this.minimizeButton.Size = new Size(22, 22);
			this.minimizeButton.TabIndex = 2;
			this.minimizeButton.TabStop = true;
			this.minimizeButton.Style = AdvancedButtonStyle.ToolBar;
			this.minimizeButton.ToolStripItemGroupIndex = -1;
			this.minimizeButton.ToolStripItemText = null;
			this.minimizeButton.Tooltip = null;
			this.minimizeButton.TooltipDirection = PanelNameAttribute.__n5d08592337af3395e51a3ce8.TooltipDirection_Left;
			this.minimizeButton.MouseClick += new MouseEventHandler(this.MinimizeButton_MouseClick);
			this.maximizeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.maximizeButton.TabStop = false;
			this.maximizeButton.BackColor = Color.Transparent;
			this.maximizeButton.Checked = false;
			this.maximizeButton.DialogResult = DialogResult.None;
			this.maximizeButton.Group = null;
			this.maximizeButton.Image = null;
			this.maximizeButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.maximizeButton.ImageCheked = null;
			this.maximizeButton.LinkArea = new LinkArea(0, 0);
			this.maximizeButton.Location = new Point(0, 0);
			this.maximizeButton.MinimumDropDownSize = new Size(0, 0);
			this.maximizeButton.Name = "maximizeButton";
			this.maximizeButton.NotAllowedReasonMainButtons = null;
			this.maximizeButton.Size = new Size(22, 22);
			this.maximizeButton.TabIndex = 3;
			this.maximizeButton.TabStop = true;
			this.maximizeButton.Style = AdvancedButtonStyle.ToolBar;
			this.maximizeButton.ToolStripItemGroupIndex = -1;
			this.maximizeButton.ToolStripItemText = null;
			this.maximizeButton.Tooltip = null;
			this.maximizeButton.TooltipDirection = PanelNameAttribute.__n5d08592337af3395e51a3ce8.TooltipDirection_Left;
			this.maximizeButton.MouseClick += new MouseEventHandler(this.MaximizeButton_MouseClick);
			this.closeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.closeButton.TabStop = false;
			this.closeButton.BackColor = Color.Transparent;
			this.closeButton.Checked = false;
			this.closeButton.DialogResult = DialogResult.None;
			this.closeButton.Group = null;
			this.closeButton.Image = null;
			this.closeButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.closeButton.ImageCheked = null;
			this.closeButton.LinkArea = new LinkArea(0, 0);
			this.closeButton.Location = new Point(0, 0);
			this.closeButton.MinimumDropDownSize = new Size(0, 0);
			this.closeButton.Name = "closeButton";
			this.closeButton.NotAllowedReasonMainButtons = null;
			this.closeButton.Size = new Size(22, 22);
			this.closeButton.TabIndex = 4;
			this.closeButton.TabStop = true;
			this.closeButton.Style = AdvancedButtonStyle.ToolBar;
			this.closeButton.ToolStripItemGroupIndex = -1;
			this.closeButton.ToolStripItemText = null;
			this.closeButton.Tooltip = null;
			this.closeButton.TooltipDirection = PanelNameAttribute.__n5d08592337af3395e51a3ce8.TooltipDirection_Left;
			this.closeButton.MouseClick += new MouseEventHandler(this.CloseButton_MouseClick);
			this.headerLeftPanel.Cursor = Cursors.Default;
			this.headerLeftPanel.Dock = DockStyle.Left;
			this.headerLeftPanel.Location = new Point(127, 1);
			this.headerLeftPanel.MaximumSize = new Size(300, 53);
			this.headerLeftPanel.Name = "headerLeftPanel";
			this.headerLeftPanel.Padding = new Padding(0, 7, 0, 7);
			this.headerLeftPanel.Size = new Size(300, 51);
			this.headerLeftPanel.TabIndex = 1;
			this.mainPanel.BackColor = Color.FromArgb(34, 34, 34);
			this.mainPanel.Dock = DockStyle.Fill;
			this.mainPanel.Location = new Point(10, 53);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new Size(280, 247);
			this.mainPanel.TabIndex = 0;
			this.captionPanel.BackColor = Color.FromArgb(34, 34, 34);
			this.captionPanel.Controls.Add(this.headerCenterPanel);
			this.captionPanel.Controls.Add(this.headerLeftPanel);
			this.captionPanel.Controls.Add(this.leftLogoPictureBox);
			this.captionPanel.Controls.Add(this.rightLogoPictureBox);
			this.captionPanel.Controls.Add(this.headerToolstripPanel);
			this.captionPanel.Controls.Add(this.menuItemsObserver);
			this.captionPanel.Controls.Add(this.headerRightPanel);
			this.captionPanel.Dock = DockStyle.Top;
			this.captionPanel.Location = new Point(10, 0);
			this.captionPanel.Name = "captionPanel";
			this.captionPanel.Padding = new Padding(0, 1, 0, 1);
			this.captionPanel.Size = new Size(280, 53);
			this.captionPanel.TabIndex = 0;
			this.captionPanel.Paint += new PaintEventHandler(this.CaptionPanel_Paint);
			this.leftLogoPictureBox.Dock = DockStyle.Left;
			this.leftLogoPictureBox.Location = new Point(0, 1);
			this.leftLogoPictureBox.Name = "leftLogoPictureBox";
			this.leftLogoPictureBox.Padding = new Padding(3, 7, 0, 4);
			this.leftLogoPictureBox.Size = new Size(127, 51);
			this.leftLogoPictureBox.TabIndex = 1;
			this.leftLogoPictureBox.TabStop = false;
			this.rightLogoPictureBox.Dock = DockStyle.Right;
			this.rightLogoPictureBox.Location = new Point(-259, 1);
			this.rightLogoPictureBox.Name = "rightLogoPictureBox";
			this.rightLogoPictureBox.Padding = new Padding(0, 4, 0, 4);
			this.rightLogoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.rightLogoPictureBox.Size = new Size(127, 51);
			this.rightLogoPictureBox.TabIndex = 2;
			this.rightLogoPictureBox.TabStop = false;
			this.headerToolstripPanel.Cursor = Cursors.Default;
			this.headerToolstripPanel.Dock = DockStyle.Right;
			this.headerToolstripPanel.Location = new Point(-132, 1);
			this.headerToolstripPanel.Name = "headerToolstripPanel";
			this.headerToolstripPanel.Padding = new Padding(5, 7, 5, 4);
			this.headerToolstripPanel.Size = new Size(220, 51);
			this.headerToolstripPanel.TabIndex = 3;
			this.menuItemsObserver.Cursor = Cursors.Default;
			this.menuItemsObserver.Dock = DockStyle.Right;
			this.menuItemsObserver.Location = new Point(88, 1);
			this.menuItemsObserver.Name = "menuItemsObserver";
			this.menuItemsObserver.Size = new Size(17, 51);
			this.menuItemsObserver.TabIndex = 4;
			base.Controls.Add(this.mainPanel);
			base.Controls.Add(this.captionPanel);
			base.Name = "MainFormBase";
			this.headerRightPanel.ResumeLayout(false);
			((ISupportInitialize)this.minimizeButton).EndInit();
			((ISupportInitialize)this.maximizeButton).EndInit();
			((ISupportInitialize)this.closeButton).EndInit();
			this.captionPanel.ResumeLayout(false);
			((ISupportInitialize)this.leftLogoPictureBox).EndInit();
			((ISupportInitialize)this.rightLogoPictureBox).EndInit();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// A static list shared by every instance of the form.
		/// </summary>
		public static List<PanelBase> ForceActivatedWindows = new List<PanelBase>();

		/// <summary>
		/// Uses the WPF login screen when it is allowed and the login dialog otherwise; RunMainForm
		/// opens the window only if this returns true.
		/// </summary>
		internal static bool ConnectOrLogin(bool? needConnect = default(bool?))
		{
			if (LoginScreenWPF.IsAllowed)
			{
				return LoginScreenWPF.ProcessLogin(needConnect);
			}
			return new LoginDialog().hkd(needConnect);
		}
	}
}
