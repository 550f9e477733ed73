/*
 * What follows an alert's execution, byte-coded: Stop (0, the default) or Remove (1).
 */
namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertAfterExecuteAction : byte
    {
        Stop,
        Remove
    }
}
