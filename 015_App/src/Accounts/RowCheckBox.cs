namespace Accounts
{
	/// <summary>A tick box of a table row; ticked until the user clears it.</summary>
	public class RowCheckBox
	{
		public bool IsChecked { get; set; } = true;
	}
}
