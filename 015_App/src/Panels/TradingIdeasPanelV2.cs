/*
 * Shows trading ideas from a shared cache as a list of idea controls, in one of two layouts picked
 * by the current user's function access. With analyst access, a tab host holds an analyst panel
 * and a sent-ideas list; without it, a single ideas list fills the panel. Cache add, update and
 * remove callbacks are applied to whichever list is current, and every change runs on the UI
 * thread through InvokeOnUiThread. populate must rebind the cache subscription before reloading so
 * the list and the live events come from the same cache. Expanding an idea or picking an
 * instrument in the analyst panel sets the outbound linked symbol, and UpdateTotal ticks the
 * children and shows the subscription panel when needed.
 */
using cr;
using cx;
using App.TradingIdeas;
using AdvancedTabControls;
using Localization;
using Ui2;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.TradingIdeas;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;
using LorbeVik.util;

namespace Panels
{
    [ControlName("TradingIdeasPanelV2")]
    public class TradingIdeasPanelV2 : ApplicationPanel
    {
        /// <summary>
        /// Used only in analyst mode, where its instrument changes drive outbound symbol linking
        /// and its state is carried into panel copies.
        /// </summary>
        private AnalystOEPanel analystPanel;

        /// <summary>
        /// List shown under the "Sent" tab in analyst mode; it is the only list whose Resize event
        /// triggers UpdateLayout.
        /// </summary>
        private aie<TradingIdeaControl> sentIdeasControl;

        /// <summary>
        /// List shown on its own when analyst access is absent; it starts hidden until ReloadIdeas
        /// sets visibility.
        /// </summary>
        private aie<TradingIdeaControl> ideasControl;

        private TabbedPanelHost tabHost;

        /// <summary>
        /// Hidden until UpdateTotal finds a strategy whose subscription status is none.
        /// </summary>
        private aid subscriptionPanel;

        /// <summary>
        /// Cache the handlers are registered on, kept so that unsubscribe targets the same instance
        /// and RefreshCacheSubscription can detect a replaced cache.
        /// </summary>
        private __n2ce5d75d535f5d0c291427cf.__n68800c8e161739877e9b89e9 ideasCache;

        private Size minimumPanelSize;

        /// <summary>
        /// Read from the current user on every access, so the mode can change between calls;
        /// ReloadIdeas reapplies the matching visibility each time it runs.
        /// </summary>
        public static bool IsAnalystEnabled => AppContext2.AppContext.CurrentUser().FunctionAccess.__n83c54a18d2cbbdeeab854ca9("FUNCTION_TRADING_IDEAS_ANALYST");

        /// <summary>
        /// Selects the list that receives cache events, ticks, lot settings and layout updates.
        /// </summary>
        private aie<TradingIdeaControl> CurrentIdeasControl => IsAnalystEnabled ? sentIdeasControl : ideasControl;

        public TradingIdeasPanelV2(AppContext2.AppContext app)
            : base(app)
        {
            // The panel opens at 475x695 and cannot be shrunk below 250x200.
            minimumPanelSize = new Size(250, 200);
            ahkm = true;
            ContentPadding = new Padding(1);
            ResizePanel(475, 695);
            MinimumSize = minimumPanelSize;

            sentIdeasControl = new aie<TradingIdeaControl>(this);
            sentIdeasControl.Dock = DockStyle.Fill;
            sentIdeasControl.Resize += OnSentIdeasResize;
            sentIdeasControl.apqr += OnIdeaExpanded;
            subscriptionPanel = new aid(app);
            subscriptionPanel.Visible = false;
            Controls.Add(subscriptionPanel);
            ideasControl = new aie<TradingIdeaControl>(this);
            ideasControl.Dock = DockStyle.Fill;
            ideasControl.Visible = false;
            ideasControl.apqr += OnIdeaExpanded;
            analystPanel = new AnalystOEPanel();
            analystPanel.Dock = DockStyle.Fill;
            analystPanel.aqyq += OnAnalystInstrumentChanged;
            tabHost = new TabbedPanelHost();
            tabHost.adzk(analystPanel, "panel.tradingIdeasV2.Tabs.New");
            tabHost.adzk(sentIdeasControl, "panel.tradingIdeasV2.Tabs.Sent");
            tabHost.Visible = false;
            Controls.Add(tabHost);
            Controls.Add(ideasControl);
            // The filter handler is attached to whichever list is current at construction time
            // only.
            CurrentIdeasControl.apqs += OnInstrumentFilterChanged;
            // Same cache property that RefreshCacheSubscription later compares against to decide
            // whether to resubscribe.
            ideasCache = ahry.FunctionAccess.DCache.__nedcf944181dcb79ba9681bac;
            SubscribeCache(ideasCache);

            // Called after all children exist so each one receives the current theme.
            ThemeChanged();
        }

        private void OnInstrumentFilterChanged(aig<InstrumentTypeEnum> obj)
        {
            // While ahlf is set, filter changes do not rebuild the list.
            if (ahlf)
            {
                return;
            }

            // Passing false builds the list without calling rmo on each new control, unlike
            // populate.
            ReloadIdeas(false);
            UpdateLayout();
        }

        /// <summary>
        /// Runs the action on the thread that owns ComboHelper.aoct; Invoke blocks the caller until
        /// the action finishes.
        /// </summary>
        public static void InvokeOnUiThread(Action action)
        {
            if (ComboHelper.aoct.InvokeRequired)
            {
                ComboHelper.aoct.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public static T InvokeOnUiThread<T>(Func<T> action)
        {
            if (ComboHelper.aoct.InvokeRequired)
            {
                // Control.Invoke returns object, so the delegate's result is cast back to T.
                return (T)ComboHelper.aoct.Invoke(action);
            }

            return action();
        }

        /// <summary>
        /// Acts only when a TradingIdeaControl is expanded; collapse events and other control types
        /// are ignored.
        /// </summary>
        private void OnIdeaExpanded(aho inside)
        {
            if (inside == null)
            {
                return;
            }

            if (inside.Collapsed)
            {
                return;
            }

            var a = inside as TradingIdeaControl;
            if (a == null)
            {
                return;
            }

            // A control without an idea yields a null instrument, and nothing is sent out.
            linkedInstrument = a.Idea?.__n8b559af4437151add79622bb();
            if (linkedInstrument != null)
            {
                SymbolLinking_Out(linkedInstrument?.InstrumentDescription);
            }
        }

        private void OnAnalystInstrumentChanged(InstrumentDescription obj)
        {
            if (!IsAnalystEnabled)
            {
                return;
            }

            // The instrument is read back from the analyst panel rather than taken from the event
            // argument.
            linkedInstrument = analystPanel.GetInstrument();
            if (linkedInstrument != null)
            {
                SymbolLinking_Out(linkedInstrument?.InstrumentDescription);
            }
        }

        private void OnSentIdeasResize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Finds the first control whose idea matches the removed idea's identifier field; the
        /// search runs on the calling thread and only the removal is marshalled to the UI thread.
        /// </summary>
        private void OnIdeaRemoved(object sender, __n2ce5d75d535f5d0c291427cf.__n9bdd2c263deb3d957b035d2d args)
        {
            var curControl = CurrentIdeasControl;
            var index = -1;
            var k = args.__n400f297115651dd9104908d5();
            for (var i = 0; i < curControl.apqq; i++)
            {
                if (curControl[i].Idea.__n8517bd051d90925842c04b54 != k.__n8517bd051d90925842c04b54)
                {
                    continue;
                }

                index = i;
                break;
            }

            if (index >= 0)
            {
                InvokeOnUiThread(() =>
                {
                    var _ = curControl[index];
                    curControl.rmw(index, true);
                });
            }
        }

        /// <summary>
        /// Every control with a matching identifier gets the new idea object, each assignment on
        /// the UI thread.
        /// </summary>
        private void OnIdeaUpdated(object sender, __n2ce5d75d535f5d0c291427cf.__n9bdd2c263deb3d957b035d2d args)
        {
            var control = IsAnalystEnabled ? sentIdeasControl : ideasControl;
            var signal = args.__n400f297115651dd9104908d5();
            for (var i = 0; i < control.apqq; i++)
            {
                var ideaControl = control[i];
                if (ideaControl.Idea.__n8517bd051d90925842c04b54 == signal.__n8517bd051d90925842c04b54)
                {
                    InvokeOnUiThread(() =>
                    {
                        ideaControl.Idea = signal;
                    });
                }
            }
        }

        /// <summary>
        /// Inserts the new idea so the list stays in descending order of the same field ReloadIdeas
        /// sorts by. With existing values 9, 7, 4, a new 5 stops at index 2 and lands before 4; a
        /// new 10 gets index 0; a new 3 finds no smaller value and goes to the end.
        /// </summary>
        private void OnIdeaAdded(object sender, __n2ce5d75d535f5d0c291427cf.__n9bdd2c263deb3d957b035d2d args)
        {
            InvokeOnUiThread(() =>
            {
                var signal = args.__n400f297115651dd9104908d5();
                if (signal == null || ahry == null)
                {
                    return;
                }

                var index = -1;
                for (var i = 0; i < CurrentIdeasControl.apqq; i++)
                {
                    var curSignalData = CurrentIdeasControl[i].Idea;
                    // The duplicate check only covers controls before the insertion point, because
                    // the loop breaks there.
                    if (signal == curSignalData)
                    {
                        return;
                    }
                    else if (signal.__n76eddd669f26729edd705dbd > CurrentIdeasControl[i].Idea.__n76eddd669f26729edd705dbd)
                    {
                        index = i;
                        break;
                    }
                }

                var newControl = new TradingIdeaControl(CurrentIdeasControl, ahry);
                newControl.Idea = args.__n400f297115651dd9104908d5();
                if (index != -1)
                {
                    // rms is used with the found position and rmv when none was found; rmv is also
                    // how ReloadIdeas fills the list.
                    CurrentIdeasControl.rms(index, newControl);
                }
                else
                {
                    CurrentIdeasControl.rmv(newControl);
                }

                CurrentIdeasControl.rmo(newControl);
            });
        }

        public override void populate()
        {
            base.populate();

            // Rebinding first means the reload below reads from the cache whose events the panel
            // now receives.
            RefreshCacheSubscription();

            analystPanel.Populate();
            ReloadIdeas(true);
            UpdateLayout();
        }

        /// <summary>
        /// Clears both lists, applies the mode's visibility, then rebuilds the current list from a
        /// cache snapshot sorted descending. The addToCarouselControl flag decides whether rmo is
        /// also called on each control.
        /// </summary>
        private void ReloadIdeas(bool addToCarouselControl)
        {
            sentIdeasControl.rmx();
            ideasControl.rmx();

            var ideasCarousel = IsAnalystEnabled;
            tabHost.Visible = ideasCarousel;
            ideasControl.Visible = !ideasCarousel;

            // Repaints after the visibility switch, before the list is filled.
            Refresh();

            var control = CurrentIdeasControl;
            foreach (var idea in ahry.FunctionAccess.DCache.__nedcf944181dcb79ba9681bac.__n01960105691b278101719efe().OrderByDescending(x => x.__n76eddd669f26729edd705dbd))
            {
                var control1 = new TradingIdeaControl(control, ahry);
                control1.Idea = idea;
                control.rmv(control1);
                if (addToCarouselControl)
                {
                    control.rmo(control1);
                }
            }
        }

        public override string ToString()
        {
            return "TRADING_IDEAS_PANEL_V2";
        }

        /// <summary>
        /// Header text comes from the localizer by key.
        /// </summary>
        public override string PanelHeader => Localizer.__n8d65d341c7c2363f50df522e("panel.tradingIdeasV2");

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            sentIdeasControl?.ThemeChanged();
            ideasControl?.ThemeChanged();
            analystPanel?.ThemeChanged();
            tabHost?.ThemeChanged();
            subscriptionPanel?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();

            tabHost?.Localize();
            analystPanel?.Localize();
            sentIdeasControl?.Localize();
            ideasControl?.Localize();
            subscriptionPanel?.Localize();
        }

        /// <summary>
        /// The cache is unsubscribed first so no callback reaches disposed controls. Any exception
        /// is logged through Utils, and base.Dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                UnsubscribeCache(ideasCache);
                tabHost?.Dispose();

                if (CurrentIdeasControl != null)
                {
                    CurrentIdeasControl.apqs -= OnInstrumentFilterChanged;
                }

                if (analystPanel != null)
                {
                    analystPanel.aqyq -= OnAnalystInstrumentChanged;
                    analystPanel.Dispose();
                }

                if (sentIdeasControl != null)
                {
                    sentIdeasControl.apqr -= OnIdeaExpanded;
                    sentIdeasControl.Dispose();
                }

                if (ideasControl != null)
                {
                    ideasControl.apqr -= OnIdeaExpanded;
                    ideasControl?.Dispose();
                }
            }
            catch (Exception e)
            {
                Utils.__n78510eb8c502b5d74fec6973(e);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Ticks the analyst panel and every idea in the current list, then shows the subscription
        /// panel for the first strategy with status none.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (analystPanel != null)
            {
                analystPanel.Tick();
            }

            var control = CurrentIdeasControl;
            for (var num3 = 0; num3 < control.apqq; num3++)
            {
                control[num3].Tick();
            }

            if (subscriptionPanel != null)
            {
                var flag = false;
                foreach (var strategy in ahry.FunctionAccess.DCache.__nedcf944181dcb79ba9681bac.__n180a435dd3c7e1e98e9e4463())
                {
                    if (strategy.__n94b4e019f70525508cb0c766 != TradingStrategySubscriptionStatus.none)
                    {
                        continue;
                    }

                    flag = true;
                    // Only the first such strategy is passed to the panel.
                    subscriptionPanel.rma(strategy);
                    break;
                }

                // Visibility is touched only when it changes, and the panel is brought to the
                // front on each toggle so it sits above the docked lists.
                if (subscriptionPanel.Visible != flag)
                {
                    subscriptionPanel.Visible = flag;
                    subscriptionPanel.BringToFront();
                }
            }
        }

        /// <summary>
        /// Pushes the lots setting to the analyst panel and to every idea control in the current
        /// list.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            analystPanel.UpdateSettings();
            analystPanel?.RefreshDependentPanel();
            if (analystPanel != null)
            {
                analystPanel.UpdateLots(showLots);
                var control = CurrentIdeasControl;
                for (var num2 = 0; num2 < control.apqq; num2++)
                {
                    control[num2].SetShowLots(showLots);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (subscriptionPanel != null)
            {
                // Keeps the subscription panel as wide as the panel, since it is not docked.
                subscriptionPanel.Width = Width;
            }

            UpdateLayout();
        }

        private void UpdateLayout()
        {
            analystPanel?.UpdateControls();
            CurrentIdeasControl?.rnb();
        }

        /// <summary>
        /// Last instrument sent out; it stays null until an idea is expanded or the analyst panel
        /// supplies an instrument.
        /// </summary>
        private Calendar.Instrument2 linkedInstrument;

        public override Calendar.Instrument2 GetLinkingSymbol()
        {
            return this.linkedInstrument;
        }

        /// <summary>
        /// Incoming links reach the analyst panel only in analyst mode; otherwise only the base
        /// handling runs.
        /// </summary>
        public override void SymbolLinking_In(InstrumentDescription instDescr, ApplicationPanel app = null)
        {
            base.SymbolLinking_In(instDescr, app);
            if (!IsAnalystEnabled)
            {
                return;
            }

            if (analystPanel != null)
            {
                analystPanel.CheckInstrumentTypeAsync(instDescr);
            }
        }

        /// <summary>
        /// When the base copy is this panel type, the analyst panel's state is copied into it in
        /// analyst mode.
        /// </summary>
        public override ApplicationPanel CreateCopy()
        {
            var panel = base.CreateCopy();
            if (IsAnalystEnabled && panel is TradingIdeasPanelV2 app)
            {
                if (app.analystPanel != null)
                {
                    app.analystPanel.CopyStateFrom(analystPanel);
                }
            }

            return panel;
        }

        /// <summary>
        /// Registers the add, update and remove handlers in that order; a null cache is ignored.
        /// </summary>
        private void SubscribeCache(__n2ce5d75d535f5d0c291427cf.__n68800c8e161739877e9b89e9 cache)
        {
            if (cache == null)
            {
                return;
            }

            cache.__n305ee8d16e9814945131cae1(OnIdeaAdded);
            cache.__n1bab4fad9bb2ca3d5b2f16d9(OnIdeaUpdated);
            cache.__nce33bb4267b957f8f1d915d7(OnIdeaRemoved);
        }

        /// <summary>
        /// Mirrors SubscribeCache so the same three handlers are removed.
        /// </summary>
        private void UnsubscribeCache(__n2ce5d75d535f5d0c291427cf.__n68800c8e161739877e9b89e9 cache)
        {
            if (cache == null)
            {
                return;
            }

            cache.__n5fe97855cb4d9b37dafa1ef9(OnIdeaAdded);
            cache.__nbf1b67310cc8b80c5c0923cf(OnIdeaUpdated);
            cache.__n5abae7d064e83a7af8ff14c0(OnIdeaRemoved);
        }

        /// <summary>
        /// A no-op when the cache instance is unchanged, which avoids registering the handlers
        /// twice; otherwise the handlers move from the old cache to the new one.
        /// </summary>
        private void RefreshCacheSubscription()
        {
            var newCache = ahry.FunctionAccess.DCache.__nedcf944181dcb79ba9681bac;
            if (ideasCache == newCache)
            {
                return;
            }

            UnsubscribeCache(ideasCache);
            ideasCache = ahry.FunctionAccess.DCache.__nedcf944181dcb79ba9681bac;
            SubscribeCache(ideasCache);
        }
    }
}
