using System;

namespace Localization
{
	/// <summary>
	/// Identifiers of the program's screens and controls.
	/// </summary>
	public static class TradeLanguageManager
	{
		/// <summary>
		/// A new unique identifier for a control (a GUID in its "D" form).
		/// </summary>
		public static string generateBaseGuid()
		{
			return Guid.NewGuid().ToString();
		}
	}
}
