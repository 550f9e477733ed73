/*
 * Which value an alert watches, byte-coded 0 to 4: ask, bid, last, ChangePR or volume.
 */
namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertType : byte
    {
        Ask,
        Bid,
        Last,
        ChangePR,
        Volume
    }
}
