using System;
using System.Windows.Forms;

namespace OrderEntry2
{
	/// <summary>
	/// The "overnight execution" switch of the order entries and the alert screen: a themed check box
	/// whose tooltip tells what the current state means (ActiveInfoText while checked, InactiveInfoText
	/// while not).
	/// </summary>
	public class OvernightExecutionControl : AdvancedControls.AdvancedCheckBox
	{
		private readonly ToolTip infoToolTip = new ToolTip();

		private string activeInfoText;

		private string inactiveInfoText;

		public string ActiveInfoText
		{
			get { return activeInfoText; }
			set
			{
				activeInfoText = value;
				UpdateInfoText();
			}
		}

		public string InactiveInfoText
		{
			get { return inactiveInfoText; }
			set
			{
				inactiveInfoText = value;
				UpdateInfoText();
			}
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			UpdateInfoText();
			base.OnCheckedChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				infoToolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		private void UpdateInfoText()
		{
			infoToolTip.SetToolTip(this, Checked ? activeInfoText : inactiveInfoText);
		}
	}
}
