using System;
using System.Linq;
using System.Text;
using TradeGraphics;
// The host check the Test button asks for (the connection tester's handler and its request: the host and the
// callback that gets the result state).
using ConnectionHandler = OrderEntry.TestConnectionHandler;
using ConnectionRequest = OrderEntry.TestConnectionEventArgs;

namespace OrderEntry2
{
    [Controls2.ScreenNameAttribute("ConnectionButton")]
    public class ConnectionStringEditor : System.Windows.Forms.UserControl, CellBase
    {
        /// <summary>
        /// The GUID
        /// </summary>
        /// <doctype>property</doctype>
        /// <docdatatype>String</docdatatype>
        private String guid;

        /// <summary>
        /// Gets the Guid.
        /// </summary>
        /// <value>
        /// The Guid.
        /// </value>
        /// <doctype>pr</doctype>
        /// <docdatatype>String</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public String Guid { get => guid; }

        /// <summary>
        /// The tb connection string;
        /// </summary>
        /// <doctype>prp</doctype>
        /// <docdatatype>String</docdatatype>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox connectionTextBox;

        /// <summary>
        /// Gets or sets the tb connection string.
        /// </summary>
        /// <value>
        /// The tb connection string.
        /// </value>
        /// <doctype>prp</doctype>
        /// <docdatatype>String</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox ConnectionTextBox
        {
            get { return connectionTextBox; }
            private set { connectionTextBox = value; }
        }

        /// <summary>
        /// The bt test connection
        /// </summary>
        /// <doctype>pr</doctype>
        /// <docdatatype>Button</docdatatype>
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton testButton;

        /// <summary>
        /// Gets or sets the bt test connection.
        /// </summary>
        /// <value>
        /// The bt test connection.
        /// </value>
        /// <doctype>prp</doctype>
        /// <docdatatype>Button</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton TestButton
        {
            get { return testButton; }
            private set { testButton = value; }
        }

        /// <summary>
        /// The handler
        /// </summary>
        /// <doctype>pr</doctype>
        /// <docdatatype>Action</docdatatype>
        private ConnectionHandler handler;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStringEditor"/> class.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <doctype>Constructor</doctype>
        /// <docdatatype>None</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        public ConnectionStringEditor(ConnectionHandler handler)
        {
            // Each editor gets its own identifier at construction; it is never reassigned, so it
            // stays stable for the life of the control.
            guid = GuidFactory.NewGuid();
            // InitializeComponent runs first so the container and default font exist before the
            // child controls are created and sized.
            InitializeComponent();

            this.Size = new System.Drawing.Size(300, 70);
            ConnectionTextBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            ConnectionTextBox.Name = "Connection string";
            ConnectionTextBox.Font = AppContext2.Instance.GetFonts().GetRegularFont();
            ConnectionTextBox.Location = new System.Drawing.Point(0, 0);
            ConnectionTextBox.MaximumSize = new System.Drawing.Size(300, 25);
            // The inner text box is sized to the same 300x25 cap, so the field never grows taller
            // than one row.
            ConnectionTextBox.SetTextBoxSize(ConnectionTextBox.MaximumSize);

            this.Controls.Add(ConnectionTextBox);

            TestButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            TestButton.Name = "Test connection";

            TestButton.Size = new System.Drawing.Size(98, 25);
            this.Controls.Add(TestButton);

            // The handler may be null; the test button then does nothing beyond the empty-text
            // check.
            this.handler = handler;
            TestButton.Click += TestButton_Click;

            // Lays out the children once now, because OnResize may not fire before the first
            // paint.
            UpdateControlSize();
        }

        /// <summary>
        /// Handles the Click event of the TestButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <doctype>Method</doctype>
        /// <docdatatype>Event-Handler</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void TestButton_Click(object sender, EventArgs e)
        {
            // An empty field shows an error dialog and stops, so the handler is never called with
            // an empty address.
            if (String.IsNullOrWhiteSpace(ConnectionTextBox.Text?.Trim().Trim(',')))
            {
                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.testConnection.HostNameEmpty"), this.Text);
                return;
            }

            // Surrounding spaces are trimmed first, then leading and trailing commas. For example
            // " host:80, " becomes "host:80".
            var url = ConnectionTextBox.Text.Trim().Trim(',');
            if (handler != null)
            {
                // SetConnectionState is passed as the callback, and it is the only place that
                // enables the button again.
                handler.Invoke(new ConnectionRequest(url, SetConnectionState));
                // The button stays disabled until the callback runs, which blocks a second test
                // while one is pending. If the handler never calls back, the button stays
                // disabled.
                TestButton.Enabled = false;
            }
        }

        /// <summary>
        /// Used as Callback from the outside to set state of the control
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void SetConnectionState(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBoxState state)
        {
            // This may be called from a non-UI thread; nothing here marshals to the UI thread, so
            // callers must invoke it on the UI thread.
            TestButton.Enabled = true;
            ConnectionTextBox.SetTextBoxState(state, null, true);
        }

        /// <summary>
        /// Updates the size of the control.
        /// </summary>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void UpdateControlSize()
        {
            // OnResize can run inside the constructor before the text box exists, for example when
            // Size is set; this guard covers that case.
            if (ConnectionTextBox == null)
            {
                return;
            }

            ConnectionTextBox.Width = this.Width;
            if (TestButton != null)
            {
                // The button is right-aligned and placed 16 pixels below the text box. With a
                // width of 300 and a text box height of 25, it sits at (202, 41).
                TestButton.Location = new System.Drawing.Point((this.Width - TestButton.Width), ConnectionTextBox.Height + 16);
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Resize"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        /// <doctype>Event Handler</doctype>
        /// <docdatatype>Event-Handler</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateControlSize();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        /// <returns></returns>
        /// <doctype>Method</doctype>
        /// <docdatatype>Void</docdatatype>
        /// <docformulas>[[None]]</docformulas>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
        }
    }
}
