/*
 * Shows a single popup panel of totals that closes when it loses focus. Open replaces any current
 * instance, builds a fixed-size panel that saves no layout, position or size, subscribes
 * RefreshTotals to the hub's TotalsChanged event and shows it at the given point. OnClosed clears
 * the shared static instance and unsubscribes.
 */
namespace Panels
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Trading.Shell;

    public partial class TotalsPanel : FormBase
    {
        static TotalsPanel()
        {
            _closeOnDeactivate = true;
        }

        public static bool IsOpen
        {
            get
            {
                // A hidden instance counts as closed, so RefreshTotals skips it.
                return _instance != null && _instance.Visible;
            }
        }

        private TotalsPanel(Ui.AppContext FApp) : base(FApp)
        {
            IsLoading = true;
            MinimizeBox = MaximizeBox = false;
            CanResize = false;

            CanMove = false;
            ShowToolbar = false;

            SaveLayout = false;
            SavePosition = false;
            SaveSize = false;
            IsPopup = true;

            SetPanelMode(null);

            populate();

            if (!HasSavedSettings)
            {
                SaveDeafaultSettings(true);
            }

            IsDirty = false;
            ShowInTaskbar = false;
            IsLoading = false;

            //for some reason Winsform ignores the width we have set in the designer..force it to take it
            this.Width = 446;
        }

        public static void Open(System.Drawing.Point location, System.Windows.Forms.Form owner)
        {
            if (_instance != null) _instance.ClosePanel(PanelCloseReason.None);

            // The creating flag is raised only while the constructor runs and is cleared before
            // Show.
            Core.AppState.Current.IsCreatingPanel = true;
            _instance = new TotalsPanel(Ui.AppContext.GetCurrent());
            EventHub.Instance.TotalsChanged += RefreshTotals;
            Core.AppState.Current.IsCreatingPanel = false;
            _instance.Location = location;
            _instance.Show(owner);
        }

        public static void RefreshTotals()
        {
            if (IsOpen)
                _instance.UpdateTotal();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Clearing the instance first makes IsOpen false, so a late TotalsChanged event does
            // nothing.
            _instance = null;

            EventHub.Instance.TotalsChanged -= RefreshTotals;
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            // The panel stays open when the active action menu window is owned by this panel, so
            // opening that menu from here does not dismiss it.
            if ((_closeOnDeactivate) && (((Form)ActionMenu.ActionMenuHost<com.TalnoNor.Trading.cache.Account>.Instance.Window).Owner != this))
            {
                base.OnDeactivate(e);
                if (_instance != null) _instance.ClosePanel(PanelCloseReason.None);
            }
        }
    }
}
