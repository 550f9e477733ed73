using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry2
{
	/// <summary>
	/// The colour picker a control opens at the cursor (one for the application): it shows the system colour dialog
	/// starting at the given colour and tells the caller the colour chosen (nothing when the dialog is cancelled).
	/// </summary>
	public class ColorPickerForm : AdvancedControls.AdvancedPopupForm
	{
		private static ColorPickerForm current;

		public static ColorPickerForm Current2() => current ?? (current = new ColorPickerForm());

		public override void ShowForm(Point Location, object parameter = null)
		{
			var request = parameter as ColorPickerParam;
			if (request == null)
				return;
			using (var dialog = new ColorDialog { Color = request.Color, FullOpen = true })
			{
				if (dialog.ShowDialog() == DialogResult.OK)
					request.ColorSelected?.Invoke(dialog.Color);
			}
		}
	}
}
