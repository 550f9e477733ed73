/*
 * Shows the text printed by a script runtime in a single-column output table, one row per line of
 * text. Assigning CurrentPerformItems detaches the handler from the old runtime, reloads the table
 * from the new runtime's stored messages and then attaches to its PrintEvent. The event handler
 * only queues messages under a lock. Queued messages reach the table when RecalculateTotal calls
 * FlushPendingAlerts, which takes the whole queue under the lock and builds the rows outside it.
 * The context menu offers clear, copy, find and export over the table's rows.
 */
using System;
using IStatement = Indicators.ScriptMessage;
using PrintEventHandler = Indicators.PrintEventHandler;
using System.Collections.Generic;
using System.Windows.Forms;

using App.Panels;
using Controls2;
using QuickTableControls;
using Resources;
using ScriptOutput;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
	[ScreenName("LogPanel")]
	public partial class LogPanel
		: ApplicationPanelBase, RssManagement.IPanel
	{
		#region ctor

		/// <summary>
		/// jbInit must run before Localize, because Localize sets the texts of menu items that
		/// jbInit creates. The help topic set here replaces the one that jbInit assigns.
		/// </summary>
		public LogPanel(Charting.AppContext app)
			: base(app)
		{
			jbInit();
			HelpTopic = "LogPanel.helpIndex";
			Localize();

			IsColumnManagerAvailable = false;
			UseScroller = false;
			ShowThemeUnderline = false;
		}

		#endregion

		#region public members

		/// <summary>
		/// Assigning null only detaches the handler and empties the table, which is how destroy
		/// uses it. Any exception in the setter is swallowed, so a failed assignment may leave the
		/// source replaced but not subscribed.
		/// </summary>
		public Indicators.IScriptRuntime CurrentPerformItems
		{
			get { return printSource; }
			set  {
                try
                {
                    // The handler is detached before the field changes, so the old runtime stops
                    // feeding this panel.
                    if (printSource != null)
                        printSource.PrintEvent -= new PrintEventHandler(DefaultSession_PrintMessage);

                    printSource = value;
                    // Messages queued from the previous source are dropped here, so the next flush
                    // cannot add them to the new source's rows.
                    pendingAlerts.Clear();
                    populate();

                    // The handler is attached only after populate has loaded the stored messages.
                    if (printSource != null)
                        printSource.PrintEvent += new PrintEventHandler(DefaultSession_PrintMessage);
                }
                catch 
                { }
			}
		}

		#endregion

		#region ToolPanel overridings

		/// <summary>
		/// Rebuilds the table from scratch: rows are reset, then the source's stored message list
		/// is copied in. With no source, or an empty list, the table is left empty.
		/// </summary>
		public override void populate()
		{
			base.populate();

            PositionStore.ResetRows();

            if (printSource != null)
            {
                List<IStatement> printMessages = printSource.PrintMessages;
                if (printMessages != null && printMessages.Count > 0)
                {
                    // The queue is cleared and the stored messages are added while the lock is
                    // held, so the event handler cannot queue a message in between.
                    lock (pendingAlerts)
                    {
                        pendingAlerts.Clear();
                        AddPrintMessages(printMessages);
                    }
                }
            }
		}

		public override string ToString()
		{
			return "BUILDERLOGPANEL";
		}

		public override void Localize()
		{
			base.Localize();
            if (clearMenuItem != null)
                clearMenuItem.Text = Charting.Localization2.Translate("builder.outputform.clear");
            if (copyMenuItem != null)
                copyMenuItem.Text = Charting.Localization2.Translate("panel.strategy.Copy");
            if (findMenuItem != null)
                findMenuItem.Text = Charting.Localization2.Translate("builder.Editor.Find");
		}

		/// <summary>
		/// Builds the Clear, Copy and Find menu items and an export item, then creates the output
		/// table and stores it in PositionStore, which the rest of this class reads and resets.
		/// </summary>
		public override void jbInit()
		{
            clearMenuItem = new ToolStripMenuItem();
            clearMenuItem.Click += new EventHandler(Clear_Clicked);
            clearMenuItem.Tag = "panel.menu.export";
            clearMenuItem.ShortcutKeys = Keys.Control | Keys.X;
            findMenuItem = new ToolStripMenuItem();
            findMenuItem.Click += new EventHandler(clickFind);
            findMenuItem.Tag = "panel.menu.export";
            findMenuItem.ShortcutKeys = Keys.Control | Keys.F;
            copyMenuItem = new ToolStripMenuItem();
            copyMenuItem.Text = Charting.Localization2.Translate("panel.strategy.Copy");
            copyMenuItem.Click += new EventHandler(Copy_Click);
            copyMenuItem.Tag = "panel.menu.export";
            copyMenuItem.ShortcutKeys = Keys.Control | Keys.C;
            PopupMenu.Items.AddRange(new ToolStripItem[] { clearMenuItem, copyMenuItem, findMenuItem });
            PopupMenu.Items.Add(CreateExportMenuItem(false));

            OutputTable outputTable = new OutputTable();
            // The table is bound to a blank OutputMessage as its row template.
            outputTable.BindTable(new OutputMessage(), null);
            outputTable.HeaderVisible = false;
            outputTable.ShowGridLines = false;
            outputTable.createWidthMenu = false;
            outputTable.AmountText = new QuickTable.AmountTextHandler(SetAmountText);
            outputTable.AllowSorting = true;
            outputTable.MaxRowCount = 10000;
            outputTable.selectionMode = TableSelectionMode.SingleSelect;
            outputTable.useMaterial = false;
            outputTable.Dock = DockStyle.Fill;
            outputTable.ContextMenuStrip = PopupMenu;

            this.Controls.Add(outputTable);
            PositionStore = outputTable;
            InitializeSearchControl(null, null);

            PanelIcon = Localizer.GetIcon("resources.Builder.Panels.outputPanel.ico");
            InactiveImage = Localizer.GetImage("resources.Builder.Panels.outputPanel.ico");
            ActiveImage = Localizer.GetImage("resources.Builder.Panels.Inverse.outputPanel.png");

            HelpTopic = "outputPanel.helpIndex";

            showToolPanelAlerts = false;
		}

		public override string PanelHeader
		{
			get
			{
				return Charting.Localization2.Translate("builder.logPanel");
			}
		}
	
		/// <summary>
		/// Detaches from the print source before the base teardown, so no further messages are
		/// queued for a destroyed panel.
		/// </summary>
		public override void destroy()
		{
			CurrentPerformItems = null;
			base.destroy();
		}

		/// <summary>
		/// This override is where queued messages become table rows, so printed text appears only
		/// when the base panel calls it.
		/// </summary>
		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			FlushPendingAlerts();
		}
		#endregion

		#region public overridings
		public override void preparePopup()
		{
			base.preparePopup();
            // All three items share one state: enabled only when a table exists and holds at least
            // one row.
            findMenuItem.Enabled = copyMenuItem.Enabled = clearMenuItem.Enabled = PositionStore != null ? PositionStore.Rows.Count > 0 : false;
		}
		#endregion

		#region private members

		/// <summary>
		/// Never touches the table; it only appends to the locked queue, which FlushPendingAlerts
		/// later drains.
		/// </summary>
		private void DefaultSession_PrintMessage( IStatement alert )
		{
			lock( pendingAlerts)
				pendingAlerts.Add( alert);
		}

		public void FlushPendingAlerts()
		{
            List<IStatement> loAlertList = null;
			
			lock (pendingAlerts)
			{
                // An empty queue returns at once and touches nothing else.
                if (pendingAlerts.Count == 0)
                    return;

				// The queue is copied and cleared under the lock. The rows are then added outside
				// it, so the print handler is not blocked while rows are built.
				loAlertList = new List<IStatement>(pendingAlerts.ToArray());
                pendingAlerts.Clear();
			}

			AddPrintMessages(loAlertList);
		}

        /// <summary>
        /// Each message's text is split on '\n' into one row per piece. For example, "a\nb\n" gives
        /// the rows "a", "b" and an empty third row. The caller must pass a non-null list.
        /// </summary>
        private void AddPrintMessages(List<IStatement> loAlertList)
        {
            if (loAlertList.Count == 0)
                return;

            try
            {
                for (int i = 0; i < loAlertList.Count; i++)
                {
                    IStatement loAlert = loAlertList[i];
                    string[] lines = loAlert.Text.Split(new char[] { '\n' });
                    foreach (string line in lines)
                    {
                        OutputMessage item = new OutputMessage(line, Charting.AppContext.Instance.GetSettings());
                        // A message whose Time is DateTime.MinValue keeps the item's default time;
                        // any other time is stored as UTC.
                        if (loAlert.Time != DateTime.MinValue)
                            item.Time = loAlert.Time.ToUniversalTime();

                        PositionStore.GetOrCreateRow(item);
                    }
                }
                // Layout is requested once, after every row has been added.
                PositionStore.SetUpDeferredLayout();
            }
            catch { }
        }
		
		private void Copy_Click( object sender, EventArgs e)
		{
            if (PositionStore == null)
                return;

            ((OutputTable)PositionStore).CopyToClipboard();
		}

		/// <summary>
		/// The runtime's stored messages are cleared only when it also implements
		/// IAccountPerformItems, so a later populate does not bring them back. The queue is emptied
		/// as well, and the rows are reset even if clearing the source throws.
		/// </summary>
		private void Clear_Clicked(object sender, EventArgs e)
		{
			try {
				IAccountPerformItems dssi = printSource as IAccountPerformItems;
				
				if (dssi != null)
					dssi.PrintMessages.Clear();
                lock (pendingAlerts)
                    pendingAlerts.Clear();
			}
			catch (Exception exc) {
				Utils.LogException(exc);
			}
            if (PositionStore != null)
                PositionStore.ResetRows();
		}

		#endregion

		#region private fields

		private ToolStripMenuItem clearMenuItem;
		private ToolStripMenuItem findMenuItem;
		private ToolStripMenuItem copyMenuItem;
		private Indicators.IScriptRuntime printSource;

        private List<IStatement> pendingAlerts = new List<IStatement>();
		#endregion
	}
}
