namespace OrderEntry2
{
	/// <summary>
	/// Focusing one of the SL/TP fields ("SL", "SLL", "TP") under the names the order entries call it by.
	/// </summary>
	public partial class SlTpControl
	{
		public void FocusModificator(string controlType)
		{
			FocusControl(controlType);
		}

		public void SetFocusElement(string controlType)
		{
			FocusControl(controlType);
		}
	}
}
