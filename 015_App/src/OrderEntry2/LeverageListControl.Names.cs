namespace OrderEntry2
{
	/// <summary>
	/// The leverage selector under the names the order entries call it by: the selected leverage, and
	/// the layout of its label and combo box (left control's x and width, right control's x and width).
	/// </summary>
	public partial class LeverageListControl
	{
		public short? SelectedValue => SelectedLeverage;
		public short? Leverage => SelectedLeverage;

		/// <summary>Fills the selector with the leverages (as SetLeverages: sorted, the highest selected).</summary>
		public void PopulateKeys(System.Collections.Generic.List<short> leverages)
		{
			SetLeverages(leverages);
		}

		public void ArrangeColumns(int leftControlX, int leftControlWidth, int rightControlX, int rightControlWidth)
		{
			LayoutControls(leftControlX, leftControlWidth, rightControlX, rightControlWidth);
		}

		public void ArrangeControls(int leftControlX, int leftControlWidth, int rightControlX, int rightControlWidth)
		{
			LayoutControls(leftControlX, leftControlWidth, rightControlX, rightControlWidth);
		}

		public void SetColumnWidths(int leftControlX, int leftControlWidth, int rightControlX, int rightControlWidth)
		{
			LayoutControls(leftControlX, leftControlWidth, rightControlX, rightControlWidth);
		}
	}
}
