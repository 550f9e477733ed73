using System.Collections.Generic;
using InstrumentDefaults;

namespace OrderEntry
{
	/// <summary>
	/// The modify panel's reading of an instrument type's defaults: its default lot rows (DefaultLots), each row a size
	/// (Lots) and whether it is one of the default sizes offered (Selected).
	/// </summary>
	internal static class InstrumentDefaultsExtensions
	{
		public static List<DefaultLot> GetRows(this InstrumentTypeDefaults defaults) => defaults.DefaultLots ?? new List<DefaultLot>();
	}
}
