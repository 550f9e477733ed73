/*
 * A user control that pairs a connection-string text box with a test button. A click checks and
 * trims the text, then passes it to the handler given to the constructor together with
 * OnTestResult as the callback. The button stays disabled until that callback runs; the callback
 * re-enables the button and sets the text box state. Layout is recomputed on each resize, and each
 * instance gets its own generated Guid.
 */
using Theming;
using Localization;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GuidGenerator = Infrastructure.GuidFactory;
namespace OrderEntry
{
	[ScreenNameAttribute("ConnectionButton")]
	public partial class ConnectionTester : UserControl, App.Shared.IIdentifiedItem
	{
		public string Guid
		{
			get
			{
				return guid;
			}
		}

		public AdvancedTextBox ConnectionStringBox
		{
			get
			{
				return connectionStringBox;
			}
			private set
			{
				connectionStringBox = value;
			}
		}

		public AdvancedButton TestButton
		{
			get
			{
				return testButton;
			}
			private set
			{
				testButton = value;
			}
		}

		/// <summary>
		/// The handler may be null, in which case a click validates the text but starts nothing.
		/// </summary>
		public ConnectionTester(TestConnectionHandler handler)
			: base()
		{
			guid = GuidGenerator.NewGuid();
			InitializeComponent();
			// Setting Size raises OnResize before the child controls exist, so LayoutControls must
			// tolerate null controls.
			Size = new Size(260, 62);
			ConnectionStringBox = new AdvancedTextBox();
			ConnectionStringBox.Name = "Connection string";
			ConnectionStringBox.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
			ConnectionStringBox.Location = new Point(0, 0);
			ConnectionStringBox.MaximumSize = new Size(200, 30);
			Controls.Add(ConnectionStringBox);
			TestButton = new AdvancedButton();
			TestButton.Name = "Test connection";
			TestButton.Size = new Size(75, 21);
			Controls.Add(TestButton);
			this.handler = handler;
			TestButton.Click += TestButton_Click;
			// Called again here because the resize above ran before either control was added.
			LayoutControls();
		}

		private void TestButton_Click(object sender, EventArgs e)
		{
			// Commas are removed before the emptiness check, so "," or " , " is treated as an
			// empty host and shows the translated error with the control's Text as caption.
			if (string.IsNullOrWhiteSpace(ConnectionStringBox.Text.Replace(",", "")))
			{
				AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.testConnection.HostNameEmpty"), Text);
				return;
			}
			// Removes whitespace, then commas, from both ends: " a,b, " becomes "a,b".
			// Input made only of whitespace and commas is rejected by the empty check above.
			string text = ConnectionStringBox.Text.Trim().Trim(',');
			if (handler != null)
			{
				handler(new TestConnectionEventArgs(text, OnTestResult));
				// Keeps the user from starting a second test until OnTestResult runs.
				TestButton.Enabled = false;
			}
		}

		private void OnTestResult(AdvancedTextBoxState state)
		{
			TestButton.Enabled = true;
			// The state reported by the handler decides how the text box is shown.
			ConnectionStringBox.SetTextBoxState(state, null, true);
		}

		private void LayoutControls()
		{
			// The null checks cover the resize raised from the constructor before the controls are
			// created.
			if (ConnectionStringBox != null)
			{
				ConnectionStringBox.Width = base.Width;
				if (TestButton != null)
				{
					// Right-aligned, 10 px below the box: with a width of 260 and a 75 px button,
					// the button's x is 185.
					TestButton.Location = new Point(base.Width - TestButton.Width, ConnectionStringBox.Height + 10);
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutControls();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			Font = ThemeManager.Current2().ThemePalette.Font_9px_regular;
			base.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
