using System;

namespace Panels
{
	/// <summary>
	/// What an order entry's interface update resets to the defaults of the new control table:
	/// the values, the quantity, the SL/TP defaults, the order type; None only re-applies limits
	/// and steps. Callers test single parts with (kind &amp; part) == part.
	/// </summary>
	[Flags]
	public enum InterfaceUpdateKind
	{
		None = 0,
		Values = 1,
		Quantity = 2,
		SlTpDefaults = 4,
		OrderType = 8,
		All = Values | Quantity | SlTpDefaults,
		Full = All | OrderType
	}
}
