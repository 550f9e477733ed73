namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertState : byte
    {
        Active,
        NotActive
    }
}
