using System.Reflection;


namespace com.TalnoNor.Trading.controls {
	/// <summary>
	/// The command passed to a handler when a combo box item is chosen.
	/// </summary>
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum AdvancedComboBoxCommand {
		Select,
		// The GTD combo's command that hands its handler the chosen expiry ({ tif id, expiry }), under the
		// handlers' three names.
		FILL_TIF,
		SetExpireTime = FILL_TIF,
		AddGTDTime = FILL_TIF
	}
}
