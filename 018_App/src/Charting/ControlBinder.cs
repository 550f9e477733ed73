using System;

namespace Charting
{
	/// <summary>
	/// Visible is implicitly 1, a bit distinct from Enabled = 2 and ReadOnly = 4; Visible | Enabled
	/// = 3.
	/// </summary>
	[Flags]
	public enum ControlBinder
	{
		None = 0,
		Visible,
		Enabled = 2,
		ReadOnly = 4,
		/// <summary>
		/// The kind of editor a property is shown with (beside the state flags above).
		/// </summary>
		Standard = 8,
		Numeric = 16,
		DigitItem = 32,
		EnumItems = 64,
		TrailingOffset = 128
	}
}
