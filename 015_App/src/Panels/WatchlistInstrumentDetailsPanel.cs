/*
 * Shows instrument details in a detached, non-dockable, topmost window that can only be opened
 * through ShowForInstrument, because its constructor is private. It adds indices to the instrument
 * types the base panel offers. ShowForInstrument builds the panel for the current user, links it
 * to the given instrument, centers it over the caller's root form, and registers it with the
 * workspace layout before showing it. Pressing Escape closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using TradeLogic;
using TradeControlsBase;

#pragma warning disable CA1416
namespace Panels 
{
    [ControlName("InstrumentDatailsPanelForWathlist")]
    public class WatchlistInstrumentDetailsPanel : InstrumentDetailsPanel
    {
        protected override LorbeVik.Cache.Instruments.InstrumentCache.InstrumentTypes AvailableInstrumentTypes
        {
            get
            {
                // The bitwise OR adds the Indices flag to whatever set of types the base allows.
                return (base.AvailableInstrumentTypes) | (InstrumentCache.InstrumentTypes.Indices);
            }
        }
        private WatchlistInstrumentDetailsPanel(AppContext2.AppContext app, AppContext2.SessionSettings sett) : base(app, sett, false)
        {
            // Linking stays off while IsInitializing is true and is switched back on once setup
            // ends.
            IsPanelEnabled = false; IsInitializing = true; IsDockable = false; SupportsLinking = false; IsTopMost = true;
            ShowInPanelsList = false; AllowGroups = false; UseHeaderPadding = true; IsDetached = true;
            ShowInTaskbar = true;
            SetPanelMode(null);
            populate();
            // Default settings are saved only the first time, when none exist yet.
            if(!HasDefaultSettings)
                SaveDeafaultSettings(true);
            IsInitializing = false; HeaderPanel.MenuButton.IsEnabled = false; HeaderPanel.Visible = false; StatusPanel.Size = new Size(0, 0); SupportsLinking = true;
            ShowSettingsButton = false; ShowLinkButton = false; ShowLockButton = false;
        }
        public static void ShowForInstrument(InstrumentDescription instrumentName, Control parent)
        {
            // The flag is set only while the panel is being constructed and is cleared before
            // registration.
            RssManagement.WorkspaceRegistry.Current2.IsCreatingPanel = true;
            WatchlistInstrumentDetailsPanel ldp = new WatchlistInstrumentDetailsPanel(AppContext2.AppContext.CurrentUser(), AppContext2.AppContext.CurrentUser().GetSessionSettings());
            ldp.SymbolLinking_In(instrumentName);
            Form f = FindRootForm(parent);
            // Centers the panel on the root form: a form at X=100 with width 800 and a panel 400
            // wide gives X = 100 + (800 − 400) / 2 = 300.
            ldp.Location = new Point(f.Location.X + (f.Width - ldp.Width) / 2, f.Location.Y + (f.Height - ldp.Height) / 2);
            RssManagement.WorkspaceRegistry.Current2.IsCreatingPanel = false;
            RssManagement.WorkspaceRegistry.Current2.Layout.RegisterPanel(ldp, false, false);
            ldp.Show(RssManagement.WorkspaceRegistry.Current2.Layout.MainForm);
            ApplicationPanel main = f as ApplicationPanel;
            // The caller's form is raised only when it is a detached ApplicationPanel that is not
            // topmost.
            if (main != null && main.IsDetached && !main.TopMost)
                f.BringToFront();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }
        private static Form FindRootForm(Control parent)
        {
            // Recursively follows Parent to the topmost ancestor and returns it as a Form, or null
            // if that ancestor is not a Form.
            if (parent.Parent == null)
                return parent as Form;
            return FindRootForm(parent.Parent);
        }
    }
}
#pragma warning restore
