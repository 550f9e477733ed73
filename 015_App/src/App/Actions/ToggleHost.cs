using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Actions
{
	/// <summary>
	/// The settings form's number with a toggle button at its right (field type 223, a BrokerModels.DoubleValue):
	/// the button switches between the default value and a number of the user's own; the number can be edited
	/// while the toggle is on.
	/// </summary>
	public class ToggleHost : UserControl
	{
		private const int ToggleWidth = 70;

		private Forms2.NumericWrapper numericHost;

		public ToggleHost()
		{
			ToggleButton = new AdvancedButton { Dock = DockStyle.Right, Width = ToggleWidth, AutoCheckOnClick = true };
			ToggleButton.CheckedChanged += OnToggleChanged;
			Controls.Add(ToggleButton);
		}

		public AdvancedButton ToggleButton { get; private set; }

		/// <summary>The number input (placed at the left of the button, filling the rest).</summary>
		public Forms2.NumericWrapper NumericHost
		{
			get { return numericHost; }
			set
			{
				if (numericHost != null)
				{
					Controls.Remove(numericHost);
				}
				numericHost = value;
				if (numericHost != null)
				{
					numericHost.Dock = DockStyle.Fill;
					Controls.Add(numericHost);
					numericHost.BringToFront();
					numericHost.Enabled = ToggleButton.Checked;
					Height = numericHost.Height;
				}
			}
		}

		private void OnToggleChanged(object sender, EventArgs e)
		{
			if (numericHost != null)
			{
				numericHost.Enabled = ToggleButton.Checked;
			}
		}
	}
}
