namespace com.TalnoNor.Trading.Alerts
{
    /// <summary>
    /// What an alert of the old local alerts file did when it fired; AlertManager.LoadAlertsAsync
    /// maps it to AlertNotification flags (and AlertAction.PlaceOrderAndNotify for the last one).
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlertActionOld
    {
        Popup = 0,
        Sound = 1,
        PopupSound = 2,
        PlaceOrderAndPopupSound = 3
    }
}
