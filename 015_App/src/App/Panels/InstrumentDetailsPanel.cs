/*
 * Opens a floating, detached window with details for one instrument, and adds Watchlist to the
 * instrument types it offers. The static opener builds the panel, links it to the instrument and
 * centres it on the caller's top-level form. It then shows the panel either modally or owned by
 * the active workspace's host form, and Escape closes it.
 */
using com.TalnoNor.Trading.cache;
using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using Controls2;
using Data2;
using RssManagement;
using LorbeVik.Cache.Instruments;

using InstrumentSortType = SymbolOptions.SymbolOptions2;

namespace App.Panels
{
    [ScreenName("InstrumentDatailsPanelForWathlist")]
    public class InstrumentDetailsPanel : InstrumentDetailsPanel2
    {
        /// <summary>
        /// The Watchlist flag is ORed onto the base set, so every type the base allows stays
        /// available.
        /// </summary>
        protected override InstrumentSortType AvailableInstrumentTypes
        {
            get
            {
                return base.AvailableInstrumentTypes | InstrumentSortType.Watchlist;
            }
        }
		/// <summary>
		/// IsInitializing stays true while populate and the default-settings save run, and
		/// IsInitialized becomes true only after yan and yao are adjusted. Default settings are
		/// saved only when none were stored.
		/// </summary>
		private InstrumentDetailsPanel(AppContext app, Account account) : base(app, false, account)
		{
			IsHiddenByUser = false;
			IsInitializing = true;
			zcg = true;
			IsInitialized = false;
			IsFloating = true;
			zff = false;
			zhr = false;
			HasHeader = true;
			IsDetached = true;
			ShowInTaskbar = true;
			SetPanelMode(null);
			populate();
			if (!HasSavedSettings)
			{
				SaveDeafaultSettings(true);
			}
			IsInitializing = false;
			yan.DataProvider.UseDefaultSelection = false;
			yan.Visible = false;
			yao.Size = new Size(0, 0);
			IsInitialized = true;
			zfi = false;
			zdp = false;
			zdq = false;
		}

		public static void OpenInstrumentDetailsPanel(InstrumentDescription instrumentName, Control parent, Account account = null)
		{
			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;
			InstrumentDetailsPanel panel = new InstrumentDetailsPanel(AppContext.Instance, account);
			panel.SymbolLinking_In(instrumentName, null);
            Form form = GetParentForm(parent);
			// Centres the panel on the form: with form X 100, form width 800 and panel width 400,
			// X is 100 + (800 - 400) / 2 = 300.
			panel.Location = new Point(form.Location.X + (form.Width - panel.Width) / 2, form.Location.Y + (form.Height - panel.Height) / 2);
			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;
			TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.AddPanel(panel, false, false);
			bool showAsDialog = false;
			AdvancedSymbolLookup symbolLookup = parent as AdvancedSymbolLookup;
			if (symbolLookup != null)
			{
				showAsDialog = symbolLookup.IsClearOnEscape;
			}
			// The panel is modal only for an AdvancedSymbolLookup parent with IsClearOnEscape set.
			// Returning once the dialog closes skips the bring-to-front step.
			if (showAsDialog)
			{
				panel.ShowDialog(form);
				return;
			}
			panel.Show(TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.HostForm);
			ApplicationPanelBase parentPanel = form as ApplicationPanelBase;
			if (parentPanel != null)
			{
				bool isDetached = parentPanel.IsDetached;
				if (isDetached)
				{
					bool notTopMost = !parentPanel.TopMost;
					if (notTopMost)
					{
						form.BringToFront();
					}
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			bool flag = e.KeyCode == Keys.Escape;
			if (flag)
			{
				Close();
			}
		}

		/// <summary>
		/// Follows Parent links up to the root control and returns it as a Form, or null when the
		/// root is not a Form.
		/// </summary>
		private static Form GetParentForm(Control parent)
		{
			bool flag = parent.Parent == null;
			Form result;
			if (flag)
			{
				result = (parent as Form);
			}
			else
			{
				result = GetParentForm(parent.Parent);
			}
			return result;
		}
	}
}
