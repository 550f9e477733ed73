/*
 * Hosts a view that lists positions to close or, in order mode, orders to cancel, for the current
 * user's connection. ShowCloseDialog is the entry point: it checks connection status and a
 * disabling flag, builds the form, preselects accounts and instruments, then shows it non-modally.
 * The constructor subscribes to theme changes and OnClosed unsubscribes. The view's CloseRequested
 * event closes the form, and the view is disposed during closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;

namespace NetTrader
{
	[ControlName("ClosePosScr")]
	public partial class ClosePositionsForm : AdvancedForm, ILocalizable
	{
		private ClosePositionsForm(bool orders, List<Calendar.Order> selectedOrders)
		{
			InitializeComponent();
			base.MinimizeBox = true;
			base.DrawThemeFooter = false;
			if (orders)
			{
				Text = Localization.Localizer.Get("screen.CloseAllPosition.CancelOrders.title");
			}
			else
			{
				Text = Localization.Localizer.Get("screen.CloseAllPosition.ClosePositions.title");
			}
			// A non-null selection replaces the mode title with a "selected" title.
			if (selectedOrders != null)
			{
				if (orders)
				{
					Text = string.Concat(Localization.Localizer.Get("screen.CloseAllPosition.cancelOrder"), " ", Localization.Localizer.Get("screen.CloseAllPosition.cancelSelected"));
				}
				else
				{
					Text = string.Concat(Localization.Localizer.Get("screen.CloseAllPosition.closePosition"), " ", Localization.Localizer.Get("screen.CloseAllPosition.closeSelected"));
				}
			}
			positionsView = new Panels.CloseAllPositionsView(AppContext2.AppContext.CurrentUser().Connection, orders, selectedOrders);
			positionsView.Dock = DockStyle.Fill;
			// This replaces the 405x335 minimum set in InitializeComponent.
			MinimumSize = new Size(445, 360);
			positionsView.CloseRequested += new EventHandler(OnViewCloseRequested);
			base.Controls.Add((Control)positionsView);
			// Runs after the view is added so the form background and the view both take the
			// current palette before first display.
			ThemeChanged();
			base.HelpTopic = (orders?"CancelAllOrders.helpIndex":"ClosePos.helpIndex");
			// The delegate is kept in a field so the same instance can be removed in OnClosed.
			AppContext2.ThemeManager.Current2().AddThemeChangedHandler(themeChangedHandler = new AppContext2.ThemeChangedHandler(ThemeChanged));
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			AppContext2.ThemeManager.Current2().RemoveThemeChangedHandler(themeChangedHandler);
		}

		public void ThemeChanged()
		{
			BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			if (positionsView != null)
			{
				positionsView.ApplyTheme();
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (positionsView != null)
			{
				positionsView.Dispose();
				// Clearing the field makes a later ThemeChanged skip the disposed view.
				positionsView = null;
			}
		}

		private void OnViewCloseRequested(object sender, EventArgs e)
		{
			Close();
		}

		public static void ShowCloseDialog(bool orders, List<Calendar.Order> selectedOrders, List<InstrumentDescription> allIns, string allAccs)
		{
			if (AppContext2.AppContext.CurrentUser().GetConnectionStatus().IsDisconnected())
			{
				OrderEntry.AdvancedMessageBox.ShowError(Localization.Localizer.Get("general.messageBox.Function is not allowed in disconnected mode!"), null);
			}
			else if (!AppContext2.AppContext.CurrentUser().Connection.IsFlagSet("FUNCTION_CLOSE_POSITIONS_DISABLE", (Account)null) | orders)
			{
				ClosePositionsForm form = new ClosePositionsForm(orders, selectedOrders);
				// Preselection is applied before Show so the first display already reflects it.
				if (!string.IsNullOrEmpty(allAccs))
				{
					form.positionsView.SelectAccounts(allAccs);
				}
				if (allIns != null && allIns.Count > 0)
				{
					form.positionsView.SelectInstruments(allIns);
				}
				form.Show();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			base.SuspendLayout();
			MinimumSize = new Size(405, 335);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.None;
			base.ClientSize = new Size(800, 450);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ClosePosScr";
			base.StartPosition = FormStartPosition.CenterScreen;
			base.Text = "Close All Positions";
			ResumeLayout(false);
		}
	}
}
