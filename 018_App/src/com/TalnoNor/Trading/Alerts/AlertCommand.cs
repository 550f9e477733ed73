/*
 * Commands on an alert, numbered from 0: start, stop and delete.
 */
namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertCommand
    {
        Start = 0,
        Stop,
        Delete
    }
}
