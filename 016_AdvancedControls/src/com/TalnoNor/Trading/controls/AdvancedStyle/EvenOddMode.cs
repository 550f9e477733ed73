/*
 * Even/odd mode choice: none, even or odd; None is zero.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum EvenOddMode
	{
		None,
		EvenMode,
		OddMode
	}
}
