/*
 * Ways an alert notifies, as bit flags that combine: Popup | Email is 5, and None (0) is the
 * declared default.
 */
using System;
using System.ComponentModel;

namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    [Flags]
    [DefaultValue(None)]
    public enum AlertNotification
    {
        None = 0,
        Popup = 1,
        Sound = 2,
        Email = 4,
        Push = 8
    }
}
