/*
 * Shows trading signals from the session quote cache as a scrolling list of controls, newest
 * SignalTime first. The constructor subscribes to the cache's add, update and remove events and
 * hooks GuiTick6, which keeps signal lifetimes and the risk disclosure current. ShowPanel creates
 * at most one shared instance, held in m_panel until the panel closes. Cache handlers pass their
 * list changes through RunOnUiThread. UpdateEmptyState switches between the no-data panel and the
 * content panel, where a risk disclosure control appears when a strategy subscription has no
 * ideas.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AccountLookup;
using App.Panels;
using Bindings2;
using cl;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.TradingIdeas;
using com.TalnoNor.Trading.util;
using KAkB;
using OrderEntry2;
using Resources;
using RssManagement;
using Screens;
using LorbeVik.Cache.Instruments;
using TradingIdeas2;
using Task = System.Threading.Tasks.Task;
using Items;
using TradingIdeasCache = TradingIdeas.TradingIdeaCache;

namespace TradingIdeas
{
    internal partial class TradingIdeasPanelV2 : SlidingPanel
    {
        public TradingIdeasPanelV2(Charting.AppContext app)
            : base(app)
        {
            InitializeComponent();

            // Keeps the cache this panel subscribed to, so UpdateCacheOnSetInstrumentChange and
            // Dispose unsubscribe from that same object.
            cache = global::Charting.UserSession.Current.DCache.quoteCache;
            subscribeToCache(cache);

            // Calls UpdateTotal on every GuiTick6; Dispose detaches it.
            MainForm.Instance.GuiTick6 += UpdateTotal;
            UpdateRiskDisclosure();

            ThemeChanged();
            Localize();
            IsInitialized = false;

            SetPanelPadding(new Padding(0, PanelPadding.Top, 1, 1));
        }

        #region properties
        public override int CaptionWidth
        {
            // 335 matches the list's minimum width and the panel's maximum width set in
            // createSingletonInstance.
            get { return 335; }
        }
        #endregion

        #region init
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            var theme = AppContext2.Instance.ThemeColors;
            var colors = theme.Colors;
            BackColor = colors.AlertsManagerPanel_BackColor;
            _listControlUser?.ThemeChanged();
            tradingIdeaDetachedControl?.ThemeChanged();
            // Dims the no-data image to 38% opacity.
            if (tradingIdeasNoDataIcon != null)
                tradingIdeasNoDataIcon.Image = Utils.SetImageOpacity(theme.GetBitmap("common_icons.trading_ideas.png"), 0.38f);
        }

        public override void Localize()
        {
            base.Localize();
            _listControlUser?.Localize();
            tradingIdeaDetachedControl?.Localize();
            if (tradingIdeasNoDataIcon != null)
                tradingIdeasNoDataIcon.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.NoData.Text");
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Clearing the singleton lets the next ShowPanel call create a new panel.
            m_panel = null;
        }
        #endregion

        #region helper
        public override string ToString()
        {
            return "TRADING_IDEAS_PANEL_V2";
        }

        public override string PanelHeader
        {
            get { return Charting.Localization2.Translate("panel.tradingIdeasV2"); }
        }
        #endregion

        #region population
        /// <summary>
        /// Re-subscribes to the current cache before rebuilding, so events from a replaced cache
        /// are dropped. populateAsync is not awaited: it runs synchronously up to its first await,
        /// so the RefreshList here may run before every item is added. populateAsync therefore
        /// calls RefreshList again when it finishes.
        /// </summary>
        public override void populate()
        {
            base.populate();
            UpdateCacheOnSetInstrumentChange();
            populateAsync(true);
            RefreshList();
        }

        /// <summary>
        /// Clears the list, then walks the signals newest first. A signal without an instrument is
        /// resolved first, and it is skipped if it still has none. When addToCarouselControl is
        /// true, each added control is also passed to ShowCarouselItem.
        /// </summary>
        private async Task populateAsync(bool addToCarouselControl)
        {
            _listControlUser.RemoveAllItems();
            Refresh();
            var trandingIdeas = global::Charting.UserSession.Current.DCache.quoteCache
                .Signals
                .OrderByDescending(x => x.SignalTime);
            foreach (var tradingIdea in trandingIdeas)
            {
                var ideaControl = new TradingIdeaControl(_listControlUser, application);
                ideaControl.Idea = tradingIdea;

                if (tradingIdea.Instrument == null)
                    await tradingIdea.ResolveInstrument();

                if (tradingIdea.Instrument != null)
                {
                    _listControlUser.AddItem(ideaControl);
                    if (addToCarouselControl)
                        _listControlUser.ShowCarouselItem(ideaControl);
                }
            }
            RefreshList();
        }
        #endregion

        #region events
        /// <summary>
        /// On each tick, refreshes every item's lifetime display and rechecks whether the risk
        /// disclosure should show.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            for (var i = 0; i < _listControlUser.ItemCount; i++)
            {
                _listControlUser[i].UpdateLifeTime();
            }
            UpdateRiskDisclosure();
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
            for (int i = 0; i < _listControlUser.ItemCount; i++)
            {
                _listControlUser[i].RefreshGraphics();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (tradingIdeaDetachedControl == null)
            {
                return;
            }
            // Keeps the disclosure control as wide as the panel.
            tradingIdeaDetachedControl.Width = this.Width;
        }
        #endregion population

        #region panning
        internal override void UpdatePadding()
        {
            base.UpdatePadding();
            SetPanelPadding(new Padding(5, PanelPadding.Top, 5, PanelPadding.Bottom));
        }
        #endregion panning

        #region with panning

        protected override void OnDeactivate(EventArgs e)
        {
            // Skips base deactivation while the account lookup form is owned by this panel, or
            // when TotalPanel.CloseContextMenuOnMouseLeave is off.
            if (AccountLookupComboBox<Account>.AccountLookupForm.Instance.Owner == this || !TotalPanel.CloseContextMenuOnMouseLeave)
                return;

            base.OnDeactivate(e);
        }

        public static void ShowPanel(Action closeCallback, StyledButtonBase button, Rectangle bounds, Form owner)
        {
            // A second call while a panel exists does nothing.
            if (m_panel != null)
                return;

            // Shrinks the bounds by 3 px at top and bottom; for example Y=100 and Height=600
            // become Y=103 and Height=594.
            bounds.Inflate(0, -3);
            createSingletonInstance(bounds);
            m_panel.Owner = owner;
            m_panel.ShowPanelAsync(closeCallback, button);
        }

        /// <summary>
        /// Invoke runs the action on the UI thread and blocks until it finishes; on the UI thread
        /// itself the action runs directly.
        /// </summary>
        public static void RunOnUiThread(Action action)
        {
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
                ComboBoxHelper.UiThreadControl.Invoke(action);
            else
                action();
        }


        public static T RunOnUiThread<T>(Func<T> action)
        {
            // Invoke returns object, so the delegate's result is cast back to T.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
                return (T)ComboBoxHelper.UiThreadControl.Invoke(action);
            return action();
        }


        /// <summary>
        /// Workspace layout stays suspended while the panel is built and sized. The width starts at
        /// 0 and is limited to 0..335 at the given height. SetSizeLimited runs again after
        /// UpdateItems, and m_panel is set only after everything else is done.
        /// </summary>
        private static void createSingletonInstance(Rectangle workspaceFormBounds)
        {
            TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;
            TradingIdeasPanelV2 panel = new TradingIdeasPanelV2(Charting.AppContext.Instance);
            panel.ShowInTaskbar = false;
            panel.IsInitializing = true;
            panel.SetPanelMode();
            panel.populate();

            if (!panel.HasSavedSettings)
            {
                // Defaults are saved only when no saved settings exist.
                panel.SaveDeafaultSettings(true);
            }

            panel.IsInitializing = false;
            panel.Location = new Point(workspaceFormBounds.X, workspaceFormBounds.Y);
            panel.SetDetachedSize(new Size(0, workspaceFormBounds.Height));
            panel.MinimumSize = new Size(0, workspaceFormBounds.Height);
            panel.MaximumSize = new Size(335, workspaceFormBounds.Height);
            panel.SetSizeLimited(0, workspaceFormBounds.Height);
            TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;
            panel.UpdateItems();
            panel.SetSizeLimited(0, workspaceFormBounds.Height);
            panel.Focus();
            m_panel = panel;
        }

        /// <summary>
        /// Rebuilds the list without showing carousel items, unless suppressLoadStateEvents is set.
        /// </summary>
        private void _listControlUser_ActiveItemsChanged(ITypedItem<InstrumentTypeEnum> obj)
        {
            if (suppressLoadStateEvents)
                return;

            populateAsync(false);
            RefreshList();
        }

        private void cache_SignalRemoved(object sender, SignalEventArgs args)
        {
            // Finds the first item whose Idea has the same Id. The search runs on the calling
            // thread; only the removal is sent to the UI thread.
            var index = -1;
            var signal = args.GetSignal();
            for (var i = 0; i < _listControlUser.ItemCount; i++)
            {
                if (_listControlUser[i].Idea.Id == signal.Id)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
                RunOnUiThread(() =>
                {
                    _listControlUser.RemoveItem(index, true);
                    UpdateEmptyState();
                });
        }

        private void cache_SignalUpdated(object sender, SignalEventArgs args)
        {
            var signal = args.GetSignal();
            for (var i = 0; i < _listControlUser.ItemCount; i++)
            {
                // item is declared inside the loop, so each queued lambda updates its own matching
                // item.
                var item = _listControlUser[i];
                if (item.Idea.Id == signal.Id)
                {
                    RunOnUiThread(() => { item.Idea = signal; });
                }
            }
        }

        /// <summary>
        /// Ignores a null signal or null FeatureToggles, and drops a signal whose instrument cannot
        /// be resolved.
        /// </summary>
        private async void cache_SignalReceived(object sender, SignalEventArgs args)
        {
            var signal = args.GetSignal();
            if (signal == null || FeatureToggles == null)
                return;
            if (signal.Instrument == null)
                await signal.ResolveInstrument();
            if (signal.Instrument != null)
            {
                RunOnUiThread(() =>
                {
                    var index = -1;

                    // Scans for the first item with an older SignalTime and inserts before it,
                    // which keeps the list newest first. For example, with 10:05 and 10:00 listed,
                    // a 10:02 signal gets index 1. The handler stops if the same signal object is
                    // reached first.
                    for (int i = 0; i < _listControlUser.ItemCount; i++)
                    {
                        TradingSignal contSignal = _listControlUser[i].Idea;
                        if (signal == contSignal)
                            return;
                        if (signal.SignalTime > _listControlUser[i].Idea.SignalTime)
                        {
                            index = i;
                            break;
                        }
                    }
                    var scrollElem = new TradingIdeaControl(_listControlUser, application);
                    scrollElem.Idea = args.GetSignal();
                    if (index != -1)
                    {
                        _listControlUser.InsertItem(index, scrollElem);
                    }
                    else
                    {
                        // No older item was found, so the new signal is the oldest and goes at the
                        // end.
                        _listControlUser.AddItem(scrollElem);
                    }
                    _listControlUser.ShowCarouselItem(scrollElem);
                    UpdateEmptyState();
                });
            }
        }
        #endregion with panning

        #region  show/hide

        private void RefreshList()
        {
            if (_listControlUser == null)
                return;
            _listControlUser?.RefreshItemWidths();
            UpdateEmptyState();
        }

        private void UpdateEmptyState()
        {
            // The no-data panel shows only when the list is empty and no subscription is flagged
            // as having no ideas. With 0 items and isNoData true, the content panel stays visible
            // so the disclosure control can show.
            var isListEmpty = _listControlUser.ItemCount <= 0 && !isNoData;
            tradingIdeasNoDataPanel.Visible = isListEmpty;
            pnlContent.Visible = !isListEmpty;
        }
        #endregion

        private void subscribeToCache(TradingIdeasCache cache)
        {
            // The same three handlers are removed in unsubscribeFromCache, so both methods must
            // list the same ones.
            if (cache == null) return;
            cache.AddSignalAddedHandler(cache_SignalReceived);
            cache.AddSignalUpdatedHandler(cache_SignalUpdated);
            cache.AddSignalRemovedHandler(cache_SignalRemoved);
        }

        private void unsubscribeFromCache(TradingIdeasCache cache)
        {
            if (cache == null) return;
            cache.RemoveSignalAddedHandler(cache_SignalReceived);
            cache.RemoveSignalUpdatedHandler(cache_SignalUpdated);
            cache.RemoveSignalRemovedHandler(cache_SignalRemoved);
        }

        private void UpdateCacheOnSetInstrumentChange()
        {
            // Re-subscribes only when the session's quote cache object has been replaced; the same
            // reference leaves the subscriptions alone.
            if (cache == global::Charting.UserSession.Current.DCache.quoteCache)
                return;
            unsubscribeFromCache(cache);
            cache = global::Charting.UserSession.Current.DCache.quoteCache;
            subscribeToCache(cache);
        }

        private void UpdateRiskDisclosure()
        {
            if (tradingIdeaDetachedControl == null)
            {
                return;
            }
            // isNoData becomes true at the first subscription in the SubscribedToNoIdeasAvailable
            // state, and that subscription is passed to the control.
            isNoData = false;
            foreach (var tradingStrategySubscription in global::Charting.UserSession.Current.DCache.quoteCache.Strategies)
            {
                if (tradingStrategySubscription.SubscriptionState == TradingStrategySubscriptionStatus.SubscribedToNoIdeasAvailable)
                {
                    isNoData = true;
                    tradingIdeaDetachedControl.SetIdea(tradingStrategySubscription);
                    break;
                }
            }

            // Visibility, z-order and empty state change only when the flag differs from the
            // control's current visibility.
            if (tradingIdeaDetachedControl.Visible == isNoData)
            {
                return;
            }
            tradingIdeaDetachedControl.Visible = isNoData;
            tradingIdeaDetachedControl.BringToFront();
            UpdateEmptyState();
        }


        #region
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // Exceptions while unsubscribing are logged, so base.Dispose still runs.
            try
            {
                unsubscribeFromCache(cache);

                MainForm.Instance.GuiTick6 -= UpdateTotal;

                _listControlUser.CarouselChanged -= _listControlUser_ActiveItemsChanged;
                _listControlUser.Dispose();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code

        /// <summary>
        /// The list fills the content panel, and its CarouselChanged handler is hooked here and
        /// unhooked in Dispose. The disclosure control starts hidden until UpdateRiskDisclosure
        /// shows it.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            _listControlUser = new TradingIdeasListControl<TradingIdeaControl>(this);
            pnlContent = new Panel();
            _listControlUser.Name = "_listControlUser";
            _listControlUser.Dock = DockStyle.Fill;
            _listControlUser.MinimumSize = new Size(335, 0);
            _listControlUser.CarouselChanged += _listControlUser_ActiveItemsChanged;
            _listControlUser.Padding = new Padding(4, 0, 3, 0);
            tradingIdeaDetachedControl = new RiskDisclosureControl(application);
            tradingIdeaDetachedControl.Visible = false;
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Controls.Add(tradingIdeaDetachedControl);
            pnlContent.Controls.Add(_listControlUser);
            pnlContent.Padding = new Padding(0, 0, 1, 0);
            Controls.Add(pnlContent);
            Controls.Add(tradingIdeasNoDataPanel);
            Text = "TradingIdeasPanel";
            ResumeLayout(false);
        }
        #endregion
    }
}
