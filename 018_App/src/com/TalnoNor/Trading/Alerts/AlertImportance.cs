/*
 * Lower numbers mean higher importance: High is 1, Medium 5, Low 10.
 */
namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertImportance : byte
    {
        High = 1,
        Medium = 5,
        Low = 10
    }
}
