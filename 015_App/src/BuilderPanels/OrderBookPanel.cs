/*
 * Shows the order-book messages of one script runtime as rows in a QuickTable. Assigning
 * CurrentPerformItems moves the event subscription from the old runtime to the new one and reloads
 * the table. populate rebuilds every row from the runtime's OrderBookMessages list. After that,
 * each OrderBookMessageEvent from that same runtime adds one row. The popup's clear item empties
 * the table, and destroy detaches by assigning null to the property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Accounts;
using App.Panels;
using Controls2;
using PerformanceModel;
using QuickTableControls;
using Resources;
using RssManagement;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.gui.element;

namespace BuilderPanels
{	
	[ScreenName("BuilderOrderBookPanel")]
	public partial class OrderBookPanel : ApplicationPanelBase, IPanel
	{
		public Indicators.IScriptRuntime CurrentPerformItems
		{
			get { return currentPerformItems; }
			set
			{
				// The old runtime is unsubscribed before the field changes, so its events stop
				// reaching this panel; any exception in the swap is swallowed.
				try
				{
					if (currentPerformItems != null)
						currentPerformItems.OrderBookMessageEvent -= UpdateOrderBooksData;
					currentPerformItems = value;
					PopulateAsync();
					if (currentPerformItems != null)
						currentPerformItems.OrderBookMessageEvent += UpdateOrderBooksData;
				}
				catch { }
			}
		}

		public OrderBookPanel(AppContext app) : base(app)
		{
			// jbInit must run before Localize and ThemeChanged, because it creates the table and
			// the clear menu item they work on.
			IsSymbolInfoEnabled = true;
			fontScaleMode = PanelViewMode.Font;
			jbInit();
			// Set after jbInit, so this value replaces the help topic that jbInit assigns.
			HelpTopic = "BuilderOrderBookPanel.helpIndex";
			Localize();
			IsColumnManagerAvailable = false;
			ScrollAllowed = false;
			MoveAllowed = false;
			ThemeChanged();
		}

		public override void populate()
		{
			base.populate();
			PositionStore.ResetRows();
			if (CurrentPerformItems != null && CurrentPerformItems.OrderBookMessages != null)
			{
                List<OrderBookRow> senders = new List<OrderBookRow>();
                bool done = false;
                // For a BacktestResult not yet fully loaded, IsFullyLoaded is set to true only
                // while the rows are built and reset to false afterwards, so its flag is unchanged
                // once populate returns; done records whether a reset is due.
                BacktestResult toSuspend = currentPerformItems as BacktestResult;
                if(toSuspend != null)
				{
                    if (!toSuspend.IsFullyLoaded)
					{
                        (currentPerformItems as BacktestResult).IsFullyLoaded = true;
                        done = true;
					}
                }
                for (int i = 0; i < CurrentPerformItems.OrderBookMessages.Count; i++)
				{
                    senders.Add(new OrderBookRow(global::Charting.UserSession.Current, CurrentPerformItems.OrderBookMessages[i], AppContext.Instance.GetSettings()));                    
                }
                if(done)
				{
                    (currentPerformItems as BacktestResult).IsFullyLoaded = false;
                }
                // All rows are built first and then added between IsLiveUpdating true and false,
                // followed by one RequestRepaint.
                PositionStore.IsLiveUpdating = true;
                for (int i = 0; i < senders.Count; i++)
                {
                    PositionStore.GetOrCreateRow(senders[i]);
                }
                PositionStore.IsLiveUpdating = false;
                PositionStore.RequestRepaint();
            }
		}

		public override String ToString()
		{
			if (IsTsLight)
				return "TSL_ORDERBOOKPANEL";
			return "BUILDERORDERBOOKPANEL";
		}

		public override void Localize()
		{
			base.Localize();
			if (clearMI != null)
				clearMI.Text = Charting.Localization2.Translate("builder.orderHistoryPanel.menu.Clear");
		}

		public override void jbInit()
		{
			PositionStore = new QuickTable();

			// The table binds to a template row with a null order history; its columns are what
			// the index-based settings below address.
			PositionStore.BindTable(new OrderBookRow(global::Charting.UserSession.Current, (OrderHistory)null, AppContext.Instance.GetSettings()), this);
			PositionStore.AmountText = new QuickTable.AmountTextHandler(SetAmountText);
			PositionStore.PopupMenu = PopupMenu;
			PositionStore.Dock = DockStyle.Fill;
			PositionStore.SearchControlShowHideEnable = true;
			PositionStore.ShowTableDataLoadIndicator = false;
			// The 10000-row limit applies only when the localizer defines that key; otherwise the
			// table keeps its default mode.
			if (Localizer.HasKey("property.orders.rowlimit"))
			{
				PositionStore.Mode = QuickTableMode.RowLimited;
				PositionStore.MaxRowCount = 10000;
			}
			
			this.Controls.Add(PositionStore);

			// These visibility, colouring and display-index settings are made before SortColumns
			// is called.
			PositionStore.tableColumns[0].Visible = false;
			PositionStore.tableColumns[10].Visible = true;
			PositionStore.tableColumns[11].Visible = false;
			PositionStore.tableColumns[12].Visible = false;
			PositionStore.tableColumns[8].ColouringMode = ColouringModes.Signed;
			PositionStore.tableColumns[7].ColouringMode = ColouringModes.Signed;
			PositionStore.tableColumns[17].Hidden = true;
			foreach (Int32 i in new Int32[] { 14, 16 })
			{
				PositionStore.tableColumns[i].Hidden = true;
			}
			PositionStore.tableColumns[15].DisplayIndex = 8;
			PositionStore.tableColumns[8].DisplayIndex = 9;
			PositionStore.tableColumns[9].DisplayIndex = 10;
			PositionStore.tableColumns[10].DisplayIndex = 11;
			PositionStore.tableColumns[11].DisplayIndex = 12;
			PositionStore.tableColumns[12].DisplayIndex = 13;
			PositionStore.tableColumns[13].DisplayIndex = 14;
			PositionStore.tableColumns[14].DisplayIndex = 15;

			PositionStore.SortColumns();

			clearMI = new ToolStripMenuItem(Charting.Localization2.Translate("builder.orderHistoryPanel.menu.Clear"));
			clearMI.Click += new EventHandler(this.clear_Click);
			PopupMenu.Items.Add(clearMI);
			BuildPopupMenu(false);
			HelpTopic = "outputPanel.helpIndex";
			CanAutoHide = false;
			ProcessHotkeysMenu();
			InitializeSearchControl(null, null);
		}
		
		public override String PanelHeader
		{
			get { return Charting.Localization2.Translate("builder.orderBookPanel"); }
		}

		public override void destroy()
		{
			CurrentPerformItems = null;
			base.destroy();
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
		}

		public override void preparePopup()
		{
			base.preparePopup();
			// The clear item is enabled only when the table exists and holds at least one row.
			if (PositionStore != null && PositionStore.Rows.Count > 0)
				clearMI.Enabled = true;
			else
				clearMI.Enabled = false;
		}

		public override void UpdateSettings(Boolean showLots)
		{
			// Table items are refreshed before the base settings update runs.
			if(PositionStore != null)
				PositionStore.UpdateAllItems(false);
			base.UpdateSettings(showLots);
		}

		void UpdateOrderBooksData(Indicators.IScriptRuntime sender, OrderHistory orderHistory)
		{
			// Messages are dropped unless the panel has a runtime that is visualizing backtesting,
			// and the sender is that same runtime; a stale runtime's events therefore add nothing.
			if (currentPerformItems == null || !currentPerformItems.VisualizeBacktesting
				|| PositionStore == null || currentPerformItems != sender)
				return;
			PositionStore.GetOrCreateRow(new OrderBookRow(global::Charting.UserSession.Current, orderHistory, AppContext.Instance.GetSettings()));
		}

		void clear_Click(Object sender, EventArgs e)
		{
			if (PositionStore != null)
				PositionStore.ResetRows();
		}
	}
}
