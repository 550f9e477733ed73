/*
 * Events on an alert, numbered from 1 (Deleted) to 6 (Restarted), so a byte of 0 matches no
 * member.
 */
namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertEvent : byte
    {
        Deleted = 1,
        Executed,
        Expired,
        Created,
        Modifyed,
        Restarted
    }
}
