using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resources;
using Alert = OrderTypes.Alert;

namespace Screens
{
	/// <summary>
	/// The footer of the panel settings' alerts tab, under the selected alert's actions: what the alert
	/// does after it has fired (its ExecuteState: stop, i.e. switch itself off, or be removed - the two
	/// "screen.Alerts.AfterExecute" choices of the alert settings). A change is reported through
	/// ChangesOccurred; AlertsRequested is where the screen hands its alert list.
	/// </summary>
	internal class AlertFooterManager : UserControl
	{
		private readonly Label caption;
		private readonly ComboBox afterExecute;
		private Alert alert;
		private bool loading;

		public event Action ChangesOccurred;

		public event Func<List<Alert>> AlertsRequested;

		public AlertFooterManager()
		{
			caption = new Label();
			caption.AutoSize = true;
			caption.Location = new Point(0, 5);
			afterExecute = new ComboBox();
			afterExecute.DropDownStyle = ComboBoxStyle.DropDownList;
			afterExecute.Width = 160;
			afterExecute.SelectedIndexChanged += OnAfterExecuteChanged;
			Controls.Add(caption);
			Controls.Add(afterExecute);
			Localize();
			UpdateTheme();
		}

		/// <summary>Shows the alert's choice (none selected: nothing to edit).</summary>
		public void LoadAlert(Alert value)
		{
			alert = value;
			loading = true;
			try
			{
				afterExecute.SelectedIndex = alert == null ? -1 : (alert.ExecuteState == Alert.ExecuteStateKind.Remove ? 1 : 0);
			}
			finally
			{
				loading = false;
			}
		}

		public void UpdateTheme()
		{
			BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
			caption.ForeColor = AppContext2.Instance.ThemeColors.Colors.LabelForeColor;
		}

		private void Localize()
		{
			caption.Text = Charting.Localization2.Translate("screen.Alerts.Label.AfterExecute");
			afterExecute.Items.Clear();
			afterExecute.Items.Add(Charting.Localization2.Translate("screen.Alerts.AfterExecute.Stop"));
			afterExecute.Items.Add(Charting.Localization2.Translate("screen.Alerts.AfterExecute.Remove"));
			afterExecute.Left = caption.Right + 6;
		}

		private void OnAfterExecuteChanged(object sender, EventArgs e)
		{
			if (loading || alert == null || afterExecute.SelectedIndex < 0)
			{
				return;
			}
			alert.ExecuteState = afterExecute.SelectedIndex == 1 ? Alert.ExecuteStateKind.Remove : Alert.ExecuteStateKind.Disable;
			ChangesOccurred?.Invoke();
		}
	}
}
