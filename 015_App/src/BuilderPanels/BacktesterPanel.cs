/*
 * Hosts the builder's back-tester view as a docked panel. At construction it configures sorting,
 * applies the theme and subscribes to the tester's Updated event. After that, a tester update, a
 * resize or a move of the panel each set IsWindowChanged. Dispose removes the subscription.
 */
using System;
using System.ComponentModel;
using App.Panels;
using Controls2;
using Resources;

namespace BuilderPanels
{
    [ScreenName("BuilderObbemexTesterPanel")]
    internal partial class BacktesterPanel : BuilderBackTesterPanel
    {
        #region Contstructors
        public BacktesterPanel(AppContext app) : base(app)
        {
            TriStateSortingUsing = TriStateSorting.description;
            AllowPresortFiltering = true;
            ShowSortGlyphes = true;
            CanAutoHide = false;
            ThemeChanged();
            // This subscription is removed in Dispose, which checks backTester for null before
            // doing so.
            backTester.Updated += OnTesterUpdated;
        }
        #endregion
        #region IDockingPanel realization

        public override String ToString() => "BUILDERALCOTESTERPANEL";

        public override void InitVisualizeDelayControl()
        {
            base.InitVisualizeDelayControl();
        }
        public override void UpdatePanelName()
        {
            try
            {
                // Uses PanelName2 when it is non-empty and the localized header otherwise; any
                // exception is swallowed and leaves VisName as it was.
                String curName = String.IsNullOrEmpty(PanelName2) ? PanelHeader : PanelName2;
                this.VisName = curName;
            }
            catch { }
        }

        public override String PanelHeader
        {
            get { return Charting.Localization2.Translate("builder.backtesterPanel"); }
        }

        public override bool CanClose() => true;

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        #endregion
        #region Visualization
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            IsWindowChanged = true;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            IsWindowChanged = true;
        }

        private void OnTesterUpdated()
        {
            IsWindowChanged = true;
        }
        #endregion
        protected override void Dispose(Boolean disposing)
        {
            if (backTester != null)
                backTester.Updated -= OnTesterUpdated;
            base.Dispose(disposing);
        }
    }
}
