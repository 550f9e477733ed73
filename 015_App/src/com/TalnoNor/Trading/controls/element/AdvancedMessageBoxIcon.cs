/*
 * Lists message box icon kinds, where aliases share one number. Values up to 64 equal Windows
 * Forms MessageBoxIcon, and 65 to 67 add three alert levels.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.controls.element
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AdvancedMessageBoxIcon
    {
        None = 0,
        Hand = 16, Stop = 16, Error = 16,
        Question = 32,
        Exclamation = 48, Warning = 48,
        Asterisk = 64, Information = 64,
		AlertHigh = 65,
		AlertLow = 66,
		AlertMedium = 67,
	}
}
