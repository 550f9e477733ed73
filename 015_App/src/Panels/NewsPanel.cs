/*
 * Shows news records in a grid, fed by live news, by date-range searches, or by Dow Jones
 * requests, depending on the mode chosen at construction. In regular mode the route combo box sets
 * RouteType, which registers one NewsSubscription with the data cache. The selector's reload event
 * then runs RunSearchInBackground on a worker, whose results come back through AddNewsItems and
 * are moved onto the UI thread before rows are added. In Dow Jones mode the selector only stores
 * its parameters and raises bFlagSubscriber, and RecalculateTotal later sends the request through
 * defaultSubscribeToDowJones. Double clicks, the view menu and delayed row selection all end in
 * showNews, which loads an empty body and opens the item in a browser.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Localization;
using Calendar;
using Dispatch;
using AccountsPanel;
using HotKeys;
using OrderEntry;
using QuickTables;
using PanelEnums;
using Ui2;
using System.Linq;

namespace Panels
{
    /// <summary>
    /// News panel in one of two modes fixed by the constructor flag: regular news, whose rows
    /// follow the selected route, and Dow Jones, whose rows come only from Dow Jones requests.
    /// </summary>
    [ControlName("NewsPanel")]
    public class NewsPanel : ApplicationPanel, ILocalizable, INewsSubscriber {
		#region Initialization

		/// <summary>
		/// Builds the top bar: panelTop docked to the top at a fixed 26 px (equal minimum and
		/// maximum), and panelRoute holding the route label and combo docked left. The selector is
		/// only configured here. jbInit adds panelRoute and the selector to panelTop after the
		/// search control is set up, so this method must run before jbInit.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelTop = new AdvancedPanel();
            this.lblRoute	= new AdvancedLabel();
            this.comboBoxRoute = new AdvancedComboBox();
            this.panelRoute = new AdvancedPanel();
            this.newTradeSelector1		= new NewTradeSelector(false, false);

            this.SuspendLayout();

            //  ********************************    Control Panel ****************************

            this.panelTop.Name = "panelTop";
            this.panelTop.MaximumSize = new System.Drawing.Size(0, 26);
            this.panelTop.MinimumSize = new System.Drawing.Size(0, 26);
            this.panelTop.Dock = DockStyle.Top;
            

            this.lblRoute.Name = "Route";
            this.lblRoute.Text = "Route";
            this.lblRoute.Location = new System.Drawing.Point (4, 0);
            this.lblRoute.Size = new System.Drawing.Size(96, 21);

            this.comboBoxRoute.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxRoute.DroppedDown = false;
            this.comboBoxRoute.Location = new System.Drawing.Point(100, 0);
            this.comboBoxRoute.MaxDisplayedItems = 10;
            this.comboBoxRoute.MaxDropDownWidth = 400;
            this.comboBoxRoute.MinDropDownWidth = 20;
            this.comboBoxRoute.Name = "comboBoxRoute";
            this.comboBoxRoute.SelectedIndex = -1;
            this.comboBoxRoute.SelectedItem = null;
            this.comboBoxRoute.Size = new System.Drawing.Size(200, 21);
            this.comboBoxRoute.TabIndex = 0;
            this.comboBoxRoute.UseVisualStyleBackColor = true;
            this.comboBoxRoute.SelectedIndexChanged += new System.EventHandler(this.comboBoxRoute_SelectedIndexChanged);

            this.panelRoute.MaximumSize = new System.Drawing.Size(0, 25);
            this.panelRoute.MinimumSize = new System.Drawing.Size(0, 25);
            this.panelRoute.Size = new System.Drawing.Size(304, 25);
            this.panelRoute.Dock = DockStyle.Left;
            this.panelRoute.Controls.Add(this.lblRoute);
            this.panelRoute.Controls.Add(this.comboBoxRoute);
            


            this.newTradeSelector1.Name = "newTradeSelector";
            this.newTradeSelector1.Dock = DockStyle.Fill;
            this.newTradeSelector1.MinimumSize = new System.Drawing.Size(0, 25);
            this.newTradeSelector1.MaximumSize = new System.Drawing.Size(0, 25);
            this.newTradeSelector1.ReloadRequested += new CriteriaChangedHandler(newTradeSelector1_NewTradeContract_Event);

            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.panelTop);
			this.Text = "NewsPanel";
			this.ClientSize = new System.Drawing.Size(396, 295);
			this.Name = "NewsPanel";
            this.ResumeLayout(false);
		}

        /// <summary>
        /// Keeps the top bar's visibility equal to the base toolbar flag and moves the search
        /// control with it.
        /// </summary>
        public override bool ShowToolBar
        {
            set
            {
                // The chained assignment stores value in the base property, and panelTop.Visible
                // receives the same value.
                panelTop.Visible = base.ShowToolBar = value;
                
                // The search control is attached to panelTop only while the toolbar is shown.
                // Otherwise it is detached by passing null.
                SetUpSearchControl(null, (ShowToolBar ? panelTop : null), false);
            }
            get
            {
                return base.ShowToolBar;
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Set to Searching only while populate runs. The selector reload handler reads it to
        /// decide whether a search it has just cancelled should be started again.
        /// </summary>
        public enum SearchState
        {
            Idle,
            Searching
        }

        private System.ComponentModel.IContainer components = null;
        private NewTradeSelector newTradeSelector1;
        private AdvancedPanel panelRoute;
        private AdvancedLabel lblRoute;
        private AdvancedComboBox comboBoxRoute;
        /// <summary>
        /// Set once in the constructor and read everywhere to choose between regular and Dow Jones
        /// behaviour.
        /// </summary>
        private bool isDowJones = false;
        private AdvancedPanel panelTop;
        private LoadingIndicator loadingIndicator;
        /// <summary>
        /// Read once in the constructor. When false, jbInit hides the selector, so no date-range
        /// search can be started from the panel.
        /// </summary>
        private bool newsSearchAllowed;
        private bool isPopulated;
        /// <summary>
        /// News waiting to be opened after a row selection. It is written by
        /// quickTable_RowGotFocus, consumed by UpdateTotal, and cleared by every direct open so the
        /// same item is not opened twice.
        /// </summary>
        private NewsRecord lastNews;
        private DateTime lastRowSelectTime;
        /// <summary>
        /// Worker of the running regular search. A non-null value means the reload handler treats
        /// the next reload as a cancel.
        /// </summary>
        private Thread newsSubscriber;
        /// <summary>
        /// When true, the next RecalculateTotal in Dow Jones mode clears the table and sends a new
        /// request. It is set by populate and by the selector in Dow Jones mode.
        /// </summary>
        private bool bFlagSubscriber;
        /// <summary>
        /// Start time of the latest Dow Jones request, used by the 10-second refresh check in
        /// RecalculateTotal.
        /// </summary>
        private DateTime timeStartJones;
        /// <summary>
        /// Last Dow Jones parameters from the selector. It stays null until the selector fires in
        /// Dow Jones mode, and until then RecalculateTotal sends nothing.
        /// </summary>
        private Hashtable selectionParams;
        /// <summary>
        /// Pending Dow Jones request. It is aborted before a new one is sent and on dispose.
        /// </summary>
        private NewsRequestTask isDowJoneStart;
        /// <summary>
        /// Route value to select when updateNewsRoutes rebuilds the combo. It comes from saved
        /// settings (callBack) or from the current selection, and is reset to null after each
        /// rebuild.
        /// </summary>
        private string lastRouteType;
        /// <summary>
        /// Subscription currently registered for routeType. It is null for ROUTE_NONE.
        /// </summary>
        private NewsSubscription CreatedNewsSubscriber;
        private SearchState lastPopulationState;

        public bool IsDowJones
        {
            get {
                return isDowJones;
            }
        }

        /// <summary>
        /// The title follows the mode, using a different localization key for Dow Jones.
        /// </summary>
        public override string PanelHeader
        {
            get
            {
                if (isDowJones)
                {
                    return Localizer.GetString("panel.dowjones");
                }
                else
                {
                    return Localizer.GetString("panel.news");
                }
            }
        }

        private string routeType = null;

        /// <summary>
        /// Selected route value: a route name, ROUTE_ALL or ROUTE_NONE. It is null until first set.
        /// </summary>
        private string RouteType
        {
            get
            {
                return routeType;
            }
            set
            {
                // The previous subscription is always removed first, so the panel holds at most
                // one registration. Assigning the same value again removes it and registers a new
                // one.
                if (CreatedNewsSubscriber != null)
                {
                    AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.NewsSubscribers.Remove(this, CreatedNewsSubscriber);
                }

                routeType = value;

                // ROUTE_NONE leaves nothing registered, so no route-specific news reaches the
                // panel.
                if (routeType == "ROUTE_NONE")
                {
                    CreatedNewsSubscriber = null;
                    return;
                }
                // The route is looked up by its name. When none is found, the subscription is
                // created with a null RouteId through the null-conditional access.
                Route route = AppContext2.AppContext.CurrentUser().FunctionAccess.getRouteDepositary().getObject(routeType);
                CreatedNewsSubscriber = new NewsSubscription(routeType, route?.RouteId);

                AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.NewsSubscribers.AddSubscriber(this, CreatedNewsSubscriber);
            }
        }

        #endregion
        #region Construction and destruction

        /// <summary>
        /// The order of the steps matters. InitializeComponent creates the controls that jbInit
        /// fills in. isDowJones and newsSearchAllowed must be set before jbInit reads them. The Dow
        /// Jones row limit must come after jbInit, which sets 10000.
        /// </summary>
        public NewsPanel(AppContext2.AppContext app, bool isDowJones = false)
            : base(app)
        {
			InitializeComponent();
            this.isDowJones = isDowJones;
			newsSearchAllowed		= app.FunctionAccess.IsFunctionAllowed("FUNCTION_NEWS_SEARCH", null);
            isPanelNews = true;
            jbInit();
            IsCustomTitle = true;
            UpdatePanelName();
            this.HelpTopic  = "newsPanel.helpIndex";

            if (isDowJones)
            {
              // Dow Jones mode allows 40000 rows instead of the 10000 set in jbInit.
              quickTable.maxRows = 40000;
              if (newTradeSelector1 != null)
              {
                  newTradeSelector1.DowJonesVisible = this.isDowJones;
              }
            }
            // Theme and localization run last, once every child control exists.
            ThemeChanged();
            Localize();
		}
		/// <summary>
		/// Loads the shared header bitmaps once per type and reloads them on every theme change.
		/// </summary>
		static NewsPanel()
		{
            ApplicationPanel.LoadHeaderBitmaps();
			ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(ApplicationPanel.LoadHeaderBitmaps));
		}

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (newTradeSelector1 != null)
            {
                newTradeSelector1.ThemeChanged();
            }
            if (loadingIndicator != null)
                loadingIndicator.ThemeChanged();
        }

        /// <summary>
        /// Only the ROUTE_NONE combo entry is relabelled here. The ROUTE_ALL entry keeps the text
        /// it got when updateNewsRoutes built the list, and route entries show raw route names.
        /// </summary>
        public override void Localize()
        {
            base.Localize();

            if (newTradeSelector1 != null)
			{
				newTradeSelector1.RefreshLocalization();
                newTradeSelector1.showCaption = Localizer.GetString("panel.News.selector.criterias.show");
                newTradeSelector1.hideCaption = Localizer.GetString("panel.News.selector.criterias.hide");
			}
            if (lblRoute != null)
			{
                lblRoute.Text = Localizer.GetString("panel.News.labelRoute");
			}
            if (comboBoxRoute != null)
            {
                // Stops at the first entry whose value is ROUTE_NONE. updateNewsRoutes adds
                // exactly one such entry, last.
                for (int i = 0; i < comboBoxRoute.Items.Count; i++)
                {
                    if (((Utils.ComboItem)comboBoxRoute.Items[i]).value.ToString() == "ROUTE_NONE")
                    {
                        ((Utils.ComboItem)comboBoxRoute.Items[i]).Text = Localizer.GetString("panel.News.ROUTE_NONE");
                        break;
                    }
                }

            }
		}

		/// <summary>
		/// Stops background work first (the search worker and the pending Dow Jones request). It
		/// then detaches the selector and the table handlers that jbInit attached, and finally
		/// unregisters the route subscription.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if(newsSubscriber != null)
            {
                newsSubscriber.Abort();
                newsSubscriber=null;
            }
            if (isDowJoneStart != null)
            {
                isDowJoneStart.Abort();
                isDowJoneStart = null;
            }
            if (newTradeSelector1 != null)
			{
                newTradeSelector1.ReloadRequested -= new CriteriaChangedHandler(newTradeSelector1_NewTradeContract_Event);
                newTradeSelector1.DetachFromHost();
				newTradeSelector1 = null;
			}
            if (quickTable != null)
            {
                quickTable.MouseDoubleClick -= new System.Windows.Forms.MouseEventHandler(this.HandleTableDoubleClick);
                quickTable.RowsEnter -= new System.EventHandler(this.quickTable_RowGotFocus);
                quickTable.AfterButton -= new QuickTable2.CellButtonHandler(this.quickTable_AfterButton);
                quickTable.CellClicked -= new CellClickHandler(this.quickTable_CellClicked);
                quickTable.AmountFormatter = null;
            }
            // Assigning ROUTE_NONE goes through the setter, which removes any registered
            // subscription. A null route also takes this branch.
            if (RouteType != "ROUTE_NONE")
			{
                RouteType = "ROUTE_NONE";
			}
            if (disposing && components != null)
			{
				components.Dispose();
			}
            loadingIndicator?.Dispose();
            loadingIndicator = null;
			base.Dispose(disposing);
		}

        /// <summary>
        /// Registered with FunctionAccess on connect. It forwards received news to the table only
        /// while ROUTE_ALL is selected and drops it for every other selection.
        /// </summary>
        public void HandleNewsIfAllRoutes(NewsRecord news)
        {
            if (RouteType != "ROUTE_ALL")
                return;
            OnAddNews(news);
        }

        /// <summary>
        /// Ignored in Dow Jones mode, whose rows come only from Dow Jones request callbacks.
        /// </summary>
        public void OnAddNews(NewsRecord news)
        {
            if (!IsDowJones)
                addNewsRow(news);
        }

        /// <summary>
        /// Adds one record, deduplicated by item id. An existing row for news in the new format is
        /// left alone. An existing row with a tag is refreshed in place through fireUpdate.
        /// Otherwise a new NewsItem row is added.
        /// </summary>
        private void addNewsRow(NewsRecord news)
        {
            if (news == null || quickTable == null)
                return;

            TreeRow row = quickTable.getRowByItemId(news.getItemId());
            if (row != null && news.IsNewsInNewFormat())
                return;

            if (row != null && row.TableRowTag != null)
            {
                (row.TableRowTag as NewsItem)?.fireUpdate();
                return;
            }

            TreeRow addedRow = quickTable.add(new NewsItem(news, app.GetColorProvider()));
            if (addedRow != null)
            {
                // Column 7 is shown as an underlined, read-only link. quickTable_CellClicked opens
                // the URLs it holds.
                CellFormat linkFormat = new CellFormat() { StyleId = 51, Underline = true };
                addedRow.Cells[7].Format = linkFormat;
                addedRow.Cells[7].Editable = false;
            }
        }

        /// <summary>
        /// Removes every table row whose item id matches any given record. Matches are collected
        /// first and removed afterwards, so the scan over TableRows never runs while rows are being
        /// deleted. Errors are logged and not rethrown.
        /// </summary>
        public void OnRemoveNews(NewsRecord[] news)
        {
            try
            {
                if (quickTable != null && news != null)
                {
                    List<NewsItem> removeRows = new List<NewsItem>();
                    for (int i = 0; i < quickTable.TableRows.Count; i++)
                    {
                        if (quickTable.TableRows[i].TableRowTag is NewsItem)
                        {
                            NewsItem tableRowTag = (NewsItem)quickTable.TableRows[i].TableRowTag;
                            for (int j = 0; j < news.Length; j++)
                            {
                                if (tableRowTag.News.getItemId() == news[j].getItemId())
                                {
                                    removeRows.Add(tableRowTag);
                                }
                            }
                        }
                    }
                    for (int i = 0; i < removeRows.Count; i++)
                    {
                        quickTable.remove(removeRows[i].ItemId);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.logException(ex);
            }
        }

		/// <summary>
		/// Вызывается при двойном щелчке мыши по сведению, открывает окошко с новостью.
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="e">Аргументы.</param>
		public void HandleTableDoubleClick(Object sender, MouseEventArgs e)
		{
            try
            {
                // Only the first selected row is opened, even when several are selected.
                if (quickTable == null || quickTable.SelectedRows == null || quickTable.SelectedRows.Count == 0)
                {
                    return;
                }
                NewsItem row = quickTable.SelectedRows[0] as NewsItem;
                if (row != null && row.News != null)
                {
                    if (row.News.IsNewsInNewFormat())
                    {
                        // Articles in the new format are loaded asynchronously and shown from
                        // OnNewsFormatReceived.
                        NewsRequests.LoadArticle(row.News, new NewsRequests.Callbacks.CompletedHandler(this.OnNewsFormatReceived));
                    }
                    else
                    {
                        // Clearing lastNews stops UpdateTotal from opening the same item a second
                        // time after this direct open.
                        lastNews = null;
                        showNews(row.News, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.logException(ex);
            }
		}

        /// <summary>
        /// Button in column 5 of a row with a ticker. It finds instruments by the record's symbol
        /// code and takes the first one. It then opens a linked panel and sends it the instrument.
        /// When the instrument lists supported routes, the variant for its first route is sent
        /// instead, if one exists. Exceptions are logged.
        /// </summary>
        private void quickTable_AfterButton(GridItem item, int index)
        {
            try
            {
                NewsItem row = item as NewsItem;
                if (row == null || row.News == null)
                    return;

                if (index == 5 && !string.IsNullOrEmpty(row.News.Ticker))
                {
                    List<Instrument2> instruments = AppContext2.AppContext.CurrentUser().FunctionAccess.getInstrumentDepositary().FindBySymbol(row.News.SymbolCode);
                    if (instruments != null && instruments.Count > 0)
                    {
                        Instrument2 instrument = instruments.First();
                        ApplicationPanel panel = PanelFactory.WindowManager.OpenLinkedPanel(true, true);
                        if (panel != null)
                        {
                            if (instrument.RoutesSupported != null && instrument.RoutesSupported.Count > 0)
                            {
                                int routeId = instrument.RoutesSupported[0];
                                Route route = instrument.DataCache.getRouteDepositary().getObjectById(routeId);
                                Instrument2 routedInstrument = AppContext2.AppContext.CurrentUser().FunctionAccess.getInstrumentDepositary().FindByTradable(instrument.TradableId, route.RouteId);
                                if (routedInstrument != null)
                                {
                                    instrument = routedInstrument;
                                }
                            }
                            panel.SymbolLinking_In(instrument != null ? instrument.InstrumentDescription : null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.logException(ex);
            }
        }

        /// <summary>
        /// Clicks on column 7 open its link text. The text may hold several URLs separated by
        /// commas, and each is opened separately: "a,b" opens two browser targets.
        /// </summary>
        private void quickTable_CellClicked(QuickTable2 table, int columnIndex, int rowIndex)
        {
            if (columnIndex != 7)
                return;

            try
            {
                NewsItem row = table.TableRows[rowIndex].TableRowTag as NewsItem;

                if (row != null && columnIndex == 7)
                {
                    object param;
                    string url = row.getColumnLabel(columnIndex, out param);
                    if (!string.IsNullOrEmpty(url))
                    {
                        foreach (string mUrl in url.Split(','))
                        {
                            BrowserPanel.OpenUrl(mUrl);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Utils.logException(ex, "NewsPanel::quickTable_CellClicked");
                return;
            }
        }

        /// <summary>
        /// Live news for the ROUTE_ALL case is received only between connect and disconnect.
        /// </summary>
        protected override void OnConnectToCore()
        {
            base.OnConnectToCore();
            this.app.FunctionAccess.addOnNewsReceived(new Action<NewsRecord>(this.HandleNewsIfAllRoutes));
        }

        protected override void OnDisconnectFromCore()
        {
            base.OnDisconnectFromCore();
            // A new delegate for the same target and method compares equal to the one added on
            // connect, so this removes that registration.
            if (this.app != null)
                this.app.FunctionAccess.removeOnNewsReceived(new Action<NewsRecord>(this.HandleNewsIfAllRoutes));
        }

        

        #endregion
        #region Context menu acts

        /// <summary>
        /// Enables context menu items by selection. With no row selected, view, remove, clear all
        /// and remove-from-server are disabled. Otherwise they are enabled, and edit-on-server is
        /// enabled only for exactly one selected row. Every lookup by name is null-checked because
        /// an item may not be in the strip.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            ToolStripItem edit = toolStrip.Items["panel.News.menu.editOnServer"];
            if(edit != null)
            {
                edit.Enabled = false;
            }

            if (quickTable != null && quickTable.SelectedRows.Count < 1)
            {
                ToolStripItem view = toolStrip.Items["panel.News.menu.view"];
                if (view != null)
                {
                    view.Enabled = false;
                }
                view = toolStrip.Items["panel.News.menu.remove"];
                if (view != null)
                {
                    view.Enabled = false;
                }
                view = toolStrip.Items["panel.News.menu.ClearAll"];
                if (view != null)
                {
                    view.Enabled = false;
                }
                view = toolStrip.Items["panel.News.menu.removeFromServer"];
                if (view != null)
                {
                    view.Enabled = false;
                }
            }
            else
            {
                ToolStripItem view = toolStrip.Items["panel.News.menu.view"];
                if (view != null)
                {
                    view.Enabled = true;
                }
                view = toolStrip.Items["panel.News.menu.remove"];
                if (view != null)
                {
                    view.Enabled = true;
                }
                view = toolStrip.Items["panel.News.menu.ClearAll"];
                if (view != null)
                {
                    view.Enabled = true;
                }
                view = toolStrip.Items["panel.News.menu.removeFromServer"];
                if (view != null)
                {
                    view.Enabled = true;
                }

                if (edit != null && quickTable.SelectedRows.Count == 1)
                {
                    edit.Enabled = true;
                }
            }

            // Dow Jones mode hides local remove and clear all, whatever the selection.
            if (isDowJones)
            {
                ToolStripItem view = toolStrip.Items["panel.News.menu.remove"];
                if (view != null)
                {
                    view.Visible = false;
                }
                view = toolStrip.Items["panel.News.menu.ClearAll"];
                if (view != null)
                {
                    view.Visible = false;
                }
            }
        }

        /// <summary>
        /// Records the selection instead of opening it, and only when news-on-select is enabled and
        /// the panel has been populated. Each new selection overwrites the pending news and its
        /// time, so moving quickly across rows leaves only the last row for UpdateTotal to open.
        /// </summary>
        private void quickTable_RowGotFocus(object sender, EventArgs e)
        {
            if (quickTable.SelectedRows != null && quickTable.SelectedRows.Count > 0 && Utils.ShowNewsOnSelect && isPopulated)
            {
                lastNews = ((NewsItem)quickTable.SelectedRows[0]).News;
                lastRowSelectTime = Utils.fromServerDateTime();
            }
        }

        /// <summary>
        /// A real route or ROUTE_ALL re-registers the subscription and refreshes the selector.
        /// ROUTE_NONE drops the reference to the running search, unregisters and empties the table.
        /// </summary>
        private void comboBoxRoute_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Utils.ComboItem item = comboBoxRoute.SelectedItem as Utils.ComboItem;

            if (item.value.ToString() != "ROUTE_NONE")
            {
                RouteType = item.value.ToString();
                if (newTradeSelector1 != null)
                    newTradeSelector1.RefreshSelection();
            }
            else
            {
                // The bool argument takes AddNewsItems' bool path, which only sets newsSubscriber
                // to null and adds nothing.
                AddNewsItems(false);
                RouteType = "ROUTE_NONE";
                quickTable.removeAll();
            }
        }

        /// <summary>
        /// Opens every selected row. Items in the new format load asynchronously, and the others
        /// open at once.
        /// </summary>
        private void miViewNews_Click(Object sender, System.EventArgs e)
        {
            foreach(NewsItem row in quickTable.SelectedRows)
            {
                if (row.News != null && row.News.IsNewsInNewFormat())
                {
                    NewsRequests.LoadArticle(row.News, new NewsRequests.Callbacks.CompletedHandler(this.OnNewsFormatReceived));
                }
                else
                {
                    showNews(row.News, null);
                }
            }
        }

        /// <summary>
        /// Removes the selected rows from the local table only, by their item ids.
        /// </summary>
        public virtual void removeSelected(object sender, EventArgs e)
        {
            if(quickTable != null)
            {
                IEnumerator enumerator = quickTable.SelectedRows.GetEnumerator();
				while (enumerator.MoveNext())
				{
					GridItem row = (GridItem)enumerator.Current;
					if (row != null)
					{
						quickTable.remove(row.ItemId);
					}
				}
            }
        }

        /// <summary>
        /// Runs only when connected and quotes are enabled. Searching is set around the base
        /// populate and the selector refresh, so a reload cancelled during this time is restarted
        /// by the selector handler. Afterwards the route list is rebuilt, and bFlagSubscriber makes
        /// the next Dow Jones refresh clear the table and send a new request.
        /// </summary>
        public override void populate()
        {
            if (panelState != PanelState.Connected)
                return;
            if (!AppContext2.AppContext.CurrentUser().FunctionAccess.isQuoteEnabled())
                return;


            lastPopulationState = SearchState.Searching;

            base.populate();

            if(newTradeSelector1 != null)
			{
				newTradeSelector1.RefreshSelection();
			}
            
            isPopulated = true;

            updateNewsRoutes();

            bFlagSubscriber = true;
            lastPopulationState = SearchState.Idle;
        }

        /// <summary>
        /// Обновляет список маршрутов новостей на панели
        /// </summary>
        private void updateNewsRoutes()
        {
            // Rebuilds the combo as ROUTE_ALL, each route, then ROUTE_NONE. A saved value that is
            // a listed route, ROUTE_ALL or ROUTE_NONE is selected again. Otherwise the single
            // route is chosen when there is exactly one, else ROUTE_NONE. For example, with routes
            // A and B and a saved value C, ROUTE_NONE is chosen. With only A, A is chosen and the
            // route panel is hidden because there is no other choice.
            List<string> rt = app.FunctionAccess.DCache.NewsSubscribers.getNewsRoutes();

            if (!IsDowJones && rt.Count != 0)
            {
                // A value saved from settings wins. Only when none is saved is the current
                // selection kept across the rebuild.
                if (lastRouteType == null && comboBoxRoute.SelectedItem != null)
                    lastRouteType =
                        ((Utils.ComboItem)comboBoxRoute.SelectedItem).value.ToString();

                comboBoxRoute.Items.Clear();

                comboBoxRoute.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.News.ROUTE_ALL"), "ROUTE_ALL"));
                for (int i = 0; i < rt.Count; i++)
                {
                    comboBoxRoute.Items.Add(new Utils.ComboItem(rt[i], rt[i]));
                }
                comboBoxRoute.Items.Add(new Utils.ComboItem(Localizer.GetString("panel.News.ROUTE_NONE"), "ROUTE_NONE"));

                if ((lastRouteType == null || !rt.Contains(lastRouteType))
                    && lastRouteType != "ROUTE_NONE" && lastRouteType != "ROUTE_ALL")
                {
                    if (rt.Count == 1)
                    {
                        ComboHelper.SelectByValue(this.comboBoxRoute, rt[0]);
                    }
                    else
                    {
                        ComboHelper.SelectByValue(this.comboBoxRoute, "ROUTE_NONE");
                    }
                }
                else
                {
                    if (lastRouteType != null)
                    {
                        ComboHelper.SelectByValue(this.comboBoxRoute, lastRouteType);
                    }
                }

                // The saved value applies to a single rebuild.
                lastRouteType = null;

                panelRoute.Visible = !(rt.Count == 1);
            }
            else
            {
                // Dow Jones mode, or no routes at all, leaves the panel unsubscribed with the
                // route selector hidden.
                RouteType = "ROUTE_NONE";
                panelRoute.Visible = false;
            }


            ToolTipHelper.ToolTipService().setHelpIndex(comboBoxRoute,
                Localizer.GetString("panel.News.comboBoxRoute.ToolTip"), false, false);

            // In WinForms docking, the front-most control is laid out last. Bringing the
            // fill-docked selector to the front makes it take the space left beside panelRoute.
            this.newTradeSelector1.BringToFront();
        }

        #endregion

        /// <summary>
        /// The news table never shows lots, whatever the argument. The argument is still passed to
        /// the base.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            if (quickTable == null)
                return;
            quickTable.showLots(false);
            base.UpdateSettings(showLots);
        }

        /// <summary>
        /// Dow Jones refresh. It does nothing until selectionParams exists. A new request is sent
        /// when bFlagSubscriber is set, clearing the table first. Outside range mode, one is also
        /// sent when at least 10000 ms have passed since the last request started and that request
        /// has completed. For example, with a start at 12:00:00, a call at 12:00:11 after
        /// completion sends again without clearing.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            
            if (selectionParams != null)
            {
                bool isRangeMode = false;
                if (selectionParams.ContainsKey("range_mode"))
                {
                    isRangeMode = (bool)selectionParams["range_mode"];
                }

                bool clearNews = false;
                // clearNews is taken from the flag before the flag is reset below.
                if (bFlagSubscriber)
                {
                    clearNews = true;
                }

                TimeSpan timeSpentsMs = Utils.fromServerDateTime() - timeStartJones;

                if (bFlagSubscriber || (!isRangeMode && timeSpentsMs.TotalMilliseconds >= 10000 && (isDowJoneStart == null || isDowJoneStart.IsCompleted())))
                {
                    if (!isRangeMode)
                    {
                        // Outside range mode, the end date moves to the current server date on
                        // each refresh.
                        selectionParams["toDateDow"] = Utils.fromServerDate();
                    }
                   
                    bFlagSubscriber = false;

                    defaultSubscribeToDowJones(selectionParams, clearNews);
                }               
            }
        }

        /// <summary>
        /// Opens news still pending from a row selection once the seconds part of the time since
        /// the selection reaches 1, then clears it so it opens only once.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();

            TimeSpan sinceSelection = Utils.fromServerDateTime() - lastRowSelectTime;
            if (lastNews != null && sinceSelection.Seconds >= 1)
            {
                showNews(lastNews, null);
                lastNews = null;
            }
        }

        /// <summary>
        /// Adds the view, remove and clear-all menu items before the popup is built. Their Name
        /// values are the keys preparePopup looks up. It then creates the table with a 10000-row
        /// limit and a loading indicator over it, and attaches the handlers that Dispose later
        /// detaches. The search control is set up in panelTop before panelRoute and the selector
        /// are added.
        /// </summary>
        public override void jbInit()
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(Localizer.GetString("panel.News.menu.view"));
            menuItem.Click += new EventHandler(miViewNews_Click);
            menuItem.Name = "panel.News.menu.view";
            menuItem.Tag = "panel.News.menu.view";
            toolStrip.Items.Add(menuItem);

            menuItem = new ToolStripMenuItem(Localizer.GetString("panel.News.menu.remove"));
            menuItem.Name = "panel.News.menu.remove";
            menuItem.Tag = "panel.News.menu.remove";
            menuItem.Click += new EventHandler(removeSelected);
            toolStrip.Items.Add(menuItem);

            menuItem = new ToolStripMenuItem(Localizer.GetString("panel.News.menu.ClearAll"));
            menuItem.Name = "panel.News.menu.ClearAll";
            menuItem.Tag = "panel.News.menu.ClearAll";
            menuItem.Click += new EventHandler(clickClearall);
            toolStrip.Items.Add(menuItem);

            BuildPopupMenu(true);

            quickTable = new QuickTable2();
            quickTable.init(new NewsItem(), this);
            quickTable.Dock = DockStyle.Fill;
            quickTable.maxRows = 10000;
            quickTable.SelectionMode = SelectionKind.MultiRow;
            quickTable.AllowSort = true;
            quickTable.FrozenColumnCount = 0;
            quickTable.ShowRowHeaders = false;
            quickTable.FullRowSelect = true;
            quickTable.AllowEdit = false;
            quickTable.AutoResizeColumns = true;
            quickTable.ShowTotals = false;
            quickTable.PopupMenu = toolStrip;
            quickTable.HighlightNewRows = true;
            quickTable.AllowTotal = false;
            this.Controls.Add(quickTable);

            // The indicator is started by the reload handler and stopped when results arrive, when
            // a search is cancelled, or when the period is inverted.
            loadingIndicator = new LoadingIndicator(quickTable);

            ResizePanel(794, 350);
            CenterOnOwner();
            ProcessHotkeysMenu();

            quickTable.MouseDoubleClick += new MouseEventHandler(HandleTableDoubleClick);
            quickTable.RowsEnter += new EventHandler(quickTable_RowGotFocus);
            quickTable.AfterButton += new QuickTable2.CellButtonHandler(quickTable_AfterButton);
            quickTable.AmountFormatter = new QuickTable2.AmountFormatterHandler(SetAmountText);
            quickTable.CellClicked += new CellClickHandler(quickTable_CellClicked);

            newTradeSelector1.AttachHost(null);
            if (!newsSearchAllowed)
            {
                newTradeSelector1.Visible = false;
            }

            // Bringing the fill-docked table to the front lays it out after the top bar, so it
            // fills the space below.
            quickTable.BringToFront();
            InitializeSearchControl(null, panelTop);
            panelTop.Controls.Add(panelRoute);
            panelTop.Controls.Add(newTradeSelector1);
        }

        #region News

        /// <summary>
        /// Requests the body of a record from the vendor connection. The content is read from the
        /// request right after sending, and its "content" JSON field, converted for display,
        /// becomes the record's body. With no cache or connection, nothing is sent.
        /// </summary>
        public static void FetchNewsContent(NewsRecord item)
        {
            NewsContentRequest request = new NewsContentRequest();
            request.SetNewsId(item.getItemId());
            item.DataCache?.GetVendorConnection()?.SendMessageToVendor(request);

            string content = "";
            if (!string.IsNullOrEmpty(request.GetContent()))
            {
                content = request.GetContent();
            }
            if (content != null)
            {
                item.SetBody(TextConverter.ToDisplayText(JsonTools.JsonHelper.GetValue(content, "content")));
            }
        }

        /// <summary>
        /// Opens a record. An empty body is fetched first, and any failure while fetching is
        /// ignored so the record still opens. A well-formed Url is the link. Otherwise the trimmed
        /// body is used, or the headline when the body is empty. Records in the old format open the
        /// normalized link. Records in the new format navigate a browser panel to the body instead.
        /// </summary>
        private static void showNews(NewsRecord item, BrowserPanel browser)
        {
            try
            {
                if (item.GetBody() == "")
                {
                    FetchNewsContent(item);
                }
            }
            catch
            {
            }

            string link = "";
            if (!string.IsNullOrEmpty(item.Url) && Uri.IsWellFormedUriString(item.Url, UriKind.RelativeOrAbsolute))
            {
                link = item.Url;
            }
            else
            {
                link = string.IsNullOrEmpty(item.GetBody()) ? item.GetHeadline().Trim() : item.GetBody().Trim();
            }
            link = Utils.normalizeLink(link);

            if (!item.IsNewsInNewFormat())
            {
                BrowserPanel.OpenUrl(link);
                return;
            }

            try
            {
                // Every caller in this class passes null, so a new browser panel is opened each
                // time.
                if (browser == null)
                {
                    browser = PanelFactory.WindowManager.OpenBrowserPanel(true, true);
                }
                browser.NavigateTo(item.GetBody().Trim());
            }
            catch (Exception e)
            {
                Utils.logException(e);
            }
        }

        /// <summary>
        /// Public entry that always opens in a new browser panel.
        /// </summary>
        public static void showNews(NewsRecord item)
        {
            showNews(item, null);
        }

        /// <summary>
        /// Подписывает на новости Дов Джонса.
        /// </summary>
        /// <param name="paramsDowJones">Параметры запроса.</param>
        /// <param name="isClear">Очистить таблицу перед запросом.</param>
        private void defaultSubscribeToDowJones(System.Collections.Hashtable paramsDowJones, bool isClear)
        {
            // Records the start time used by the 10-second check in RecalculateTotal and aborts
            // any pending request so only one is outstanding. It clears the table on request, then
            // stores the new request handle. Errors are logged.
            try
            {
                if (paramsDowJones == null)
                    return;

                timeStartJones = Utils.fromServerDateTime();

                if(isDowJoneStart!=null)
                {
                    isDowJoneStart.Abort();
                }

                if(isClear)
                {
                    clickClearall(null, null);
                }

                isDowJoneStart = NewsRequests.SubscribeToDowJones(paramsDowJones, new NewsRequests.Callbacks.CompletedHandler(OnSubscribeToDowJones));
            }
            catch (System.Exception e)
            {
                Utils.logException(e);
            }
        }

        /// <summary>
        /// Вызывается при удачной подписке на новости Dow Jones. Добавляет новости в сведение.
        /// </summary>
        /// <param name="obj">Таблица с новостями.</param>
        private void OnSubscribeToDowJones(object obj)
        {
            // Callback of a Dow Jones request. Only a non-empty List of NewsRecord adds rows,
            // while a string, null or empty list adds none. Rows are added through AddNewsItems,
            // which moves them to the UI thread.
            try
            {
                if (quickTable == null)
                    return;

                if (!(obj is System.String) && (obj != null) && ((obj as List<NewsRecord>).Count > 0))
                {
                    List<NewsRecord> news = (List<NewsRecord>)obj;
                    if (quickTable != null)
                    {
                        AddNewsItems(news);
                    }

                }
                // Passing true takes AddNewsItems' bool path, which adds nothing.
                if (newsSubscriber == null)
                    AddNewsItems(true);

            }
            catch (Exception ex)
            {
                Utils.logException(ex);
            }
        }

        /// <summary>
        /// Article callback that may arrive on another thread. It re-posts itself to the UI thread
        /// through the selector, then opens the record.
        /// </summary>
        private void OnNewsFormatReceived(Object obj)
        {
            if (newTradeSelector1.InvokeRequired)
            {
                newTradeSelector1.BeginInvoke(new System.Threading.WaitCallback(OnNewsFormatReceived), new object[] { obj });
                return;
            }
            NewsRecord news = obj as NewsRecord;
            if (news != null)
            {
                lastNews = null;
                showNews(news, null);
            }
        }

        /// <summary>
        /// Запрашивает новости с определенной даты
        /// </summary>
        void newTradeSelector1_NewTradeContract_Event(DateTime startTime, DateTime endTime, Hashtable par)
        {
            // A reload while a regular search runs cancels it. Outside populate nothing more
            // happens, so a second click only stops the search. During populate the handler calls
            // itself once more, now finding no worker, and starts a fresh search. Without a route
            // there is nothing to search.
            if (!IsDowJones)
            {
                if (newsSubscriber != null)
                {
                    loadingIndicator.stopAnimation();
                    newsSubscriber.Abort();
                    newsSubscriber = null;
                    AddNewsItems(false);
                    if (lastPopulationState == SearchState.Searching)
                        newTradeSelector1_NewTradeContract_Event(startTime, endTime, par);
                    return;
                }

                if (RouteType == "ROUTE_NONE" || RouteType == null)
                    return;

                loadingIndicator.startAnimation();

                clickClearall(null, null);

                // An inverted period is ignored after the table has already been cleared, so the
                // table stays empty and the indicator is stopped again.
                if (startTime <= endTime)
                {
                    par["fromDate"] = startTime;
                    par["toDate"] = endTime;
                    // The search runs off the UI thread, and its worker is kept so a later reload
                    // can cancel it.
                    newsSubscriber = ThreadPoolHelper.RunAsync(new WaitCallback(this.RunSearchInBackground), par);
                }
                else
                {
                    loadingIndicator.stopAnimation();
                }
            }
            else
            {
                // Dow Jones mode only stores the period and parameters. RecalculateTotal sends the
                // request because bFlagSubscriber is raised.
                par["fromDateDow"] = startTime;
                par["toDateDow"] = endTime;
                selectionParams = par;
                bFlagSubscriber = true;
            }
        }

        /// <summary>
        /// Runs on a worker with the dates placed in the table by the reload handler. It asks the
        /// reference depository for news in that period filtered by the route id, and results
        /// arrive in AddNewsItems.
        /// </summary>
        public void RunSearchInBackground(Object obj)
        {
            Hashtable pars = (Hashtable)obj;

            DateTime fromDate = (DateTime)pars["fromDate"];
            DateTime toDate = (DateTime)pars["toDate"];

            // The subscription is read once, so one route id is used for the whole request.
            NewsSubscription subscriber = CreatedNewsSubscriber;

            NewsFilters.NewsRouteCondition conditions = new NewsFilters.NewsRouteCondition(subscriber?.RouteId);

            app.FunctionAccess.getReferenceDepositary().RequestNews(fromDate, toDate, new WaitCallback(AddNewsItems), conditions);
        }

        /// <summary>
        /// Action is invoked when news are ready and arrived to panel from provider
        /// </summary>
        /// <param name="obj">news</param>
        public void AddNewsItems(Object obj)
        {
            if(obj is bool)
            {
                newsSubscriber = null;
            }
            if (quickTable == null) return;

            List<NewsRecord> news = obj as System.Collections.Generic.List<NewsRecord>;

            if(news == null)
            {
                if (newTradeSelector1.InvokeRequired)
                {
                    newTradeSelector1.BeginInvoke(new System.Threading.WaitCallback(AddNewsItems), new object[] { obj });
                    return;
                }                
                return;
            }

            if (newTradeSelector1.InvokeRequired)
            {
                newTradeSelector1.BeginInvoke(new System.Threading.WaitCallback(AddNewsItems), new object[] { obj });
                return;
            }

            try
            {
                try
                {
                    // Table updates are suspended while the batch is added and always resumed in
                    // finally, even when adding a row throws.
                    quickTable.suspended = true;
                    for (int i = 0; i < news.Count; ++i)
                        addNewsRow(news[i]);
                }
                catch (Exception e)
                {
                    Utils.logException(e);
                }
                finally
                {
                    quickTable.suspended = false;
                }
            }
            catch
            {
            }
            loadingIndicator.stopAnimation();
        }
        #endregion
        #region XmlProp
        /// <summary>
        /// Возвращает, или устанавливает свойства таблицы в виде XML-элемента.
        /// </summary>
        public override XmlElement XmlSettings
        {
            // The saved name attribute is replaced with ToString, so stored settings tell the two
            // modes apart. The base element must already carry a name attribute.
            get
            {
                XmlElement elt			= base.XmlSettings;
                elt.Attributes["name"].Value = ToString();
                return elt;
            }
            set
            {
                base.XmlSettings = value;
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// получает свойства для передачи в диалог настроек.
        /// </summary>
        /// <returns>свойтсва для диалога настроек..</returns>
        public override System.Collections.ArrayList Properties
        {
            // Adds the row limit, the selected route (ROUTE_NONE when nothing is selected) and the
            // selector's own properties to the settings dialog list.
            get
            {
                System.Collections.ArrayList basePanelProperties = base.Properties;
                basePanelProperties.Add(new DynProperty("max rows in table", quickTable.maxRows, 0, "property.General"));
                basePanelProperties.Add(new DynProperty("NewsRoute", (comboBoxRoute.SelectedItem != null ? ((Utils.ComboItem)comboBoxRoute.SelectedItem).value.ToString() : "ROUTE_NONE"), 3, "property.General"));
                if(newTradeSelector1 != null)
                    basePanelProperties.AddRange(newTradeSelector1.BuildPropertyList());

                return basePanelProperties;
            }
        }

        /// <summary>
        /// используется для установки свойства в диалоге настроек.
        /// </summary>
        /// <param name="properties">список свойств диалога настроек.</param>
        public override void callBack(System.Collections.ArrayList properties)
        {
            // The row limit applies at once. The route is only stored in lastRouteType and
            // selected the next time updateNewsRoutes rebuilds the combo. Any exception is
            // swallowed, so a failure on one property skips the ones after it.
            base.callBack(properties);
            try
            {

                DynProperty prop = DynProperty.FindProperty(properties, "max rows in table");
                if (prop != null)
                {
                    quickTable.maxRows = (int)prop.Value;
                }

                prop = DynProperty.FindProperty(properties, "NewsRoute");
                if (prop != null)
                {
                    lastRouteType = prop.Value.ToString();
                }

                if(newTradeSelector1 != null)
                    newTradeSelector1.ApplyProperties(properties);
            }
            catch
            {
            }
        }
        #endregion
        #region Override

        /// <summary>
        /// Идентификация.
        /// </summary>
        /// <returns>Идентификация.</returns>
		public override string ToString()
		{
            // Identifier used as the saved XML name. It differs between regular and Dow Jones
            // panels.
            if (!IsDowJones)
                return "NEWSPANEL";
            else
                return "DOWJONES_NEWS_PANEL";
		}

        #endregion
    }
}
