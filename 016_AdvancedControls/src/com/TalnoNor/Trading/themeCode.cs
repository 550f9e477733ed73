using System.Reflection;

namespace com.TalnoNor.Trading {
	/// <summary>
	/// Dark is 0 and is therefore the default for uninitialised theme fields.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ThemeCode {
		/// <summary>
		/// Темная тема
		/// </summary>
		Dark,
		/// <summary>
		/// Светлая тема
		/// </summary>
		Light,
		/// <summary>
		/// The high-contrast black theme the order entry colours its side buttons for; no theme of this
		/// terminal has this code, so the order entry keeps its normal colours.
		/// </summary>
		HighContrastBlack
	}
}
