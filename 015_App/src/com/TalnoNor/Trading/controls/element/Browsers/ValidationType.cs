/*
 * Lists four input kinds to validate: check box, text, password and radio.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.controls.element.Browsers
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ValidationType
	{
		CheckBox,
		Text,
		Password,
		Radio
	}
}
