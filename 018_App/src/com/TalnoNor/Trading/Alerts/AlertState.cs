namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertState : byte
    {
        Active,
        NotActive,
        /// <summary>The alerts list's name for an armed alert, waiting to trigger (= Active).</summary>
        Waiting = Active
    }
}
