/*
 * Shows a table of news records that either arrive live from the session's trade session manager
 * or are loaded as history for a chosen date range and feed. Both paths go through AddNews. It
 * drops records outside the selected feed or the custom date window. It refreshes a row already
 * found under the news id, or creates a row whose column 7 is styled as a link. Opening a record
 * by double click, the View menu or a link cell shows it in a browser panel and marks it read,
 * which lowers the unread count that SetAmountText shows. populate clears the rows, rebuilds the
 * feed list and resubscribes, and OnReloadRequested reloads history on a background task after
 * cancelling the previous load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AccountSelection;
using Accounts;
using Bindings2;
using Connection;
using Controls2;
using HtmlTools;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using GridRow = QuickTableControls.TableRow;
using NewsRecord = OrderTypes.NewsItem;
using UIGPanelWithButtons = AdvancedControls.AdvancedPanel;
using NamedPanel = Charting.INamed;
using FilterType = OrderEntry2.PeriodRangeMode;

namespace App.Panels
{
	[ScreenName("NewsPanel")]
	public partial class NewsPanel : ApplicationPanelBase, NamedPanel, TradeHistory.INewsListener
	{
		/// <summary>
		/// Creates the toolbar parts but does not put them into panelTop; jbInit adds panel1 and
		/// feedPanel there later, so this must run before jbInit.
		/// </summary>
		private void InitializeComponent()
		{
			labelFeed = new AdvancedLabel();
			panelTop = new UIGPanelWithButtons();
			comboBoxRoute = new AdvancedComboBox();
			feedPanel = new UIGPanelWithButtons();
			panel1 = new NewTradeSelector(false, false);

			SuspendLayout();

			// panelTop
			panelTop.Name = "panelTop";
			panelTop.MaximumSize = new Size(0, 26);
			panelTop.MinimumSize = new Size(0, 26);
			panelTop.Dock = DockStyle.Top;
			labelFeed.Name = "Feed";
			labelFeed.Text = "Feed";
			labelFeed.Location = new Point(4, 0);
			labelFeed.Size = new Size(96, 21);

			// comboBoxRoute
			comboBoxRoute.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxRoute.DroppedDown = false;
			comboBoxRoute.Location = new Point(100, 0);
			comboBoxRoute.MaxDisplayedItems = 10;
			comboBoxRoute.MaxDropDownWidth = 400;
			comboBoxRoute.MinDropDownWidth = 20;
			comboBoxRoute.Name = "comboBoxRoute";
			comboBoxRoute.SelectedIndex = -1;
			comboBoxRoute.SelectedItem = null;
			comboBoxRoute.Size = new Size(200, 21);
			comboBoxRoute.TabIndex = 0;
			comboBoxRoute.UseVisualStyleBackColor = true;
			comboBoxRoute.SelectedIndexChanged += OnRouteChanged;

			feedPanel.MaximumSize = new Size(0, 25);
			feedPanel.MinimumSize = new Size(0, 25);
			feedPanel.Size = new Size(304, 25);
			feedPanel.Dock = DockStyle.Left;
			feedPanel.Controls.Add(labelFeed);
			feedPanel.Controls.Add(comboBoxRoute);

			panel1.Name = "newTradeSelector";
			panel1.Dock = DockStyle.Fill;
			panel1.MinimumSize = new Size(0, 25);
			panel1.MaximumSize = new Size(0, 25);
			panel1.ReloadRequested += OnReloadRequested;

			// NewsPanel
			AutoScaleMode = AutoScaleMode.None;
			Controls.Add(panelTop);
			Text = "NewsPanel";
			ClientSize = new Size(396, 295);
			Name = "NewsPanel";
			ResumeLayout(false);
		}

		/// <summary>
		/// Setting the value also shows or hides panelTop, and the search control is attached to
		/// panelTop only while the toolbar is visible (null is passed otherwise).
		/// </summary>
		public override bool ShowToolBar
		{
			get => base.ShowToolBar;
			set
			{
				panelTop.Visible = base.ShowToolBar = value;
				SetUpSearchControl(null, ShowToolBar ? panelTop : null, false);
			}
		}

		public override string PanelHeader => global::Charting.Localization2.Translate("panel.news");

		/// <summary>
		/// Gives -1 when nothing is selected. -1 is also the value of the all-feeds entry that
		/// FillRoutes puts first, so both cases mean no feed filter in AddNews and in the history
		/// load.
		/// </summary>
		private int SelectedRouteId
		{
			get
			{
				if (comboBoxRoute.SelectedItem != null)
				{
					return ComboBoxHelper.GetSelectedValue<int>(comboBoxRoute);
				}

				return -1;
			}
		}

		public NewsPanel(global::Charting.AppContext app)
			: base(app)
		{
			// The date window starts fully open, so no record is excluded by date before the range
			// selector reports a range through OnReloadRequested.
			filterStartDate = DateTime.MinValue;
			filterEndDate = DateTime.MaxValue;
			InitializeComponent();
			isListable = true;
			// jbInit relies on the controls created by InitializeComponent: it adds panel1 and
			// feedPanel to panelTop and builds the news table.
			jbInit();
			UpdatePanelName();
			HelpTopic = "newsPanel.helpIndex";
			UpdateFeedVisibility();
			ThemeChanged();
			Localize();
		}

		/// <summary>
		/// Loads the shared theme resources once for the type and registers a handler that loads
		/// them again on every theme change.
		/// </summary>
		static NewsPanel()
		{
			ApplicationPanelBase.LoadThemeResources();
			ThemeManager.Instance.AddThemeChangedHandler(
				new Core2.ThemeChangedHandler(ApplicationPanelBase.LoadThemeResources));
		}

		public override void Localize()
		{
			base.Localize();

			if (labelFeed != null)
			{
				labelFeed.Text = global::Charting.Localization2.Translate("panel.News.labelFeed");
			}

			panel1?.RefreshCaptions();

			if (comboBoxRoute != null)
			{
				TooltipTypes.ToolTipR.Instance().SetToolTip(comboBoxRoute, global::Charting.Localization2.Translate("panel.News.comboBoxRoute.ToolTip"),
					false, false);
			}
		}

		/// <summary>
		/// Takes off the handlers this panel put on the range selector and the table and drops the
		/// news subscription before base disposal. panel1 is set to null so the later null checks
		/// in Localize, ThemeChanged and Properties skip it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (panel1 != null)
			{
				panel1.ReloadRequested -= OnReloadRequested;
				panel1.DetachFromHost();
				panel1 = null;
			}

			if (PositionStore != null)
			{
				PositionStore.MouseDoubleClick -= OnNewsDoubleClick;
				PositionStore.AfterButtonItem -= OnAfterButtonItem;
				PositionStore.CellClicked -= OnCellClicked;
				PositionStore.AmountText = null;
			}

			UnsubscribeNews();

			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Registers this panel as a listener with the session's trade session manager; populate
		/// always unsubscribes before calling this again.
		/// </summary>
		private void SubscribeNews()
		{
			global::Charting.UserSession.Current.DCache.tradeSessionManager.SubscribeAll(this);
		}

		private void UnsubscribeNews()
		{
			global::Charting.UserSession.Current.DCache.tradeSessionManager.UnsubscribeAll(this);
		}

		/// <summary>
		/// Live records pass true for isUpdateReadedInfo, while the history load in
		/// OnReloadRequested passes false.
		/// </summary>
		public void OnAddNews(NewsRecord news)
		{
			AddNews(news, true);
		}

		private void AddNews(NewsRecord news, bool isUpdateReadedInfo)
		{
			if (news == null || PositionStore == null)
			{
				return;
			}

			// With a feed selected, records from any other route are dropped; with the all entry
			// (-1) every route passes. Example: feed 3 selected, a record on route 5 is ignored.
			if (SelectedRouteId != -1 && SelectedRouteId != news.GetRouteId())
			{
				return;
			}

			// The date window is checked only in Custom mode; in other modes a record of any time
			// is accepted here.
			if (filterType == FilterType.Custom)
			{
				if (news.Time < filterStartDate || news.Time > filterEndDate)
				{
					return;
				}
			}

			// A row already found under the news id text is refreshed in place rather than added
			// again.
			GridRow row = PositionStore.FindRow(news.NewsId.ToString());
			NewsItemRow item;

			if (row != null && row.Item != null)
			{
				item = row.Item as NewsItemRow;
				item?.fireUpdate();
			}
			else
			{
				item = new NewsItemRow(news, global::Charting.AppContext.Instance.GetSettings());
				GridRow tableRow = PositionStore.GetOrCreateRow(item);

				if (tableRow != null)
				{
					// Column 7 is the link column whose label OnCellClicked splits into links to
					// open; it starts disabled.
					CellStyle style = new CellStyle()
					{
						Width = 51,
						IsLink = true
					};

					tableRow.Cells[7, true].Style = style;
					tableRow.Cells[7, true].IsEnabled = false;
				}
			}

			// Read state is applied on both the existing-row and the new-row path whenever the
			// subscriptions report the record as read.
			if (item != null && TradeHistory.NewsSubscriptions.IsRead(news))
			{
				item.ApplyReadState(true, isUpdateReadedInfo, true);
			}
		}

		/// <summary>
		/// Opens only the first selected row, and only when it carries a source record; any
		/// exception is logged instead of leaving the event handler.
		/// </summary>
		public void OnNewsDoubleClick(object sender, MouseEventArgs e)
		{
			try
			{
				if (PositionStore == null || PositionStore.SelectedRows == null || PositionStore.SelectedRows.Count == 0)
				{
					return;
				}

				NewsItemRow item = PositionStore.SelectedRows[0] as NewsItemRow;

				if (item != null && item.Source != null)
				{
					OpenNews(item);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private void OnAfterButtonItem(ITableItem item, int index)
		{
			try
			{
				NewsItemRow newsRow = item as NewsItemRow;

				if (newsRow == null || newsRow.Source == null)
				{
					return;
				}

				// Button index 5 sends the record's symbol to the linked panel; rows without a
				// symbol do nothing.
				if (index == 5 && !string.IsNullOrEmpty(newsRow.Source.GetSymbol()))
				{
					List<IInstrument> instruments = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentsByDisplayName(newsRow.Source.GetSymbol());

					if (instruments != null && instruments.Count > 0)
					{
						// When several instruments share the display name, the first match is
						// used.
						IInstrument instrument = instruments.First();
						ApplicationPanelBase userControl = AccessControl.Instance.GetLinkedPanel(true, true);

						if (userControl != null)
						{
							// The first supported route is used to look up the instrument tradable
							// on that route; when the lookup returns nothing, the display-name
							// match is kept.
							if (instrument.RoutesSupported != null && instrument.RoutesSupported.Count > 0)
							{
								int routeId = instrument.RoutesSupported[0];
								Route route = instrument.DataCache?.RouteCache.FindRouteById(routeId);
								IInstrument foundInstrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(instrument.TradableId, route.RouteId);

								if (foundInstrument != null)
								{
									instrument = foundInstrument;
								}
							}

							userControl.SymbolLinking_In(instrument?.InstrumentDescription, null);
						}
					}
				}
			}
			catch (Exception exception)
			{
				Utils.LogException(exception);
			}
		}

		private void OnCellClicked(QuickTable table, int columnIndex, int rowIndex)
		{
			// Only column 7, the link column, reacts to clicks; its label holds comma-separated
			// links that the two-argument OpenNews opens one by one.
			if (columnIndex != 7)
			{
				return;
			}
			try
			{
				NewsItemRow newsRow = table.Rows[rowIndex].Item as NewsItemRow;

				if (newsRow != null && columnIndex == 7)
				{
					string allLinks = newsRow.getColumnLabel(columnIndex, out object _);

					OpenNews(newsRow, allLinks);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "NewsPanel::quickTable_CellClicked");
			}
		}

		protected override void OnConnectToCore()
		{
			base.OnConnectToCore();

			// While connected to the core, live news also arrives through the session's news
			// listener, which is removed again on disconnect.
			global::Charting.UserSession.Current.AddNewsListener(OnAddNews);
		}

		protected override void OnDisconnectFromCore()
		{
			base.OnDisconnectFromCore();

			if (FeatureToggles != null)
			{
				global::Charting.UserSession.Current.RemoveNewsListener(OnAddNews);
			}
		}

		/// <summary>
		/// Enables popup items from the selection. editOnServer is disabled first. With no rows
		/// selected, view, remove, clear-all and remove-from-server are disabled and the method
		/// returns. Otherwise those items are enabled, and editOnServer comes back only for exactly
		/// one selected row. Example: two selected rows enable view and remove but leave
		/// editOnServer off.
		/// </summary>
		public override void preparePopup()
		{
			base.preparePopup();

			ToolStripItem item = PopupMenu.Items["panel.News.menu.editOnServer"];

			if (item != null)
			{
				item.Enabled = false;
			}

			if (PositionStore != null && PositionStore.SelectedRows.Count < 1)
			{
				item = PopupMenu.Items["panel.News.menu.view"];

				if (item != null)
				{
					item.Enabled = false;
				}

				item = PopupMenu.Items["panel.News.menu.remove"];

				if (item != null)
				{
					item.Enabled = false;
				}

				item = PopupMenu.Items["panel.News.menu.ClearAll"];

				if (item != null)
				{
					item.Enabled = false;
				}

				item = PopupMenu.Items["panel.News.menu.removeFromServer"];

				if (item != null)
				{
					item.Enabled = false;
				}

				return;
			}

			ToolStripItem item2 = PopupMenu.Items["panel.News.menu.view"];

			if (item2 != null)
			{
				item2.Enabled = true;
			}

			item2 = PopupMenu.Items["panel.News.menu.remove"];

			if (item2 != null)
			{
				item2.Enabled = true;
			}

			item2 = PopupMenu.Items["panel.News.menu.ClearAll"];

			if (item2 != null)
			{
				item2.Enabled = true;
			}

			item2 = PopupMenu.Items["panel.News.menu.removeFromServer"];

			if (item2 != null)
			{
				item2.Enabled = true;
			}

			if (item != null && PositionStore != null && PositionStore.SelectedRows.Count == 1)
			{
				item.Enabled = true;
			}
		}

		private void OnRouteChanged(object sender, EventArgs e)
		{
			// A feed change is passed to the range selector's RefreshSelection rather than
			// reloading the table here.
			if (panel1 != null)
			{
				panel1.RefreshSelection();
			}
		}

		private void OnViewClick(object sender, EventArgs e)
		{
			// Every selected row is opened in turn, shown and marked read.
			foreach (NewsItemRow item in PositionStore.SelectedRows)
			{
				OpenNews(item);
			}
		}

		public virtual void removeSelected(object sender, EventArgs e)
		{
			if (PositionStore != null)
			{
				foreach (ITableItem item in PositionStore.SelectedRows)
				{
					if (item != null)
					{
						// Each selected row is removed from the table by its item id.
						PositionStore.RemoveRow(item.ItemId);
					}
				}
			}
		}

		public override void populate()
		{
			// Runs only while the panel is loading and the session is connected; otherwise the
			// table and subscription are left as they are.
			if (m_panelMode != FormActivation.PanelState.LOADING)
			{
				return;
			}

			if (!global::Charting.UserSession.Current.IsConnected)
			{
				return;
			}

			base.populate();
			// clear news table
			PositionStore?.ResetRows();
			// The subscription is dropped before the feed list is refilled and taken up again
			// afterwards, so the cleared table, the feed list and the subscription are rebuilt
			// together.
			UnsubscribeNews();
			FillRoutes();
			UpdateFeedVisibility();
			SubscribeNews();
		}

		public override void SetXmlSettings(XmlElement element)
		{
			base.SetXmlSettings(element);

			// After the base settings load, each row gets its own stored IsRead state applied
			// again.
			PositionStore?.Rows.ForEach(r =>
			{
				NewsItemRow item = r.Item as NewsItemRow;
				item.ApplyReadState(item.IsRead, true, false);
			});
		}

		public override void ReInitialize()
		{
			base.ReInitialize();

			// Also clears the range selector's selection, together with the base reinitialisation.
			panel1.ResetSelection();
		}

		/// <summary>
		/// Rebuilds the feed combo: an all-feeds entry with value -1, then one entry per route
		/// name. A route id saved by callBack in pendingRouteId wins over the current selection and
		/// is consumed here. An id that is no longer listed falls back to -1. Example: pending 7
		/// with routes 3 and 5 selects all feeds. With no route names, the combo and pendingRouteId
		/// stay untouched.
		/// </summary>
		private void FillRoutes()
		{
			Dictionary<int, string> allRoutes = global::Charting.UserSession.Current.DCache.tradeSessionManager.RouteNames;

			if (allRoutes.Count == 0)
			{
				return;
			}

			int newRouteId = pendingRouteId.HasValue ? pendingRouteId.Value : SelectedRouteId;

			if (newRouteId != -1 && !allRoutes.Keys.Contains(newRouteId))
			{
				newRouteId = -1;
			}

			pendingRouteId = null;
			comboBoxRoute.Items.Clear();
			comboBoxRoute.Items.Add(new Utils.ComboItem(global::Charting.Localization2.Translate("panel.News.ROUTE_ALL"), -1));

			foreach (var route in allRoutes)
			{
				comboBoxRoute.Items.Add(new Utils.ComboItem(route.Value, route.Key));
			}

			ComboBoxHelper.SelectValue(comboBoxRoute, newRouteId);
		}

		public override void UpdateSettings(bool showLots)
		{
			if (PositionStore == null)
			{
				return;
			}

			// Every row is refreshed before the base settings update runs.
			PositionStore.UpdateAllItems(false);
			base.UpdateSettings(showLots);
		}

		/// <summary>
		/// Builds the popup menu and the news table and wires the table's events; it needs
		/// panelTop, feedPanel and panel1 from InitializeComponent.
		/// </summary>
		public override void jbInit()
		{
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.News.menu.view"));
			toolStripMenuItem.Click += OnViewClick;
			toolStripMenuItem.Name = "panel.News.menu.view";
			toolStripMenuItem.Tag = "panel.News.menu.view";
			PopupMenu.Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.News.menu.remove"));
			toolStripMenuItem.Name = "panel.News.menu.remove";
			toolStripMenuItem.Tag = "panel.News.menu.remove";
			toolStripMenuItem.Click += removeSelected;
			PopupMenu.Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.News.menu.ClearAll"));
			toolStripMenuItem.Name = "panel.News.menu.ClearAll";
			toolStripMenuItem.Tag = "panel.News.menu.ClearAll";
			toolStripMenuItem.Click += clickClearall;
			PopupMenu.Items.Add(toolStripMenuItem);
			// The panel's own items are added before BuildPopupMenu is called.
			BuildPopupMenu(true);
			PositionStore = new QuickTable();
			PositionStore.BindTable(new NewsItemRow(), this);
			PositionStore.Dock = DockStyle.Fill;
			PositionStore.ColumnResizeAvailableMode = QuickTableMode.ONLY_INNERS_WIDTH;
			PositionStore.UpdatingRows = true;
			PositionStore.CellBorder = 0;
			PositionStore.BottomMarginShown = false;
			PositionStore.ShowFilterRow = true;
			PositionStore.AllowUnhideColumns = false;
			PositionStore.AllowIncreasingRowsSelection = true;
			PositionStore.AllowReorder = false;
			PositionStore.PopupMenu = PopupMenu;
			PositionStore.AllowEquallyReSizingRows = true;
			PositionStore.AllowTotal = false;
			PositionStore.AmountText = SetAmountText;
			Controls.Add(PositionStore);
			SetSizeLimited(794, 350);
			PositionOnOwner();
			ProcessHotkeysMenu();
			PositionStore.MouseDoubleClick += OnNewsDoubleClick;
			PositionStore.AfterButtonItem += OnAfterButtonItem;
			PositionStore.AmountText = SetAmountText;
			PositionStore.CellClicked += OnCellClicked;
			PositionStore.BringToFront();
			// The search control is placed in panelTop before panel1 and feedPanel are added to
			// it.
			InitializeSearchControl(null, panelTop);
			panel1.AttachToHost(null);
			panel1.RangePicker.Format = DateTimePickerFormat.Short;
			panelTop.Controls.Add(panel1);
			panelTop.Controls.Add(feedPanel);
		}

		/// <summary>
		/// Without a filter, the shown text becomes the number of unread news rows; with a filter
		/// or an empty table, the given text passes through. Example: 10 rows with 4 read shows the
		/// formatted count 6.
		/// </summary>
		public override void SetAmountText(string text, bool hasFilter, string filterStr)
		{
			if (!hasFilter)
			{
				List<GridRow> rows = PositionStore.Rows;

				if (rows != null && rows.Count > 0)
				{
					text = QuickTable.FormatCount(rows.Count(row => row.Item is NewsItemRow item && !item.IsRead));
				}
			}

			base.SetAmountText(text, hasFilter, filterStr);
		}

		/// <summary>
		/// Shows the record, then marks it read both in the subscriptions and on the row.
		/// </summary>
		private static void OpenNews(NewsItemRow item)
		{
			ShowNews(item.Source);
			TradeHistory.NewsSubscriptions.MarkRead(item.Source);
			item.ApplyReadState(true, true, true);
		}

		/// <summary>
		/// Opens each comma-separated link after normalising it; an empty label opens nothing and
		/// leaves the read state unchanged.
		/// </summary>
		private static void OpenNews(NewsItemRow item, string allLinks)
		{
			if (!string.IsNullOrEmpty(allLinks))
			{
				foreach (string link in allLinks.Split(','))
				{
					BrowserPanel.OpenUrl(NormalizeUrl(link));
				}

				TradeHistory.NewsSubscriptions.MarkRead(item.Source);
				item.ApplyReadState(true, true, true);
			}
		}

		private static void ShowNews(NewsRecord item)
		{
			string filePath;

			try
			{
				// A record with no body asks the vendor stream for a summary and stores it,
				// wrapped as HTML content, in Body, so later opens reuse it. Any failure in this
				// step is swallowed and the record falls back to its URL or title.
				if (string.IsNullOrEmpty(item.Body))
				{
					GetNewsSummaryMessage summaryMessage = new GetNewsSummaryMessage();

					summaryMessage.SetNewsId(item.NewsId);

					item.DataCache?.VendorStream?.SendMessageToVendor(summaryMessage);

					string htmlContent = "";

					if (!string.IsNullOrEmpty(summaryMessage.GetNewsSummary()))
					{
						htmlContent = summaryMessage.GetNewsSummary();
					}

					if (htmlContent != null)
					{
						item.Body = HtmlBuilder.Wrap(htmlContent, "content");
					}
				}
			}
			catch
			{
			}

			// A well-formed URL takes priority; otherwise the trimmed body, or the trimmed title
			// when there is no body, is handed to the browser.
			if (!string.IsNullOrEmpty(item.Url) && Uri.IsWellFormedUriString(item.Url, UriKind.RelativeOrAbsolute))
			{
				filePath = NormalizeUrl(item.Url);
			}
			else
			{
				filePath = string.IsNullOrEmpty(item.Body) ? item.Title.Trim() : item.Body.Trim();
			}

			filePath = Utils.DecodeFilePath(filePath);

			BrowserPanel.OpenUrl(filePath);
		}

		private static string NormalizeUrl(string link)
		{
			UriBuilder uriBuilder = new UriBuilder(link);

			return uriBuilder.Uri.AbsoluteUri;
		}

		public override ArrayList Properties
		{
			get
			{
				// Saves the row limit, the feed id only while a feed entry is selected, and the
				// range selector's own properties.
				ArrayList properties = base.Properties;

				properties.Add(new PropertyItem("max rows in table", PositionStore.MaxRowCount, 0, "property.General"));

				if (comboBoxRoute.SelectedItem != null)
				{
					properties.Add(new PropertyItem("NewsRoute", SelectedRouteId, 0, "property.General"));
				}

				if (panel1 != null)
				{
					properties.AddRange(panel1.GetProperties());
				}

				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);

			try
			{
				PropertyItem parameterData = PropertyItem.Find(properties, "max rows in table");

				if (parameterData != null)
				{
					PositionStore.MaxRowCount = (int) parameterData.Value;
				}

				// The saved feed id is not selected at once but kept in pendingRouteId, so
				// FillRoutes applies it when it next rebuilds the combo. Any exception while
				// applying properties is swallowed.
				parameterData = PropertyItem.Find(properties, "NewsRoute");

				if (parameterData != null)
				{
					object obj = parameterData.Value;

					if (obj is int newRouteId)
					{
						pendingRouteId = newRouteId;
					}
				}

				if (panel1 != null)
				{
					panel1.ApplyProperties(properties);
				}
			}
			catch
			{
			}
		}

		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlSettings = base.XmlSettings;
				// The name attribute is always set to the fixed panel name that ToString returns.
				xmlSettings.Attributes["name"].Value = ToString();
				return xmlSettings;
			}
			set
			{
				base.XmlSettings = value;
			}
		}

		public override string ToString()
		{
			return "NEWSPANEL";
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();

			panel1?.ThemeChanged();
		}

		/// <summary>
		/// Cancels any previous history load, stores the new mode and range that AddNews filters
		/// on, and loads history on a pool thread.
		/// </summary>
		private void OnReloadRequested(DateRangeChangedArgs prms)
		{
			searchCancellation?.Cancel();

			searchCancellation = new CancellationTokenSource();
			filterType = prms.Mode;
			filterStartDate = prms.StartTime;
			filterEndDate = prms.EndTime;

			Task.Run(() =>
			{
				CancellationTokenSource token = searchCancellation;
				PositionStore.ResetRows();
				int currentRouteId = SelectedRouteId;
				// Custom ranges fetch up to 1000 records per feed and other modes 100. With all
				// feeds selected, the table limit is that figure times the number of feeds (combo
				// items minus the all entry). Example: three feeds in Custom mode allow 3000 rows.
				int limit = filterType == FilterType.Custom ? 1000 : 100;
				int displaylimit = currentRouteId == -1 ? (comboBoxRoute.Items.Count - 1) * limit : limit;
				PositionStore.MaxRowCount = displaylimit;

				foreach (NewsRecord news in global::Charting.UserSession.Current.DCache.tradeSessionManager.LoadHistory(filterStartDate, filterEndDate, currentRouteId, limit, token.Token))
				{
					// Stops adding rows once a newer reload has cancelled this token.
					if (token.IsCancellationRequested)
					{
						return;
					}

					AddNews(news, false);
				}
			});
		}

		private void UpdateFeedVisibility()
		{
			if (feedPanel == null)
			{
				return;
			}

			// The feed chooser is shown only when there is more than one route.
			feedPanel.Visible = global::Charting.UserSession.Current.DCache.tradeSessionManager.RouteNames.Count > 1;
		}
	}
}
