using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Common;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.Reports;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Accounts;
using App.Panels;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using StatementData;
using Thread = System.Threading.Thread;
using Condition2 = OrderTypes.Condition;

namespace Positions
{
	[ScreenName("StatementPanel")]
    internal partial class StatementPanel : ApplicationPanelBase
	{
        public override String PanelHeader
        {
            get
            {
                return Charting.Localization2.Translate("Externalpanels.StatementReportPanel.Header");
            }
        }
        #region Constructors and fields
        public StatementPanel(Charting.AppContext app)
            : base(app, false)
        {
            TopLevel = false;
            PositionStore = new QuickTable();
            PositionStore.BindTable(new StatementItem(global::Charting.AppContext.Instance.GetSettings()),this);
            PositionStore.BulkInsertMode= true;
            PositionStore.ColoringRowsEnabled = false;
            PositionStore.AutoSizeColumns = true;
            PositionStore.LinkedToolBar = PopupMenu;
            PositionStore.Dock = DockStyle.Fill;
            // Sets the default sort column by index. It depends on the column order of
            // StatementItem.
            PositionStore.SortColumnIndex2 = 12;

            Controls.Add(PositionStore);

            // Columns are collected and sorted again after the menus are built further down.
            PositionStore.CollectUpdateColumns();
            PositionStore.SortColumns();

            _waitingControler = new WaitingController(PositionStore);
            __ShowHotkeysPanel = new Panel()
            {
                Dock = DockStyle.Top,
                Height = 26,
                Visible = true
            };
            // Setup search control start
            _searcher = new NewTradeSelector(false,true){ Dock = DockStyle.Top };
            _searcher.ReloadRequested += UpdateInterval;
            __ShowHotkeysPanel.Controls.Add(_searcher);
            Controls.Add(__ShowHotkeysPanel);

            _searcher.AttachToHost(null);
            InitializeSearchControl(null, _searcher);

            _btnRefresh = new AdvancedButton();
            _btnRefresh.ImageAlign = ContentAlignment.MiddleCenter;
            _btnRefresh.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            _btnRefresh.Width = 25;
            _btnRefresh.Name = "refreshAllChartsButton";
            _btnRefresh.Click += _btnRefresh_Click;
            _btnRefresh.Location = new Point(350, 0);
            _btnRefresh.BringToFront();
            _searcher.Controls.Add(_btnRefresh);
            UpdateRefreshButtonLocationOnNeed();
            ShowToolBar = true;

            _viewMenu = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.View"));
            _viewMenu.Tag = "panel.positions.menu.View";
            PopupMenu.Items.Add(_viewMenu);
            _showTotalsMenu = new ToolStripMenuItem(Charting.Localization2.Translate("panel.positions.menu.ShowTotals"));
            _showTotalsMenu.Tag = "panel.positions.menu.ShowTotals";
            _showTotalsMenu.Click += ClickShowTotalMenuPoint;
            _viewMenu.DropDownItems.Add(_showTotalsMenu);
            
            PositionStore.CollectUpdateColumns();
            PositionStore.SortColumns();

            // This is set before the popup and hotkey menus are built. The totals check mark then
            // copies the table's current AllowReorder state.
            _finishSetup = true;
            BuildPopupMenu(true);
            ProcessHotkeysMenu();
            // The totals toggle is stored as PositionStore.AllowReorder. This check mark and
            // ClickShowTotalMenuPoint both read and flip that flag.
            _showTotalsMenu.Checked = PositionStore.AllowReorder;
            ThemeChanged();
            Localize();
        }
        private void UpdateRefreshButtonLocationOnNeed()
        {
            // The constructor and populate can call this before the button exists.
            if (_btnRefresh == null)
                return;

            int w1 = _searcher.ajss.Width;
            int w2 = _searcher.RangePicker.Width;

            // The button sits to the right of the start/end control. When the series control is
            // shown, the range picker width is added as well, for example 120 + 90 + 8 = 218.
            if (!_searcher.ajst.Visible)
                _btnRefresh.Location = new Point(w1+4, _searcher.ajss.Location.Y);
            else 
                _btnRefresh.Location = new Point(w1 + w2+8, _searcher.ajss.Location.Y);
            
            _btnRefresh.BringToFront();
        }
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // The searcher visibility follows the toolbar only after the toolbar is
                // initialised. The search control is set up again on every assignment either way.
                if (_toolBarInitialized)
                    _searcher.Visible = base.ShowToolBar = value;

                SetUpSearchControl(null, ShowToolBar ? (Control)_searcher : null,false);
            }
        }

        #region Toolbar buttons

        protected override bool AllowPrintMenuPoint
        {
            get { return true; }
        }
        #endregion
        #endregion
        #region Interface implementations

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (_searcher != null)
                _searcher.ThemeChanged();
            _waitingControler?.ThemeChanged();
            if (_btnRefresh != null)
            {
                Theme th = AppContext2.Instance.ThemeColors;
                AdvancedControls.ButtonStyleMap _btnRefreshStyleSettings = AdvancedControls.ButtonStyleMap.CreateStyleSettingsForStyle(AdvancedButtonStyle.ToolBar);
                Bitmap bmpNormal = th.GetBitmap("common_icons.icon_refresh.png", false);
                Bitmap bmpDisabled = th.GetBitmap("common_icons.icon_refresh_disabled.png", false);
                Bitmap bmpHover = th.GetBitmap("common_icons.icon_refresh_hover.png", false);
                _btnRefreshStyleSettings.SetBaseImages(bmpNormal, bmpHover, bmpHover, bmpDisabled);
                _btnRefresh.ApplyStyles(_btnRefreshStyleSettings);
            }
        }

        public override void Localize()
        {
            base.Localize();
            _searcher?.RefreshCaptions();
            if (_btnRefresh != null)
            {
                _btnRefresh.Tooltip= Charting.Localization2.Translate("Externalpanels.StatementReportPanel.Button.Refresh.Tooltip");
            }

            noDataString = Charting.Localization2.Translate("Externalpanels.StatementReportPanel.Table.NoData");
        }
       
        public override void ReInitialize()
        {
            base.ReInitialize();
            SetUpSearchControl(null,_searcher,false);
        }
        #endregion
        #region Destroy, dispose
        public override void destroy()
        {
            if (_searcher != null)
            {
                // Unsubscribe before disposing so a late range event cannot start a load on a
                // destroyed panel.
                _searcher.ReloadRequested -= UpdateInterval;
            }
            _searcher?.DetachFromHost();
            _searcher?.Dispose();
            _searcher = null;

            _viewMenu?.DropDownItems?.Clear();
            _viewMenu = null;

            if (StatementsLoader != null)
            {
                StatementsLoader.Abort();
                StatementsLoader = null;
            }
            ((Component)_waitingControler)?.Dispose();
            _waitingControler = null;
            
            base.destroy();
        }
        public override void populate()
        {
            base.populate();
            _searcher?.RefreshSelection();
            UpdateRefreshButtonLocationOnNeed();
        }
        #endregion
        #region Events and delegates
        void UpdateInterval(DateRangeChangedArgs prms)
        {
            UpdateInterval(prms.StartTime, prms.EndTime, prms.CancelOnly);
        }
        void UpdateInterval(DateTime startTime, DateTime endTime,bool allowCancel)
        {
            UpdateRefreshButtonLocationOnNeed();
            // The range is kept so the refresh button can repeat the last request. Both values
            // stay DateTime.MinValue until the first range change, and refresh does nothing until
            // then.
            _lastStartTime = startTime;
            _lastEndTime = endTime;

            // Only one load runs at a time. A pending load is aborted and reported as finished
            // with false, so the loader reference is cleared without rebuilding groups. When
            // allowCancel is set, a second request while loading acts as a cancel and starts
            // nothing new.
            if (StatementsLoader != null)
            {
                _waitingControler.Stop();
                StatementsLoader.Abort();
                StatementsLoader = null;
                OnStatementsLoaded(false);
                if (allowCancel)
                    return;
            }
            _waitingControler.Start();

            // Rows are cleared before the new load starts, so results from the previous range
            // never mix with the new ones.
            clickClearall(null, null);

            // The range is passed as an object array. LoadInBackground uses that shape to choose
            // the period query; any other argument loads every report.
            object p = new object[] { startTime, endTime };
            StatementsLoader = ThreadPool2.StartThread(new WaitCallback(LoadInBackground), p);
        }
        public void OnStatementsLoaded(object obj)
        {
            // This callback gets two kinds of argument: a list of reports from the loader, or a
            // bool completion flag. Both kinds are marshalled to the UI thread here.
            List<StatementReport> statements = obj as List<StatementReport>;
            if (statements == null)
            {
                // The check goes through _searcher, so after destroy sets it to null the flag is
                // handled on the calling thread.
                if (_searcher != null && _searcher.InvokeRequired)
                {
                    _searcher.BeginInvoke(new WaitCallback(OnStatementsLoaded), new object[] { obj });
                    return;
                }

                if (obj is bool)
                {
                
                  // True means a full load has finished and groups are rebuilt. False comes from
                  // an aborted load and only clears the loader reference.
                  if (obj is bool && (bool)obj)
                            PositionStore.RebuildGroups(null);
                        StatementsLoader = null;
                	
                }

                return;
            }

            if (_searcher != null && _searcher.InvokeRequired)
            {
                _searcher.BeginInvoke(new WaitCallback(OnStatementsLoaded), new object[] { obj });
                return;
            }
            if (_waitingControler == null)
                return;

            // An empty result stops the indicator but keeps existing rows. The no-data message
            // appears only when the table has no rows at all.
            if (statements.Count==0)
            {
                _waitingControler.Stop();
                PositionStore.EmptyText = PositionStore.Rows.Count == 0 ? noDataString : null;
            }
            else
            {
                // Bulk mode is switched on and off around each single insert. Live updating stays
                // on for the whole batch and is switched off before the one repaint and group
                // rebuild.
                PositionStore.IsLiveUpdating = true;
                for (int i = 0; i < statements.Count; i++)
                {
                    PositionStore.BulkInsertMode = true;
                    InsertReport(statements[i]);
                    PositionStore.BulkInsertMode = false;
                }
                PositionStore.IsLiveUpdating= false;
                PositionStore.RequestRepaint();
              PositionStore.RebuildGroups(null);
                _waitingControler.Stop();
                PositionStore.EmptyText = PositionStore.Rows.Count == 0 ? noDataString : null;
            }
        }
        public  void LoadInBackground(object obj)
        {
            if (obj is object[])
            {
                object[] prms = (object[])obj;
                List<StatementReport> statements = StatementReport.LoadForPeriod((DateTime) prms[0], (DateTime) prms[1]);

                    OnStatementsLoaded(statements);
                    OnStatementsLoaded(false);

            }
            else
            {
                List<StatementReport> statements = StatementReport.LoadAll();
              
                    // The full load sends the list first and then true. The flag clears
                    // StatementsLoader on the UI thread and rebuilds groups; the period load sends
                    // the list and then false.
                    OnStatementsLoaded(statements);
                    OnStatementsLoaded(true);

            }
        }
        void _btnRefresh_Click(object sender, EventArgs e)
        {
            // Refresh needs a range from an earlier ReloadRequested event; without one there is
            // nothing to reload.
            if (_lastStartTime == DateTime.MinValue || _lastEndTime == DateTime.MinValue)
                return;
           PositionStore.ResetRows();
            // allowCancel is false, so a refresh while loading aborts the old load and still
            // starts a new one.
            UpdateInterval(_lastStartTime, _lastEndTime,false);
        }
        void InsertReport(StatementReport statement)
        {
            // Each report gets its own row item. GetOrCreateRow must run before ApplyValueToCell
            // so the item has a row to write to.
            StatementItem panel = new StatementItem(statement, Core.GetSettings());
            PositionStore.GetOrCreateRow(panel);
            panel.ApplyValueToCell();
        }
        void ClickShowTotalMenuPoint(object sender, EventArgs e)
        {

            PositionStore.AllowReorder=!PositionStore.AllowReorder;
        }
        #endregion
        #region ITerminalPanel members implementation
        public override string ToString()
        {
            return "NAME_STATEMENT_PANEL";
        }
        #endregion
        #region Toolbar context menu
        public override void preparePopup()
        {
            base.preparePopup();
            
            _showTotalsMenu.Checked = PositionStore.AllowReorder;
        }
        #endregion
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            if (PositionStore != null)
            {
                PositionStore.UpdateAllItems(false);
            }
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            UpdateItemsAsync();
              
        }
        public override void AccountLinking_In(System.Collections.Generic.List<Account> accounts, ApplicationPanelBase app = null)
        {
        	
            base.AccountLinking_In(accounts, app);

            List<Condition2> acc = BuildAccountFilters(accounts, 0);
            
            // A null filter list is applied as well. An empty list is skipped and leaves the
            // current filter as it is.
            if (acc== null || acc.Count>0)
            PositionStore.ApplyFilter(acc, false, true);
            
        }
    }
}
