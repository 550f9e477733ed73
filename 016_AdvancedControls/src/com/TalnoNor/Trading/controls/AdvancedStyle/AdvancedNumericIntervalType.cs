using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle {
	/// <summary>
	/// Tells which ends of a numeric range are inclusive. For example, with min 0 and max 10,
	/// RightOpen accepts 0 but not 10.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedNumericIntervalType {
		/// <summary>
		/// [min, max] Включая min и max,
		/// </summary>
		Closed,
		/// <summary>
		/// [min, max) Исключая right
		/// </summary>
		RightOpen,
		/// <summary>
		/// (min, max] Исключая left (min)
		/// </summary>
		LeftOpen,
		/// <summary>
		/// (min, max) Исключая left (min) и right (max)
		/// </summary>
		Open
	}
}
