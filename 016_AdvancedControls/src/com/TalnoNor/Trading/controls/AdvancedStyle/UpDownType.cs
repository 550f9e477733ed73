/*
 * Public up/down direction; None is last (2), so zero means Up.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum UpDownType
	{
		Up,
		Down,
		None
	}
}
