/*
 * Icon codes where several names share a value (Hand, Stop and Error are all 16), so ToString and
 * switch see one member per value; the alert levels add 65 to 67.
 */
namespace com.TalnoNor.Trading.controls.element
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AdvancedMessageBoxIcon
    {
        None = 0,
        Default = None,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64,
        AlertHigh = 65,
        AlertLow = 66,
        AlertMedium = 67
    }
}
